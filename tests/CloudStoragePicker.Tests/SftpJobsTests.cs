/*
 * Exercises the SFTP provider of the host example, from picker sign-in to service calls, against a
 * local SSH server from the class fixture. Results are checked directly on the server's home
 * folder on disk. The service's folder ids are the server's local paths, so tests either write
 * files with System.IO and list them through the service, or act through the service and then look
 * at the disk. One signed-in picker is kept in a static field and shared by most tests, and the
 * tests that create folders give them unique names and delete them at the end.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using CloudPickerHostExample;
using CloudStorageService;
using Xunit;

namespace CloudStoragePicker.Tests
{
    /// <summary>
    /// The SFTP jobs through the host → picker → service path, against OpenSSH on 127.0.0.1.
    /// </summary>
    public class SftpJobsTests : IClassFixture<SshdFixture>
    {
        readonly SshdFixture _sshd;
        static Picker _picker;

        public SftpJobsTests(SshdFixture sshd)
        {
            _sshd = sshd;
            // Called in the constructor, so it runs before each test.
            TestHost.Start();
        }

        Picker SignedIn()
        {
            if (_picker == null)
            {
                // The sign-in task is started first; EnterFtpLogin then fills in the login and
                // returns the dialog's error text, where an empty string means the login was
                // accepted.
                var signIn = PickerManager.Instance.CreateNewAccount(Host.SftpId);
                Assert.Equal(string.Empty, TestHost.EnterFtpLogin("127.0.0.1", SshdFixture.User, SshdFixture.Password, _sshd.Port));
                // The sign-in task completes once valid credentials have been entered.
                _picker = TestHost.Wait(signIn);
            }
            return _picker;
        }

        ICloudFolder Home(Picker picker)
        {
            // The server runs on this machine, so the home path serves both as the folder id and
            // as the place to check results on disk.
            return picker.Service.GetFolderById(_sshd.Home);
        }

        [Fact]
        public void PasswordSignIn_WrongPasswordShowsError_ThenSignsInAndKeepsToken()
        {
            var signIn = PickerManager.Instance.CreateNewAccount(Host.SftpId);
            // A wrong password yields the error text while the same sign-in task goes on, and the
            // right password entered next completes it.
            string error = TestHost.EnterFtpLogin("127.0.0.1", SshdFixture.User, "wrong-password", _sshd.Port);
            Assert.Equal("The user name or the password is wrong.", error);
            Assert.Equal(string.Empty, TestHost.EnterFtpLogin("127.0.0.1", SshdFixture.User, SshdFixture.Password, _sshd.Port));
            var picker = TestHost.Wait(signIn);
            Assert.True(picker.IsAuthorized);
            // This picker is kept for the other tests only if none was signed in yet.
            _picker = _picker ?? picker;

            // The kept token signs a new picker of the same account in without the dialog.
            var again = PickerManager.Instance.GetPicker(Host.SftpId, picker.PickerAuthId);
            TestHost.Wait(again.Login());
            var info = TestHost.Wait(again.Service.GetAccountInfo());
            Assert.Equal(SshdFixture.User + "@127.0.0.1:" + _sshd.Port, info.userId);

            TestHost.Wait(again.Logout());
            Assert.False(again.IsAuthorized);
        }

        [Fact]
        public void ListFolder()
        {
            var picker = SignedIn();
            // Written straight to the server's disk, then expected as a file in the service
            // listing.
            File.WriteAllText(Path.Combine(_sshd.Home, "listed.txt"), "x");
            var entries = TestHost.Wait(Home(picker).List());
            Assert.Contains(entries, e => e.Name == "listed.txt" && e is ICloudFile);
        }

        [Fact]
        public void CreateFolder_Upload_Download_Rename_Move_Copy_Delete()
        {
            var picker = SignedIn();
            var home = Home(picker);
            string name = "job" + Guid.NewGuid().ToString("N").Substring(0, 8);

            var folder = TestHost.Wait(home.CreateFolder(name, CancellationToken.None));
            Assert.True(Directory.Exists(Path.Combine(_sshd.Home, name)));

            var data = Encoding.UTF8.GetBytes("hello sftp " + name);
            // The write callback gets the announced length, data.Length here, and the remote
            // stream to write into.
            var file = TestHost.Wait(((ICloudFolderCreateFileWrite)folder).CreateFileWriteStream("a.txt", data.Length,
                (length, stream) => stream.WriteAsync(data, 0, data.Length), CancellationToken.None));
            Assert.Equal(data, File.ReadAllBytes(Path.Combine(_sshd.Home, name, "a.txt")));

            var read = new MemoryStream();
            // ReadStream passes its stream to the callback; offset 0 and length -1 read the whole
            // file into the memory stream.
            TestHost.Wait(((ICloudFileReadWrite)file).ReadStream((length, stream) => stream.CopyToAsync(read), 0, -1, CancellationToken.None));
            Assert.Equal(data, read.ToArray());

            var renamed = TestHost.Wait(file.Rename("b.txt"));
            Assert.Equal("b.txt", renamed.Name);
            Assert.True(File.Exists(Path.Combine(_sshd.Home, name, "b.txt")));

            var sub = TestHost.Wait(folder.CreateFolder("sub", CancellationToken.None));
            // Copy leaves b.txt in place, so the move below still has a source.
            TestHost.Wait(renamed.Copy(sub));
            Assert.Equal(data, File.ReadAllBytes(Path.Combine(_sshd.Home, name, "sub", "b.txt")));

            var other = TestHost.Wait(folder.CreateFolder("other", CancellationToken.None));
            TestHost.Wait(renamed.Move(other));
            // After the move the file exists only under other.
            Assert.False(File.Exists(Path.Combine(_sshd.Home, name, "b.txt")));
            Assert.True(File.Exists(Path.Combine(_sshd.Home, name, "other", "b.txt")));

            // Deleting the folder removes its subfolders and files with it.
            TestHost.Wait(folder.Delete());
            Assert.False(Directory.Exists(Path.Combine(_sshd.Home, name)));
        }

        [Fact]
        public void FolderCopy_AChildThatCannotBeRead_FailsTheCopy()
        {
            var home = Home(SignedIn());
            string name = "copy" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var folder = TestHost.Wait(home.CreateFolder(name, CancellationToken.None));
            var source = TestHost.Wait(folder.CreateFolder("source", CancellationToken.None));
            var target = TestHost.Wait(folder.CreateFolder("target", CancellationToken.None));
            string locked = Path.Combine(_sshd.Home, name, "source", "locked.txt");
            File.WriteAllText(locked, "locked");
            // Mode 000 makes the child unreadable to the server user, and the copy of its parent
            // folder is expected to fail.
            SshdFixture.Run("/bin/chmod", "000 " + locked);

            Assert.Throws<AggregateException>(() => TestHost.Wait(source.Copy(target)));
            // Cleanup still works, because removing a file needs write access to its folder, not
            // to the file.
            TestHost.Wait(folder.Delete());
        }

        [Fact]
        public void FolderDelete_WithASymbolicLink_RemovesTheLinkNotItsTarget()
        {
            var home = Home(SignedIn());
            string name = "link" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var folder = TestHost.Wait(home.CreateFolder(name, CancellationToken.None));
            string target = Path.Combine(_sshd.Home, name + ".txt");
            File.WriteAllText(target, "target");
            // The link target lies in home, outside the folder, so a delete that followed the link
            // would remove it.
            SshdFixture.Run("/bin/ln", "-s " + target + " " + Path.Combine(_sshd.Home, name, "link.txt"));

            TestHost.Wait(folder.Delete());
            Assert.False(Directory.Exists(Path.Combine(_sshd.Home, name)));
            // The link went with the folder and its target survived; the target is then removed by
            // hand.
            Assert.True(File.Exists(target));
            File.Delete(target);
        }

        [Fact]
        public void FileAndFolderDelete_TheServerRefuses_FailTheTask()
        {
            var home = Home(SignedIn());
            string name = "kept" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var folder = TestHost.Wait(home.CreateFolder(name, CancellationToken.None));
            var sub = TestHost.Wait(folder.CreateFolder("sub", CancellationToken.None));
            File.WriteAllText(Path.Combine(_sshd.Home, name, "kept.txt"), "kept");
            var file = TestHost.Wait(folder.List()).Single(e => e.Name == "kept.txt");
            // Mode 555 takes write permission off the folder, so the server cannot remove anything
            // inside it.
            SshdFixture.Run("/bin/chmod", "555 " + Path.Combine(_sshd.Home, name));

            Assert.Throws<AggregateException>(() => TestHost.Wait(sub.Delete()));
            Assert.Throws<AggregateException>(() => TestHost.Wait(file.Delete()));
            // Both failed deletes leave their items in place.
            Assert.True(Directory.Exists(Path.Combine(_sshd.Home, name, "sub")));
            Assert.True(File.Exists(Path.Combine(_sshd.Home, name, "kept.txt")));
            // Write permission is restored so the whole test folder can be deleted.
            SshdFixture.Run("/bin/chmod", "755 " + Path.Combine(_sshd.Home, name));
            TestHost.Wait(folder.Delete());
        }

        [Fact]
        public void GetDomain_IsTheHostSignedInTo()
        {
            // The domain is the server address signed in to; the argument passed is null.
            Assert.Equal("127.0.0.1", ((IEDPService)SignedIn().Service).GetDomain(null));
        }

        [Fact]
        public void RootCreatesFolderInHome_MoveCopyFileThroughThePickerManager()
        {
            var picker = SignedIn();
            // The Root known folder is the home folder, so a folder created there appears under
            // the home path.
            var root = TestHost.Wait(picker.Service.GetKnownFolder(KnownFolderKey.Root));
            string name = "root" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var folder = TestHost.Wait(root.CreateFolder(name, CancellationToken.None));
            Assert.True(Directory.Exists(Path.Combine(_sshd.Home, name)));

            File.WriteAllText(Path.Combine(_sshd.Home, name, "c.txt"), "c");
            var file = TestHost.Wait(folder.List()).Single(e => e.Name == "c.txt");
            var target = picker.CreatePickerFolder(TestHost.Wait(folder.CreateFolder("to", CancellationToken.None)), null, null);
            // A c.txt with other content is already in "to", so the first copy must auto-rename.
            File.WriteAllText(Path.Combine(_sshd.Home, name, "to", "c.txt"), "taken");
            string[] names;
            // false copies: the source stays and the new file becomes "c (2).txt" because "c.txt"
            // is taken.
            Assert.True(PickerManager.Instance.MoveCopyFile(IntPtr.Zero, new DownloadList(new DownloadItem(picker, file, string.Empty)), target, false, MoveCopyOptions.AutoRename, out names));
            Assert.Equal("c", File.ReadAllText(Path.Combine(_sshd.Home, name, "to", "c (2).txt")));
            // true moves: with "c.txt" and "c (2).txt" taken the result is "c (3).txt", and the
            // source is gone.
            Assert.True(PickerManager.Instance.MoveCopyFile(IntPtr.Zero, new DownloadList(new DownloadItem(picker, file, string.Empty)), target, true, MoveCopyOptions.AutoRename, out names));
            Assert.Equal("c", File.ReadAllText(Path.Combine(_sshd.Home, name, "to", "c (3).txt")));
            Assert.False(File.Exists(Path.Combine(_sshd.Home, name, "c.txt")));
            // Into the root, which is the home folder.
            var moved = TestHost.Wait(target.Entry is ICloudFolder t ? t.List() : null).Single(e => e.Name == "c (3).txt");
            // Moving into root puts the file straight into home, where no file of that name
            // exists, so its name is kept.
            Assert.True(PickerManager.Instance.MoveCopyFile(IntPtr.Zero, new DownloadList(new DownloadItem(picker, moved, string.Empty)), picker.CreatePickerFolder(root, null, null), true, MoveCopyOptions.AutoRename, out names));
            Assert.True(File.Exists(Path.Combine(_sshd.Home, "c (3).txt")));
            // Removed by hand, as it now lies outside the test folder.
            File.Delete(Path.Combine(_sshd.Home, "c (3).txt"));
            TestHost.Wait(folder.Delete());
        }

        [Fact]
        public void Search_FindsChildrenByNamePart()
        {
            var picker = SignedIn();
            File.WriteAllText(Path.Combine(_sshd.Home, "Report-2024.txt"), "x");
            File.WriteAllText(Path.Combine(_sshd.Home, "other.txt"), "x");
            // The lower-case "report" matches the file starting with "Report", so the search
            // ignores case; the progress callback does nothing.
            var found = TestHost.Wait(((ICloudFolderSearchFiles)Home(picker)).SearchFiles("report", new SearchOptions(), e => { }, CancellationToken.None));
            Assert.Contains(found, e => e.Name == "Report-2024.txt");
            Assert.DoesNotContain(found, e => e.Name == "other.txt");
        }

        [Fact]
        public void PaneUpload()
        {
            var picker = SignedIn();
            // The same pane upload helper as the OneDrive test, aimed at the home folder.
            TestHost.PaneUpload(picker, Home(picker));
        }
    }
}
