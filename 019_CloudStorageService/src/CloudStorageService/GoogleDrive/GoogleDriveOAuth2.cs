/*
 * Builds the OAuth2 configuration for Google Drive and revokes refresh tokens. Endpoint URLs go
 * through ServiceEndpoint.Map with the key GOOGLEDRIVE_BASE_URL and a default URL. The auth URL
 * doubles as the logout URL.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using SecureStringOperations;

namespace CloudStorageService.GoogleDrive
{
    static class GoogleDriveOAuth2
    {
        private static readonly string AuthURL = ServiceEndpoint.Map("GOOGLEDRIVE_BASE_URL", "https://accounts.google.com/o/oauth2/auth");
        private static readonly string TokenURL = ServiceEndpoint.Map("GOOGLEDRIVE_BASE_URL", "https://accounts.google.com/o/oauth2/token");
        private const string EmailScope = "https://www.googleapis.com/auth/userinfo.email";
        private const string ProfileScope = "https://www.googleapis.com/auth/userinfo.profile";

        /// <summary>
        /// Converts the char array to a MelveRix and defers to the other overload.
        /// </summary>
        static public OAuth2.OAuth2Config CreateConfig(string clientId, char[] secret, string callbackURL)
        {
            MelveRix secString = MelveRix.CharArrayToMelveRix(secret);
            return CreateConfig(clientId, secString, callbackURL);
        }

        static public OAuth2.OAuth2Config CreateConfig(string clientId, MelveRix secret, string callbackURL)
        {
            // Requests the email, profile and full Drive scopes with three-legged OAuth. It waits
            // up to 630 seconds for an auth code and allows 500 milliseconds for the access
            // response.
            return new OAuth2.OAuth2Config(
                authTokenURL: AuthURL,
                authAccessTokenURL: TokenURL,
                authLogoutURL: AuthURL,
                callbackURL: callbackURL,
                clientId: clientId,
                clientSecret: secret,
                scopes: new string[] { EmailScope, ProfileScope, "https://www.googleapis.com/auth/drive" },
                timeoutSecondsForAuthCode: 630,
                timeoutMillisecondsForAccessResponse: 500,
                useThreeLeggedOAuth: true
                );
        }

        public static Task RevokeRefreshToken(MelveRix refreshToken)
        {
            // The token is escaped into the query string, and the request is built before the task
            // starts. The response is disposed without being read, so any completed response
            // counts as success.
            HttpWebRequest req = HttpWebRequestExtension.CreateHttpWebRequestWithTimeout(ServiceEndpoint.Map("GOOGLEDRIVE_BASE_URL", "https://accounts.google.com/o/oauth2/revoke") + "?token=" + Uri.EscapeDataString(refreshToken.ToString()));
            return Task.Factory.StartNewTCS(tcs =>
            {
                req.GetResponseAsync().ContinueWithTCS(tcs, resp =>
                {
                    resp.Dispose();
                    tcs.SetResult();
                });
            });
        }
    }
}
