/*
 * Builds SFTP pickers. SFTPPickerCreator hands the fixed name "SFTP" and the SFTP description and
 * icon resources to its base, then Create combines those stored values with a registry key to
 * construct an SFTPPicker. The picker registers as a NetShare type, uses an FTP login form for
 * credentials and passes its auth handler to ServiceFactory.
 */
using CloudStorageService;
using CloudStorageService.SFTP;
using Microsoft.Win32;
using System;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;

namespace CloudStoragePicker.SFTP
{
	internal class SFTPPicker : Picker
	{
		//PUBLIC METHODS
		public SFTPPicker(
				int id,
				string name,
				int maxIdLength,
				ulong caps,
				string shortDesc,
				string longDesc,
				Icon icon,
				RegistryKey regKey
			) : base(
					id,
					name,
					maxIdLength,
					caps,
					PickerType.NetShare,
					shortDesc,
					longDesc,
					icon,
					regKey,
					false
				)
		{ }

		//PROTECTED METHODS
		protected override DialogLoginForm CreateDialogLoginFormSecure(Func<SecureStringOperations.MelveRix[], CancellationToken, Task<SecureStringOperations.MelveRix>> loginAction)
		{
			// The FTP login dialog is reused here, and the login action is passed through to it
			// unchanged.
			return new FTPLoginForm(loginAction);
		}

		protected override ICloudService CreateService(IAuthHandler handler)
		{
			return ServiceFactory.Create(handler);
		}
	}

	public class SFTPPickerCreator : PickerCreator
	{
		//PUBLIC METHODS
		public SFTPPickerCreator(
			RegistryKey authRootKey,
			int id,
			int maxIdLength,
			ulong caps
		) : base(
				authRootKey,
				id,
				"SFTP",
				maxIdLength,
				caps,
				Resources.SFTP_SHORT_DESC,
				Resources.SFTP_LONG_DESC,
				Resources.SFTP_ICO,
				false
			)
		{ }

		//PROTECTED METHODS
		protected override Picker Create(RegistryKey regKey)
		{
			// Every picker from this creator shares the same stored settings, and only the
			// registry key varies per call.
			return new SFTPPicker(
					_id,
					_name,
					_maxIdLength,
					_caps,
					_shortDesc,
					_longDesc,
					_icon,
					regKey
				);
		}
	}
}
