/*
 * A MediaFire folder entry that lists its children and creates folders and files in itself through
 * MediaFireAPI. Every child it lists or creates is built with this folder as its parent and filled
 * from its server item by the With extension. CreateFile is an upload of an empty stream, and
 * CreateFileUploadExternal hands off to MediaFireFile.UploadExternal. With runs Update on an entry
 * and returns that same entry, so an entry can be built and filled in one expression.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace CloudStorageService.MediaFire
{
    internal class MediaFireFolder : MediaFireEntry, ICloudFolder, ICloudFolderCreateFileUpload, ICloudFolderCreateFileUploadExternal
    {
        public MediaFireFolder(String id, ICloudFolder parent, MediaFireService service, String name)
            : base(id, parent, service, name)
        {
        }

        protected override bool IsFolder { get { return true; } }

        /// <summary>
        /// The account's own top folder stays where it is.
        /// </summary>
        public override EntryCapability Capability
        {
            get
            {
                var capability = EntryCapability.MkFolder | EntryCapability.MkFile | EntryCapability.ListFile | EntryCapability.ListFolder;
                // Only the folder whose id equals RootFolderKey loses the base entry's
                // capabilities, keeping just the four listing and creation ones.
                return _id == MediaFireAPI.RootFolderKey ? capability : capability | base.Capability;
            }
        }

        public async Task<ICloudEntry[]> List(CancellationToken cancellationToken = default(CancellationToken))
        {
            var content = await MediaFireAPI.GetFolderContent(_service, _id, cancellationToken).ConfigureAwait(false);
            // A null array in the reply counts as empty, and folders are placed before files in
            // the result.
            var folders = (content.folders ?? new Item[0]).Select(item => (ICloudEntry)new MediaFireFolder(item.key, this, _service, item.name).With(item));
            var files = (content.files ?? new Item[0]).Select(item => (ICloudEntry)new MediaFireFile(item.key, this, _service, item.name).With(item));
            // ToArray runs the lazy selections, so each child entry is built once, here.
            return folders.Concat(files).ToArray();
        }

        public Task<ICloudFile> CreateFile(String name, CancellationToken cancellationToken)
        {
            // The file is made by uploading zero bytes with no progress callback.
            return CreateFileUpload(name, new MemoryStream(), cancellationToken, null);
        }

        public async Task<ICloudFolder> CreateFolder(String name, CancellationToken cancellationToken)
        {
            // The item of the new folder is wrapped by Create with this folder as its parent, then
            // cast.
            return (ICloudFolder)Create(await MediaFireAPI.CreateFolder(_service, _id, name, cancellationToken).ConfigureAwait(false), this);
        }

        public async Task<ICloudFile> CreateFileUpload(String name, Stream stream, CancellationToken cancellationToken, Action<long> progress, object resumableData = null)
        {
            // The false flag marks a new file, in contrast with MediaFireFile.Upload, which passes
            // true.
            var item = await MediaFireAPI.Upload(_service, _id, name, false, stream, cancellationToken, progress).ConfigureAwait(false);
            return (ICloudFile)new MediaFireFile(item.key, this, _service, item.name).With(item);
        }

        /// <summary>
        /// The host's uploader sends the file.
        /// </summary>
        public Task<ICloudFile> CreateFileUploadExternal(String name, Stream stream, CancellationToken cancellationToken, Action<long> progress)
        {
            // The address carries this folder's id and the false flag, and this folder becomes the
            // parent of the result.
            return MediaFireFile.UploadExternal(_service, this, MediaFireAPI.UploadAddress(_id, name, false), stream, cancellationToken, progress);
        }
    }

    internal static class MediaFireEntryExtension
    {
        /// <summary>
        /// Callers cast the returned MediaFireEntry back to the interface they need.
        /// </summary>
        public static MediaFireEntry With(this MediaFireEntry entry, Item item)
        {
            entry.Update(item);
            return entry;
        }
    }
}
