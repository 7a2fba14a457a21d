using System.Collections.Generic;
using System.Linq;
using Microsoft.Win32;

namespace CloudStoragePicker
{
    /// <summary>
    /// The file pane's search settings (HKCU\&lt;HostApp.GlobalKey&gt;\WPF): the recent searches and
    /// searched folders (multi-string values RecentSearchText and RecentSearchLocation, in
    /// SearchText's and SearchLocation's format strings) and the advanced options the ribbon sets
    /// (SearchAdvancedOptions: "1" or "0" for file contents, system files and zipped folders,
    /// separated by commas).
    /// </summary>
    public static partial class PickerRegeditOperationForWPF
    {
        public static string[] GetRecentSearchText()
        {
            return GetWpfValue(HostApp.GlobalKey, "RecentSearchText") as string[] ?? new string[0];
        }

        public static void SetRecentSearchText(string[] searches)
        {
            SetWpfMultiString("RecentSearchText", searches);
        }

        public static string[] GetRecentSearchLocation()
        {
            return GetWpfValue(HostApp.GlobalKey, "RecentSearchLocation") as string[] ?? new string[0];
        }

        public static void SetRecentSearchLocation(string[] locations)
        {
            SetWpfMultiString("RecentSearchLocation", locations);
        }

        /// <summary>
        /// The options as stored; all off when unset.
        /// </summary>
        public static List<bool> GetSearchAdvancedOptions()
        {
            string value = GetWpfValue(HostApp.GlobalKey, "SearchAdvancedOptions") as string ?? "0,0,0";
            return value.Split(',').Select(option => option.Trim() == "1").ToList();
        }

        static void SetWpfMultiString(string name, string[] values)
        {
            using (var key = Registry.CurrentUser.CreateSubKey(HostApp.GlobalKey + "\\" + PickerRegeditOperation.WpfSubKey))
                key.SetValue(name, values, RegistryValueKind.MultiString);
        }
    }
}
