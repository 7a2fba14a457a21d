using Microsoft.Win32;

namespace CloudStoragePicker
{
    /// <summary>
    /// The WPF panes' settings in the user's registry (the host's key, subkey WPF). Where a setting
    /// is also read through PickerRegeditOperation, this forwards to it. Partial, so each part
    /// can declare the settings it reads.
    /// </summary>
    public static partial class PickerRegeditOperationForWPF
    {
        static object GetWpfValue(string globalKey, string name)
        {
            using (var key = Registry.CurrentUser.OpenSubKey(globalKey + "\\" + PickerRegeditOperation.WpfSubKey, false))
                return key == null ? null : key.GetValue(name);
        }

        /// <summary>
        /// Whether the panes' scroll bars slide in only while used.
        /// </summary>
        public static bool IsSlideScroll()
        {
            return PickerRegeditOperation.IsSlideScroll();
        }

        /// <summary>
        /// The action pane's saved view (value ActionPaneDefaultView: 0 buttons with text, 1 icons
        /// only); the given view stays when unset.
        /// </summary>
        public static void GetActionPaneDefaultViewProperty(ref int view, string globalKey)
        {
            var value = GetWpfValue(globalKey, "ActionPaneDefaultView");
            if (value is int)
                view = (int)value;
        }

        /// <summary>
        /// Whether the file pane shows the Frequent Folders root: shown unless the policy
        /// DisableFreqFolders (HKLM ...\Policies) is "1".
        /// </summary>
        public static bool IsShowFrequentFolder()
        {
            using (var key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(PickerRegeditOperation.PoliciesKey, false))
                return key == null || key.GetValue("DisableFreqFolders") as string != "1";
        }
    }
}
