/*
 * Represents a Box file entry whose server calls go through BoxAPI. WriteStream, Delete and
 * UploadExternal first load the record when needed so the current sha1 can be sent. When the
 * server answers with a precondition failure, they reload and retry the whole call. Load, rename
 * and writes refresh this instance from the returned record. Move and copy instead return a new
 * BoxFile with an unloaded stub parent and leave this instance untouched. Thumbnails are retried
 * after the delay the server asks for, and a missing thumbnail gives a null result.
 */
using System;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

using CloudStorageService.Box.API.Json;
using CloudStoragePicker;
using File = CloudStorageService.Box.API.Json.File;

namespace CloudStorageService.Box
{
    internal class BoxFile : BoxEntry, ICloudFile, ICloudFileReadWrite, ICloudFileDownloadUploadExternal, ICloudFileThumbnail
    {
        /// <summary>
        /// Creates an unloaded file with only an id and a name. Size stays 0 and sha1 stays null
        /// until Load runs.
        /// </summary>
        public BoxFile(string id, string filename, BoxFolder parentFolder, BoxService service)
            : base(id, parentFolder, service)
        {
            _name = filename;
        }

        /// <summary>
        /// The file is loaded at once: OnLoad copies the name, dates, parent, size and sha1 from
        /// the record.
        /// </summary>
        public BoxFile(File file, BoxFolder parentFolder, BoxService service)
            : base(file.id, parentFolder, service)
        {
            OnLoad(file);
        }

        /// <summary>
        /// On failure, a not-found error is rewrapped with this file's name by
        /// CloudFileNotFoundHandler.
        /// </summary>
        public override Task Load()
        {
            return Task.Factory.StartNewTCS(tcs =>
            {
                BoxAPI.File(_id, _service).ContinueWithExceptionHandlerTCS(tcs, (file) =>
                {
                    OnLoad(file);
                    tcs.TrySetResult();
                }
                , (ptcs, exception) => CloudFileNotFoundHandler(ptcs, exception)
                );
            }
            );
        }

        /// <summary>
        /// Runs the base copy first and then adds size and sha1. This method hides the base OnLoad
        /// rather than overriding it, so only calls made through a BoxFile reach it.
        /// </summary>
        protected void OnLoad(API.Json.File file)
        {
            base.OnLoad(file);
            _fileSize = file.size;
            _sha1 = file.sha1;
        }

        #region ICloudFile members
        public long FileSize
        {
            get { return _fileSize;  }
        }

        public Task<Bitmap> GetThumbnail(CancellationToken cancellationToken = default(CancellationToken))
        {
            return Task<Bitmap>.Factory.StartNewTCS(tcs =>
            {
                GetThumbnailTCS(tcs, cancellationToken);
            }
            );
        }
        /// <summary>
        /// This method retries itself. After a CloudThumbnailRetryException with DelaySeconds 3, it
        /// waits 3 * 1000 = 3000 ms and then calls itself again with the same completion source.
        /// The wait uses CancellationToken.None, but the next request still gets the caller's
        /// token. A not-found error gives a null bitmap, and any other outcome is handed to the
        /// source as is.
        /// </summary>
        private void GetThumbnailTCS(TaskCompletionSource<Bitmap> tcs, CancellationToken cancellationToken)
        {
            BoxAPI.Thumbnail(_id, _service, cancellationToken).ContinueWithTCSTask(tcs, (task) =>
            {
                if (task.IsFaulted)
                {
                    var innerException = task.Exception.InnerException;
                    if (innerException is CloudThumbnailRetryException)
                    {
                        Utils.DelayExecute((innerException as CloudThumbnailRetryException).DelaySeconds * 1000, System.Threading.CancellationToken.None, () => GetThumbnailTCS(tcs, cancellationToken), null);
                    }
                    else if (innerException is CloudThumbnailNotFoundException)
                        tcs.SetResult(null);
                    else
                        task.TransferToTCS(tcs);
                }
                else
                    task.TransferToTCS(tcs);
            }
            );
        }
        #endregion

        #region ICloudFileReadWrite members
        /// <summary>
        /// The range offset and size go unchanged to BoxAPI.Download, which calls readAction with
        /// the stream.
        /// </summary>
        public Task ReadStream(Func<long, Stream, Task> readAction, long rangeOffset, long rangeSize, CancellationToken cancellationToken)
        {
            return BoxAPI.Download(_id, readAction, rangeOffset, rangeSize, _service, cancellationToken);
        }

        /// <summary>
        /// An unloaded file is loaded first, and the method then re-enters itself. The nested task
        /// completes the outer source, so the caller sees a single task.
        /// </summary>
        public Task<ICloudFile> WriteStream(long length, Func<long, Stream, Task> writeAction, CancellationToken cancellationToken)
        {
            return Task<ICloudFile>.Factory.StartNewTCS(tcs =>
            {
                if (!_loaded)
                {
                    Load().ContinueWithTCS(tcs, () => WriteStream(length, writeAction, cancellationToken).CompleteWithTCS(tcs));
                    return;
                }

                // The sha1 from the last load goes along with the upload. When the server's copy
                // has changed since that load, this fails with a precondition error.
                BoxAPI.UpdateFile(_name, _id, _sha1, length, writeAction, _service, cancellationToken).ContinueWithExceptionHandlerTCS(tcs, (file) =>
                {
                    OnLoad(file);
                    tcs.TrySetResult(this);
                }, (ptcs, ex) =>
                {
                    // After a precondition failure, the file is reloaded to get the current sha1
                    // and the whole write is retried. writeAction runs again on the retry, so it
                    // must be able to produce the content more than once.
                    var PCFExcp = ex.InnerException as CloudPreconditionFailedException;
                    if (PCFExcp != null)
                    {
                        Load().ContinueWithTCS(ptcs, () => WriteStream(length, writeAction, cancellationToken).CompleteWithTCS(ptcs));
                    }
                    else
                        ptcs.TrySetException(ex.InnerExceptions);
                }
                );
            }
            );
        }
        #endregion

        #region ICloudEntry members
        /// <summary>
        /// The returned record refreshes this instance, and the same object is the result.
        /// </summary>
        public override Task<ICloudEntry> Rename(string name)
        {
            return Task<ICloudEntry>.Factory.StartNewTCS(tcs =>
            {
                BoxAPI.RenameFile(_id, name, _service).ContinueWithTCS(tcs, (file) =>
                {
                    OnLoad(file);
                    tcs.TrySetResult(this);
                }
                );
            }
            );
        }

        /// <summary>
        /// The result is a new BoxFile, while this instance keeps its old parent. When the record
        /// reports no parent, null is passed and OnLoad in the constructor replaces it with a stub
        /// of root folder "0".
        /// </summary>
        public override Task<ICloudEntry> Move(ICloudFolder folder)
        {
            return Task<ICloudEntry>.Factory.StartNewTCS(tcs =>
            {
                BoxAPI.MoveFile(_id, null, folder.Id, _service).ContinueWithTCS(tcs, (file) =>
                {
                    BoxFolder pFolder = file.parent == null ? null : new BoxFolder(file.parent.id, null, null, _service);
                    tcs.TrySetResult(new BoxFile(file, pFolder, _service));
                }
                );
            }
            );
        }

        /// <summary>
        /// A null name is passed, so the copy's name is left to BoxAPI.CopyFile. The result is a
        /// new entry built from the record the server returns.
        /// </summary>
        public override Task<ICloudEntry> Copy(ICloudFolder folder)
        {
            return Task<ICloudEntry>.Factory.StartNewTCS(tcs =>
            {
                BoxAPI.CopyFile(_id, null, folder.Id, _service).ContinueWithTCS(tcs, (file) =>
                {
                    BoxFolder pFolder = file.parent == null ? null : new BoxFolder(file.parent.id, null, null, _service);
                    tcs.TrySetResult(new BoxFile(file, pFolder, _service));
                }
                );
            }
            );
        }

        /// <summary>
        /// This is the same as Move(folder), but the new name is passed through to BoxAPI.MoveFile.
        /// </summary>
        public override Task<ICloudEntry> Move(ICloudFolder folder, string name)
        {
            return Task<ICloudEntry>.Factory.StartNewTCS(tcs =>
            {
                BoxAPI.MoveFile(_id, name, folder.Id, _service).ContinueWithTCS(tcs, (file) =>
                {
                    BoxFolder pFolder = file.parent == null ? null : new BoxFolder(file.parent.id, null, null, _service);
                    tcs.TrySetResult(new BoxFile(file, pFolder, _service));
                }
                );
            }
            );
        }

        /// <summary>
        /// This is the same as Copy(folder), but the new name is passed through to BoxAPI.CopyFile.
        /// </summary>
        public override Task<ICloudEntry> Copy(ICloudFolder folder, string name)
        {
            return Task<ICloudEntry>.Factory.StartNewTCS(tcs =>
            {
                BoxAPI.CopyFile(_id, name, folder.Id, _service).ContinueWithTCS(tcs, (file) =>
                {
                    BoxFolder pFolder = file.parent == null ? null : new BoxFolder(file.parent.id, null, null, _service);
                    tcs.TrySetResult(new BoxFile(file, pFolder, _service));
                }
                );
            }
            );
        }

        /// <summary>
        /// This follows the same load-then-send-sha1 pattern as WriteStream, and a precondition
        /// failure leads to a reload and a full retry. On success the file is marked unloaded, so
        /// any later use reloads its record.
        /// </summary>
        public override Task Delete(CancellationToken cancellationToken = default(CancellationToken))
        {
            return Task.Factory.StartNewTCS(tcs =>
            {
                if (!_loaded)
                {
                    Load().ContinueWithTCS(tcs, () => Delete(cancellationToken).CompleteWithTCS(tcs));
                    return;
                }

                BoxAPI.DeleteFile(_id, _sha1, _service, cancellationToken).ContinueWithExceptionHandlerTCS(tcs, () =>
                    {
                        _loaded = false;
                        tcs.TrySetResult();
                    }, (ptcs, ex) =>
                    {
                        var PCFExcp = ex.InnerException as CloudPreconditionFailedException;
                        if (PCFExcp != null)
                        {
                            Load().ContinueWithTCS(ptcs, () => Delete(cancellationToken).CompleteWithTCS(ptcs));
                        }
                        else
                            ptcs.TrySetException(ex.InnerExceptions);
                    }
                    );
            }
            );
        }

        /// <summary>
        /// The same instance is returned, but marked unloaded. Its fields keep their values from
        /// before the restore until a reload.
        /// </summary>
        public override Task<ICloudEntry> Restore()
        {
            return Task<ICloudEntry>.Factory.StartNewTCS(tcs =>
            {
                BoxAPI.RestoreFile(_id, _service).ContinueWithTCS(tcs, ()=>
                {
                    _loaded = false; // To force a reload next time
                    tcs.TrySetResult(this);
                }
                );
            }
            );
        }

        public override Task<Uri> GetSharedLink()
        {
            return BoxAPI.GetFileSharedLink(_id, _service);
        }

        /// <summary>
        /// Only the id is sent: neither the sha1 nor the cancellation token reaches
        /// BoxAPI.TrashFile. The file is then marked unloaded.
        /// </summary>
        public override Task TrashDelete(CancellationToken cancellationToken = default(CancellationToken))
        {
            return Task.Factory.StartNewTCS(tcs =>
            {
                BoxAPI.TrashFile(Id, _service).ContinueWithTCS(tcs, () =>
                {
                    _loaded = false; // To force a reload next time
                    tcs.SetResult();
                }
                );
            }
            );
        }
        #endregion

        /// <summary>
        /// Content is written into the caller's stream, and progress is reported through the
        /// callback.
        /// </summary>
        public Task DownloadExternal(Stream stream, CancellationToken cancellationToken, Action<long> progress)
        {
            return BoxAPI.DownloadExternal(_id, stream, cancellationToken, progress, _service);
        }

        /// <summary>
        /// This uses the load-then-sha1 pattern too, but it spots a precondition failure by the
        /// exception message prefix "Precondition failed (412)" rather than by the exception type.
        /// The same stream object is handed to the retry.
        /// </summary>
        public Task<ICloudFile> UploadExternal(Stream stream, CancellationToken cancellationToken, Action<long> progress)
        {
            return Task<ICloudFile>.Factory.StartNewTCS(tcs =>
            {
                if (!_loaded)
                {
                    Load().ContinueWithTCS(tcs, () => UploadExternal(stream, cancellationToken, progress).CompleteWithTCS(tcs));
                    return;
                }

                BoxAPI.UpdateFileExternal(_name, _id, _sha1, stream, cancellationToken, progress, _service).ContinueWithExceptionHandlerTCS(tcs, (file) =>
                    {
                        OnLoad(file);
                        tcs.TrySetResult(this);
                    }, (ptcs, ex) =>
                    {
                        if (ex.InnerException.Message.StartsWith("Precondition failed (412)"))
                        {
                            Load().ContinueWithTCS(ptcs, () => UploadExternal(stream, cancellationToken, progress).CompleteWithTCS(ptcs));
                        }
                        else
                            ptcs.TrySetException(ex.InnerExceptions);
                    }
                    );
            }
            );
        }

        /// <summary>
        /// This holds the size from the last loaded record, and stays 0 for files built from an id
        /// and name until they are loaded.
        /// </summary>
        private long _fileSize;
        private string _sha1; // optional parameter for upload
    }
}
