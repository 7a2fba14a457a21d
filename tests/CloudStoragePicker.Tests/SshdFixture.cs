/*
 * Starts throwaway SSH/SFTP and FTP servers on loopback for the tests, each on a free port with
 * its own config in a temp folder. Each constructor creates the temp folder and the server's
 * runtime folder and ensures a local password user. It then writes a config naming that folder and
 * port, starts the server in the foreground as a child process, and blocks until the port accepts
 * connections. Dispose kills the process and deletes the folder, ignoring failures. Run, FreePort,
 * EnsureLocalUser and WaitForPort serve both fixtures.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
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
        /// <summary>
        /// A port the OS handed out and released a moment before the server is told to bind it.
        /// </summary>
        public readonly int Port = FreePort();
        public readonly string Home = "/home/" + User;
        readonly string _dir = Path.Combine(Path.GetTempPath(), "cloudpicker-sshd-" + Guid.NewGuid().ToString("N"));
        readonly Process _sshd;

        internal static void Run(string file, string args, string input = null)
        {
            // stdin is redirected only when there is input to write; output stays on the test
            // console.
            var psi = new ProcessStartInfo(file, args) { UseShellExecute = false, RedirectStandardInput = input != null };
            // Keeps package tools such as apt-get from stopping to ask questions.
            psi.EnvironmentVariables["DEBIAN_FRONTEND"] = "noninteractive";
            using (var p = Process.Start(psi))
            {
                if (input != null)
                {
                    p.StandardInput.Write(input);
                    // Closing stdin gives the tool its end of input; a program that reads until
                    // EOF would otherwise wait forever.
                    p.StandardInput.Close();
                }
                // Blocks until the tool exits; its exit code is not read.
                p.WaitForExit();
            }
        }

        public SshdFixture()
        {
            Directory.CreateDirectory(_dir);
            // sshd expects /run/sshd to exist before it starts.
            Directory.CreateDirectory("/run/sshd");
            EnsureLocalUser(User, Password);
            // The host key gets no passphrase, so sshd loads it without a prompt.
            Run("/usr/bin/ssh-keygen", "-q -t ed25519 -N \"\" -f " + _dir + "/hostkey");
            // Password logins only, for this one user, with SFTP served in-process. UsePAM no
            // makes sshd check the password itself, and StrictModes no skips its permission checks
            // on the user's files.
            File.WriteAllText(_dir + "/sshd_config",
                "Port " + Port + "\nListenAddress 127.0.0.1\nHostKey " + _dir + "/hostkey\nPidFile " + _dir + "/sshd.pid\n" +
                "PasswordAuthentication yes\nKbdInteractiveAuthentication no\nPubkeyAuthentication no\nUsePAM no\n" +
                "PermitRootLogin no\nStrictModes no\nAllowUsers " + User + "\nSubsystem sftp internal-sftp\n");
            // -D keeps sshd in the foreground, so this Process is the server itself and Kill stops
            // it; -e sends the log to stderr.
            _sshd = Process.Start(new ProcessStartInfo("/usr/sbin/sshd", "-D -e -f " + _dir + "/sshd_config") { UseShellExecute = false });
            WaitForPort(Port, "sshd");
        }

        public static int FreePort()
        {
            // Port 0 asks the OS for any free port; the listener stops at once so the server can
            // bind the port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        /// <summary>A local user with this password, created when absent (the tests run as root).</summary>
        internal static void EnsureLocalUser(string user, string password)
        {
            // A line starting with the name and a colon means the user exists; the colon keeps a
            // longer name with the same prefix from matching.
            if (!File.ReadAllLines("/etc/passwd").Any(l => l.StartsWith(user + ":")))
                Run("/usr/sbin/useradd", "-m -s /bin/sh " + user);
            // chpasswd reads user:password lines on stdin, so the password is set again on every
            // run, whether or not the user is new.
            Run("/usr/sbin/chpasswd", "", user + ":" + password + "\n");
        }

        /// <summary>Waits until the server just started accepts connections on its loopback port.</summary>
        internal static void WaitForPort(int port, string server)
        {
            // 100 tries, 100 ms apart: about ten seconds plus connect time before giving up.
            for (int i = 0; i < 100; i++)
            {
                try
                {
                    // The connection is closed at once; only its success matters.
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
            // Failures are ignored, e.g. when the server has already exited.
            try { _sshd.Kill(); } catch { }
            try { Directory.Delete(_dir, true); } catch { }
        }
    }

    /// <summary>
    /// Debian's vsftpd on a free loopback port with a config of its own (installed when missing;
    /// the tests run as root), and a local user that signs in with a password; the user's home is
    /// the FTP root.
    /// </summary>
    public class VsftpdFixture : IDisposable
    {
        public const string User = "cloudftptest";
        public const string Password = "Ftp-Test-Pass1";
        public readonly int Port = SshdFixture.FreePort();
        public readonly string Home = "/home/" + User;
        readonly string _dir = Path.Combine(Path.GetTempPath(), "cloudpicker-vsftpd-" + Guid.NewGuid().ToString("N"));
        readonly Process _vsftpd;

        public VsftpdFixture()
        {
            // Installs vsftpd only when its binary is missing, refreshing the package lists first.
            if (!File.Exists("/usr/sbin/vsftpd"))
            {
                SshdFixture.Run("/usr/bin/apt-get", "update -qq");
                SshdFixture.Run("/usr/bin/apt-get", "install -y -qq vsftpd");
            }
            Directory.CreateDirectory(_dir);
            // The empty folder named by secure_chroot_dir in the config below.
            Directory.CreateDirectory("/var/run/vsftpd/empty");
            SshdFixture.EnsureLocalUser(User, Password);
            File.WriteAllText(_dir + "/vsftpd.conf",
                "listen=YES\nlisten_ipv6=NO\nlisten_address=127.0.0.1\nlisten_port=" + Port + "\nbackground=NO\n" +
                "anonymous_enable=NO\nlocal_enable=YES\nwrite_enable=YES\nlocal_umask=022\npam_service_name=vsftpd\n" +
                "chroot_local_user=YES\nallow_writeable_chroot=YES\nsecure_chroot_dir=/var/run/vsftpd/empty\n" +
                "seccomp_sandbox=NO\nisolate=NO\nisolate_network=NO\npasv_enable=YES\npasv_address=127.0.0.1\n" +
                "xferlog_enable=NO\nvsftpd_log_file=" + _dir + "/log\n");
            // The config path is vsftpd's only argument.
            _vsftpd = Process.Start(new ProcessStartInfo("/usr/sbin/vsftpd", _dir + "/vsftpd.conf") { UseShellExecute = false });
            SshdFixture.WaitForPort(Port, "vsftpd");
        }

        public void Dispose()
        {
            try { _vsftpd.Kill(); } catch { }
            try { Directory.Delete(_dir, true); } catch { }
        }
    }
}
