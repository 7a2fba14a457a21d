using System;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using CloudStorageService;
using CloudStoragePicker.PickerEntry;
using Microsoft.Win32;
using SecureStringOperations;

namespace CloudStoragePicker.ZenlaRo
{
    /// <summary>
    /// Picker of a ZenlaRo account. The sign-in tells the server the application's language,
    /// version, registration type and source, which the host keeps in the account's key (the
    /// values the service sends by default where the host keeps none).
    /// </summary>
    class ZenlaRoPicker : Picker
    {
        public ZenlaRoPicker(int id, string name, int maxIdLength, ulong caps, string shortDesc, string longDesc, Icon icon, RegistryKey regKey)
            : base(id, name, maxIdLength, caps, PickerType.Cloud, shortDesc, longDesc, icon, regKey, true)
        {
        }

        string HostValue(string name, string defaultValue)
        {
            return _regKey.GetValue(name) as string ?? defaultValue;
        }

        protected override DialogLoginForm CreateDialogLoginFormSecure(Func<MelveRix[], CancellationToken, Task<MelveRix>> loginAction)
        {
            return new ZenlaRoLoginForm(loginAction, HostValue("Language", "EN"), HostValue("Version", "18.5.0.100851"), HostValue("RegType", "PRO"), HostValue("Src", "ZenlaroV3"));
        }

        protected override ICloudService CreateService(IAuthHandler handler)
        {
            return CloudStorageService.ZenlaRo.ServiceFactory.Create(handler);
        }

        /// <summary>
        /// The service answers the account's folder as Documents (or Other), not as Root: without
        /// a folder the account's root is that one.
        /// </summary>
        public override BaseRootPickerFolder CreateRootFolder(ICloudFolder cloudFolder, IPickerFolder parent, string sortIndex, IconImages iconImages, bool forcedExpanded = false)
        {
            return base.CreateRootFolder(cloudFolder ?? Service.GetKnownFolder(KnownFolderKey.Documents).Result, parent, sortIndex, iconImages, forcedExpanded);
        }
    }
}
