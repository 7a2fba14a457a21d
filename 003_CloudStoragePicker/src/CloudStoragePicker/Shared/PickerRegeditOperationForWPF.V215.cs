using Microsoft.Win32;

namespace CloudStoragePicker
{
    public static partial class PickerRegeditOperationForWPF
    {
        /// <summary>
        /// Whether the account (or provider) of the key shows on the file pane: the one setting
        /// PickerRegeditOperation keeps.
        /// </summary>
        public static bool GetShowOnFilePane(RegistryKey key)
        {
            return PickerRegeditOperation.GetShowOnFilePane(key);
        }

        public static void SetShowOnFilePane(bool show, RegistryKey key)
        {
            PickerRegeditOperation.SetShowOnFilePane(show, key);
        }

        /// <summary>
        /// The policy DisableTransform (HKLM ...\Policies): a mask of the transforms (convert to
        /// PDF, resize, convert photos, remove personal data) the panes do not offer; 0 when unset.
        /// </summary>
        public static int GetDisableTransform()
        {
            using (var key = Registry.LocalMachine.OpenSubKey(PickerRegeditOperation.PoliciesKey, false))
            {
                var value = key == null ? null : key.GetValue("DisableTransform");
                int mask;
                return value is int ? (int)value : value is string && int.TryParse((string)value, out mask) ? mask : 0;
            }
        }

        /// <summary>
        /// Whether the file pane shows the Shared Files root (value ShowSharedFiles of the panes'
        /// key; shown when unset).
        /// </summary>
        public static bool IsShowSharedFiles()
        {
            var value = GetWpfValue(HostApp.GlobalKey, "ShowSharedFiles");
            return !(value is int) || (int)value != 0;
        }
    }
}
