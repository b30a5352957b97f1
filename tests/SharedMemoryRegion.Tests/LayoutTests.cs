/*
 * Tests of the layout figures a region derives from its items. The version number equals the
 * checksum and changes with the region number and item sizes. Types are laid out in a fixed order,
 * each starting on a new page; the figures show pages of eight bytes. Boolean elements take one
 * bit each. A type's overhead is the unused part of its last page, and the region's total is the
 * sum of those.
 */
using System.Linq;
using Xunit;

namespace LannoNo.Simulink.Blocksets.SharedMemoryRegion.Tests
{
    public class LayoutTests
    {
        private static SharedMemoryRegionViewModel OneOfEachRegion()
        {
            // One of each type, with array sizes 1 to 10 in type order.
            SharedMemoryRegionViewModel region = new SharedMemoryRegionViewModel(2);
            foreach (SharedMemoryRegionDataItem item in RegionTests.OneOfEach())
                region.Add(item);
            return region;
        }

        [Fact]
        public void VersionAndSizeFollowTheItems()
        {
            SharedMemoryRegionViewModel region = OneOfEachRegion();
            int version = region.VersionNumber;

            // Version number and checksum agree, and two regions built the same way give the same
            // value.
            Assert.Equal(version, region.CalculateSharedMemoryRegionChecksum());
            Assert.Equal(version, OneOfEachRegion().VersionNumber);
            Assert.True(version >= 0);
            // The element count is 1+2+...+10=55.
            Assert.Equal(55, region.GetSharedMemoryRegionTotalNumberOfElements());
            // The bytes are 1 for the single Boolean bit rounded up, then 2+3+8+10+24+28+32+72+400
            // for the other types, 580 in all.
            Assert.Equal(580, region.GetSharedMemoryRegionSizeInBytes());

            region.RegionNumber = 3;
            Assert.NotEqual(version, region.VersionNumber);
            region.RegionNumber = 2;
            // Restoring the region number restores the version, so it is computed from the current
            // state, not stored.
            Assert.Equal(version, region.VersionNumber);
            region.AllItems.First().ArraySize = 9;
            Assert.NotEqual(version, region.VersionNumber);
            // Nine Boolean bits take two bytes, one more than before.
            Assert.Equal(581, region.GetSharedMemoryRegionSizeInBytes());
        }

        [Fact]
        public void PagesChainThroughTheTypesInOrder()
        {
            SharedMemoryRegionViewModel region = OneOfEachRegion();

            // Each type starts on the page after the last page of the one before. Int16 uses 10
            // bytes and so pages 4 and 5; String uses 10*40=400 bytes, which is 50 pages from 26
            // to 75.
            Assert.Equal(new[] { 0, 0, 1, 1, 2, 2, 3, 3, 4, 5, 6, 8, 9, 12, 13, 16, 17, 25, 26, 75 }, new[]
            {
                region.GetBooleanMinimumPage(), region.GetBooleanMaximumPage(),
                region.GetUInt8MinimumPage(), region.GetUInt8MaximumPage(),
                region.GetInt8MinimumPage(), region.GetInt8MaximumPage(),
                region.GetUInt16MinimumPage(), region.GetUInt16MaximumPage(),
                region.GetInt16MinimumPage(), region.GetInt16MaximumPage(),
                region.GetUInt32MinimumPage(), region.GetUInt32MaximumPage(),
                region.GetInt32MinimumPage(), region.GetInt32MaximumPage(),
                region.GetFloat32MinimumPage(), region.GetFloat32MaximumPage(),
                region.GetTimerMinimumPage(), region.GetTimerMaximumPage(),
                region.GetStringMinimumPage(), region.GetStringMaximumPage()
            });
            // Overhead is what is left of the last page: UInt8 uses 2 of 8 bytes and leaves 6,
            // Int16 uses 10 of 16 and leaves 6, and one Boolean bit leaves 8-0.125=7.875.
            Assert.Equal(new[] { 7.875, 6, 5, 0, 6, 0, 4, 0, 0, 0 }, new[]
            {
                region.GetBooleanOverheadBytes(), region.GetUInt8OverheadBytes(), region.GetInt8OverheadBytes(),
                region.GetUInt16OverheadBytes(), region.GetInt16OverheadBytes(), region.GetUInt32OverheadBytes(),
                region.GetInt32OverheadBytes(), region.GetFloat32OverheadBytes(), region.GetTimerOverheadBytes(),
                region.GetStringOverheadBytes()
            });
            Assert.Equal(28.875, region.GetSharedMemoryRegionOverheadBytes());
            // Pages 0 to 75 make 76 in all.
            Assert.Equal(76, region.GetSharedMemoryRegionTotalNumberOfPages());
        }

        [Fact]
        public void AnEmptyRegionHasNoPages()
        {
            SharedMemoryRegionViewModel region = new SharedMemoryRegionViewModel(2);

            // With no items, both the minimum and the maximum page of a type are -1.
            Assert.Equal(-1, region.GetBooleanMaximumPage());
            Assert.Equal(-1, region.GetStringMinimumPage());
            Assert.Equal(-1, region.GetStringMaximumPage());
            Assert.Equal(0, region.GetSharedMemoryRegionOverheadBytes());
            Assert.Equal(0, region.GetSharedMemoryRegionTotalNumberOfPages());
        }

        [Fact]
        public void EmptyTypesTakeNoPage()
        {
            SharedMemoryRegionViewModel region = new SharedMemoryRegionViewModel(2);
            region.Add(new SharedMemoryRegionBooleanDataItem(0, 1, "B"));
            region.Add(new SharedMemoryRegionInt8DataItem(0, 1, "I8"));
            region.Add(new SharedMemoryRegionTimerDataItem(0, 1, "T"));

            // UInt8 has no items and takes no page, so Int8 follows Boolean directly on page 1.
            Assert.Equal(1, region.GetInt8MinimumPage());
            Assert.Equal(2, region.GetTimerMinimumPage());
            Assert.Equal(3, region.GetSharedMemoryRegionTotalNumberOfPages());
        }

        [Fact]
        public void FullBooleanPagesLeaveNoEmptyPage()
        {
            SharedMemoryRegionViewModel region = new SharedMemoryRegionViewModel(2);
            // 64 bits fill exactly one eight-byte page.
            SharedMemoryRegionBooleanDataItem booleans = new SharedMemoryRegionBooleanDataItem(0, 64, "B");
            region.Add(booleans);
            region.Add(new SharedMemoryRegionUInt8DataItem(0, 1, "U8"));

            Assert.Equal(0, region.GetBooleanMaximumPage());
            Assert.Equal(0, region.GetBooleanOverheadBytes());
            Assert.Equal(1, region.GetUInt8MinimumPage());

            booleans.ArraySize = 65;
            Assert.Equal(1, region.GetBooleanMaximumPage());
            // At 65 bits the Booleans spill onto page 1, which holds 8.125 bytes of bits and
            // leaves 16-8.125=7.875 unused.
            Assert.Equal(7.875, region.GetBooleanOverheadBytes());
        }
    }
}
