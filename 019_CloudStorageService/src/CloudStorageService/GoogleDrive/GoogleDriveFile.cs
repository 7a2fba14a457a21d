/*
 * Represents one Google Drive file and carries out its reads, writes, uploads, downloads,
 * thumbnail and photo-date lookups through GoogleDriveAPI, each returned as a Task that a
 * TaskCompletionSource completes. Size and MIME type come from the File metadata at construction
 * or on each OnLoad. The MIME type decides whether a plain download URL or a Google Docs export
 * URL is used. When an operation needs metadata that isn't held yet, it calls Load first and
 * continues once that finishes. After a rate-limit fault on a download or on upload preparation,
 * the helper waits the server-given delay and calls itself again with the same completion source.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Drawing;
using System.Security.Cryptography;

using CloudStorageService.OAuth2;
using CloudStoragePicker;

namespace CloudStorageService.GoogleDrive
{
    internal class GoogleDriveFile : GoogleDriveEntry, ICloudFile, ICloudFileReadWrite, ICloudFileDownloadUploadExternal, ICloudFileThumbnail, ICloudFileImageDateTaken
    {
        /// <summary>
        /// Byte count from the metadata. For instances built from an id and a name it stays 0 until
        /// OnLoad sets it.
        /// </summary>
        protected long _fileSize;
        /// <summary>
        /// Null until metadata arrives. GetDownloadUrl treats null as "not loaded yet", which is
        /// what sends ReadStream and DownloadExternal through Load.
        /// </summary>
        protected string _mimeType;
        /// <summary>
        /// Recognises Google Docs MIME types and maps each one to a file extension and an export
        /// URL. Each file holds its own instance.
        /// </summary>
        protected GoogleDriveDocExportLinksConfig _googleDocExportLinksConfig = new GoogleDriveDocExportLinksConfig();

        /// <summary>
        /// This constructor has no metadata, so size and MIME type stay unset and the name gets no
        /// extension adjustment.
        /// </summary>
        public GoogleDriveFile(string fileId, string filename, GoogleDriveFolder parentFolder, OAuth2Service oauth) : base(fileId, parentFolder, oauth)
        {
            _name = filename;
        }

        /// <summary>
        /// AdjustExtForGoogleDocs runs only in this constructor, after _mimeType is set, so names
        /// of native Google documents gain their export extension exactly once.
        /// </summary>
        public GoogleDriveFile(File file, GoogleDriveFolder parentFolder, OAuth2Service oauth) : base(file, parentFolder, oauth)
        {
            _fileSize = file.size;
            _mimeType = file.mimeType;

            AdjustExtForGoogleDocs();
        }


        public override EntryCapability Capability
        {
            // Adds ReadFile to whatever the base entry allows.
            get { return base.Capability | EntryCapability.ReadFile; }
        }

        public long FileSize
        {
            get { return _fileSize; }
        }

        public Task<Bitmap> GetThumbnail(CancellationToken cancellationToken = default(CancellationToken))
        {
            // With no thumbnail link, the task completes at once with a null bitmap instead of
            // failing.
            if (_file.thumbnailLink != null)
            {
                return GoogleDriveAPI.Thumbnail(_file.thumbnailLink, _oauth, cancellationToken);
            }
            else
            {
                return Task<Bitmap>.Factory.CompletedTask<Bitmap>(null);
            }
        }

        /// <summary>
        /// Refreshes size and MIME type after the base class has applied the new metadata. The name
        /// extension is not adjusted again here.
        /// </summary>
        protected override void OnLoad(File file)
        {
            base.OnLoad(file);
            _fileSize = file.size;
            _mimeType = file.mimeType;
        }

        /// <summary>
        /// A null URL means the MIME type is unknown, so the method loads metadata, rebuilds the
        /// URL and then downloads. Otherwise the download starts straight away. rangeOffset and
        /// rangeSize are passed through unchanged to select the byte range.
        /// </summary>
        public Task ReadStream(Func<long, Stream, Task> readAction, long rangeOffset, long rangeSize, CancellationToken cancellationToken)
        {
            return Task.Factory.StartNewTCS(tcs =>
            {
                string downloadUrl = GetDownloadUrl();
                if (downloadUrl == null)
                {
                    Load().ContinueWithTCS(tcs, () =>
                    {
                        downloadUrl = GetDownloadUrl();
                        ReadStreamTCS(tcs, downloadUrl, readAction, rangeOffset, rangeSize, cancellationToken);
                    });
                }
                else
                {
                    ReadStreamTCS(tcs, downloadUrl, readAction, rangeOffset, rangeSize, cancellationToken);
                }
            });
        }

        /// <summary>
        /// Runs one download attempt and maps its outcome onto tcs. A rate-limit fault waits
        /// DelaySeconds * 1000 ms (for example, 5 becomes 5000 ms) and then calls this method again
        /// with the same arguments, so the retry completes the same tcs. If cancellation fires
        /// during the wait, tcs is cancelled. Any other fault passes the inner exception to tcs.
        /// </summary>
        private void ReadStreamTCS(TaskCompletionSource<VoidTaskResult> tcs, string downloadUrl, Func<long, Stream, Task> readAction, long rangeOffset, long rangeSize, CancellationToken cancellationToken)
        {
            GoogleDriveAPI.Download(downloadUrl, _resourceKey, rangeOffset, rangeSize, readAction, _oauth, cancellationToken).ContinueWithTCSTask(tcs, downloadTask =>
            {
                switch (downloadTask.Status)
                {
                    case TaskStatus.RanToCompletion:
                        tcs.TrySetResult();
                        break;

                    case TaskStatus.Faulted:
                        if (downloadTask.Exception != null)
                        {
                            if (downloadTask.Exception?.InnerException is CloudRateLimitException)
                            {
                                Utils.DelayExecute((downloadTask.Exception.InnerException as CloudRateLimitException).DelaySeconds * 1000, cancellationToken, () =>
                                {
                                    ReadStreamTCS(tcs, downloadUrl, readAction, rangeOffset, rangeSize, cancellationToken);
                                },
                                () =>
                                {
                                    tcs.TrySetCanceled();
                                });
                            }
                            else
                            {
                                tcs.TrySetException(downloadTask.Exception.InnerException);
                            }
                        }
                        break;

                    case TaskStatus.Canceled:
                        tcs.TrySetCanceled();
                        break;

                    default:
                        throw new InvalidOperationException("Task not completed");
                }
            });
        }

        /// <summary>
        /// Returns null while the MIME type is unknown. A type the export config doesn't recognise
        /// gets the direct download URL for the item id. A recognised Google Docs type gets the
        /// export URL that the config picks for that MIME type.
        /// </summary>
        private string GetDownloadUrl()
        {
            if (_mimeType == null)
            {
                return null;
            }

            if (!_googleDocExportLinksConfig.ValidateMimeType(_mimeType))
            {
                return GoogleDriveAPI.CreateDownloadURL(ItemId).ToString();
            }

            return _googleDocExportLinksConfig.GetDownloadUrlForGoogleDoc(_mimeType, ItemId);
        }

        /// <summary>
        /// For recognised Google Docs types, appends "." and the mapped document type to the name.
        /// For example, "Report" with a type mapped to "docx" becomes "Report.docx". Other files
        /// keep their name.
        /// </summary>
        private void AdjustExtForGoogleDocs()
        {
            if (_googleDocExportLinksConfig.ValidateMimeType(_mimeType))
            {
                string correctExt = null;

                correctExt = _googleDocExportLinksConfig.GetDocumentType(_mimeType);
                _name = _name + "." + correctExt;
            }
        }
        /// <summary>
        /// Overwrites this file's content. It loads metadata first if it hasn't been loaded,
        /// because the upload derives its content type from _name. length is the total byte count
        /// declared to the upload session.
        /// </summary>
        public Task<ICloudFile> WriteStream(long length, Func<long, Stream, Task> writeAction, CancellationToken cancellationToken)
        {
            return Task<ICloudFile>.Factory.StartNewTCS(tcs =>
            {
                if (!Loaded)
                {
                    Load().ContinueWithTCS(tcs, () =>
                    {
                        WriteStreamTCS(tcs, length, writeAction, cancellationToken);
                    });
                }
                else
                {
                    WriteStreamTCS(tcs, length, writeAction, cancellationToken);
                }
            });
        }

        /// <summary>
        /// Copies the file into the caller's stream and reports progress through progress. It
        /// follows the same load-when-the-URL-is-missing rule as ReadStream, but there is no
        /// rate-limit retry here.
        /// </summary>
        public Task DownloadExternal(System.IO.Stream stream, CancellationToken cancellationToken, Action<long> progress)
        {
            return Task.Factory.StartNewTCS(tcs =>
            {
                string downloadUrl = GetDownloadUrl();
                if (downloadUrl == null)
                {
                    Load().ContinueWithTCS(tcs, () =>
                    {
                        downloadUrl = GetDownloadUrl();
                        GoogleDriveAPI.DownloadExternal(downloadUrl, stream, cancellationToken, progress, _oauth).CompleteWithTCS(tcs);
                    });
                }
                else
                {
                    GoogleDriveAPI.DownloadExternal(downloadUrl, stream, cancellationToken, progress, _oauth).CompleteWithTCS(tcs);
                }
            });
        }

        /// <summary>
        /// Replaces this file's content with the whole of stream. Only a missing name triggers
        /// Load, because the name drives the content type.
        /// </summary>
        public Task<ICloudFile> UploadExternal(System.IO.Stream stream, CancellationToken cancellationToken, Action<long> progress)
        {
            return Task<ICloudFile>.Factory.StartNewTCS(tcs =>
            {
                if (_name == null)
                {
                    Load().ContinueWithTCS(tcs, () =>
                    {
                        WriteStreamTCSExternal(tcs, stream, cancellationToken, progress);
                    });
                }
                else
                {
                    WriteStreamTCSExternal(tcs, stream, cancellationToken, progress);
                }
            });
        }
        
        /// <summary>
        /// A two-step resumable upload. PrepareResumableUpload receives this ItemId and returns the
        /// upload location; the folder's create path omits the id. ResumableUpload then sends
        /// length bytes produced by writeAction. FinishUpload completes tcs with this object, not
        /// with the returned metadata. Only the preparation step has a rate-limit retry.
        /// </summary>
        private void WriteStreamTCS(TaskCompletionSource<ICloudFile> tcs, long length, Func<long, Stream, Task> writeAction, CancellationToken cancellationToken)
        {
            string contentType = CloudMimeTypeMapping.GetMimeType(_name);
            GoogleDriveAPI.PrepareResumableUpload(_name, ParentId, contentType, length, _oauth, cancellationToken, ItemId).ContinueWithTCSTask(tcs, locationTask =>
            {
                switch (locationTask.Status)
                {
                    case TaskStatus.RanToCompletion:
                        GoogleDriveAPI.ResumableUpload(locationTask.Result, contentType, length, writeAction, _oauth, cancellationToken).ContinueWithTCS(tcs, file =>
                        {
                            FinishUpload(tcs, this);
                        });
                        break;

                    case TaskStatus.Faulted:
                        if (locationTask.Exception != null)
                        {
                            if (locationTask.Exception?.InnerException is CloudRateLimitException)
                            {
                                Utils.DelayExecute((locationTask.Exception.InnerException as CloudRateLimitException).DelaySeconds * 1000, cancellationToken, () =>
                                {
                                    WriteStreamTCS(tcs, length, writeAction, cancellationToken);
                                },
                                () =>
                                {
                                    tcs.TrySetCanceled();
                                });
                            }
                            else
                            {
                                tcs.TrySetException(locationTask.Exception.InnerException);
                            }
                        }
                        break;

                    case TaskStatus.Canceled:
                        tcs.TrySetCanceled();
                        break;
                }
            });
        }

        /// <summary>
        /// Same flow as WriteStreamTCS. stream.Length is used as the declared size, and
        /// Utils.UploadAction turns the stream into the write callback that also reports progress.
        /// A rate-limit retry repeats the preparation with the same stream.
        /// </summary>
        private void WriteStreamTCSExternal(TaskCompletionSource<ICloudFile> tcs, System.IO.Stream stream, CancellationToken cancellationToken, Action<long> progress)
        {
            string contentType = CloudMimeTypeMapping.GetMimeType(_name);
            GoogleDriveAPI.PrepareResumableUpload(_name, ParentId, contentType, stream.Length, _oauth, cancellationToken, ItemId).ContinueWithTCSTask(tcs, locationTask =>
            {
                switch (locationTask.Status)
                {
                    case TaskStatus.RanToCompletion:
                        GoogleDriveAPI.ResumableUpload(locationTask.Result, contentType, stream.Length, Utils.UploadAction(stream, cancellationToken, progress), _oauth, cancellationToken).ContinueWithTCS(tcs, file =>
                        {
                            FinishUpload(tcs, this);
                        });
                        break;

                    case TaskStatus.Faulted:
                        if (locationTask.Exception != null)
                        {
                            if (locationTask.Exception?.InnerException is CloudRateLimitException)
                            {
                                Utils.DelayExecute((locationTask.Exception.InnerException as CloudRateLimitException).DelaySeconds * 1000, cancellationToken, () =>
                                {
                                    WriteStreamTCSExternal(tcs, stream, cancellationToken, progress);
                                },
                                () =>
                                {
                                    tcs.TrySetCanceled();
                                });
                            }
                            else
                            {
                                tcs.TrySetException(locationTask.Exception.InnerException);
                            }
                        }
                        break;

                    case TaskStatus.Canceled:
                        tcs.TrySetCanceled();
                        break;
                }
            });
        }

        /// <summary>
        /// Once loaded, returns the cached _dateTaken. Otherwise it fetches the metadata directly
        /// and parses imageMediaMetadata.time without storing the result. The text splits on a
        /// space into a date part and a time part, each split on ':', so the layout "YYYY:MM:DD
        /// hh:mm:ss" yields year, month, day, hour, minute and second. Missing metadata or a
        /// missing time gives null.
        /// </summary>
        public Task<DateTime?> GetImageDateTaken(CancellationToken cancellationToken = default(CancellationToken))
        {
            if(_loaded)
                return Task<DateTime?>.Factory.CompletedTask(_dateTaken);

            return Task<DateTime?>.Factory.StartNewTCS(tcs =>
            {
                GoogleDriveAPI.Get(ItemId, _resourceKey, _oauth, cancellationToken).ContinueWithTCS(tcs, fileInfo =>
                {
                    DateTime? dateTaken = null;
                    if(fileInfo.imageMediaMetadata != null && fileInfo.imageMediaMetadata.time != null)
                    {
                        var sections = fileInfo.imageMediaMetadata.time.Split(' ');
                        var parseDate = sections[0].Split(':');
                        var parseTime = sections[1].Split(':');

                        // Assuming it's already local
                        dateTaken = new DateTime(Convert.ToInt32(parseDate[0]), //year
                            Convert.ToInt32(parseDate[1]), Convert.ToInt32(parseDate[2]), //month, day
                            Convert.ToInt32(parseTime[0]), Convert.ToInt32(parseTime[1]), Convert.ToInt32(parseTime[2]));//hour, min, sec
                    }

                    tcs.TrySetResult(dateTaken);
                });
            });
        }
    }
}
