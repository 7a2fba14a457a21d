/*
 * Adapts the shared Picker base to CloudMe. The constructor passes its arguments straight through,
 * fixing the picker type to CLOUD and the base's final flag to false. The two overrides supply a
 * CloudMe login form that wraps the given login callback, and a CloudMe service bound to the given
 * auth handler.
 */
using CloudStoragePicker;
using CloudStoragePicker.CloudMe;
using CloudStorageService;
using CloudStorageService.CloudMe;
using Microsoft.Win32;
using System;
using System.CodeDom.Compiler;
using System.Drawing;

namespace CloudStoragePicker.CloudMe
{
    class CloudMePicker : Picker
    {
        public CloudMePicker(
            int id,
            string name,
            int maxIdLength,
            ulong caps,
            string shortDesc,
            string longDesc,
            Icon icon,
            RegistryKey regKey) :
          base(id, name, maxIdLength, caps, PickerType.CLOUD, shortDesc, longDesc, icon, regKey, false)
        {
        }

        protected override DialogLoginForm CreateDialogLoginFormSecure(Func<SecureStringOperations.MelveRix[], System.Threading.CancellationToken, System.Threading.Tasks.Task<SecureStringOperations.MelveRix>> loginAction)
        {
            return new CloudMeLoginForm(loginAction);
        }

        protected override ICloudService CreateService(IAuthHandler handler)
        {
            return CloudStorageService.CloudMe.ServiceFactory.Create(handler);
        }
    }
}
