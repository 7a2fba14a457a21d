/*
 * Runs the Google Drive jobs end to end against a DriveStandIn whose base address reaches the
 * service through an environment variable set before the host starts. DriveFixture hands every
 * test class the one static DriveStandIn and starts TestHost once. Tests share a single signed-in
 * picker through SignedIn and a drive whose contents pile up, so names carry random suffixes and
 * checks pick out this test's ids. Every async call is awaited through TestHost.Wait, so failures
 * arrive as an AggregateException whose inner exception is checked.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using CloudPickerHostExample;
using CloudStorageService;
using RecipientService;
using StandIns.GoogleDrive;
using Xunit;

namespace CloudStoragePicker.Tests
{
    /// <summary>
    /// Gives each test class the process-wide DriveStandIn and points the service at it before the
    /// host starts.
    /// </summary>
    public class DriveFixture : IDisposable
    {
        // One stand-in for every test class: the service reads its base address once a process.
        static readonly DriveStandIn Shared = new DriveStandIn();
        /// <summary>
        /// Every fixture instance returns the same static Shared, so a second fixture never brings
        /// in a second address.
        /// </summary>
        public readonly DriveStandIn Drive = Shared;

        public DriveFixture()
        {
            // Must come before TestHost.Start, because the service reads this address once per
            // process.
            Environment.SetEnvironmentVariable("GOOGLEDRIVE_BASE_URL", Drive.BaseAddress);
            TestHost.Start();
        }

        /// <summary>
        /// Empty on purpose: Shared is static and must outlive any one fixture.
        /// </summary>
        public void Dispose()
        {
        }
    }

    /// <summary>
    /// The Google Drive jobs through the host → picker → service path, against the Drive v3 and
    /// OAuth stand-in; sign-in runs through the browser stand-in and the picker's local callback.
    /// </summary>
    public class GoogleDriveJobsTests : IClassFixture<DriveFixture>
    {
        readonly DriveStandIn _drive;
        /// <summary>
        /// Static because xUnit makes a new test-class instance for each test, so only a static
        /// field can hold one signed-in picker across the class's tests.
        /// </summary>
        static Picker _picker;

        public GoogleDriveJobsTests(DriveFixture fixture)
        {
            _drive = fixture.Drive;
        }

        Picker SignedIn()
        {
            // The first call runs the full browser sign-in through CreateNewAccount, and later
            // calls reuse that picker.
            return _picker ?? (_picker = TestHost.Wait(PickerManager.Instance.CreateNewAccount(Host.GoogleDriveId)));
        }

        [Fact]
        public void SignIn_KeepsAndRefreshesToken_SignOutRevokes()
        {
            // A separate account from the shared picker, because this test logs out and revokes
            // its token.
            var picker = TestHost.Wait(PickerManager.Instance.CreateNewAccount(Host.GoogleDriveId));
            Assert.True(picker.IsAuthorized);
            string refreshToken = picker.SecureRefreshToken.ToString();
            Assert.True(_drive.HasRefreshToken(refreshToken));

            // A new picker of the account signs in with the kept token, and renews a refused
            // access token by itself.
            var again = PickerManager.Instance.GetPicker(Host.GoogleDriveId, picker.PickerAuthId);
            TestHost.Wait(again.Login());
            // Expires the access token first, so GetAccountInfo can only pass if the picker renews
            // it with the refresh token.
            _drive.ExpireAccessTokens();
            Assert.Equal(_drive.Email, TestHost.Wait(again.Service.GetAccountInfo()).email);

            // The RALMETIA host's factory makes a picker of the same account: it signs in with the kept token.
            var ralmetia = Host.CreateGoogleDrivePicker(picker.RegKey);
            TestHost.Wait(ralmetia.Login());
            Assert.Equal(refreshToken, ralmetia.SecureRefreshToken.ToString());

            TestHost.Wait(again.Logout());
            Assert.False(again.IsAuthorized);
            Assert.False(_drive.HasRefreshToken(refreshToken));

            // A kept token that the service refuses is dropped, and the browser sign-in runs again.
            again.SecureRefreshToken = SecureStringOperations.MelveRix.ToMelveRix("stale");
            TestHost.Wait(again.Login());
            Assert.True(_drive.HasRefreshToken(again.SecureRefreshToken.ToString()));
        }

        [Fact]
        public void AccountInfoAndQuota()
        {
            var service = SignedIn().Service;
            var info = TestHost.Wait(service.GetAccountInfo());
            Assert.Equal(_drive.Email, info.email);
            var quota = TestHost.Wait(service.GetQuota());
            Assert.Equal(_drive.QuotaLimit, quota.total);
        }

        [Fact]
        public void Folder_Upload_Download_Rename_Move_Copy_Search_Trash_Delete()
        {
            var service = SignedIn().Service;
            var root = TestHost.Wait(service.GetKnownFolder(KnownFolderKey.Root));
            // An 8-hex-digit random suffix keeps this folder apart from other tests' entries on
            // the shared drive.
            string name = "job" + Guid.NewGuid().ToString("N").Substring(0, 8);

            var folder = TestHost.Wait(root.CreateFolder(name, CancellationToken.None));
            Assert.Contains(TestHost.Wait(root.List()), e => e.Name == name && e is ICloudFolder);

            var data = Encoding.UTF8.GetBytes("hello drive " + name);
            // Declares the length up front, and the callback writes exactly that many bytes into
            // the upload stream.
            var file = TestHost.Wait(((ICloudFolderCreateFileWrite)folder).CreateFileWriteStream("a.txt", data.Length,
                (length, stream) => stream.WriteAsync(data, 0, data.Length), CancellationToken.None));
            Assert.Contains(TestHost.Wait(folder.List()), e => e.Name == "a.txt");

            var read = new MemoryStream();
            // Offset 0 and length -1 read the whole file, so the result must equal data byte for
            // byte.
            TestHost.Wait(((ICloudFileReadWrite)file).ReadStream((length, stream) => stream.CopyToAsync(read), 0, -1, CancellationToken.None));
            Assert.Equal(data, read.ToArray());

            var renamed = TestHost.Wait(file.Rename("b.txt"));
            Assert.Equal("b.txt", renamed.Name);

            var sub = TestHost.Wait(folder.CreateFolder("sub", CancellationToken.None));
            var copy = TestHost.Wait(renamed.Copy(sub));
            // A copy is a new entry with its own id, placed under sub.
            Assert.NotEqual(renamed.Id, copy.Id);
            Assert.Equal(sub.Id, copy.Parent.Id);
            Assert.Contains(TestHost.Wait(sub.List()), e => e.Id == copy.Id && e.Name == "b.txt");

            var other = TestHost.Wait(folder.CreateFolder("other", CancellationToken.None));
            TestHost.Wait(renamed.Move(other));
            Assert.Contains(TestHost.Wait(other.List()), e => e.Name == "b.txt");
            Assert.DoesNotContain(TestHost.Wait(folder.List()), e => e.Name == "b.txt");

            // Pages of results reach the callback as they come; subfolders are searched too (the
            // whole drive, which other tests' files share: count this test's two).
            var found = new System.Collections.Generic.List<ICloudEntry>();
            TestHost.Wait(((ICloudFolderSearchFiles)folder).SearchFiles("b.t", new SearchOptions { IsAllSubfolders = true }, found.AddRange, CancellationToken.None));
            // Only the copy and the renamed file are counted, by id, since other tests' b.txt
            // files can match too.
            Assert.Equal(2, found.Count(e => e.Name == "b.txt" && (e.Id == copy.Id || e.Id == renamed.Id)));

            TestHost.Wait(sub.MoveToRecycleBin(IntPtr.Zero));
            Assert.DoesNotContain(TestHost.Wait(folder.List()), e => e.Name == "sub");
            // Read before EmptyTrash: the trashed sub and its copy still count as used until the
            // trash is emptied.
            long used = TestHost.Wait(service.GetQuota()).used;
            TestHost.Wait(service.EmptyTrash());
            Assert.True(TestHost.Wait(service.GetQuota()).used < used, "the trashed copy still takes space");

            TestHost.Wait(folder.Delete());
            Assert.DoesNotContain(TestHost.Wait(root.List()), e => e.Name == name);
            // TestHost.Wait wraps the failure, so the inner exception carries the not-found type.
            Assert.IsType<CloudFileNotFoundException>(Assert.Throws<AggregateException>(() => TestHost.Wait(folder.Load())).InnerException);
        }

        [Fact]
        public void Move_EntryFromIdAlone_WithAndWithoutANewName()
        {
            var service = SignedIn().Service;
            var folder = TestHost.Wait(TestHost.Wait(service.GetKnownFolder(KnownFolderKey.Root)).CreateFolder("job" + Guid.NewGuid().ToString("N").Substring(0, 8), CancellationToken.None));
            var other = TestHost.Wait(folder.CreateFolder("other", CancellationToken.None));
            var data = Encoding.UTF8.GetBytes("by id");
            // Uploads a file and keeps only its id, so GetFileById below must build a movable
            // entry from the id alone.
            Func<string, string> newFileId = name => TestHost.Wait(((ICloudFolderCreateFileWrite)folder).CreateFileWriteStream(name, data.Length,
                (length, stream) => stream.WriteAsync(data, 0, data.Length), CancellationToken.None)).Id;

            TestHost.Wait(service.GetFileById(newFileId("a.txt")).Move(other));
            // Moving with a name also renames, so other ends up holding a.txt and c.txt.
            TestHost.Wait(service.GetFileById(newFileId("b.txt")).Move(other, "c.txt"));

            var names = TestHost.Wait(other.List()).Select(e => e.Name).ToList();
            Assert.Contains("a.txt", names);
            Assert.Contains("c.txt", names);
        }

        [Fact]
        public void Upload_OverQuota_FailsWithNoEnoughSpace()
        {
            var service = SignedIn().Service;
            var root = TestHost.Wait(service.GetKnownFolder(KnownFolderKey.Root));
            long limit = _drive.QuotaLimit;
            // Leaves 4 bytes of room; the 8-byte upload below overshoots by 4 and must fail as out
            // of space.
            _drive.QuotaLimit = TestHost.Wait(service.GetQuota()).used + 4;
            try
            {
                var data = new byte[8];
                var ex = Assert.Throws<AggregateException>(() => TestHost.Wait(((ICloudFolderCreateFileWrite)root).CreateFileWriteStream("full.bin", data.Length,
                    (length, stream) => stream.WriteAsync(data, 0, data.Length), CancellationToken.None)));
                Assert.IsType<CloudNoEnoughSpaceException>(ex.InnerException);
            }
            finally
            {
                // Restored in finally because the drive is shared, and a lowered limit would make
                // later uploads fail.
                _drive.QuotaLimit = limit;
            }
        }
    }
}
