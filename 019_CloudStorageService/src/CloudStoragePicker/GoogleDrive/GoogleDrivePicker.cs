/*
 * Registers Google Drive as a cloud picker. GoogleDrivePickerCreator passes the fixed name
 * "GOOGLEDRIVE" and the resource texts and icon to its base, and Create builds a GoogleDrivePicker
 * bound to the given registry key. The picker hands service creation to ServiceFactory.
 */
using Microsoft.Win32;
using CloudStorageService;
using CloudStorageService.GoogleDrive;
using CloudStoragePicker.GoogleDrive;
using System.Drawing;

namespace CloudStoragePicker.GoogleDrive
{
    class GoogleDrivePicker : Picker
    {
        public GoogleDrivePicker(int id, string name, int maxIdLength, ulong caps, string shortDesc, string longDesc, Icon icon, RegistryKey regKey)
            : base(id, name, maxIdLength, caps, PickerType.Cloud, shortDesc, longDesc, icon, regKey, false)
        {

        }

        protected override ICloudService CreateService(IAuthHandler handler)
        {
            return ServiceFactory.Create(handler);
        }
    }

    public class GoogleDrivePickerCreator : PickerCreator
    {
        public GoogleDrivePickerCreator(RegistryKey authRootKey, int id, int maxIdLength, ulong caps)
            : base(authRootKey, id, "GOOGLEDRIVE", maxIdLength, caps, Resources.GOOGLEDRIVE_SHORT_DESC, Resources.GOOGLEDRIVE_LONG_DESC, Resources.GOOGLEDRIVE_ICO, false)
        {

        }

        protected override Picker Create(RegistryKey regKey)
        {
            return new GoogleDrivePicker(_id, _name, _maxIdLength, _caps, _shortDesc, _longDesc, _icon, regKey);
        }

        /// <summary>
        /// Delegates to GoogleDriveLocalCache. It returns true only when the sync client's registry
        /// path, both of its database files, and a stored email and root path are all found.
        /// </summary>
        public override bool DetectLocalCacheEnable()
        {
            return GoogleDriveLocalCache.DetectLocalCacheEnable();
        }
    }
}
