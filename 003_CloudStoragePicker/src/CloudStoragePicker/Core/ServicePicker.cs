using System;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using CloudStorageService;
using Microsoft.Win32;
using SecureStringOperations;

namespace CloudStoragePicker
{
    /// <summary>
    /// The picker of a provider whose picker adds nothing to its service: the service comes from
    /// the provider's ServiceFactory and signs in as the service does, through the browser or
    /// through the credential dialog given.
    /// </summary>
    class ServicePicker : Picker
    {
        readonly Func<IAuthHandler, ICloudService> _createService;
        readonly Func<Func<MelveRix[], CancellationToken, Task<MelveRix>>, DialogLoginForm> _createLoginForm;

        public ServicePicker(int id, string name, int maxIdLength, ulong caps, PickerType type, string shortDesc, string longDesc, Icon icon, RegistryKey regKey,
            Func<IAuthHandler, ICloudService> createService, Func<Func<MelveRix[], CancellationToken, Task<MelveRix>>, DialogLoginForm> createLoginForm = null)
            : base(id, name, maxIdLength, caps, type, shortDesc, longDesc, icon, regKey)
        {
            _createService = createService;
            _createLoginForm = createLoginForm;
        }

        protected override ICloudService CreateService(IAuthHandler handler)
        {
            return _createService(handler);
        }

        protected override DialogLoginForm CreateDialogLoginFormSecure(Func<MelveRix[], CancellationToken, Task<MelveRix>> loginAction)
        {
            return _createLoginForm == null ? null : _createLoginForm(loginAction);
        }
    }
}
