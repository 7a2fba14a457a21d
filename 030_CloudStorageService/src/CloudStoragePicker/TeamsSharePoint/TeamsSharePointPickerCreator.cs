using System.Drawing;
using Microsoft.Win32;

namespace CloudStoragePicker.TeamsSharePoint
{
    /// <summary>
    /// Registers the Teams channel files under the name "TEAMSSHAREPOINT"; its accounts sign in
    /// through the browser.
    /// </summary>
    public class TeamsSharePointPickerCreator : PickerCreator
    {
        public TeamsSharePointPickerCreator(RegistryKey authRootKey, int id, int maxIdLength, ulong caps)
            : base(authRootKey, id, "TEAMSSHAREPOINT", maxIdLength, caps, "Teams", "Files of your Microsoft Teams channels", (Icon)SystemIcons.Application.Clone())
        {
        }

        protected override Picker Create(RegistryKey regKey)
        {
            return new ServicePicker(_id, _name, _maxIdLength, _caps, PickerType.Cloud, _shortDesc, _longDesc, _icon, regKey, CloudStorageService.TeamsSharePoint.ServiceFactory.Create);
        }
    }
}
