/*
 * Helpers that write test XML into a new folder under the temporary path each time, so no two
 * tests share a file. The default file name, regions.xml, is what database ToString and cache
 * error messages show.
 */
using System;
using System.IO;

namespace LannoNo.Simulink.Blocksets.SharedMemoryRegion.Tests
{
    /// <summary>
    /// Writes test databases into a temporary folder of their own.
    /// </summary>
    internal static class TestFiles
    {
        /// <summary>
        /// Region 3 has three tables, one of them with a nameless Boolean item; region 7 has a hex
        /// version number and no tables.
        /// </summary>
        public const string TwoRegions =
            "<ASBSharedMemoryRegionDatabase Version=\"1\">" +
            "<SharedMemoryRegion RegionNumber=\"3\" VersionNumber=\"0\" Description=\"Engine\">" +
            "<Table Type=\"Boolean\"><Item ArraySize=\"2\" Name=\"ENABLE\" Description=\"On\"/><Item ArraySize=\"3\" Name=\"\"/></Table>" +
            "<Table Type=\"UInt16\"><Item ArraySize=\"4\" Name=\"SPEED\"/></Table>" +
            "<Table Type=\"String\"><Item ArraySize=\"1\" Name=\"PATH\"/></Table>" +
            "</SharedMemoryRegion>" +
            "<SharedMemoryRegion RegionNumber=\"7\" VersionNumber=\"1A\"/>" +
            "</ASBSharedMemoryRegionDatabase>";

        public static string NewFolder()
        {
            // The "N" format gives the GUID as 32 hex digits with no hyphens.
            string folder = Path.Combine(Path.GetTempPath(), "smr-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        public static string Write(string xml, string name = "regions.xml")
        {
            string fileName = Path.Combine(NewFolder(), name);
            File.WriteAllText(fileName, xml);
            return fileName;
        }

        public static SharedMemoryRegionDatabase Load(string xml)
        {
            return SharedMemoryRegionDatabase.ReadFromFile(Write(xml));
        }

        /// <summary>
        /// Wraps region content in a database root and one region element.
        /// </summary>
        public static string Region(string attributes, string tables)
        {
            // The database root always has Version 1, so only the region attributes and tables
            // differ between cases.
            return string.Format("<ASBSharedMemoryRegionDatabase Version=\"1\"><SharedMemoryRegion {0}>{1}</SharedMemoryRegion></ASBSharedMemoryRegionDatabase>", attributes, tables);
        }
    }
}
