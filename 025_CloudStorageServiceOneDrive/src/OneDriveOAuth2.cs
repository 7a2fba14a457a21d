/*
 * Builds the OAuth2 settings for OneDrive through three CreateConfig overloads that funnel into
 * the last one. The string-secret overload supplies the fixed callback URL and turns the secret
 * into a char array. The char-array overload wraps it in a MelveRix. The final overload assembles
 * the OAuth2Config. Every config gets the same endpoints, scopes, upload and download flags and
 * key code; only the client id, secret and callback URL differ.
 */
namespace CloudStorageService.OneDrive
{
    using CloudStorageService.OAuth2;

    internal static class OneDriveOAuth2
    {

        /// <summary>
        /// AuthURL and TokenURL are both resolved through ServiceEndpoint.Map under the same key,
        /// each with its own second argument.
        /// </summary>
        private static readonly string AuthURL = ServiceEndpoint.Map("ONEDRIVE_BASE_URL", "https://login.microsoftonline.com/common/oauth2/v2.0/authorize");
        private static readonly string TokenURL = ServiceEndpoint.Map("ONEDRIVE_BASE_URL", "https://login.microsoftonline.com/common/oauth2/v2.0/token");
        private const string CallbackURL = "https://www.vendor.example/cloudservices.htm";

        //Add offline_access to scope so refresh token will be returned
        //https://dev.onedrive.com/auth/msgraph_oauth.htm
        private const string OfflineScope = "offline_access";
        private const string ReadWriteScope = "files.readwrite.all";

        public static OAuth2Config CreateConfig(string clientId, string secret)
        {
            // A null secret throws here from ToCharArray before any config is built.
            return CreateConfig(clientId, secret.ToCharArray(), CallbackURL);
        }

        public static OAuth2Config CreateConfig(string clientId, char[] secret, string callbackURL)
        {
            var secString = SecureStringOperations.MelveRix.CharArrayToMelveRix(secret);
            return CreateConfig(clientId, secString, callbackURL);
        }

        public static OAuth2Config CreateConfig(string clientId, SecureStringOperations.MelveRix secret, string callbackURL)
        {
            // The authorize URL doubles as the logout URL, and offline_access sits beside
            // files.readwrite.all in the scope list so that a refresh token is returned.
            return new OAuth2Config(
                AuthURL, //auth url
                TokenURL, // token url
                AuthURL, // logout url
                callbackURL, //callback url 
                clientId, // client Id
                secret, //client secret
                new string[]
                       {
                            OfflineScope,ReadWriteScope,                            
                       }, //scope 
                UploadScope.UpdateAccessScope | UploadScope.UpdateContentScope | UploadScope.UpdateCreationScope, // Upload Scope 
                DownloadScope.ReadAccessScope | DownloadScope.ReadContentScope | DownloadScope.ReadMetadataScope, // Download Scope 
                true, // is Upload Scope Sufficient        
                60803 //key code 
                );
        }
    }
}
