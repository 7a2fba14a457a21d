using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;
using Microsoft.Win32;

namespace CloudStoragePicker
{
    public static partial class StoreFilePaneTabsDataHelper
    {
        /// <summary>
        /// The tabs SaveFilePaneTabsData stored last; no tabs (selected index 0) when none were
        /// stored or the stored value doesn't read.
        /// </summary>
        public static QuavoTorFilePaneTabs LoadFilePaneTabsData()
        {
            using (var key = Registry.CurrentUser.OpenSubKey(HostApp.GlobalKey))
            {
                var json = key == null ? null : key.GetValue(FilePaneTabsValue) as string;
                if (!string.IsNullOrEmpty(json))
                {
                    try
                    {
                        using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(json)))
                        {
                            var tabs = (QuavoTorFilePaneTabs)new DataContractJsonSerializer(typeof(QuavoTorFilePaneTabs)).ReadObject(stream);
                            if (tabs != null && tabs.tabDatas != null)
                                return tabs;
                        }
                    }
                    catch (SerializationException)
                    {
                    }
                }
            }
            return new QuavoTorFilePaneTabs();
        }
    }
}
