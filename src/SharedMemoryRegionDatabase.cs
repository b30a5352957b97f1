using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Xml;

namespace LannoNo.Simulink.Blocksets.SharedMemoryRegion
{
    /// <summary>
    /// A file-backed, ordered list of regions. Adding, removing or inserting a region, and any
    /// change a region reports, sets the unsaved-changes flag; loading from a file and
    /// ClearChangedIndicator reset it.
    /// </summary>
    public sealed class SharedMemoryRegionDatabase : IEnumerable<SharedMemoryRegionViewModel>
    {
        #region Constants
        /// <summary>
        /// Define the minimum supported version of a shared memory region database file.
        /// </summary>
        public const int MINIMUM_VERSION = 1;
        /// <summary>
        /// Define the maximum supported version of a shared memory region database file.
        /// </summary>
        public const int MAXIMUM_VERSION = 1;
        #endregion // Constants

        #region Member Variables
        private FileInfo mFileInfo;

        /// <summary>
        /// Set by every edit to the region list and by every Changed event from a region. It is
        /// cleared only through ClearChangedIndicator.
        /// </summary>
        private bool mHasChangedSinceLastSaved;//indicator if this Database has any changes since the last save; start in an unchanged state

        /// <summary>
        /// The order of this list is the order used for saving, for enumeration and for the tree
        /// nodes.
        /// </summary>
        private List<SharedMemoryRegionViewModel> mViewModels;//storage for all the models in this database
        #endregion //Member Variables

        #region Public Properties
        /// <summary>
        /// Get the root node used in a tree view setting.
        /// </summary>
        /// <returns>TreeNode containing an icon, name, and children.</returns>
        public TreeNode GetRoot()
        {
            // There is one child node per region, in list order.
            TreeNode[] regionRoots = new TreeNode[mViewModels.Count];

            for (int i = 0; i < mViewModels.Count; i++)
            {
                regionRoots[i] = mViewModels[i].GetRoot();
            }

            // The root text comes from ToString, so the unsaved marker reflects the state at the
            // moment the tree is built. Rebuild the tree to refresh it. Tag holds this database so
            // handlers of the tree view can get back to it.
            TreeNode root = new TreeNode(this.ToString(), 0, 0, regionRoots)
            {
                Tag = this
            };

            // The root is expanded so its regions are visible as soon as the tree is shown.
            root.Expand();

            return root;
        }

        /// <summary>
        /// Get the file name of this SharedMemoryRegionDatabase.
        /// </summary>
        public string Name
        {
            get
            {
                // Only the file name, without its directory.
                return mFileInfo.Name;
            }
        }

        /// <summary>
        /// Get the full file path and name of this SharedMemoryRegionDatabase.
        /// </summary>
        public string DatabaseFileName
        {
            get
            {
                return mFileInfo.FullName;
            }
        }

        /// <summary>
        /// Get a flag that indicates if this database has any unsaved changes.
        /// </summary>
        public bool HasChangedSinceLastSaved
        {
            get
            {
                return mHasChangedSinceLastSaved;
            }
            private set
            {
                mHasChangedSinceLastSaved = value;
            }
        }
        #endregion //Public Properties

        #region Constructors
        /// <summary>
        /// Creates a new shared memory region database.
        /// </summary>
        /// <param name="fileInfo">FileInfo for this database.</param>
        /// <param name="version">Version of this database.</param>
        /// <param name="viewModels">Collection of shared memory region view models to include in this database.</param>
        public SharedMemoryRegionDatabase(FileInfo fileInfo, int version, IEnumerable<SharedMemoryRegionViewModel> viewModels)
        {
            mFileInfo = fileInfo;

            // A null sequence yields an empty database rather than an exception.
            if (viewModels != null)
            {
                foreach (SharedMemoryRegionViewModel viewModel in viewModels)
                {
                    // Each region is subscribed before the list is built, so any later change to a
                    // region marks the database as unsaved. The sequence is enumerated twice, once
                    // here and once for the copy.
                    viewModel.Changed += OnRegionChanged;
                }

                // The list is a copy of the sequence that was passed in. Later changes to the
                // caller's collection do not affect this database.
                mViewModels = new List<SharedMemoryRegionViewModel>(viewModels);
            }
            else
            {
                mViewModels = new List<SharedMemoryRegionViewModel>();
            }

            // A new database starts in the unchanged state, even though its regions may report
            // changes of their own.
            mHasChangedSinceLastSaved = false;
        }
        #endregion

        #region Database File Input
        /// <summary>
        /// Reads a database of shared memory region definitions from an xml file.
        /// </summary>
        /// <param name="fileName">Fully qualified name of a valid and currently existing xml file.</param>
        /// <returns>New database loaded with view models.</returns>
        public static SharedMemoryRegionDatabase ReadFromFile(string fileName)
        {
            List<SharedMemoryRegionViewModel> viewModels = new List<SharedMemoryRegionViewModel>();
            int version;

            XmlReaderSettings settings = new XmlReaderSettings()
            {
                CloseInput = true,
                IgnoreComments = true,
                IgnoreWhitespace = true
            };

            // Because CloseInput is set, disposing the reader also closes the file stream opened
            // here. This happens even when a validation exception escapes.
            using (XmlReader reader = XmlReader.Create(File.OpenRead(fileName), settings))
            {
                while (reader.Read())
                {
                    // Only the first ASBSharedMemoryRegionDatabase element is used, because a
                    // valid one returns from the method. Any content that comes before that
                    // element is skipped.
                    if(reader.NodeType == XmlNodeType.Element && reader.IsStartElement("ASBSharedMemoryRegionDatabase"))
                    {
                        if(!reader.HasAttributes || string.IsNullOrWhiteSpace(reader.GetAttribute("Version")))
                        {
                            throw new XmlException("Missing required \"Version\" attribute of root node \"ASBSharedMemoryRegionDatabase\"");
                        }

                        // The version must parse as an integer within MINIMUM_VERSION to
                        // MAXIMUM_VERSION. With both set to 1, only "1" is accepted.
                        if (!int.TryParse(reader.GetAttribute("Version"), out version) || version < MINIMUM_VERSION || version > MAXIMUM_VERSION)
                        {
                            throw new XmlException(string.Format("Invalid database version number of {0}.  The version number must be between {1} and {2} inclusive.", reader.GetAttribute("Version"), MINIMUM_VERSION, MAXIMUM_VERSION));
                        }

                        // Each supported version needs its own branch here. A version that passes
                        // the range check but has no branch falls through to the loop and ends in
                        // a null return.
                        if (version == 1)
                        {
                            ParseRootDatabaseNodeVersion1(reader, viewModels);
                            SharedMemoryRegionDatabase newDatabase = new SharedMemoryRegionDatabase(new FileInfo(fileName), version, viewModels);
                            // The constructor already leaves the database unchanged; this call
                            // also resets each region's own indicator after it was built from the
                            // file.
                            newDatabase.ClearChangedIndicator();
                            return newDatabase;
                        }
                    }
                }
            }

            // Reached only when the file contains no root database element. Callers get null
            // instead of an exception in that case.
            return null;
        }
        #endregion // Database File Input

        #region Database File Output
        /// <summary>
        /// Writes a database of shared memory region definitions to an xml file.
        /// </summary>
        /// <param name="fileName">Fully qualified name of an existing or non-existing xml file.
        /// If the file already exists, it will be overwritten without further notice.  If the file does
        /// not exist, it will be created.  This method cannot be used to create directories as well as files.</param>
        /// <param name="database">SharedMemoryRegionDatabase containing all the shared memory view models to write to the file.  If
        /// a null database is passed, a file with an empty root element will be created or overwritten.</param>
        private static void WriteToFile(string fileName, SharedMemoryRegionDatabase database)
        {
            XmlWriterSettings settings = new XmlWriterSettings()
            {
                CloseOutput = true,
                Indent = true,
                CheckCharacters = true,
                Encoding = System.Text.Encoding.UTF8
            };

            using (XmlWriter writer = XmlWriter.Create(fileName, settings))
            {
                writer.WriteStartDocument();

                writer.WriteStartElement("ASBSharedMemoryRegionDatabase");

                // The file is always written in the newest supported format, whatever version it
                // was read as.
                writer.WriteAttributeString("Version", MAXIMUM_VERSION.ToString());

                // A null database still produces a valid file that contains only the root element
                // and its Version attribute.
                if (database != null)
                {
                    // Regions are written in list order, so a save followed by a load keeps the
                    // same order.
                    foreach (SharedMemoryRegionViewModel region in database)
                    {
                        WriteSharedMemoryRegionVersion1(writer, region);
                    }
                }

                writer.WriteEndElement();

                writer.WriteEndDocument();
            }
        }
        #endregion // Database File Output

        #region File Parsing
        /// <summary>
        /// Reads to the end of the document and turns every SharedMemoryRegion start element into a
        /// region. Regions are kept in the order they appear in the file.
        /// </summary>
        private static void ParseRootDatabaseNodeVersion1(XmlReader reader, List<SharedMemoryRegionViewModel> viewModels)
        {
            while (reader.Read())
            {
                //Read a shared memory region node
                if (reader.IsStartElement("SharedMemoryRegion"))
                {
                    // ReadSubtree hands the region parser a reader limited to this one
                    // SharedMemoryRegion element, so it cannot read past the region's end tag. The
                    // second argument is the 1-based position of the region in the file; it is
                    // used only in error messages, so the third region is reported as "node #3".
                    viewModels.Add(ParseSharedMemoryRegionVersion1(reader.ReadSubtree(), viewModels.Count + 1));
                }
            }
        }

        private static SharedMemoryRegionViewModel ParseSharedMemoryRegionVersion1(XmlReader reader, int sharedMemoryRegionElementNumber)
        {
            int regionNumber;
            int versionNumber;
            string description;

            // There is one collection per data type, filled from any number of Table elements of
            // that type. The order of tables in the file does not affect the result.
            SharedMemoryRegionDataItemCollection<SharedMemoryRegionBooleanDataItem> boolTable = new SharedMemoryRegionDataItemCollection<SharedMemoryRegionBooleanDataItem>();
            SharedMemoryRegionDataItemCollection<SharedMemoryRegionUInt8DataItem> uint8Table = new SharedMemoryRegionDataItemCollection<SharedMemoryRegionUInt8DataItem>();
            SharedMemoryRegionDataItemCollection<SharedMemoryRegionInt8DataItem> int8Table = new SharedMemoryRegionDataItemCollection<SharedMemoryRegionInt8DataItem>();
            SharedMemoryRegionDataItemCollection<SharedMemoryRegionUInt16DataItem> uint16Table = new SharedMemoryRegionDataItemCollection<SharedMemoryRegionUInt16DataItem>();
            SharedMemoryRegionDataItemCollection<SharedMemoryRegionInt16DataItem> int16Table = new SharedMemoryRegionDataItemCollection<SharedMemoryRegionInt16DataItem>();
            SharedMemoryRegionDataItemCollection<SharedMemoryRegionUInt32DataItem> uint32Table = new SharedMemoryRegionDataItemCollection<SharedMemoryRegionUInt32DataItem>();
            SharedMemoryRegionDataItemCollection<SharedMemoryRegionInt32DataItem> int32Table = new SharedMemoryRegionDataItemCollection<SharedMemoryRegionInt32DataItem>();
            SharedMemoryRegionDataItemCollection<SharedMemoryRegionFloat32DataItem> float32Table = new SharedMemoryRegionDataItemCollection<SharedMemoryRegionFloat32DataItem>();
            SharedMemoryRegionDataItemCollection<SharedMemoryRegionTimerDataItem> timerTable = new SharedMemoryRegionDataItemCollection<SharedMemoryRegionTimerDataItem>();
            SharedMemoryRegionDataItemCollection<SharedMemoryRegionStringDataItem> stringTable = new SharedMemoryRegionDataItemCollection<SharedMemoryRegionStringDataItem>();

            //Move to the root node of the Shared Memory Region
            if (!reader.Read() || !reader.HasAttributes)
            {
                throw new XmlException(string.Format("Shared memory region node #{0} is missing all required attributes.", sharedMemoryRegionElementNumber));
            }

            // The region number must parse as an integer from 0 to 127 inclusive. Blank,
            // non-numeric and out-of-range values all raise the same exception.
            if (string.IsNullOrWhiteSpace(reader.GetAttribute("RegionNumber")) 
                || !int.TryParse(reader.GetAttribute("RegionNumber"), out regionNumber) 
                || regionNumber < SharedMemoryRegionViewModel.MINIMUM_REGION_NUMBER 
                || regionNumber > SharedMemoryRegionViewModel.MAXIMUM_REGION_NUMBER)
            {
                throw new XmlException(string.Format("Invalid region number attribute \"{0}\" of shared memory region node #{1}. The region number must be an integer value between {2} and {3} inclusive.", 
                    reader.GetAttribute("RegionNumber"), 
                    sharedMemoryRegionElementNumber, 
                    SharedMemoryRegionViewModel.MINIMUM_REGION_NUMBER, 
                    SharedMemoryRegionViewModel.MAXIMUM_REGION_NUMBER));
            }

            // The version number is tried as decimal first and only then as hexadecimal. "10"
            // therefore always reads as ten, and "1A" reads as 26 only because it fails the
            // decimal parse. Any value that is valid decimal is never taken as hex.
            if (string.IsNullOrWhiteSpace(reader.GetAttribute("VersionNumber")) 
                || (!int.TryParse(reader.GetAttribute("VersionNumber"), out versionNumber) 
                    && !int.TryParse(reader.GetAttribute("VersionNumber"), System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.CurrentCulture, out versionNumber)
                    ))
            {
                throw new XmlException(string.Format("Invalid version number attribute \"{0}\" of shared memory region node #{1}. The version number must be a valid integer value.",
                    reader.GetAttribute("VersionNumber"),
                    sharedMemoryRegionElementNumber));
            }

            // A Description that is missing or contains only whitespace is stored as an empty
            // string, never as null.
            if (!string.IsNullOrWhiteSpace(reader.GetAttribute("Description")))
            {
                description = reader.GetAttribute("Description");
            }
            else
            {
                description = string.Empty;
            }

            //Read the Table nodes of the shared memory region
            while (reader.Read())
            {
                if (reader.IsStartElement("Table"))
                {
                    //Count items in this table
                    int itemCount = 0;

                    string tableType = reader.GetAttribute("Type");

                    // A Table with a missing or empty Type attribute is rejected before any of its
                    // items are read.
                    if (string.IsNullOrEmpty(tableType))
                    {
                        throw new XmlException(string.Format("Invalid or missing Type attribute \"{0}\" in Table child element of shared memory region node #{1}. Only Boolean, UInt8, Int8, UInt16, Int16, UInt32, Int32, Float32, Timer, and String types are allowed.",
                            tableType,
                            sharedMemoryRegionElementNumber));
                    }

                    //Read the Item nodes of this table
                    if (!reader.IsEmptyElement)
                    {
                        // Items are read until the first node that is neither an Item start nor an
                        // Item end tag, normally the Table end tag. The break below returns control
                        // to the outer loop, which then continues with the next Table.
                        while (reader.Read())
                        {
                            if (reader.IsStartElement("Item"))
                            {
                                itemCount++;

                                int newArraySize;

                                string newName;

                                string newDescription;

                                if (!reader.HasAttributes)
                                {
                                    throw new XmlException(string.Format("Table \"{0}\" of shared memory region node #{1} is missing all required attributes.",tableType,sharedMemoryRegionElementNumber));
                                }

                                // ArraySize must be present and must parse as an integer greater
                                // than 0. Anything else stops the whole load with an exception.
                                if (string.IsNullOrEmpty(reader.GetAttribute("ArraySize")) || !int.TryParse(reader.GetAttribute("ArraySize"), out newArraySize) || newArraySize <= 0)
                                {
                                    throw new XmlException(string.Format("Table \"{0}\" of shared memory region node #{1} contains a child node with a missing or invalid ArraySize attribute.  The ArraySize attribute is required to be a scalar integer strictly greater than 0.", tableType, sharedMemoryRegionElementNumber));
                                }

                                //Generate a name if the XML data is poorly formed...
                                if(string.IsNullOrWhiteSpace(reader.GetAttribute("Name")))
                                {
                                    // A blank or missing name is replaced by the table type and
                                    // the item's 1-based position within this Table element. For
                                    // example, the third item of a UInt8 table becomes "UInt8_3".
                                    // The counter restarts for every Table element.
                                    newName = string.Format("{0}_{1}",tableType,itemCount);
                                }
                                else
                                {
                                    newName = reader.GetAttribute("Name");
                                }

                                //If we have no Description attribute, it's basically not a fatal error...
                                if (string.IsNullOrWhiteSpace(reader.GetAttribute("Description")))
                                {
                                    // A missing Description on an item is tolerated and stored as
                                    // an empty string, so the writer always has a non-null value
                                    // to emit.
                                    newDescription = string.Empty;
                                }
                                else
                                {
                                    newDescription = reader.GetAttribute("Description");
                                }

                                switch (tableType)
                                {
                                    case "Boolean":
                                        // The index handed to each item is the count of the typed
                                        // collection before the add, so it is 0-based. If two
                                        // Table elements share a type, their items fall into one
                                        // collection and the numbering continues across both.
                                        boolTable.Add(new SharedMemoryRegionBooleanDataItem(boolTable.Count, newArraySize, newName, newDescription));
                                        break;
                                    case "UInt8":
                                        uint8Table.Add(new SharedMemoryRegionUInt8DataItem(uint8Table.Count, newArraySize, newName, newDescription));
                                        break;
                                    case "Int8":
                                        int8Table.Add(new SharedMemoryRegionInt8DataItem(int8Table.Count, newArraySize, newName, newDescription));
                                        break;
                                    case "UInt16":
                                        uint16Table.Add(new SharedMemoryRegionUInt16DataItem(uint16Table.Count, newArraySize, newName, newDescription));
                                        break;
                                    case "Int16":
                                        int16Table.Add(new SharedMemoryRegionInt16DataItem(int16Table.Count, newArraySize, newName, newDescription));
                                        break;
                                    case "UInt32":
                                        uint32Table.Add(new SharedMemoryRegionUInt32DataItem(uint32Table.Count, newArraySize, newName, newDescription));
                                        break;
                                    case "Int32":
                                        int32Table.Add(new SharedMemoryRegionInt32DataItem(int32Table.Count, newArraySize, newName, newDescription));
                                        break;
                                    case "Float32":
                                        float32Table.Add(new SharedMemoryRegionFloat32DataItem(float32Table.Count, newArraySize, newName, newDescription));
                                        break;
                                    case "Timer":
                                        timerTable.Add(new SharedMemoryRegionTimerDataItem(timerTable.Count, newArraySize, newName, newDescription));
                                        break;
                                    case "String":
                                        stringTable.Add(new SharedMemoryRegionStringDataItem(stringTable.Count, newArraySize, newName, newDescription));
                                        break;
                                    // An unknown type is only detected when its table holds at
                                    // least one Item. A Table of an unknown type with no items is
                                    // passed over without an error.
                                    default:
                                        throw new XmlException(string.Format("Invalid Type attribute \"{0}\" in Table child element of shared memory region node #{1}. Only Boolean, UInt8, Int8, UInt16, Int16, UInt32, Int32, Float32, Timer, and String types are allowed.",
                                        tableType,
                                        sharedMemoryRegionElementNumber));
                                }
                            }
                            else if (reader.NodeType != XmlNodeType.EndElement || reader.Name != "Item")
                            {
                                // Leaving the item loop here does not end the region. The outer
                                // while keeps reading, so any later Table elements in the same
                                // region are still parsed.
                                break;
                            }
                        }
                    }
                }
            }

            // Every typed collection is passed on even when it is empty, so the view model always
            // receives all ten tables.
            return new SharedMemoryRegionViewModel(regionNumber, versionNumber, boolTable, uint8Table, int8Table, uint16Table, int16Table, uint32Table, int32Table, float32Table, timerTable, stringTable) { Description = description };
        }
        #endregion // File Parsing

        #region File Writing
        /// <summary>
        /// Writes a tagged xml representation of a SharedMemoryRegionViewModel to an XmlWriter.
        /// </summary>
        /// <param name="writer">XmlWriter to write the data to.</param>
        /// <param name="sharedMemoryRegion">SharedMemoryRegionViewModel to be serialized.</param>
        /// <remarks>Empty data tables are written but contain no child elements.</remarks>
        /// <para>
        /// Here is a tagged sample of the contents of a view model written with this method for reference:
        /// </para>
        /// 
        /// <para>
        ///     <SharedMemoryRegion RegionNumber="0" VersionNumber="0">
        ///         <Table Type="Boolean">
        ///             <Item ArraySize="2" Name="TV_BOOL_1" Description="Some Description"/>
        ///             <Item ArraySize="3" Name="TV_BOOL_2"
        ///                 Description="Some Description."/>
        ///             <Item ArraySize="4" Name="TV_BOOL_3" Description=""/>
        ///         </Table>
        ///         <Table Type="UInt32">
        ///             <Item ArraySize="4" Name="TV_UINT_1" Description="Some Description"/>
        ///             <Item ArraySize="5" Name="TV_UINT_2"
        ///                 Description="Some Description."/>
        ///             <Item ArraySize="3" Name="TV_UINT_3" Description=""/>
        ///         </Table>
        ///         <Table Type="Int32">
        ///             <Item ArraySize="5" Name="TV_INT_1" Description="Some Description"/>
        ///             <Item ArraySize="3" Name="TV_INT_2"
        ///                 Description="Some Description."/>
        ///             <Item ArraySize="4" Name="TV_INT_3" Description=""/>
        ///         </Table>
        ///         <Table Type="Float32">
        ///             <Item ArraySize="5" Name="TV_FLOAT_1" Description="Some Description"/>
        ///             <Item ArraySize="3" Name="TV_FLOAT_2"
        ///                 Description="Some Description."/>
        ///             <Item ArraySize="4" Name="TV_FLOAT_3" Description=""/>
        ///         </Table>
        ///         <Table Type="Timer">
        ///             <Item ArraySize="5" Name="TV_TIME_1" Description="Some Description"/>
        ///             <Item ArraySize="3" Name="TV_TIME_2"
        ///                 Description="Some Description."/>
        ///             <Item ArraySize="4" Name="TV_TIME_3" Description=""/>
        ///         </Table>
        ///         <Table Type="String">
        ///             <Item ArraySize="1" Name="REFERENCE_PATH" Description=""/>
        ///         </Table>
        ///     </SharedMemoryRegion>
        /// </para>
        /// <para>
        /// The root SharedMemoryRegion element always has a RegionNumber and a VersionNumber attribute as required
        /// attributes.  An example is given below:
        /// </para>
        /// <para>
        ///     <SharedMemoryRegion RegionNumber="0" VersionNumber="0" Description="Application Shared Memory Region">
        ///     </SharedMemoryRegion>
        /// </para>
        public static void WriteSharedMemoryRegionVersion1(XmlWriter writer, SharedMemoryRegionViewModel sharedMemoryRegion)
        {
            // Writes the same element and attribute layout that ParseSharedMemoryRegionVersion1
            // expects, so a saved region reloads unchanged.
            writer.WriteStartElement("SharedMemoryRegion");

            writer.WriteAttributeString("RegionNumber", sharedMemoryRegion.RegionNumber.ToString());

            writer.WriteAttributeString("VersionNumber", sharedMemoryRegion.VersionNumber.ToString());

            if (!string.IsNullOrEmpty(sharedMemoryRegion.Description))
            {
                writer.WriteAttributeString("Description", sharedMemoryRegion.Description);
            }
            else
            {
                // The Description attribute is always written, as an empty string when the
                // description is null or empty. The reader treats an empty value the same way it
                // treats a missing one.
                writer.WriteAttributeString("Description", string.Empty);
            }

            // All ten tables are written in a fixed order, even when they are empty. The reader
            // does not depend on this order or on empty tables being present.
            writer.WriteStartElement("Table");
            writer.WriteAttributeString("Type", "Boolean");
            foreach (SharedMemoryRegionBooleanDataItem boolItem in sharedMemoryRegion.BooleanItems)
            {
                writer.WriteStartElement("Item");
                writer.WriteAttributeString("ArraySize", boolItem.ArraySize.ToString());
                writer.WriteAttributeString("Name", boolItem.Name);
                writer.WriteAttributeString("Description", boolItem.Description);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();

            writer.WriteStartElement("Table");
            writer.WriteAttributeString("Type", "UInt8");
            foreach (SharedMemoryRegionUInt8DataItem uint8Item in sharedMemoryRegion.UInt8Items)
            {
                writer.WriteStartElement("Item");
                writer.WriteAttributeString("ArraySize", uint8Item.ArraySize.ToString());
                writer.WriteAttributeString("Name", uint8Item.Name);
                writer.WriteAttributeString("Description", uint8Item.Description);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();

            writer.WriteStartElement("Table");
            writer.WriteAttributeString("Type", "Int8");
            foreach (SharedMemoryRegionInt8DataItem int8Item in sharedMemoryRegion.Int8Items)
            {
                writer.WriteStartElement("Item");
                writer.WriteAttributeString("ArraySize", int8Item.ArraySize.ToString());
                writer.WriteAttributeString("Name", int8Item.Name);
                writer.WriteAttributeString("Description", int8Item.Description);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();

            writer.WriteStartElement("Table");
            writer.WriteAttributeString("Type", "UInt16");
            foreach (SharedMemoryRegionUInt16DataItem uint16Item in sharedMemoryRegion.UInt16Items)
            {
                writer.WriteStartElement("Item");
                writer.WriteAttributeString("ArraySize", uint16Item.ArraySize.ToString());
                writer.WriteAttributeString("Name", uint16Item.Name);
                writer.WriteAttributeString("Description", uint16Item.Description);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();

            writer.WriteStartElement("Table");
            writer.WriteAttributeString("Type", "Int16");
            foreach (SharedMemoryRegionInt16DataItem int16Item in sharedMemoryRegion.Int16Items)
            {
                writer.WriteStartElement("Item");
                writer.WriteAttributeString("ArraySize", int16Item.ArraySize.ToString());
                writer.WriteAttributeString("Name", int16Item.Name);
                writer.WriteAttributeString("Description", int16Item.Description);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();

            writer.WriteStartElement("Table");
            writer.WriteAttributeString("Type", "UInt32");
            foreach (SharedMemoryRegionUInt32DataItem uint32Item in sharedMemoryRegion.UInt32Items)
            {
                writer.WriteStartElement("Item");
                writer.WriteAttributeString("ArraySize", uint32Item.ArraySize.ToString());
                writer.WriteAttributeString("Name", uint32Item.Name);
                writer.WriteAttributeString("Description", uint32Item.Description);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();

            writer.WriteStartElement("Table");
            writer.WriteAttributeString("Type", "Int32");
            foreach (SharedMemoryRegionInt32DataItem int32Item in sharedMemoryRegion.Int32Items)
            {
                writer.WriteStartElement("Item");
                writer.WriteAttributeString("ArraySize", int32Item.ArraySize.ToString());
                writer.WriteAttributeString("Name", int32Item.Name);
                writer.WriteAttributeString("Description", int32Item.Description);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();

            writer.WriteStartElement("Table");
            writer.WriteAttributeString("Type", "Float32");
            foreach (SharedMemoryRegionFloat32DataItem float32Item in sharedMemoryRegion.Float32Items)
            {
                writer.WriteStartElement("Item");
                writer.WriteAttributeString("ArraySize", float32Item.ArraySize.ToString());
                writer.WriteAttributeString("Name", float32Item.Name);
                writer.WriteAttributeString("Description", float32Item.Description);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();

            writer.WriteStartElement("Table");
            writer.WriteAttributeString("Type", "Timer");
            foreach (SharedMemoryRegionTimerDataItem timerItem in sharedMemoryRegion.TimerItems)
            {
                writer.WriteStartElement("Item");
                writer.WriteAttributeString("ArraySize", timerItem.ArraySize.ToString());
                writer.WriteAttributeString("Name", timerItem.Name);
                writer.WriteAttributeString("Description", timerItem.Description);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();

            writer.WriteStartElement("Table");
            writer.WriteAttributeString("Type", "String");
            foreach (SharedMemoryRegionStringDataItem stringItem in sharedMemoryRegion.StringItems)
            {
                writer.WriteStartElement("Item");
                writer.WriteAttributeString("ArraySize", stringItem.ArraySize.ToString());
                writer.WriteAttributeString("Name", stringItem.Name);
                writer.WriteAttributeString("Description", stringItem.Description);
                writer.WriteEndElement();
            }
            writer.WriteEndElement();

            writer.WriteEndElement();
        }
        #endregion // File Writing

        #region Data Collection Implementation
        /// <summary>
        /// Writes this entire database to an XML file.
        /// </summary>
        /// <remarks>Empty data tables are written but contain no child elements.
        /// <para/>
        /// In the AsbSharedMemoryRegionViewModel version 1 schema:
        /// The root DatabaseElement always has a Version attribute.
        /// The root SharedMemoryRegion element always has a RegionNumber and a VersionNumber attribute as required
        /// attributes and always has a Description attribute, which is empty if Description is null or empty.
        /// The Table element always has a Type attribute and is present even if the number of items in the table is
        /// zero.
        /// The Item element always has a Name, Description, and ArraySize attribute.
        /// <para/>
        /// Here is a tagged sample of the contents of a view model written with this method for reference:
        /// <para/>
        ///     <ASBSharedMemoryRegionDatabase Version="1">
        ///         <SharedMemoryRegion RegionNumber="0" VersionNumber="0">
        ///             <Table Type="Boolean">
        ///                 <Item ArraySize="2" Name="TV_BOOL_1" Description="Some Description"/>
        ///                 <Item ArraySize="3" Name="TV_BOOL_2"
        ///                     Description="Some Description."/>
        ///                 <Item ArraySize="4" Name="TV_BOOL_3" Description=""/>
        ///             </Table>
        ///             <Table Type="UInt32">
        ///                 <Item ArraySize="4" Name="TV_UINT_1" Description="Some Description"/>
        ///                 <Item ArraySize="5" Name="TV_UINT_2"
        ///                     Description="Some Description."/>
        ///                 <Item ArraySize="3" Name="TV_UINT_3" Description=""/>
        ///             </Table>
        ///             <Table Type="Int32">
        ///                 <Item ArraySize="5" Name="TV_INT_1" Description="Some Description"/>
        ///                 <Item ArraySize="3" Name="TV_INT_2"
        ///                     Description="Some Description."/>
        ///                 <Item ArraySize="4" Name="TV_INT_3" Description=""/>
        ///             </Table>
        ///             <Table Type="Float32">
        ///                 <Item ArraySize="5" Name="TV_FLOAT_1" Description="Some Description"/>
        ///                 <Item ArraySize="3" Name="TV_FLOAT_2"
        ///                     Description="Some Description."/>
        ///                 <Item ArraySize="4" Name="TV_FLOAT_3" Description=""/>
        ///             </Table>
        ///             <Table Type="Timer">
        ///                 <Item ArraySize="5" Name="TV_TIME_1" Description="Some Description"/>
        ///                 <Item ArraySize="3" Name="TV_TIME_2"
        ///                     Description="Some Description."/>
        ///                 <Item ArraySize="4" Name="TV_TIME_3" Description=""/>
        ///             </Table>
        ///             <Table Type="String">
        ///                 <Item ArraySize="1" Name="REFERENCE_PATH" Description=""/>
        ///             </Table>
        ///         </SharedMemoryRegion>
        ///         <SharedMemoryRegion RegionNumber="0" VersionNumber="0" Description="Application Shared Memory Region">
        ///         </SharedMemoryRegion>
        ///     </ASBSharedMemoryRegionDatabase>
        /// </remarks>
        /// <param name="fileName">Complete path and filename to write the file to.</param>
        public void WriteToFile(string fileName)
        {
            // Saves this database through the static writer, which overwrites any existing file at
            // that path.
            WriteToFile(fileName, this);
        }
        #endregion // Data Collection Implementation

        #region Helper Methods
        /// <summary>
        /// Add a shared memory region to end of this database.
        /// </summary>
        /// <param name="sharedMemoryRegion">New SharedMemoryRegionViewModel to be added.</param>
        public void Add(SharedMemoryRegionViewModel sharedMemoryRegion)
        {
            // A null region is ignored, and the database stays unchanged.
            if (sharedMemoryRegion != null)
            {
                sharedMemoryRegion.Changed += OnRegionChanged;
                mViewModels.Add(sharedMemoryRegion);
                this.HasChangedSinceLastSaved = true;
            }
        }

        /// <summary>
        /// Removes the specified shared memory region from this database.
        /// </summary>
        /// <param name="sharedMemoryRegion">Shared memory region to be removed.</param>
        /// <returns>True if this database contained this region, false otherwise.</returns>
        public bool Remove(SharedMemoryRegionViewModel sharedMemoryRegion)
        {
            // The region is unsubscribed only if it was really in the list, so a region that was
            // never added is left untouched.
            if (sharedMemoryRegion != null && mViewModels.Remove(sharedMemoryRegion))
            {
                // Once removed, changes to the region no longer mark this database as unsaved.
                sharedMemoryRegion.Changed -= OnRegionChanged;

                this.HasChangedSinceLastSaved = true;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Adds the specified shared memory region at a given location in this database.  If the insertion index is greater than the number of items in this database,
        /// the new shared memory region is appended.
        /// </summary>
        /// <param name="index">Index where the new item will be inserted.</param>
        /// <param name="sharedMemoryRegion">Shared memory region to be inserted.</param>
        public void Insert(int index, SharedMemoryRegionViewModel sharedMemoryRegion)
        {
            if (sharedMemoryRegion != null)
            {
                // An index at or past the end appends through Add, which also subscribes the
                // region. A negative index reaches List.Insert, which throws
                // ArgumentOutOfRangeException.
                if (index >= this.mViewModels.Count)
                {
                    this.Add(sharedMemoryRegion);
                }
                else
                {
                    // The region is subscribed here as well, so it is tracked the same way as one
                    // added at the end.
                    sharedMemoryRegion.Changed += OnRegionChanged;
                    mViewModels.Insert(index, sharedMemoryRegion);
                }

                // Covers the insert-in-place path. On the append path Add has already set the
                // flag, and setting it again has no further effect.
                this.HasChangedSinceLastSaved = true;
            }
        }

        /// <summary>
        /// Clears the changed indicator of this database and of every shared memory region in it.
        /// </summary>
        public void ClearChangedIndicator()
        {
            this.HasChangedSinceLastSaved = false;
            // Regions are cleared too, so a region's own flag does not stay set after a save.
            foreach (SharedMemoryRegionViewModel region in this)
            {
                region.ClearChangedIndicator();
            }
        }

        /// <summary>
        /// Invoked when a shared memory region of this database changes; marks this database as changed.
        /// </summary>
        private void OnRegionChanged(object sender, EventArgs e)
        {
            // Any change in any region counts as an unsaved change of the whole database.
            this.HasChangedSinceLastSaved = true;
        }

        public override string ToString()
        {
            if (this.HasChangedSinceLastSaved)
            {
                // The asterisk prefix marks unsaved changes in the tree label, for example
                // "*regions.xml".
                return "*" + this.Name;
            }
            return this.Name;
        }
        #endregion

        #region IEnumerable<SharedMemoryRegionViewModel> Members
        public IEnumerator<SharedMemoryRegionViewModel> GetEnumerator()
        {
            // This returns the list's own enumerator, so adding or removing regions during a
            // foreach throws InvalidOperationException.
            return this.mViewModels.GetEnumerator();
        }
        #endregion

        #region IEnumerable Members
        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.mViewModels.GetEnumerator();
        }
        #endregion
    }
}
