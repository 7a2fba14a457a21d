/*
 * Creates the FTP-backed cloud service from the supplied authentication handler.
 */
namespace CloudStorageService.FTP
{
    public static class ServiceFactory
    {
        public static ICloudService Create(IAuthHandler handler)
        {
            return new FTPService(handler);
        }
    }
}
