/*
 * A MediaFire file entry that reports its size and adds the copy, download and upload
 * capabilities, sending each operation to MediaFireAPI with the shared service and its own id.
 * Update copies the size from a server item after the base fields are set, and the folder builds
 * its file entries through With, which calls Update. Upload and UploadExternal call Load while
 * _loaded is false, then address the upload by Parent.Id and _name. The static UploadExternal is
 * shared with the folder's CreateFileUploadExternal: it posts the raw stream through the host's
 * uploader and builds a new file from the JSON reply.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace CloudStorageService.MediaFire
{
    internal class MediaFireFile : MediaFireEntry, ICloudFile, ICloudFileDownloadUpload, ICloudFileDownloadUploadExternal
    {
        /// <summary>
        /// Size in bytes from the last item passed to Update; zero until Update runs.
        /// </summary>
        long _fileSize;

        public MediaFireFile(String id, ICloudFolder parent, MediaFireService service, String name)
            : base(id, parent, service, name)
        {
        }

        protected override bool IsFolder { get { return false; } }

        internal override void Update(Item item)
        {
            // The base fields are set first; only the size is specific to files.
            base.Update(item);
            _fileSize = item.size;
        }

        public long FileSize { get { return _fileSize; } }

        public override EntryCapability Capability
        {
            // The base entry's capabilities are kept and Copy, Download and Upload are added to
            // them.
            get { return base.Capability | EntryCapability.Copy | EntryCapability.Download | EntryCapability.Upload; }
        }

        /// <summary>
        /// The server copies under the file's own name, which the folder may hold already: a copy
        /// under another name is the content sent anew under that name.
        /// </summary>
        public override async Task<ICloudEntry> Copy(ICloudFolder folder, String name)
        {
            // A null or unchanged name uses the server-side copy, and Create wraps the returned
            // item with the target folder as its parent.
            if (name == null || name == _name)
                return Create(await MediaFireAPI.CopyFile(_service, _id, folder.Id).ConfigureAwait(false), folder);
            // A renamed copy passes through a temporary file. FileMode.Open works because
            // GetTempFileName has already created the file empty, and DeleteOnClose removes it
            // when the using block ends.
            using (var content = new FileStream(Path.GetTempFileName(), FileMode.Open, FileAccess.ReadWrite, FileShare.None, 81920, FileOptions.DeleteOnClose))
            {
                // The download runs with CancellationToken.None and no progress callback, so it
                // cannot be cancelled once started.
                await Download(0, -1, content, CancellationToken.None, null).ConfigureAwait(false);
                // The stream is rewound so the upload reads from the start rather than from the
                // end the download left.
                content.Position = 0;
                // The false flag matches CreateFileUpload's upload of a new file, whereas Upload
                // passes true to replace an existing one.
                return Create(await MediaFireAPI.Upload(_service, folder.Id, name, false, content, CancellationToken.None, null).ConfigureAwait(false), folder);
            }
        }

        /// <summary>
        /// The content comes from the file's direct link, which needs no session token.
        /// </summary>
        public async Task Download(long rangeOffset, long rangeSize, Stream stream, CancellationToken cancellationToken, Action<long> progress)
        {
            // A fresh direct link is fetched on each call before the range, stream, token and
            // progress are handed on.
            string link = await MediaFireAPI.GetDirectLink(_service, _id).ConfigureAwait(false);
            await MediaFireAPI.Download(link, rangeOffset, rangeSize, stream, cancellationToken, progress).ConfigureAwait(false);
        }

        /// <summary>
        /// Sends new content: the file of this name in its folder is replaced.
        /// </summary>
        public async Task<ICloudFile> Upload(Stream stream, CancellationToken cancellationToken, Action<long> progress, object resumableData = null)
        {
            if (!_loaded)
                await Load().ConfigureAwait(false);
            // Update refreshes this instance from the returned item, so the caller gets the same
            // object back rather than a new one.
            Update(await MediaFireAPI.Upload(_service, Parent.Id, _name, true, stream, cancellationToken, progress).ConfigureAwait(false));
            return this;
        }

        public async Task DownloadExternal(Stream stream, CancellationToken cancellationToken, Action<long> progress)
        {
            // The link is the same as in Download, but the service's external downloader writes
            // the bytes into the stream.
            string link = await MediaFireAPI.GetDirectLink(_service, _id).ConfigureAwait(false);
            await _service.ExternalDownloaderExecute<VoidTaskResult>(link, (tcs, downloader) =>
                downloader.DownloadToStreamAsync(stream, cancellationToken, progress).TransferToTCS(tcs)).ConfigureAwait(false);
        }

        public async Task<ICloudFile> UploadExternal(Stream stream, CancellationToken cancellationToken, Action<long> progress)
        {
            if (!_loaded)
                await Load().ConfigureAwait(false);
            // The replace flag is true, as in Upload, but the result is a new MediaFireFile rather
            // than this instance.
            return await UploadExternal(_service, Parent, MediaFireAPI.UploadAddress(Parent.Id, _name, true), stream, cancellationToken, progress).ConfigureAwait(false);
        }

        /// <summary>
        /// The folder calls this with the new-file flag set to false.
        /// </summary>
        internal static Task<ICloudFile> UploadExternal(MediaFireService service, ICloudFolder folder, String address, Stream stream, CancellationToken cancellationToken, Action<long> progress)
        {
            return service.ExternalUploaderExecute<ICloudFile>(address, (tcs, uploader) =>
            {
                uploader.Method = "POST";
                uploader.SetHeader("Content-Type", "application/octet-stream");
                // The JSON reply is read only after the stream body has been sent.
                uploader.SetStreamBody(stream, cancellationToken, progress).ContinueWithTCS(tcs, () =>
                    uploader.GetJsonResponse<MediaFireResponse>(null, cancellationToken).ContinueWithTCS(tcs, response =>
                    {
                        var item = response.response.file_info;
                        // The new entry has folder as its parent and is filled from file_info
                        // through With.
                        tcs.TrySetResult((ICloudFile)new MediaFireFile(item.key, folder, service, item.name).With(item));
                    }));
            });
        }
    }
}
