// Stands in for the DIPUS update server that the updater (034) and the stubs (007, 013) reach
// over HTTPS at the hosts named in <install>\dipus.xml: it serves the files under a folder on
// https://127.0.0.1:<port>/, and for each file F also F.sha256 (the SHA-256 of F in hex, then
// its name), the digest the updater checks downloads against. TLS uses loopback.pfx, a
// self-signed certificate for 127.0.0.1 made for these tests (password "loopback").
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;

namespace Stubs.Dipus
{
    /// <summary>
    /// Serves files from a root folder over HTTPS on a loopback port the system picks, with one
    /// background thread per connection. Each connection completes a TLS 1.2 handshake with the
    /// given certificate and reads one request line, skipping headers up to the blank line. It
    /// records the path (unescaped, query dropped) and answers GET or HEAD through Find, otherwise
    /// 404, closing every connection. Find refuses paths that resolve outside the root, and serves
    /// a missing name ending in .sha256 as the lowercase hex SHA-256 of the file it names.
    /// </summary>
    public sealed class DipusServer : IDisposable
    {
        private const string HashSuffix = ".sha256";

        private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
        private readonly string _root;
        private readonly List<string> _requests = new List<string>();

        public DipusServer(string root, string certificatePath)
        {
            _root = root;
            Certificate = new X509Certificate2(certificatePath, "loopback");
            _listener.Start();
            new Thread(AcceptLoop) { IsBackground = true }.Start();
        }

        public X509Certificate2 Certificate { get; }

        /// <summary>host:port, the form dipus.xml names its hosts in.</summary>
        public string Authority => "127.0.0.1:" + ((IPEndPoint)_listener.LocalEndpoint).Port;

        /// <summary>The paths requested so far, in order.</summary>
        public IList<string> Requests
        {
            get { lock (_requests) return _requests.ToArray(); }
        }

        public void Dispose()
        {
            _listener.Stop();
        }

        private void AcceptLoop()
        {
            while (true)
            {
                TcpClient client;
                try
                {
                    client = _listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    return;
                }
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            using (var ssl = new SslStream(client.GetStream()))
            {
                try
                {
                    ssl.AuthenticateAsServer(Certificate, false, SslProtocols.Tls12, false);
                    var reader = new StreamReader(ssl, Encoding.ASCII);
                    string requestLine = reader.ReadLine() ?? string.Empty;
                    string header;
                    while (!string.IsNullOrEmpty(header = reader.ReadLine()))
                    {
                    }

                    string[] parts = requestLine.Split(' ');
                    string path = parts.Length > 1 ? Uri.UnescapeDataString(parts[1].Split('?')[0]) : "/";
                    lock (_requests) _requests.Add(path);
                    byte[] body = parts[0] == "GET" || parts[0] == "HEAD" ? Find(path) : null;
                    string head = body == null
                        ? "HTTP/1.1 404 Not Found\r\nContent-Length: 0\r\nConnection: close\r\n\r\n"
                        : "HTTP/1.1 200 OK\r\nContent-Type: application/octet-stream\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n";
                    byte[] headBytes = Encoding.ASCII.GetBytes(head);
                    ssl.Write(headBytes, 0, headBytes.Length);
                    if (body != null && parts[0] == "GET")
                    {
                        ssl.Write(body, 0, body.Length);
                    }
                    ssl.Flush();
                }
                catch (IOException)
                {
                }
                catch (AuthenticationException)
                {
                }
            }
        }

        private byte[] Find(string path)
        {
            string relative = path.TrimStart('/').Replace('/', Path.DirectorySeparatorChar);
            string file = Path.GetFullPath(Path.Combine(_root, relative));
            if (!file.StartsWith(Path.GetFullPath(_root), StringComparison.Ordinal))
            {
                return null;
            }
            if (File.Exists(file))
            {
                return File.ReadAllBytes(file);
            }
            if (file.EndsWith(HashSuffix, StringComparison.Ordinal) && File.Exists(file.Substring(0, file.Length - HashSuffix.Length)))
            {
                string served = file.Substring(0, file.Length - HashSuffix.Length);
                using (var sha256 = SHA256.Create())
                {
                    string digest = BitConverter.ToString(sha256.ComputeHash(File.ReadAllBytes(served))).Replace("-", string.Empty).ToLowerInvariant();
                    return Encoding.ASCII.GetBytes(digest + "  " + Path.GetFileName(served) + "\n");
                }
            }
            return null;
        }
    }
}
