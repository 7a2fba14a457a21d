/*
 * Sets up the portable device source as a picker under RALMETIA. PickerFactory builds the picker
 * and initializes it before returning it. The picker gets its service from ServiceFactory and
 * builds its entries from the RALMETIA entry classes declared further down. A root entry receives
 * a freshly registered icon index and the service index, and it creates drive entries as its
 * children. Other folders come from CreatePickerFolder as plain entries. None of these entries can
 * be pinned.
 */
using Microsoft.Win32;
using CloudStorageService;

using IOPath = System.IO.Path;

namespace CloudStoragePicker.RALMETIA
{
    using PickerEntry;
    using PickerUI;
    using CloudStorageService.LocalPortableDevice;

    namespace LocalPortableDevice
    {
        internal class LocalPortableDevicePicker : Picker
        {
            /// <summary>
            /// maxNameLength is taken from the caller; PickerFactory always passes int.MaxValue
            /// here. The type, descriptions and icon are fixed portable device resources.
            /// </summary>
            public LocalPortableDevicePicker(IPickerCallback callback, int id, string name,
                int maxIdLength, int maxNameLength, bool comboPicker, ulong caps,
                RegistryKey regKey, RegistryKey globalKey)
                : base(callback, id, name, maxIdLength, maxNameLength, comboPicker, caps, 
				PickerType.PortableDevice, CloudStoragePicker.LocalPortableDevice.Resources.PORTABLE_DEVICE_SHORT_DESC, CloudStoragePicker.LocalPortableDevice.Resources.PORTABLE_DEVICE_LONG_DESC, CloudStoragePicker.LocalPortableDevice.Resources.phone, regKey, globalKey, 
                        false, true)
            { }

            public override BaseRootPickerFolder CreateRootFolder(int serviceIndex, ICloudFolder cloudFolder, IPickerFolder parent, string sortIndex, IconImages iconImages, bool forcedExpanded = false)
            {
                // The picker's Icon is registered with the supplied icon set each time a root is
                // built. The index returned by that call is passed to the root.
                var imageIndex = iconImages.RegisterCustomIcon(Icon);
                // Inside this namespace, PickerEntry resolves to the RALMETIA entries, which is
                // why this constructor accepts serviceIndex. ShortDesc becomes the service name
                // that the root later hands to each drive child.
                return new PickerEntry.LocalPortableDeviceRootPickerFolder(Service, serviceIndex,this, cloudFolder, this.ShortDesc, parent, iconImages, imageIndex, HighPriority);
            }

            public override BasePickerFolder CreatePickerFolder(ICloudFolder cloudFolder, IPickerFolder parent, IconImages iconImages)
            {
                // Folders built here use the plain entry type, so they keep the default sort group
                // and do not join the Drive group.
                return new PickerEntry.LocalPortableDevicePickerFolder(ShortDesc, this, cloudFolder, parent, iconImages);
            }

            protected override ICloudService CreateService(IAuthHandler handler)
            {
                // The handler argument is not used; the service is created without any
                // authentication input.
                return ServiceFactory.Create();
            }

            public override bool IsForEvalPro => true;
        }

        public static class PickerFactory
		{
			static public Picker Create(RegistryKey regKey, RegistryKey globalKey, IPickerCallback callback, int id, string name, int maxIdLength, bool comboPicker, ulong caps)
            {
                // Callers choose only the id length limit, because the name length limit is fixed
                // at int.MaxValue.
                var picker = new LocalPortableDevicePicker(callback, id, name, maxIdLength, int.MaxValue, comboPicker, caps, regKey, globalKey);
                // Init is called before the picker leaves the factory, so callers never get an
                // uninitialized instance.
                picker.Init();
                return picker;
            }
        }
    }
}

namespace CloudStoragePicker.RALMETIA
{
    namespace PickerEntry
    {
        /// <summary>
        /// Same as the root entry outside RALMETIA, but it also passes the service index through to the
        /// base.
        /// </summary>
        internal sealed class LocalPortableDeviceRootPickerFolder : CloudRootPickerFolder
        {
            public LocalPortableDeviceRootPickerFolder(ICloudService service, int serviceIndex, Picker picker, ICloudFolder cloudFolder, string serviceName, IPickerFolder parent, IconImages iconImages, int imageIndex, bool highPriority) :
				base(service, serviceIndex, picker, cloudFolder, serviceName, parent, iconImages, imageIndex, highPriority)
            {
            }

            public override bool CanbePin => false;

            /// <summary>
            /// Children of the root are drive entries that share its service name, picker and icon
            /// set.
            /// </summary>
            public override IPickerFolder CreateChildPickerFolder(ICloudFolder entry) => new LocalPortableDevicePickerDriveFolder(_serviceName, _picker, entry, this, _iconImages);
        }
        internal class LocalPortableDevicePickerDriveFolder : CloudPickerFolder
        {
            public LocalPortableDevicePickerDriveFolder(string serviceName, Picker picker, ICloudFolder entry, IPickerFolder parent, IconImages iconImages)
                : base(serviceName, picker, entry, parent, iconImages)
            {
            }

            public override bool CanbePin => false;

            /// <summary>
            /// Drive entries sort in the Drive group, apart from plain folders.
            /// </summary>
            public override SortGroup SortGroup => SortGroup.Drive;
        }

        internal class LocalPortableDevicePickerFolder : CloudPickerFolder
        {
            public LocalPortableDevicePickerFolder(string serviceName, Picker picker, ICloudFolder entry, IPickerFolder parent, IconImages iconImages)
                : base(serviceName, picker, entry, parent, iconImages)
            {
            }

            /// <summary>
            /// Pinning stays off for folders at every depth, as it does for roots and drives.
            /// </summary>
            public override bool CanbePin => false;
        }
    }
}
