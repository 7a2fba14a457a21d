/*
 * Base for folders that stand for the device root or for a whole device rather than a stored
 * object. It reports no capabilities, and every create, upload, move, copy, rename and delete
 * throws a not-supported exception. The shell-item constructor derives the id from the item's
 * reference path plus the root suffix.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

using PortableDeviceApiLib;

namespace CloudStorageService.LocalPortableDevice
{
    class LocalPortableDeviceVirtualFolder : LocalPortableDeviceFolder
    {
        /// <summary>
        /// The id suffix after '&gt;' that marks a device root, as in "S&gt;DEVICEROOT". It also
        /// serves as the root's display name.
        /// </summary>
        protected const string RootFolderIdName = "DEVICEROOT";

        public LocalPortableDeviceVirtualFolder(string id, LocalPortableDeviceFolder parentFolder,
            PortableDevice portableDevice, LocalPortableDeviceService service, string name = null)
            : base(id, parentFolder, portableDevice, service, name)
        {
        }

        /// <summary>
        /// The base constructor receives a null id, and _id is set afterwards from the shell path.
        /// Example: a path "S" gives "S&gt;DEVICEROOT".
        /// </summary>
        protected LocalPortableDeviceVirtualFolder(ShellAPI.IShellItem item, LocalPortableDeviceFolder parentFolder, LocalPortableDeviceService service, string name = null)
            : base(null, parentFolder, service)
        {
            var shellName = LocalPortableDeviceAPI.GetShellItemRefPath(item);
            _id = string.Format("{0}>{1}", shellName, RootFolderIdName);
        }

        public LocalPortableDeviceVirtualFolder(string id, LocalPortableDeviceFolder parentFolder, LocalPortableDeviceService service, string name = null)
            : base(id, parentFolder, service)
        {
        }

        /// <summary>
        /// Zero means no capability flag is set, so callers see none of the operations below as
        /// available.
        /// </summary>
        public override EntryCapability Capability => 0;

        public override Task<ICloudFile> CreateFile(string name,
            CancellationToken cancellationToken)
        {
            // These methods throw synchronously instead of returning a faulted task. The exception
            // therefore surfaces at the call itself, before any await.
            throw new CloudCreateFileNotSupportException();
        }

        public override Task<ICloudFile> CreateFileUpload(string name, Stream stream, CancellationToken cancellationToken, Action<long> progress, object extraResumableData = null)
        {
            throw new CloudCreateFileNotSupportException();
        }

        public override Task<ICloudFolder> CreateFolder(string name, CancellationToken cancellationToken = default(CancellationToken))
        {
            throw new CloudCreateFolderNotSupportException();
        }

        public override Task<ICloudEntry> Move(ICloudFolder folder)
        {
            throw new CloudMoveNotSupportException();
        }

        public override Task<ICloudEntry> Copy(ICloudFolder folder)
        {
            throw new CloudCopyNotSupportException();
        }

        public override Task<ICloudEntry> Rename(string name)
        {
            throw new CloudRenameNotSupportException();
        }

        public override Task Delete(CancellationToken cancellationToken = default(CancellationToken))
        {
            throw new CloudDeleteNotSupportException();
        }
    }
}
