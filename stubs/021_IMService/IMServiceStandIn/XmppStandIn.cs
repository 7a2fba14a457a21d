// Stands in for an XMPP server (the Google Talk / Facebook chat servers or any XMPP server) on a
// loopback port: stream header and features, STARTTLS (or TLS from the start) with its own
// certificate, SASL PLAIN, X-OAUTH2 and X-FACEBOOK-PLATFORM (credentials checked by the
// given delegate), resource bind, session, roster get and chat messages, which it records.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;

namespace IMServiceStandIn
{
    public class XmppStandIn : IDisposable
    {
        readonly TcpListener _listener;
        readonly X509Certificate2 _certificate;
        readonly Func<string, string, string, string> _checkCredentials;   // mechanism, user, secret -> account or null
        readonly string _domain;

        /// <summary>Roster items: JID and name.</summary>
        public readonly List<Tuple<string, string>> Roster = new List<Tuple<string, string>>();
        public readonly List<Received> Messages = new List<Received>();
        /// <summary>When false, TLS is offered through STARTTLS only; when true the client starts TLS at once.</summary>
        public bool DirectTls;

        public XmppStandIn(string domain, X509Certificate2 certificate, Func<string, string, string, string> checkCredentials)
        {
            _domain = domain;
            _certificate = certificate;
            _checkCredentials = checkCredentials;
            _listener = new TcpListener(IPAddress.Loopback, 0);
            _listener.Start();
            new Thread(Loop) { IsBackground = true }.Start();
        }

        public int Port { get { return ((IPEndPoint)_listener.LocalEndpoint).Port; } }

        /// <summary>
        /// A self-signed certificate for "localhost" made by the openssl tool, in a PKCS#12 form
        /// Mono can read; its PEM text is in pem (for a trust store). Each has its own subject,
        /// so trusting one never replaces another's trust file.
        /// </summary>
        public static X509Certificate2 CreateCertificate(string directory, out string pem)
        {
            Directory.CreateDirectory(directory);
            string key = Path.Combine(directory, "key.pem"), cert = Path.Combine(directory, "cert.pem"), pfx = Path.Combine(directory, "cert.pfx");
            Run("req -x509 -newkey rsa:2048 -nodes -days 2 -subj \"/CN=IMService XMPP stand-in " + Guid.NewGuid().ToString("N") + "\" -addext subjectAltName=DNS:localhost -addext basicConstraints=critical,CA:TRUE -keyout \"" + key + "\" -out \"" + cert + "\"");
            Run("pkcs12 -export -inkey \"" + key + "\" -in \"" + cert + "\" -out \"" + pfx + "\" -passout pass:standin -certpbe PBE-SHA1-3DES -keypbe PBE-SHA1-3DES -macalg sha1");
            pem = File.ReadAllText(cert);
            return new X509Certificate2(pfx, "standin", X509KeyStorageFlags.Exportable);
        }

        static void Run(string arguments)
        {
            using (var p = Process.Start(new ProcessStartInfo("openssl", arguments) { UseShellExecute = false, RedirectStandardError = true }))
            {
                string error = p.StandardError.ReadToEnd();
                p.WaitForExit();
                if (p.ExitCode != 0) throw new InvalidOperationException("openssl " + arguments + ": " + error);
            }
        }

        /// <summary>
        /// Has the current user trust the certificate (Mono's user store, where its TLS looks);
        /// returns the file to delete afterwards.
        /// </summary>
        public static string TrustForCurrentUser(string pem)
        {
            var trustDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config", ".mono", "new-certs", "Trust");
            Directory.CreateDirectory(trustDir);
            using (var hash = Process.Start(new ProcessStartInfo("openssl", "x509 -noout -subject_hash") { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true }))
            {
                hash.StandardInput.Write(pem);
                hash.StandardInput.Close();
                string file = Path.Combine(trustDir, hash.StandardOutput.ReadToEnd().Trim() + ".0");
                hash.WaitForExit();
                File.WriteAllText(file, pem);
                return file;
            }
        }

        void Loop()
        {
            while (true)
            {
                TcpClient client;
                try { client = _listener.AcceptTcpClient(); }
                catch { return; }
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        void Serve(TcpClient client)
        {
            using (client)
            {
                try
                {
                    new Session(this, client.GetStream()).Run();
                }
                catch (IOException) { }
                catch (ObjectDisposedException) { }
            }
        }

        class Session
        {
            readonly XmppStandIn _server;
            Stream _stream;
            readonly StringBuilder _buffer = new StringBuilder();
            readonly byte[] _read = new byte[65536];
            bool _tls, _authenticated;
            string _user, _jid;
            string _nonce;

            public Session(XmppStandIn server, Stream stream)
            {
                _server = server;
                _stream = stream;
            }

            void Send(string text)
            {
                byte[] data = Encoding.UTF8.GetBytes(text);
                _stream.Write(data, 0, data.Length);
                _stream.Flush();
            }

            void StartTls()
            {
                var ssl = new SslStream(_stream, false);
                ssl.AuthenticateAsServer(_server._certificate, false, SslProtocols.Tls | SslProtocols.Tls11 | SslProtocols.Tls12, false);
                _stream = ssl;
                _tls = true;
            }

            static readonly Regex Stanza = new Regex(
                @"^\s*(<\?xml[^>]*\?>|<stream:stream[^>]*>|</stream(:stream)?>|<(\w+)\b[^>]*/>|<(\w+)\b[^>]*>.*?</\4>)", RegexOptions.Singleline);

            public void Run()
            {
                if (_server.DirectTls) StartTls();
                while (true)
                {
                    Match m;
                    while ((m = Stanza.Match(_buffer.ToString())).Success)
                    {
                        _buffer.Remove(0, m.Length);
                        if (!Handle(m.Groups[1].Value)) return;
                    }
                    int n = _stream.Read(_read, 0, _read.Length);
                    if (n == 0) return;
                    _buffer.Append(Encoding.UTF8.GetString(_read, 0, n));
                }
            }

            static string Attribute(string element, string name)
            {
                var m = Regex.Match(element, "\\b" + name + "=['\"]([^'\"]*)['\"]");
                return m.Success ? HttpUtility.HtmlDecode(m.Groups[1].Value) : null;
            }

            static string Inner(string element)
            {
                int start = element.IndexOf('>') + 1, end = element.LastIndexOf("</", StringComparison.Ordinal);
                return end > start ? element.Substring(start, end - start) : string.Empty;
            }

            bool Handle(string element)
            {
                if (element.StartsWith("<?xml")) return true;
                if (element.StartsWith("</stream")) { Send("</stream:stream>"); return false; }
                if (element.StartsWith("<stream:stream"))
                {
                    // The client's to address is not checked: the reply always names _domain,
                    // whereas an XMPP server answers a stream to a domain it does not serve with a
                    // host-unknown stream error.
                    Send("<?xml version='1.0'?><stream:stream from='" + _server._domain + "' id='" + Guid.NewGuid().ToString("N") +
                        "' version='1.0' xmlns='jabber:client' xmlns:stream='http://etherx.jabber.org/streams'>");
                    if (!_tls)
                        Send("<stream:features><starttls xmlns='urn:ietf:params:xml:ns:xmpp-tls'><required/></starttls></stream:features>");
                    else if (!_authenticated)
                        Send("<stream:features><mechanisms xmlns='urn:ietf:params:xml:ns:xmpp-sasl'><mechanism>PLAIN</mechanism><mechanism>X-OAUTH2</mechanism><mechanism>X-FACEBOOK-PLATFORM</mechanism></mechanisms></stream:features>");
                    else
                        Send("<stream:features><bind xmlns='urn:ietf:params:xml:ns:xmpp-bind'/><session xmlns='urn:ietf:params:xml:ns:xmpp-session'/></stream:features>");
                    return true;
                }
                if (element.StartsWith("<starttls"))
                {
                    Send("<proceed xmlns='urn:ietf:params:xml:ns:xmpp-tls'/>");
                    StartTls();
                    return true;
                }
                if (element.StartsWith("<auth") || element.StartsWith("<response"))
                    return Authenticate(element);
                if (!_authenticated)
                {
                    Send("<stream:error><not-authorized xmlns='urn:ietf:params:xml:ns:xmpp-streams'/></stream:error></stream:stream>");
                    return false;
                }
                if (element.StartsWith("<iq"))
                {
                    Iq(element);
                    return true;
                }
                if (element.StartsWith("<message"))
                {
                    var body = Regex.Match(element, "<body>(.*)</body>", RegexOptions.Singleline).Groups[1].Value;
                    var text = Regex.Replace(body, @"<!\[CDATA\[(.*?)\]\]>", cd => cd.Groups[1].Value, RegexOptions.Singleline);
                    text = Regex.IsMatch(body, @"^\s*<!\[CDATA\[") ? text : HttpUtility.HtmlDecode(text);
                    // A chat message is only recorded in Messages, with its to attribute as
                    // Target. It is never routed to the addressee's sessions, as an XMPP server
                    // would route it.
                    lock (_server.Messages) _server.Messages.Add(new Received { Target = Attribute(element, "to"), Text = text, Time = DateTime.UtcNow });
                    return true;
                }
                // Any other stanza, presence included, is dropped without a reply. An XMPP server
                // would broadcast presence to subscribed contacts.
                return true;
            }

            bool Authenticate(string element)
            {
                string mechanism = element.StartsWith("<response") ? "X-FACEBOOK-PLATFORM" : Attribute(element, "mechanism");
                string data = Inner(element);
                bool ok = false;
                if (mechanism == "X-FACEBOOK-PLATFORM" && element.StartsWith("<auth"))
                {
                    _nonce = Guid.NewGuid().ToString("N");
                    string challenge = "version=1&method=auth.xmpp_login&nonce=" + _nonce;
                    Send("<challenge xmlns='urn:ietf:params:xml:ns:xmpp-sasl'>" + Convert.ToBase64String(Encoding.UTF8.GetBytes(challenge)) + "</challenge>");
                    return true;
                }
                try
                {
                    string decoded = Encoding.UTF8.GetString(Convert.FromBase64String(data));
                    if (mechanism == "X-FACEBOOK-PLATFORM")
                    {
                        var reply = HttpUtility.ParseQueryString(decoded);
                        _user = reply["nonce"] == _nonce && reply["method"] == "auth.xmpp_login" ? _server._checkCredentials(mechanism, reply["api_key"], reply["access_token"]) : null;
                        ok = _user != null;
                    }
                    else if (mechanism == "PLAIN" || mechanism == "X-OAUTH2")
                    {
                        var parts = decoded.Split('\0');
                        _user = parts.Length == 3 ? _server._checkCredentials(mechanism, parts[1], parts[2]) : null;
                        ok = _user != null;
                    }
                }
                catch (FormatException) { }
                if (!ok)
                {
                    Send("<failure xmlns='urn:ietf:params:xml:ns:xmpp-sasl'><not-authorized/></failure>");
                    return true;
                }
                _authenticated = true;
                Send("<success xmlns='urn:ietf:params:xml:ns:xmpp-sasl'/>");
                return true;
            }

            void Iq(string element)
            {
                string id = Attribute(element, "id");
                if (element.Contains("urn:ietf:params:xml:ns:xmpp-bind"))
                {
                    var resource = Regex.Match(element, "<resource>(.*?)</resource>").Groups[1].Value;
                    string user = _user.Contains("@") ? _user : _user + "@" + _server._domain;
                    _jid = user + "/" + (resource.Length > 0 ? resource : Guid.NewGuid().ToString("N"));
                    Send("<iq type='result' id='" + id + "'><bind xmlns='urn:ietf:params:xml:ns:xmpp-bind'><jid>" + SecurityEscape(_jid) + "</jid></bind></iq>");
                }
                else if (element.Contains("jabber:iq:roster"))
                {
                    // Every account gets the same shared Roster, and each item always has
                    // subscription both. An XMPP server keeps a separate roster per account with
                    // its real subscription states.
                    var items = string.Concat(_server.Roster.Select(r => "<item jid='" + SecurityEscape(r.Item1) + "' name='" + SecurityEscape(r.Item2) + "' subscription='both'/>"));
                    Send("<iq type='result' id='" + id + "' to='" + SecurityEscape(_jid) + "'><query xmlns='jabber:iq:roster'>" + items + "</query></iq>");
                }
                else
                {
                    // Any other iq gets an empty result, whatever its type and namespace. Under
                    // RFC 6120, a server answers an unsupported get or set with a
                    // service-unavailable error, and never replies to a result or error.
                    Send("<iq type='result' id='" + id + "'/>");
                }
            }

            static string SecurityEscape(string s)
            {
                return System.Security.SecurityElement.Escape(s);
            }
        }

        public void Dispose()
        {
            _listener.Stop();
        }
    }
}
