using Microsoft.Win32;

namespace CloudStoragePicker
{
    /// <summary>
    /// The WPF panes' settings in the user's registry (HKCU\Software\QuavoTor Computing\QuavoTor\WPF).
    /// Partial, so each part can declare the settings it reads.
    /// </summary>
    public static partial class PickerRegeditOperationForWPF
    {
        internal const string WpfKey = @"Software\QuavoTor Computing\QuavoTor\WPF";

        internal static object GetWpfValue(string name)
        {
            using (var key = Registry.CurrentUser.OpenSubKey(WpfKey))
                return key == null ? null : key.GetValue(name);
        }

        internal static void SetWpfValue(string name, object value, RegistryValueKind kind)
        {
            using (var key = Registry.CurrentUser.CreateSubKey(WpfKey))
                key.SetValue(name, value, kind);
        }

        /// <summary>
        /// Whether the panes' scroll bars slide in only while used (value SlideScroll, 1 = on;
        /// off when unset).
        /// </summary>
        public static bool IsSlideScroll()
        {
            var value = GetWpfValue("SlideScroll");
            return value is int && (int)value != 0;
        }
    }
}
