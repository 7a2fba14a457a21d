using Microsoft.Win32;

namespace CloudStoragePicker
{
    public static partial class PickerRegeditOperationForWPF
    {
        /// <summary>
        /// A conversion's setting (HKCU, the conversion's key): 0 when unset or not a number.
        /// </summary>
        public static int GetConversionSettingRegistryIntValue(string keyPath, string name)
        {
            int number;
            object value = ReadValue(Registry.CurrentUser, keyPath, name);
            return value is int ? (int)value : int.TryParse(value as string, out number) ? number : 0;
        }

        /// <summary>
        /// A conversion's setting as text (HKCU, the conversion's key): empty when unset.
        /// </summary>
        public static string GetConversionSettingRegistryStringValue(string keyPath, string name)
        {
            object value = ReadValue(Registry.CurrentUser, keyPath, name);
            return value == null ? string.Empty : value.ToString();
        }

        public static void SetConversionSettingRegistryValue(string keyPath, string name, int value)
        {
            using (var key = Registry.CurrentUser.CreateSubKey(keyPath))
                key.SetValue(name, value, RegistryValueKind.DWord);
        }

        public static void SetConversionSettingRegistryValue(string keyPath, string name, string value)
        {
            using (var key = Registry.CurrentUser.CreateSubKey(keyPath))
                key.SetValue(name, value ?? string.Empty, RegistryValueKind.String);
        }

        /// <summary>
        /// An administrator's setting of a conversion (the policies key, HKLM then HKCU) as text:
        /// empty when the administrator set none.
        /// </summary>
        public static string GetAdminConversionSettingRegistryStringValue(string policyKeyPath, string name)
        {
            object value = ReadValue(Registry.LocalMachine, policyKeyPath, name) ?? ReadValue(Registry.CurrentUser, policyKeyPath, name);
            return value == null ? string.Empty : value.ToString();
        }

        /// <summary>
        /// An enterprise installation: the policy Enterprise (HKLM, then HKCU) is set and not 0.
        /// </summary>
        public static bool IsEnterprise()
        {
            return GetAdminConversionSettingRegistryStringValue(PickerRegeditOperation.PoliciesKey, "Enterprise") is string value && value.Length > 0 && value != "0";
        }

        private static object ReadValue(RegistryKey root, string keyPath, string name)
        {
            using (var key = root.OpenSubKey(keyPath, false))
                return key == null ? null : key.GetValue(name);
        }
    }
}
