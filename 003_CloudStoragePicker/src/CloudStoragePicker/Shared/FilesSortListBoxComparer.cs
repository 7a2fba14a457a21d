using System;
using System.Collections;
using CloudStorageService;

namespace CloudStoragePicker
{
    /// <summary>
    /// Orders the rows of a pane's file list (its ListCollectionView.CustomSort): drives, then
    /// folders, then files, each group by the chosen column (the SortPropertyName of the pane's
    /// version: Name, Size, Type, Time, numbered alike in every version), ties by name. Rows are
    /// any version's entries: their IPickerEntry is read from their Entry property; a row without
    /// one (a folder being named) sorts as a folder by its Name.
    /// </summary>
    public partial class FilesSortListBoxComparer : IComparer
    {
        private const int ByName = 0, BySize = 1, ByType = 2, ByTime = 3;

        public FilesSortListBoxComparer(Enum sortPropertyName, bool ascendingSort)
        {
            SortPropertyName = sortPropertyName;
            AscendingSort = ascendingSort;
        }

        public Enum SortPropertyName { get; set; }

        public bool AscendingSort { get; set; }

        public int Compare(object x, object y)
        {
            IPickerEntry entryX = EntryOf(x), entryY = EntryOf(y);
            int result = GroupOf(entryX).CompareTo(GroupOf(entryY));
            if (result != 0)
                return result;

            switch (SortPropertyName == null ? ByName : Convert.ToInt32(SortPropertyName))
            {
                case BySize:
                    result = SizeOf(entryX).CompareTo(SizeOf(entryY));
                    break;
                case ByType:
                    result = string.Compare(entryX?.TypeName, entryY?.TypeName, StringComparison.CurrentCultureIgnoreCase);
                    break;
                case ByTime:
                    result = (entryX?.ModifiedDate ?? DateTime.MinValue).CompareTo(entryY?.ModifiedDate ?? DateTime.MinValue);
                    break;
            }
            if (result == 0)
                result = string.Compare(NameOf(x, entryX), NameOf(y, entryY), StringComparison.CurrentCultureIgnoreCase);
            return AscendingSort ? result : -result;
        }

        private static IPickerEntry EntryOf(object row)
        {
            return row as IPickerEntry ?? Property(row, "Entry") as IPickerEntry;
        }

        private static SortGroup GroupOf(IPickerEntry entry)
        {
            return entry == null ? SortGroup.Folder : entry.SortGroup;
        }

        private static long SizeOf(IPickerEntry entry)
        {
            var file = entry as IPickerFile;
            return file == null ? 0 : file.FileSize;
        }

        private static string NameOf(object row, IPickerEntry entry)
        {
            return entry != null ? entry.Name : Property(row, "Name") as string;
        }

        private static object Property(object row, string name)
        {
            var property = row == null ? null : row.GetType().GetProperty(name);
            return property == null ? null : property.GetValue(row, null);
        }
    }
}
