/*
 * Public entry point: each Create call wraps the given auth handler in a new NASCloudService, and
 * all of them share one OAuth2 config built once from the static fields below.
 */
using CloudStorageService.OAuth2;
using SecureStringOperations;

namespace CloudStorageService.NASCloud
{
    public static class ServiceFactory
    {
        private const string CLIENT_ID = "YOUR_CLIENT_ID";
        private const string CALLBACK_URL = "https://www.callback-host.example/cloudservices.htm";
        // spell out client secret to avoid plain text in the build folder.
        private static char[] SECRET = new 
            char[]{ 'Y','O','U','R','_','C','L','I','E','N','T','_','S','E','C','R','E','T' };
        /// <summary>
        /// Must stay below SECRET, because static initializers run in textual order.
        /// </summary>
        private static OAuth2Config AUTH_CONFIG = NASCloudOAuth2.CreateConfig(CLIENT_ID, SECRET, CALLBACK_URL);

        public static ICloudService Create(IAuthHandler handler)
        {
            return new NASCloudService(handler, AUTH_CONFIG);
        }
    }
}
