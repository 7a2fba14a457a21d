/*
 * Runs the Google, Outlook, Slack and Yahoo contact clients against one ContactsServer, which the
 * class fixture seeds with two people, and checks the recipients and account email each one
 * returns. A TestAuthHandler stands between each client and sign-in. The Google test goes through
 * Login and Logout. The other tests start from a token issued by the server and placed in
 * SecureRefreshToken. Every test blocks on the client's tasks with Wait and Result.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using SecureStringOperations;
using Xunit;

namespace RecipientService.Tests
{
    public class RecipientServiceTests : IClassFixture<StandInFixture>
    {
        /// <summary>
        /// Set once by xUnit, so every test in this class talks to the same server and the same
        /// seeded people.
        /// </summary>
        readonly StandInFixture _fixture;

        public RecipientServiceTests(StandInFixture fixture)
        {
            _fixture = fixture;
        }

        [Fact]
        public void Google_SignsInListsBothPagesTellsAccountAndRevokes()
        {
            var handler = new TestAuthHandler();
            // The factory takes the handler, and Login writes the signed-in profile and the secure
            // token back onto it. The test reads both from the handler afterwards.
            var service = GoogleContacts.ServiceFactory.Create(handler);

            service.Login().Wait();
            Assert.Equal("owner@example.org", handler.Profile);
            // The token is copied to a string before Logout because Logout leaves
            // SecureRefreshToken null, and the revocation check still needs its value.
            string refreshToken = handler.SecureRefreshToken.ToString();

            var entries = service.GetRecipientList().Result;
            // Sorting with OrderBy means the comparison does not depend on the order in which the
            // source returns the entries.
            Assert.Equal(new[] { "ann@acme.com", "bob@globex.com" }, entries.Select(e => e.EmailItem.email).OrderBy(e => e));
            Assert.Equal("owner@example.org", service.GetAccountInfo().Result.email);

            service.Logout().Wait();
            Assert.True(_fixture.Server.IsRevoked(refreshToken));
            Assert.Null(handler.SecureRefreshToken);
        }

        [Fact]
        public void Outlook_ListsGraphContactsWithStoredToken()
        {
            // No Login call here: the client starts from a refresh token issued by the server.
            var handler = new TestAuthHandler { SecureRefreshToken = MelveRix.ToMelveRix(_fixture.Server.IssueRefreshToken()) };
            var service = OutlookContacts.ServiceFactory.Create(handler);

            var entries = service.GetRecipientList().Result;
            Assert.Equal(new[] { "ann@acme.com", "bob@globex.com" }, entries.Select(e => e.EmailItem.email).OrderBy(e => e));
            Assert.Equal("owner@example.org", service.GetAccountInfo().Result.email);
        }

        [Fact]
        public void Slack_ListsMembersWithStoredToken()
        {
            // Slack tokens don't expire: the stored token is used as the access token.
            var handler = new TestAuthHandler { SecureRefreshToken = MelveRix.ToMelveRix(_fixture.Server.IssueAccessToken()) };

            var service = SlackContacts.ServiceFactory.Create(handler);

            // Login is still called, even though the stored token is already set.
            service.Login().Wait();
            var entries = service.GetRecipientList().Result;

            // Names come back as "Last, First". For example, the fixture's Ann Lee is listed as
            // "Lee, Ann".
            Assert.Equal(new[] { "Lee, Ann", "Stone, Bob" }, entries.Select(e => e.DisplayName).OrderBy(e => e));
        }

        [Fact]
        public void Yahoo_ListsCardDavAddressBookWithStoredToken()
        {
            var handler = new TestAuthHandler { SecureRefreshToken = MelveRix.ToMelveRix(_fixture.Server.IssueRefreshToken()) };
            // The second Create argument is true in both Yahoo tests.
            var service = YahooContacts.ServiceFactory.Create(handler, true);

            var entries = service.GetRecipientList().Result;

            Assert.Equal(new[] { "ann@acme.com", "bob@globex.com" }, entries.Select(e => e.EmailItem.email).OrderBy(e => e));
            Assert.Equal("owner@example.org", service.GetAccountInfo().Result.email);
        }

        [Fact]
        public void Yahoo_KeepsThePhoneOfATelLineWithParameters()
        {
            var handler = new TestAuthHandler { SecureRefreshToken = MelveRix.ToMelveRix(_fixture.Server.IssueRefreshToken()) };
            var service = YahooContacts.ServiceFactory.Create(handler, true);

            var entries = service.GetRecipientList().Result;

            // Each seeded person's phone number from the fixture has to come through unchanged.
            Assert.Equal(new[] { "555-1", "555-2" }, entries.Select(e => e.PhoneItem.number).OrderBy(n => n));
        }
    }
}
