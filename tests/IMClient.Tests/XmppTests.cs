/*
 * Signs the GTalk client in through the HTTP service, then lists contacts and shares over an
 * XmppStandIn. The constructor makes a certificate in a per-test folder, trusts its PEM for the
 * current user, starts the server with a login check, adds two roster entries and names the
 * server's port in IMSERVICE_GTALK_XMPP. The test checks roster order, message text and the pause
 * that SendInterval sets between sends.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IMServiceStandIn;
using Microsoft.Win32;
using Xunit;

namespace IMClient.Tests
{
    /// <summary>
    /// Google Talk over the XMPP stand-in, whose certificate the test user trusts for the run
    /// (Mono's user trust store).
    /// </summary>
    public class XmppTests : IDisposable
    {
        const string PacingKey = @"Software\QuavoTor Computing\QuavoTor\WXF\WzWXFxmpp";
        readonly Host _host = new Host();
        readonly XmppStandIn _xmpp;
        /// <summary>
        /// Path of the trust file written by TrustForCurrentUser, deleted in Dispose.
        /// </summary>
        readonly string _trusted;
        readonly string _certificateDir = Path.Combine(Path.GetTempPath(), "imxmpp-" + Guid.NewGuid().ToString("N"));

        public XmppTests()
        {
            string pem;
            var certificate = XmppStandIn.CreateCertificate(_certificateDir, out pem);
            _trusted = XmppStandIn.TrustForCurrentUser(pem);

            _xmpp = new XmppStandIn("gmail.example", certificate,
                (mechanism, user, secret) => mechanism == "X-OAUTH2" && user == "gail@gmail.example" && _host.Http.IsValidAccessToken("google", secret) ? user : null);
            _xmpp.Roster.Add(Tuple.Create("ann@gmail.example", "Ann"));
            _xmpp.Roster.Add(Tuple.Create("bob@gmail.example", "Bob"));
            Environment.SetEnvironmentVariable("IMSERVICE_GTALK_XMPP", "localhost:" + _xmpp.Port);
        }

        public void Dispose()
        {
            Registry.CurrentUser.DeleteSubKeyTree(PacingKey, false);
            File.Delete(_trusted);
            Directory.Delete(_certificateDir, true);
            _xmpp.Dispose();
            _host.Dispose();
        }

        [Fact]
        public void GTalk_ListsTheRosterAndSharesPacedByTheSendInterval()
        {
            using (var key = Registry.CurrentUser.CreateSubKey(PacingKey))
                key.SetValue("SendInterval", "600");
            var client = _host.Create(GTalk.ClientFactory.Create, "GTalk");
            Assert.True(client.Login(IntPtr.Zero), string.Join("; ", _host.Shown));
            var contacts = new List<string>();

            Assert.True(client.GetContactsList(contacts), string.Join("; ", _host.Shown));
            // The '<' and '>' in the message must arrive unchanged in each message's text.
            Assert.True(client.Share("gail@gmail.example", new List<string> { "ann@gmail.example", "bob@gmail.example" }, "Plan <v2>", "plan.doc", "https://files.example/p"));

            Assert.Equal(new[] { "gail@gmail.example", "Gail Gee", "Ann", "ann@gmail.example", "gail@gmail.example", "Gail Gee", "Bob", "bob@gmail.example" }, contacts);
            // One message for each chosen contact, in the order given.
            Assert.Equal(new[] { "ann@gmail.example", "bob@gmail.example" }, _xmpp.Messages.Select(m => m.Target));
            Assert.All(_xmpp.Messages, m => Assert.Equal("Plan <v2> | plan.doc | https://files.example/p", m.Text));
            Assert.True((_xmpp.Messages[1].Time - _xmpp.Messages[0].Time).TotalMilliseconds >= 550);
        }
    }
}
