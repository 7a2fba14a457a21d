/*
 * Checks that the deduplicator tool, run on a folder of an FTP account, tells two identical 3 MB
 * files apart from a third that differs in one byte. The test signs a new FTP picker account in to
 * the server that VsftpdFixture runs, makes a uniquely named folder under the account's root and
 * uploads the three files through the folder's write stream. It then writes a tool config pointing
 * at that folder by account, item and parent id, runs the tool, and expects its current folder to
 * count two files.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using CloudPickerHostExample;
using CloudStoragePicker;
using CloudStoragePicker.Tests;
using CloudStorageService;
using GalroVel.Model;
using SecureStringOperations;
using Xunit;

namespace GalroVel.Tests
{
    /// <summary>
    /// Tools on an FTP account's folder (the host example's FTP provider, signed in with the token
    /// its login form keeps: site|user|password|port|proxy type|host|port|user|password).
    /// </summary>
    public class FtpToolTests : IClassFixture<ToolMachine>, IClassFixture<VsftpdFixture>
    {
        /// <summary>
        /// Gives the port the account signs in on, and the home directory under which the created
        /// folder is deleted at the end.
        /// </summary>
        private readonly VsftpdFixture _ftp;

        public FtpToolTests(VsftpdFixture ftp)
        {
            _ftp = ftp;
        }

        [Fact]
        public void DuplicateFinderGroupsA3MBFtpFileWithItsCopy()
        {
            // Three blocks, read in three ranges; the other file differs in its middle block only.
            byte[] data = Enumerable.Range(0, 3 << 20).Select(i => (byte)(i * 7 + i / 4099)).ToArray();
            // Clone gives a separate array, so the byte bumped below leaves data untouched.
            byte[] other = (byte[])data.Clone();
            // Only the byte nine places past BLOCKSIZE changes, so the first and last blocks of
            // other still match data and only the middle one differs.
            other[BGTVirtualDeduplicatorFolder.BLOCKSIZE + 9]++;
            // The picker creators are loaded before the FTP one is looked up by Host.FtpId.
            Utils.LoadAllPickers();
            Picker account = PickerManager.Instance.GetPickerCreator(Host.FtpId).CreateNewAccount();
            // The nine '|'-joined fields are the loopback address, the fixture's user, password
            // and port, then proxy type 0 with an empty host, port 0 and empty user and password,
            // passed through ToMelveRix.
            account.SecureRefreshToken = MelveRix.ToMelveRix(string.Join("|", "127.0.0.1", VsftpdFixture.User, VsftpdFixture.Password, _ftp.Port, 0, "", 0, "", ""));
            ICloudFolder root = account.Service.GetKnownFolder(KnownFolderKey.Root).Result;
            // A new GUID in the name keeps folders from separate runs apart on the server.
            ICloudFolder folder = root.CreateFolder("galrovel-" + Guid.NewGuid().ToString("N"), CancellationToken.None).Result;
            // The first two entries share one array, so they match byte for byte.
            foreach ((string name, byte[] bytes) in new[] { ("photo.jpg", data), ("photo copy.jpg", data), ("other.jpg", other) })
            {
                ((ICloudFolderCreateFileWrite)folder).CreateFileWriteStream(name, bytes.Length, (length, stream) => stream.WriteAsync(bytes, 0, bytes.Length), CancellationToken.None).Wait();
            }
            // The folder element ties the config to the FTP account through spid and authId, and
            // to the uploaded folder through itemId and parentId.
            string config = ToolMachine.WriteConfig(Guid.NewGuid(), "Deduper", "Deduplicator",
                "<folder cloud=\"true\" spid=\"" + Host.FtpId + "\" authId=\"" + account.PickerAuthId + "\" itemId=\"" + folder.Id + "\" parentId=\"" + root.Id +
                "\" nickName=\"ftp\" path=\"\\tool folder\"/>");

            GalroVelEx tool = ToolRunTests.RunTool(config, f => new GalroVelDeduplicator(f));

            Assert.Equal(2, tool.CurrentFolder.GetContainFileCount(true));
            // The folder is removed on disk, at the fixture's home joined with the folder's id,
            // not through the account.
            Directory.Delete(Path.Combine(_ftp.Home, folder.Id), true);
        }
    }
}
