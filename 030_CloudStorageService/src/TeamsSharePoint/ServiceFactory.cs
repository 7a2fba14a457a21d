/*
 * Builds Teams/SharePoint cloud services: one OAuth2 configuration is created once from the fixed
 * client id, secret and callback URL, and every service that Create returns shares it with the
 * caller's auth handler.
 */
using CloudStorageService.OAuth2;

namespace CloudStorageService.TeamsSharePoint
{
    public static class ServiceFactory
    {
        private const string CLIENT_ID = "YOUR_CLIENT_ID";
        private const string CALLBACK_URL = "https://www.app.example/cloudservices.htm";
        private static char[] SECRET = "YOUR_CLIENT_SECRET".ToCharArray();
        private static readonly OAuth2Config AUTH_CONFIG = TeamsSharePointOAuth2.CreateConfig(CLIENT_ID,SECRET, CALLBACK_URL);

        public static ICloudService Create(IAuthHandler handler)
        {
            return new TeamsSharePointService(handler, AUTH_CONFIG);
        }
    }
}
