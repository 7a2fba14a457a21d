using System;
using System.Reflection;


namespace CloudStoragePicker.V220.WPFUI
{
    [Obfuscation(Exclude = true)]
    public enum SortPropertyName
    {
        Name,
        Size,
        Type,
        Time
    }

    /// <summary>
    /// Same exclusion as SortPropertyName, for the same reason.
    /// </summary>
    [Obfuscation(Exclude = true)]
    public enum ViewPropertyName
    {
        TallRows,
        Table,
        Icon
    }



}
