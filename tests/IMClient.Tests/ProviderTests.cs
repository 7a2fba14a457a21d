/*
 * Runs the Slack client through sign-in, a refused sign-in, sign-out, contact listing, sharing and
 * moving options to another store. Each test has its own Host, so registry keys and the HTTP
 * service start empty. SignedInSlack adds two members to the service and logs in, and a failed
 * login reports every text shown. The assertions look at what the client stored in the registry,
 * what the HTTP service received or revoked, and which message texts Host collected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using IMServiceStandIn;
using SecureStringOperations;
using Xunit;

namespace IMClient.Tests
{
    public class ProviderTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets a fresh Host, and Dispose
        /// removes it.
        /// </summary>
        readonly Host _host = new Host();

        public void Dispose()
        {
            _host.Dispose();
        }

        Client SignedInSlack()
        {
            _host.Http.SlackMembers.Add(new Person { Id = "U1", Name = "Ann Lee", FirstName = "Ann", LastName = "Lee", Email = "ann@slack.example" });
            _host.Http.SlackMembers.Add(new Person { Id = "U2", Name = "Bob Roy", FirstName = "Bob", LastName = "Roy", Email = "bob@slack.example" });
            var client = _host.Create(Slack.ClientFactory.Create, "Slack");
            // The failure message joins every text shown so far, so a failed login says why.
            Assert.True(client.Login(IntPtr.Zero), string.Join("; ", _host.Shown));
            return client;
        }

        [Fact]
        public void SignIn_KeepsTheAccountWithItsTokenUnderDpapi()
        {
            var client = SignedInSlack();

            Assert.True(client.IsAuthorized());
            using (var profileKey = _host.Key("Slack").OpenSubKey("meg@slack.example"))
            {
                // The token is kept as Base64 of UTF-8 bytes protected by DPAPI for the current
                // user with no extra entropy; undoing both steps must give a token the service
                // accepts.
                var stored = Convert.FromBase64String((string)profileKey.GetValue("Token"));
                var token = System.Text.Encoding.UTF8.GetString(ProtectedData.Unprotect(stored, null, DataProtectionScope.CurrentUser));
                Assert.True(_host.Http.IsValidAccessToken("slack", token));
                // The account's subkey, named by its email, also holds the display name as
                // Nickname and the service's user id as AuthId.
                Assert.Equal("Meg Ryan", profileKey.GetValue("Nickname"));
                Assert.Equal("U0ME", profileKey.GetValue("AuthId"));
            }
            Assert.Equal("meg@slack.example", client.Options.RegGetProfile());
        }

        [Fact]
        public void SignIn_RefusedByTheUser_KeepsNoAccount()
        {
            // Refuse makes the service deny the sign-in, so Login returns false and
            // ERROR_UNAUTHORIZED is among the shown texts.
            _host.Http.Refuse = true;
            var client = _host.Create(Slack.ClientFactory.Create, "Slack");

            Assert.False(client.Login(IntPtr.Zero));

            Assert.False(client.IsAuthorized());
            Assert.Contains(Properties.Resources.ERROR_UNAUTHORIZED, _host.Shown);
        }

        [Fact]
        public void SignOut_RevokesTheTokenAndForgetsTheAccount()
        {
            var client = SignedInSlack();
            // Read before Logout forgets the account, so the revoked list can be checked for this
            // exact token.
            var token = client.Options.GetRefreshToken("meg@slack.example").ToString();

            Assert.True(client.Logout("meg@slack.example"));

            Assert.Contains(token, _host.Http.RevokedTokens);
            Assert.False(client.IsAuthorized());
            Assert.Empty(client.Options.GetAllAuthorizedProfiles());
        }

        [Fact]
        public void ContactsList_GivesProfileNicknameNameAndIdOfEachFriend()
        {
            var client = SignedInSlack();
            var contacts = new List<string>();

            Assert.True(client.GetContactsList(contacts));

            // Four entries for each member, in member order: the profile, its nickname, then the
            // member's name and id.
            Assert.Equal(new[] { "meg@slack.example", "Meg Ryan", "Ann Lee", "U1", "meg@slack.example", "Meg Ryan", "Bob Roy", "U2" }, contacts);
        }

        [Fact]
        public void Share_SendsMessageFileNameAndLinkToTheChosenContactsOnly()
        {
            var client = SignedInSlack();

            // Only U2 is chosen, so exactly one message may go out.
            Assert.True(client.Share("meg@slack.example", new List<string> { "U2" }, "Minutes", "minutes.pdf", "https://files.example/m"));

            var sent = Assert.Single(_host.Http.Messages);
            // The target is the member id with D in front, as in DU2.
            Assert.Equal("DU2", sent.Target);
            // The text is the message, the file name and the link, joined with ' | '.
            Assert.Equal("Minutes | minutes.pdf | https://files.example/m", sent.Text);
            // The chosen contacts are also saved under the profile.
            Assert.Equal(new[] { "U2" }, client.Options.GetSelectedContacts("meg@slack.example"));
        }

        [Fact]
        public void Share_WithNoContactChosen_ShowsTheNoSelectionError()
        {
            var client = SignedInSlack();

            // An empty contact list makes Share fail before anything is sent.
            Assert.False(client.Share("meg@slack.example", new List<string>(), "Minutes", "minutes.pdf", "https://files.example/m"));

            Assert.Contains(Properties.Resources.IM_NO_SELECTED_CONTACTS, _host.Shown);
            Assert.Empty(_host.Http.Messages);
        }

        [Fact]
        public void OptionsStore_CarriesChosenContactsToAnotherStoreByAccountId()
        {
            var client = SignedInSlack();
            client.Share("meg@slack.example", new List<string> { "U1", "U2" }, "m", "f", "l");
            var serialized = client.Options.SerializeOptionsData();
            // A separate store on its own key, where the same auth id U0ME is known under a
            // different profile name.
            var other = new CommonGlobalOptionsData(_host.Key("Other"));
            other.SetAuthId("meg (work)", "U0ME");

            // The saved contacts are matched by auth id, not by profile name, so they arrive under
            // the other profile name.
            Assert.True(other.DeserializeOptionsData(serialized));

            Assert.Equal(new[] { "U1", "U2" }, other.GetSelectedContacts("meg (work)"));
            Assert.True(other.IsOptionsDataSet());
            // A string with only the auth id and a backslash, and no contacts after it, is
            // rejected.
            Assert.False(other.DeserializeOptionsData("U0ME\\"));
        }
    }
}
