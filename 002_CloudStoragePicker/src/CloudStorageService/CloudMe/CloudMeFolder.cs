/*
 * A CloudMe folder: lists its entries and creates folders and files inside it. Each entry it
 * builds gets this folder as parent, so callers need no extra lookup to move up. Its folder type,
 * read from the server's entry, decides whether the folder can also be renamed, moved, copied or
 * deleted.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace CloudStorageService.CloudMe
{
    class CloudMeFolder : CloudMeEntry, ICloudFolder, ICloudFolderCreateFileUpload
    {
        /// <summary>
        /// Parsed from each entry the server returns; special folders are kept from changes through
        /// Capability.
        /// </summary>
        FolderType _folderType;

        public CloudMeFolder(string id, string name, ICloudFolder parent, CloudMeService service)
            : base(id, name, parent, service)
        {
        }

        /// <summary>
        /// Used for a parent built only from its id, with no name and no parent of its own.
        /// </summary>
        public CloudMeFolder(string id, string name, CloudMeService service)
            : this(id, name, null, service)
        {
        }

        protected override string Kind { get { return CloudMeAPI.FolderKind; } }

        internal override CloudMeEntry Create(Entry entry, ICloudFolder parent)
        {
            return FromEntry(entry, parent, _service);
        }

        internal override void Update(Entry entry, ICloudFolder parent)
        {
            base.Update(entry, parent);
            FolderType folderType;
            // The name is matched ignoring case, so "NORMAL" gives normal; a missing or unknown
            // value also gives normal.
            _folderType = Enum.TryParse(entry.folderType, true, out folderType) ? folderType : FolderType.normal;
        }

        /// <summary>
        /// The account's own folders (root, desktop, documents, trash can) stay where they are.
        /// </summary>
        public override EntryCapability Capability
        {
            get
            {
                // Creating and listing are offered for every folder, special ones included.
                var capability = EntryCapability.MkFolder | EntryCapability.MkFile | EntryCapability.ListFile | EntryCapability.ListFolder;
                return _folderType == FolderType.normal ? capability | base.Capability : capability;
            }
        }

        public async Task<ICloudEntry[]> List(CancellationToken cancellationToken = default(CancellationToken))
        {
            var entries = await CloudMeAPI.List(_service, _id, cancellationToken).ConfigureAwait(false);
            // Each child gets this folder as parent, so its Parent needs no lookup.
            return entries.Select(entry => (ICloudEntry)FromEntry(entry, this, _service)).ToArray();
        }

        public Task<ICloudFile> CreateFile(string name, CancellationToken cancellationToken)
        {
            // Creates an empty file by uploading an empty stream.
            return CreateFileUpload(name, new MemoryStream(), cancellationToken, null);
        }

        public async Task<ICloudFolder> CreateFolder(string name, CancellationToken cancellationToken)
        {
            // The cast expects the server to answer with type "folder"; any other type gives a
            // CloudMeFile and an InvalidCastException.
            return (ICloudFolder)FromEntry(await CloudMeAPI.CreateFolder(_service, _id, name, cancellationToken).ConfigureAwait(false), this, _service);
        }

        public async Task<ICloudFile> CreateFileUpload(string name, Stream stream, CancellationToken cancellationToken, Action<long> progress, object resumableData = null)
        {
            // resumableData is not passed on; the stream is uploaded in one request.
            return (ICloudFile)FromEntry(await CloudMeAPI.UploadFile(_service, _id, name, stream, cancellationToken, progress).ConfigureAwait(false), this, _service);
        }
    }
}
