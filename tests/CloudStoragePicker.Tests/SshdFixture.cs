using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;

namespace CloudStoragePicker.Tests
{
    /// <summary>
    /// Debian's OpenSSH server on a free loopback port with a host key and config of its own, and a
    /// local user that signs in with a password (created when absent; the tests run as root).
    /// </summary>
    public class SshdFixture : IDisposable
    {
        public const string User = "cloudsftptest";
        public const string Password = "Sftp-Test-Pass1";
        public readonly int Port = TestHost.FreePort();
        public readonly string Home = "/home/" + User;
        readonly string _dir = Path.Combine(Path.GetTempPath(), "cloudpicker-sshd-" + Guid.NewGuid().ToString("N"));
        readonly Process _sshd;

        internal static void Run(string file, string args, string input = null)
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

        public SshdFixture()
        {
            TestHost.Start();
            Directory.CreateDirectory(_dir);
            Directory.CreateDirectory("/run/sshd");
            EnsureLocalUser(User, Password);
            Run("/usr/bin/ssh-keygen", "-q -t ed25519 -N \"\" -f " + _dir + "/hostkey");
            File.WriteAllText(_dir + "/sshd_config",
                "Port " + Port + "\nListenAddress 127.0.0.1\nHostKey " + _dir + "/hostkey\nPidFile " + _dir + "/sshd.pid\n" +
                "PasswordAuthentication yes\nKbdInteractiveAuthentication no\nPubkeyAuthentication no\nUsePAM no\n" +
                "PermitRootLogin no\nStrictModes no\nAllowUsers " + User + "\nSubsystem sftp internal-sftp\n");
            _sshd = Process.Start(new ProcessStartInfo("/usr/sbin/sshd", "-D -e -f " + _dir + "/sshd_config") { UseShellExecute = false });
            WaitForPort(Port, "sshd");
        }

        /// <summary>A local user with this password, created when absent (the tests run as root).</summary>
        internal static void EnsureLocalUser(string user, string password)
        {
            if (!File.ReadAllLines("/etc/passwd").Any(l => l.StartsWith(user + ":")))
                Run("/usr/sbin/useradd", "-m -s /bin/sh " + user);
            Run("/usr/sbin/chpasswd", "", user + ":" + password + "\n");
        }

        /// <summary>Waits until the server just started accepts connections on its loopback port.</summary>
        internal static void WaitForPort(int port, string server)
        {
            for (int i = 0; i < 100; i++)
            {
                try
                {
                    using (new TcpClient("127.0.0.1", port))
                        return;
                }
                catch (SocketException)
                {
                    Thread.Sleep(100);
                }
            }
            throw new InvalidOperationException(server + " did not start");
        }

        public void Dispose()
        {
            try { _sshd.Kill(); } catch { }
            try { Directory.Delete(_dir, true); } catch { }
        }
    }
}
