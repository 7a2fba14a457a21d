/*
 * Creates the CloudMe service object for a given authentication handler.
 */
namespace CloudStorageService.CloudMe
{
    public static class ServiceFactory
    {
        public static ICloudService Create(IAuthHandler authHandler)
        {
            return new CloudMeService(authHandler);
        }
    }
}
