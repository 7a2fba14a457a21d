using Microsoft.Win32;

namespace CloudStoragePicker
{
    /// <summary>
    /// The picker's own switches in the user's registry (the host's key, subkey WPF).
    /// </summary>
    public static class PickerRegeditOperationForPicker
    {
        /// <summary>
        /// Whether the file pane shows the Shared with me root (value ShowCloudShared2MeFolder,
        /// 0 = hidden; shown when unset).
        /// </summary>
        public static bool IsShowCloudShared2MeFolder()
        {
            using (var key = Registry.CurrentUser.OpenSubKey(HostApp.GlobalKey + "\\" + PickerRegeditOperation.WpfSubKey, false))
            {
                object value = key == null ? null : key.GetValue("ShowCloudShared2MeFolder");
                return !(value is int) || (int)value != 0;
            }
        }
    }
}
