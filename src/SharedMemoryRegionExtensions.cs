/*
 * Extension methods derive layout figures for a SharedMemoryRegionViewModel: a checksum over its
 * items, element and byte totals, and a page map in which each data type's items fill consecutive
 * pages in a fixed type order. Each type's Maximum page method calls its Minimum page method,
 * which calls GetPageAfter for the preceding type, which in turn calls earlier Maximum methods, so
 * page numbers are recomputed down the chain on every call and nothing is cached. The Overhead
 * methods give the unused space on each type's last page. TryParseTableFromString turns pasted
 * delimited text into aligned lists, and ExportToMatDatabase writes the items as a MATLAB lookup
 * function.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace LannoNo.Simulink.Blocksets.SharedMemoryRegion
{
    /// <summary>
    /// Computes a layout that packs each data type into 8-byte pages, in a fixed order: Boolean,
    /// UInt8, Int8, UInt16, Int16, UInt32, Int32, Float32, Timer, String. Each type's first page is
    /// the page after the last page of the nearest earlier type with items, so moving or inserting
    /// a type shifts every page after it.
    /// </summary>
    public static class SharedMemoryRegionExtensions
    {
        /// <summary>
        /// Page size taken from the view model; every page calculation in this class divides by it,
        /// so changing PAGE_SIZE moves every page boundary.
        /// </summary>
        const int CompactPageSizeBytes = SharedMemoryRegionViewModel.PAGE_SIZE;
        /// <summary>
        /// Booleans are packed one per bit, so a page holds eight times its byte size in booleans,
        /// which is 64 with 8-byte pages.
        /// </summary>
        const int BooleanBitsPerPage = CompactPageSizeBytes * 8;
		const int UInt8ItemsPerPage = CompactPageSizeBytes / SharedMemoryRegionViewModel.UINT8_SIZE_OF;
		const int Int8ItemsPerPage = CompactPageSizeBytes / SharedMemoryRegionViewModel.INT8_SIZE_OF;
		/// <summary>
		/// The string page math charges CharsPerLine + 2 bytes per string, which is 40 bytes each.
		/// </summary>
		const int CharsPerLine = 38;
        /// <summary>
        /// Same value as CompactPageSizeBytes, used by the types whose data is measured in bytes
        /// rather than in items.
        /// </summary>
        const int BytesPerPage = CompactPageSizeBytes;

        /// <summary>
        /// Uses an MD5 checksum to determine the version of the *current* layout.
        /// </summary>
        /// <returns>MD5 checksum as non-negative integer</returns>
        public static int CalculateSharedMemoryRegionChecksum(this SharedMemoryRegionViewModel sharedMemoryRegion)
        {
            // The hashed text is the region number followed by each item's ToString in AllItems
            // order, so renumbering the region, reordering items or changing any item text changes
            // the checksum.
            StringBuilder builder = new StringBuilder();
            builder.Append(sharedMemoryRegion.RegionNumber);
            foreach (SharedMemoryRegionDataItem item in sharedMemoryRegion.AllItems)
            {
                builder.Append(item.ToString());
            }
			byte[] hash;
			// The using block disposes the MD5 instance once the hash has been computed.
			using (MD5 md5 = MD5.Create())
			{
				hash = md5.ComputeHash(Encoding.UTF8.GetBytes(builder.ToString()));
			}
			// Only the first four of the sixteen hash bytes are kept; masking with Int32.MaxValue
			// clears the sign bit, so a raw value of 0xFFFFFFFB (-5) becomes 0x7FFFFFFB.
			return BitConverter.ToInt32(hash, 0) & Int32.MaxValue;
        }

        /// <summary>
        /// Counts elements, not items: every item adds its ArraySize, so one item of array size 4
        /// counts as 4, and a region with no items gives 0.
        /// </summary>
        public static int GetSharedMemoryRegionTotalNumberOfElements(this SharedMemoryRegionViewModel sharedMemoryRegion)
        {
            int totalNumberOfElements = 0;
            totalNumberOfElements += sharedMemoryRegion.BooleanItems.Sum(x => x.ArraySize);
            totalNumberOfElements += sharedMemoryRegion.UInt8Items.Sum(x => x.ArraySize);
            totalNumberOfElements += sharedMemoryRegion.Int8Items.Sum(x => x.ArraySize);
            totalNumberOfElements += sharedMemoryRegion.UInt16Items.Sum(x => x.ArraySize);
            totalNumberOfElements += sharedMemoryRegion.Int16Items.Sum(x => x.ArraySize);
            totalNumberOfElements += sharedMemoryRegion.UInt32Items.Sum(x => x.ArraySize);
            totalNumberOfElements += sharedMemoryRegion.Int32Items.Sum(x => x.ArraySize);
            totalNumberOfElements += sharedMemoryRegion.Float32Items.Sum(x => x.ArraySize);
            totalNumberOfElements += sharedMemoryRegion.TimerItems.Sum(x => x.ArraySize);
            totalNumberOfElements += sharedMemoryRegion.StringItems.Sum(x => x.ArraySize);
            return totalNumberOfElements;
        }

        /// <summary>
        /// Adds the raw bytes of all elements with no page padding, so it can be smaller than the
        /// page count times the page size.
        /// </summary>
        public static int GetSharedMemoryRegionSizeInBytes(this SharedMemoryRegionViewModel sharedMemoryRegion)
        {
            int sizeInBytes = 0;
            // Boolean elements from all boolean items are summed first and rounded up to whole
            // bytes once, so 10 boolean elements take Math.Ceiling(10 / 8d) = 2 bytes rather than
            // one byte per item.
            sizeInBytes += (int)Math.Ceiling(sharedMemoryRegion.BooleanItems.Sum(x => x.ArraySize) / 8d);
            // UInt8 and Int8 elements are added as one byte each without a size constant.
            sizeInBytes += sharedMemoryRegion.UInt8Items.Sum(x => x.ArraySize);
            sizeInBytes += sharedMemoryRegion.Int8Items.Sum(x => x.ArraySize);
            sizeInBytes += sharedMemoryRegion.UInt16Items.Sum(x => x.ArraySize) * SharedMemoryRegionViewModel.UINT16_SIZE_OF;
            sizeInBytes += sharedMemoryRegion.Int16Items.Sum(x => x.ArraySize) * SharedMemoryRegionViewModel.INT16_SIZE_OF;
            sizeInBytes += sharedMemoryRegion.UInt32Items.Sum(x => x.ArraySize) * SharedMemoryRegionViewModel.UINT32_SIZE_OF;
            sizeInBytes += sharedMemoryRegion.Int32Items.Sum(x => x.ArraySize) * SharedMemoryRegionViewModel.INT32_SIZE_OF;
            sizeInBytes += sharedMemoryRegion.Float32Items.Sum(x => x.ArraySize) * SharedMemoryRegionViewModel.FLOAT32_SIZE_OF;
            sizeInBytes += sharedMemoryRegion.TimerItems.Sum(x => x.ArraySize) * SharedMemoryRegionViewModel.TIMER_SIZE_OF;
            sizeInBytes += sharedMemoryRegion.StringItems.Sum(x => x.ArraySize) * SharedMemoryRegionViewModel.STRING_SIZE_OF;
            return sizeInBytes;
        }

        public static int GetSharedMemoryRegionTotalNumberOfPages(this SharedMemoryRegionViewModel sharedMemoryRegion)
        {
            // The page after the last used page is the number of pages, and 0 for a region with
            // no items.
            return sharedMemoryRegion.GetPageAfter(SharedMemoryRegionTableType.String);
        }

        /// <summary>
        /// Returns the page after the last page used by the types from Boolean through lastType, or
        /// 0 when none of them has items. An empty type takes no page, so it is skipped.
        /// </summary>
        private static int GetPageAfter(this SharedMemoryRegionViewModel sharedMemoryRegion, SharedMemoryRegionTableType lastType)
        {
            // Each delegate is bound to this region and runs only when invoked, so the loop below
            // evaluates just the types from lastType back to the first one with items. The cast of
            // lastType indexes this array, so the numeric value of each
            // SharedMemoryRegionTableType member must equal its position here.
            Func<int>[] maximumPages =
            {
                sharedMemoryRegion.GetBooleanMaximumPage,
                sharedMemoryRegion.GetUInt8MaximumPage,
                sharedMemoryRegion.GetInt8MaximumPage,
                sharedMemoryRegion.GetUInt16MaximumPage,
                sharedMemoryRegion.GetInt16MaximumPage,
                sharedMemoryRegion.GetUInt32MaximumPage,
                sharedMemoryRegion.GetInt32MaximumPage,
                sharedMemoryRegion.GetFloat32MaximumPage,
                sharedMemoryRegion.GetTimerMaximumPage,
                sharedMemoryRegion.GetStringMaximumPage
            };
            // Walks backwards so that empty types are skipped. For example, with no booleans,
            // UInt8 ending on page 2 and no Int8, GetPageAfter(Int8) sees -1 for Int8, then 2 for
            // UInt8, and returns 3.
            for (int type = (int)lastType; type >= 0; type--)
            {
                int page = maximumPages[type]();
                if (page >= 0)
                {
                    return page + 1;
                }
            }
            // Reached only when every type up to lastType reports -1, so the next type starts at
            // page 0.
            return 0;
        }

        /// <summary>
        /// Adds the unused space on the last page of every type; the result is a double because
        /// boolean padding can be a fraction of a byte.
        /// </summary>
        public static double GetSharedMemoryRegionOverheadBytes(this SharedMemoryRegionViewModel sharedMemoryRegion)
        {
            return sharedMemoryRegion.GetBooleanOverheadBytes() +
                sharedMemoryRegion.GetUInt8OverheadBytes() +
                sharedMemoryRegion.GetInt8OverheadBytes() +
                sharedMemoryRegion.GetUInt16OverheadBytes() +
                sharedMemoryRegion.GetInt16OverheadBytes() +
                sharedMemoryRegion.GetUInt32OverheadBytes() +
                sharedMemoryRegion.GetInt32OverheadBytes() +
                sharedMemoryRegion.GetFloat32OverheadBytes() +
                sharedMemoryRegion.GetTimerOverheadBytes() +
                sharedMemoryRegion.GetStringOverheadBytes();
        }

        public static int GetBooleanMinimumPage(this SharedMemoryRegionViewModel sharedMemoryRegion)
        {
            // Boolean is first in the order, so when it has items its pages always start at 0 and
            // it never consults GetPageAfter.
            if (sharedMemoryRegion.BooleanCount > 0)
            {
                return 0;
            }
            return -1;
        }

        public static int GetBooleanMaximumPage(this SharedMemoryRegionViewModel sharedMemoryRegion)
        {
            if (sharedMemoryRegion.BooleanCount > 0)
            {
                // Subtracting one turns the page count into the index of the last page. For
                // example, 64 booleans fill page 0 and 70 booleans end on page 1.
                return sharedMemoryRegion.GetBooleanMinimumPage() + ((int)(Math.Ceiling(sharedMemoryRegion.BooleanCount / (double)BooleanBitsPerPage) - 1));
            }
            return -1;
        }

        public static double GetBooleanOverheadBytes(this SharedMemoryRegionViewModel sharedMemoryRegion)
        {
            // A count that is an exact multiple of the bits per page fills its last page, so no
            // overhead is reported then, and none when there are no booleans.
            if (sharedMemoryRegion.BooleanCount > 0 && (sharedMemoryRegion.BooleanCount % BooleanBitsPerPage) != 0)
            {
                // The unused bits on the last page are converted to bytes: 70 booleans with 64
                // bits per page leave 70 % 64 = 6 used bits, so (64 - 6) / 8d = 7.25 bytes.
                return ((BooleanBitsPerPage - (sharedMemoryRegion.BooleanCount % BooleanBitsPerPage)) / 8d);
            }
            return 0;
        }

        public static int GetUInt8MinimumPage(this SharedMemoryRegionViewModel sharedMemoryRegion)
        {
            if (sharedMemoryRegion.UInt8Count > 0)
            {
                // Page numbers chain from the last page of the nearest earlier type with items.
                // Every Minimum and Maximum method returns -1 when its type has no items.
                return sharedMemoryRegion.GetPageAfter(SharedMemoryRegionTableType.Boolean);
            }
            return -1;
        }

        public static int GetUInt8MaximumPage(this SharedMemoryRegionViewModel sharedMemoryRegion)
        {
            if (sharedMemoryRegion.UInt8Count > 0)
            {
                // UInt8 is measured in items per page rather than bytes; the page count is rounded
                // up, so a single item still takes a whole page.
                return sharedMemoryRegion.GetUInt8MinimumPage() + ((int)(Math.Ceiling(sharedMemoryRegion.UInt8Count / (double)UInt8ItemsPerPage) - 1));
            }
            return -1;
        }

        public static double GetUInt8OverheadBytes(this SharedMemoryRegionViewModel sharedMemoryRegion)
        {
            if (sharedMemoryRegion.UInt8Count > 0 && (sharedMemoryRegion.UInt8Count % UInt8ItemsPerPage) != 0)
            {
                // The result is the number of free UInt8 slots left on the last page.
                return (UInt8ItemsPerPage - (sharedMemoryRegion.UInt8Count % UInt8ItemsPerPage));
            }
            return 0;
        }

        public static int GetInt8MinimumPage(this SharedMemoryRegionViewModel sharedMemoryRegion)
        {
            if (sharedMemoryRegion.Int8Count > 0)
            {
                return sharedMemoryRegion.GetPageAfter(SharedMemoryRegionTableType.UInt8);
            }
            return -1;
        }

        public static int GetInt8MaximumPage(this SharedMemoryRegionViewModel sharedMemoryRegion)
        {
            if (sharedMemoryRegion.Int8Count > 0)
            {
                // Same rounding as UInt8, using the Int8 items per page.
                return sharedMemoryRegion.GetInt8MinimumPage() + ((int)(Math.Ceiling(sharedMemoryRegion.Int8Count / (double)Int8ItemsPerPage) - 1));
            }
            return -1;
        }

        public static double GetInt8OverheadBytes(this SharedMemoryRegionViewModel sharedMemoryRegion)
        {
			if (sharedMemoryRegion.Int8Count > 0 && (sharedMemoryRegion.Int8Count % Int8ItemsPerPage) != 0)
			{
				// The result is the number of free Int8 slots left on the last page.
				return (Int8ItemsPerPage - (sharedMemoryRegion.Int8Count % Int8ItemsPerPage));
			}
			return 0;
        }

        public static int GetUInt16MinimumPage(this SharedMemoryRegionViewModel sharedMemoryRegion)
        {
            if (sharedMemoryRegion.UInt16Count > 0)
            {
                return sharedMemoryRegion.GetPageAfter(SharedMemoryRegionTableType.Int8);
            }
            return -1;
        }

        public static int GetUInt16MaximumPage(this SharedMemoryRegionViewModel sharedMemoryRegion)
        {
            if (sharedMemoryRegion.UInt16Count > 0)
            {
                // The item count is multiplied by the element size to get bytes and rounded up to
                // pages; with 8-byte pages, 12 bytes of data give Math.Ceiling(1.5) = 2 pages, so
                // the last page is the minimum page plus 1.
                return sharedMemoryRegion.GetUInt16MinimumPage() + ((int)(Math.Ceiling((sharedMemoryRegion.UInt16Count * SharedMemoryRegionViewModel.UINT16_SIZE_OF) / (double)BytesPerPage) - 1));
            }
            return -1;
        }

        public static double GetUInt16OverheadBytes(this SharedMemoryRegionViewModel sharedMemoryRegion)
        {
			// The remainder of the byte total divided by the page size is the used part of the
			// last page; a zero remainder means the page is full and there is no overhead.
			if (sharedMemoryRegion.UInt16Count > 0 && ((sharedMemoryRegion.UInt16Count * SharedMemoryRegionViewModel.UINT16_SIZE_OF) % BytesPerPage) != 0)
			{
				// With 8-byte pages, 12 bytes of data leave 12 % 8 = 4 used bytes on the last
				// page, so 8 - 4 = 4 bytes are reported.
				return (BytesPerPage - ((sharedMemoryRegion.UInt16Count * SharedMemoryRegionViewModel.UINT16_SIZE_OF) % BytesPerPage));
			}
			return 0;
        }

        public static int GetInt16MinimumPage(this SharedMemoryRegionViewModel sharedMemoryRegion)
        {
            if (sharedMemoryRegion.Int16Count > 0)
            {
                return sharedMemoryRegion.GetPageAfter(SharedMemoryRegionTableType.UInt16);
            }
            return -1;
        }

        public static int GetInt16MaximumPage(this SharedMemoryRegionViewModel sharedMemoryRegion)
        {
            if (sharedMemoryRegion.Int16Count > 0)
            {
                // Same byte-based rounding as UInt16, using INT16_SIZE_OF.
                return sharedMemoryRegion.GetInt16MinimumPage() + ((int)(Math.Ceiling((sharedMemoryRegion.Int16Count * SharedMemoryRegionViewModel.INT16_SIZE_OF) / (double)BytesPerPage) - 1));
            }
            return -1;
        }

        public static double GetInt16OverheadBytes(this SharedMemoryRegionViewModel sharedMemoryRegion)
        {
			if (sharedMemoryRegion.Int16Count > 0 && ((sharedMemoryRegion.Int16Count * SharedMemoryRegionViewModel.INT16_SIZE_OF) % BytesPerPage) != 0)
			{
				return (BytesPerPage - ((sharedMemoryRegion.Int16Count * SharedMemoryRegionViewModel.INT16_SIZE_OF) % BytesPerPage));
			}
			return 0;
        }

        public static int GetUInt32MinimumPage(this SharedMemoryRegionViewModel sharedMemoryRegion)
        {
            if (sharedMemoryRegion.UInt32Count > 0)
            {
                return sharedMemoryRegion.GetPageAfter(SharedMemoryRegionTableType.Int16);
            }
            return -1;
        }

        public static int GetUInt32MaximumPage(this SharedMemoryRegionViewModel sharedMemoryRegion)
        {
            if (sharedMemoryRegion.UInt32Count > 0)
            {
                // Same byte-based rounding as UInt16, using UINT32_SIZE_OF.
                return sharedMemoryRegion.GetUInt32MinimumPage() + ((int)(Math.Ceiling((sharedMemoryRegion.UInt32Count * SharedMemoryRegionViewModel.UINT32_SIZE_OF) / (double)BytesPerPage) - 1));
            }
            return -1;
        }

        public static double GetUInt32OverheadBytes(this SharedMemoryRegionViewModel sharedMemoryRegion)
        {
			if (sharedMemoryRegion.UInt32Count > 0 && ((sharedMemoryRegion.UInt32Count * SharedMemoryRegionViewModel.UINT32_SIZE_OF) % BytesPerPage) != 0)
			{
				return (BytesPerPage - ((sharedMemoryRegion.UInt32Count * SharedMemoryRegionViewModel.UINT32_SIZE_OF) % BytesPerPage));
			}
			return 0;
        }

        public static int GetInt32MinimumPage(this SharedMemoryRegionViewModel sharedMemoryRegion)
        {
            if (sharedMemoryRegion.Int32Count > 0)
            {
                return sharedMemoryRegion.GetPageAfter(SharedMemoryRegionTableType.UInt32);
            }
            return -1;
        }

        public static int GetInt32MaximumPage(this SharedMemoryRegionViewModel sharedMemoryRegion)
        {
            if (sharedMemoryRegion.Int32Count > 0)
            {
                // Same byte-based rounding as UInt16, using INT32_SIZE_OF.
                return sharedMemoryRegion.GetInt32MinimumPage() + ((int)(Math.Ceiling((sharedMemoryRegion.Int32Count * SharedMemoryRegionViewModel.INT32_SIZE_OF) / (double)BytesPerPage) - 1));
            }
            return -1;
        }

        public static double GetInt32OverheadBytes(this SharedMemoryRegionViewModel sharedMemoryRegion)
        {
			if (sharedMemoryRegion.Int32Count > 0 && ((sharedMemoryRegion.Int32Count * SharedMemoryRegionViewModel.INT32_SIZE_OF) % BytesPerPage) != 0)
			{
				return (BytesPerPage - ((sharedMemoryRegion.Int32Count * SharedMemoryRegionViewModel.INT32_SIZE_OF) % BytesPerPage));
			}
			return 0;
        }

        public static int GetFloat32MinimumPage(this SharedMemoryRegionViewModel sharedMemoryRegion)
        {
            if (sharedMemoryRegion.Float32Count > 0)
            {
                return sharedMemoryRegion.GetPageAfter(SharedMemoryRegionTableType.Int32);
            }
            return -1;
        }

        public static int GetFloat32MaximumPage(this SharedMemoryRegionViewModel sharedMemoryRegion)
        {
            if (sharedMemoryRegion.Float32Count > 0)
            {
                // Same byte-based rounding as UInt16, using FLOAT32_SIZE_OF.
                return sharedMemoryRegion.GetFloat32MinimumPage() + ((int)(Math.Ceiling((sharedMemoryRegion.Float32Count * SharedMemoryRegionViewModel.FLOAT32_SIZE_OF) / (double)BytesPerPage) - 1));
            }
            return -1;
        }

        public static double GetFloat32OverheadBytes(this SharedMemoryRegionViewModel sharedMemoryRegion)
        {
            if (sharedMemoryRegion.Float32Count > 0 && ((sharedMemoryRegion.Float32Count * SharedMemoryRegionViewModel.FLOAT32_SIZE_OF) % BytesPerPage) != 0)
			{
				return (BytesPerPage - ((sharedMemoryRegion.Float32Count * SharedMemoryRegionViewModel.FLOAT32_SIZE_OF) % BytesPerPage));
			}
			return 0;
        }

        public static int GetTimerMinimumPage(this SharedMemoryRegionViewModel sharedMemoryRegion)
        {
            if (sharedMemoryRegion.TimerCount > 0)
            {
                return sharedMemoryRegion.GetPageAfter(SharedMemoryRegionTableType.Float32);
            }
            return -1;
        }

        public static int GetTimerMaximumPage(this SharedMemoryRegionViewModel sharedMemoryRegion)
        {
            if (sharedMemoryRegion.TimerCount > 0)
            {
                // Same byte-based rounding as UInt16, using TIMER_SIZE_OF.
                return sharedMemoryRegion.GetTimerMinimumPage() + ((int)(Math.Ceiling((sharedMemoryRegion.TimerCount * SharedMemoryRegionViewModel.TIMER_SIZE_OF) / (double)BytesPerPage) - 1));
            }
            return -1;
        }

        public static double GetTimerOverheadBytes(this SharedMemoryRegionViewModel sharedMemoryRegion)
        {
			if (sharedMemoryRegion.TimerCount > 0 && ((sharedMemoryRegion.TimerCount * SharedMemoryRegionViewModel.TIMER_SIZE_OF) % BytesPerPage) != 0)
			{
				return (BytesPerPage - ((sharedMemoryRegion.TimerCount * SharedMemoryRegionViewModel.TIMER_SIZE_OF) % BytesPerPage));
			}
			return 0;
        }

        public static int GetStringMinimumPage(this SharedMemoryRegionViewModel sharedMemoryRegion)
        {
            if (sharedMemoryRegion.StringCount > 0)
            {
                // String is last in the order, so its first page follows the last page of
                // whichever earlier type has items.
                return sharedMemoryRegion.GetPageAfter(SharedMemoryRegionTableType.Timer);
            }
            return -1;
        }

        public static int GetStringMaximumPage(this SharedMemoryRegionViewModel sharedMemoryRegion)
        {
            if (sharedMemoryRegion.StringCount > 0)
            {
                // Each string takes CharsPerLine + 2 = 40 bytes here; with 8-byte pages, 3 strings
                // need 120 bytes, which is exactly 15 pages, so the last page is the minimum page
                // plus 14.
                return sharedMemoryRegion.GetStringMinimumPage() + ((int)(Math.Ceiling((sharedMemoryRegion.StringCount * (CharsPerLine + 2)) / (double)BytesPerPage) - 1));
            }
            return -1;
        }

        public static double GetStringOverheadBytes(this SharedMemoryRegionViewModel sharedMemoryRegion)
        {
			// Because 40 is a multiple of 8, strings leave no overhead when pages are 8 bytes;
			// other page sizes can leave a partly used last page.
			if (sharedMemoryRegion.StringCount > 0 && ((sharedMemoryRegion.StringCount * (CharsPerLine + 2)) % BytesPerPage) != 0)
			{
				return (BytesPerPage - ((sharedMemoryRegion.StringCount * (CharsPerLine + 2)) % BytesPerPage));
			}
			return 0;
        }

        public static bool TryParseTableFromString(string value, out IEnumerable<string> names, out IEnumerable<int> arraySizes, out IEnumerable<string> descriptions)
        {
            // The outputs are left null whenever the method returns false.
            names = null;
            arraySizes = null;
            descriptions = null;

            if (!String.IsNullOrWhiteSpace(value))
            {
                int result;
                string[] parts;
                // One tab anywhere in the text makes every line tab-delimited; otherwise commas
                // are used, so a tab-separated paste can hold commas inside descriptions.
                char delimiter = (value.Contains('\t') ? '\t' : ',');
                List<string> nameList = new List<string>();
                List<int> arraySizeList = new List<int>();
                List<string> descriptionList = new List<string>();
                // Splitting on both '\n' and '\r' with empty entries removed handles CRLF, LF and
                // CR line ends and drops blank lines.
                string[] lines = value.Split(new char[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries);
                foreach (string line in lines)
                {
                    // RemoveEmptyEntries collapses empty fields, so "a,,3" yields the parts "a"
                    // and "3" and an empty column shifts the later values left.
                    parts = line.Split(new char[] { delimiter }, StringSplitOptions.RemoveEmptyEntries);
                    // A row is kept only when its name is not blank and its second field parses as
                    // an integer of at least 1, so header rows such as "Name,Size" and bad rows
                    // are skipped silently. Names are stored as they appear, untrimmed.
                    if (parts.Length >= 2 && !String.IsNullOrWhiteSpace(parts[0]) && int.TryParse(parts[1], out result) && result >= 1)
                    {
                        nameList.Add(parts[0]);
                        arraySizeList.Add(result);
                        // A description is taken only when the row has exactly three fields; rows
                        // with two fields or with four or more fields get an empty description,
                        // which keeps the three lists the same length.
                        if (parts.Length == 3)
                        {
                            descriptionList.Add(parts[2]);
                        }
                        else
                        {
                            descriptionList.Add(String.Empty);
                        }
                    }
                }
                // The result is true only when at least one row was accepted, so text made only of
                // headers or invalid rows returns false.
                if (nameList.Count > 0)
                {
                    names = nameList;
                    arraySizes = arraySizeList;
                    descriptions = descriptionList;
                    return true;
                }
            }
            return false;
        }

        public static void ExportToMatDatabase(this SharedMemoryRegionViewModel sharedMemoryRegion, string fileName)
        {
            // File.CreateText overwrites an existing file of that name.
            using (System.IO.TextWriter writer = System.IO.File.CreateText(fileName))
            {
                // The MATLAB function is named after the file name without its extension, so the
                // generated function matches its .m file name.
                writer.WriteLine("function result = {0}( name, index )", System.IO.Path.GetFileNameWithoutExtension(fileName));
                writer.WriteLine("%% Auto-generated shared memory region .m database");
                writer.WriteLine("% Created on {0} at {1}", DateTime.Now.ToLongDateString(), DateTime.Now.ToLongTimeString());
                writer.WriteLine("% Region #: {0}", sharedMemoryRegion.RegionNumber);
                // The version is printed as eight hexadecimal digits after 0x.
                writer.WriteLine("% Version #: 0x{0:X8}", sharedMemoryRegion.VersionNumber);
                writer.WriteLine("% Boolean Items: {0}", sharedMemoryRegion.BooleanItems.Count());
                writer.WriteLine("% UInt8 Items: {0}", sharedMemoryRegion.UInt8Items.Count());
                writer.WriteLine("% Int8 Items: {0}", sharedMemoryRegion.Int8Items.Count());
                writer.WriteLine("% UInt16 Items: {0}", sharedMemoryRegion.UInt16Items.Count());
                writer.WriteLine("% Int16 Items: {0}", sharedMemoryRegion.Int16Items.Count());
                writer.WriteLine("% UInt32 Items: {0}", sharedMemoryRegion.UInt32Items.Count());
                writer.WriteLine("% Int32 Items: {0}", sharedMemoryRegion.Int32Items.Count());
                writer.WriteLine("% Float32 Items: {0}", sharedMemoryRegion.Float32Items.Count());
                writer.WriteLine("% Timer Items: {0}", sharedMemoryRegion.TimerItems.Count());
                writer.WriteLine("% String Items: {0}", sharedMemoryRegion.StringItems.Count());
                writer.WriteLine();
                // One if-block is written per item in AllItems order; each block returns on a
                // match, so when two items share a name the first block wins.
                foreach (SharedMemoryRegionDataItem item in sharedMemoryRegion.AllItems)
                {
                    writer.WriteLine();
                    // Written as a MATLAB section header giving the item's name, table type and
                    // array size.
                    writer.WriteLine("%% {0} {1}[1x{2}]", item.Name, item.TableType, item.ArraySize);
                    if (!String.IsNullOrWhiteSpace(item.Description))
                    {
                        writer.WriteLine("% {0}", item.Description);
                    }
                    writer.WriteLine("% Table Index: {0}", item.Index);
                    writer.WriteLine("% Bit Position: {0} ({1} bits)", item.BitPosition, item.BitLength);
                    // Inside a single-quoted MATLAB string a quote is written twice.
                    string quotedName = (item.Name ?? string.Empty).Replace("'", "''");
                    writer.WriteLine("if ( strcmp(name, '{0}') )", quotedName);
                    writer.WriteLine("\tif nargin == 1");
                    // With one argument the function returns every index of the item: Index 5 with
                    // ArraySize 3 gives 5:7, and an ArraySize of 1 gives the single index 5.
                    if (item.ArraySize == 1)
                    {
                        writer.WriteLine("\t\tindices = {0};", item.Index);
                    }
                    else
                    {
                        writer.WriteLine("\t\tindices = {0}:{1};", item.Index, item.Index + item.ArraySize - 1);
                    }
                    writer.WriteLine("\telse");
                    // With a second argument the caller's index is passed through unchanged, not
                    // offset by the item's Index.
                    writer.WriteLine("\t\tindices = index;");
                    writer.WriteLine("\tend");
                    // The name, table type and description are placed inside single-quoted MATLAB
                    // strings.
                    writer.WriteLine("\tresult = struct('Name', '{0}', 'Indices', indices, 'Table', '{1}', 'Description', '{2}');", quotedName, item.TableType, (item.Description ?? string.Empty).Replace("'", "''"));
                    writer.WriteLine("\treturn;");
                    writer.WriteLine("end");
                }
                writer.WriteLine();
                // Reached only when no item name matched, so an unknown name raises a MATLAB error
                // instead of returning a result.
                writer.WriteLine("error('Unrecognized name %s in database', name);");
                writer.WriteLine("end");
            }
        }
    }
}
