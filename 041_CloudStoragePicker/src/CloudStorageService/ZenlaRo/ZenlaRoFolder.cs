/*
 * Adds listing and creation to the common entry. Every child built here gets this folder as its
 * parent, and the new file or folder comes from the server's answer through FromItem.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace CloudStorageService.ZenlaRo
{
    /// <summary>
    /// A folder; its name comes with Load or with the listing it was found in. The top folders
    /// ("ZenlaRo" and "SharedFiles") stay where they are.
    /// </summary>
    class ZenlaRoFolder : ZenlaRoEntry, ICloudFolder, ICloudFolderCreateFileUpload
    {
        public ZenlaRoFolder(string id, ZenlaRoService service)
            : base(id, null, service)
        {
        }

        public override EntryCapability Capability
        {
            get
            {
                var capability = EntryCapability.MkFolder | EntryCapability.MkFile | EntryCapability.ListFile | EntryCapability.ListFolder;
                // A top folder is one that is loaded and has no parentId; it keeps only the create
                // and list flags. An unloaded folder has no parentId yet either, so it is given
                // the full set until Load shows otherwise.
                return string.IsNullOrEmpty(_parentId) && _loaded ? capability : capability | base.Capability;
            }
        }

        public async Task<ICloudEntry[]> List(CancellationToken cancellationToken = default(CancellationToken))
        {
            var items = await ZenlaRoAPI.List(_service, _id, cancellationToken).ConfigureAwait(false);
            return items.Select(item => (ICloudEntry)FromItem(item, this, _service)).ToArray();
        }

        public Task<ICloudFile> CreateFile(string name, CancellationToken cancellationToken)
        {
            // An empty file goes through the same new-file upload as content, with an empty
            // MemoryStream and no progress callback.
            return CreateFileUpload(name, new MemoryStream(), cancellationToken, null);
        }

        public async Task<ICloudFolder> CreateFolder(string name, CancellationToken cancellationToken)
        {
            // The cast holds because the server's Item for a new folder has isFolder set, so
            // FromItem builds a ZenlaRoFolder.
            return (ICloudFolder)FromItem(await ZenlaRoAPI.CreateFolder(_service, _id, name, cancellationToken).ConfigureAwait(false), this, _service);
        }

        public async Task<ICloudFile> CreateFileUpload(string name, Stream stream, CancellationToken cancellationToken, Action<long> progress, object resumableData = null)
        {
            return (ICloudFile)FromItem(await ZenlaRoAPI.Upload(_service, _id, name, null, stream, cancellationToken, progress).ConfigureAwait(false), this, _service);
        }
    }
}
