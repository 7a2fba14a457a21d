using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using IMService;
using IMServiceStandIn;
using SecureStringOperations;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace IMService.Tests
{
    /// <summary>
    /// Plays the host's sign-in side: the web view follows the sign-in page to its redirect, the
    /// dialog hands in the fields it was given.
    /// </summary>
    class TestAuthHandler : IAuthHandler
    {
        /// <summary>
        /// Replayed as-is to the service's login action, so a test chooses every field and the
        /// cancellation state beforehand.
        /// </summary>
        public string[] DialogFields;
        public CancellationToken DialogCancellation;

        /// <summary>
        /// Only the embedded-URL mode is offered, which is why the local callback server overloads
        /// below all throw.
        /// </summary>
        public WebAuthenticationMode SupportedWebAuthenticationMode { get { return WebAuthenticationMode.EmbedURL; } }
        public MelveRix RefreshToken { get; set; }
        public string Profile { get; set; }
        public string Nickname { get; set; }
        public string AuthId { get; set; }

        public Task<MelveRix> WebAuthenticate(Uri request, Uri callback, int width, int height, WebAuthenticationMode mode, CancellationToken cancellationToken)
        {
            // Redirects are turned off so the Location header of the first response can be read
            // and returned as the token, instead of being followed.
            var req = (HttpWebRequest)WebRequest.Create(request);
            req.AllowAutoRedirect = false;
            using (var resp = (HttpWebResponse)req.GetResponse())
                return Task.FromResult(MelveRix.ToMelveRix(resp.Headers[HttpResponseHeader.Location]));
        }

        public Task<MelveRix> DialogAuthenticate(Func<string[], CancellationToken, Task<MelveRix>> loginAction)
        {
            return loginAction(DialogFields, DialogCancellation);
        }

        public Task<MelveRix> RunLocalCallbackServer(Uri callback, CancellationToken cancellationToken, out Uri local) { throw new NotSupportedException(); }
        public Task<MelveRix> RunLocalCallbackServer(Uri callback, CancellationToken cancellationToken, out Uri local, int localPort) { throw new NotSupportedException(); }
        public Task<MelveRix> RunLocalCallbackServer(Uri callback, CancellationToken cancellationToken, Uri local) { throw new NotSupportedException(); }
        public Task<MelveRix> RunLocalCallbackServer(Uri localCallback, Uri webCallback, CancellationToken cancellationToken) { throw new NotSupportedException(); }
    }

    public class XmppServiceTests : IDisposable
    {
        readonly HttpStandIn _http = new HttpStandIn();
        readonly XmppStandIn _xmpp;
        readonly string _trusted;
        /// <summary>
        /// A unique directory per instance keeps one test's certificate files apart from the next.
        /// </summary>
        readonly string _certificateDir = Path.Combine(Path.GetTempPath(), "imxmpp-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Not readonly: the authentication lambda reads this field on every attempt, so a test can
        /// change the accepted PLAIN password after construction.
        /// </summary>
        string _password = "s3cret|x";

        public XmppServiceTests()
        {
            string pem;
            var certificate = XmppStandIn.CreateCertificate(_certificateDir, out pem);
            _trusted = XmppStandIn.TrustForCurrentUser(pem);
            _xmpp = new XmppStandIn("chat.example", certificate, (mechanism, user, secret) =>
                mechanism == "PLAIN" && user == "carol" && secret == _password ? user
                : mechanism == "X-FACEBOOK-PLATFORM" && _http.IsValidAccessToken("facebook", secret) ? "-" + _http.Me["facebook"].Id : null);
            _xmpp.Roster.Add(Tuple.Create("dave@chat.example", "Dave"));
            _http.Me["facebook"] = new Person { Id = "4242", Name = "Fay Book", Email = "fay@fb.example" };
            Environment.SetEnvironmentVariable("IMSERVICE_FACEBOOK_BASE", _http.BaseAddress);
            Environment.SetEnvironmentVariable("IMSERVICE_FACEBOOK_XMPP", "localhost:" + _xmpp.Port);
        }

        public void Dispose()
        {
            // Undoes the trust step and removes the certificate files before stopping the servers.
            File.Delete(_trusted);
            Directory.Delete(_certificateDir, true);
            _xmpp.Dispose();
            _http.Dispose();
        }

        string[] Fields(string password, string server = "localhost")
        {
            return new[] { "carol", password, "chat.example", server, _xmpp.Port.ToString(), "desk", "", "0", "", "", "", "" };
        }

        [Fact]
        public void Facebook_SignsInExchangesTheTokenAndChatsOverXmpp()
        {
            var handler = new TestAuthHandler();
            var service = IMServiceFactory.FacebookService(handler);

            // Login must finish before Connect, since Connect relies on the token that Login
            // stored on the handler.
            service.Login().Wait();
            service.Connect().Wait();
            // Only one roster entry exists, so Single picks dave; the pieces are expected to
            // arrive joined with " | ".
            service.SendMessage(service.FriendList.Single(), service.MakeMessageText("hi", "a.txt", "https://x.example/a")).Wait();
            var info = service.GetAccountInfo().Result;
            service.DisConnect().Wait();

            Assert.True(_http.IsValidAccessToken("facebook", handler.RefreshToken.ToString()));
            Assert.Equal("Fay Book", info.userName);
            var sent = Assert.Single(_xmpp.Messages);
            Assert.Equal("dave@chat.example", sent.Target);
            Assert.Equal("hi | a.txt | https://x.example/a", sent.Text);
        }

        /// <summary>
        /// The server is left empty, so it is looked up by the domain's SRV record (Dnsapi
        /// stand-in, records from IMSERVICE_SRV_RECORDS).
        /// </summary>
        [Fact]
        public void GenericXmpp_SignsInWithPlainThroughTheDialogAndKeepsTheFieldsAsToken()
        {
            var records = Path.GetTempFileName();
            File.WriteAllText(records, "_xmpp-client._tcp.chat.example 20 0 1 elsewhere.invalid\n_xmpp-client._tcp.chat.example 10 5 " + _xmpp.Port + " localhost\n");
            Environment.SetEnvironmentVariable("IMSERVICE_SRV_RECORDS", records);
            var handler = new TestAuthHandler { DialogFields = Fields("s3cret|x", "") };
            var service = new CommonXMPP.CommonXmppService(handler);

            service.Login().Wait();
            // A second service gets only the stored token and no dialog fields, proving the token
            // alone is enough to connect.
            var signedIn = new CommonXMPP.CommonXmppService(new TestAuthHandler { RefreshToken = handler.RefreshToken });
            signedIn.Connect().Wait();

            Assert.Equal(new[] { "dave@chat.example" }, signedIn.FriendList.Select(f => f.Id));
            // The id shows the SRV-resolved server, localhost, even though the dialog's server
            // field was empty.
            Assert.Equal("chat.example:localhost:carol", signedIn.GetAccountInfo().Result.id);
        }

        [Fact]
        public void GenericXmpp_RefusedPassword_FailsTheDialogSignIn()
        {
            var handler = new TestAuthHandler { DialogFields = Fields("wrong") };
            var service = new CommonXMPP.CommonXmppService(handler);

            var error = Assert.Throws<AggregateException>(() => service.Login().Wait());

            // Wait wraps failures in nested AggregateExceptions; flattening them and taking the
            // first other exception reaches the refusal itself.
            Assert.IsAssignableFrom<UnauthorizedAccessException>(error.Flatten().InnerExceptions.First(e => !(e is AggregateException)));
            Assert.Null(handler.RefreshToken);
        }

        [Fact]
        public void GenericXmpp_CancelledInTheDialog_EndsTheSignInAsCancelled()
        {
            // The token is already cancelled when the dialog hands it over, so sign-in should stop
            // without contacting anything further.
            var handler = new TestAuthHandler { DialogFields = Fields("s3cret|x"), DialogCancellation = new CancellationToken(true) };
            var service = new CommonXMPP.CommonXmppService(handler);

            var login = service.Login();

            // Bounded wait: a hang fails the test after ten seconds instead of blocking the run.
            Assert.True(((IAsyncResult)login).AsyncWaitHandle.WaitOne(10000));
            Assert.True(login.IsCanceled);
            Assert.Null(handler.RefreshToken);
        }

        [Fact]
        public void GenericXmpp_SignsInOverTlsThroughASocks5Proxy()
        {
            _xmpp.DirectTls = true;
            var fields = Fields("s3cret|x");
            fields[6] = "1";
            fields[7] = "2";
            fields[8] = "127.0.0.1";
            fields[9] = StartSocks5Proxy().ToString();
            var handler = new TestAuthHandler { DialogFields = fields };

            new CommonXMPP.CommonXmppService(handler).Login().Wait();

            Assert.NotNull(handler.RefreshToken);
        }

        [Fact]
        public void GenericXmpp_SignsInThroughASocks5Proxy_WithPasswordsThatAlsoReadAsBase64()
        {
            // The server must accept the new password too, which works through the lambda's live
            // read of _password.
            _password = "abcd1234";
            var fields = Fields("abcd1234");
            fields[7] = "2";
            fields[8] = "127.0.0.1";
            // The proxy demands exactly this user and password, so sign-in only succeeds if fields
            // 10 and 11 are sent as given.
            fields[9] = StartSocks5Proxy("pat:abcd1234").ToString();
            fields[10] = "pat";
            fields[11] = "abcd1234";
            var handler = new TestAuthHandler { DialogFields = fields };

            new CommonXMPP.CommonXmppService(handler).Login().Wait();

            Assert.NotNull(handler.RefreshToken);
        }

        /// <summary>
        /// The stand-in refuses a token it never issued with ok false and a success status.
        /// </summary>
        [Fact]
        public void Slack_RequestsTheServiceRefuses_FailThePostAndTheConnect()
        {
            Environment.SetEnvironmentVariable("IMSERVICE_SLACK_BASE", _http.BaseAddress);
            var service = (Slack.SlackService)IMServiceFactory.SlackService(new TestAuthHandler { RefreshToken = MelveRix.ToMelveRix("not-issued") });
            service.Login().Wait();

            Assert.Throws<AggregateException>(() => Slack.SlackAPI.SendMessage(service, "DU2", "hi").Wait());
            Assert.Throws<AggregateException>(() => service.Connect().Wait());
        }

        [Fact]
        public void Parser_KeepsAGreaterThanSignInTextAndAttributeValues()
        {
            XML.Element stanza = null;
            var parser = new XML.XmppParser(element => stanza = element);

            // The stanza is split across two Parse calls, so the callback fires only once the
            // closing tag arrives in the second chunk.
            parser.Parse("<message from='dave@chat.example/desk' type='chat'><body>a > b</body>");
            parser.Parse("<subject note='x>y'/></message>");

            Assert.Equal("a > b", stanza.Children[0].Value);
            Assert.Equal("x>y", stanza.Children[1].Attributes["note"]);
        }

        /// <summary>
        /// A SOCKS5 proxy without authentication for one connection: it connects to the host and
        /// port asked for, answers with a bound IPv4 address and relays both ways. Given a login
        /// ("user:password"), it asks for one and refuses any other.
        /// </summary>
        static int StartSocks5Proxy(string login = null)
        {
            // Port 0 lets the system pick a free port, which is read back from LocalEndpoint once
            // listening has started.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Task.Run(() =>
            {
                var client = listener.AcceptTcpClient().GetStream();
                // Stopping right after the first accept limits the proxy to one connection.
                listener.Stop();
                // 262 bytes covers the largest single read below: a 255-byte domain plus two port
                // bytes, or a 255-byte user plus the password length byte.
                var buffer = new byte[262];
                ReadFully(client, buffer, 2);
                // The greeting's second byte is the number of method bytes that follow; they are
                // read and ignored.
                ReadFully(client, buffer, buffer[1]);
                // Reply version 5 with method 0 (no authentication) or 2 (username/password).
                client.Write(new byte[] { 5, (byte)(login == null ? 0 : 2) }, 0, 2);
                if (login != null)
                {
                    ReadFully(client, buffer, 2);
                    int userLength = buffer[1];
                    // Reads the user name and the following password-length byte in one go, so
                    // that byte ends up at buffer[userLength].
                    ReadFully(client, buffer, userLength + 1);
                    string user = Encoding.ASCII.GetString(buffer, 0, userLength);
                    int passwordLength = buffer[userLength];
                    ReadFully(client, buffer, passwordLength);
                    bool accepted = user + ":" + Encoding.ASCII.GetString(buffer, 0, passwordLength) == login;
                    // Subnegotiation reply version 1, with status 0 for accepted and 1 for
                    // refused; a refused client gets nothing more.
                    client.Write(new byte[] { 1, (byte)(accepted ? 0 : 1) }, 0, 2);
                    if (!accepted)
                        return;
                }
                // Version, command, reserved, address type and the domain-length byte; the address
                // is read as a length-prefixed host name.
                ReadFully(client, buffer, 5);
                int length = buffer[4];
                ReadFully(client, buffer, length + 2);
                // The port follows the name big-endian, e.g. bytes 0x14 0x66 give 20 << 8 | 102 =
                // 5222.
                var server = new TcpClient(Encoding.ASCII.GetString(buffer, 0, length), buffer[length] << 8 | buffer[length + 1]).GetStream();
                client.Write(new byte[] { 5, 0, 0, 1, 127, 0, 0, 1, 0, 0 }, 0, 10);
                // Server-to-client copying runs on its own task while this task copies client to
                // server, so neither direction blocks the other.
                Task.Run(() => server.CopyTo(client));
                client.CopyTo(server);
            });
            return ((IPEndPoint)listener.LocalEndpoint).Port;
        }

        static void ReadFully(Stream stream, byte[] buffer, int count)
        {
            // Stream.Read may return fewer bytes than asked for, so reading repeats until count
            // bytes are in. A zero return means the peer closed early and throws.
            for (int offset = 0; offset < count; )
            {
                int read = stream.Read(buffer, offset, count - offset);
                if (read == 0)
                    throw new EndOfStreamException();
                offset += read;
            }
        }
    }
}
