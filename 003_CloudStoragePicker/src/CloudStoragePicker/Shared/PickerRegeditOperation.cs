using Microsoft.Win32;

namespace CloudStoragePicker
{
    /// <summary>
    /// The picker's settings and the host's policies in the registry. Partial, so each part can
    /// declare the settings it reads.
    /// </summary>
    public static partial class PickerRegeditOperation
    {
        internal const string PoliciesKey = @"Software\QuavoTor Computing\QuavoTor\Policies";
        internal const string WpfSubKey = "WPF";
        const string ShowOnFilePaneValue = "ShowOnFilePane";

        static object GetValue(RegistryKey root, string subKey, string name)
        {
            using (var key = root.OpenSubKey(subKey, false))
                return key == null ? null : key.GetValue(name);
        }

        static int GetInt(object value, int defaultValue)
        {
            if (value is int)
                return (int)value;
            int n;
            return value is string && int.TryParse((string)value, out n) ? n : defaultValue;
        }

        /// <summary>
        /// The policy AlwaysEncrypt (HKLM, then HKCU): files are always encrypted, so the pane
        /// offers no encrypt switch.
        /// </summary>
        public static bool AlwaysEncrypt()
        {
            var value = GetValue(Registry.LocalMachine, PoliciesKey, "AlwaysEncrypt") ?? GetValue(Registry.CurrentUser, PoliciesKey, "AlwaysEncrypt");
            return GetInt(value, 0) != 0;
        }

        /// <summary>
        /// Whether the panes' scroll bars slide in only while used (HKCU ...\WPF, value
        /// SlideScroll, 1 = on; off when unset).
        /// </summary>
        public static bool IsSlideScroll()
        {
            return GetInt(GetValue(Registry.CurrentUser, HostApp.GlobalKey + "\\" + WpfSubKey, "SlideScroll"), 0) != 0;
        }

        /// <summary>
        /// Whether the account (or provider) of the key shows on the file pane; shown when unset.
        /// </summary>
        public static bool GetShowOnFilePane(RegistryKey key)
        {
            return GetInt(key.GetValue(ShowOnFilePaneValue), 1) != 0;
        }

        public static void SetShowOnFilePane(bool show, RegistryKey key)
        {
            key.SetValue(ShowOnFilePaneValue, show ? 1 : 0, RegistryValueKind.DWord);
        }

        /// <summary>
        /// How many recent archives the root page lists in landscape and in portrait (values
        /// WPFMaxMRULandscape and WPFMaxMRUPortrait of the host's key); the given numbers stay
        /// where a value is unset.
        /// </summary>
        public static void GetWPFMaxMRU(ref int landscape, ref int portrait, string globalKey)
        {
            using (var key = Registry.CurrentUser.OpenSubKey(globalKey + "\\" + WpfSubKey, false))
            {
                if (key == null)
                    return;
                landscape = GetInt(key.GetValue("WPFMaxMRULandscape"), landscape);
                portrait = GetInt(key.GetValue("WPFMaxMRUPortrait"), portrait);
            }
        }

        /// <summary>
        /// The share services last used, kept under the picker's WPF key; empty when unset.
        /// </summary>
        public static string GetWpfDefaultShareService(string name)
        {
            return GetValue(Registry.CurrentUser, HostApp.GlobalKey + "\\" + WpfSubKey, name) as string ?? string.Empty;
        }

        public static void SetWpfDefaultShareService(string name, string services)
        {
            using (var key = Registry.CurrentUser.CreateSubKey(HostApp.GlobalKey + "\\" + WpfSubKey))
                key.SetValue(name, services ?? string.Empty, RegistryValueKind.String);
        }

        public static void SetWpfDefaultViewProperty(int viewProperty, string globalKey)
        {
            using (var key = Registry.CurrentUser.CreateSubKey(globalKey + "\\" + WpfSubKey))
                key.SetValue("DefaultView", viewProperty, RegistryValueKind.DWord);
        }

        public static void SetWpfDefaultColumnsProperty(int columnsProperty, string globalKey)
        {
            using (var key = Registry.CurrentUser.CreateSubKey(globalKey + "\\" + WpfSubKey))
                key.SetValue("DefaultColumns", columnsProperty, RegistryValueKind.DWord);
        }
    }
}
