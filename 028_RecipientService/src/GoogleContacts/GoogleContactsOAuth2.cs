/*
 * Holds the Google OAuth 2.0 endpoints and scopes used to build the contacts client configuration,
 * and revokes refresh tokens. The authorization and token URLs pass through
 * ServiceEndpoints.Rebase once, when the static fields are first initialized. The char-array
 * overload of CreateConfig converts the secret to MelveRix and hands off to the MelveRix overload.
 * That overload packs the endpoints, callback, client id and a fixed scope list into an
 * OAuth2Config.
 */
using System.Net;
using System.Threading.Tasks;
using RecipientService.OAuth2;
using RecipientService.Utility;
using SecureStringOperations;

namespace RecipientService.GoogleContacts
{
    static class GoogleContactsOAuth2
    {
        private static readonly string AuthURL = ServiceEndpoints.Rebase("https://accounts.google.com/o/oauth2/auth");
        private static readonly string TokenURL = ServiceEndpoints.Rebase("https://accounts.google.com/o/oauth2/token");

        private const string ContactsReadonlyScope = "https://www.googleapis.com/auth/contacts.readonly";
        private const string OtherContactsReadonlyScope = "https://www.googleapis.com/auth/contacts.other.readonly";
        private const string UserEmailScope = "https://www.googleapis.com/auth/userinfo.email";
        private const string ProfileScope = "https://www.googleapis.com/auth/userinfo.profile";
        private const string GmailSendScope = "https://www.googleapis.com/auth/gmail.send";

        /// <summary>
        /// Overload for plain char arrays; converts to MelveRix before building the config.
        /// </summary>
        public static OAuth2Config CreateConfig(string clientId, char[] secret, string callbackURL)
        {
            var wzSecret = MelveRix.CharArrayToMelveRix(secret);
            return CreateConfig(clientId, wzSecret, callbackURL);
        }

        public static OAuth2Config CreateConfig(string clientId, MelveRix secret, string callbackURL)
        {
            // The scope list asks for read access to contacts and other contacts, the user's email
            // and profile, and permission to send Gmail. AuthURL is passed in both the first and
            // third positions.
            return new OAuth2Config(AuthURL, TokenURL, AuthURL, callbackURL, clientId, secret, new string[] { ContactsReadonlyScope, GmailSendScope, OtherContactsReadonlyScope, UserEmailScope, ProfileScope, }, 630, 500, true, false);
        }

        public static Task RevokeRefreshToken(MelveRix refreshToken)
        {
            // The token is escaped with Uri.EscapeDataString so it goes into the query string as
            // one encoded value. The revoke URL is also passed through Rebase, at the moment of
            // each call.
            var req = (HttpWebRequest)WebRequest.Create(ServiceEndpoints.Rebase("https://accounts.google.com/o/oauth2/revoke?token=") + System.Uri.EscapeDataString(refreshToken.ToString()));
            return Task.Factory.StartNewTCS(tcs =>
            {
                req.GetResponseAsync().ContinueWithTCS(tcs, (p) =>
                {
                    // The response body is never read. The response is disposed and the task
                    // completes as soon as the revoke request returns.
                    p.Dispose();
                    tcs.SetResult();
                });
            });
        }
    }
}
