/*
 * Models one shared-memory region as a region number, a description and ten typed collections of
 * data items, plus a dirty flag that raises the Changed event. Add and Remove send each item to
 * the collection that matches its exact runtime type. Each collection's HasChanged event is routed
 * through OnAnyDataItemsChanged into HasRegionChangedSinceLastSave, and ClearChangedIndicator
 * resets the collections and then the region flag. The Count properties add up ArraySize per type.
 * GetRoot builds a WinForms TreeNode tree with one child per type table, whose label comes from
 * ToString, and VersionNumber is a checksum recomputed from the region's contents on every read.
 */
using System;
using System.Windows.Forms; //for the TreeNode
using System.Collections.Generic; //for list of SharedMemoryRegionDataItemCollections
using System.Linq; //for sum

namespace LannoNo.Simulink.Blocksets.SharedMemoryRegion
{
    public class SharedMemoryRegionViewModel
    {
        /// <summary>
        /// Region and page bounds. The setters and Add in this class do not compare against them,
        /// so any enforcement happens in callers.
        /// </summary>
        public const int MINIMUM_REGION_NUMBER = 0;
        public const int MAXIMUM_REGION_NUMBER = 127;
        public const int MINIMUM_PAGE_NUMBER = 0;
        public const int MAXIMUM_PAGE_NUMBER = 510;
        /// <summary>
        /// One past MAXIMUM_PAGE_NUMBER, so this page number falls outside the
        /// MINIMUM_PAGE_NUMBER..MAXIMUM_PAGE_NUMBER range used for data pages.
        /// </summary>
        public const int VERSION_PAGE_NUMBER = 511;
        public const int MINIMUM_ELEMENT_COUNT = 0;
        public const int PAGE_SIZE = 8;
        public const int MAXIMUM_ELEMENT_COUNT = 4095;
        /// <summary>
        /// Numerically equal to MAXIMUM_PAGE_NUMBER times PAGE_SIZE: 510 × 8 = 4080.
        /// </summary>
        public const int MAXIMUM_REGION_BYTES = 4080;
        /// <summary>
        /// Per-element byte sizes, one for each item type this class holds. Boolean has no entry
        /// here.
        /// </summary>
        public const int UINT8_SIZE_OF = 1;
        public const int INT8_SIZE_OF = 1;
        public const int UINT16_SIZE_OF = 2;
        public const int INT16_SIZE_OF = 2;
        public const int UINT32_SIZE_OF = 4;
        public const int INT32_SIZE_OF = 4;
        public const int FLOAT32_SIZE_OF = 4;
        public const int TIMER_SIZE_OF = 8;
        public const int STRING_SIZE_OF = 40;

        /// <summary>
        /// Written directly by the constructors, which bypasses the RegionNumber setter and so does
        /// not mark the region dirty.
        /// </summary>
        private int mRegionNumber;
        /// <summary>
        /// Set only by the constructors. The VersionNumber getter computes its value instead of
        /// returning this field.
        /// </summary>
        private int mVersion;
        private string mDescription;

        /// <summary>
        /// Backing field for the dirty flag. The constructor writes it directly so that building a
        /// region raises no Changed event.
        /// </summary>
        private bool mHasRegionChangedSinceLastSave;
        private bool mIsSelected;        

        /// <summary>
        /// One collection per element type. Each is created once in the constructor, has its
        /// HasChanged event wired up there, and is never replaced, so the subscriptions last as
        /// long as the view model.
        /// </summary>
        private SharedMemoryRegionDataItemCollection<SharedMemoryRegionBooleanDataItem> mBooleanItems;
        private SharedMemoryRegionDataItemCollection<SharedMemoryRegionUInt8DataItem> mUInt8Items;
        private SharedMemoryRegionDataItemCollection<SharedMemoryRegionInt8DataItem> mInt8Items;
        private SharedMemoryRegionDataItemCollection<SharedMemoryRegionUInt16DataItem> mUInt16Items;
        private SharedMemoryRegionDataItemCollection<SharedMemoryRegionInt16DataItem> mInt16Items;
        private SharedMemoryRegionDataItemCollection<SharedMemoryRegionUInt32DataItem> mUInt32Items;
        private SharedMemoryRegionDataItemCollection<SharedMemoryRegionInt32DataItem> mInt32Items;
        private SharedMemoryRegionDataItemCollection<SharedMemoryRegionFloat32DataItem> mFloat32Items;
        private SharedMemoryRegionDataItemCollection<SharedMemoryRegionTimerDataItem> mTimerItems;
        private SharedMemoryRegionDataItemCollection<SharedMemoryRegionStringDataItem> mStringItems;

        /// <summary>
        /// Raised by the HasRegionChangedSinceLastSave setter on every assignment of true,
        /// including when the flag is already true. Clearing the flag never raises it.
        /// </summary>
        public event EventHandler<EventArgs> Changed;

        public int RegionNumber
        {
            get
            {
                return mRegionNumber;
            }
            set
            {
                // Any value is stored as given and the region is marked dirty, even if the new
                // number equals the old one.
                mRegionNumber = value;
                HasRegionChangedSinceLastSave = true;
            }
        }

        public int VersionNumber
        {
            get
            {
                // Recomputed from the current contents on each read, so the value follows every
                // item edit. ToString shows it, and so does the label GetRoot builds.
                return SharedMemoryRegionExtensions.CalculateSharedMemoryRegionChecksum(this);
            }
        }

        public string Description
        {
            get
            {
                return mDescription;
            }
            set
            {
                // Like RegionNumber, every assignment marks the region dirty and raises Changed,
                // even an assignment of the same text.
                mDescription = value;
                HasRegionChangedSinceLastSave = true;
            }
        }

        public bool HasRegionChangedSinceLastSave
        {
            get
            {
                return mHasRegionChangedSinceLastSave;
            }
            private set
            {
                // The field is set before Changed fires, so handlers that read
                // HasRegionChangedSinceLastSave or ToString already see the dirty state.
                mHasRegionChangedSinceLastSave = value;

                // Only true raises the event. ClearChangedIndicator's assignment of false stays
                // silent, and the null check skips the call when nothing is subscribed.
                if((mHasRegionChangedSinceLastSave == true) && (Changed != null))
                {
                    Changed(this, EventArgs.Empty);
                }
            }
        }

        public bool IsSelected
        {
            get
            {
                return mIsSelected;
            }
            set
            {
                // Selection does not touch the dirty flag, so it does not change ToString's
                // leading "*".
                mIsSelected = value; //no change on selection changed
            }
        }

        /// <summary>
        /// Returns the live collection, not a copy, so items added or removed later through Add or
        /// Remove show up in the enumerable a caller already holds.
        /// </summary>
        public IEnumerable<SharedMemoryRegionBooleanDataItem> BooleanItems
        {
            get
            {
                return mBooleanItems;
            }
        }

        public IEnumerable<SharedMemoryRegionUInt8DataItem> UInt8Items
        {
            get
            {
                return mUInt8Items;
            }
        }

        public IEnumerable<SharedMemoryRegionInt8DataItem> Int8Items
        {
            get
            {
                return mInt8Items;
            }
        }

        public IEnumerable<SharedMemoryRegionUInt16DataItem> UInt16Items
        {
            get
            {
                return mUInt16Items;
            }
        }

        public IEnumerable<SharedMemoryRegionInt16DataItem> Int16Items
        {
            get
            {
                return mInt16Items;
            }
        }

        public IEnumerable<SharedMemoryRegionUInt32DataItem> UInt32Items
        {
            get
            {
                return mUInt32Items;
            }
        }

        public IEnumerable<SharedMemoryRegionInt32DataItem> Int32Items
        {
            get
            {
                return mInt32Items;
            }
        }

        public IEnumerable<SharedMemoryRegionFloat32DataItem> Float32Items
        {
            get
            {
                return mFloat32Items;
            }
        }

        public IEnumerable<SharedMemoryRegionTimerDataItem> TimerItems
        {
            get
            {
                return mTimerItems;
            }
        }

        public IEnumerable<SharedMemoryRegionStringDataItem> StringItems
        {
            get
            {
                return mStringItems;
            }
        }

        /// <summary>
        /// Unlike the per-type properties, this gives a new list on every call. Later Add or Remove
        /// calls do not affect a list already returned.
        /// </summary>
        public IEnumerable<SharedMemoryRegionDataItem> AllItems
        {
            get
            {
                // Copy items                
                List<SharedMemoryRegionDataItem> items = new List<SharedMemoryRegionDataItem>();

                // The types are appended in a fixed order, Boolean through String, the same order
                // GetRoot uses for its child nodes.
                items.AddRange(mBooleanItems);
                items.AddRange(mUInt8Items);
                items.AddRange(mInt8Items);
                items.AddRange(mUInt16Items);
                items.AddRange(mInt16Items);
                items.AddRange(mUInt32Items);
                items.AddRange(mInt32Items);
                items.AddRange(mFloat32Items);
                items.AddRange(mTimerItems);
                items.AddRange(mStringItems);

                return items;
            }
        }

        /// <summary>
        /// Counts elements, not items, by adding up each item's ArraySize. For example, two Boolean
        /// items with ArraySize 3 and 5 give 8, and an empty collection gives 0.
        /// </summary>
        public int BooleanCount
        {
            get
            {
                if (mBooleanItems.Count > 0)
                {
                    // If every item has ArraySize 0, the sum is 0 even though items exist.
                    // GetBooleanTableRoot then takes its empty branch.
                    return mBooleanItems.Sum(x => x.ArraySize);
                }

                return 0;
            }
        }

        /// <summary>
        /// Same element-count rule as BooleanCount, applied to the UInt8 collection.
        /// </summary>
        public int UInt8Count
        {
            get
            {
                if (mUInt8Items.Count > 0)
                {
                    return mUInt8Items.Sum(x => x.ArraySize);
                }

                return 0;
            }
        }

        public int Int8Count
        {
            get
            {
                if (mInt8Items.Count > 0)
                {
                    return mInt8Items.Sum(x => x.ArraySize);
                }

                return 0;
            }
        }

        /// <summary>
        /// Sum of ArraySize over the UInt16 items, not the number of items.
        /// </summary>
        public int UInt16Count
        {
            get
            {
                if (mUInt16Items.Count > 0)
                {
                    return mUInt16Items.Sum(x => x.ArraySize);
                }

                return 0;
            }
        }

        public int Int16Count
        {
            get
            {
                if (mInt16Items.Count > 0)
                {
                    return mInt16Items.Sum(x => x.ArraySize);
                }

                return 0;
            }
        }

        public int UInt32Count
        {
            get
            {
                if (mUInt32Items.Count > 0)
                {
                    return mUInt32Items.Sum(x => x.ArraySize);
                }

                return 0;
            }
        }

        public int Int32Count
        {
            get
            {
                if (mInt32Items.Count > 0)
                {
                    return mInt32Items.Sum(x => x.ArraySize);
                }

                return 0;
            }
        }

        public int Float32Count
        {
            get
            {
                if (mFloat32Items.Count > 0)
                {
                    return mFloat32Items.Sum(x => x.ArraySize);
                }

                return 0;
            }
        }

        /// <summary>
        /// Each timer item contributes its ArraySize. A single timer item with ArraySize 4 gives 4.
        /// </summary>
        public int TimerCount
        {
            get
            {
                if (mTimerItems.Count > 0)
                {
                    return mTimerItems.Sum(x => x.ArraySize);
                }

                return 0;
            }
        }

        /// <summary>
        /// Sum of ArraySize across the string items. An empty collection returns 0 through the
        /// fallback.
        /// </summary>
        public int StringCount
        {
            get
            {
                if (mStringItems.Count > 0)
                {
                    return mStringItems.Sum(x => x.ArraySize);
                }

                return 0;
            }
        }

        /// <summary>
        /// A new region starts clean and unselected, with ten empty collections. The versionNumber
        /// argument only goes into mVersion.
        /// </summary>
        public SharedMemoryRegionViewModel(int regionNumber, int versionNumber = 0)
        {
            mRegionNumber = regionNumber;
            mVersion = versionNumber;            
            mHasRegionChangedSinceLastSave = false;
            mIsSelected = false;
            mBooleanItems = new SharedMemoryRegionDataItemCollection<SharedMemoryRegionBooleanDataItem>();
            // Every collection's HasChanged goes to the same handler, so a change in any table
            // marks the whole region dirty.
            mBooleanItems.HasChanged += OnAnyDataItemsChanged;
            mUInt8Items = new SharedMemoryRegionDataItemCollection<SharedMemoryRegionUInt8DataItem>();
            mUInt8Items.HasChanged += OnAnyDataItemsChanged;
            mInt8Items = new SharedMemoryRegionDataItemCollection<SharedMemoryRegionInt8DataItem>();
            mInt8Items.HasChanged += OnAnyDataItemsChanged;
            mUInt16Items = new SharedMemoryRegionDataItemCollection<SharedMemoryRegionUInt16DataItem>();
            mUInt16Items.HasChanged += OnAnyDataItemsChanged;
            mInt16Items = new SharedMemoryRegionDataItemCollection<SharedMemoryRegionInt16DataItem>();
            mInt16Items.HasChanged += OnAnyDataItemsChanged;
            mUInt32Items = new SharedMemoryRegionDataItemCollection<SharedMemoryRegionUInt32DataItem>();
            mUInt32Items.HasChanged += OnAnyDataItemsChanged;
            mInt32Items = new SharedMemoryRegionDataItemCollection<SharedMemoryRegionInt32DataItem>();
            mInt32Items.HasChanged += OnAnyDataItemsChanged;
            mFloat32Items = new SharedMemoryRegionDataItemCollection<SharedMemoryRegionFloat32DataItem>();
            mFloat32Items.HasChanged += OnAnyDataItemsChanged;
            mTimerItems = new SharedMemoryRegionDataItemCollection<SharedMemoryRegionTimerDataItem>();
            mTimerItems.HasChanged += OnAnyDataItemsChanged;
            mStringItems = new SharedMemoryRegionDataItemCollection<SharedMemoryRegionStringDataItem>();
            mStringItems.HasChanged += OnAnyDataItemsChanged;
        }

        /// <summary>
        /// Builds the empty region through the chained constructor and then fills each table. A
        /// null argument skips that table and leaves it empty.
        /// </summary>
        public SharedMemoryRegionViewModel(int regionNumber, int versionNumber, IEnumerable<SharedMemoryRegionBooleanDataItem> booleanItems, IEnumerable<SharedMemoryRegionUInt8DataItem> uint8Items, IEnumerable<SharedMemoryRegionInt8DataItem> int8Items, IEnumerable<SharedMemoryRegionUInt16DataItem> uint16Items, IEnumerable<SharedMemoryRegionInt16DataItem> int16Items, IEnumerable<SharedMemoryRegionUInt32DataItem> uint32Items, IEnumerable<SharedMemoryRegionInt32DataItem> int32Items, IEnumerable<SharedMemoryRegionFloat32DataItem> float32Items, IEnumerable<SharedMemoryRegionTimerDataItem> timerItems, IEnumerable<SharedMemoryRegionStringDataItem> stringItems)
            : this(regionNumber, versionNumber)
        {
            // The chained constructor has already attached the handlers by now. Any HasChanged
            // raised by these AddRange calls therefore reaches OnAnyDataItemsChanged, and the
            // region may start out dirty.
            if (booleanItems != null)
            {
                mBooleanItems.AddRange(booleanItems);
            }

            if (uint8Items != null)
            {
                mUInt8Items.AddRange(uint8Items);
            }

            if (int8Items != null)
            {
                mInt8Items.AddRange(int8Items);
            }

            if (uint16Items != null)
            {
                mUInt16Items.AddRange(uint16Items);
            }

            if (int16Items != null)
            {
                mInt16Items.AddRange(int16Items);
            }

            if (uint32Items != null)
            {
                mUInt32Items.AddRange(uint32Items);
            }

            if (int32Items != null)
            {
                mInt32Items.AddRange(int32Items);
            }

            if (float32Items != null)
            {
                mFloat32Items.AddRange(float32Items);
            }

            if (timerItems != null)
            {
                mTimerItems.AddRange(timerItems);
            }

            if (stringItems != null)
            {
                mStringItems.AddRange(stringItems);
            }
        }        

        /// <summary>
        /// Shared handler for all ten collections. It ignores sender and arguments and only sets
        /// the dirty flag, which in turn raises Changed.
        /// </summary>
        private void OnAnyDataItemsChanged(object sender, EventArgs e)
        {
            HasRegionChangedSinceLastSave = true;
        }

        /// <summary>
        /// Null is ignored. The region is marked dirty only if the target collection raises
        /// HasChanged; Add itself does not touch the flag.
        /// </summary>
        public void Add(SharedMemoryRegionDataItem item)
        {
            if(item == null)
            {
                return;
            }

            // GetType().Equals requires the exact type, so an instance of a class derived from one
            // of these item types matches no branch and is dropped without notice.
            if(item.GetType().Equals(typeof(SharedMemoryRegionBooleanDataItem)))
            {
                mBooleanItems.Add((SharedMemoryRegionBooleanDataItem)item);
            }
            else if(item.GetType().Equals(typeof(SharedMemoryRegionUInt8DataItem)))
            {
                mUInt8Items.Add((SharedMemoryRegionUInt8DataItem)item);
            }
            else if(item.GetType().Equals(typeof(SharedMemoryRegionInt8DataItem)))
            {
                mInt8Items.Add((SharedMemoryRegionInt8DataItem)item);
            }
            else if(item.GetType().Equals(typeof(SharedMemoryRegionUInt16DataItem)))
            {
                mUInt16Items.Add((SharedMemoryRegionUInt16DataItem)item);
            }
            else if(item.GetType().Equals(typeof(SharedMemoryRegionInt16DataItem)))
            {
                mInt16Items.Add((SharedMemoryRegionInt16DataItem)item);
            }
            else if(item.GetType().Equals(typeof(SharedMemoryRegionUInt32DataItem)))
            {
                mUInt32Items.Add((SharedMemoryRegionUInt32DataItem)item);
            }
            else if(item.GetType().Equals(typeof(SharedMemoryRegionInt32DataItem)))
            {
                mInt32Items.Add((SharedMemoryRegionInt32DataItem)item);
            }
            else if(item.GetType().Equals(typeof(SharedMemoryRegionFloat32DataItem)))
            {
                mFloat32Items.Add((SharedMemoryRegionFloat32DataItem)item);
            }
            else if(item.GetType().Equals(typeof(SharedMemoryRegionTimerDataItem)))
            {
                mTimerItems.Add((SharedMemoryRegionTimerDataItem)item);
            }
            else if(item.GetType().Equals(typeof(SharedMemoryRegionStringDataItem)))
            {
                mStringItems.Add((SharedMemoryRegionStringDataItem)item);
            }
        }

        /// <summary>
        /// Returns the target collection's Remove result. It returns false for null or for a type
        /// that matches none of the ten exact types.
        /// </summary>
        public bool Remove(SharedMemoryRegionDataItem item)
        {
            if (item == null)
            {
                return false;
            }

            // Each item is checked by exact runtime type, as in Add, so an item can only be
            // removed from the table it was placed in.
            if (item.GetType().Equals(typeof(SharedMemoryRegionBooleanDataItem)))
            {
                return mBooleanItems.Remove((SharedMemoryRegionBooleanDataItem)item);
            }
            else if (item.GetType().Equals(typeof(SharedMemoryRegionUInt8DataItem)))
            {
                return mUInt8Items.Remove((SharedMemoryRegionUInt8DataItem)item);
            }
            else if (item.GetType().Equals(typeof(SharedMemoryRegionInt8DataItem)))
            {
                return mInt8Items.Remove((SharedMemoryRegionInt8DataItem)item);
            }
            else if (item.GetType().Equals(typeof(SharedMemoryRegionUInt16DataItem)))
            {
                return mUInt16Items.Remove((SharedMemoryRegionUInt16DataItem)item);
            }
            else if (item.GetType().Equals(typeof(SharedMemoryRegionInt16DataItem)))
            {
                return mInt16Items.Remove((SharedMemoryRegionInt16DataItem)item);
            }
            else if (item.GetType().Equals(typeof(SharedMemoryRegionUInt32DataItem)))
            {
                return mUInt32Items.Remove((SharedMemoryRegionUInt32DataItem)item);
            }
            else if (item.GetType().Equals(typeof(SharedMemoryRegionInt32DataItem)))
            {
                return mInt32Items.Remove((SharedMemoryRegionInt32DataItem)item);
            }
            else if (item.GetType().Equals(typeof(SharedMemoryRegionFloat32DataItem)))
            {
                return mFloat32Items.Remove((SharedMemoryRegionFloat32DataItem)item);
            }
            else if (item.GetType().Equals(typeof(SharedMemoryRegionTimerDataItem)))
            {
                return mTimerItems.Remove((SharedMemoryRegionTimerDataItem)item);
            }
            else if (item.GetType().Equals(typeof(SharedMemoryRegionStringDataItem)))
            {
                return mStringItems.Remove((SharedMemoryRegionStringDataItem)item);
            }

            // Reached only when the exact type matched no branch.
            return false;           
        }

        /// <summary>
        /// Builds the Boolean table node. The label shows the element count, not the item count,
        /// and Tag holds the collection so the node can be mapped back to its items.
        /// </summary>
        public TreeNode GetBooleanTableRoot()
        {
            TreeNode node;

            // Child nodes are added only when the element count is above zero. For example, a
            // single item with ArraySize 0 gives "Boolean[0]" and no children.
            if (BooleanCount > 0)
            {
                // Image index and selected image index are both 1, as on every node this class
                // builds.
                node = new TreeNode(string.Format("Boolean[{0}]", BooleanCount), 1, 1)
                {
                    Tag = mBooleanItems,
                };

                for (int i = 0; i < mBooleanItems.Count; i++)
                {
                    // Each item supplies its own Root node. A WinForms TreeNode can have only one
                    // parent, so if Root returns the same node on every call, it must be detached
                    // from any earlier tree before this runs again.
                    node.Nodes.Add(mBooleanItems[i].Root);
                }
            }
            else
            {
                node = new TreeNode(string.Format("Boolean[{0}]", BooleanCount), 1, 1)
                {
                    Tag = mBooleanItems,
                };
            }

            // Marks the node as expanded before it is in any TreeView, so the table shows its
            // items once the tree is displayed.
            node.Expand();
            return node;
        }

        /// <summary>
        /// Same layout as GetBooleanTableRoot for the UInt8 table, labelled "UInt8[n]" with n taken
        /// from UInt8Count.
        /// </summary>
        public TreeNode GetUInt8TableRoot()
        {
            TreeNode node;

            if (UInt8Count > 0)
            {
                node = new TreeNode(string.Format("UInt8[{0}]", UInt8Count), 1, 1)
                {
                    Tag = mUInt8Items,
                };

                // Loops over items, not elements. Three items with a total ArraySize of 10 give a
                // label of "UInt8[10]" and three child nodes.
                for (int i = 0; i < mUInt8Items.Count; i++)
                {
                    node.Nodes.Add(mUInt8Items[i].Root);
                }
            }
            else
            {
                node = new TreeNode(string.Format("UInt8[{0}]", UInt8Count), 1, 1)
                {
                    Tag = mUInt8Items,
                };
            }

            node.Expand();
            return node;
        }

        /// <summary>
        /// Int8 table node: Tag is the Int8 collection, and children are added only when Int8Count
        /// is greater than zero.
        /// </summary>
        public TreeNode GetInt8TableRoot()
        {
            TreeNode node;

            if (Int8Count > 0)
            {
                node = new TreeNode(string.Format("Int8[{0}]", Int8Count), 1, 1)
                {
                    Tag = mInt8Items,
                };

                for (int i = 0; i < mInt8Items.Count; i++)
                {
                    node.Nodes.Add(mInt8Items[i].Root);
                }
            }
            else
            {
                node = new TreeNode(string.Format("Int8[{0}]", Int8Count), 1, 1)
                {
                    Tag = mInt8Items,
                };
            }

            node.Expand();
            return node;
        }

        /// <summary>
        /// UInt16 table node, built the same way. UInt16Count is evaluated twice on the non-empty
        /// path, once for the test and once for the label.
        /// </summary>
        public TreeNode GetUInt16TableRoot()
        {
            TreeNode node;

            if (UInt16Count > 0)
            {
                node = new TreeNode(string.Format("UInt16[{0}]", UInt16Count), 1, 1)
                {
                    Tag = mUInt16Items,
                };

                for (int i = 0; i < mUInt16Items.Count; i++)
                {
                    node.Nodes.Add(mUInt16Items[i].Root);
                }
            }
            else
            {
                node = new TreeNode(string.Format("UInt16[{0}]", UInt16Count), 1, 1)
                {
                    Tag = mUInt16Items,
                };
            }

            node.Expand();
            return node;
        }

        /// <summary>
        /// Int16 table node, labelled with the summed ArraySize of the Int16 items.
        /// </summary>
        public TreeNode GetInt16TableRoot()
        {
            TreeNode node;

            if (Int16Count > 0)
            {
                node = new TreeNode(string.Format("Int16[{0}]", Int16Count), 1, 1)
                {
                    Tag = mInt16Items,
                };

                for (int i = 0; i < mInt16Items.Count; i++)
                {
                    node.Nodes.Add(mInt16Items[i].Root);
                }
            }
            else
            {
                node = new TreeNode(string.Format("Int16[{0}]", Int16Count), 1, 1)
                {
                    Tag = mInt16Items,
                };
            }

            node.Expand();
            return node;
        }

        /// <summary>
        /// UInt32 table node. If the count is zero, the else branch builds the same labelled node
        /// without children.
        /// </summary>
        public TreeNode GetUInt32TableRoot()
        {
            TreeNode node;

            if (UInt32Count > 0)
            {
                node = new TreeNode(string.Format("UInt32[{0}]", UInt32Count), 1, 1)
                {
                    Tag = mUInt32Items,
                };

                for (int i = 0; i < mUInt32Items.Count; i++)
                {
                    node.Nodes.Add(mUInt32Items[i].Root);
                }
            }
            else
            {
                node = new TreeNode(string.Format("UInt32[{0}]", UInt32Count), 1, 1)
                {
                    Tag = mUInt32Items,
                };
            }

            node.Expand();
            return node;
        }

        /// <summary>
        /// Int32 table node. Tag holds mInt32Items so the tree can lead back to the live
        /// collection.
        /// </summary>
        public TreeNode GetInt32TableRoot()
        {
            TreeNode node;

            if (Int32Count > 0)
            {
                node = new TreeNode(string.Format("Int32[{0}]", Int32Count), 1, 1)
                {
                    Tag = mInt32Items,
                };

                for (int i = 0; i < mInt32Items.Count; i++)
                {
                    node.Nodes.Add(mInt32Items[i].Root);
                }
            }
            else
            {
                node = new TreeNode(string.Format("Int32[{0}]", Int32Count), 1, 1)
                {
                    Tag = mInt32Items,
                };
            }

            node.Expand();
            return node;
        }

        /// <summary>
        /// Float32 table node, built from Float32Count and the Float32 items' Root nodes.
        /// </summary>
        public TreeNode GetFloat32TableRoot()
        {
            TreeNode node;

            if (Float32Count > 0)
            {
                node = new TreeNode(string.Format("Float32[{0}]", Float32Count), 1, 1)
                {
                    Tag = mFloat32Items,
                };

                for (int i = 0; i < mFloat32Items.Count; i++)
                {
                    node.Nodes.Add(mFloat32Items[i].Root);
                }
            }
            else
            {
                node = new TreeNode(string.Format("Float32[{0}]", Float32Count), 1, 1)
                {
                    Tag = mFloat32Items,
                };
            }

            node.Expand();
            return node;
        }

        /// <summary>
        /// Timer table node, labelled "Timer[n]" with n the total ArraySize of the timer items.
        /// </summary>
        public TreeNode GetTimerTableRoot()
        {
            TreeNode node;

            if (TimerCount > 0)
            {
                node = new TreeNode(string.Format("Timer[{0}]", TimerCount), 1, 1)
                {
                    Tag = mTimerItems,
                };

                for (int i = 0; i < mTimerItems.Count; i++)
                {
                    node.Nodes.Add(mTimerItems[i].Root);
                }
            }
            else
            {
                node = new TreeNode(string.Format("Timer[{0}]", TimerCount), 1, 1)
                {
                    Tag = mTimerItems,
                };
            }

            node.Expand();
            return node;
        }

        /// <summary>
        /// String table node, the last of the ten children that GetRoot assembles.
        /// </summary>
        public TreeNode GetStringTableRoot()
        {
            TreeNode node;

            if (StringCount > 0)
            {
                node = new TreeNode(string.Format("String[{0}]", StringCount), 1, 1)
                {
                    Tag = mStringItems,
                };

                for (int i = 0; i < mStringItems.Count; i++)
                {
                    node.Nodes.Add(mStringItems[i].Root);
                }
            }
            else
            {
                node = new TreeNode(string.Format("String[{0}]", StringCount), 1, 1)
                {
                    Tag = mStringItems,
                };
            }

            node.Expand();
            return node;
        }

        /// <summary>
        /// Builds a new tree on each call. Its label is a snapshot of ToString, so later edits are
        /// not reflected until GetRoot is called again.
        /// </summary>
        public TreeNode GetRoot()
        {
            // Children appear in the same fixed type order as AllItems, each created by its own
            // table-root method.
            TreeNode[] nodes = { GetBooleanTableRoot(), GetUInt8TableRoot(), GetInt8TableRoot(), GetUInt16TableRoot(), GetInt16TableRoot(), GetUInt32TableRoot(), GetInt32TableRoot(), GetFloat32TableRoot(), GetTimerTableRoot(), GetStringTableRoot() };

            // Tag refers to this view model, so the tree's root node leads back to the region.
            return new TreeNode(ToString(), 1, 1, nodes)
            {
                Tag = this,
            };
        }

        /// <summary>
        /// Returns the live collection for the requested table.
        /// </summary>
        public IEnumerable<SharedMemoryRegionDataItem> GetTableItems(SharedMemoryRegionTableType type)
        {
            switch (type)
            {
                case SharedMemoryRegionTableType.Boolean:
                    return mBooleanItems;

                case SharedMemoryRegionTableType.UInt8:
                    return mUInt8Items;

                case SharedMemoryRegionTableType.Int8:
                    return mInt8Items;

                case SharedMemoryRegionTableType.UInt16:
                    return mUInt16Items;

                case SharedMemoryRegionTableType.Int16:
                    return mInt16Items;

                case SharedMemoryRegionTableType.UInt32:
                    return mUInt32Items;

                case SharedMemoryRegionTableType.Int32:
                    return mInt32Items;

                case SharedMemoryRegionTableType.Float32:
                    return mFloat32Items;

                case SharedMemoryRegionTableType.Timer:
                    return mTimerItems;

                // String and any other value, including a number not defined in the enum, fall
                // through to the string collection.
                default:
                    return mStringItems;
            }
        }
        
        /// <summary>
        /// Resets the dirty state, presumably after a save, by clearing each collection's own
        /// indicator and then the region flag.
        /// </summary>
        public void ClearChangedIndicator()
        {
            mBooleanItems.ClearChangedIndicator();
            mUInt8Items.ClearChangedIndicator();
            mInt8Items.ClearChangedIndicator();
            mUInt16Items.ClearChangedIndicator();
            mInt16Items.ClearChangedIndicator();
            mUInt32Items.ClearChangedIndicator();
            mInt32Items.ClearChangedIndicator();
            mFloat32Items.ClearChangedIndicator();
            mTimerItems.ClearChangedIndicator();
            mStringItems.ClearChangedIndicator();

            // Runs after the collections are cleared, so the region ends up clean even if a
            // collection raised HasChanged while clearing. Setting false raises no Changed event.
            HasRegionChangedSinceLastSave = false;
        }

        /// <summary>
        /// Produces text such as "*Region #3 (0x000000FF) [...]". The "*" appears only while dirty,
        /// and X8 pads the checksum to eight uppercase hex digits, so 255 becomes 000000FF.
        /// </summary>
        public override string ToString()
        {
            // Each call recomputes the checksum and asks SharedMemoryRegionExtensions for the
            // element and byte totals, so the text always reflects the current contents.
            return (HasRegionChangedSinceLastSave ? "*" : string.Empty) + string.Format("Region #{0} (0x{1:X8}) [{2} items, {3} bytes]", RegionNumber, VersionNumber, SharedMemoryRegionExtensions.GetSharedMemoryRegionTotalNumberOfElements(this), SharedMemoryRegionExtensions.GetSharedMemoryRegionSizeInBytes(this));
        }
    }
}
