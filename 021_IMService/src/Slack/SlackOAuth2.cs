using IMService.OAuth2;
using System;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using System.Runtime.Serialization.Json;

namespace IMService.Slack
{
    /// <summary>
    /// Container for Slack OAuth-related methods (not really necessary, since we could stuff it in SlackService directly)
    /// </summary>
    static class SlackOAuth2
    {
        private const string AuthURL = "https://slack.com/oauth/v2/authorize";
        private const string TokenURL = "https://slack.com/api/oauth.v2.access";
        
        private const string RevokeURL = "https://slack.com/api/auth.revoke";

        private const string OOBURL = "https://slack.com/oauth/authorize"; // NB: this callback URL is no longer used by apps

        private const int LocalPort = 50002;

        public static OAuth2Config CreateConfig(string clientId, SecureStringOperations.MelveRix secret, string callbackURL, string successURL, string localURL)
        {
            // RemoveEmptyEntries drops blanks from stray commas, so "a,b," yields ["a","b"].
            var scopes = SlackAPI.GetDefaultScopes().Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToArray();
            // A null callback gives an empty string, not null. A non-null callback is appended
            // unescaped after "&redirect_uri=".
            var redirectUri = callbackURL is null ? string.Empty : "&redirect_uri=" + callbackURL;
            return new OAuth2Config(
                AuthURL,
                TokenURL,
                OOBURL, // This is here to satisfy OAuth2Config. May not be needed
                callbackURL, successURL, localURL,
                clientId,
                secret,
                redirectUri,
                scopes,
                1000, 800,
                external: true,
                silent: false);
        }
        /* Slack OAuth reminders:
         * Redirect: the "Authorized callback URL" in the service registration (e.g. http://localhost:63619/SlackOAuthResponse)
         * ClientId: "app client ID"
         * Client Secret: "app client secret"
         * Scopes: https://api.slack.com/scopes
         * NB: No refresh token is available on Slack 1.3
         * 
         * Slack v1.3 API endpooint naming: /oauth/authorize, /api/oauth.access
         * Slack v2 API endpooint naming: /oauth/v2/authorize, /api/oauth.v2/access
         * Slack v2 app documentation: https://api.slack.com/start/overview#authentication
         * 
         * https://api.slack.com/code/user-oauth
         * https://api.slack.com/methods/oauth.access
         */

        public static Task RevokeRefreshToken(string refreshToken)
        {
            // https://api.slack.com/methods/auth.revoke
            // Revokes an authentication token.
            var url = RevokeURL + "?token=" + Uri.EscapeDataString(refreshToken);
            // The request is built before the task starts. A null token therefore throws
            // ArgumentNullException from Uri.EscapeDataString synchronously, instead of faulting
            // the returned task.
            var req = (HttpWebRequest)WebRequest.Create(url);

            return Task.Factory.StartNewTCS(tcs =>
            {
                // The token travels only in the query string; no Authorization header is set. The
                // body is never read, so a reply with ok false still completes the task
                // successfully.
                req.GetResponseAsync().ContinueWithTCS(tcs, resp =>
                {
                    resp.Dispose();
                    tcs.SetResult();
                });
            });
        }
    }
}
