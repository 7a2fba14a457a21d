using System.Drawing;
using Microsoft.Win32;

namespace CloudStoragePicker.OneDrive
{
    /// <summary>
    /// Registers OneDrive under the name "ONEDRIVE"; its accounts sign in through the browser.
    /// </summary>
    public class OneDrivePickerCreator : PickerCreator
    {
        public OneDrivePickerCreator(RegistryKey authRootKey, int id, int maxIdLength, ulong caps)
            : base(authRootKey, id, "ONEDRIVE", maxIdLength, caps, "OneDrive", "Files in your OneDrive", (Icon)SystemIcons.Application.Clone())
        {
        }

        protected override Picker Create(RegistryKey regKey)
        {
            return new ServicePicker(_id, _name, _maxIdLength, _caps, PickerType.OneDrive, _shortDesc, _longDesc, _icon, regKey, CloudStorageService.OneDrive.ServiceFactory.Create);
        }
    }
}
