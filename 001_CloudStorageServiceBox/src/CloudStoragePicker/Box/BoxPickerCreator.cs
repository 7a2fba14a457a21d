using System.Drawing;
using Microsoft.Win32;

namespace CloudStoragePicker.Box
{
    /// <summary>
    /// Registers Box under the name "BOX"; its accounts sign in through the browser.
    /// </summary>
    public class BoxPickerCreator : PickerCreator
    {
        public BoxPickerCreator(RegistryKey authRootKey, int id, int maxIdLength, ulong caps)
            : base(authRootKey, id, "BOX", maxIdLength, caps, "Box", "Files in your Box account", (Icon)SystemIcons.Application.Clone())
        {
        }

        protected override Picker Create(RegistryKey regKey)
        {
            return new ServicePicker(_id, _name, _maxIdLength, _caps, PickerType.Box, _shortDesc, _longDesc, _icon, regKey, CloudStorageService.Box.ServiceFactory.Create);
        }
    }
}
