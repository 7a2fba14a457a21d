/*
 * Builds the variant of the Google Drive picker that takes a callback, a global registry key and a
 * combo-picker flag. It reuses the resource strings and icon of the other Google Drive picker.
 */
using Microsoft.Win32;
using CloudStorageService;
using CloudStorageService.GoogleDrive;

namespace CloudStoragePicker.RALMETIA.GoogleDrive
{
    class GoogleDrivePicker : Picker
    {
        public GoogleDrivePicker(IPickerCallback callback, int id, string name, int maxIdLength, int maxNameLength, bool comboPicker, ulong caps, RegistryKey regKey, RegistryKey globalKey)
            : base(callback, id, name, maxIdLength, maxNameLength, comboPicker, caps, PickerType.Cloud, CloudStoragePicker.GoogleDrive.Resources.GOOGLEDRIVE_SHORT_DESC, CloudStoragePicker.GoogleDrive.Resources.GOOGLEDRIVE_LONG_DESC, CloudStoragePicker.GoogleDrive.Resources.GOOGLEDRIVE_ICO, regKey, globalKey, false, false)
        {

        }

        protected override ICloudService CreateService(IAuthHandler handler)
        {
            return ServiceFactory.Create(handler);
        }
    }

    public static class PickerFactory
    {
        public static Picker Create(RegistryKey regKey, RegistryKey globalKey, IPickerCallback callback, int id, string name, int maxIdLength, bool comboPicker, ulong caps)
        {
            // Passes int.MaxValue as the maximum name length. Init runs before the picker is
            // returned, so callers always receive an initialized instance.
            GoogleDrivePicker picker = new GoogleDrivePicker(callback, id, name, maxIdLength, int.MaxValue, comboPicker, caps, regKey, globalKey);
            picker.Init();
            return picker;
        }
    }
}
