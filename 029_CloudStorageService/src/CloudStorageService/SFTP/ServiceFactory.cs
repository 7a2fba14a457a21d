/*
 * Creates the SFTP cloud service from the given authentication handler.
 */
using CloudStorageService;

namespace CloudStorageService.SFTP
{
	public static class ServiceFactory
	{
		public static ICloudService Create(IAuthHandler handler)
		{
			return new SFTPService(handler);
		}
	}
}
