/*
 * Hands out the ZenlaRo cloud service built around the given auth handler.
 */
namespace CloudStorageService.ZenlaRo
{
    public static class ServiceFactory
    {
        public static ICloudService Create(IAuthHandler authHandler)
        {
            return new ZenlaRoService(authHandler);
        }
    }
}
