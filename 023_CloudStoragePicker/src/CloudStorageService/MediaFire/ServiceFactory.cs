/*
 * Builds the MediaFire service for the given auth handler, using a config made from this class's
 * application id and key.
 */
namespace CloudStorageService.MediaFire
{
    public static class ServiceFactory
    {
        const string ApplicationId = "YOUR_APPLICATION_ID";
        const string APIKey = "YOUR_API_KEY";

        public static ICloudService Create(IAuthHandler authHandler)
        {
            return new MediaFireService(authHandler, MediaFireService.CreateConfig(ApplicationId, APIKey));
        }
    }
}
