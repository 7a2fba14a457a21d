/*
 * A picker variant that also takes a callback, a maximum name length, a combo flag and a global
 * registry key. It reuses the login form and the service factory of the other MediaFirePicker, so
 * both variants show the same dialog and reach the same service.
 */
using System;
using System.Runtime.Remoting;
using System.Threading;
using System.Threading.Tasks;
using CloudStorageService;
using CloudStoragePicker.RALMETIA;
using Microsoft.Win32;

namespace CloudStoragePicker.RALMETIA.MediaFire
{
    class MediaFirePicker : Picker
    {
        /// <summary>
        /// The descriptions and icon are taken from the CloudStoragePicker.MediaFire resources
        /// rather than passed in, and the two trailing false flags go to the base unchanged.
        /// </summary>
        public MediaFirePicker(IPickerCallback callback, int id, string name, int maxIdLength, int maxNameLength, bool comboPicker, ulong caps, RegistryKey regKey, RegistryKey globalKey)
            : base(callback, id, name, maxIdLength, maxNameLength, comboPicker, caps, PickerType.Internal, 
                   CloudStoragePicker.MediaFire.Resources.MEDIAFIRE_SHORT_DESC, CloudStoragePicker.MediaFire.Resources.MEDIAFIRE_LONG_DESC, CloudStoragePicker.MediaFire.Resources.MEDIAFIRE_ICO, regKey, globalKey, false, false)
        {
        }

        /// <summary>
        /// The form type comes from the other namespace, so a change to that dialog affects both
        /// picker variants.
        /// </summary>
        protected override CloudStoragePicker.DialogLoginForm CreateDialogLoginFormSecure(Func<SecureStringOperations.MelveRix[], CancellationToken, Task<SecureStringOperations.MelveRix>> loginAction)
        {
            return new CloudStoragePicker.MediaFire.MediaFireLoginForm(loginAction);
        }

        protected override ICloudService CreateService(IAuthHandler handler)
        {
            return CloudStorageService.MediaFire.ServiceFactory.Create(handler);
        }
    }
}
