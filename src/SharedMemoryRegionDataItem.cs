/*
 * Describes the named entries of a shared memory region, each an array of one element type, and
 * maps each entry's Index and ArraySize to a byte offset, a bit position and a bit length. The
 * abstract base holds the editable fields and raises DataChanged when the size, name or
 * description is assigned. It also renders the item as CSV, as tab-delimited text, as a display
 * string and as a tree node. Each sealed subclass fixes one table type and decides how Index is
 * scaled. The Boolean item reads Index as a bit offset, the 8-bit items read it as a byte offset,
 * and the wider items multiply it by an element-size constant on SharedMemoryRegionViewModel.
 */
using System;

namespace LannoNo.Simulink.Blocksets.SharedMemoryRegion
{
    using System.Windows.Forms;

    public abstract class SharedMemoryRegionDataItem
    {
        /// <summary>
        /// Position of the item within its table, counted in elements of the item's own type; each
        /// subclass turns it into StartByte and BitPosition.
        /// </summary>
        private int mIndex;
        private int mArraySize;
        private string mName;
        private string mDescription;

        /// <summary>
        /// Raised after ArraySize, Name or Description is assigned, even when the new value equals
        /// the old one.
        /// </summary>
        public event EventHandler<EventArgs> DataChanged;

        /// <summary>
        /// Setting Index raises no DataChanged, so a container can renumber its items in response
        /// to DataChanged without starting another round of renumbering.
        /// </summary>
        public int Index
        {
            get { return mIndex; }
            set { mIndex = value; }
        }

        public int ArraySize
        {
            get { return mArraySize; }
            set
            {
                mArraySize = value;
                if (DataChanged != null)
                    DataChanged(this, EventArgs.Empty);
            }
        }

        public string Name
        {
            get { return mName; }
            set
            {
                mName = value;
                if (DataChanged != null)
                    DataChanged(this, EventArgs.Empty);
            }
        }

        public string Description
        {
            get { return mDescription; }
            set
            {
                mDescription = value;
                if (DataChanged != null)
                    DataChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Builds a new TreeNode on every read, labelled with ToString() and using image index 2
        /// for both the normal and the selected state; Tag carries the item back to whoever handles
        /// the node. The label is fixed when the node is created and does not follow later edits.
        /// </summary>
        public TreeNode Root
        {
            get
            {
                return new TreeNode(ToString(), 2, 2)
                {
                    Tag = this
                };
            }
        }

        /// <summary>
        /// Names the table of the region the item belongs to; each subclass returns a fixed value.
        /// </summary>
        public abstract SharedMemoryRegionTableType TableType { get; }

        /// <summary>
        /// Byte offset of the item's first element, derived from Index.
        /// </summary>
        public abstract int StartByte { get; }

        /// <summary>
        /// Total number of bits taken by all ArraySize elements.
        /// </summary>
        public abstract int BitLength { get; }

        /// <summary>
        /// Bit offset within the byte at StartByte; only the Boolean item returns anything other
        /// than 0.
        /// </summary>
        public abstract int BitPosition { get; }

        protected SharedMemoryRegionDataItem() { }

        /// <summary>
        /// Joins Name, ArraySize and Description with commas, in that order, with no header and no
        /// line ending.
        /// </summary>
        public string GetCsvString()
        {
            return string.Format("{0},{1},{2}",
                Name,
                ArraySize,
                Description);
        }

        /// <summary>
        /// Holds the same three fields as GetCsvString, separated by tabs; the collection stacks
        /// these one per line.
        /// </summary>
        public string GetTabDelimitedString()
        {
            return string.Format("{0}\t{1}\t{2}",
                Name,
                ArraySize,
                Description);
        }
        
        /// <summary>
        /// Renders as "[Index]: Name (StartByte.BitPosition.ArraySize)". For a Boolean item with
        /// Index 13, ArraySize 2 and Name "Run", StartByte is 13 / 8 = 1 and BitPosition is 13 % 8
        /// = 5, which gives "[13]: Run (1.5.2)".
        /// </summary>
        public override string ToString()
        {
            return string.Format("[{0}]: {1} ({2}.{3}.{4})",
                Index,
                Name,
                StartByte,
                BitPosition,
                ArraySize);
        }
    }

    /// <summary>
    /// Packs one bit per element. Index counts bits from the start of the Boolean table, so integer
    /// division by 8 and the remainder split it into a byte and a bit within that byte.
    /// </summary>
    public sealed class SharedMemoryRegionBooleanDataItem : SharedMemoryRegionDataItem
    {
        public override SharedMemoryRegionTableType TableType
        {
            get { return SharedMemoryRegionTableType.Boolean; }
        }

        public override int StartByte
        {
            get { return Index / 8; }
        }

        public override int BitLength
        {
            // Each element is one bit, so the length in bits equals ArraySize.
            get { return ArraySize; }
        }

        public override int BitPosition
        {
            get { return Index % 8; }
        }

        /// <summary>
        /// A null name or description becomes an empty string, so the formatting methods never
        /// print a null field. No handler can be attached yet, so these assignments raise no
        /// DataChanged.
        /// </summary>
        public SharedMemoryRegionBooleanDataItem(int index, int arraySize, string name = null, string description = null)
        {
            Index = index;
            ArraySize = arraySize;
            Name = name ?? string.Empty;
            Description = description ?? string.Empty;
        }
    }

    /// <summary>
    /// Single-byte elements: Index is already the byte offset, and every element starts on a byte
    /// boundary, so BitPosition is 0.
    /// </summary>
    public sealed class SharedMemoryRegionUInt8DataItem : SharedMemoryRegionDataItem
    {
        public override SharedMemoryRegionTableType TableType
        {
            get { return SharedMemoryRegionTableType.UInt8; }
        }

        public override int StartByte
        {
            get { return Index; }
        }

        public override int BitLength
        {
            get { return 8 * ArraySize; }
        }

        public override int BitPosition
        {
            get { return 0; }
        }

        public SharedMemoryRegionUInt8DataItem(int index, int arraySize, string name = null, string description = null)
        {
            Index = index;
            ArraySize = arraySize;
            Name = name ?? string.Empty;
            Description = description ?? string.Empty;
        }
    }

    /// <summary>
    /// Signed counterpart of the UInt8 item with the same byte layout; only TableType differs.
    /// </summary>
    public sealed class SharedMemoryRegionInt8DataItem : SharedMemoryRegionDataItem
    {
        public override SharedMemoryRegionTableType TableType
        {
            get { return SharedMemoryRegionTableType.Int8; }
        }

        public override int StartByte
        {
            get { return Index; }
        }

        public override int BitLength
        {
            get { return 8 * ArraySize; }
        }

        public override int BitPosition
        {
            get { return 0; }
        }

        public SharedMemoryRegionInt8DataItem(int index, int arraySize, string name = null, string description = null)
        {
            Index = index;
            ArraySize = arraySize;
            Name = name ?? string.Empty;
            Description = description ?? string.Empty;
        }
    }

    /// <summary>
    /// Index counts 16-bit elements, so StartByte is Index times the view model's UInt16 size
    /// constant, and BitLength is 16 bits per element.
    /// </summary>
    public sealed class SharedMemoryRegionUInt16DataItem : SharedMemoryRegionDataItem
    {
        public override SharedMemoryRegionTableType TableType
        {
            get { return SharedMemoryRegionTableType.UInt16; }
        }

        public override int StartByte
        {
            get { return Index * SharedMemoryRegionViewModel.UINT16_SIZE_OF; }
        }

        public override int BitLength
        {
            get { return 16 * ArraySize; }
        }

        public override int BitPosition
        {
            get { return 0; }
        }

        public SharedMemoryRegionUInt16DataItem(int index, int arraySize, string name = null, string description = null)
        {
            Index = index;
            ArraySize = arraySize;
            Name = name ?? string.Empty;
            Description = description ?? string.Empty;
        }
    }

    /// <summary>
    /// Follows the same layout rules as the UInt16 item, scaled by the Int16 size constant.
    /// </summary>
    public sealed class SharedMemoryRegionInt16DataItem : SharedMemoryRegionDataItem
    {
        public override SharedMemoryRegionTableType TableType
        {
            get { return SharedMemoryRegionTableType.Int16; }
        }

        public override int StartByte
        {
            get { return Index * SharedMemoryRegionViewModel.INT16_SIZE_OF; }
        }

        public override int BitLength
        {
            get { return 16 * ArraySize; }
        }

        public override int BitPosition
        {
            get { return 0; }
        }

        public SharedMemoryRegionInt16DataItem(int index, int arraySize, string name = null, string description = null)
        {
            Index = index;
            ArraySize = arraySize;
            Name = name ?? string.Empty;
            Description = description ?? string.Empty;
        }
    }

    /// <summary>
    /// Index counts 32-bit elements; StartByte scales by the UInt32 size constant, and BitLength is
    /// 32 bits per element.
    /// </summary>
    public sealed class SharedMemoryRegionUInt32DataItem : SharedMemoryRegionDataItem
    {
        public override SharedMemoryRegionTableType TableType
        {
            get { return SharedMemoryRegionTableType.UInt32; }
        }

        public override int StartByte
        {
            get { return Index * SharedMemoryRegionViewModel.UINT32_SIZE_OF; }
        }

        public override int BitLength
        {
            get { return 32 * ArraySize; }
        }

        public override int BitPosition
        {
            get { return 0; }
        }

        public SharedMemoryRegionUInt32DataItem(int index, int arraySize, string name = null, string description = null)
        {
            Index = index;
            ArraySize = arraySize;
            Name = name ?? string.Empty;
            Description = description ?? string.Empty;
        }
    }

    /// <summary>
    /// Follows the same layout rules as the UInt32 item, scaled by the Int32 size constant.
    /// </summary>
    public sealed class SharedMemoryRegionInt32DataItem : SharedMemoryRegionDataItem
    {
        public override SharedMemoryRegionTableType TableType
        {
            get { return SharedMemoryRegionTableType.Int32; }
        }

        public override int StartByte
        {
            get { return Index * SharedMemoryRegionViewModel.INT32_SIZE_OF; }
        }

        public override int BitLength
        {
            get { return 32 * ArraySize; }
        }

        public override int BitPosition
        {
            get { return 0; }
        }

        public SharedMemoryRegionInt32DataItem(int index, int arraySize, string name = null, string description = null)
        {
            Index = index;
            ArraySize = arraySize;
            Name = name ?? string.Empty;
            Description = description ?? string.Empty;
        }
    }

    /// <summary>
    /// Floating point elements of 32 bits each; StartByte scales Index by the Float32 size
    /// constant.
    /// </summary>
    public sealed class SharedMemoryRegionFloat32DataItem : SharedMemoryRegionDataItem
    {
        public override SharedMemoryRegionTableType TableType
        {
            get { return SharedMemoryRegionTableType.Float32; }
        }

        public override int StartByte
        {
            get { return Index * SharedMemoryRegionViewModel.FLOAT32_SIZE_OF; }
        }

        public override int BitLength
        {
            get { return 32 * ArraySize; }
        }

        public override int BitPosition
        {
            get { return 0; }
        }

        public SharedMemoryRegionFloat32DataItem(int index, int arraySize, string name = null, string description = null)
        {
            Index = index;
            ArraySize = arraySize;
            Name = name ?? string.Empty;
            Description = description ?? string.Empty;
        }
    }

    /// <summary>
    /// Each timer element counts 64 bits; StartByte scales Index by the timer size constant.
    /// </summary>
    public sealed class SharedMemoryRegionTimerDataItem : SharedMemoryRegionDataItem
    {
        public override SharedMemoryRegionTableType TableType
        {
            get { return SharedMemoryRegionTableType.Timer; }
        }

        public override int StartByte
        {
            get { return Index * SharedMemoryRegionViewModel.TIMER_SIZE_OF; }
        }

        public override int BitLength
        {
            get { return 64 * ArraySize; }
        }

        public override int BitPosition
        {
            get { return 0; }
        }

        public SharedMemoryRegionTimerDataItem(int index, int arraySize, string name = null, string description = null)
        {
            Index = index;
            ArraySize = arraySize;
            Name = name ?? string.Empty;
            Description = description ?? string.Empty;
        }
    }

    /// <summary>
    /// Each string element is a fixed slot of 320 bits, so BitLength grows with ArraySize and
    /// StartByte scales Index by the string size constant.
    /// </summary>
    public sealed class SharedMemoryRegionStringDataItem : SharedMemoryRegionDataItem
    {
        public override SharedMemoryRegionTableType TableType
        {
            get { return SharedMemoryRegionTableType.String; }
        }

        public override int StartByte
        {
            get { return Index * SharedMemoryRegionViewModel.STRING_SIZE_OF; }
        }

        public override int BitLength
        {
            get { return 320 * ArraySize; }
        }

        public override int BitPosition
        {
            get { return 0; }
        }

        public SharedMemoryRegionStringDataItem(int index, int arraySize, string name = null, string description = null)
        {
            Index = index;
            ArraySize = arraySize;
            Name = name ?? string.Empty;
            Description = description ?? string.Empty;
        }
    }
}
