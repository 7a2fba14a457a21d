/*
 * Supplies the factory for ZENLARO pickers. The constructor hands the base PickerCreator a fixed
 * name, descriptions and an icon from resources, and a true flag. Create then builds a
 * ZenlaRoPicker from those stored values plus the registry key it is given.
 */
using Microsoft.Win32;
using CloudStoragePicker.Exceptions;
using Microsoft.Win32.SafeHandles;
using ExportCloudStorageType;
using SecureStringOperations;
using System.Security;
using CloudStoragePicker.Win32;
using CloudStorageService;
using CloudStorageService.ZenlaRo;
using CloudStorageService.GoogleDrive;
using System.Security.Principal;
using System.Xml.Serialization;
using Ionic.Zlib;

namespace CloudStoragePicker.ZenlaRo
{
    /// <summary>
    /// Registers the service under the name "ZENLARO", with its descriptions and icon taken from
    /// this project's resources.
    /// </summary>
    public class ZenlaRoPickerCreator : PickerCreator
    {
        public ZenlaRoPickerCreator(RegistryKey authRootKey, int id, int maxIdLength, ulong caps)
  : base(authRootKey, id, "ZENLARO", maxIdLength, caps, Resources.ZENLARO_SHORT_DESC, Resources.ZENLARO_LONG_DESC, Resources.ZENLARO_ICO, true)
        {
        }

        /// <summary>
        /// Called with a registry key, and each call returns a new picker that shares this
        /// creator's id, name, limits, descriptions and icon.
        /// </summary>
        protected override Picker Create(RegistryKey regKey)
        {
            return new ZenlaRoPicker(_id, _name, _maxIdLength, _caps, _shortDesc, _longDesc, _icon, regKey);
        }
    }
}
