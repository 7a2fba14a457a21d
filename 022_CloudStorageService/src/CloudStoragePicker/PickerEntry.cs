/*
 * Builds the picker entries for local portable devices. A root entry produces drive entries as its
 * children, and drive entries sort in the Drive group. A plain folder entry covers the remaining
 * folders. Pinning is switched off on all three entry types.
 */
using Microsoft.Win32;
using CloudStorageService;

using IOPath = System.IO.Path;

namespace CloudStoragePicker
{
    namespace PickerEntry
    {
        /// <summary>
        /// Top of the portable device tree. Each direct child it creates is a drive entry, so the
        /// first level below it is grouped as drives.
        /// </summary>
        internal sealed class LocalPortableDeviceRootPickerFolder : CloudRootPickerFolder
        {
            public LocalPortableDeviceRootPickerFolder(ICloudService service, Picker picker, ICloudFolder cloudFolder, string serviceName, IPickerFolder parent, IconImages iconImages, int imageIndex, bool highPriority) :
				base(service, picker, cloudFolder, serviceName, parent, iconImages, imageIndex, highPriority)
            {
            }

            /// <summary>
            /// Pinning is disabled on the root and also on the drive and folder entries below it.
            /// </summary>
            public override bool CanbePin => false;

            /// <summary>
            /// The child reuses the root's stored service name, picker and icon set, and takes this
            /// root as its parent.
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
            /// Drive entries are placed in the Drive sort group rather than the default group of
            /// plain folders.
            /// </summary>
            public override SortGroup SortGroup => SortGroup.Drive;
        }

        internal class LocalPortableDevicePickerFolder : CloudPickerFolder
        {
            public LocalPortableDevicePickerFolder(string serviceName, Picker picker, ICloudFolder entry, IPickerFolder parent, IconImages iconImages)
                : base(serviceName, picker, entry, parent, iconImages)
            {
            }

            public override bool CanbePin => false;
        }
    }
}
