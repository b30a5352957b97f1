/*
 * Enumerates ten table value kinds, from Boolean through Timer and String.
 */
using System;

namespace LannoNo.Simulink.Blocksets.SharedMemoryRegion
{
    public enum SharedMemoryRegionTableType
    {
        /// <summary>
        /// Value zero, so the default.
        /// </summary>
        Boolean,
        UInt8,
        Int8,
        UInt16,
        Int16,
        UInt32,
        Int32,
        Float32,
        Timer,
        String
    }
}
