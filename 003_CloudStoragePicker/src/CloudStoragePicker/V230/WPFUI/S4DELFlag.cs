/*
 * Bit flags with the value 1 unused; ALL is 0xe, which is ADD, REMOVE and UPDATE combined (2+4+8).
 */
using System;

namespace CloudStoragePicker.V230.WPFUI
{
    [Flags]
    public enum S4DELFlag
    {
        NONE = 0x00,
        ADD = 0x02,
        REMOVE = 0x04,
        UPDATE = 0x08,
        ALL = 0xe //all change
    }
}
