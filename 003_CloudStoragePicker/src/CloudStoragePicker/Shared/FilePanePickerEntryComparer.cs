using System.Collections;

namespace CloudStoragePicker
{
    /// <summary>
    /// Orders the root page's places (any version's WpfRootPickerEntry, read through its
    /// PickerType and PickerEntry): shared places after all others, ties by name. Other items
    /// compare equal.
    /// </summary>
    public class FilePanePickerEntryComparer : IComparer
    {
        public int Compare(object x, object y)
        {
            var entryX = Property(x, "PickerEntry") as IPickerEntry;
            var entryY = Property(y, "PickerEntry") as IPickerEntry;
            if (entryX == null || entryY == null)
                return 0;
            bool sharedX = PickerType.Shared.Equals(Property(x, "PickerType"));
            bool sharedY = PickerType.Shared.Equals(Property(y, "PickerType"));
            if (sharedX != sharedY)
                return sharedX ? 1 : -1;
            return PickerEntryComparer.CompareName(entryX, entryY, true);
        }

        private static object Property(object item, string name)
        {
            var property = item == null ? null : item.GetType().GetProperty(name);
            return property == null ? null : property.GetValue(item, null);
        }
    }
}
