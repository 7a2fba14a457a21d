/*
 * Adds a file's size to the common entry fields, plus download and upload of its content through
 * ZenlaRoAPI.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace CloudStorageService.ZenlaRo
{
    class ZenlaRoFile : ZenlaRoEntry, ICloudFile, ICloudFileDownloadUpload
    {
        long _fileSize;

        public ZenlaRoFile(string id, string name, ZenlaRoService service)
            : base(id, name, service)
        {
        }

        internal override void Update(Item item)
        {
            base.Update(item);
            // The size is refreshed on every Update, including the one after an upload.
            _fileSize = item.size;
        }

        public long FileSize { get { return _fileSize; } }

        public override EntryCapability Capability
        {
            get { return base.Capability | EntryCapability.Download | EntryCapability.Upload; }
        }

        public Task Download(long rangeOffset, long rangeSize, Stream stream, CancellationToken cancellationToken, Action<long> progress)
        {
            return ZenlaRoAPI.Download(_service, _id, rangeOffset, rangeSize, stream, cancellationToken, progress);
        }

        public async Task<ICloudFile> Upload(Stream stream, CancellationToken cancellationToken, Action<long> progress, object resumableData = null)
        {
            // Passing a null folder and name with this id makes ZenlaRoAPI send PUT
            // /item/{id}/content. The server's answer updates this same object, which is then
            // returned.
            Update(await ZenlaRoAPI.Upload(_service, null, null, _id, stream, cancellationToken, progress).ConfigureAwait(false));
            return this;
        }
    }
}
