/*
 * Runs background tools over a Google Drive folder and checks what they list, group, download,
 * move and delete. The static Drive field starts DriveStandIn once and puts its address in
 * GOOGLEDRIVE_BASE_URL. SignInAtDrive walks the OAuth code flow against it to get a refresh token,
 * and DriveFolder gives that token to a new account and builds "tool folder" with files in it.
 * CloudFolder and CloudFolderConfig write the tool's XML config pointing at that folder, which
 * ToolRunTests.RunTool then runs. Outcomes are read from the tool's folder entries, registry
 * command lines and local folders.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using CloudPickerHostExample;
using CloudStoragePicker;
using CloudStorageService;
using GalroVel.Model;
using Microsoft.Win32;
using SecureStringOperations;
using StandIns.GoogleDrive;
using Xunit;

namespace GalroVel.Tests
{
    /// <summary>
    /// Cloud-folder tools over the picker core: the providers come from the main program (its
    /// stand-in registers the cloud host example's), the Google Drive account from the Drive stand-in.
    /// </summary>
    public class CloudToolTests : IClassFixture<ToolMachine>
    {
        // The service reads its base address once a process.
        private static readonly DriveStandIn Drive = StartDrive();

        private static DriveStandIn StartDrive()
        {
            DriveStandIn drive = new DriveStandIn();
            // This runs when the static field is initialized, the only place this class writes the
            // variable.
            Environment.SetEnvironmentVariable("GOOGLEDRIVE_BASE_URL", drive.BaseAddress);
            return drive;
        }

        /// <summary>
        /// A refresh token of the stand-in, got as the browser sign-in gets it.
        /// </summary>
        private static string SignInAtDrive()
        {
            // Nothing needs to listen at this address: redirects are not followed, so only the
            // code in the Location header is read. The token request must repeat the same
            // redirect_uri.
            string callback = "http://127.0.0.1:1/";
            HttpWebRequest authorize = (HttpWebRequest)WebRequest.Create(Drive.BaseAddress + "/o/oauth2/auth?redirect_uri=" + Uri.EscapeDataString(callback));
            authorize.AllowAutoRedirect = false;
            string code;
            using (WebResponse response = authorize.GetResponse())
            {
                // Takes the characters after code= up to the next ampersand or the end of the
                // header.
                code = Regex.Match(response.Headers["Location"], "code=([^&]+)").Groups[1].Value;
            }
            using (WebClient client = new WebClient())
            {
                client.Headers[HttpRequestHeader.ContentType] = "application/x-www-form-urlencoded";
                string token = client.UploadString(Drive.BaseAddress + "/o/oauth2/token", "grant_type=authorization_code&code=" + code + "&redirect_uri=" + Uri.EscapeDataString(callback));
                // The token is read with a regex rather than a JSON parser, so the value ends at
                // the first double quote.
                return Regex.Match(token, "\"refresh_token\":\"([^\"]+)\"").Groups[1].Value;
            }
        }

        private static string CloudFolder(string authId, string itemId, string parentId)
        {
            // Ids go into the attributes unescaped, so they must hold no quotes or ampersands;
            // path names the same "tool folder" that DriveFolder creates.
            return "<folder cloud=\"true\" spid=\"" + Host.GoogleDriveId + "\" authId=\"" + authId + "\" itemId=\"" + itemId + "\" parentId=\"" + parentId +
                "\" nickName=\"work\" path=\"\\tool folder\"/>";
        }

        private static string CloudFolderConfig(Guid guid, string authId, string itemId, string parentId, string more = "")
        {
            // more is appended after the folder element, as the destfolder of the move test is.
            return ToolMachine.WriteConfig(guid, "CustomCloud", "Cleaner", CloudFolder(authId, itemId, parentId) + more);
        }

        /// <summary>
        /// "tool folder" in the root of a newly signed-in Drive account, holding these files.
        /// </summary>
        private static ICloudFolder DriveFolder(out Picker account, out ICloudFolder root, params (string Name, byte[] Data)[] files)
        {
            // LoadAllPickers must run before GetPickerCreator. Each call signs in a new account
            // and creates a new "tool folder", blocking on each step through Result and Wait.
            Utils.LoadAllPickers();
            account = PickerManager.Instance.GetPickerCreator(Host.GoogleDriveId).CreateNewAccount();
            account.SecureRefreshToken = MelveRix.ToMelveRix(SignInAtDrive());
            root = account.Service.GetKnownFolder(KnownFolderKey.Root).Result;
            ICloudFolder folder = root.CreateFolder("tool folder", CancellationToken.None).Result;
            // Each file is written whole, with its length given up front.
            foreach ((string name, byte[] data) in files)
            {
                ((ICloudFolderCreateFileWrite)folder).CreateFileWriteStream(name, data.Length, (length, stream) => stream.WriteAsync(data, 0, data.Length), CancellationToken.None).Wait();
            }
            return folder;
        }

        /// <summary>
        /// A signed-in Drive account's "tool folder" with notes.txt and report.doc in it.
        /// </summary>
        private static ICloudFolder DriveFolder(out Picker account, out ICloudFolder root)
        {
            // Each file holds "content of " plus its name, so notes.txt is 11 + 9 = 20 bytes and
            // report.doc is 11 + 10 = 21, the sizes asserted below.
            return DriveFolder(out account, out root, new[] { "notes.txt", "report.doc" }.Select(name => (name, Encoding.UTF8.GetBytes("content of " + name))).ToArray());
        }

        [Fact]
        public void CloudFolderToolListsTheDriveFolderAndDownloadsAListedFile()
        {
            ICloudFolder folder = DriveFolder(out Picker account, out ICloudFolder root);
            Guid guid = Guid.NewGuid();

            GalroVelEx tool = ToolRunTests.RunTool(CloudFolderConfig(guid, account.PickerAuthId, folder.Id, root.Id), f => new GalroVelFileCleaner(f));

            // Sorted by name, so notes.txt is at index 0 and report.doc at index 1.
            List<BGTCloudFile> listed = tool.CurrentFolder.Entries.OfType<BGTCloudFile>().OrderBy(f => f.Name).ToList();
            Assert.Equal(new[] { "notes.txt", "report.doc" }, listed.Select(f => f.Name));
            Assert.Equal(new long[] { 20, 21 }, listed.Select(f => f.Size));
            Assert.All(listed, f => Assert.Equal(folder.Id, f.ParentId));
            Assert.All(listed, f => Assert.True(DateTime.Now - f.LastAccessDate.Value < TimeSpan.FromHours(1)));
            Assert.Equal(folder.List().Result.Single(e => e.Name == "report.doc").Id, listed[1].Id);
            // The take-action command line must carry ShowAction's number followed by a space.
            string[] commands = RegeditOperation.GetCommandLine(@"Software\QuavoTor Computing\QuavoTor\BGTools\{" + guid + "}");
            Assert.Contains("/cmd " + (int)WzBGTCommand.ShowAction + " ", commands[(int)NotificationResult.TakeAction]);

            // The action window's preview downloads a listed file by the ids the scan gave it.
            string target = ToolMachine.NewFolder("download");
            ICustomCloud cloud = Utils.GetWzBGTcustomcloud(Host.GoogleDriveId, account.PickerAuthId);
            // The download uses the ids the scan put on the listed entry; the target is new, so it
            // must end up holding that one file only.
            Assert.True(cloud.DownloadCloudItemSilent(Utils.BGTEntryListToCloudItemList(new List<IBGTEntry> { listed[1] }), target));
            Assert.Equal(new[] { Path.Combine(target, "report.doc") }, Directory.GetFiles(target));
            Assert.Equal("content of report.doc", File.ReadAllText(Path.Combine(target, "report.doc")));
        }

        [Fact]
        public void DuplicateFinderGroupsALocalFileWithItsCopyInTheCloud()
        {
            // Two blocks, so the cloud files are read in two ranges; the other file differs in its last byte only.
            byte[] data = Enumerable.Range(0, BGTVirtualDeduplicatorFolder.BLOCKSIZE + 5).Select(i => (byte)(i * 7)).ToArray();
            byte[] other = (byte[])data.Clone();
            other[other.Length - 1]++;
            string local = ToolMachine.NewFolder("duplocal");
            File.WriteAllBytes(Path.Combine(local, "photo.jpg"), data);
            ICloudFolder folder = DriveFolder(out Picker account, out ICloudFolder root, ("photo copy.jpg", data), ("other.jpg", other));
            string config = ToolMachine.WriteConfig(Guid.NewGuid(), "Deduper", "Deduplicator",
                "<folder path=\"" + local + "\"/>" + CloudFolder(account.PickerAuthId, folder.Id, root.Id));

            GalroVelEx tool = ToolRunTests.RunTool(config, f => new GalroVelDeduplicator(f));

            Assert.Equal(2, tool.CurrentFolder.GetContainFileCount(true));
        }

        [Fact]
        public void CloudFolderOfAnAccountNotSignedInOnlyOffersToSignIn()
        {
            Utils.LoadAllPickers();
            // This account is never given a refresh token, and folder1 is an item id that nothing
            // here creates.
            Picker account = PickerManager.Instance.GetPickerCreator(Host.GoogleDriveId).CreateNewAccount();
            Guid guid = Guid.NewGuid();

            GalroVelEx tool = ToolRunTests.RunTool(CloudFolderConfig(guid, account.PickerAuthId, "folder1", DriveStandIn.RootId), f => new GalroVelFileCleaner(f));

            Assert.Empty(tool.CurrentFolder.Entries);
            string[] commands = RegeditOperation.GetCommandLine(@"Software\QuavoTor Computing\QuavoTor\BGTools\{" + guid + "}");
            // Taking action must only start sign-in for this tool; "B" formats the guid in braces.
            Assert.Equal("/bgt " + guid.ToString("B") + " /signin", commands[(int)NotificationResult.TakeAction]);
        }

        [Fact]
        public void MainProgramMovesAndDeletesTheActionWindowsCloudItemsInTheCloud()
        {
            ICloudFolder folder = DriveFolder(out Picker account, out ICloudFolder root);
            string dest = ToolMachine.NewFolder("moved");
            Guid guid = Guid.NewGuid();
            BGToolConfigData data = new BGToolConfigData();
            // LoadConfig must accept the config, its destfolder included, before the main program
            // runs.
            Assert.True(Utils.LoadConfig(CloudFolderConfig(guid, account.PickerAuthId, folder.Id, root.Id, "<destfolder path=\"" + dest + "\"/>"), ref data));
            // The main program reads the sign-in from Mono's registry files.
            Registry.CurrentUser.OpenSubKey(Host.AuthRootKeyPath + "\\" + account.PickerAuthId).Flush();

            // The action window's list names a selected cloud file's account in its folder entry.
            foreach (ICloudFile file in folder.List().Result)
            {
                // Each file gets its own run of the main program with a one-file list, whose
                // folder entry names the account, item and parent ids it lives under.
                Folder selected = new Folder { name = "\\tool folder", spid = Host.GoogleDriveId, aid = account.PickerAuthId, iid = folder.Id, pid = root.Id };
                selected.AddFile(new FileItem(file.Name, "\\tool folder\\" + file.Name, file.FileSize, null, null, file.Id, folder.Id));
                ItemList items = new ItemList();
                items.AddFolder(selected);
                // notes.txt is moved with these three flags combined and report.doc is deleted;
                // after both runs the cloud folder is empty and dest holds notes.txt only.
                WzBGTCommand cmd = file.Name == "notes.txt" ? WzBGTCommand.Move | WzBGTCommand.Recycle | WzBGTCommand.MoveOutOfSandbox : WzBGTCommand.Delete;
                Utils.StartProcessInfoAndWaiting(Utils.GetQuavoTorExecutePath(), Utils.CreateWzBGTCommand(guid, Utils.CreateJsonTempFileWithFileList(items), "", "", cmd));
            }

            Assert.Empty(folder.List().Result);
            Assert.Equal(new[] { Path.Combine(dest, "notes.txt") }, Directory.GetFiles(dest));
            Assert.Equal("content of notes.txt", File.ReadAllText(Path.Combine(dest, "notes.txt")));
        }
    }
}
