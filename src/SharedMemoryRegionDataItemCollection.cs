/*
 * Keeps an ordered list of data items of one type, with their Index values laid end to end. Every
 * item in the list is subscribed to through DataChanged. Each successful add, insert, removal,
 * replacement or clear, and each edit to an item's size, name or description, renumbers the whole
 * list, marks it as changed since the last save and raises HasChanged. ClearChangedIndicator
 * resets that mark without raising an event.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace LannoNo.Simulink.Blocksets.SharedMemoryRegion
{
    using System.Windows.Forms;

    public class SharedMemoryRegionDataItemCollection<T> : IList<T> where T : SharedMemoryRegionDataItem
    {
        private List<T> mDataItems;

        private bool mHasChangedSinceLastSaved;
        public bool HasChangedSinceLastSaved
        {
            get { return mHasChangedSinceLastSaved; }
        }

        private object mSyncRoot;

        public event EventHandler<EventArgs> HasChanged;

        public SharedMemoryRegionDataItemCollection()
        {
            mSyncRoot = new object();
            mHasChangedSinceLastSaved = false;
            mDataItems = new List<T>();
        }

        /// <summary>
        /// Gives each item the running total of the ArraySize values before it: sizes 3, 1 and 4
        /// yield Index 0, 3 and 4. HasChanged fires after this lock block ends, even when nothing
        /// moved; Remove and MoveUp still hold mSyncRoot at that point.
        /// </summary>
        private void UpdateIndicies()
        {
            lock (mSyncRoot)
            {
                int currentIndex = 0;
                foreach (T item in mDataItems)
                {
                    item.Index = currentIndex;
                    currentIndex = item.Index + item.ArraySize;
                }

                mHasChangedSinceLastSaved = true;
            }

            if (HasChanged != null)
                HasChanged(this, EventArgs.Empty);
        }

        private void OnDataChanged(object sender, EventArgs e)
        {
            UpdateIndicies();
        }

        /// <summary>
        /// Subscribes to every item before appending the batch, then renumbers once for the whole
        /// batch.
        /// </summary>
        public void AddRange(IEnumerable<T> items)
        {
            lock (mSyncRoot)
            {
                foreach (T item in items)
                    item.DataChanged += OnDataChanged;

                mDataItems.AddRange(items);
            }

            UpdateIndicies();
        }

        /// <summary>
        /// Returns the literal "&lt;Empty&gt;" when there are no items; otherwise it returns one
        /// tab-delimited line per item, each ending in a line break.
        /// </summary>
        public string GetTabDelimitedString()
        {
            if (Count == 0)
                return "<Empty>";

            StringBuilder builder = new StringBuilder();
            foreach (T item in this)
                builder.AppendLine(item.GetTabDelimitedString());

            return builder.ToString();
        }

        public void ClearChangedIndicator()
        {
            lock (mSyncRoot)
            {
                mHasChangedSinceLastSaved = false;
            }
        }

        public int IndexOf(T item)
        {
            return mDataItems.IndexOf(item);
        }

        /// <summary>
        /// Subscribes before inserting so that later edits to the item renumber this list.
        /// </summary>
        public void Insert(int index, T item)
        {
            lock (mSyncRoot)
            {
                item.DataChanged += OnDataChanged;
                mDataItems.Insert(index, item);
            }

            UpdateIndicies();
        }

        public void RemoveAt(int index)
        {
            lock (mSyncRoot)
            {
                mDataItems[index].DataChanged -= OnDataChanged;
                mDataItems.RemoveAt(index);
            }

            UpdateIndicies();
        }

        /// <summary>
        /// Swaps the item at index with the one above it by removing the upper neighbour and
        /// reinserting it at index; index 0 and out-of-range indices do nothing. RemoveAt and
        /// Insert each renumber, so one move raises HasChanged twice. The lock is reentrant, so
        /// their nested locks do not block.
        /// </summary>
        public void MoveUp(int index)
        {
            lock (mSyncRoot)
            {
                if (index > 0 && index < Count)
                {
                    T item = this[index - 1];
                    RemoveAt(index - 1);
                    Insert(index, item);
                }
            }
        }

        /// <summary>
        /// Mirror of MoveUp: the item below is removed and reinserted at index, so index and index
        /// + 1 trade places; the last index does nothing.
        /// </summary>
        public void MoveDown(int index)
        {
            lock (mSyncRoot)
            {
                if (index >= 0 && index < (Count - 1))
                {
                    T item = this[index + 1];
                    RemoveAt(index + 1);
                    Insert(index, item);
                }
            }
        }

        public T this[int index]
        {
            get
            {
                return mDataItems[index];
            }

            set
            {
                lock (mSyncRoot)
                {
                    // Unsubscribes the outgoing item so that its later edits no longer renumber
                    // this list.
                    mDataItems[index].DataChanged -= OnDataChanged;
                    value.DataChanged += OnDataChanged;
                    mDataItems[index] = value;
                }

                UpdateIndicies();
            }
        }

        public void Add(T item)
        {
            lock (mSyncRoot)
            {
                item.DataChanged += OnDataChanged;

                mDataItems.Add(item);
            }

            UpdateIndicies();
        }

        public void Clear()
        {
            lock (mSyncRoot)
            {
                foreach (T item in mDataItems)
                    item.DataChanged -= OnDataChanged;

                mDataItems.Clear();
            }

            // Renumbering an empty list still marks it as changed and raises HasChanged.
            UpdateIndicies();
        }

        public bool Contains(T item)
        {
            return mDataItems.Contains(item);
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            mDataItems.CopyTo(array, arrayIndex);
        }

        public int Count
        {
            get { return mDataItems.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        /// <summary>
        /// Returns false, with no renumbering and no event, when the item is absent.
        /// </summary>
        public bool Remove(T item)
        {
            lock (mSyncRoot)
            {
                bool retVal = mDataItems.Remove(item);
                if (retVal)
                {
                    item.DataChanged -= OnDataChanged;
                    UpdateIndicies();
                }

                return retVal;
            }
        }

        public IEnumerator<T> GetEnumerator()
        {
            return mDataItems.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return mDataItems.GetEnumerator();
        }
    }
}
