/*
 * Holds the string keys passed to device manager property lookups. Root listing uses the
 * mass-storage key.
 */
namespace CloudStorageService.LocalPortableDevice
{
    class PortableDeviceProperty
    {
        internal static string PORTABLE_DEVICE_IS_MASS_STORAGE = "PortableDeviceIsMassStorage";
        internal static string WPD_OBJECT_FORMAT_PROPERTIES_ONLY = "PROPERTIESONLY";
    }
}
