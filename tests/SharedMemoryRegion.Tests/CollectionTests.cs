/*
 * Tests of the typed item table and of item placement. Every edit renumbers the items so that each
 * starts right after the elements of the one before it, and edits raise HasChanged. Each table
 * type turns an element index and array size into a start byte, bit position and bit length.
 */
using System.Linq;
using Xunit;

namespace LannoNo.Simulink.Blocksets.SharedMemoryRegion.Tests
{
    public class CollectionTests
    {
        private static SharedMemoryRegionUInt16DataItem Item(string name, int arraySize)
        {
            // The index 99 never survives, because the table overwrites it when it packs the item.
            return new SharedMemoryRegionUInt16DataItem(99, arraySize, name);
        }

        private static void AssertPacked(SharedMemoryRegionDataItemCollection<SharedMemoryRegionUInt16DataItem> table, string names, params int[] indices)
        {
            // Names are joined into one string so a single comparison checks both the order and
            // the contents.
            Assert.Equal(names, string.Concat(table.Select(x => x.Name)));
            Assert.Equal(indices, table.Select(x => x.Index));
        }

        [Fact]
        public void EveryEditKeepsTheTablePacked()
        {
            SharedMemoryRegionDataItemCollection<SharedMemoryRegionUInt16DataItem> table = new SharedMemoryRegionDataItemCollection<SharedMemoryRegionUInt16DataItem>();
            int raised = 0;
            table.HasChanged += (sender, e) => raised++;

            table.Add(Item("A", 1));
            table.AddRange(new[] { Item("B", 4), Item("C", 2) });
            // Each index is the running sum of the sizes before it: A(1) at 0, B(4) at 1, C at
            // 1+4=5.
            AssertPacked(table, "ABC", 0, 1, 5);
            Assert.True(table.HasChangedSinceLastSaved);
            // Two events, not three: AddRange raises once for the whole batch.
            Assert.Equal(2, raised);

            SharedMemoryRegionUInt16DataItem d = Item("D", 3);
            table.Insert(1, d);
            // D(3) inserted at position 1 pushes B to 1+3=4 and C to 4+4=8.
            AssertPacked(table, "ADBC", 0, 1, 4, 8);
            table.MoveUp(1);
            // MoveUp(1) swaps D with the item above it, so D starts at 0 and A at 3.
            AssertPacked(table, "DABC", 0, 3, 4, 8);
            table.MoveDown(1);
            AssertPacked(table, "DBAC", 0, 3, 7, 8);
            table.RemoveAt(0);
            // Removing D(3) from the front moves B to 0, A to 4 and C to 5.
            AssertPacked(table, "BAC", 0, 4, 5);
            Assert.True(table.Remove(table[1]));
            AssertPacked(table, "BC", 0, 4);
            table[0] = Item("E", 2);
            // Replacing B(4) with E(2) through the indexer pulls C back from 4 to 2.
            AssertPacked(table, "EC", 0, 2);

            table.ClearChangedIndicator();
            table[0].ArraySize = 5;
            // Growing E to 5 moves C to 5 even though the table had just been marked saved.
            AssertPacked(table, "EC", 0, 5);
            Assert.True(table.HasChangedSinceLastSaved);
            table[1].Name = "F";
            // The total includes the item edits to ArraySize and Name, which reach the table's
            // HasChanged as well as the structural edits above.
            Assert.Equal(12, raised);

            // A removed item no longer moves the others.
            d.ArraySize = 9;
            // The count stays the same, so the table no longer listens to d's events after d was
            // removed.
            Assert.Equal(12, raised);
        }

        [Fact]
        public void MovesPastEitherEndDoNothing()
        {
            SharedMemoryRegionDataItemCollection<SharedMemoryRegionUInt16DataItem> table = new SharedMemoryRegionDataItemCollection<SharedMemoryRegionUInt16DataItem>();
            table.AddRange(new[] { Item("A", 1), Item("B", 2) });

            // Each of these moves has no neighbour to swap with, or an index outside the table;
            // all are ignored without an exception.
            table.MoveUp(0);
            table.MoveUp(2);
            table.MoveDown(1);
            table.MoveDown(-1);

            AssertPacked(table, "AB", 0, 1);
            // A new item with the same name and size is not in the table, so Remove returns false.
            Assert.False(table.Remove(Item("A", 1)));
        }

        [Theory]
        [InlineData(SharedMemoryRegionTableType.Boolean, 13, 1, 5, 3)]
        [InlineData(SharedMemoryRegionTableType.UInt8, 13, 13, 0, 24)]
        [InlineData(SharedMemoryRegionTableType.Int8, 13, 13, 0, 24)]
        [InlineData(SharedMemoryRegionTableType.UInt16, 13, 26, 0, 48)]
        [InlineData(SharedMemoryRegionTableType.Int16, 13, 26, 0, 48)]
        [InlineData(SharedMemoryRegionTableType.UInt32, 13, 52, 0, 96)]
        [InlineData(SharedMemoryRegionTableType.Int32, 13, 52, 0, 96)]
        [InlineData(SharedMemoryRegionTableType.Float32, 13, 52, 0, 96)]
        [InlineData(SharedMemoryRegionTableType.Timer, 13, 104, 0, 192)]
        [InlineData(SharedMemoryRegionTableType.String, 13, 520, 0, 960)]
        public void EachTypePlacesItsElements(SharedMemoryRegionTableType type, int index, int startByte, int bitPosition, int bitLength)
        {
            // Every case uses index 13 and array size 3. Boolean packs bits: byte 13/8=1, bit 5, 3
            // bits. The other types scale by element width: UInt16 starts at 13*2=26 with 3*16=48
            // bits, Timer at 13*8=104 with 192 bits, and String at 13*40=520 with 3*320=960 bits.
            SharedMemoryRegionDataItem item = RegionTests.OneOfEach().Single(x => x.TableType == type);
            item.Index = index;
            item.ArraySize = 3;

            Assert.Equal(startByte, item.StartByte);
            Assert.Equal(bitPosition, item.BitPosition);
            Assert.Equal(bitLength, item.BitLength);
        }

        [Fact]
        public void ItemToStringShowsIndexNamePlaceAndSize()
        {
            // Boolean index 18 gives byte 18/8=2 and bit 2, and array size 3 gives 3 bits, so the
            // placement reads 2.2.3.
            Assert.Equal("[18]: X (2.2.3)", new SharedMemoryRegionBooleanDataItem(18, 3, "X").ToString());
        }
    }
}
