/*
 * Checks the V225/V230 pieces that need no window. These are: tab data saved and loaded through
 * the helper under a per-test registry key, the mapping from table column flags to layout columns,
 * and an undo step with no entry info. They also cover the transform enums' numeric agreement with
 * ItemProcessorAction and the drive or machine part of a dropped path. The constructor points
 * HostApp.GlobalKey at a fresh subkey, and Dispose restores it and deletes the subkey.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using CloudStoragePicker;
using Microsoft.Win32;
using Xunit;
using P225 = CloudStoragePicker.V225.WPFUI;
using P230 = CloudStoragePicker.V230.WPFUI;

namespace CloudStoragePicker.Tests
{
    /// <summary>
    /// What the V225/V230 entries (PaneHost) and their pages rest on that names no WPF type: the
    /// tabs restored as stored, the list's columns, the recent-archive rename's undo, the host's
    /// transform numbers, and the drive test of a drop.
    /// </summary>
    public class PaneV225V230EntryTests : IDisposable
    {
        readonly string _oldGlobalKey = HostApp.GlobalKey;
        readonly string _testKey = @"Software\CloudStoragePickerTests\" + Guid.NewGuid().ToString("N");

        public PaneV225V230EntryTests()
        {
            HostApp.GlobalKey = _testKey;
        }

        public void Dispose()
        {
            HostApp.GlobalKey = _oldGlobalKey;
            Registry.CurrentUser.DeleteSubKeyTree(_testKey, false);
        }

        [Fact]
        public void TheEntryRestoresTheTabsAsStored_NoneStoredGivesNoTabs()
        {
            // With nothing stored yet under the fresh key, loading gives an empty tab list rather
            // than null.
            Assert.Empty(StoreFilePaneTabsDataHelper.LoadFilePaneTabsData().tabDatas);

            var tabs = new QuavoTorFilePaneTabs { selectedIndex = 1 };
            tabs.tabDatas.Add(new TabData { tabName = "Files", viewPage = 0, folderId = "", pickerAuthId = "" });
            tabs.tabDatas.Add(new TabData { tabName = "Docs", tabFullPath = "Drive > Docs", viewPage = 2, folderId = "f1", pickerAuthId = "3", virtualSpecialFolder = 2 });
            StoreFilePaneTabsDataHelper.SaveFilePaneTabsData(tabs);

            var read = StoreFilePaneTabsDataHelper.LoadFilePaneTabsData();
            Assert.Equal(1, read.selectedIndex);
            Assert.Equal(new[] { "Files", "Docs" }, read.tabDatas.ConvertAll(tab => tab.tabName));
            Assert.Equal("Drive > Docs", read.tabDatas[1].tabFullPath);
            Assert.Equal(2, read.tabDatas[1].viewPage);
            // The second tab's full path, view page 2 and special folder 2 come back as saved.
            Assert.Equal(2, read.tabDatas[1].virtualSpecialFolder);
        }

        [Fact]
        public void TableColumnsReachTheListAsItsLayoutColumns_TheThreeDatesAsOne()
        {
            var columns = P230.TableViewColumnsPropertyName.Column_Name | P230.TableViewColumnsPropertyName.Column_Size;
            // Name and Size map to 2 and 16, combined as a bit mask.
            Assert.Equal(2 | 16, P230.TableViewColumns.LayoutColumns(columns));
            Assert.Equal(8, P230.TableViewColumns.LayoutColumns(P230.TableViewColumnsPropertyName.Column_Date_Taken));
            // Date created lands on 8 just as date taken does, so these date columns share one
            // layout column. Column_Date_None maps to 0.
            Assert.Equal(1 | 4 | 8, P230.TableViewColumns.LayoutColumns(P230.TableViewColumnsPropertyName.Column_CheckBox
                | P230.TableViewColumnsPropertyName.Column_Type | P230.TableViewColumnsPropertyName.Column_Date_Created));
            Assert.Equal(0, P230.TableViewColumns.LayoutColumns(P230.TableViewColumnsPropertyName.Column_Date_None));
        }

        [Fact]
        public void RecentRenameUndoStep_NamedWithNoEntryInfo_IsUndone()
        {
            // Drains the static undo list so that only this test's entry is on it.
            while (UndoContext.CanUndo)
                UndoContext.UndoLast().Wait();
            var ran = new List<string>();
            var rename = new UndoContext("Rename");
            // The step is given a null entry info and is still run on undo.
            rename.AddUndoAction(list => { ran.Add("rename back"); return Task.FromResult(list); }, default(IPickerEntryInfo));
            UndoContext.AddUndo(rename, false);

            Assert.True(UndoContext.CanUndo);
            UndoContext.UndoLast().Wait();
            Assert.Equal(new[] { "rename back" }, ran);
            Assert.False(UndoContext.CanUndo);
        }

        [Fact]
        public void TransformMenuHandsTheHostTheTransformsNumbers()
        {
            // The transform menu hands its values on as numbers, so each must equal the matching
            // ItemProcessorAction value.
            Assert.Equal((int)ItemProcessorAction.ConvertChange, (int)P225.FilePaneTransformAction.ConvertToPDF);
            Assert.Equal((int)ItemProcessorAction.ShowResizePhotos, (int)P225.FilePaneTransformAction.ResizePhotos);
            Assert.Equal((int)ItemProcessorAction.ShowRemovePersonalData, (int)P225.FilePaneTransformAction.RemovePersonalData);
            Assert.Equal((int)ItemProcessorAction.ShowConvertPhotos, (int)P225.FilePaneTransformAction.ConvertPhotos);
        }

        [Fact]
        public void ADropComesFromADriveOrANetworkMachine()
        {
            // A drive path gives its drive in upper case, and a UNC path gives its \\server part
            // with or without a share. Empty or relative input gives an empty string.
            Assert.Equal("C:", P225.DropPaths.DiskOrMachine(@"c:\Users\a\file.txt"));
            Assert.Equal(@"\\server", P225.DropPaths.DiskOrMachine(@"\\server\share\file.txt"));
            Assert.Equal(@"\\server", P225.DropPaths.DiskOrMachine(@"\\server"));
            Assert.Equal(string.Empty, P225.DropPaths.DiskOrMachine(string.Empty));
            Assert.Equal(string.Empty, P225.DropPaths.DiskOrMachine("relative.txt"));
        }
    }
}
