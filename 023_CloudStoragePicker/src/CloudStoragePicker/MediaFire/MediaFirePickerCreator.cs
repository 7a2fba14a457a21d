/*
 * Gives the base creator this picker's fixed name, description resources and icon, and builds a
 * MediaFirePicker from those stored values for the registry key it is given.
 */
using System.Runtime.Remoting;
using Microsoft.Win32;

namespace CloudStoragePicker.MediaFire
{
    public class MediaFirePickerCreator : PickerCreator
    {
        public MediaFirePickerCreator(RegistryKey authRootKey, int id, int maxIdLength, ulong caps)
            : base(authRootKey, id, "MEDIAFIRE", maxIdLength, caps, Resources.MEDIAFIRE_SHORT_DESC, Resources.MEDIAFIRE_LONG_DESC, Resources.MEDIAFIRE_ICO, false)
        {
        }

        protected override Picker Create(RegistryKey regKey)
        {
            return new MediaFirePicker(_id, _name, _maxIdLength, _caps, _shortDesc, _longDesc, _icon, regKey);
        }
    }
}
