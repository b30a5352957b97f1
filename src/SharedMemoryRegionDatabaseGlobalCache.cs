/*
 * Caches loaded databases for the whole process, keyed by file, so repeated lookups of an
 * unchanged file skip reading it again. A lookup scans the entries by full path and last write
 * time. A match returns the cached database, while a changed write time reloads the file through
 * SharedMemoryRegionDatabase.ReadFromFile and replaces the stale entry. The path-only lookup
 * reports failures as false with a message, and the second lookup goes on to pick one region view
 * model by number.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace LannoNo.Simulink.Blocksets.SharedMemoryRegion
{
    public static class SharedMemoryRegionDatabaseGlobalCache
    {
        /// <summary>
        /// The dictionary compares FileInfo keys by reference, so lookups scan FullName instead of
        /// using the key.
        /// </summary>
        private static Dictionary<FileInfo, SharedMemoryRegionDatabase> mCachedDatabases;
        private static object mSyncRoot;

        public static int Count
        {
            get { return mCachedDatabases.Count; }
        }

        static SharedMemoryRegionDatabaseGlobalCache()
        {
            mSyncRoot = new object();
            mCachedDatabases = new Dictionary<FileInfo, SharedMemoryRegionDatabase>();
        }

        public static bool TryGetValue(string fileName, out SharedMemoryRegionDatabase database, out string error)
        {
            try
            {
                lock (mSyncRoot)
                {
                    error = null;
                    FileInfo currentFileInfo = new FileInfo(fileName);
                    // FileInfo reads its times lazily; refreshing now fixes the write time that
                    // this key keeps if it is cached below.
                    currentFileInfo.Refresh();
                    for (int i = 0; i < mCachedDatabases.Count; i++)
                    {
                        if (!currentFileInfo.FullName.Equals(mCachedDatabases.Keys.ElementAt(i).FullName))
                            continue;

                        // The same path with a different write time means the file has changed on
                        // disk, so the loop ends and the file is reloaded.
                        if (!currentFileInfo.LastWriteTime.Equals(mCachedDatabases.Keys.ElementAt(i).LastWriteTime))
                            break;

                        database = mCachedDatabases[mCachedDatabases.Keys.ElementAt(i)];
                        return true;
                    }

                    // Cache this new entry.
                    database = SharedMemoryRegionDatabase.ReadFromFile(fileName);
                    if (database == null)
                    {
                        error = "Failed to load database.";
                        return false;
                    }

                    // Drops any older entry for the same path so that the fresh one replaces it.
                    for (int i = 0; i < mCachedDatabases.Count; i++)
                    {
                        if (!mCachedDatabases.Keys.ElementAt(i).FullName.Equals(currentFileInfo.FullName))
                            continue;

                        mCachedDatabases.Remove(mCachedDatabases.Keys.ElementAt(i));
                    }

                    mCachedDatabases.Add(currentFileInfo, database);
                    return true;
                }
            }
            catch (Exception ex)
            {
                // Errors from the file system or the reader end up here and become the error text.
                error = ex.Message;
                database = null;
                return false;
            }
        }

        /// <summary>
        /// Loads or reuses the database, then returns the first view model whose RegionNumber
        /// matches; when none matches, the error names both the region and the database.
        /// </summary>
        public static bool TryGetValue(string fileName, int regionNumber, out SharedMemoryRegionViewModel viewModel, out string error)
        {
            error = null;

            SharedMemoryRegionDatabase database;
            if (!TryGetValue(fileName, out database, out error))
            {
                viewModel = null;
                return false;
            }

            lock (mSyncRoot)
            {
                foreach (SharedMemoryRegionViewModel region in database)
                {
                    if (region.RegionNumber == regionNumber)
                    {
                        viewModel = region;
                        return true;
                    }
                }

                viewModel = null;
                error = string.Format("Failed to locate region number {0} in database {1}.", regionNumber, database.Name);
                return false;
            }
        }

        /// <summary>
        /// Empties the cache, so the next lookup reads each file again.
        /// </summary>
        public static void Clear()
        {
            lock (mSyncRoot)
            {
                mCachedDatabases.Clear();
            }
        }
    }
}
