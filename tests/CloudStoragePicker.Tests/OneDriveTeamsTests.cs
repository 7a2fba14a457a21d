using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using CloudStorageService;
using Microsoft.Win32;
using CloudPickerHostExample;
using StandIns.Graph;
using Xunit;

namespace CloudStoragePicker.Tests
{
    /// <summary>
    /// The Graph stand-in for the OneDrive and Teams files pickers of the host example; sign-in
    /// runs through the browser stand-in and the account's local callback.
    /// </summary>
    public class GraphFixture : IDisposable
    {
        public readonly GraphStandIn Graph = new GraphStandIn();
        public readonly string TeamId;

        public GraphFixture()
        {
            Environment.SetEnvironmentVariable("ONEDRIVE_BASE_URL", Graph.BaseAddress);
            Environment.SetEnvironmentVariable("TEAMSSHAREPOINT_BASE_URL", Graph.BaseAddress);
            TestHost.Start();
            // One team with three channels; denying Private leaves General and Design as the
            // channels the Teams listing test expects to see.
            TeamId = Graph.AddTeam("Project X", "General", "Design", "Private");
            Graph.DenyChannel(TeamId, "Private");
        }

        public void Dispose()
        {
            Graph.Dispose();
        }
    }

    public class OneDriveTeamsTests : IClassFixture<GraphFixture>
    {
        readonly GraphStandIn _graph;
        /// <summary>
        /// Shared by every test of the class, so each provider signs in once per run; the lazy
        /// getters below fill them on first use.
        /// </summary>
        static ICloudService _oneDrive, _teams;

        public OneDriveTeamsTests(GraphFixture fixture)
        {
            _graph = fixture.Graph;
        }

        static ICloudService OneDrive()
        {
            if (_oneDrive == null)
            {
                _oneDrive = TestHost.Wait(PickerManager.Instance.CreateNewAccount(Host.OneDriveId)).Service;
            }
            return _oneDrive;
        }

        static ICloudService Teams()
        {
            if (_teams == null)
            {
                _teams = TestHost.Wait(PickerManager.Instance.CreateNewAccount(Host.TeamsSharePointId)).Service;
            }
            return _teams;
        }

        static string NewName()
        {
            return "job" + Guid.NewGuid().ToString("N").Substring(0, 8);
        }

        static ICloudFile Upload(ICloudFolder folder, string name, byte[] data)
        {
            // Needs the folder's upload capability, and the cast throws InvalidCastException
            // without it; the stream starts at position 0 and progress reports are discarded.
            return TestHost.Wait(((ICloudFolderCreateFileUpload)folder).CreateFileUpload(name, new MemoryStream(data), CancellationToken.None, p => { }));
        }

        static byte[] Download(ICloudFile file)
        {
            var read = new MemoryStream();
            // Offset 0 with length -1 requests the whole file, which the byte-for-byte comparisons
            // in the tests rely on.
            TestHost.Wait(((ICloudFileDownloadUpload)file).Download(0, -1, read, CancellationToken.None, p => { }));
            return read.ToArray();
        }

        [Fact]
        public void OneDrive_SignIn_KeepsAndRefreshesToken_SignOut()
        {
            // A fresh account rather than the cached one, so sign-in, token keeping and sign-out
            // can be checked without disturbing the shared services.
            var picker = TestHost.Wait(PickerManager.Instance.CreateNewAccount(Host.OneDriveId));
            Assert.True(picker.IsAuthorized);
            string refreshToken = picker.SecureRefreshToken.ToString();
            Assert.True(_graph.HasRefreshToken(refreshToken));
            Assert.Contains("prompt=select_account", _graph.LastAuthorizeQuery);

            // A new picker of the account signs in with the kept token, without the browser,
            // and renews a refused access token by itself.
            _graph.LastAuthorizeQuery = null;
            var again = PickerManager.Instance.GetPicker(Host.OneDriveId, picker.PickerAuthId);
            TestHost.Wait(again.Login());
            // A null query shows that Login made no authorize request at all.
            Assert.Null(_graph.LastAuthorizeQuery);
            // With every access token refused, the account info call is expected to renew the
            // token with the kept refresh token and still return the account's email.
            _graph.ExpireAccessTokens();
            Assert.Equal(_graph.Email, TestHost.Wait(again.Service.GetAccountInfo()).email);

            TestHost.Wait(again.Logout());
            // The check is on the first picker: signing out through the second is expected to
            // reach the first picker of the same account as well.
            Assert.False(picker.IsAuthorized);
        }

        [Fact]
        public void OneDrive_AccountInfoAndQuota()
        {
            var service = OneDrive();
            var info = TestHost.Wait(service.GetAccountInfo());
            Assert.Equal(_graph.Email, info.email);
            Assert.Equal(_graph.DisplayName, info.userName);
            var quota = TestHost.Wait(service.GetQuota());
            Assert.Equal(_graph.QuotaTotal, quota.total);
            // Available space must equal total minus used, e.g. a total of 100 with 30 used gives
            // 70.
            Assert.Equal(quota.total - quota.used, quota.available);
        }

        [Fact]
        public void OneDrive_Folder_Upload_Download_Rename_Move_Copy_Search_Delete()
        {
            var service = OneDrive();
            var root = TestHost.Wait(service.GetKnownFolder(KnownFolderKey.Root));
            string name = NewName();

            var folder = TestHost.Wait(root.CreateFolder(name, CancellationToken.None));
            // The listing must show the new entry as a folder, not just any item with that name.
            Assert.Contains(TestHost.Wait(root.List()), e => e.Name == name && e is ICloudFolder);

            var data = Encoding.UTF8.GetBytes("hello onedrive " + name);
            var file = Upload(folder, "a.txt", data);
            Assert.Equal(data.Length, file.FileSize);
            Assert.Equal(data, Download(file));

            var renamed = TestHost.Wait(file.Rename("b.txt"));
            Assert.Equal("b.txt", renamed.Name);

            var sub = TestHost.Wait(folder.CreateFolder("sub", CancellationToken.None));
            // The copy goes into sub and the original stays, so after the move below there are two
            // b.txt files under the folder.
            var copy = TestHost.Wait(renamed.Copy(sub));
            Assert.Equal(data, Download((ICloudFile)copy));

            var other = TestHost.Wait(folder.CreateFolder("other", CancellationToken.None));
            TestHost.Wait(renamed.Move(other));
            Assert.Contains(TestHost.Wait(other.List()), e => e.Name == "b.txt");
            // Moved, not copied: b.txt is gone from the folder itself.
            Assert.DoesNotContain(TestHost.Wait(folder.List()), e => e.Name == "b.txt");

            // "b.t" is only part of the name, and the search reaches into subfolders: it finds the
            // copy in sub and the moved file in other.
            var found = TestHost.Wait(((ICloudFolderSearchFiles)folder).SearchFiles("b.t", new SearchOptions(), null, CancellationToken.None));
            Assert.Equal(2, found.Count(e => e.Name == "b.txt"));

            // Deleting the top folder removes everything this test created.
            TestHost.Wait(folder.Delete());
            Assert.DoesNotContain(TestHost.Wait(root.List()), e => e.Name == name);
        }

        [Fact]
        public void OneDrive_MusicKnownFolder()
        {
            var music = TestHost.Wait(OneDrive().GetKnownFolder(KnownFolderKey.Music));
            // The Music known folder resolves to a folder named in lower case.
            Assert.Equal("music", music.Name);
        }

        [Fact]
        public void OneDrive_UploadGoesInParts_SameNameRefused_LocalCopyFound()
        {
            var service = OneDrive();
            var root = TestHost.Wait(service.GetKnownFolder(KnownFolderKey.Root));
            string name = NewName();
            var folder = TestHost.Wait(root.CreateFolder(name, CancellationToken.None));

            // Beyond one 4 MiB part, each part starts where the session says it expects the next bytes.
            var data = new byte[9000000];
            // 9,000,000 bytes in 4 MiB parts of 4,194,304 bytes makes three parts, two full ones
            // and a last one of 611,392 bytes; seed 1 keeps the content the same on every run.
            new Random(1).NextBytes(data);
            var file = Upload(folder, "big.bin", data);
            Assert.Equal(data, Download(file));

            // The name is already taken in root, so a second create is refused with the
            // duplicate-name exception inside the AggregateException.
            var ex = Assert.Throws<AggregateException>(() => TestHost.Wait(root.CreateFolder(name, CancellationToken.None)));
            Assert.IsType<CloudDuplicateFileNameException>(ex.InnerException);

            // The desktop client of the same account keeps the drive in its synced folder.
            var synced = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), NewName()));
            // The synced copy mirrors the drive path: test folder name, then file name.
            Directory.CreateDirectory(Path.Combine(synced.FullName, name));
            // Only one byte, not the uploaded content, so the lookup is expected to find the file
            // by its path alone.
            System.IO.File.WriteAllBytes(Path.Combine(synced.FullName, name, "big.bin"), new byte[1]);
            // Registers the temporary folder as the synced folder of a desktop-client account with
            // the same email as the signed-in one.
            using (var account = Registry.CurrentUser.CreateSubKey(@"Software\Microsoft\OneDrive\Accounts\CloudPickerTests"))
            {
                account.SetValue("UserEmail", _graph.Email);
                account.SetValue("UserFolder", synced.FullName);
            }
            try
            {
                Assert.Equal(Path.Combine(synced.FullName, name, "big.bin"), TestHost.Wait(((ICloudFileLocalCache)file).GetLocalCachePath(CancellationToken.None)));
                // Once the local copy is gone, the lookup returns null instead of a stale path.
                Directory.Delete(Path.Combine(synced.FullName, name), true);
                Assert.Null(TestHost.Wait(((ICloudFileLocalCache)file).GetLocalCachePath(CancellationToken.None)));
            }
            finally
            {
                // Runs even after a failed assertion, so the account key and the temporary folder
                // do not outlive the test.
                Registry.CurrentUser.DeleteSubKeyTree(@"Software\Microsoft\OneDrive\Accounts\CloudPickerTests", false);
                if (synced.Exists) Directory.Delete(synced.FullName, true);
            }
        }

        [Fact]
        public void Teams_ListTeamsChannelsFiles_AccountAndQuota()
        {
            var service = Teams();
            Assert.Equal(_graph.Email, TestHost.Wait(service.GetAccountInfo()).email);
            Assert.Equal(_graph.QuotaTotal, TestHost.Wait(service.GetQuota()).total);

            var root = TestHost.Wait(service.GetKnownFolder(KnownFolderKey.Root));
            // Root lists teams; Assert.Single fails unless exactly one entry is named Project X.
            var team = (ICloudFolder)Assert.Single(TestHost.Wait(root.List()), e => e.Name == "Project X");
            // A channel the user may not open is left out; the others are listed.
            var channels = TestHost.Wait(team.List());
            Assert.Equal(new[] { "Design", "General" }, channels.Select(c => c.Name).OrderBy(n => n));

            var general = (ICloudFolder)channels.Single(c => c.Name == "General");
            string name = NewName() + ".txt";
            // A channel folder takes uploads like any other folder.
            Upload(general, name, Encoding.UTF8.GetBytes("channel file"));
            Assert.Contains(TestHost.Wait(general.List()), e => e.Name == name && e is ICloudFile);
        }

        [Fact]
        public void Teams_Folder_Upload_Download_Rename_Move_Copy_Search_Delete()
        {
            var service = Teams();
            var root = TestHost.Wait(service.GetKnownFolder(KnownFolderKey.Root));
            // Navigates from root to the team and then to its Design channel; all the work happens
            // inside that channel.
            var team = (ICloudFolder)TestHost.Wait(root.List()).Single(e => e.Name == "Project X");
            var design = (ICloudFolder)TestHost.Wait(team.List()).Single(c => c.Name == "Design");
            string name = NewName();

            var folder = TestHost.Wait(design.CreateFolder(name, CancellationToken.None));
            Assert.Contains(TestHost.Wait(design.List()), e => e.Name == name && e is ICloudFolder);

            var data = Encoding.UTF8.GetBytes("hello teams " + name);
            var file = Upload(folder, "a.txt", data);
            Assert.Equal(data, Download(file));

            // The same name in other letter case is refused as a duplicate, so names are compared
            // without regard to case.
            var same = Assert.Throws<AggregateException>(() => TestHost.Wait(file.Rename("A.TXT")));
            Assert.IsType<CloudDuplicateFileNameException>(same.InnerException);
            // The new name carries the unique folder name, which lets the team-wide search below
            // find only this test's files.
            var renamed = TestHost.Wait(file.Rename(name + ".txt"));
            Assert.Equal(name + ".txt", renamed.Name);

            var sub = TestHost.Wait(folder.CreateFolder("sub", CancellationToken.None));
            var copy = TestHost.Wait(renamed.Copy(sub));
            Assert.Equal(data, Download((ICloudFile)copy));

            var other = TestHost.Wait(folder.CreateFolder("other", CancellationToken.None));
            TestHost.Wait(renamed.Move(other));
            Assert.Contains(TestHost.Wait(other.List()), e => e.Name == name + ".txt");
            Assert.DoesNotContain(TestHost.Wait(folder.List()), e => e.Name == name + ".txt");

            // The team's search reaches every channel's files.
            var found = TestHost.Wait(((ICloudFolderSearchFiles)team).SearchFiles(name, new SearchOptions(), null, CancellationToken.None));
            // Two hits: the copy in sub and the moved file in other.
            Assert.Equal(2, found.Count(e => e.Name == name + ".txt"));

            TestHost.Wait(folder.Delete());
            // After delete the folder no longer shows in the channel's listing.
            Assert.DoesNotContain(TestHost.Wait(design.List()), e => e.Name == name);
        }

        [Fact]
        public void OneDrive_PaneUpload()
        {
            // A freshly created account picker and its root folder are handed to the shared pane
            // upload helper.
            var picker = TestHost.Wait(PickerManager.Instance.CreateNewAccount(Host.OneDriveId));
            TestHost.PaneUpload(picker, TestHost.Wait(picker.Service.GetKnownFolder(KnownFolderKey.Root)));
        }
    }
}
