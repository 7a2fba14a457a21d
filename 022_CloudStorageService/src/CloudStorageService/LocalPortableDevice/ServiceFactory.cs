/*
 * Returns a new LocalPortableDeviceService as the ICloudService on each call.
 */
using System.Windows;

namespace CloudStorageService.LocalPortableDevice
{
    public static class ServiceFactory
    {
        public static ICloudService Create()
        {
            return new LocalPortableDeviceService();
        }
    }
}
