/*
 * Tests list edits on a database built in memory, and how its unsaved mark follows edits to the
 * database itself and to the regions it holds.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace LannoNo.Simulink.Blocksets.SharedMemoryRegion.Tests
{
    public class DatabaseEditTests
    {
        private static SharedMemoryRegionDatabase NewDatabase(params SharedMemoryRegionViewModel[] regions)
        {
            // Only the file name matters here, because ToString shows it.
            return new SharedMemoryRegionDatabase(new FileInfo(Path.Combine(Path.GetTempPath(), "edited.xml")), 1, regions);
        }

        [Fact]
        public void AddInsertAndRemoveEditTheListAndMarkItUnsaved()
        {
            SharedMemoryRegionViewModel first = new SharedMemoryRegionViewModel(1);
            SharedMemoryRegionViewModel second = new SharedMemoryRegionViewModel(2);
            SharedMemoryRegionViewModel third = new SharedMemoryRegionViewModel(3);
            SharedMemoryRegionDatabase database = NewDatabase(first);
            Assert.Equal("edited.xml", database.ToString());

            database.Add(third);
            // The leading asterisk marks unsaved changes.
            Assert.Equal("*edited.xml", database.ToString());
            database.ClearChangedIndicator();
            database.Insert(1, second);
            Assert.True(database.HasChangedSinceLastSaved);
            // An insert position past the end appends instead of throwing, so region 4 ends up
            // last.
            database.Insert(99, new SharedMemoryRegionViewModel(4));
            Assert.Equal(new[] { 1, 2, 3, 4 }, database.Select(x => x.RegionNumber));

            database.ClearChangedIndicator();
            Assert.True(database.Remove(second));
            Assert.True(database.HasChangedSinceLastSaved);
            database.ClearChangedIndicator();
            // A second remove returns false and Add(null) is ignored; neither sets the unsaved
            // mark.
            Assert.False(database.Remove(second));
            database.Add(null);
            Assert.False(database.HasChangedSinceLastSaved);
            Assert.Equal(new[] { 1, 3, 4 }, database.Select(x => x.RegionNumber));
        }

        [Fact]
        public void ChangesInsideARegionMarkTheDatabaseUntilCleared()
        {
            SharedMemoryRegionViewModel region = new SharedMemoryRegionViewModel(1);
            SharedMemoryRegionViewModel removed = new SharedMemoryRegionViewModel(2);
            SharedMemoryRegionDatabase database = NewDatabase(region, removed);

            region.Add(new SharedMemoryRegionUInt8DataItem(0, 1, "A"));
            Assert.True(database.HasChangedSinceLastSaved);
            Assert.StartsWith("*", region.ToString());

            database.ClearChangedIndicator();
            Assert.False(database.HasChangedSinceLastSaved);
            // Clearing the database's mark also clears the mark on each region it holds.
            Assert.False(region.HasRegionChangedSinceLastSave);
            Assert.False(region.ToString().StartsWith("*"));

            region.UInt8Items.First().ArraySize = 3;
            // An edit to an item inside a region reaches the database's mark through the region.
            Assert.True(database.HasChangedSinceLastSaved);

            database.Remove(removed);
            database.ClearChangedIndicator();
            removed.Description = "gone";
            // A removed region's later edits no longer mark the database.
            Assert.False(database.HasChangedSinceLastSaved);
        }
    }
}
