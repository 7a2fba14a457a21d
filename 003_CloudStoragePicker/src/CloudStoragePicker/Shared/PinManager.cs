using System.Collections.Generic;
using System.Linq;
using CloudStoragePicker.PickerEntry;
using Microsoft.Win32;

namespace CloudStoragePicker
{
    /// <summary>
    /// The file pane's pins, kept in the host's key (WPF\Pins, one numbered subkey per pin, in the
    /// order they were pinned).
    /// </summary>
    public static partial class PinManager
    {
        internal const string PinsSubKey = @"\WPF\Pins";

        /// <summary>
        /// The pin the pane is opening.
        /// </summary>
        public static PinFileInfo CurrentSelectItem { get; set; }

        static string PinsKey
        {
            get { return HostApp.GlobalKey + PinsSubKey; }
        }

        public static List<PinFileInfo> GetPinnedInfos()
        {
            var pins = new List<PinFileInfo>();
            using (var root = Registry.CurrentUser.OpenSubKey(PinsKey, false))
            {
                if (root == null)
                    return pins;
                foreach (var name in root.GetSubKeyNames().OrderBy(n => { int i; return int.TryParse(n, out i) ? i : int.MaxValue; }))
                {
                    using (var key = root.OpenSubKey(name, false))
                    {
                        pins.Add(new PinFileInfo(
                            key.GetValue("Name") as string ?? string.Empty,
                            key.GetValue("PickerCreatorId") is int ? (int)key.GetValue("PickerCreatorId") : 0,
                            key.GetValue("PickerAuthId") as string ?? string.Empty,
                            key.GetValue("AuthNickName") as string ?? string.Empty,
                            key.GetValue("EntryId") as string ?? string.Empty,
                            key.GetValue("ParsePath") as string ?? string.Empty,
                            key.GetValue("IsFile") is int && (int)key.GetValue("IsFile") != 0) { Key = name });
                    }
                }
            }
            return pins;
        }

        /// <summary>
        /// Removes the pin; a pin that is gone already is left so.
        /// </summary>
        public static void UnPinFile(PinFileInfo pinInfo)
        {
            if (string.IsNullOrEmpty(pinInfo.Key))
                return;
            using (var root = Registry.CurrentUser.OpenSubKey(PinsKey, true))
            {
                if (root != null)
                    root.DeleteSubKeyTree(pinInfo.Key, false);
            }
        }

        internal static void Update(PinFileInfo pinInfo)
        {
            if (string.IsNullOrEmpty(pinInfo.Key))
                return;
            using (var key = Registry.CurrentUser.CreateSubKey(PinsKey + "\\" + pinInfo.Key))
            {
                key.SetValue("PickerAuthId", pinInfo.PickerAuthId ?? string.Empty);
                key.SetValue("AuthNickName", pinInfo.AuthNickName ?? string.Empty);
            }
        }
    }
}
