/*
 * Creates OneDrive services that all share one OAuth2 configuration, built once when the class is
 * first used.
 */
namespace CloudStorageService.OneDrive
{
    public static class ServiceFactory
    {
        static char[] SECRET = "YOUR_CLIENT_SECRET".ToCharArray();

        static readonly OAuth2.OAuth2Config OneDriveConfig = OneDriveOAuth2.CreateConfig("YOUR_CLIENT_ID", SECRET, "https://www.vendor.example/cloudservices.htm");

        public static ICloudService Create(IAuthHandler handler)
        {
            // Each call returns a new service with its own handler.
            return new OneDriveService(handler, OneDriveConfig);
        }
    }
}
