/*
 * Runs V240 pane logic that uses no WPF types, with a per-test registry key for the recent
 * searches and an account made through PickerManager for the download list. Action pane pages are
 * driven through their commands with the RecordingHost from PaneV230Tests, and the host's answers
 * decide which calls follow. The edit-manager tests end the edit from the finish action the
 * manager is built with. This lets Wait be checked both after a stop and after a restart.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using CloudPickerHostExample;
using CloudStorageService;
using CloudStoragePicker.CloudSearch;
using CloudStoragePicker.V240.WPFUI;
using CloudStoragePicker.V240.WPFUI.ViewModel.ActionPane;
using Microsoft.Win32;
using Xunit;

namespace CloudStoragePicker.Tests
{
    /// <summary>
    /// V240 pane logic that names no WPF type (WPF doesn't run under Mono): the action pane's
    /// root and settings pages as their buttons' commands drive them, the file pane's recent
    /// searches, the expansion of a download list's folders, and the editor's wait.
    /// </summary>
    public class PaneV240Tests : IClassFixture<DriveFixture>, IDisposable
    {
        readonly string _oldGlobalKey = HostApp.GlobalKey;
        readonly string _testKey = @"Software\CloudStoragePickerTests\" + Guid.NewGuid().ToString("N");

        public PaneV240Tests()
        {
            HostApp.GlobalKey = _testKey;
        }

        public void Dispose()
        {
            HostApp.GlobalKey = _oldGlobalKey;
            Registry.CurrentUser.DeleteSubKeyTree(_testKey, false);
        }

        [Fact]
        public void ActionPaneRoot_ButtonsHandTheirJobToTheHost_ATransformAsksTheHostFirst()
        {
            // The recorder answers 0 for int calls and false for bool ones.
            var host = new PaneV230Tests.RecordingHost<IWpfCallback>();
            var root = new ActionPaneRootViewModel(IntPtr.Zero, host.Callback, enable => { }, false, null);

            root.ViewModelCommands.ClickUnzipToButtonCommand.Execute(null);
            // The host answers false: it runs the transform itself, no settings page is shown.
            root.ViewModelCommands.ClickEncryptMenuItemCommand.Execute(null);

            // Encrypt is recorded under OnOptionButtonClick, not OnActionButtonClick, and no
            // further call follows it.
            Assert.Equal(new[] { "OnActionButtonClick", "OnOptionButtonClick" }, host.Calls.Select(c => c.Key));
            Assert.Equal(ActionPaneButtonID.UnzipButton, host.Calls[0].Value[0]);
            Assert.Equal(ActionPaneButtonID.EncryptButton, host.Calls[1].Value[0]);
        }

        [Fact]
        public void SettingsPages_SaveHandsTheChosenMethodOrTheTransformToTheHost_AndSlideBack()
        {
            var host = new PaneV230Tests.RecordingHost<IWpfCallback>(answer: 2);
            var slides = new List<bool>();
            // Records only the slideIn flag of each slide request, across both pages.
            Action<bool, EventHandler, bool> slide = (animated, done, slideIn) => slides.Add(slideIn);

            var encrypt = new ActionPaneEncryptSettingViewModel(IntPtr.Zero, host.Callback, enable => { }, false, slide);
            // The page starts from the host's int answer, 2.
            Assert.Equal(2, encrypt.EncryptionMethod);
            encrypt.EncryptionMethod = 3;
            encrypt.ViewModelCommands.ClickSaveButtonCommand.Execute(null);
            var pdf = new ActionPanePDFSettingViewModel(IntPtr.Zero, host.Callback, enable => { }, false, slide);
            pdf.ViewModelCommands.ClickCancelButtonCommand.Execute(null);
            // Cancel hands nothing to the host: the single OnActionButtonClick, with PDFButton,
            // comes from Save.
            pdf.ViewModelCommands.ClickSaveButtonCommand.Execute(null);

            var change = host.Calls.Single(c => c.Key == "OnActionEncryptionMethodChange");
            Assert.Equal(new object[] { ActionPaneButtonID.EncryptionMethodSaveButton, 3 }, change.Value);
            Assert.Equal(ActionPaneButtonID.PDFButton, host.Calls.Single(c => c.Key == "OnActionButtonClick").Value[0]);
            Assert.Equal(new[] { true, false, true, false, false }, slides);
        }

        [Fact]
        public void RecentSearches_NewestFirstOnceEach_KeptWithTheirFiltersInTheRegistry()
        {
            // The recent list is static, so clearing it keeps other tests' searches out of the
            // order checked.
            SearchManager.RecentSearchTextList.Clear();
            SearchManager.UpdateSearchTextList("report", new SearchOptions { SearchFileKind = SearchFileKind.Document }, true);
            SearchManager.UpdateSearchTextList("budget", new SearchOptions(), true);
            // Matched regardless of case, REPORT replaces report and moves to the front with its
            // own options. The blank text on the next line is not kept.
            SearchManager.UpdateSearchTextList("REPORT", new SearchOptions { SearchFileSize = SearchFileSize.Large }, true);
            SearchManager.UpdateSearchTextList("  ", new SearchOptions(), true);

            // The list is read back from the registry and parsed, so the stored form is checked
            // too.
            var kept = PickerRegeditOperationForWPF.GetRecentSearchText().Select(SearchText.CreateSearchTextFromFormatString).ToList();
            Assert.Equal(new[] { "REPORT", "budget" }, kept.Select(s => s.Text));
            Assert.Equal(SearchFileSize.Large, kept[0].Size);
            // The Document kind left with the old entry. The new one has size Large and kind off.
            Assert.Equal(SearchFileKind.SearchFileKindOff, kept[0].Kind);
        }

        [Fact]
        public void DownloadList_FoldersAreReplacedByTheFilesUnderThem_WithTheirPaths()
        {
            var picker = TestHost.Wait(PickerManager.Instance.CreateNewAccount(IntPtr.Zero, Host.GoogleDriveId, null, "v240"));
            var root = picker.CreateRootFolder(null, null, string.Empty, new IconImages());
            // A fresh folder name per run keeps leftovers on the account from matching.
            string name = "rl" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var folder = TestHost.Wait(root.CreateFolder(name));
            AddFile(folder, "a.txt");
            AddFile(TestHost.Wait(folder.CreateFolder("sub")), "b.txt");
            // A file beside the folder, named after it, which must pass through without being
            // expanded.
            ICloudFile lone = AddFile(root, name + ".txt");

            var folderItem = new DownloadItem(picker, folder.Entry, "to");
            var list = new DownloadList(new[] { new DownloadItem(picker, lone, "to"), folderItem });
            var tcs = new TaskCompletionSource<VoidTaskResult>();
            // Only the folder item is queued, so only it is expanded, and the lone file keeps its
            // place at the front.
            PickerManager.RecurseListItems(ExpandMode.Recursive, new Queue<DownloadItem>(new[] { folderItem }), list, tcs);
            TestHost.Wait(tcs.Task);

            var sep = System.IO.Path.DirectorySeparatorChar;
            // Paths grow by folder name, joined with the platform separator. a.txt goes to to/name
            // and b.txt to to/name/sub, and the folder item itself is gone.
            Assert.Equal(new[] { lone.Name + ":to", "a.txt:to" + sep + name, "b.txt:to" + sep + name + sep + "sub" },
                Enumerable.Range(0, list.Count).Select(i => list[i].entry.Name + ":" + list[i].path));
        }

        /// <summary>
        /// Writes the name's UTF-8 bytes as the file's content, declaring their length before the
        /// write.
        /// </summary>
        static ICloudFile AddFile(IPickerFolder folder, string name)
        {
            var data = Encoding.UTF8.GetBytes(name);
            return TestHost.Wait(((ICloudFolderCreateFileWrite)folder.Entry).CreateFileWriteStream(name, data.Length,
                (length, stream) => stream.WriteAsync(data, 0, data.Length), CancellationToken.None));
        }

        [Fact]
        public void EditManagerWaitsUntilTheRenameEnds()
        {
            // The finish action reads manager through the closure, so manager must be declared
            // before it is constructed.
            FilePaneEditManager manager = null;
            var stopped = false;
            // The finish action ends the edit later, from another thread, as the editor's
            // lost-focus handler does; Wait pumps messages until then.
            manager = new FilePaneEditManager(() => Task.Delay(200).ContinueWith(t => { stopped = true; manager.Stop(); }));
            manager.Start();

            // Wait returns true once the edit has stopped.
            Assert.True(manager.Wait());
            Assert.True(stopped);
        }

        [Fact]
        public void EditManagerReleasesAWaiterWithFalseWhenTheEditRestarts()
        {
            FilePaneEditManager manager = null;
            manager = new FilePaneEditManager(() => manager.Restart());
            manager.Start();

            // A restart during the wait releases the waiter with false.
            Assert.False(manager.Wait());
        }
    }
}
