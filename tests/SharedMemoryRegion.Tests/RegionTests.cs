/*
 * Tests of how a region sorts items into the table of their type, counts elements per type and
 * reports removals. They also check which edits raise Changed. OneOfEach also supplies items to
 * the collection and layout tests.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace LannoNo.Simulink.Blocksets.SharedMemoryRegion.Tests
{
    public class RegionTests
    {
        /// <summary>
        /// One item of each of the ten types, array size 1 to 10 in type order.
        /// </summary>
        public static List<SharedMemoryRegionDataItem> OneOfEach()
        {
            // Each item starts at index 0; the table the item is added to sets its real index.
            return new List<SharedMemoryRegionDataItem>
            {
                new SharedMemoryRegionBooleanDataItem(0, 1, "B"),
                new SharedMemoryRegionUInt8DataItem(0, 2, "U8"),
                new SharedMemoryRegionInt8DataItem(0, 3, "I8"),
                new SharedMemoryRegionUInt16DataItem(0, 4, "U16"),
                new SharedMemoryRegionInt16DataItem(0, 5, "I16"),
                new SharedMemoryRegionUInt32DataItem(0, 6, "U32"),
                new SharedMemoryRegionInt32DataItem(0, 7, "I32"),
                new SharedMemoryRegionFloat32DataItem(0, 8, "F32"),
                new SharedMemoryRegionTimerDataItem(0, 9, "T"),
                new SharedMemoryRegionStringDataItem(0, 10, "S")
            };
        }

        [Fact]
        public void AddAndRemoveRouteEachItemToItsOwnTable()
        {
            SharedMemoryRegionViewModel region = new SharedMemoryRegionViewModel(5);
            List<SharedMemoryRegionDataItem> items = OneOfEach();
            // Adding in reverse order checks that AllItems still comes back in type order.
            items.Reverse();
            foreach (SharedMemoryRegionDataItem item in items)
                region.Add(item);
            // A null item is ignored rather than added or thrown on.
            region.Add(null);

            foreach (SharedMemoryRegionDataItem item in items)
                Assert.Same(item, region.GetTableItems(item.TableType).Single());
            Assert.Equal(OneOfEach().Select(x => x.Name), region.AllItems.Select(x => x.Name));
            // Each type's count is its array size, and these run 1 to 10 in type order.
            Assert.Equal(Enumerable.Range(1, 10), new[] { region.BooleanCount, region.UInt8Count, region.Int8Count,
                region.UInt16Count, region.Int16Count, region.UInt32Count, region.Int32Count, region.Float32Count,
                region.TimerCount, region.StringCount });

            foreach (SharedMemoryRegionDataItem item in items)
                Assert.True(region.Remove(item));
            // The item was already removed above, so removing it again returns false, as does
            // removing null.
            Assert.False(region.Remove(items[0]));
            Assert.False(region.Remove(null));
            Assert.Empty(region.AllItems);
            Assert.Equal(0, region.StringCount);
        }

        [Fact]
        public void NumberAndDescriptionEditsRaiseChanged()
        {
            SharedMemoryRegionViewModel region = new SharedMemoryRegionViewModel(5);
            int raised = 0;
            region.Changed += (sender, e) => raised++;

            region.RegionNumber = 6;
            Assert.Equal(1, raised);
            // Clearing the mark does not raise Changed.
            region.ClearChangedIndicator();
            Assert.Equal(1, raised);
            region.Description = "Engine";
            Assert.Equal(2, raised);
            Assert.True(region.HasRegionChangedSinceLastSave);
            region.IsSelected = true;
            // Selection is not a change to the data, so it raises nothing.
            Assert.Equal(2, raised);
        }
    }
}
