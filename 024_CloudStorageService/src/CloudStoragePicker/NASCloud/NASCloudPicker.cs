/*
 * Plugs a NAS cloud service into the picker framework. The creator fixes the name "NASCLOUD" and
 * takes the texts and icon from resources. Its Create builds one NASCloudPicker per registry key.
 * That picker is typed DAEMON and gets its service by passing the auth handler to ServiceFactory.
 */
using CloudStorageService;
using CloudStorageService.NASCloud;
using Microsoft.Win32;
using System.Drawing;

namespace CloudStoragePicker.NASCloud
{
	internal class NASCloudPicker : Picker
	{
		public NASCloudPicker(int id, string name, int maxIdLength, ulong caps, string shortDesc, string longDesc, Icon icon, RegistryKey regKey)
	: base(id, name, maxIdLength, caps, PickerType.DAEMON, shortDesc, longDesc, icon, regKey)
		{
		}

		protected override ICloudService CreateService(IAuthHandler handler)
		{
			return ServiceFactory.Create(handler);
		}
	}

	public class NASCloudPickerCreator : PickerCreator
	{
		public NASCloudPickerCreator(RegistryKey authRootKey, int id, int maxIdLength, ulong caps)
			: base(authRootKey, id, "NASCLOUD", maxIdLength, caps,
				  Resources.NASCLOUD_SHORT_DESC, Resources.NASCLOUD_LONG_DESC, Resources.NASCLOUD_ICON)
		{
		}
		/// <summary>
		/// Only the registry key varies per picker; all other values come from what this creator
		/// was built with.
		/// </summary>
		protected override Picker Create(RegistryKey regKey)
		{
			return new NASCloudPicker(_id, _name, _maxIdLength, _caps, _shortDesc, _longDesc, _icon, regKey);
		}
	}
}
