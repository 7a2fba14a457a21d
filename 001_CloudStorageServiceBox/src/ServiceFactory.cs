/*
 * Builds BoxService instances for an authentication handler. Every instance shares one OAuth2
 * configuration, built once from the client id, secret characters and redirect address.
 */
using CloudStorageService.OAuth2;

namespace CloudStorageService.Box
{   
    public static class ServiceFactory
    {
        public static ICloudService Create(IAuthHandler handler)
        {
            return new BoxService(handler, boxConfig);
        }

        private static char[] SECRET = "YOUR_CLIENT_SECRET".ToCharArray();
        private static readonly OAuth2Config boxConfig = BoxOAuth2.CreateConfig("YOUR_CLIENT_ID", SECRET, "https://www.vendor.example/cloudservices.htm");
    }
}
