using System;
using System.IO;
using System.Runtime.Serialization.Json;
using Microsoft.Win32;

namespace CloudStoragePicker
{
    /// <summary>
    /// Keeps the file pane's pinned tabs in the host's settings key (value FilePaneTabs, JSON).
    /// </summary>
    public static partial class StoreFilePaneTabsDataHelper
    {
        internal const string FilePaneTabsValue = "FilePaneTabs";

        public static void SaveFilePaneTabsData(QuavoTorFilePaneTabs tabs)
        {
            var serializer = new DataContractJsonSerializer(typeof(QuavoTorFilePaneTabs));
            using (var stream = new MemoryStream())
            {
                serializer.WriteObject(stream, tabs);
                using (var key = Registry.CurrentUser.CreateSubKey(HostApp.GlobalKey))
                    key.SetValue(FilePaneTabsValue, System.Text.Encoding.UTF8.GetString(stream.ToArray()), RegistryValueKind.String);
            }
        }
    }
}
