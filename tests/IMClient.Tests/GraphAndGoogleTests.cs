using System;
using System.Collections.Generic;
using System.Linq;
using IMServiceStandIn;
using Microsoft.Win32;
using Xunit;

namespace IMClient.Tests
{
    public class GraphAndGoogleTests : IDisposable
    {
        readonly Host _host = new Host();

        public void Dispose()
        {
            _host.Dispose();
        }

        /// <summary>
        /// Regroups the flat contact list four entries at a time (profile, nickname, contact name,
        /// id), so eight entries become two arrays; a trailing short group would come out with
        /// fewer than four.
        /// </summary>
        static List<string[]> Contacts(List<string> flat)
        {
            var list = new List<string[]>();
            for (int i = 0; i < flat.Count; i += 4)
                list.Add(flat.Skip(i).Take(4).ToArray());
            return list;
        }

        [Fact]
        public void GoogleChat_ListsSpacesAndTheDirectMessagePartnersFoundInContacts()
        {
            // Member 111 is the signed-in user, so each space's other member decides what is
            // listed: D1 is named after Carl Cee from the other contacts, and D2's partner 999 is
            // in no contacts, so D2 is left out.
            _host.Http.GoogleSpaces["spaces/S1"] = Tuple.Create("Team Room", "SPACE", new[] { "111", "222" });
            _host.Http.GoogleSpaces["spaces/D1"] = Tuple.Create("", "DIRECT_MESSAGE", new[] { "111", "222" });
            _host.Http.GoogleSpaces["spaces/D2"] = Tuple.Create("", "DIRECT_MESSAGE", new[] { "111", "999" });
            _host.Http.GoogleOtherContacts.Add(new Person { Id = "222", Name = "Carl Cee", Email = "carl@gmail.example" });
            var client = _host.Create(GoogleChat.ClientFactory.Create, "GoogleChat");
            Assert.True(client.Login(IntPtr.Zero), string.Join("; ", _host.Shown));
            var contacts = new List<string>();

            Assert.True(client.GetContactsList(contacts));

            Assert.Equal(new[]
            {
                new[] { "gail@gmail.example", "Gail Gee", "Team Room", "spaces/S1" },
                new[] { "gail@gmail.example", "Gail Gee", "Carl Cee", "spaces/D1" },
            }, Contacts(contacts));
        }

        [Theory]
        [InlineData("GoogleChat")]
        [InlineData("GTalk")]
        public void Google_SignOutRevokesTheRefreshToken(string provider)
        {
            // The cast gives the conditional a delegate type; two bare method groups have no
            // common type.
            var client = _host.Create(provider == "GTalk" ? (Func<RegistryKey, RegistryKey, int, string, Client>)GTalk.ClientFactory.Create : GoogleChat.ClientFactory.Create, provider);
            Assert.True(client.Login(IntPtr.Zero), string.Join("; ", _host.Shown));
            // Read before logout, because logout forgets the account.
            var refreshToken = client.Options.GetRefreshToken("gail@gmail.example").ToString();

            Assert.True(client.Logout("gail@gmail.example"));

            Assert.Equal(new[] { refreshToken }, _host.Http.RevokedTokens);
            Assert.False(_host.Http.HasRefreshToken(refreshToken));
        }

        [Fact]
        public void Teams_ListsChatsAndChannelsAndSharesToAChannelWithTheLinkAsAnchor()
        {
            _host.Http.Teams.Add(Tuple.Create("T1", "Sales"));
            _host.Http.Channels["T1"] = new List<Tuple<string, string>> { Tuple.Create("19:c1", "General") };
            _host.Http.Chats["19:chat1"] = Tuple.Create("Budget", new[] { "Mia Soft", "Carl" });
            _host.Http.Chats["19:chat2"] = Tuple.Create("", new[] { "Mia Soft", "Carl", "Dana" });
            var client = _host.Create(Teams.ClientFactory.Create, "Teams");
            Assert.True(client.Login(IntPtr.Zero), string.Join("; ", _host.Shown));
            var contacts = new List<string>();

            Assert.True(client.GetContactsList(contacts));
            Assert.True(client.Share("mia@contoso.example", new List<string> { "T1<=>19:c1" }, "Q3 deck", "deck.pptx", "https://files.example/d?a=1&b=2"));

            // Sorted ordinally because the listing order isn't asserted; the unnamed chat is named
            // after its members other than the signed-in Mia Soft.
            Assert.Equal(new[] { "(Sales) General|T1<=>19:c1", "Budget|19:chat1", "Carl,Dana|19:chat2" },
                Contacts(contacts).Select(c => c[2] + "|" + c[3]).OrderBy(s => s, StringComparer.Ordinal));
            var sent = Assert.Single(_host.Http.Messages);
            Assert.Equal("teams/T1/channels/19:c1", sent.Target);
            // The expected text has the link HTML-escaped (& as &amp;) in both the href and the
            // anchor text.
            Assert.Equal("Q3 deck | deck.pptx |<a href=\" https://files.example/d?a=1&amp;b=2\"> https://files.example/d?a=1&amp;b=2</a>", sent.Text);
        }

        [Fact]
        public void Office365_SignInFetchesTheExpiredSecretFromTheVendorServerAndStopsAtItsPlaceholderKey()
        {
            var client = _host.Create(Office365.ClientFactory.Create, "Office365");

            Assert.False(client.Login(IntPtr.Zero));

            // Matched by prefix only; the rest of the request isn't checked.
            Assert.Contains(_host.Http.Requests, r => r.StartsWith("POST /api/v3/server/info?src=QuavoTor&srcid=%3CSRC_ID%3E&getValues=true"));
            // Sign-in stops before any token request reaches the login host.
            Assert.DoesNotContain(_host.Http.Requests, r => r.StartsWith("POST /common/oauth2/token"));
            Assert.False(client.IsAuthorized());
            // The server's answer is read; its secret can't be decrypted with the code's placeholder key.
            Assert.Equal(new[] { string.Format(Properties.Resources.ERROR_UNKNOWN, new System.Security.XmlSyntaxException().Message) }, _host.Shown);
        }
    }
}
