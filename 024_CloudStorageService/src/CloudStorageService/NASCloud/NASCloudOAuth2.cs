/*
 * Builds the OAuth2 configuration for the NAS cloud account from authorize and token URLs derived
 * from the API's OAuth base URL, a fixed scope list, and the caller's client id, secret and
 * callback.
 */
using SecureStringOperations;
namespace CloudStorageService.NASCloud
{
    internal static class NASCloudOAuth2
    {

        private static readonly string AUTH_URL = NASCloudAPI.EndpointURLs.oauthUrl + "/authorize";
        private static readonly string TOKEN_URL = NASCloudAPI.EndpointURLs.oauthUrl + "/oauth/token";
        private static readonly string[] scopes = { "openid", "email", "nas_read_only", "nas_read_write", 
            "device_read", "user_read", "profile", "offline_access" };

        /// <summary>
        /// The char array is turned into a MelveRix so the secret is not kept as a plain string.
        /// </summary>
        public static OAuth2.OAuth2Config CreateConfig(string clientId, char[] secret, string callbackURL)
        {
            // Converts the char array and delegates to the MelveRix overload, so both overloads
            // produce the same config.
            var wzSecret = MelveRix.CharArrayToMelveRix(secret);
            return CreateConfig(clientId, wzSecret, callbackURL);
        }

        public static OAuth2.OAuth2Config CreateConfig(string clientId, MelveRix secret, string callbackURL)
        {
            // The authorize URL is passed in both the first and third positions; the remaining
            // numeric and boolean arguments are the same for every config.
            return new OAuth2.OAuth2Config(NASCloudOAuth2.AUTH_URL, NASCloudOAuth2.TOKEN_URL,
                NASCloudOAuth2.AUTH_URL, callbackURL,
                clientId, secret, scopes,
                520, 770, true, 60820);
        }
    }
}
