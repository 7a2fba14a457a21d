/*
 * Adapts the base Picker to this storage service by fixing its type as Internal and supplying two
 * factories: one for the login dialog and one for the service object that uses the auth handler.
 */
using System;
using System.Runtime.Remoting;
using System.Threading;
using System.Threading.Tasks;
using CloudStorageService;
using Microsoft.Win32;

namespace CloudStoragePicker.MediaFire
{
    class MediaFirePicker : Picker
    {
        public MediaFirePicker(int id, string name, int maxIdLength, ulong caps, string shortDesc, string longDesc, System.Drawing.Icon icon, RegistryKey regKey)
            : base(id, name, maxIdLength, caps, PickerType.Internal, shortDesc, longDesc, icon, regKey, false)
        {
        }

        /// <summary>
        /// The form gets loginAction and calls it with the [username, password] array once both
        /// fields pass its checks.
        /// </summary>
        protected override DialogLoginForm CreateDialogLoginFormSecure(Func<SecureStringOperations.MelveRix[], CancellationToken, Task<SecureStringOperations.MelveRix>> loginAction)
        {
            return new MediaFireLoginForm(loginAction);
        }

        /// <summary>
        /// Creation is left to the service library's factory, which receives the handler that holds
        /// the stored refresh record and opens the login dialog.
        /// </summary>
        protected override ICloudService CreateService(IAuthHandler handler)
        {
            return CloudStorageService.MediaFire.ServiceFactory.Create(handler);
        }
    }
}
