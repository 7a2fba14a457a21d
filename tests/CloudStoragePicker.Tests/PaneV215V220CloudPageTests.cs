using System;
using System.Linq;
using System.Text;
using System.Threading;
using CloudPickerHostExample;
using CloudStorageService;
using Microsoft.Win32;
using Xunit;

namespace CloudStoragePicker.Tests
{
    /// <summary>
    /// The 2.15/2.20 file pane's cloud page over a Google Drive account of the host example
    /// (against the Drive stand-in): what its view models hand to FilePaneCloudOperations (list,
    /// rename and its undo, new folder, copy, delete, pin) and FilePaneCloudSelection (the menu),
    /// and the order of its list.
    /// </summary>
    public class PaneV215V220CloudPageTests : IClassFixture<DriveFixture>, IDisposable
    {
        /// <summary>
        /// Static, so every test of the class reuses one signed-in account instead of signing in
        /// again.
        /// </summary>
        static Picker _picker;
        readonly string _oldGlobalKey = HostApp.GlobalKey;
        /// <summary>
        /// A new random subkey per test instance, since xUnit makes an instance for each test.
        /// </summary>
        readonly string _testKey = @"Software\CloudStoragePickerTests\" + Guid.NewGuid().ToString("N");

        public PaneV215V220CloudPageTests()
        {
            HostApp.GlobalKey = _testKey;
        }

        public void Dispose()
        {
            HostApp.GlobalKey = _oldGlobalKey;
            // Passing false keeps the delete quiet when nothing was written under the key.
            Registry.CurrentUser.DeleteSubKeyTree(_testKey, false);
        }

        /// <summary>
        /// A new folder of the account's root with the files given, as the page lists it.
        /// </summary>
        static IPickerFolder PageFolder(params string[] files)
        {
            // The account is made on first use; later calls reuse it.
            if (_picker == null)
                _picker = TestHost.Wait(PickerManager.Instance.CreateNewAccount(IntPtr.Zero, Host.GoogleDriveId, null, "page"));
            var root = _picker.CreateRootFolder(null, null, string.Empty, new IconImages());
            // The random "cp" name keeps folders from different tests and runs apart in the shared
            // account.
            var folder = TestHost.Wait(root.CreateFolder("cp" + Guid.NewGuid().ToString("N").Substring(0, 8)));
            foreach (var file in files)
            {
                var data = Encoding.UTF8.GetBytes(file);
                // Each file holds its own name as UTF-8, so "a.txt" is 5 bytes and "bb.txt" is 6.
                TestHost.Wait(((ICloudFolderCreateFileWrite)folder.Entry).CreateFileWriteStream(file, data.Length,
                    (length, stream) => stream.WriteAsync(data, 0, data.Length), CancellationToken.None));
            }
            return folder;
        }

        static IPickerEntry[] List(IPickerFolder folder)
        {
            return TestHost.Wait(FilePaneCloudOperations.List(folder, IntPtr.Zero, CancellationToken.None, true));
        }

        [Fact]
        public void Rename_RefusesATakenName_AndIsUndone()
        {
            // The undo history is static; emptying it first makes UndoContext.Last this test's
            // rename.
            while (UndoContext.CanUndo)
                UndoContext.UndoLast().Wait();
            var folder = PageFolder("a.txt", "b.txt");
            var a = List(folder).Single(entry => entry.Name == "a.txt");

            Assert.Equal(Properties.Resources.ERROR_EMPTY_NAME, FilePaneCloudOperations.CheckName(" "));
            Assert.Equal(Properties.Resources.WARNING_BAD_FILENAME, FilePaneCloudOperations.CheckName("a:b"));
            // "B.TXT" clashes with "b.txt", so the name check ignores case; the duplicate error
            // arrives wrapped in AggregateException, and GetBaseException unwraps it.
            var clash = Assert.Throws<AggregateException>(() => TestHost.Wait(FilePaneCloudOperations.Rename(a, "B.TXT", IntPtr.Zero)));
            Assert.IsType<CloudDuplicateFileNameException>(clash.GetBaseException());

            var renamed = TestHost.Wait(FilePaneCloudOperations.Rename(a, "c.txt", IntPtr.Zero));
            Assert.Equal("c.txt", renamed.Name);
            Assert.Equal(new[] { "b.txt", "c.txt" }, List(folder).Select(entry => entry.Name).OrderBy(name => name));
            Assert.Equal(Properties.Resources.ACTION_NAME_RENAME, UndoContext.Last.ActionName);

            ICloudEntry changedFrom = null, changedTo = null;
            // OnChange is static; the handler is added only around this undo and removed in
            // finally so other tests never call it.
            UndoContext.OnChangeEventHandler changed = (oldEntry, newEntry, oldAuthId, newAuthId) => { changedFrom = oldEntry; changedTo = newEntry; };
            UndoContext.OnChange += changed;
            try
            {
                TestHost.Wait(UndoContext.UndoLast());
            }
            finally
            {
                UndoContext.OnChange -= changed;
            }
            Assert.Equal(new[] { "a.txt", "b.txt" }, List(folder).Select(entry => entry.Name).OrderBy(name => name));
            // The change reports the entry before the undo (c.txt) and after it (a.txt).
            Assert.Equal("c.txt", changedFrom.Name);
            Assert.Equal("a.txt", changedTo.Name);
        }

        [Fact]
        public void NewFolder_Copy_Delete()
        {
            var folder = PageFolder("a.txt");
            // A folder with the default name already exists, so NewFolderName adds " (2)".
            TestHost.Wait(folder.CreateFolder(Properties.Resources.NEW_FOLDER_NAME));
            string name = FilePaneCloudOperations.NewFolderName(List(folder).Select(entry => entry.Name));
            Assert.Equal(Properties.Resources.NEW_FOLDER_NAME + " (2)", name);
            var made = TestHost.Wait(FilePaneCloudOperations.CreateFolder(folder, name));

            var file = List(folder).Single(entry => entry.Name == "a.txt");
            string[] names;
            // Copying into the folder the file already sits in returns false; into the new folder
            // it succeeds, and the original stays where it was.
            Assert.False(FilePaneCloudOperations.MoveCopy(IntPtr.Zero, new[] { file }, folder, false, out names));
            Assert.True(FilePaneCloudOperations.MoveCopy(IntPtr.Zero, new[] { file }, made, false, out names));
            Assert.Equal("a.txt", Assert.Single(List(made)).Name);
            Assert.Contains(List(folder), entry => entry.Name == "a.txt");

            // Deleting the new folder also removes the copy inside it from the listing.
            TestHost.Wait(FilePaneCloudOperations.Delete(new[] { made }, IntPtr.Zero, false));
            Assert.DoesNotContain(List(folder), entry => entry.Name == name);
        }

        [Fact]
        public void Menu_FollowsTheSelection_TheHostsShareMethods_AndTheTransformPolicy()
        {
            var folder = PageFolder("a.zip", "b.txt");
            TestHost.Wait(folder.CreateFolder("sub"));
            var entries = List(folder);
            var zip = entries.Single(entry => entry.Name == "a.zip");
            var sub = entries.Single(entry => entry.Name == "sub");
            int asked = 0;
            // The share callback returns flags 1|8 = 9 and counts how often it is asked.
            Func<int> share = () => { asked++; return 1 | 8; };

            var none = new FilePaneCloudSelection(folder, new IPickerEntry[0], FilesOpUtils.ValidateZipFile, share, false, false);
            Assert.True(none.NewFolder && none.Properties);
            Assert.False(none.Open || none.Delete || none.ConvertToPDF);
            // With nothing selected the share callback is not asked at all.
            Assert.Equal(0, asked);

            var one = new FilePaneCloudSelection(folder, new[] { zip }, FilesOpUtils.ValidateZipFile, share, false, true);
            Assert.True(one.OpenAsZip && one.Rename && one.Print && one.ConvertToPDF && one.ConvertPhotos);
            Assert.False(one.NewFolder || one.Edit || one.ReplaceZipsWithFileContent || one.MapAsDrive);
            // Of the returned flags, email and clipboard sharing are on and IM sharing is off.
            Assert.True(one.ShareCloudLinkToEmail && one.CopyCloudLinkToClipboard && !one.ShareCloudLinkToIM);

            var both = new FilePaneCloudSelection(folder, new[] { zip, sub }, FilesOpUtils.ValidateZipFile, share, true, true);
            // With a folder among two selected entries, single-item actions such as rename and
            // properties are off.
            Assert.True(both.FolderSelected && both.Delete && both.CopyMoveTo);
            Assert.False(both.Rename || both.OpenWith || both.ConvertToPDF || both.Properties);

            // DisableTransform holds the OR of the menu-item flags to switch off; the selection
            // reads it when it is built.
            using (var policies = Registry.LocalMachine.CreateSubKey(@"Software\QuavoTor Computing\QuavoTor\Policies"))
                policies.SetValue("DisableTransform", (int)(TransformControlMenuItem.ConvertToPDF | TransformControlMenuItem.ConvertPhotos));
            try
            {
                var policed = new FilePaneCloudSelection(folder, new[] { zip }, FilesOpUtils.ValidateZipFile, share, false, false);
                Assert.False(policed.ConvertToPDF || policed.ConvertPhotos);
                // Transform items whose flag is not in the policy stay on.
                Assert.True(policed.ResizePhotos && policed.RemovePersonalData);
            }
            finally
            {
                // Removing the value in finally keeps the policy from reaching later selections.
                using (var policies = Registry.LocalMachine.CreateSubKey(@"Software\QuavoTor Computing\QuavoTor\Policies"))
                    policies.DeleteValue("DisableTransform", false);
            }
        }

        [Fact]
        public void List_ShowsFoldersFirst_ThenByTheColumnAndDirection()
        {
            var folder = PageFolder("bb.txt", "a.txt", "cc.txt");
            TestHost.Wait(folder.CreateFolder("zz"));
            // Sorts by name, ascending; folders come first regardless of the column.
            var comparer = new FilesSortListBoxComparer(V215.WPFUI.SortPropertyName.Name, true);
            var entries = List(folder).ToList();

            entries.Sort(comparer.Compare);
            Assert.Equal(new[] { "zz", "a.txt", "bb.txt", "cc.txt" }, entries.Select(entry => entry.Name));

            // The same comparer object sorts again after its column and direction change.
            comparer.SortPropertyName = V215.WPFUI.SortPropertyName.Size;
            comparer.AscendingSort = false;
            entries.Sort(comparer.Compare);
            // Folder zz stays first; by size descending the 6-byte files come before a.txt at 5
            // bytes.
            Assert.Equal(new[] { "zz", "cc.txt", "bb.txt", "a.txt" }, entries.Select(entry => entry.Name));
        }

        [Fact]
        public void PinToRoot_PinsAnEntryOnce()
        {
            var folder = PageFolder();
            var pinned = FilePaneCloudOperations.Pin(folder);
            // Pinning the same folder again adds no second pin.
            FilePaneCloudOperations.Pin(folder);

            var pin = Assert.Single(PinManager.GetPinnedInfos());
            Assert.Equal(folder.Entry.Id, pin.EntryId);
            // The pin records the account's auth id and the entry id, which is enough to find the
            // folder again.
            Assert.Equal(_picker.PickerAuthId, pin.PickerAuthId);
            Assert.False(pin.IsFile);
            // UnPinFile takes the pin info that Pin returned, which removes the only pin.
            PinManager.UnPinFile(pinned);
            Assert.Empty(PinManager.GetPinnedInfos());
        }
    }
}
