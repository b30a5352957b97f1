/*
 * Command-line example that loads a shared memory region database through the process-wide cache
 * and prints its item tree. For each chosen region it then prints the element count, byte size,
 * overhead bytes and page count, and writes a MATLAB lookup file named after the region number.
 * With one argument it takes every region in the database; with two it takes only the region whose
 * number is given. It exits with 2 on a wrong argument count, 1 when the cache reports a load or
 * lookup error, and 0 otherwise.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace LannoNo.Simulink.Blocksets.SharedMemoryRegion.Example
{
    /// <summary>
    /// Looks a database up through the process-wide cache, prints its tree and the layout of each
    /// region shown, and exports each of those regions as a MATLAB lookup file.
    /// Usage: SharedMemoryRegionExample database.xml [regionNumber]
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 1 || args.Length > 2)
            {
                Console.Error.WriteLine("Usage: SharedMemoryRegionExample <database.xml> [regionNumber]");
                return 2;
            }

            List<SharedMemoryRegionViewModel> regions = new List<SharedMemoryRegionViewModel>();
            TreeNode root;
            string error;

            if (args.Length == 2)
            {
                SharedMemoryRegionViewModel region;
                // Finds the region by number inside the cached database; on failure error holds
                // the message to print and region is not used.
                if (!SharedMemoryRegionDatabaseGlobalCache.TryGetValue(args[0], int.Parse(args[1]), out region, out error))
                {
                    Console.Error.WriteLine(error);
                    return 1;
                }

                regions.Add(region);
                // With a region number, the tree printed is that region's own root, not the whole
                // database's.
                root = region.GetRoot();
            }
            else
            {
                SharedMemoryRegionDatabase database;
                if (!SharedMemoryRegionDatabaseGlobalCache.TryGetValue(args[0], out database, out error))
                {
                    Console.Error.WriteLine(error);
                    return 1;
                }

                // The database enumerates its regions, so AddRange takes every one of them in
                // database order.
                regions.AddRange(database);
                root = database.GetRoot();
            }

            PrintNode(root, 0);

            foreach (SharedMemoryRegionViewModel region in regions)
            {
                Console.WriteLine();
                Console.WriteLine(string.Format("Region #{0}: {1} elements, {2} bytes, {3} overhead bytes, {4} pages",
                    region.RegionNumber,
                    region.GetSharedMemoryRegionTotalNumberOfElements(),
                    region.GetSharedMemoryRegionSizeInBytes(),
                    region.GetSharedMemoryRegionOverheadBytes(),
                    region.GetSharedMemoryRegionTotalNumberOfPages()));

                // Path.GetFullPath resolves the bare name against the current directory, so region
                // 7 is written there as Region7.m and the full path is what gets printed.
                string fileName = Path.GetFullPath(string.Format("Region{0}.m", region.RegionNumber));
                region.ExportToMatDatabase(fileName);
                Console.WriteLine(string.Format("Wrote {0}", fileName));
            }

            return 0;
        }

        /// <summary>
        /// Prints a node's text, then its children two spaces further in.
        /// </summary>
        private static void PrintNode(TreeNode node, int depth)
        {
            // The indent is two spaces per level, so a node at depth 2 is printed after four
            // spaces.
            Console.WriteLine(string.Format("{0}{1}", new string(' ', 2 * depth), node.Text));
            foreach (TreeNode child in node.Nodes)
            {
                PrintNode(child, depth + 1);
            }
        }
    }
}
