/*
 * Exercises the entries the panes browse with, and PickerManager's move, copy and filter, against
 * one Google Drive account shared by every test of the class. SignedIn creates that account on
 * first use and caches it in a static field. NewFolder and List wrap the asynchronous folder calls
 * with TestHost.Wait, so each step completes, or fails on the wait's timeout, before the next
 * begins. Each test names its folders with a random eight-hex-digit suffix, so runs against the
 * same account never collide. xUnit creates the DriveFixture class fixture once before the class's
 * first test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using CloudPickerHostExample;
using CloudStorageService;
using Xunit;

namespace CloudStoragePicker.Tests
{
    /// <summary>
    /// The picker entries the panes browse with, and PickerManager's move/copy, over a Google
    /// Drive account of the host example (against the Drive stand-in).
    /// </summary>
    public class PickerEntryTests : IClassFixture<DriveFixture>
    {
        /// <summary>
        /// The asserts expect FullPath to join its parts with the platform's separator.
        /// </summary>
        static readonly string Sep = Path.DirectorySeparatorChar.ToString();
        /// <summary>
        /// Static because xUnit makes a new class instance per test, yet one sign-in should serve
        /// them all.
        /// </summary>
        static Picker _picker;

        static Picker SignedIn()
        {
            // Signs in on first use under the account name "work", which the root test reads back
            // as the display name.
            return _picker ?? (_picker = TestHost.Wait(PickerManager.Instance.CreateNewAccount(IntPtr.Zero, Host.GoogleDriveId, null, "work")));
        }

        static IPickerFolder NewFolder(IPickerFolder parent, string name, params string[] files)
        {
            // Each file is written with its own name as content, so its size is the name's UTF-8
            // byte count, e.g. "c.txt" holds 5 bytes.
            var folder = TestHost.Wait(parent.CreateFolder(name));
            foreach (var file in files)
            {
                var data = Encoding.UTF8.GetBytes(file);
                // The cast throws unless the new folder's cloud entry can create a file through a
                // write stream; the callback writes the whole buffer in one call.
                TestHost.Wait(((ICloudFolderCreateFileWrite)folder.Entry).CreateFileWriteStream(file, data.Length,
                    (length, stream) => stream.WriteAsync(data, 0, data.Length), CancellationToken.None));
            }
            return folder;
        }

        static IPickerEntry[] List(IPickerFolder folder)
        {
            // Returns the whole listing once the task completes, without a batch callback.
            return TestHost.Wait(folder.List(IntPtr.Zero, null, CancellationToken.None, true));
        }

        [Fact]
        public void RootFolder_ListsAndSearchesThroughTheEntries()
        {
            var picker = SignedIn();
            Assert.Equal(PickerType.Cloud, PickerManager.Instance.GetPickerType(Host.GoogleDriveId));
            // The pane's root of a new sign-in is made before the account's top folder is known.
            var root = PickerManager.Instance.GetPicker(Host.GoogleDriveId, picker.PickerAuthId).CreateRootFolder(null, null, string.Empty, new IconImages());
            Assert.Equal("work", root.DisplayName);
            // "pe" plus eight hex digits gives a ten-character name that no earlier run used.
            string name = "pe" + Guid.NewGuid().ToString("N").Substring(0, 8);
            NewFolder(root, name, name + ".txt");

            var batches = new List<IPickerEntry[]>();
            // The callback completes the list task with the batch it got, so the assert below
            // expects a single batch that is the very array the task returns.
            var entries = TestHost.Wait(root.List(IntPtr.Zero, (batch, tcs, ct) => { batches.Add(batch); tcs.TrySetResult(batch); }, CancellationToken.None, true));
            Assert.Same(entries, Assert.Single(batches));
            var folder = Assert.IsAssignableFrom<IPickerFolder>(entries.Single(e => e.Name == name));
            Assert.Same(root, folder.Parent);
            Assert.Equal(Host.GoogleDriveId, folder.GetPickerCreatorId());
            var file = Assert.IsAssignableFrom<IPickerFile>(Assert.Single(List(folder)));
            // FullPath starts at the account's display name, e.g. work/pe1a2b3c4d/pe1a2b3c4d.txt
            // on Linux.
            Assert.Equal("work" + Sep + name + Sep + name + ".txt", file.FullPath);
            // The file holds its own name: ten characters of folder name plus four of ".txt", 14
            // bytes.
            Assert.Equal(name.Length + 4, file.FileSize);

            // The pane's parser finds the entry again by the path the user reads.
            PickerEntryParser.WpfParser.AddParser(root);
            // The parser resolves the readable path only while this root is registered with it.
            Assert.Equal(file.Id, TestHost.Wait(PickerEntryParser.WpfParser.Parse(IntPtr.Zero, file.GenerateReadblePath())).Id);
            // Unregisters the root so the shared WpfParser does not keep it after this test.
            PickerEntryParser.WpfParser.RemoveParser(root);

            // Found entries come batch by batch (the service then returns none), and the action
            // hears at last that the search is done.
            bool done = false;
            // The query is only part of the file's name, and IsAllSubfolders lets the search reach
            // the file one folder down.
            var found = TestHost.Wait(root.SearchFiles(name + ".t", new SearchOptions { IsAllSubfolders = true },
                (batch, tcs, isDone, ct) => { done |= isDone; tcs.TrySetResult(batch); }, CancellationToken.None));
            // done is OR-ed over every callback, so a single call reporting the end is enough to
            // set it.
            Assert.True(done);
            // The found file carries the same picker as the root the search started from.
            Assert.Same(root.Picker, Assert.IsAssignableFrom<IPickerFile>(Assert.Single(found)).Picker);
        }

        [Fact]
        public void MoveCopyFile_CopyTakesAFreeNameOnClash_MoveLeavesTheSource()
        {
            var picker = SignedIn();
            var root = picker.CreateRootFolder(null, null, string.Empty, new IconImages());
            string name = "mc" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var source = NewFolder(root, name, "c.txt");
            // The target already holds a c.txt, so the copy below clashes with it.
            var target = NewFolder(root, name + "-to", "c.txt");
            var file = List(source).Single();

            string[] names;
            // The fourth argument false copies, since the source keeps its file below, and
            // AutoRename picks the next free name; the second call's true moves.
            Assert.True(PickerManager.Instance.MoveCopyFile(IntPtr.Zero, new DownloadList(new DownloadItem(picker, file.Entry, string.Empty)),
                target, false, MoveCopyOptions.AutoRename, out names));
            // names gets the full target path of each written file, here the renamed "c (2).txt".
            Assert.Equal(target.FullPath + Sep + "c (2).txt", Assert.Single(names));
            Assert.Equal(new[] { "c (2).txt", "c.txt" }, List(target).Select(e => e.Name).OrderBy(n => n));
            Assert.Single(List(source));

            // An empty target, so the Default options meet no clash.
            var emptyTarget = NewFolder(root, name + "-moved");
            // Moves the entry listed before the copy; copying left it in the source.
            Assert.True(PickerManager.Instance.MoveCopyFile(IntPtr.Zero, new DownloadList(new DownloadItem(picker, file.Entry, string.Empty)),
                emptyTarget, true, MoveCopyOptions.Default, out names));
            Assert.Equal("c.txt", Assert.Single(List(emptyTarget)).Name);
            Assert.Empty(List(source));
        }
        /// <summary>
        /// The panes sign an account out by its auth id alone (WpfRootPickerEntry): the account of
        /// another provider kept under the same key name stays signed in.
        /// </summary>
        [Fact]
        public void SignOutByAuthId_LeavesTheOtherProvidersAccount()
        {
            // A separate account rather than the cached SignedIn one, because this test signs it
            // out.
            var picker = TestHost.Wait(PickerManager.Instance.CreateNewAccount(Host.GoogleDriveId));
            // The account's own subkey name: the last segment of its registry path.
            string keyName = picker.RegKey.Name.Substring(picker.RegKey.Name.LastIndexOf('\\') + 1);
            // Plants an account of the second provider under the same subkey name, holding only a
            // refresh token, so the two accounts differ only by provider.
            using (var cloudMe = PickerManager.Instance.GetPickerCreator(Host.CloudMeId).RootKey)
                cloudMe.CreateSubKey(keyName).SetValue("RefreshToken", "kept");
            try
            {
                // A lookup by auth id alone returns this Drive account, not the planted one.
                Assert.Same(picker.GetType(), PickerManager.Instance.GetPicker(picker.PickerAuthId).GetType());
                TestHost.Wait(PickerManager.Instance.Logout(picker.PickerAuthId));
                Assert.False(picker.IsAuthorized);
                // The planted account is still listed after the sign-out.
                Assert.True(PickerManager.Instance.GetPickers(Host.CloudMeId).Any(p => p.RegKey.Name.EndsWith("\\" + keyName)));
            }
            finally
            {
                // Removes the planted key even when an assert failed; false means no exception if
                // it is already gone.
                using (var cloudMe = PickerManager.Instance.GetPickerCreator(Host.CloudMeId).RootKey)
                    cloudMe.DeleteSubKeyTree(keyName, false);
            }
        }

        [Fact]
        public void FolderContent_ExpandedWithPaths_ThenFilteredByPatterns()
        {
            var picker = SignedIn();
            var root = picker.CreateRootFolder(null, null, string.Empty, new IconImages());
            string name = "fx" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var folder = NewFolder(root, name, "x.txt", "y.txt", "z.log");
            // A subfolder with one file gives the expansion a second path level.
            NewFolder(folder, "sub", "w.txt");

            // Expansion returns each file with its destination path: top-level files go under
            // dest, files in sub under dest/sub.
            var items = TestHost.Wait(FolderExpand.ExpandContent(folder, "dest"));
            Assert.Equal(new[] { "w.txt:" + Path.Combine("dest", "sub"), "x.txt:dest", "y.txt:dest", "z.log:dest" },
                items.Select(i => i.entry.Name + ":" + i.path).OrderBy(n => n));

            // The include *.TXT matches .txt regardless of case, so z.log drops; the exclude
            // y?txt, where ? matches the dot, drops y.txt, leaving w.txt and x.txt.
            var kept = PickerManager.Filter(new DownloadList(items), new[] { "*.TXT" }, new[] { "y?txt" }, true);
            // The filtered DownloadList is read by index, so the names are collected through its
            // Count.
            Assert.Equal(new[] { "w.txt", "x.txt" }, Enumerable.Range(0, kept.Count).Select(i => kept[i].entry.Name).OrderBy(n => n));

            // Unexpanded, a folder passes the patterns: its files are filtered once expanded.
            var listed = new DownloadList(List(root).Where(e => e.Name == name).Select(e => new DownloadItem(picker, e.Entry, string.Empty)).ToArray());
            Assert.Equal(1, PickerManager.Filter(listed, new[] { "*.txt" }, null, false).Count);
        }
    }
}
