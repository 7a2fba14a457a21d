using System;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;
using Microsoft.Win32;
using Xunit;

namespace CloudStoragePicker.Tests
{
    /// <summary>
    /// The file pane's pinned tabs (2.15/2.20 FilePaneTabControlViewModel.SaveTabDatas): they are
    /// kept in the host's key and read back whole.
    /// </summary>
    public class PaneV220Tests : IDisposable
    {
        readonly string _oldGlobalKey = HostApp.GlobalKey;
        readonly string _testKey = @"Software\CloudStoragePickerTests\" + Guid.NewGuid().ToString("N");

        public PaneV220Tests()
        {
            HostApp.GlobalKey = _testKey;
        }

        public void Dispose()
        {
            HostApp.GlobalKey = _oldGlobalKey;
            Registry.CurrentUser.DeleteSubKeyTree(_testKey, false);
        }

        [Fact]
        public void PinnedTabsAreKeptWithTheSelectedOne()
        {
            var tabs = new QuavoTorFilePaneTabs { selectedIndex = 1 };
            tabs.tabDatas.Add(new TabData { tabName = "Files", viewPage = 0, folderId = "", pickerAuthId = "" });
            tabs.tabDatas.Add(new TabData { tabName = "Docs", tabFullPath = "Drive > Docs", viewPage = 1, folderId = "f1", pickerAuthId = "3", virtualSpecialFolder = 0 });

            StoreFilePaneTabsDataHelper.SaveFilePaneTabsData(tabs);

            string json;
            using (var key = Registry.CurrentUser.OpenSubKey(_testKey))
                json = (string)key.GetValue("FilePaneTabs");
            var read = (QuavoTorFilePaneTabs)new DataContractJsonSerializer(typeof(QuavoTorFilePaneTabs))
                .ReadObject(new MemoryStream(Encoding.UTF8.GetBytes(json)));
            Assert.Equal(1, read.selectedIndex);
            Assert.Equal(2, read.tabDatas.Count);
            Assert.Equal("f1", read.tabDatas[1].folderId);
            Assert.Equal("3", read.tabDatas[1].pickerAuthId);
            Assert.Equal(1, read.tabDatas[1].viewPage);
        }
    }
}
