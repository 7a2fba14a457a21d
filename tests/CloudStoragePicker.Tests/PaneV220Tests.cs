/*
 * Drives 2.20 pane code without a window. A RealProxy host records what the action pane's commands
 * hand it, and a static undo list is filled and then undone step by step. Pinned tabs are saved
 * under a per-test registry key and read back as raw JSON. The undo tests share the static
 * UndoContext list, so the first test drains it before it starts. The tab tests point
 * HostApp.GlobalKey at a fresh key in the constructor and restore it in Dispose.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Threading.Tasks;
using CloudStoragePicker.V220.WPFUI;
using CloudStoragePicker.V220.WPFUI.ViewModel;
using Microsoft.Win32;
using Xunit;

namespace CloudStoragePicker.Tests
{
    /// <summary>
    /// The 2.20 action pane's root page: its buttons, bound to its command model, reach the host.
    /// </summary>
    public class PaneV220ActionPaneTests
    {
        [Fact]
        public void ButtonsAndOptionItemsHandTheirJobToTheHost()
        {
            // The recorder from PaneV230Tests logs each IWpfCallback call as its method name with
            // its arguments, in call order, and the asserts below index into that log.
            var host = new PaneV230Tests.RecordingHost<IWpfCallback>();
            var commands = new ActionPaneRootViewModel(IntPtr.Zero, host.Callback, null, false, null).ViewModelCommands;

            commands.ClickUnzipToButtonCommand.Execute(null);
            commands.ClickEncryptMenuItemCommand.Execute(null);
            commands.ClickRemoveMenuItemCommand.Execute(null);
            commands.ClickGoForwardCommand.Execute(null);
            commands.ClickMaxmizePreiviewButtonCommand.Execute("expand");

            // Five commands give five calls. The three option items all reach OnActionButtonClick
            // and differ only in their first argument, which is checked next.
            Assert.Equal(new[] { "OnActionButtonClick", "OnActionButtonClick", "OnActionButtonClick", "OnActionPanePreviewSelectChange", "OnActionPreviewButton" },
                host.Calls.ConvertAll(c => c.Key));
            Assert.Equal(ActionPaneButtonID.UnzipButton, host.Calls[0].Value[0]);
            Assert.Equal(ActionPaneButtonID.EncryptButton, host.Calls[1].Value[0]);
            Assert.Equal(ActionPaneButtonID.RemovePeronalDataButton, host.Calls[2].Value[0]);
            // Go forward and the "expand" parameter both come through as a first argument of true.
            Assert.Equal(true, host.Calls[3].Value[0]);
            Assert.Equal(true, host.Calls[4].Value[0]);
        }
    }

    /// <summary>
    /// The undo list the root page's rename of a recent archive adds to (2.15/2.20
    /// FilePaneRootViewModel): the last action is undone first, its steps last first, each step
    /// handed the entries the steps before it replaced.
    /// </summary>
    public class PaneV220UndoTests
    {
        [Fact]
        public void LastActionUndoesFirstWithItsStepsInReverse()
        {
            // UndoContext keeps its list statically, so entries left by other tests would be
            // undone here first and shift the order checked below.
            while (UndoContext.CanUndo)
                UndoContext.UndoLast().Wait();
            var ran = new List<string>();
            var rename = new UndoContext("Rename");
            // Find yields null only after the second step has replaced (a, old) with null. Steps
            // run last first, so this step reports "sees nothing".
            rename.AddUndoAction(list => { ran.Add("first step, sees " + (list.Find("a", "old") == null ? "nothing" : "new")); return Task.FromResult(list); });
            rename.AddUndoAction(list => { ran.Add("second step"); list.Replace("a", "old", null); return Task.FromResult(list); });
            var earlier = new UndoContext("Move");
            earlier.AddUndoAction(list => { ran.Add("earlier action"); return Task.FromResult(list); });
            UndoContext.AddUndo(earlier);
            // Added after "Move", so "Rename" is undone first and "Move" needs a second UndoLast.
            UndoContext.AddUndo(rename, false);

            UndoContext.UndoLast().Wait();
            Assert.Equal(new[] { "second step", "first step, sees nothing" }, ran);
            Assert.True(UndoContext.CanUndo);
            UndoContext.UndoLast().Wait();
            Assert.Equal("earlier action", ran[2]);
            Assert.False(UndoContext.CanUndo);
        }

        [Fact]
        public void FailedStepStopsTheStepsBeforeIt()
        {
            var ran = new List<string>();
            var rename = new UndoContext("Rename");
            rename.AddUndoAction(list => { ran.Add("first"); return Task.FromResult(list); });
            // Added last, this step runs first on undo. Its faulted task stops the undo before
            // "first" runs, and Wait wraps the fault in an AggregateException.
            rename.AddUndoAction(list => { var tcs = new TaskCompletionSource<CloudEntryReplaceList>(); tcs.SetException(new InvalidOperationException()); return tcs.Task; });
            UndoContext.AddUndo(rename);

            Assert.Throws<AggregateException>(() => UndoContext.UndoLast().Wait());
            Assert.Empty(ran);
        }
    }

    /// <summary>
    /// The file pane's pinned tabs (2.15/2.20 FilePaneTabControlViewModel.SaveTabDatas): they are
    /// kept in the host's key and read back whole.
    /// </summary>
    public class PaneV220Tests : IDisposable
    {
        readonly string _oldGlobalKey = HostApp.GlobalKey;
        /// <summary>
        /// xUnit builds a new instance per test, so each test writes under its own subkey and
        /// cannot see values from other runs.
        /// </summary>
        readonly string _testKey = @"Software\CloudStoragePickerTests\" + Guid.NewGuid().ToString("N");

        public PaneV220Tests()
        {
            HostApp.GlobalKey = _testKey;
        }

        public void Dispose()
        {
            HostApp.GlobalKey = _oldGlobalKey;
            // With false, DeleteSubKeyTree does not throw when nothing was ever written under the
            // key.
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
            // The stored value is deserialized here directly rather than through the load helper,
            // so the test pins the JSON format kept under FilePaneTabs.
            var read = (QuavoTorFilePaneTabs)new DataContractJsonSerializer(typeof(QuavoTorFilePaneTabs))
                .ReadObject(new MemoryStream(Encoding.UTF8.GetBytes(json)));
            // The selected index 1, folder f1, auth 3 and view page 1 all survive the round trip.
            Assert.Equal(1, read.selectedIndex);
            Assert.Equal(2, read.tabDatas.Count);
            Assert.Equal("f1", read.tabDatas[1].folderId);
            Assert.Equal("3", read.tabDatas[1].pickerAuthId);
            Assert.Equal(1, read.tabDatas[1].viewPage);
        }
    }
}
