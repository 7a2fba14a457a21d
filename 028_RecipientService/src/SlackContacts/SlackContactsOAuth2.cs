/*
 * Builds the OAuth2 configuration for Slack and revokes a refresh token. The byte-array
 * CreateConfig decrypts the secret into a char array, copies it into a MelveRix and clears the
 * char array. It then calls the MelveRix overload, which fills in Slack's authorize, token and OOB
 * endpoints with the scopes from GetDefaultScopes.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using RecipientService.OAuth2;
using System.Net;

namespace RecipientService.SlackContacts
{
    class SlackContactsOAuth2
    {
        public static OAuth2Config CreateConfig(string clientId, byte[] encryptedSecret, string callbackURL, string successURL, string localURL)
        {
            char[] decryptedChars = SecureStringOperations.SecretKeyUtils.DecryptChars(encryptedSecret);
            SecureStringOperations.MelveRix wzsecret = SecureStringOperations.MelveRix.CharArrayToMelveRix(decryptedChars);
            // Zeroes the plain characters once they are copied, before the config is built.
            Array.Clear(decryptedChars, 0, decryptedChars.Length);
            return CreateConfig(clientId, wzsecret, callbackURL, successURL, localURL);
        }
        public static OAuth2Config CreateConfig(string clientId, SecureStringOperations.MelveRix secret, string callbackURL, string successURL, string localURL)
        {
            // Splitting on commas gives three scopes: users:read, users.profile:read and
            // users:read.email.
            string[] scope = SlackContactsAPI.GetDefaultScopes().Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToArray();
            // The state argument carries a redirect_uri query fragment, or is empty when
            // callbackURL is null.
            string state = callbackURL == null ? string.Empty : "&redirect_uri=" + callbackURL;
            return new OAuth2Config(AuthURL, TokenURL, OOBURL, callbackURL, successURL, localURL, clientId, secret, state, scope, 1000, 800, true, false);
        }

        public static System.Threading.Tasks.Task RevokeRefreshToken(SecureStringOperations.MelveRix refreshToken)
        {
            // The token's string is escaped into the auth.revoke query. The task completes with no
            // value once the response arrives and is disposed.
            var req = (HttpWebRequest)WebRequest.Create(ServiceEndpoints.Rebase("https://slack.com/api/auth.revoke?token=") + Uri.EscapeDataString(refreshToken.ToString()));
            return Task.Factory.StartNewTCS(tcs =>
            {
                req.GetResponseAsync().ContinueWithTCS(tcs, (resp) =>
                {
                    resp.Dispose();
                    tcs.SetResult();
                });
            });
        }

        private static readonly string AuthURL = ServiceEndpoints.Rebase("https://slack.com/oauth/v2/authorize");
        private static readonly string TokenURL = ServiceEndpoints.Rebase("https://slack.com/api/oauth.v2.access");
        private static readonly string RevokeURL = ServiceEndpoints.Rebase("https://slack.com/api/auth.revoke");
        private static readonly string OOBURL = ServiceEndpoints.Rebase("https://slack.com/oauth/authorize");
        private const int LocalPort = 50002;
    }
}
