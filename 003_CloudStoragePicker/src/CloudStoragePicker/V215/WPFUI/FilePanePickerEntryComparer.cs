using System.Collections;
using System.Windows;
using CloudStoragePicker.V215.WPFUI.Model;

namespace CloudStoragePicker.V215.WPFUI
{
    /// <summary>
    /// Orders root entries so that shared roots come after all others, with ties broken by name.
    /// </summary>
    class FilePanePickerEntryComparer : IComparer
    {
        public int Compare(object x, object y)
        {
            if (x is WpfRootPickerEntry &&
                y is WpfRootPickerEntry)
            {
                WpfRootPickerEntry rootFirst = x as WpfRootPickerEntry;
                WpfRootPickerEntry rootSecond = y as WpfRootPickerEntry;

                if ((rootFirst.PickerType == PickerType.Shared) && (rootSecond.PickerType != PickerType.Shared))
                    return 1;
                else if ((rootFirst.PickerType != PickerType.Shared) && (rootSecond.PickerType == PickerType.Shared))
                    return -1;
                else
                    return PickerEntryComparer.CompareName(rootFirst.PickerEntry, rootSecond.PickerEntry, true);
            }

            // Any pair that is not two root entries compares equal, so those items keep no defined
            // order among themselves.
            return 0;
        }
    }
}
