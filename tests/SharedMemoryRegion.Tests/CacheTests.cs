/*
 * Tests of the process-wide database cache. A file that loaded once comes back as the same object
 * until Clear is called or the file's last-write time changes. Lookups by region number search the
 * cached database. Failed loads return false with a message and add nothing to the cache. Each
 * test writes its own file into a fresh temporary folder through TestFiles.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace LannoNo.Simulink.Blocksets.SharedMemoryRegion.Tests
{
    /// <summary>
    /// The cache is process-wide, so all its tests stay in this one class and run one at a time.
    /// </summary>
    public class CacheTests
    {
        [Fact]
        public void TryGetValueCachesADatabaseAndFindsItsRegions()
        {
            // Clearing first makes the Count of 1 below count only this test's file.
            SharedMemoryRegionDatabaseGlobalCache.Clear();
            string fileName = TestFiles.Write(TestFiles.TwoRegions);
            SharedMemoryRegionDatabase first;
            SharedMemoryRegionDatabase second;
            SharedMemoryRegionViewModel region;
            string error;

            Assert.True(SharedMemoryRegionDatabaseGlobalCache.TryGetValue(fileName, out first, out error));
            Assert.Null(error);
            Assert.True(SharedMemoryRegionDatabaseGlobalCache.TryGetValue(fileName, out second, out error));
            // Getting the same instance back shows the second lookup came from the cache rather
            // than a reload.
            Assert.Same(first, second);
            Assert.Equal(1, SharedMemoryRegionDatabaseGlobalCache.Count);

            Assert.True(SharedMemoryRegionDatabaseGlobalCache.TryGetValue(fileName, 7, out region, out error));
            Assert.Same(first.Last(), region);
            // TwoRegions holds only regions 3 and 7, so 4 fails, and the message names the
            // database by its file name, regions.xml.
            Assert.False(SharedMemoryRegionDatabaseGlobalCache.TryGetValue(fileName, 4, out region, out error));
            Assert.Null(region);
            Assert.Equal("Failed to locate region number 4 in database regions.xml.", error);

            SharedMemoryRegionDatabaseGlobalCache.Clear();
            Assert.Equal(0, SharedMemoryRegionDatabaseGlobalCache.Count);
            Assert.True(SharedMemoryRegionDatabaseGlobalCache.TryGetValue(fileName, out second, out error));
            // After Clear the same path is read again into a new object.
            Assert.NotSame(first, second);
        }

        [Fact]
        public void TryGetValueReloadsAFileWrittenSinceItWasCached()
        {
            string fileName = TestFiles.Write(TestFiles.Region("RegionNumber=\"3\" VersionNumber=\"0\"", ""));
            // Backdating the first write gives the rewrite below a clearly later last-write time
            // for the cache to notice.
            File.SetLastWriteTime(fileName, DateTime.Now.AddMinutes(-5));
            SharedMemoryRegionDatabase database;
            SharedMemoryRegionViewModel region;
            string error;
            Assert.True(SharedMemoryRegionDatabaseGlobalCache.TryGetValue(fileName, 3, out region, out error));

            File.WriteAllText(fileName, TestFiles.Region("RegionNumber=\"4\" VersionNumber=\"0\"", ""));
            File.SetLastWriteTime(fileName, DateTime.Now);

            Assert.True(SharedMemoryRegionDatabaseGlobalCache.TryGetValue(fileName, out database, out error));
            Assert.Equal(4, database.Single().RegionNumber);
            // Region 3 is gone from the reloaded file, so the lookup by number also sees the
            // reload.
            Assert.False(SharedMemoryRegionDatabaseGlobalCache.TryGetValue(fileName, 3, out region, out error));
            SharedMemoryRegionDatabase again;
            Assert.True(SharedMemoryRegionDatabaseGlobalCache.TryGetValue(fileName, out again, out error));
            // With no further write, the reloaded database stays cached.
            Assert.Same(database, again);
        }

        [Fact]
        public void TryGetValueReportsFilesThatFailToLoad()
        {
            SharedMemoryRegionDatabase database;
            SharedMemoryRegionViewModel region;
            string error;
            // The count is taken first because other tests in this class may have left entries;
            // none of the failures below may add one.
            int count = SharedMemoryRegionDatabaseGlobalCache.Count;

            // A root other than the database element makes ReadFromFile give null, and the cache
            // reports that as a failed load.
            Assert.False(SharedMemoryRegionDatabaseGlobalCache.TryGetValue(TestFiles.Write("<Other/>"), out database, out error));
            Assert.Null(database);
            Assert.Equal("Failed to load database.", error);

            // The region-number overload passes on the database's version error before any region
            // is searched.
            Assert.False(SharedMemoryRegionDatabaseGlobalCache.TryGetValue(TestFiles.Write("<ASBSharedMemoryRegionDatabase Version=\"9\"/>"), 0, out region, out error));
            Assert.Null(region);
            Assert.StartsWith("Invalid database version number of 9.", error);

            // A file in a new, empty folder does not exist; only a non-empty message is required
            // here.
            Assert.False(SharedMemoryRegionDatabaseGlobalCache.TryGetValue(Path.Combine(TestFiles.NewFolder(), "missing.xml"), out database, out error));
            Assert.Null(database);
            Assert.False(string.IsNullOrEmpty(error));
            Assert.Equal(count, SharedMemoryRegionDatabaseGlobalCache.Count);
        }
    }
}
