/*
 * End-to-end tests of the cloud pickers: FTP against a vsftpd fixture, and Box against a server
 * program that BoxFixture compiles and launches. Each test class gets its fixture through xUnit's
 * IClassFixture. A static field keeps the first signed-in account, so later tests of the class
 * reuse it instead of signing in again. Asynchronous calls are blocked on with TestHost.Wait, so a
 * failure arrives as an AggregateException whose inner exception the tests inspect. The FTP tests
 * check results directly in the server's home folder on disk, while the Box tests check them
 * through the service's own listings.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using CloudPickerHostExample;
using CloudStorageService;
using Microsoft.Win32;
using SecureStringOperations;
using Xunit;

namespace CloudStoragePicker.Tests
{
    /// <summary>
    /// The FTP jobs through the host → picker (FTPPickerCreator) → service path, against vsftpd;
    /// sign-in runs through the FTP login form.
    /// </summary>
    public class FtpJobsTests : IClassFixture<VsftpdFixture>
    {
        /// <summary>
        /// Built once per class by xUnit; its Port and Home give the server's port and the local
        /// folder the server exposes.
        /// </summary>
        readonly VsftpdFixture _ftp;
        /// <summary>
        /// Static because xUnit creates a new instance for every test; only a static field lets the
        /// first sign-in carry over to the later tests.
        /// </summary>
        static Picker _picker;

        public FtpJobsTests(VsftpdFixture ftp)
        {
            TestHost.Start();
            _ftp = ftp;
        }

        /// <summary>
        /// On the first call it starts a new account, fills the login form and waits for the
        /// sign-in; later calls return the same service.
        /// </summary>
        ICloudService SignedIn()
        {
            if (_picker == null)
            {
                // The sign-in is started before the form is filled, and its task is only waited on
                // after EnterFtpLogin returns.
                var signIn = PickerManager.Instance.CreateNewAccount(Host.FtpId);
                // EnterFtpLogin returns the error text the form shows; an empty string means the
                // login was accepted.
                Assert.Equal(string.Empty, TestHost.EnterFtpLogin("127.0.0.1", VsftpdFixture.User, VsftpdFixture.Password, _ftp.Port));
                _picker = TestHost.Wait(signIn);
            }
            return _picker.Service;
        }

        [Fact]
        public void PasswordSignIn_FtpPortOffered_WrongPasswordShowsError_ThenSignsInAndKeepsToken()
        {
            var signIn = PickerManager.Instance.CreateNewAccount(Host.FtpId);
            string offeredPort = null;
            // The callback reads the port box before it is filled in, so offeredPort holds the
            // form's default rather than the fixture's port.
            Assert.Equal("The user name or the password is wrong.", TestHost.EnterFtpLogin("127.0.0.1", VsftpdFixture.User, "wrong-password", _ftp.Port,
                form => offeredPort = form.Controls["textBoxPort"].Text));
            Assert.Equal("21", offeredPort);
            // The same pending sign-in takes a second attempt after the error, now with the right
            // password.
            Assert.Equal(string.Empty, TestHost.EnterFtpLogin("127.0.0.1", VsftpdFixture.User, VsftpdFixture.Password, _ftp.Port));
            var picker = TestHost.Wait(signIn);
            Assert.True(picker.IsAuthorized);

            // A new picker of the account signs in with the kept token, without the dialog.
            var again = PickerManager.Instance.GetPicker(Host.FtpId, picker.PickerAuthId);
            // The second picker has the same auth id, so it logs in with the token the first
            // sign-in kept and shows no form.
            TestHost.Wait(again.Login());
            Assert.Equal(VsftpdFixture.User + "@127.0.0.1:" + _ftp.Port, TestHost.Wait(again.Service.GetAccountInfo()).userId);

            TestHost.Wait(again.Logout());
            // Logging out through the second picker also clears the first one, so both pickers
            // share the account's sign-in state.
            Assert.False(picker.IsAuthorized);
        }

        [Fact]
        public void RenameMoveOrCopyOntoATakenName_Refused()
        {
            var root = TestHost.Wait(SignedIn().GetKnownFolder(KnownFolderKey.Root));
            string name = "taken" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var folder = TestHost.Wait(root.CreateFolder(name, CancellationToken.None));
            var data = Encoding.UTF8.GetBytes("mine");
            var file = TestHost.Wait(((ICloudFolderCreateFileWrite)folder).CreateFileWriteStream("a.txt", data.Length,
                (length, stream) => stream.WriteAsync(data, 0, data.Length), CancellationToken.None));
            // b.txt is written straight to disk, so the service did not create it; the collisions
            // below are found on the server, not in any cached listing.
            File.WriteAllText(Path.Combine(_ftp.Home, name, "b.txt"), "kept");
            var sub = TestHost.Wait(folder.CreateFolder("sub", CancellationToken.None));
            // sub/a.txt likewise makes moving a.txt into sub collide.
            File.WriteAllText(Path.Combine(_ftp.Home, name, "sub", "a.txt"), "kept");

            // TestHost.Wait wraps the failure, so the duplicate-name exception is the
            // AggregateException's inner one.
            Assert.IsType<CloudDuplicateFileNameException>(Assert.Throws<AggregateException>(() => TestHost.Wait(file.Rename("b.txt"))).InnerException);
            Assert.IsType<CloudDuplicateFileNameException>(Assert.Throws<AggregateException>(() => TestHost.Wait(file.Move(sub))).InnerException);
            // Copying b.txt back into its own folder as a.txt collides with the uploaded a.txt.
            Assert.IsType<CloudDuplicateFileNameException>(Assert.Throws<AggregateException>(() => TestHost.Wait(TestHost.Wait(folder.List()).Single(e => e.Name == "b.txt").Copy(folder, "a.txt"))).InnerException);
            // These three reads show that no refused call overwrote a file, and that the uploaded
            // a.txt still holds its data.
            Assert.Equal("kept", File.ReadAllText(Path.Combine(_ftp.Home, name, "b.txt")));
            Assert.Equal("kept", File.ReadAllText(Path.Combine(_ftp.Home, name, "sub", "a.txt")));
            Assert.Equal(data, File.ReadAllBytes(Path.Combine(_ftp.Home, name, "a.txt")));
            // Deleting the test folder takes its files and subfolder with it, leaving the shared
            // home as it was.
            TestHost.Wait(folder.Delete());
        }

        [Fact]
        public void List_CreateFolder_Upload_Download_Rename_Move_Copy_Delete()
        {
            var service = SignedIn();
            var root = TestHost.Wait(service.GetKnownFolder(KnownFolderKey.Root));
            File.WriteAllText(Path.Combine(_ftp.Home, "listed.txt"), "listed");
            // "listed" is 6 bytes in UTF-8, so the listing must report the size of the file on
            // disk.
            Assert.Contains(TestHost.Wait(root.List()), e => e.Name == "listed.txt" && e is ICloudFile && ((ICloudFile)e).FileSize == 6);

            string name = "job" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var folder = TestHost.Wait(root.CreateFolder(name, CancellationToken.None));
            Assert.True(Directory.Exists(Path.Combine(_ftp.Home, name)));

            var data = Encoding.UTF8.GetBytes("hello ftp " + name);
            // The writer callback gets the declared length and the upload stream, and writes the
            // whole buffer.
            var file = TestHost.Wait(((ICloudFolderCreateFileWrite)folder).CreateFileWriteStream("a.txt", data.Length,
                (length, stream) => stream.WriteAsync(data, 0, data.Length), CancellationToken.None));
            Assert.Equal(data, File.ReadAllBytes(Path.Combine(_ftp.Home, name, "a.txt")));

            var read = new MemoryStream();
            // An offset of 0 with a length of -1 reads the whole file.
            TestHost.Wait(((ICloudFileReadWrite)file).ReadStream((length, stream) => stream.CopyToAsync(read), 0, -1, CancellationToken.None));
            Assert.Equal(data, read.ToArray());
            // A range: 3 bytes from offset 6 ("ftp").
            var part = new MemoryStream();
            // The data starts "hello ftp ", so bytes 6, 7 and 8 are "ftp". DownloadAction builds a
            // copy action for the given length, which is run at once with the same arguments.
            TestHost.Wait(((ICloudFileReadWrite)file).ReadStream((length, stream) => Utils.DownloadAction(part, CancellationToken.None, null, length)(length, stream), 6, 3, CancellationToken.None));
            Assert.Equal("ftp", Encoding.UTF8.GetString(part.ToArray()));

            var renamed = TestHost.Wait(file.Rename("b.txt"));
            Assert.Equal("b.txt", renamed.Name);
            Assert.True(File.Exists(Path.Combine(_ftp.Home, name, "b.txt")));

            var sub = TestHost.Wait(folder.CreateFolder("sub", CancellationToken.None));
            // A copy with no new name keeps the name b.txt in sub.
            TestHost.Wait(renamed.Copy(sub));
            Assert.Equal(data, File.ReadAllBytes(Path.Combine(_ftp.Home, name, "sub", "b.txt")));

            var other = TestHost.Wait(folder.CreateFolder("other", CancellationToken.None));
            TestHost.Wait(renamed.Move(other));
            // A move leaves nothing at the source path; the next line finds the file at the
            // destination.
            Assert.False(File.Exists(Path.Combine(_ftp.Home, name, "b.txt")));
            Assert.True(File.Exists(Path.Combine(_ftp.Home, name, "other", "b.txt")));
            // A folder copy rebuilds the folder and its files at the destination.
            TestHost.Wait(sub.Copy(other));
            Assert.Equal(data, File.ReadAllBytes(Path.Combine(_ftp.Home, name, "other", "sub", "b.txt")));

            // Deleting a folder that still holds files and subfolders removes the whole tree on
            // disk.
            TestHost.Wait(folder.Delete());
            Assert.False(Directory.Exists(Path.Combine(_ftp.Home, name)));
        }

        [Fact]
        public void Load_RootAndAFolderIdEndingInASlash_KeepTheirOwnNames()
        {
            var service = SignedIn();
            string name = "load" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var folder = TestHost.Wait(TestHost.Wait(service.GetKnownFolder(KnownFolderKey.Root)).CreateFolder(name, CancellationToken.None));
            File.WriteAllText(Path.Combine(_ftp.Home, name, "a.txt"), "a");

            // A folder id with a trailing slash must still give the last path segment as the name,
            // not an empty one.
            var slashEnded = service.GetFolderById(name + "/");
            TestHost.Wait(slashEnded.Load());
            Assert.Equal(name, slashEnded.Name);
            // The empty id is the root, which is named "FTP" rather than by its empty path.
            var root = service.GetFolderById(string.Empty);
            TestHost.Wait(root.Load());
            Assert.Equal("FTP", root.Name);
            TestHost.Wait(folder.Delete());
        }

        [Fact]
        public void FolderCopy_AChildThatCannotBeRead_FailsTheCopy()
        {
            var root = TestHost.Wait(SignedIn().GetKnownFolder(KnownFolderKey.Root));
            string name = "copy" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var folder = TestHost.Wait(root.CreateFolder(name, CancellationToken.None));
            var source = TestHost.Wait(folder.CreateFolder("source", CancellationToken.None));
            var target = TestHost.Wait(folder.CreateFolder("target", CancellationToken.None));
            string locked = Path.Combine(_ftp.Home, name, "source", "locked.txt");
            File.WriteAllText(locked, "locked");
            // Removing every permission bit leaves the file on disk but unreadable to the server.
            SshdFixture.Run("/bin/chmod", "000 " + locked);

            // Copying the folder must fault as a whole instead of skipping the unreadable child.
            Assert.Throws<AggregateException>(() => TestHost.Wait(source.Copy(target)));
            TestHost.Wait(folder.Delete());
        }
    }
}

namespace CloudStoragePicker.Tests
{
    /// <summary>
    /// The Box stand-in (stubs/001_CloudStorageServiceBox), built with Mono's mcs and run as a
    /// program of its own on a free loopback port; BOX_BASE_URL points the service at it.
    /// </summary>
    public class BoxFixture : IDisposable
    {
        /// <summary>
        /// The launched server process; its standard input stays open, and Dispose closes it to ask
        /// the process to stop.
        /// </summary>
        readonly Process _standIn;
        /// <summary>
        /// A new folder per fixture, so concurrent or leftover builds never share an output file.
        /// </summary>
        readonly string _dir = Path.Combine(Path.GetTempPath(), "cloudpicker-box-" + Guid.NewGuid().ToString("N"));

        public BoxFixture()
        {
            TestHost.Start();
            var dir = Directory.CreateDirectory(_dir).FullName;
            // The source file is found from the test assembly's folder by going up five levels;
            // CodeBase is a URI, so LocalPath turns it into a file path.
            var source = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(new Uri(typeof(BoxFixture).Assembly.CodeBase).LocalPath), "../../../../../stubs/001_CloudStorageServiceBox/BoxStandIn.cs"));
            // The compiler runs to completion before the program it builds is started.
            using (var mcs = Process.Start(new ProcessStartInfo("mcs", "-out:\"" + dir + "/BoxStandIn.exe\" -r:System.Web.Extensions \"" + source + "\"") { UseShellExecute = false }))
                mcs.WaitForExit();
            _standIn = Process.Start(new ProcessStartInfo("mono", "\"" + dir + "/BoxStandIn.exe\"") { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true });
            // The program's first output line is its base URL. ReadLine blocks until that line
            // arrives, so the fixture waits until the server is listening before any test runs.
            Environment.SetEnvironmentVariable("BOX_BASE_URL", _standIn.StandardOutput.ReadLine());
        }

        public void Dispose()
        {
            // Each cleanup step has its own try, so one failure does not skip the rest. Kill only
            // matters if the process did not exit within the 5 seconds after its input closed.
            try { _standIn.StandardInput.Close(); _standIn.WaitForExit(5000); } catch { }
            try { _standIn.Kill(); } catch { }
            try { Directory.Delete(_dir, true); } catch { }
        }
    }

    /// <summary>
    /// An account whose host offers no browser: its sign-in ends where the kept token is refused.
    /// </summary>
    class NoBrowserAccount : PickerAuthHandler
    {
        /// <summary>
        /// Each instance gets a fresh registry key named by a new GUID under the current user, so
        /// no kept token or setting from another account is read.
        /// </summary>
        public NoBrowserAccount() : base(Registry.CurrentUser.CreateSubKey(@"Software\CloudPickerHostExampleTests\NoBrowser\" + Guid.NewGuid().ToString("N")))
        {
        }

        /// <summary>
        /// With no web sign-in mode offered, a login cannot fall back to a browser once its kept
        /// token is refused, so it can only fail.
        /// </summary>
        public override WebAuthenticationMode SupportedWebAuthenticationMode
        {
            get { return WebAuthenticationMode.None; }
        }
    }

    /// <summary>
    /// The Box jobs through the host → picker (BoxPickerCreator) → service path, against the Box
    /// stand-in; sign-in runs through the browser stand-in and the account's local callback.
    /// </summary>
    public class BoxJobsTests : IClassFixture<BoxFixture>
    {
        /// <summary>
        /// Shared by all tests of the class, like the FTP picker, since xUnit creates a new
        /// instance per test.
        /// </summary>
        static ICloudService _service;

        /// <summary>
        /// The fixture parameter makes xUnit start the server and set BOX_BASE_URL before any test
        /// here runs; nothing else is needed from it.
        /// </summary>
        public BoxJobsTests(BoxFixture fixture)
        {
        }

        static ICloudService SignedIn()
        {
            // The first call signs a new account in; every later call returns the same service.
            return _service ?? (_service = TestHost.Wait(PickerManager.Instance.CreateNewAccount(Host.BoxId)).Service);
        }

        [Fact]
        public void SignIn_KeepsAndRenewsToken_SignOutRevokes()
        {
            var picker = TestHost.Wait(PickerManager.Instance.CreateNewAccount(Host.BoxId));
            Assert.True(picker.IsAuthorized);
            // Kept as text so it can be compared once the token has been renewed.
            string first = picker.SecureRefreshToken.ToString();

            // A new picker of the account signs in with the kept token; Box renews it on use.
            var again = PickerManager.Instance.GetPicker(Host.BoxId, picker.PickerAuthId);
            TestHost.Wait(again.Login());
            // Read from the first picker after the second one logged in. A changed value shows the
            // two share the kept token and that using it replaced it.
            string renewed = picker.SecureRefreshToken.ToString();
            Assert.NotEqual(first, renewed);
            Assert.Equal("box.user@example.test", TestHost.Wait(again.Service.GetAccountInfo()).email);

            TestHost.Wait(again.Logout());
            Assert.False(picker.IsAuthorized);

            // The revoked token signs in no more.
            var revoked = new NoBrowserAccount { SecureRefreshToken = MelveRix.ToMelveRix(renewed) };
            var login = CloudStorageService.Box.ServiceFactory.Create(revoked).Login();
            // Task.Wait throws an AggregateException only if the login faults. If it is still
            // running after 60 seconds, Wait returns false and the assertion fails.
            Assert.Throws<AggregateException>(() => login.Wait(TimeSpan.FromSeconds(60)));
        }

        [Fact]
        public void AccountInfoAndQuota()
        {
            var service = SignedIn();
            var info = TestHost.Wait(service.GetAccountInfo());
            Assert.Equal("box.user@example.test", info.email);
            Assert.Equal("Box User", info.userName);
            var quota = TestHost.Wait(service.GetQuota());
            // 10 GiB is 10737418240 bytes; available must equal total minus used, whatever has
            // been uploaded by then.
            Assert.Equal(10L * 1024 * 1024 * 1024, quota.total);
            Assert.Equal(quota.total - quota.used, quota.available);
            // 2147483648 bytes is 2 GiB.
            Assert.Equal(2147483648L, TestHost.Wait(service.GetMaxUploadSize()));
        }

        [Fact]
        public void Folder_Upload_Download_Rename_Move_Copy_Share_Trash_Restore_Delete()
        {
            var service = SignedIn();
            var root = TestHost.Wait(service.GetKnownFolder(KnownFolderKey.Root));
            string name = "job" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var folder = TestHost.Wait(root.CreateFolder(name, CancellationToken.None));
            Assert.Contains(TestHost.Wait(root.List()), e => e.Id == folder.Id && e.Name == name && e is ICloudFolder);

            var data = Encoding.UTF8.GetBytes("hello box " + name);
            var created = TestHost.Wait(folder.CreateFile("a.txt", CancellationToken.None));
            // Creating the file and writing its content are separate calls here: the file is made
            // empty first, then WriteStream fills it.
            var file = TestHost.Wait(((ICloudFileReadWrite)created).WriteStream(data.Length, (length, stream) => stream.WriteAsync(data, 0, data.Length), CancellationToken.None));
            Assert.Contains(TestHost.Wait(folder.List()), e => e.Name == "a.txt" && ((ICloudFile)e).FileSize == data.Length);

            var read = new MemoryStream();
            // Reading through a fresh handle from GetFileById checks what the server holds rather
            // than what the writing handle remembers.
            TestHost.Wait(((ICloudFileReadWrite)service.GetFileById(file.Id)).ReadStream((length, stream) => stream.CopyToAsync(read), 0, -1, CancellationToken.None));
            Assert.Equal(data, read.ToArray());

            var renamed = TestHost.Wait(file.Rename("b.txt"));
            Assert.Equal("b.txt", renamed.Name);
            var sub = TestHost.Wait(folder.CreateFolder("sub", CancellationToken.None));
            var copy = TestHost.Wait(renamed.Copy(sub));
            // A copy is a new item with its own id, placed under sub.
            Assert.NotEqual(renamed.Id, copy.Id);
            Assert.Equal(sub.Id, copy.Parent.Id);
            var other = TestHost.Wait(folder.CreateFolder("other", CancellationToken.None));
            var moved = TestHost.Wait(renamed.Move(other));
            Assert.Contains(TestHost.Wait(other.List()), e => e.Id == moved.Id);
            Assert.DoesNotContain(TestHost.Wait(folder.List()), e => e.Name == "b.txt");
            var subCopy = TestHost.Wait(sub.Copy(folder, "sub2"));
            // The folder copy made under the new name sub2 holds its own b.txt, whose id differs
            // from the one in sub.
            Assert.Contains(TestHost.Wait(((ICloudFolder)subCopy).List()), e => e.Name == "b.txt" && e.Id != copy.Id);
            // The shared link's URI carries the item's id.
            Assert.Contains(moved.Id, TestHost.Wait(moved.GetSharedLink()).AbsoluteUri);

            // Delete moves to the trash, Restore brings back, TrashDelete ends it for good.
            TestHost.Wait(moved.Delete());
            Assert.Contains(TestHost.Wait(service.GetTrashedItems()), e => e.Id == moved.Id);
            TestHost.Wait(moved.Restore());
            Assert.Contains(TestHost.Wait(other.List()), e => e.Id == moved.Id);
            TestHost.Wait(moved.Delete());
            TestHost.Wait(TestHost.Wait(service.GetTrashedItems()).First(e => e.Id == moved.Id).TrashDelete());
            Assert.DoesNotContain(TestHost.Wait(service.GetTrashedItems()), e => e.Id == moved.Id);

            // An emptied folder goes to the trash too, and emptying the trash ends it.
            TestHost.Wait(other.Delete());
            Assert.DoesNotContain(TestHost.Wait(folder.List()), e => e.Id == other.Id);
            TestHost.Wait(service.EmptyTrash());
            // Polls up to 50 times at 100 ms, about 5 seconds, for the trash to empty before the
            // final check.
            for (int i = 0; i < 50 && TestHost.Wait(service.GetTrashedItems()).Length > 0; i++)
                Thread.Sleep(100);
            Assert.Empty(TestHost.Wait(service.GetTrashedItems()));
        }

        [Fact]
        public void StaleWriteReloadsAndWrites_DuplicateNameRefused()
        {
            var service = SignedIn();
            var root = TestHost.Wait(service.GetKnownFolder(KnownFolderKey.Root));
            string name = "stale" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var file = TestHost.Wait(root.CreateFile(name + ".txt", CancellationToken.None));
            var stale = service.GetFileById(file.Id);
            // Loaded now, before the other handle writes, so this handle holds the file's earlier
            // state.
            TestHost.Wait(stale.Load());

            // The other handle changes the file; the stale one is refused (412), reloads and writes.
            var first = Encoding.UTF8.GetBytes("first");
            TestHost.Wait(((ICloudFileReadWrite)file).WriteStream(first.Length, (l, s) => s.WriteAsync(first, 0, first.Length), CancellationToken.None));
            var second = Encoding.UTF8.GetBytes("second!");
            TestHost.Wait(((ICloudFileReadWrite)stale).WriteStream(second.Length, (l, s) => s.WriteAsync(second, 0, second.Length), CancellationToken.None));
            var read = new MemoryStream();
            // Reading through the other handle shows that the stale handle's "second!" replaced
            // "first".
            TestHost.Wait(((ICloudFileReadWrite)file).ReadStream((l, s) => s.CopyToAsync(read), 0, -1, CancellationToken.None));
            Assert.Equal(second, read.ToArray());

            // A second file with the same name in the same folder is refused, and Wait with a
            // timeout wraps that failure in an AggregateException.
            var ex = Assert.Throws<AggregateException>(() => root.CreateFile(name + ".txt", CancellationToken.None).Wait(TimeSpan.FromSeconds(60)));
            Assert.IsType<CloudDuplicateFileNameException>(ex.InnerException);
        }

        /// <summary>
        /// Box's folders make a new file empty, its content written after: the panes' upload and a
        /// copy from another account go that way.
        /// </summary>
        [Fact]
        public void PaneUpload_CopyFromAnotherAccount()
        {
            var from = TestHost.Wait(PickerManager.Instance.CreateNewAccount(Host.BoxId));
            // Two separate accounts of the same service, so the copy below goes from one account
            // to another.
            var to = TestHost.Wait(PickerManager.Instance.CreateNewAccount(Host.BoxId));
            var sent = TestHost.PaneUpload(from, TestHost.Wait(from.Service.GetKnownFolder(KnownFolderKey.Root)));
            var folder = TestHost.Wait(TestHost.Wait(to.Service.GetKnownFolder(KnownFolderKey.Root)).CreateFolder("across" + Guid.NewGuid().ToString("N"), CancellationToken.None));
            string[] names;
            // Each sent item becomes a download item of the source account, copied into a picker
            // folder of the target account; the call must report success.
            Assert.True(PickerManager.Instance.MoveCopyFile(IntPtr.Zero, new DownloadList(sent.Select(e => new DownloadItem(from, e, string.Empty)).ToArray()),
                to.CreatePickerFolder(folder, null, null), false, MoveCopyOptions.Default, out names));
            // Contents are compared in sequence: the sent items' contents in their own order must
            // equal the target folder's files taken in name order.
            Assert.Equal(sent.Select(TestHost.Read), TestHost.Wait(folder.List()).OrderBy(e => e.Name).Select(TestHost.Read));
        }
    }
}
