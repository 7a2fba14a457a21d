/*
 * A NAS cloud file adds size, MIME type and image or video dimensions to the shared entry, and
 * these are filled both when it is built from an Item and on each reload. Download hands the byte
 * range straight to NASCloudAPI. Upload and GetThumbnail first make sure metadata is loaded,
 * blocking on Load, because the upload needs the name and parent id and the thumbnail size depends
 * on the stored dimensions. Thumbnail requests are retried after a delay for two kinds of service
 * error.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Drawing;

namespace CloudStorageService.NASCloud
{
    internal class NASCloudFile : NASCloudEntry, ICloudFile, ICloudFileDownloadUpload, ICloudFileThumbnail
    {
        private long _fileSize;
        private Image _imageInfo;
        private Video _videoInfo;
        private string _mimeType;

        /// <summary>
        /// The base constructor has already run OnLoad with this item, so these assignments set the
        /// same values again.
        /// </summary>
        public NASCloudFile(Item item, NASCloudFolder parentFolder, Device device, NASCloudService service) : base(item, parentFolder, device, service)
        {
            _fileSize = item.size;
            _imageInfo = item.image;
            _videoInfo = item.video;
            _mimeType = item.mimeType;
        }

        /// <summary>
        /// Leaves size 0 and no MIME type or dimensions until Load runs.
        /// </summary>
        public NASCloudFile(string id, string name, NASCloudFolder parentFolder, Device device, NASCloudService service) : base(id, name, parentFolder, device, service)
        {
        }

        public long FileSize
        {
            get { return _fileSize; }
        }

        protected override void OnLoad(Item item)
        {
            // Runs the base first, so name, dates and parent are set before the file fields.
            base.OnLoad(item);
            _fileSize = item.size;
            _imageInfo = item.image;
            _videoInfo = item.video;
            _mimeType = item.mimeType;
        }

        public System.Threading.Tasks.Task Download(long rangeOffset, long rangeSize, Stream stream, CancellationToken cancellationToken, Action<long> progress)
        {
            // Returns the API task directly; Utils.DownloadAction wraps the stream writing,
            // cancellation and progress reporting.
            return NASCloudAPI.DownloadItem(_service, _proxyURL, ItemId, rangeOffset, rangeSize, 
                Utils.DownloadAction(stream, cancellationToken, progress), cancellationToken);
        }

        public Task<ICloudFile> Upload(Stream stream, CancellationToken cancellationToken, Action<long> progress, object extraResumableData = null)
        {
            return Task<ICloudFile>.Factory.StartNewTCS((tcs) =>
            {
                if (!_loaded)
                {
                    Load().Wait();
                }
                // Uploads under the current name and parent, passing ItemId and any
                // extraResumableData for resuming; on success the result is this same object, not
                // reloaded.
                NASCloudAPI.ResumableUpload(_service, _proxyURL, _name, _parentId, stream, ItemId, progress, extraResumableData, cancellationToken)
                .ContinueWithTCSTask(tcs: tcs, (task) =>
                {
                    switch (task.Status)
                    {
                        case TaskStatus.RanToCompletion:
                            tcs.TrySetResult(this);
                            break;
                        case TaskStatus.Faulted:
                            tcs.TrySetException(task.Exception);
                            break;
                        case TaskStatus.Canceled:
                            tcs.TrySetCanceled();
                            break;
                    }
                });
            });
        }

        public Task<Bitmap> GetThumbnail(CancellationToken cancellationToken = default)
        {
            return Task<Bitmap>.Factory.StartNewTCS((tcs) =>
            {
                if (!_loaded)
                {
                    Load().Wait();
                }

                // A file with a known MIME type that is not image, video or audio gets a null
                // thumbnail; an empty type still makes the request.
                if (!string.IsNullOrEmpty(_mimeType) && 
                    !_mimeType.Contains("image") && 
                    !_mimeType.Contains("video") && 
                    !_mimeType.Contains("audio"))
                {
                    tcs.TrySetResult(null);
                    return;
                }

                int width = 0;
                int height = 0;

                // Files of 262144 bytes or less request width and height 0. Larger files request a
                // box whose longer side is 100: a 4000x3000 image gives ratio 1.33 and 100x75,
                // 3000x4000 gives 75x100, and no dimensions give 100x100.
                if (_fileSize > 262144L)
                {
                    if (_imageInfo != null)
                    {
                        width = _imageInfo.width;
                        height = _imageInfo.height;
                    }
                    else if (_videoInfo != null)
                    {
                        width = _videoInfo.width;
                        height = _videoInfo.height;
                    }
                    else
                    {
                        width = 100;
                        height = 100;
                    }

                    var ratio = width * 1.0 / height;
                    if (ratio > 1)
                    {
                        width = 100;
                        height = Convert.ToInt32(width / ratio);
                    }
                    else
                    {
                        height = 100;
                        width = Convert.ToInt32(height * ratio);
                    }
                }
                
                GetThumbnailInternal(tcs, width, height, retryCount: 0, cancellationToken);
            });
        }

        public void GetThumbnailInternal(TaskCompletionSource<Bitmap> tcs, 
            int width, int height, int retryCount, CancellationToken cancellation)
        {
            // The check uses the value before incrementing, so calls with 0 through 3 make a
            // request and the call with 4 cancels: at most four requests.
            if (retryCount++ > 3)
            {
                tcs.TrySetCanceled();
                return;
            }

            NASCloudAPI.GetThumbnail(_service, _proxyURL, ItemId, width, height, cancellation)
            .ContinueWithTCSTask(tcs: tcs, (task) =>
            {
                if (task.Status == TaskStatus.RanToCompletion)
                {
                    tcs.TrySetResult(task.Result);

                } else if (task.Status == TaskStatus.Faulted)
                {
                    Exception exception = task.Exception.InnerException;

                    // Only these two errors lead to a retry, after 2000 ms and with the
                    // incremented count; if the delay is cancelled, the thumbnail task is
                    // cancelled too.
                    if (exception is CloudServiceUnavailableException || 
                        exception is UnsupportedTypeToResizeException)
                    {
                        Utils.DelayExecute(2000, cancellation,
                        () =>
                        {
                            GetThumbnailInternal(tcs, width, height, retryCount, cancellation);
                        },
                        () =>
                        {
                            tcs.TrySetCanceled();
                        });
                    }
                }
            });

        }
    }
}
