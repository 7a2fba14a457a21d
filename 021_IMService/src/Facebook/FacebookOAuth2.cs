/*
 * Builds the OAuth2 configuration for Facebook login and exchanges an authorization code or an
 * existing token for a FacebookToken at the token endpoint. Both exchange methods post a form body
 * that keeps [%] placeholders where the secret values belong. The secrets are given to
 * StreamOperations.CreateStreamWithSecretData as separate arguments, in the same order as the
 * placeholders. Each response is read as query fields, with access_token wrapped as a MelveRix and
 * expires converted with Convert.ToInt32.
 */
using System;
using IMService.OAuth2;
using System.Threading.Tasks;
using System.Runtime.Serialization.Json;
using SecureStringOperations;

namespace IMService.Facebook
{
    static class FacebookOAuth2
    {
        private const string AuthURL = "https://graph.facebook.com/oauth/authorize";
        private const string TokenURL = "https://graph.facebook.com/oauth/access_token";

        private const string FacebookScope = "email,xmpp_login";
        private const string ExtraAuthParam = "";

        public static OAuth2Config CreateConfig(string clientId, MelveRix secret, string callbackURL)
        {
            // Passes the two endpoint URLs, null for the third URL, the caller's callback, client
            // id and secret, and one scope entry that holds both scopes joined by a comma.
            return new OAuth2Config(AuthURL, TokenURL, null, callbackURL, clientId, secret, new string[] { FacebookScope }, ExtraAuthParam, 1000, 600, false, true);
        }

        public static Task<FacebookToken> GetAuthenticateToken(string tokenURL, string clientId, MelveRix secret, string code, string callbackURL)
        {
            // The request and body are built before the task starts, so an escaping error, such as
            // a null code passed to Uri.EscapeDataString, is thrown synchronously.
            var req = HttpWebRequestExtension.CreateHttpWebRequestWithTimeout(tokenURL);
            req.Method = "POST";
            req.ContentType = "application/x-www-form-urlencoded";

            var dataString = String.Format(
                "code={0}&client_id={1}&client_secret=[%]&redirect_uri={2}&grant_type=authorization_code",
                Uri.EscapeDataString(code),
                Uri.EscapeDataString(clientId),
                Uri.EscapeDataString(callbackURL));
            var stream = StreamOperations.CreateStreamWithSecretData(dataString, secret);

            return Task.Factory.StartNewTCS<FacebookToken>(tcs =>
            {
                // The body is written first and the response is read only after that completes,
                // because both run on the same request.
                req.SetStreamBody(stream).ContinueWithTCS(tcs, () =>
                {
                    req.GetQueryResponse().ContinueWithTCS(tcs, query =>
                    {
                        // An expires value of "5183999" becomes the integer 5183999.
                        FacebookToken ret = new FacebookToken { accessToken = MelveRix.ToMelveRix(query["access_token"]), expires = Convert.ToInt32(query["expires"]) };
                        tcs.TrySetResult(ret);
                    });
                });
            });
        }

        /// <summary>
        /// Exchanges an existing token with the fb_exchange_token grant. The response is parsed the
        /// same way as in GetAuthenticateToken.
        /// </summary>
        public static Task<FacebookToken> RefreshAuthenticateToken(string tokenURL, string clientId, MelveRix secret, MelveRix exchangeToken)
        {
            var req = HttpWebRequestExtension.CreateHttpWebRequestWithTimeout(tokenURL);
            req.Method = "POST";
            req.ContentType = "application/x-www-form-urlencoded";

            var dataString = String.Format(
                "fb_exchange_token=[%]&client_id={0}&client_secret=[%]&grant_type=fb_exchange_token",
                Uri.EscapeDataString(clientId));
            // The exchange token comes before the secret, matching the order of the two
            // placeholders in the body.
            var stream = StreamOperations.CreateStreamWithSecretData(dataString, exchangeToken, secret);

            return Task.Factory.StartNewTCS<FacebookToken>(tcs =>
            {
                req.SetStreamBody(stream).ContinueWithTCS(tcs, () =>
                {
                    req.GetQueryResponse().ContinueWithTCS(tcs, query =>
                    {
                        FacebookToken ret = new FacebookToken { accessToken = MelveRix.ToMelveRix(query["access_token"]), expires = Convert.ToInt32(query["expires"]) };
                        tcs.TrySetResult(ret);
                    });
                });
            });
        }
    }
}
