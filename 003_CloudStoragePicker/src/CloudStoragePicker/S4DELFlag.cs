/*
 * Bit flags for add, remove and update; ALL is 2|4|8, so 14.
 */
using System;

namespace CloudStoragePicker
{
    [Flags]
    public enum S4DELFlag
    {
        NONE = 0,
        ADD = 2,
        REMOVE = 4,
        UPDATE = 8,
        ALL = 14,
    }
}
