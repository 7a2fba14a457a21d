using Microsoft.Win32;

namespace CloudStoragePicker
{
    public static partial class PickerRegeditOperationForWPF
    {
        /// <summary>
        /// The file list's sort column and order (values DefaultSortProperty, DefaultSortOrder: 1
        /// ascending, 0 descending), which the host reads back for its own lists.
        /// </summary>
        public static void SetWpfDefaultSortPropertyAndOrder(int sortProperty, int sortOrder, string globalKey)
        {
            using (var key = Registry.CurrentUser.CreateSubKey(globalKey + "\\" + PickerRegeditOperation.WpfSubKey))
            {
                key.SetValue("DefaultSortProperty", sortProperty, RegistryValueKind.DWord);
                key.SetValue("DefaultSortOrder", sortOrder, RegistryValueKind.DWord);
            }
        }

        public static void SetWpfDefaultViewProperty(int viewProperty, string globalKey)
        {
            PickerRegeditOperation.SetWpfDefaultViewProperty(viewProperty, globalKey);
        }

        public static void SetWpfDefaultColumnsProperty(int columnsProperty, string globalKey)
        {
            PickerRegeditOperation.SetWpfDefaultColumnsProperty(columnsProperty, globalKey);
        }
    }
}
