using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using CloudPickerHostExample;
using CloudStoragePicker;
using CloudStorageService;
using GalroVel.Model;
using SecureStringOperations;
using Xunit;

namespace GalroVel.Tests
{
    /// <summary>
    /// Debian's vsftpd on a free loopback port with a config of its own, and a local user (created
    /// when absent; the tests run as root) whose home is the FTP root.
    /// </summary>
    public sealed class Vsftpd : IDisposable
    {
        public const string User = "cloudftptest";
        public const string Password = "Ftp-Test-Pass1";
        public readonly int Port;
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "galrovel-vsftpd-" + Guid.NewGuid().ToString("N"));
        private readonly Process _vsftpd;

        private static void Run(string file, string args, string input = "")
        {
            using (Process p = Process.Start(new ProcessStartInfo(file, args) { UseShellExecute = false, RedirectStandardInput = true }))
            {
                p.StandardInput.Write(input);
                p.StandardInput.Close();
                p.WaitForExit();
            }
        }

        public Vsftpd()
        {
            TcpListener probe = new TcpListener(System.Net.IPAddress.Loopback, 0);
            probe.Start();
            Port = ((System.Net.IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            if (!File.ReadAllLines("/etc/passwd").Any(l => l.StartsWith(User + ":")))
            {
                Run("/usr/sbin/useradd", "-m -s /bin/sh " + User);
            }
            Run("/usr/sbin/chpasswd", "", User + ":" + Password + "\n");
            Directory.CreateDirectory(_dir);
            Directory.CreateDirectory("/var/run/vsftpd/empty");
            File.WriteAllText(_dir + "/vsftpd.conf",
                "listen=YES\nlisten_ipv6=NO\nlisten_address=127.0.0.1\nlisten_port=" + Port + "\nbackground=NO\n" +
                "anonymous_enable=NO\nlocal_enable=YES\nwrite_enable=YES\nlocal_umask=022\npam_service_name=vsftpd\n" +
                "chroot_local_user=YES\nallow_writeable_chroot=YES\nsecure_chroot_dir=/var/run/vsftpd/empty\n" +
                "seccomp_sandbox=NO\nisolate=NO\nisolate_network=NO\npasv_enable=YES\npasv_address=127.0.0.1\n" +
                "xferlog_enable=NO\nvsftpd_log_file=" + _dir + "/log\n");
            _vsftpd = Process.Start(new ProcessStartInfo("/usr/sbin/vsftpd", _dir + "/vsftpd.conf") { UseShellExecute = false });
            for (int i = 0; ; i++)
            {
                try
                {
                    using (new TcpClient("127.0.0.1", Port))
                    {
                        break;
                    }
                }
                catch (SocketException) when (i < 50)
                {
                    Thread.Sleep(100);
                }
            }
        }

        public void Dispose()
        {
            _vsftpd.Kill();
            Directory.Delete(_dir, true);
        }
    }

    /// <summary>
    /// Tools on an FTP account's folder (the host example's FTP provider, signed in with the token
    /// its login form keeps: site|user|password|port|proxy type|host|port|user|password).
    /// </summary>
    public class FtpToolTests : IClassFixture<ToolMachine>, IClassFixture<Vsftpd>
    {
        private readonly Vsftpd _ftp;

        public FtpToolTests(Vsftpd ftp)
        {
            _ftp = ftp;
        }

        [Fact]
        public void DuplicateFinderGroupsA3MBFtpFileWithItsCopy()
        {
            // Three blocks, read in three ranges; the other file differs in its middle block only.
            byte[] data = Enumerable.Range(0, 3 << 20).Select(i => (byte)(i * 7 + i / 4099)).ToArray();
            byte[] other = (byte[])data.Clone();
            other[BGTVirtualDeduplicatorFolder.BLOCKSIZE + 9]++;
            Utils.LoadAllPickers();
            Picker account = PickerManager.Instance.GetPickerCreator(Host.FtpId).CreateNewAccount();
            account.SecureRefreshToken = MelveRix.ToMelveRix(string.Join("|", "127.0.0.1", Vsftpd.User, Vsftpd.Password, _ftp.Port, 0, "", 0, "", ""));
            ICloudFolder root = account.Service.GetKnownFolder(KnownFolderKey.Root).Result;
            ICloudFolder folder = root.CreateFolder("galrovel-" + Guid.NewGuid().ToString("N"), CancellationToken.None).Result;
            foreach ((string name, byte[] bytes) in new[] { ("photo.jpg", data), ("photo copy.jpg", data), ("other.jpg", other) })
            {
                ((ICloudFolderCreateFileWrite)folder).CreateFileWriteStream(name, bytes.Length, (length, stream) => stream.WriteAsync(bytes, 0, bytes.Length), CancellationToken.None).Wait();
            }
            string config = ToolMachine.WriteConfig(Guid.NewGuid(), "Deduper", "Deduplicator",
                "<folder cloud=\"true\" spid=\"" + Host.FtpId + "\" authId=\"" + account.PickerAuthId + "\" itemId=\"" + folder.Id + "\" parentId=\"" + root.Id +
                "\" nickName=\"ftp\" path=\"\\tool folder\"/>");

            GalroVelEx tool = ToolRunTests.RunTool(config, f => new GalroVelDeduplicator(f));

            Assert.Equal(2, tool.CurrentFolder.GetContainFileCount(true));
            Directory.Delete(Path.Combine("/home", Vsftpd.User, folder.Id), true);
        }
    }
}
