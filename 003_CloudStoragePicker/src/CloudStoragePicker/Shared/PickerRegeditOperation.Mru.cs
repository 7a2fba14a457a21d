using System.Collections.Generic;
using Microsoft.Win32;

namespace CloudStoragePicker
{
    public static partial class PickerRegeditOperation
    {
        /// <summary>
        /// The host's recent archives (HKCU &lt;GlobalKey&gt;\mru\archives): every value of the key
        /// by name (the paths under their indexes, the details under "xd" and the index), and the
        /// MRUList value, the indexes in display order. False when the key or MRUList is missing.
        /// </summary>
        public static bool GetMRUListInfo(out Dictionary<string, object> info, out object mruList)
        {
            info = new Dictionary<string, object>();
            mruList = null;
            using (var key = Registry.CurrentUser.OpenSubKey(HostApp.GlobalKey + "\\mru\\archives", false))
            {
                if (key == null)
                    return false;
                foreach (var name in key.GetValueNames())
                    info[name] = key.GetValue(name);
            }
            return info.TryGetValue("MRUList", out mruList);
        }

        /// <summary>
        /// The policy DisableRecentArchives (HKLM ...\Policies, the string "1"): the panes list no
        /// recent archives.
        /// </summary>
        public static bool IsDisableRecentArchives()
        {
            return GetValue(Registry.LocalMachine, PoliciesKey, "DisableRecentArchives") as string == "1";
        }
    }
}
