/*
 * Declares enums for sort key, view mode, a folder's virtual kind and view page.
 */
using System;

using System.Reflection;
using System.Windows.Controls;



namespace CloudStoragePicker.V240.WPFUI
{
    [System.Reflection.Obfuscation(Exclude = true)]
    public enum SortPropertyName
    {
        /// <summary>
        /// No explicit values, so Name is 0 and the numbers follow declaration order; reordering
        /// changes them.
        /// </summary>
        Name,
        Size,
        Type,
        Time
    };
    

    [System.Reflection.Obfuscation(Exclude = true)]
    public enum ViewPropertyName
    {
        TallRows,
        Table,
        Icon
    }

    internal enum VirtualSpecialFolder
    {
        NormalFolder = 0,
        VirtualFrequentFolder = 1,
        VirtualSharedFolder = 2
    }

    internal enum ViewPage
    {
        FilepaneRootViewPage = 0,
        FilePaneAddCloudViewPage = 1,
        FilepaneCloudViewpage = 2
    };

}
