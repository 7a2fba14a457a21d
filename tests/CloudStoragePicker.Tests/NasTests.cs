using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using CloudPickerHostExample;
using CloudStorageService;
using Microsoft.Win32;
using RecipientService;
using StandIns.NASCloud;
using Xunit;

namespace CloudStoragePicker.Tests
{
    public class NasFixture : IDisposable
    {
        public readonly NasStandIn Nas = new NasStandIn("Home NAS", "Office NAS");

        public NasFixture()
        {
            Environment.SetEnvironmentVariable("NASCLOUD_BASE_URL", Nas.BaseAddress);
            // Mono keeps a connection busy until its response is closed, and the NAS calls leave
            // their empty answers (created, part written) open: more connections than the default two.
            System.Net.ServicePointManager.DefaultConnectionLimit = 100;
            TestHost.Start();
        }

        public void Dispose()
        {
            Nas.Dispose();
        }
    }

    /// <summary>
    /// The WD NAS jobs through the host → picker (NASCloudPickerCreator) → service path, against
    /// the NAS stand-in with two devices; sign-in runs through the browser stand-in and the
    /// picker's local callback.
    /// </summary>
    public class NasTests : IClassFixture<NasFixture>
    {
        readonly NasStandIn _nas;
        static Picker _picker;

        public NasTests(NasFixture fixture)
        {
            _nas = fixture.Nas;
        }

        Picker SignedIn()
        {
            return _picker ?? (_picker = TestHost.Wait(PickerManager.Instance.CreateNewAccount(Host.NasCloudId)));
        }

        static ICloudFolder DeviceFolder(ICloudService service, int index)
        {
            var root = TestHost.Wait(service.GetKnownFolder(KnownFolderKey.Root));
            return TestHost.Wait(root.List()).OfType<ICloudFolder>().OrderBy(f => f.Name).ElementAt(index);
        }

        [Fact]
        public void SignIn_KeepsAndRefreshesToken_SignOut()
        {
            int tokenRequests = _nas.TokenRequests;
            var picker = TestHost.Wait(PickerManager.Instance.CreateNewAccount(Host.NasCloudId));
            Assert.True(picker.IsAuthorized);
            Assert.True(_nas.HasRefreshToken(picker.SecureRefreshToken.ToString()));
            Assert.Equal(_nas.Email, TestHost.Wait(picker.Service.GetAccountInfo()).email);
            TestHost.Wait(DeviceFolder(picker.Service, 0).List());
            // The access token from the sign-in serves the calls: no renewal was asked for.
            Assert.Equal(tokenRequests + 1, _nas.TokenRequests);

            // A new picker of the account signs in with the kept token and renews a refused one.
            var again = PickerManager.Instance.GetPicker(Host.NasCloudId, picker.PickerAuthId);
            TestHost.Wait(again.Login());
            _nas.ExpireAccessTokens();
            Assert.Equal(2, TestHost.Wait(TestHost.Wait(again.Service.GetKnownFolder(KnownFolderKey.Root)).List()).Length);

            TestHost.Wait(again.Logout());
            Assert.False(again.IsAuthorized);
        }

        [Fact]
        public void AccountInfoAfterSignOut_FailsAtOnce()
        {
            var picker = TestHost.Wait(PickerManager.Instance.CreateNewAccount(Host.NasCloudId));
            TestHost.Wait(picker.Logout());
            // A new picker of the account: its service has not read the user yet.
            var again = PickerManager.Instance.GetPicker(Host.NasCloudId, picker.PickerAuthId);
            Assert.Throws<AggregateException>(() => TestHost.Wait(again.Service.GetAccountInfo()));
        }

        /// <summary>
        /// The host example lists its accounts while the NAS cloud's config service answers
        /// nothing: the NAS service is made only when the account is used.
        /// </summary>
        [Fact]
        public void HostExampleListsAccounts_NasUnreachable()
        {
            foreach (var account in new[] { @"\NASCLOUD\1", @"\GOOGLEDRIVE\1" })
                using (var key = Registry.CurrentUser.CreateSubKey(Host.AuthRootKeyPath + account))
                {
                    key.SetValue("RefreshToken", "kept");
                    key.Flush();
                }
            try
            {
                var start = new ProcessStartInfo("mono", "\"" + new Uri(typeof(Host).Assembly.CodeBase).LocalPath + "\"") { UseShellExecute = false, RedirectStandardOutput = true };
                start.EnvironmentVariables["NASCLOUD_BASE_URL"] = "http://127.0.0.1:" + SshdFixture.FreePort();
                using (var host = Process.Start(start))
                {
                    string listed = host.StandardOutput.ReadToEnd();
                    host.WaitForExit();
                    Assert.Equal(0, host.ExitCode);
                    Assert.Contains("account NASCLOUD\\1", listed);
                    Assert.Contains("account GOOGLEDRIVE\\1", listed);
                }
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKeyTree(Host.AuthRootKeyPath, false);
            }
        }

        [Fact]
        public void SignIn_CodeRefused_Fails()
        {
            _nas.RefuseCodes = true;
            try
            {
                var ex = Assert.Throws<AggregateException>(() => TestHost.Wait(PickerManager.Instance.CreateNewAccount(Host.NasCloudId)));
                Assert.IsType<CloudUnknownException>(ex.InnerException);
            }
            finally
            {
                _nas.RefuseCodes = false;
            }
        }

        [Fact]
        public void Devices_RootListsEachDevice_FolderById()
        {
            // A new picker of the account: its service has not loaded the devices yet.
            var picker = PickerManager.Instance.GetPicker(Host.NasCloudId, SignedIn().PickerAuthId);
            var root = TestHost.Wait(picker.Service.GetKnownFolder(KnownFolderKey.Root));
            var devices = TestHost.Wait(root.List());
            Assert.Equal(new[] { "Home NAS", "Office NAS" }, devices.Select(d => d.Name).OrderBy(n => n));

            var office = devices.First(d => d.Name == "Office NAS");
            var again = PickerManager.Instance.GetPicker(Host.NasCloudId, picker.PickerAuthId).Service;
            Assert.Equal(root.Id, again.GetFolderById(root.Id, root.Name).Id);
            var byId = again.GetFolderById(office.Id, office.Name);
            Assert.Equal(office.Id, byId.Id);
            Assert.Equal(TestHost.Wait(((ICloudFolder)office).List()).Select(e => e.Id), TestHost.Wait(byId.List()).Select(e => e.Id));

            // A file by id on a new picker's service is found on its own device, either device.
            foreach (ICloudFolder device in devices)
            {
                var file = TestHost.Wait(((ICloudFolderCreateFileUpload)device).CreateFileUpload("byid" + Guid.NewGuid().ToString("N").Substring(0, 8), new MemoryStream(new byte[] { 1 }), CancellationToken.None, p => { }));
                var fileById = PickerManager.Instance.GetPicker(Host.NasCloudId, picker.PickerAuthId).Service.GetFileById(file.Id, file.Name);
                TestHost.Wait(fileById.Load());
                Assert.Equal(file.Id, fileById.Id);
            }
        }

        [Fact]
        public void Folder_Upload_Download_Rename_Move_Search_Delete()
        {
            var service = SignedIn().Service;
            var device = DeviceFolder(service, 0);
            string name = "job" + Guid.NewGuid().ToString("N").Substring(0, 8);

            var folder = TestHost.Wait(device.CreateFolder(name, CancellationToken.None));
            Assert.Contains(TestHost.Wait(device.List()), e => e.Name == name && e is ICloudFolder);
            Assert.Equal(device.Id, folder.Parent.Id);

            // More than one 4 MiB unit of the resumable upload.
            var data = new byte[4 * 1024 * 1024 + 100];
            new Random(1).NextBytes(data);
            long reported = 0;
            var file = TestHost.Wait(((ICloudFolderCreateFileUpload)folder).CreateFileUpload("a.bin", new MemoryStream(data), CancellationToken.None, p => reported = p));
            Assert.Equal(data.Length, reported);
            Assert.Equal(data.Length, ((ICloudFile)file).FileSize);

            var read = new MemoryStream();
            TestHost.Wait(((ICloudFileDownloadUpload)file).Download(0, -1, read, CancellationToken.None, p => { }));
            Assert.Equal(data, read.ToArray());
            var part = new MemoryStream();
            TestHost.Wait(((ICloudFileDownloadUpload)file).Download(10, 5, part, CancellationToken.None, p => { }));
            Assert.Equal(data.Skip(10).Take(5), part.ToArray());

            // Upload onto the file replaces its content.
            var text = Encoding.UTF8.GetBytes("new content");
            TestHost.Wait(((ICloudFileDownloadUpload)file).Upload(new MemoryStream(text), CancellationToken.None, p => { }));
            Assert.Equal(text, _nas.FileContent("a.bin"));

            var renamed = TestHost.Wait(file.Rename("b.txt"));
            Assert.Equal("b.txt", renamed.Name);
            Assert.Equal(file.Id, renamed.Id);

            var sub = TestHost.Wait(folder.CreateFolder("sub", CancellationToken.None));
            var moved = TestHost.Wait(renamed.Move(sub));
            Assert.Contains(TestHost.Wait(sub.List()), e => e.Name == "b.txt");
            Assert.DoesNotContain(TestHost.Wait(folder.List()), e => e.Name == "b.txt");
            // The device API has no copy.
            Assert.IsType<NotSupportedException>(Record.Exception(() => { moved.Copy(folder); }));

            // By exact name among the children; with subfolders, below the folder only.
            Assert.Single(TestHost.Wait(((ICloudFolderSearchFiles)sub).SearchFiles("b.txt", new SearchOptions(), null, CancellationToken.None)));
            Assert.Empty(TestHost.Wait(((ICloudFolderSearchFiles)folder).SearchFiles("b.txt", new SearchOptions(), null, CancellationToken.None)));
            TestHost.Wait(DeviceFolder(service, 1).CreateFolder("b.txt other", CancellationToken.None));
            var found = new System.Collections.Generic.List<ICloudEntry>();
            TestHost.Wait(((ICloudFolderSearchFiles)folder).SearchFiles("b.t", new SearchOptions { IsAllSubfolders = true }, found.AddRange, CancellationToken.None));
            Assert.Equal(new[] { "b.txt" }, found.Select(e => e.Name));
            var everywhere = TestHost.Wait(((ICloudFolderSearchFiles)TestHost.Wait(service.GetKnownFolder(KnownFolderKey.Root)))
                .SearchFiles("b.t", new SearchOptions { IsAllSubfolders = true }, null, CancellationToken.None));
            Assert.Equal(new[] { "b.txt", "b.txt other" }, everywhere.Select(e => e.Name).OrderBy(n => n));

            TestHost.Wait(folder.Delete());
            Assert.DoesNotContain(TestHost.Wait(device.List()), e => e.Name == name);
            Assert.IsType<CloudFileNotFoundException>(Assert.Throws<AggregateException>(() => TestHost.Wait(moved.Load())).InnerException);
            Assert.IsType<CloudFileNotFoundException>(Assert.Throws<AggregateException>(() => TestHost.Wait(folder.Delete())).InnerException);
        }

        /// <summary>
        /// The pane's root of the two-device account opens (its folder has nothing to load) and
        /// lists the devices; the panes' upload goes into a device and into a folder of it.
        /// </summary>
        [Fact]
        public void PaneRoot_PaneUpload_IntoADeviceAndItsFolder()
        {
            var picker = SignedIn();
            var root = picker.CreateRootFolder(null, null, string.Empty, new IconImages());
            TestHost.Wait(root.Load());
            var device = TestHost.Wait(((ICloudFolder)root.Entry).List()).OfType<ICloudFolder>().OrderBy(f => f.Name).ElementAt(1);
            TestHost.PaneUpload(picker, device);
            TestHost.PaneUpload(picker, TestHost.Wait(device.CreateFolder("up" + Guid.NewGuid().ToString("N").Substring(0, 8), CancellationToken.None)));
        }
    }
}
