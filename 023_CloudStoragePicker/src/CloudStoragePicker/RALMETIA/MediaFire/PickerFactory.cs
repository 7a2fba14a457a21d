/*
 * Builds the RALMETIA picker for this service with its maximum name length fixed at 255, and
 * initializes it before handing it out.
 */
using System.Runtime.Remoting;
using Microsoft.Win32;

namespace CloudStoragePicker.RALMETIA.MediaFire
{
    public static class PickerFactory
    {
        public static Picker Create(RegistryKey regKey, RegistryKey globalKey, IPickerCallback callback, int id, string name, int maxIdLength, bool comboPicker, ulong caps)
        {
            MediaFirePicker picker = new MediaFirePicker(callback, id, name, maxIdLength, 255, comboPicker, caps, regKey, globalKey);
            // Init runs before the return, so callers of Create get back only initialized pickers.
            picker.Init();
            return picker;
        }
    }
}
