using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using CloudStorageService;
using Microsoft.Win32;
using SecureStringOperations;
using Xunit;

namespace CloudStoragePicker.Tests
{
    /// <summary>
    /// Debian's vsftpd on a free loopback port with a config of its own (installed when missing;
    /// the tests run as root), and a local user that signs in with a password; the user's home is
    /// the FTP root.
    /// </summary>
    public class VsftpdFixture : IDisposable
    {
        public const string User = "cloudftptest";
        public const string Password = "Ftp-Test-Pass1";
        public readonly int Port = TestHost.FreePort();
        public readonly string Home = "/home/" + User;
        readonly string _dir = Path.Combine(Path.GetTempPath(), "cloudpicker-vsftpd-" + Guid.NewGuid().ToString("N"));
        readonly Process _vsftpd;

        static void Run(string file, string args, string input = null)
        {
            var psi = new ProcessStartInfo(file, args) { UseShellExecute = false, RedirectStandardInput = input != null };
            psi.EnvironmentVariables["DEBIAN_FRONTEND"] = "noninteractive";
            using (var p = Process.Start(psi))
            {
                if (input != null)
                {
                    p.StandardInput.Write(input);
                    p.StandardInput.Close();
                }
                p.WaitForExit();
            }
        }

        public VsftpdFixture()
        {
            TestHost.Start();
            if (!File.Exists("/usr/sbin/vsftpd"))
                Run("/usr/bin/apt-get", "install -y -qq vsftpd");
            Directory.CreateDirectory(_dir);
            Directory.CreateDirectory("/var/run/vsftpd/empty");
            if (!File.ReadAllLines("/etc/passwd").Any(l => l.StartsWith(User + ":")))
                Run("/usr/sbin/useradd", "-m -s /bin/sh " + User);
            Run("/usr/sbin/chpasswd", "", User + ":" + Password + "\n");
            File.WriteAllText(_dir + "/vsftpd.conf",
                "listen=YES\nlisten_ipv6=NO\nlisten_address=127.0.0.1\nlisten_port=" + Port + "\nbackground=NO\n" +
                "anonymous_enable=NO\nlocal_enable=YES\nwrite_enable=YES\nlocal_umask=022\npam_service_name=vsftpd\n" +
                "chroot_local_user=YES\nallow_writeable_chroot=YES\nsecure_chroot_dir=/var/run/vsftpd/empty\n" +
                "seccomp_sandbox=NO\nisolate=NO\nisolate_network=NO\npasv_enable=YES\npasv_address=127.0.0.1\n" +
                "xferlog_enable=NO\nvsftpd_log_file=" + _dir + "/log\n");
            _vsftpd = Process.Start(new ProcessStartInfo("/usr/sbin/vsftpd", _dir + "/vsftpd.conf") { UseShellExecute = false });
            for (int i = 0; i < 100; i++)
            {
                try
                {
                    using (new TcpClient("127.0.0.1", Port))
                        return;
                }
                catch (SocketException)
                {
                    Thread.Sleep(100);
                }
            }
            throw new InvalidOperationException("vsftpd did not start");
        }

        public void Dispose()
        {
            try { _vsftpd.Kill(); } catch { }
            try { Directory.Delete(_dir, true); } catch { }
        }
    }

    /// <summary>
    /// An account as the program's pickers keep it (PickerAuthHandler on a registry key of its own);
    /// FTP has no picker, so its credential dialog is the FTP login form that the FTP and SFTP
    /// pickers share.
    /// </summary>
    class TestAccount : PickerAuthHandler
    {
        readonly bool _ftpDialog;

        public TestAccount(string provider, bool ftpDialog = false)
            : base(Registry.CurrentUser.CreateSubKey(@"Software\CloudPickerHostExampleTests\" + provider + @"\" + Guid.NewGuid().ToString("N")))
        {
            _ftpDialog = ftpDialog;
        }

        public RegistryKey Key { get { return _regKey; } }

        protected override DialogLoginForm CreateDialogLoginFormSecure(Func<MelveRix[], CancellationToken, Task<MelveRix>> loginAction)
        {
            if (!_ftpDialog)
                return null;
            var type = typeof(PickerAuthHandler).Assembly.GetType("CloudStoragePicker.FTPLoginForm");
            return (DialogLoginForm)Activator.CreateInstance(type, new object[] { loginAction });
        }

        /// <summary>
        /// Waits for the FTP login form, fills it in and presses OK; returns the form's error text
        /// once the try ended ("" when the form closed).
        /// </summary>
        public static string EnterLogin(string site, string user, string password, int port)
        {
            Form form = null;
            for (int i = 0; i < 300 && form == null; i++)
            {
                form = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "FTPLoginForm" && f.IsHandleCreated && f.Visible);
                if (form == null) Thread.Sleep(100);
            }
            Assert.NotNull(form);
            form.Invoke((Action)(() =>
            {
                form.Controls["textBoxSite"].Text = site;
                form.Controls["textBoxUserName"].Text = user;
                form.Controls["textBoxPassword"].Text = password;
                form.Controls["textBoxPort"].Text = port.ToString();
                form.Controls["labelErrorMessage"].Text = string.Empty;
                ((Button)form.Controls["buttonOK"]).PerformClick();
            }));
            for (int i = 0; i < 900; i++)
            {
                Thread.Sleep(100);
                if (form.IsDisposed || !form.Visible)
                    return string.Empty;
                string error = (string)form.Invoke((Func<string>)(() => form.Controls["buttonOK"].Enabled ? form.Controls["labelErrorMessage"].Text : string.Empty));
                if (error.Length > 0)
                    return error;
            }
            throw new TimeoutException();
        }
    }

    /// <summary>
    /// The FTP jobs from CloudStorageService.FTP.ServiceFactory.Create(IAuthHandler), against vsftpd.
    /// </summary>
    public class FtpJobsTests : IClassFixture<VsftpdFixture>
    {
        readonly VsftpdFixture _ftp;
        static ICloudService _service;

        public FtpJobsTests(VsftpdFixture ftp)
        {
            _ftp = ftp;
        }

        ICloudService SignedIn()
        {
            if (_service == null)
            {
                var account = new TestAccount("FTP", true);
                var service = CloudStorageService.FTP.ServiceFactory.Create(account);
                var login = service.Login();
                Assert.Equal(string.Empty, TestAccount.EnterLogin("127.0.0.1", VsftpdFixture.User, VsftpdFixture.Password, _ftp.Port));
                TestHost.Wait(login);
                _service = service;
            }
            return _service;
        }

        [Fact]
        public void PasswordSignIn_WrongPasswordShowsError_ThenSignsInAndKeepsToken()
        {
            var account = new TestAccount("FTP", true);
            var login = CloudStorageService.FTP.ServiceFactory.Create(account).Login();
            Assert.Equal("The user name or the password is wrong.", TestAccount.EnterLogin("127.0.0.1", VsftpdFixture.User, "wrong-password", _ftp.Port));
            Assert.Equal(string.Empty, TestAccount.EnterLogin("127.0.0.1", VsftpdFixture.User, VsftpdFixture.Password, _ftp.Port));
            TestHost.Wait(login);
            Assert.True(account.IsAuthorized);

            // A new service of the account signs in with the kept token, without the dialog.
            var again = CloudStorageService.FTP.ServiceFactory.Create(account);
            TestHost.Wait(again.Login());
            Assert.Equal(VsftpdFixture.User + "@127.0.0.1:" + _ftp.Port, TestHost.Wait(again.GetAccountInfo()).userId);

            TestHost.Wait(again.Logout());
            Assert.False(account.IsAuthorized);
        }

        [Fact]
        public void List_CreateFolder_Upload_Download_Rename_Move_Copy_Delete()
        {
            var service = SignedIn();
            var root = TestHost.Wait(service.GetKnownFolder(KnownFolderKey.Root));
            File.WriteAllText(Path.Combine(_ftp.Home, "listed.txt"), "listed");
            Assert.Contains(TestHost.Wait(root.List()), e => e.Name == "listed.txt" && e is ICloudFile && ((ICloudFile)e).FileSize == 6);

            string name = "job" + Guid.NewGuid().ToString("N").Substring(0, 8);
            var folder = TestHost.Wait(root.CreateFolder(name, CancellationToken.None));
            Assert.True(Directory.Exists(Path.Combine(_ftp.Home, name)));

            var data = Encoding.UTF8.GetBytes("hello ftp " + name);
            var file = TestHost.Wait(((ICloudFolderCreateFileWrite)folder).CreateFileWriteStream("a.txt", data.Length,
                (length, stream) => stream.WriteAsync(data, 0, data.Length), CancellationToken.None));
            Assert.Equal(data, File.ReadAllBytes(Path.Combine(_ftp.Home, name, "a.txt")));

            var read = new MemoryStream();
            TestHost.Wait(((ICloudFileReadWrite)file).ReadStream((length, stream) => stream.CopyToAsync(read), 0, -1, CancellationToken.None));
            Assert.Equal(data, read.ToArray());

            var renamed = TestHost.Wait(file.Rename("b.txt"));
            Assert.Equal("b.txt", renamed.Name);
            Assert.True(File.Exists(Path.Combine(_ftp.Home, name, "b.txt")));

            var sub = TestHost.Wait(folder.CreateFolder("sub", CancellationToken.None));
            TestHost.Wait(renamed.Copy(sub));
            Assert.Equal(data, File.ReadAllBytes(Path.Combine(_ftp.Home, name, "sub", "b.txt")));

            var other = TestHost.Wait(folder.CreateFolder("other", CancellationToken.None));
            TestHost.Wait(renamed.Move(other));
            Assert.False(File.Exists(Path.Combine(_ftp.Home, name, "b.txt")));
            Assert.True(File.Exists(Path.Combine(_ftp.Home, name, "other", "b.txt")));

            TestHost.Wait(folder.Delete());
            Assert.False(Directory.Exists(Path.Combine(_ftp.Home, name)));
        }
    }
}
