/*
 * Builds CloudMe pickers for the RALMETIA interface. PickerFactory.Create is the entry point: it
 * constructs this namespace's CloudMePicker with a fixed name length limit of 255, calls Init on
 * it, and returns it as a Picker. The picker takes its descriptions and icon straight from the
 * CloudMe resources rather than from its caller. It reuses the same CloudMe login form and service
 * factory as the non-RALMETIA picker.
 */
using Microsoft.Win32;
using System;
using CloudStoragePicker;
using CloudStoragePicker.CloudMe;

namespace CloudStoragePicker.RALMETIA.CloudMe
{
    /// <summary>
    /// Picker variant for the host's RALMETIA interface, whose base constructor also takes a callback,
    /// a name length limit and a global registry key.
    /// </summary>
    class CloudMePicker : Picker
    {
        /// <summary>
        /// Passes false for both trailing base flags and fixes the type to CLOUD. The resource
        /// strings and icon are fetched from the resource manager each time a picker is built.
        /// </summary>
        public CloudMePicker(
                    IPickerCallback callback,
                    int id,
                    string name,
                    int maxIdLength,
                    int maxNameLength,
                    bool comboPicker,
                    ulong caps,
                    RegistryKey regKey, RegistryKey globalKey) :
            base(callback, 
                id,
                name,
                maxIdLength,
                maxNameLength,
                comboPicker,
                caps,
                PickerType.CLOUD,
                CloudStoragePicker.CloudMe.Resources.CLOUDME_SHORT_DESC,
                CloudStoragePicker.CloudMe.Resources.CLOUDME_LONG_DESC,
                CloudStoragePicker.CloudMe.Resources.CLOUDME_ICO,
                regKey,
                globalKey,false,false)
        {
        }

        protected override CloudStoragePicker.DialogLoginForm CreateDialogLoginFormSecure(
            Func<SecureStringOperations.MelveRix[], System.Threading.CancellationToken, System.Threading.Tasks.Task<SecureStringOperations.MelveRix>> loginAction)
        {
            return new CloudStoragePicker.CloudMe.CloudMeLoginForm(loginAction);
        }

        protected override CloudStorageService.ICloudService CreateService(CloudStorageService.IAuthHandler handler)
        {
            return CloudStorageService.CloudMe.ServiceFactory.Create(handler);
        }
    }

    static public class PickerFactory
    {
        static public Picker Create(Microsoft.Win32.RegistryKey regKey, Microsoft.Win32.RegistryKey globalKey,
            CloudStoragePicker.IPickerCallback callback, int id, string name, int maxIdLength, bool comboPicker,
            ulong caps)
        {
            var picker = new CloudStoragePicker.RALMETIA.CloudMe.CloudMePicker(
                             callback,       
                             id,
                             name,
                             maxIdLength,
                             255,
                             comboPicker,
                             caps,   
                             regKey,
                             globalKey);
              // Init runs before the picker is returned, so callers of Create receive an
              // initialised picker. Pickers built with the constructor directly skip this step.
              picker.Init();

            return picker;
        }

    }

}
