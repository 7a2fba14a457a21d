using System;
using System.Reflection;

namespace CloudStoragePicker.V225.WPFUI
{
    [Obfuscation(Exclude = true)]
    public enum SortPropertyName
    {
        Name = 0,
        Size = 1,
        Type = 2,
        Time = 3
    }
}
