/*
 * A CloudMe file: the shared entry behavior plus its size and its content. Downloads and uploads
 * go either through CloudMeAPI or through the host's external downloader and uploader, both at the
 * file's content address. Uploads refresh this object from the server's answer instead of creating
 * a new one.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace CloudStorageService.CloudMe
{
    class CloudMeFile : CloudMeEntry, ICloudFile, ICloudFileDownloadUpload, ICloudFileDownloadUploadExternal
    {
        /// <summary>
        /// Refreshed by every Update; zero until an entry has been applied.
        /// </summary>
        long _fileSize;

        /// <summary>
        /// Parent starts as null; Update sets it, or Parent builds it from the server's parent id.
        /// </summary>
        public CloudMeFile(string id, string name, CloudMeService service)
            : base(id, name, null, service)
        {
        }

        protected override string Kind { get { return CloudMeAPI.FileKind; } }

        internal override CloudMeEntry Create(Entry entry, ICloudFolder parent)
        {
            return FromEntry(entry, parent, _service);
        }

        internal override void Update(Entry entry, ICloudFolder parent)
        {
            base.Update(entry, parent);
            _fileSize = entry.size;
        }

        public long FileSize { get { return _fileSize; } }

        public override EntryCapability Capability
        {
            get { return base.Capability | EntryCapability.Download | EntryCapability.Upload; }
        }

        public Task Download(long rangeOffset, long rangeSize, Stream stream, CancellationToken cancellationToken, Action<long> progress)
        {
            // Range offset and size are handed unchanged to the API, which maps web failures to
            // service exceptions.
            return CloudMeAPI.Download(_service, _id, rangeOffset, rangeSize, stream, cancellationToken, progress);
        }

        public async Task<ICloudFile> Upload(Stream stream, CancellationToken cancellationToken, Action<long> progress, object resumableData = null)
        {
            // Replaces the content and applies the returned entry to this object, so size and
            // dates reflect the upload. resumableData is not used.
            Update(await CloudMeAPI.UpdateFile(_service, _id, stream, cancellationToken, progress).ConfigureAwait(false), null);
            return this;
        }

        /// <summary>
        /// The host's downloader fetches the content with the account's credential.
        /// </summary>
        public async Task DownloadExternal(Stream stream, CancellationToken cancellationToken, Action<long> progress)
        {
            var downloader = await _service.CreateExternalDownloader(CloudMeAPI.DownloadURL(_id)).ConfigureAwait(false);
            await downloader.DownloadToStreamAsync(stream, cancellationToken, progress).ConfigureAwait(false);
        }

        public async Task<ICloudFile> UploadExternal(Stream stream, CancellationToken cancellationToken, Action<long> progress)
        {
            // Uploads go to the content address, the same path UpdateFile uses.
            var uploader = await _service.CreateExternalUploader(CloudMeAPI.DownloadURL(_id)).ConfigureAwait(false);
            // Method and content type must be set before SetStreamBody starts writing the body.
            uploader.Method = "PUT";
            uploader.SetHeader("Content-Type", "application/octet-stream");
            await uploader.SetStreamBody(stream, cancellationToken, progress).ConfigureAwait(false);
            // The answer is the usual entry envelope; its entry refreshes this object.
            Update((await uploader.GetJsonResponse<EntryResponse>(null, cancellationToken).ConfigureAwait(false)).body.entry, null);
            return this;
        }
    }
}
