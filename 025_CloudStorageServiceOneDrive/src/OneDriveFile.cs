using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Drawing;

using CloudStorageService;
using CloudStorageService.Exceptions;
using CloudStorageService.OAuth2;

namespace CloudStorageService.OneDrive
{
    /// <summary>
    /// Represents a file in OneDrive
    /// </summary>
    internal class OneDriveFile : OneDriveEntry, ICloudFile, ICloudEntry, ICloudFileDownloadUploadExternal, ICloudFileDownloadUpload, ICloudFileThumbnail, ICloudFileImageDateTaken
    {
        /// <summary>
        /// Size in bytes, set only by OnLoad; a file built from an id and name keeps zero until it
        /// is loaded.
        /// </summary>
        protected long _fileSize;       // in bytes

        public OneDriveFile(Item file, OneDriveFolder parentFolder, OAuth2Service oauth) : base(file, parentFolder, oauth)
        {
        }

        /// <summary>
        /// Only the id and name are known here; the rest of the metadata comes from a later Load.
        /// </summary>
        public OneDriveFile(string fileId, string filename, OneDriveFolder parentFolder, OAuth2Service oauth) : base(fileId, parentFolder, oauth)
        {
            _name = filename;
        }

        protected override void OnLoad(Item file)
        {
            base.OnLoad(file);
            _fileSize = file.size;
        }

        /// <summary>
        /// Returns the size of the file in bytes. FileSize will become zero if the file is in incorrect format.
        /// </summary>
        public long FileSize { get => _fileSize; }

        public override EntryCapability Capability
        {
            get
            {
                // Adds Upload to whatever the base entry allows.
                return base.Capability | EntryCapability.Upload;
            }
        }

        /// <summary>
        /// Gets the thumbnail of the file as Bitmap object. This task needs to be cancellable.
        /// </summary>
        public Task<Bitmap> GetThumbnail(CancellationToken cancellationToken = default(CancellationToken))
        {
            // GetThumbnailInternal must complete or cancel the completion source itself, including
            // on each retry.
            return Task<Bitmap>.Factory.StartNewTCS<Bitmap>(tcs => GetThumbnailInternal(tcs, cancellationToken));
        }

        /// <summary>
        /// Downloads the file from cloud storage to the stream object. Download file in memory will not write anything to filesystem.
        /// It must throw CloudFileNotFoundException when file not found, or other exceptions.
        /// The implementation must be cancellable with cancellationToken. Use ContinueWithTCS method for task management.
        /// </summary>
        public Task DownloadExternal(Stream stream, CancellationToken cancellationToken, Action<long> progress)
        {
            return OneDriveAPI.DownloadExternal(this.ItemId, stream, cancellationToken, progress, this._oauth);
        }

        /// <summary>
        /// Uploads the file from stream object to cloud storage. This overload does not require the destination folder is loaded in advanced.
        /// It must throw CloudFileNotFoundException when parent folder not found, or other exceptions.
        /// The implementation must be cancellable with cancellationToken. Use ContinueWithTCS method for task management.
        /// </summary>
        public Task<ICloudFile> UploadExternal(Stream stream, CancellationToken cancellationToken, Action<long> progress)
        {
            return Task<ICloudFile>.Factory.StartNewTCS<ICloudFile>(tcs =>
            {
                Task load = Task.Factory.CompletedTask();
                // The upload session needs ParentId, so Load runs only when the parent or its id
                // is missing; otherwise the already completed task keeps the same continuation
                // chain.
                if (this.Parent == null || this.ParentId == null)
                    load = this.Load();

                load.ContinueWithTCS(tcs, () =>
                {
                    // A new session returns its upload URL and the ranges it still expects; the
                    // first of them is where the upload starts.
                    OneDriveAPI.CreateUploadSession(this.Name, this.ParentId, this._oauth, cancellationToken).ContinueWithTCS(tcs, (session) =>
                    {
                        // stream.Length is sent as the total size, so the stream must support
                        // Length, which non-seekable streams do not.
                        OneDriveAPI.ResumableUploadMain(session.uploadUrl, session.nextExpectedRanges[0], stream.Length, stream, progress, this._oauth, cancellationToken)
                            .ContinueWithTCS(tcs, (item) =>
                            {
                                // The result is a new object built from the returned item with no
                                // parent folder; this instance is not updated.
                                tcs.TrySetResult(new OneDriveFile(item, null, this._oauth));
                            });
                    });
                });
            });
        }

        /// <summary>
        /// Downloads the file range from cloud storage to the stream object, e.g. the first 100 bytes from 100MB file. 
        /// It must throw CloudFileNotFoundException when file not found, or other exceptions.
        /// The implementation must be cancellable with cancellationToken. Use ContinueWithTCS method for task management.
        /// </summary>
        public Task Download(long rangeOffset, long rangeSize, Stream stream, CancellationToken cancellationToken, Action<long> progress)
        {
            return OneDriveAPI.Download(this.ItemId, rangeOffset, rangeSize, Utils.DownloadAction(stream, cancellationToken, progress), _oauth, cancellationToken);
        }

        /// <summary>
        /// Uploads the file from stream object to cloud storage, with an optional argument that hold the cloud-specific data for resumable upload. 
        /// It must throw CloudFileNotFoundException when parent folder not found, or other exceptions.
        /// The implementation must be cancellable with cancellationToken. Use ContinueWithTCS method for task management.
        /// </summary>
        public virtual Task<ICloudFile> Upload(Stream stream, CancellationToken cancellationToken, Action<long> progress, object extraResumableData = null)
        {
            return Task<ICloudFile>.Factory.StartNewTCS<ICloudFile>(tcs =>
            {
                Task load = Task.Factory.CompletedTask();
                if (this.Parent == null || this.ParentId == null)
                    load = this.Load();

                load.ContinueWithTCS(tcs, () =>
                {
                    // Null means start a fresh session; otherwise the value is read as the upload
                    // URL of an earlier session.
                    if (extraResumableData == null)
                    {
                        OneDriveAPI.CreateUploadSession(this.Name, this.ParentId, this._oauth, cancellationToken).ContinueWithTCS(tcs, (session) =>
                        {
                            // The session URL is passed to ResumableUploadExceptionHandler so that
                            // a failure carries what is needed to resume.
                            OneDriveAPI.ResumableUploadMain(session.uploadUrl, session.nextExpectedRanges[0], stream.Length, stream, progress, this._oauth, cancellationToken)
                                .ContinueWithExceptionHandlerTCS(tcs, (item) =>
                                {
                                    tcs.TrySetResult(new OneDriveFile(item, null, this._oauth));
                                }, this.ResumableUploadExceptionHandler<ICloudFile>, session.uploadUrl);
                        });
                    }
                    else
                    {
                        // A value that is not a string becomes null here.
                        string uploadUrl = extraResumableData as string;
                        // The server is asked which range it still expects, so the upload
                        // continues from there rather than from the start of the stream.
                        OneDriveAPI.RequestUploadStatus(uploadUrl, this._oauth, cancellationToken).ContinueWithExceptionHandlerTCS(tcs, (nextRange) =>
                        {
                            OneDriveAPI.ResumableUploadMain(uploadUrl, nextRange, stream.Length, stream, progress, this._oauth, cancellationToken)
                                .ContinueWithExceptionHandlerTCS(tcs, (item) =>
                                {
                                    tcs.TrySetResult(new OneDriveFile(item, null, this._oauth));
                                }, this.ResumableUploadExceptionHandler<ICloudFile>, uploadUrl);
                        }, this.ResumableUploadExceptionHandler<ICloudFile>, uploadUrl);
                    }
                });
            });
        }

        private void GetThumbnailInternal(TaskCompletionSource<Bitmap> tcs, CancellationToken cancellationToken)
        {
            OneDriveAPI.Get(this.ItemId, this._oauth).ContinueWithTCS(tcs, (item) =>
            {
                // "True" means the item is still being processed; this polls again every 1000 ms
                // until it clears, and cancels the task if the token fires during a wait.
                if (!String.IsNullOrEmpty(item.file.processingMetadata) && item.file.processingMetadata.Equals("True", StringComparison.CurrentCultureIgnoreCase) == true)
                {
                    Utils.DelayExecute(1000, cancellationToken, () => GetThumbnailInternal(tcs, cancellationToken), () => tcs.TrySetCanceled());
                    return;
                }

                OneDriveAPI.Thumbnail(this.ItemId, this._oauth, cancellationToken).CompleteWithTCS(tcs);
            });
        }

        /// <summary>
        /// Gets the image date taken of image files. If not a valid image file, return null
        /// </summary>
        public Task<DateTime?> GetImageDateTaken(CancellationToken cancellationToken = default(CancellationToken))
        {
            // Once loaded, the cached _dateTaken is returned without a request.
            if (this._loaded == true)
                return Task<DateTime?>.Factory.CompletedTask(this._dateTaken);

            return Task<DateTime?>.Factory.StartNewTCS(tcs =>
            {
                OneDriveAPI.Get(this.ItemId, this._oauth, cancellationToken).ContinueWithTCS(tcs, (itemInfo) =>
                {
                    DateTime? result = null;

                    // Only photo items have a taken date, so other files give null; a null
                    // takenDateTime converts to DateTime.MinValue, not null.
                    if (itemInfo.photo != null)
                        result = Convert.ToDateTime(itemInfo.photo.takenDateTime);

                    tcs.TrySetResult(result);
                });
            });
        }
    }
}
