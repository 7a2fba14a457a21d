using System.Drawing;
using Microsoft.Win32;

namespace CloudStoragePicker.FTP
{
    /// <summary>
    /// Registers FTP under the name "FTP", a network share as SFTP is; its accounts sign in
    /// through the FTP login form, which offers FTP's port.
    /// </summary>
    public class FTPPickerCreator : PickerCreator
    {
        const int FtpPort = 21;

        public FTPPickerCreator(RegistryKey authRootKey, int id, int maxIdLength, ulong caps)
            : base(authRootKey, id, "FTP", maxIdLength, caps, "FTP", "Files on an FTP server", (Icon)SystemIcons.Application.Clone())
        {
        }

        protected override Picker Create(RegistryKey regKey)
        {
            return new ServicePicker(_id, _name, _maxIdLength, _caps, PickerType.NetShare, _shortDesc, _longDesc, _icon, regKey, CloudStorageService.FTP.ServiceFactory.Create,
                loginAction => new FTPLoginForm(loginAction, FtpPort));
        }
    }
}
