/*
 * Creates a Google Drive service, choosing between two OAuth2 client configurations by the sign-in
 * modes the caller's auth handler supports.
 */
using CloudStorageService.OAuth2;

namespace CloudStorageService.GoogleDrive
{
    public static class ServiceFactory
    {
        private static char[] SECRET1 = "YOUR_CLIENT_SECRET_1".ToCharArray();

        private static char[] SECRET2 = "YOUR_CLIENT_SECRET_2".ToCharArray();

        private static readonly OAuth2Config googleDriveConfig = GoogleDriveOAuth2.CreateConfig(
            "YOUR_CLIENT_ID_1.apps.googleusercontent.com",
            SECRET1,
            "https://www.vendor.example/cloudservices.htm");

        private static readonly OAuth2Config googleDriveConfig2 = GoogleDriveOAuth2.CreateConfig(
            "YOUR_CLIENT_ID_2.apps.googleusercontent.com",
            SECRET2,
            "https://www.vendor.example/cloudservices.htm");

        /// <summary>
        /// Uses the first configuration when the handler supports an external browser, or supports
        /// both broker redirect and embedded browser. A handler offering only EmbeddedBrowser gets
        /// the second configuration.
        /// </summary>
        public static ICloudService Create(IAuthHandler handler)
        {
            if ((handler.SupportedWebAuthenticationMode & WebAuthenticationMode.ExternalBrowser) != WebAuthenticationMode.None
              || (handler.SupportedWebAuthenticationMode & (WebAuthenticationMode.AuthenticationBrokerRedirect | WebAuthenticationMode.EmbeddedBrowser)) == (WebAuthenticationMode.AuthenticationBrokerRedirect | WebAuthenticationMode.EmbeddedBrowser))
            {
                return new GoogleDriveService(handler, googleDriveConfig);
            }
            return new GoogleDriveService(handler, googleDriveConfig2);
        }
    }
}
