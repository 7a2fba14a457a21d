using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using CloudPickerHostExample;
using CloudStorageService;
using RecipientService;
using StandIns.CloudMe;
using StandIns.MediaFire;
using StandIns.ZenlaRo;
using Xunit;

namespace CloudStoragePicker.Tests
{
    public class CloudMeMediaFireZenlaRoFixture : IDisposable
    {
        public readonly CloudMeStandIn CloudMe = new CloudMeStandIn();
        public readonly MediaFireStandIn MediaFire = new MediaFireStandIn();
        public readonly ZenlaRoStandIn ZenlaRo = new ZenlaRoStandIn();

        public CloudMeMediaFireZenlaRoFixture()
        {
            Environment.SetEnvironmentVariable("CLOUDME_BASE_URL", CloudMe.BaseAddress);
            Environment.SetEnvironmentVariable("MEDIAFIRE_BASE_URL", MediaFire.BaseAddress);
            Environment.SetEnvironmentVariable("ZENLARO_BASE_URL", ZenlaRo.BaseAddress);
            TestHost.Start();
        }

        public void Dispose()
        {
            CloudMe.Dispose();
            MediaFire.Dispose();
            ZenlaRo.Dispose();
        }
    }

    /// <summary>
    /// The CloudMe, MediaFire and ZenlaRo jobs through the host → picker → service path, against
    /// the loopback stand-ins. CloudMe and ZenlaRo sign in through their login dialogs; MediaFire's
    /// dialog hosts a WPF password box, so its accounts start from kept credentials.
    /// </summary>
    public class CloudMeMediaFireZenlaRoTests : IClassFixture<CloudMeMediaFireZenlaRoFixture>
    {
        readonly CloudMeMediaFireZenlaRoFixture _f;
        /// <summary>
        /// Static because xUnit builds a new test class object for each test; the fields keep one
        /// signed-in picker per service across the whole class.
        /// </summary>
        static Picker _cloudMe, _mediaFire, _zenlaRo;

        public CloudMeMediaFireZenlaRoTests(CloudMeMediaFireZenlaRoFixture fixture)
        {
            _f = fixture;
        }

        /// <summary>
        /// Waits for the login dialog, enters the values and presses the login button; returns the
        /// dialog's error text once the try ended ("" when the dialog closed).
        /// </summary>
        static string EnterLogin(string formType, string user, string password)
        {
            return TestHost.SubmitDialog(formType, "buttonLogin", form =>
            {
                form.Controls["textBoxUsername"].Text = user;
                form.Controls["textBoxPassword"].Text = password;
            });
        }

        /// <summary>
        /// CreateNewAccount is called first because it opens the login dialog that EnterLogin then
        /// waits for; the returned task completes with the picker only after the dialog closes.
        /// </summary>
        Picker SignIn(int creatorId, string formType, string user, string password)
        {
            var signIn = PickerManager.Instance.CreateNewAccount(creatorId);
            Assert.Equal(string.Empty, EnterLogin(formType, user, password));
            return TestHost.Wait(signIn);
        }

        Picker CloudMe()
        {
            // Made on the first call and reused after; a test that signs out must use its own
            // picker, not this one.
            return _cloudMe ?? (_cloudMe = SignIn(Host.CloudMeId, "CloudMeLoginForm", _f.CloudMe.Username, _f.CloudMe.Password));
        }

        Picker ZenlaRo()
        {
            return _zenlaRo ?? (_zenlaRo = SignIn(Host.ZenlaRoId, "ZenlaRoLoginForm", _f.ZenlaRo.Email, _f.ZenlaRo.Password));
        }

        /// <summary>
        /// A new MediaFire account of the host holding the credentials its login dialog keeps:
        /// e-mail, Base64 password and the application's signature.
        /// </summary>
        Picker MediaFireAccount(string password)
        {
            var picker = PickerManager.Instance.GetPickerCreator(Host.MediaFireId).CreateNewAccount();
            // The three parts are joined with "|" in the order email, Base64 of the UTF-8
            // password, signature; for a password of "pw" the middle part is "cHc=". The joined
            // string is stored through SecureStringOperations.MelveRix.ToMelveRix.
            picker.SecureRefreshToken = SecureStringOperations.MelveRix.ToMelveRix(string.Join("|", _f.MediaFire.Email,
                Convert.ToBase64String(Encoding.UTF8.GetBytes(password)), _f.MediaFire.Signature(_f.MediaFire.Email, password)));
            return picker;
        }

        Picker MediaFire()
        {
            if (_mediaFire == null)
            {
                var picker = MediaFireAccount(_f.MediaFire.Password);
                // Login must finish before the picker is cached, so later tests get a picker that
                // is already signed in.
                TestHost.Wait(picker.Login());
                _mediaFire = picker;
            }
            return _mediaFire;
        }

        static byte[] Download(ICloudEntry file)
        {
            var read = new MemoryStream();
            // Reads from offset 0 with -1 as the length; the callers compare the result with the
            // whole uploaded content, so this call must return the full file.
            TestHost.Wait(((ICloudFileDownloadUpload)file).Download(0, -1, read, CancellationToken.None, null));
            return read.ToArray();
        }

        static ICloudFile Upload(ICloudFolder folder, string name, byte[] data)
        {
            return TestHost.Wait(((ICloudFolderCreateFileUpload)folder).CreateFileUpload(name, new MemoryStream(data), CancellationToken.None, null));
        }

        static Exception Fault(System.Threading.Tasks.Task task)
        {
            // TestHost.Wait raises a failed task as an AggregateException; its inner exception is
            // the service's own error, which the tests check by exact type.
            return Assert.Throws<AggregateException>(() => TestHost.Wait(task)).InnerException;
        }

        /// <summary>
        /// Create folder, upload, list, download, rename, copy, move and delete on one service.
        /// </summary>
        static void FolderJobs(ICloudFolder root)
        {
            string name = "job" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var folder = TestHost.Wait(root.CreateFolder(name, CancellationToken.None));
            Assert.Contains(TestHost.Wait(root.List()), e => e.Name == name && e is ICloudFolder);

            var data = Encoding.UTF8.GetBytes("hello " + name);
            var file = Upload(folder, "a.txt", data);
            Assert.Contains(TestHost.Wait(folder.List()), e => e.Name == "a.txt" && ((ICloudFile)e).FileSize == data.Length);
            Assert.Equal(data, Download(file));

            var renamed = TestHost.Wait(file.Rename("b.txt"));
            Assert.Equal("b.txt", renamed.Name);
            Assert.Equal(data, Download(renamed));

            var sub = TestHost.Wait(folder.CreateFolder("sub", CancellationToken.None));
            var copy = TestHost.Wait(renamed.Copy(sub));
            // A copy must be a new entry with its own id but the same bytes.
            Assert.NotEqual(renamed.Id, copy.Id);
            Assert.Equal(data, Download(copy));

            var other = TestHost.Wait(folder.CreateFolder("other", CancellationToken.None));
            TestHost.Wait(renamed.Move(other));
            Assert.Contains(TestHost.Wait(other.List()), e => e.Name == "b.txt");
            // After the move the file must appear only in "other", not in the folder it left.
            Assert.DoesNotContain(TestHost.Wait(folder.List()), e => e.Name == "b.txt");

            TestHost.Wait(folder.Delete());
            Assert.DoesNotContain(TestHost.Wait(root.List()), e => e.Name == name);
            // Loading the deleted folder must fail with not-found rather than return stale data.
            Assert.IsType<CloudFileNotFoundException>(Fault(folder.Load()));
        }

        [Fact]
        public void CloudMe_SignIn_WrongPasswordShowsError_KeptCredential_SignOut()
        {
            var signIn = PickerManager.Instance.CreateNewAccount(Host.CloudMeId);
            // A wrong password leaves the same dialog open and shows its error text; the next
            // EnterLogin types into that same dialog, and "" means it closed.
            Assert.Equal("The user name or the password is wrong.", EnterLogin("CloudMeLoginForm", _f.CloudMe.Username, "wrong-password"));
            Assert.Equal(string.Empty, EnterLogin("CloudMeLoginForm", _f.CloudMe.Username, _f.CloudMe.Password));
            var picker = TestHost.Wait(signIn);
            Assert.True(picker.IsAuthorized);

            // The RALMETIA host's factory makes a picker of the same account: the kept credential
            // signs it in without the dialog.
            var ralmetia = Host.CreateCloudMePicker(picker.RegKey);
            // The factory picker signs in from the credential the first sign-in kept, with no
            // dialog; the user name it reports proves it reached the same account.
            TestHost.Wait(ralmetia.Login());
            Assert.Equal(_f.CloudMe.Username, TestHost.Wait(ralmetia.Service.GetAccountInfo()).userName);

            TestHost.Wait(ralmetia.Logout());
            // Signing out through the second picker also clears the first, so both share one kept
            // sign-in.
            Assert.False(picker.IsAuthorized);
        }

        [Fact]
        public void CloudMe_AccountInfoAndQuota()
        {
            var service = CloudMe().Service;
            var info = TestHost.Wait(service.GetAccountInfo());
            Assert.Equal(_f.CloudMe.Email, info.email);
            Assert.Equal(_f.CloudMe.DisplayName, info.displayName);
            Assert.Equal(_f.CloudMe.UserId, info.userId);
            var quota = TestHost.Wait(service.GetQuota());
            Assert.Equal(_f.CloudMe.QuotaLimit, quota.total);
            Assert.Equal(_f.CloudMe.UsedBytes(), quota.used);
            Assert.Equal(_f.CloudMe.MaxFileSize, TestHost.Wait(service.GetMaxUploadSize()));
        }

        [Fact]
        public void CloudMe_Folder_Upload_Download_Rename_Copy_Move_Delete()
        {
            var root = TestHost.Wait(CloudMe().Service.GetKnownFolder(KnownFolderKey.Root));
            Assert.Equal(CloudMeStandIn.RootId, root.Id);
            FolderJobs(root);
        }

        [Fact]
        public void CloudMe_TrashKnownFolderRefused()
        {
            // Assert.Throws needs the exact type, and Fault shows a failed task comes out of Wait
            // as AggregateException, so this refusal must be thrown by GetKnownFolder itself
            // before any task is returned.
            Assert.Throws<ArgumentOutOfRangeException>(() => TestHost.Wait(CloudMe().Service.GetKnownFolder(KnownFolderKey.Trash)));
        }

        [Fact]
        public void CloudMe_FullQuota_ReportsNoSpaceAndRefusesUpload_SameFolderNameRefused()
        {
            var service = CloudMe().Service;
            var root = TestHost.Wait(service.GetKnownFolder(KnownFolderKey.Root));
            string name = "full" + Guid.NewGuid().ToString("N").Substring(0, 8);
            TestHost.Wait(root.CreateFolder(name, CancellationToken.None));
            Assert.IsType<CloudDuplicateFileNameException>(Fault(root.CreateFolder(name, CancellationToken.None)));

            long limit = _f.CloudMe.QuotaLimit;
            // A limit one byte below current use; with 5000 bytes used the limit becomes 4999, and
            // the reported free space must be 0, not -1.
            _f.CloudMe.QuotaLimit = _f.CloudMe.UsedBytes() - 1;
            try
            {
                var quota = TestHost.Wait(service.GetQuota());
                Assert.Equal(0, quota.available);
                Assert.IsType<CloudNoEnoughSpaceException>(Fault(((ICloudFolderCreateFileUpload)root).CreateFileUpload("big.bin", new MemoryStream(new byte[8]), CancellationToken.None, null)));
            }
            finally
            {
                _f.CloudMe.QuotaLimit = limit;
            }
        }

        [Fact]
        public void MediaFire_KeptCredentialsSignIn_RalmetiaFactory_WrongPasswordRefused_SignOut()
        {
            var picker = MediaFireAccount(_f.MediaFire.Password);
            TestHost.Wait(picker.Login());
            Assert.Equal(_f.MediaFire.Email, TestHost.Wait(picker.Service.GetAccountInfo()).email);

            var ralmetia = Host.CreateMediaFirePicker(picker.RegKey);
            TestHost.Wait(ralmetia.Login());
            Assert.Equal(_f.MediaFire.DisplayName, TestHost.Wait(ralmetia.Service.GetAccountInfo()).userName);

            var wrong = MediaFireAccount("wrong-password");
            Assert.IsType<CloudUnauthorizedAccessException>(Fault(wrong.Service.GetAccountInfo()));

            TestHost.Wait(ralmetia.Logout());
            Assert.False(picker.IsAuthorized);
            // After sign-out the second picker's service must refuse calls as unauthorized rather
            // than reuse a session.
            Assert.IsType<CloudUnauthorizedAccessException>(Fault(ralmetia.Service.GetQuota()));
        }

        [Fact]
        public void MediaFire_AccountInfoAndQuota()
        {
            var service = MediaFire().Service;
            var info = TestHost.Wait(service.GetAccountInfo());
            Assert.Equal(_f.MediaFire.DisplayName, info.userName);
            Assert.Equal("MediaFire Basic", info.accountType);
            var quota = TestHost.Wait(service.GetQuota());
            Assert.Equal(_f.MediaFire.QuotaLimit, quota.total);
            Assert.Equal(_f.MediaFire.QuotaLimit - _f.MediaFire.UsedBytes(), quota.available);
            Assert.Equal(_f.MediaFire.MaxChunkFileSize, TestHost.Wait(service.GetMaxUploadSize()));
        }

        [Fact]
        public void MediaFire_Folder_Upload_Download_Rename_Copy_Move_Delete()
        {
            FolderJobs(TestHost.Wait(MediaFire().Service.GetKnownFolder(KnownFolderKey.Root)));
        }

        [Fact]
        public void MediaFire_CopyOrMoveIntoAFolderHoldingTheName_TakesAFreeName()
        {
            var picker = MediaFire();
            var root = TestHost.Wait(picker.Service.GetKnownFolder(KnownFolderKey.Root));
            var folder = TestHost.Wait(root.CreateFolder("mc" + Guid.NewGuid().ToString("N").Substring(0, 8), CancellationToken.None));
            var data = Encoding.UTF8.GetBytes("copied");
            var file = Upload(folder, "c.txt", data);
            string[] names;
            Assert.True(PickerManager.Instance.MoveCopyFile(IntPtr.Zero, new DownloadList(new DownloadItem(picker, file, string.Empty)),
                picker.CreatePickerFolder(folder, null, null), false, MoveCopyOptions.AutoRename, out names));
            Assert.Equal(data, Download(TestHost.Wait(folder.List()).Single(e => e.Name == "c (2).txt")));
            Assert.Equal(2, TestHost.Wait(folder.List()).Length);

            // A move: a file and a folder (with its content) from "sub", under names the folder holds.
            var sub = TestHost.Wait(folder.CreateFolder("sub", CancellationToken.None));
            var moved = Upload(sub, "c.txt", Encoding.UTF8.GetBytes("moved"));
            var inner = TestHost.Wait(sub.CreateFolder("sub", CancellationToken.None));
            Upload(inner, "x.txt", data);
            Assert.True(PickerManager.Instance.MoveCopyFile(IntPtr.Zero, new DownloadList(new DownloadItem(picker, moved, string.Empty), new DownloadItem(picker, inner, string.Empty)),
                picker.CreatePickerFolder(folder, null, null), true, MoveCopyOptions.AutoRename, out names));
            var list = TestHost.Wait(folder.List());
            Assert.Equal("moved", Encoding.UTF8.GetString(Download(list.Single(e => e.Name == "c (3).txt"))));
            Assert.Equal(data, Download(TestHost.Wait(((ICloudFolder)list.Single(e => e.Name == "sub (2)")).List()).Single(e => e.Name == "x.txt")));
            Assert.Empty(TestHost.Wait(sub.List()));
        }

        [Fact]
        public void MediaFire_RecycleBinKeepsSpaceUntilEmptied()
        {
            var service = MediaFire().Service;
            var root = TestHost.Wait(service.GetKnownFolder(KnownFolderKey.Home));
            var file = Upload(root, "trash-" + Guid.NewGuid().ToString("N") + ".bin", new byte[1000]);
            long used = TestHost.Wait(service.GetQuota()).used;
            TestHost.Wait(file.MoveToRecycleBin(IntPtr.Zero));
            Assert.DoesNotContain(TestHost.Wait(root.List()), e => e.Id == file.Id);
            // Moving to the recycle bin hides the file from its folder but leaves used space
            // unchanged; only EmptyTrash frees its 1000 bytes.
            Assert.Equal(used, TestHost.Wait(service.GetQuota()).used);
            TestHost.Wait(service.EmptyTrash());
            Assert.Equal(used - 1000, TestHost.Wait(service.GetQuota()).used);
        }

        [Fact]
        public void ZenlaRo_SignIn_WrongPasswordShowsError_KeptToken_SignOut()
        {
            var signIn = PickerManager.Instance.CreateNewAccount(Host.ZenlaRoId);
            Assert.Equal("The e-mail address or the password is wrong.", EnterLogin("ZenlaRoLoginForm", _f.ZenlaRo.Email, "wrong-password"));
            Assert.Equal(string.Empty, EnterLogin("ZenlaRoLoginForm", _f.ZenlaRo.Email, _f.ZenlaRo.Password));
            var picker = TestHost.Wait(signIn);
            Assert.True(picker.IsAuthorized);
            Assert.Equal("18.5.0.100851-EN-PRO", _f.ZenlaRo.LastAppVersion);

            // A new picker of the account signs in again from the kept token, without the dialog.
            var again = PickerManager.Instance.GetPicker(Host.ZenlaRoId, picker.PickerAuthId);
            TestHost.Wait(again.Login());
            Assert.Equal(_f.ZenlaRo.Email, TestHost.Wait(again.Service.GetAccountInfo()).email);

            TestHost.Wait(again.Logout());
            Assert.False(again.IsAuthorized);
            Assert.IsType<CloudUnauthorizedAccessException>(Fault(again.Service.GetAccountInfo()));
        }

        [Fact]
        public void ZenlaRo_RunOutAccessToken_RenewedFromKeptToken()
        {
            var again = PickerManager.Instance.GetPicker(Host.ZenlaRoId, ZenlaRo().PickerAuthId);
            // The 2-second lifetime applies only to the token issued by this Login and is set back
            // to an hour in finally, so later logins get normal tokens.
            _f.ZenlaRo.TokenLifetime = TimeSpan.FromSeconds(2);
            try
            {
                TestHost.Wait(again.Login());
            }
            finally
            {
                _f.ZenlaRo.TokenLifetime = TimeSpan.FromHours(1);
            }
            int logins = _f.ZenlaRo.Logins;
            Thread.Sleep(2500);
            Assert.Equal(_f.ZenlaRo.Email, TestHost.Wait(again.Service.GetAccountInfo()).email);
            Assert.Equal(logins + 1, _f.ZenlaRo.Logins);
        }

        [Fact]
        public void ZenlaRo_AccountInfoAndQuota_TakesTheJoinedServiceWithMostFreeSpace()
        {
            var service = ZenlaRo().Service;
            Assert.Equal(_f.ZenlaRo.AccountType, TestHost.Wait(service.GetAccountInfo()).accountType);
            // "big" has 10 TiB total and 1 TiB used, so 9 TiB free; the second has 20 TiB but
            // sharing off and must be passed over though it is larger. Used space stays the
            // account's own figure, not the joined service's.
            _f.ZenlaRo.Services.Add(new ZenlaRoStandIn.JoinedService { name = "big", sharingEnabled = true, totalSpace = 10L << 40, usedSpace = 1L << 40 });
            _f.ZenlaRo.Services.Add(new ZenlaRoStandIn.JoinedService { name = "bigger, not shared", sharingEnabled = false, totalSpace = 20L << 40 });
            try
            {
                var quota = TestHost.Wait(service.GetQuota());
                Assert.Equal(10L << 40, quota.total);
                Assert.Equal(9L << 40, quota.available);
                Assert.Equal(_f.ZenlaRo.UsedBytes(), quota.used);
            }
            finally
            {
                // Cleared in finally so later quota checks, including the next lines, see the
                // account's own limit again.
                _f.ZenlaRo.Services.Clear();
            }
            Assert.Equal(_f.ZenlaRo.QuotaLimit, TestHost.Wait(service.GetQuota()).total);
            Assert.Equal(_f.ZenlaRo.MaxUpload, TestHost.Wait(service.GetMaxUploadSize()));
        }

        [Fact]
        public void ZenlaRo_AccountRoot_Folder_Upload_Download_Rename_Copy_Move_Delete()
        {
            // The pane's root of the account, made without its folder, opens the account's folder.
            var root = ZenlaRo().CreateRootFolder(null, null, string.Empty, new IconImages());
            TestHost.Wait(root.Load());
            FolderJobs((ICloudFolder)root.Entry);
        }

        [Fact]
        public void ZenlaRo_ShareLink_ShortLink_TrackedShare()
        {
            var service = ZenlaRo().Service;
            var root = TestHost.Wait(service.GetKnownFolder(KnownFolderKey.Other));
            var data = Encoding.UTF8.GetBytes("shared " + Guid.NewGuid());
            var file = Upload(root, "shared-" + Guid.NewGuid().ToString("N") + ".txt", data);

            var link = TestHost.Wait(file.GetSharedLink());
            using (var web = new WebClient())
                Assert.Equal(data, web.DownloadData(link));

            var shortLink = TestHost.Wait(((ICloudReShareService)service).GetShortLink(link.AbsoluteUri));
            Assert.NotEqual(link, shortLink);
            // The short link must differ from the full link and redirect to it.
            Assert.Equal(link.AbsoluteUri, Follow(shortLink));

            var tracked = TestHost.Wait(((ICloudTrackingShareService)service).TrackingShared(link, Host.GoogleDriveId + "|u7", file.Id, "2026-01-02", "2026-01-03", file.Name, data.Length, "HostExample", "Text"));
            Assert.Equal(link.AbsoluteUri, Follow(tracked));
            Assert.Contains(_f.ZenlaRo.TrackedShares, s => (int)s["pickerId"] == Host.GoogleDriveId && (string)s["userId"] == "u7" && (string)s["fileId"] == file.Id);
        }

        static string Follow(Uri link)
        {
            var req = (HttpWebRequest)WebRequest.Create(link);
            // With automatic redirects off, the redirect response itself comes back, so its
            // Location header names the target; a response without one gives null.
            req.AllowAutoRedirect = false;
            using (var resp = (HttpWebResponse)req.GetResponse())
                return resp.Headers["Location"];
        }
    }
}
