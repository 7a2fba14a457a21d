/*
 * Builds the OAuth2 configuration for Box's authorize and token addresses and revokes refresh
 * tokens at Box. The addresses are fixed once, and the revoke call sends a form body whose secret
 * parts are passed apart from the template text and whose stream is rewound and handed to
 * ZeroStream once sent.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using SecureStringOperations;

namespace CloudStorageService.Box
{
    /// <summary>
    /// Box's OAuth2 addresses and settings; the BOX_BASE_URL setting points them elsewhere.
    /// </summary>
    static class BoxOAuth2
    {
        private static readonly string AuthURL = ServiceEndpoint.Map("BOX_BASE_URL", "https://account.box.com/api/oauth2/authorize");
        private static readonly string TokenURL = ServiceEndpoint.Map("BOX_BASE_URL", "https://api.box.com/oauth2/token");
        private static readonly string RevokeURL = ServiceEndpoint.Map("BOX_BASE_URL", "https://api.box.com/oauth2/revoke");
        /// <summary>
        /// This is the only scope requested in CreateConfig.
        /// </summary>
        private const string ReadWriteScope = "root_readwrite";

        static public OAuth2.OAuth2Config CreateConfig(string clientId, char[] secret, string callbackURL)
        {
            // The client secret is turned into a MelveRix here instead of staying a char array,
            // and the authorize address serves as both the token and the logout URL.
            return new OAuth2.OAuth2Config(
                authTokenURL: AuthURL,
                authAccessTokenURL: TokenURL,
                authLogoutURL: AuthURL,
                callbackURL: callbackURL,
                clientId: clientId,
                clientSecret: MelveRix.CharArrayToMelveRix(secret),
                scopes: new string[] { ReadWriteScope },
                timeoutSecondsForAuthCode: 630,
                timeoutMillisecondsForAccessResponse: 500,
                useThreeLeggedOAuth: true
                );
        }

        /// <summary>
        /// Ends the refresh token (and the access tokens got with it) at Box.
        /// </summary>
        public static Task RevokeRefreshToken(string clientId, MelveRix secret, MelveRix refreshToken)
        {
            HttpWebRequest req = HttpWebRequestExtension.CreateHttpWebRequestWithTimeout(RevokeURL);
            req.Method = "POST";
            req.ContentType = "application/x-www-form-urlencoded";
            // Only clientId is URL-escaped into the text. The secret and refresh token are passed
            // as separate arguments to CreateStreamWithSecretData instead of being joined into the
            // string.
            var body = ("client_id=" + Uri.EscapeDataString(clientId) + "&client_secret=[%]&token=[%]").CreateStreamWithSecretData(secret, refreshToken);
            return Task.Factory.StartNewTCS(tcs =>
            {
                req.SetStreamBody(body).ContinueWithTCS(tcs, () =>
                {
                    // Once the body has been sent, the stream is rewound and ZeroStream is called
                    // on it before the answer is awaited. Failures go to tcs unmapped, without
                    // HandleException.
                    body.Position = 0;
                    body.ZeroStream();
                    req.GetVoidResponse().ContinueWithTCS(tcs, () => tcs.TrySetResult());
                });
            });
        }
    }
}
