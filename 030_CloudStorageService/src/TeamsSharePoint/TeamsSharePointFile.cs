/*
 * Adds file behavior to a drive item: ranged downloads, thumbnails and resumable uploads. Download
 * and Upload call Load first when needed, because downloads need the download URL and uploads need
 * the parent folder that OnLoad can rebuild. A fresh upload removes a leftover empty
 * "~temp_"-named item in the parent folder, then opens an upload session and sends the stream
 * starting from the session's first expected range. A failed upload attaches its upload URL to the
 * exception. Passing that URL back as extraResumableData makes Upload query the session status and
 * continue from the server's next range.
 */
using CloudStorageService.OAuth2;
using System;
using System.Threading;
using System.Threading.Tasks;

using System.IO;
using System.Drawing;

namespace CloudStorageService.TeamsSharePoint
{
    class TeamsSharePointFile : TeamsSharePointEntry, ICloudFile, ICloudFileDownloadUpload, ICloudFileThumbnail
    {
        /// <summary>
        /// Both are set only by OnLoad; _downloadUrl stays null until the entry has been loaded
        /// from server data.
        /// </summary>
        long _fileSize;
        string _downloadUrl;

        public TeamsSharePointFile(string id, string name, TeamsSharePointFolder parentFolder, TeamsSharePointService service)
            : base(id, name, parentFolder, service) { }

        public TeamsSharePointFile(string teamId, ItemInfo itemInfo, TeamsSharePointFolder parentFolder, TeamsSharePointService service)
            : base(teamId, itemInfo, parentFolder, service) { }

        public long FileSize
        {
            get { return _fileSize; }
        }

        /// <summary>
        /// Uses the download URL from the last load, so the entry is loaded first when it is
        /// unloaded or has no URL. rangeOffset and rangeSize go straight to the request, and the
        /// bytes are written to the stream with progress reports through Utils.DownloadAction.
        /// </summary>
        public Task Download(long rangeOffset, long rangeSize, Stream stream, CancellationToken cancellationToken, Action<long> progress)
        {
            Task loadTask = Task.Factory.CompletedTask();
            if (!_loaded || string.IsNullOrEmpty(_downloadUrl))
            {
                loadTask = Load();
            }

            return Task.Factory.StartNewTCS(tcs =>
            {
                loadTask.ContinueWithTCS(tcs, () =>
                {
                    TeamsSharePointAPI.DownloadFile(_downloadUrl, rangeOffset, rangeSize, 
                                                    Utils.DownloadAction(stream, cancellationToken, progress), 
                                                    _service, cancellationToken).CompleteWithTCS(tcs);
                });
            });
        }

        /// <summary>
        /// Fetches the thumbnail by drive and item id without loading the entry.
        /// </summary>
        public Task<Bitmap> GetThumbnail(CancellationToken cancellationToken = default(CancellationToken))
        {
            return Task<Bitmap>.Factory.StartNewTCS(tcs =>
            {
                TeamsSharePointAPI.GetThumbnail(DriveId, ItemId, _service, cancellationToken)
                    .CompleteWithTCS(tcs);
            });
        }

        /// <summary>
        /// Without a parent, the entry is loaded first so that OnLoad can rebuild the parent from
        /// the parent path; CreateUploadSession needs a four-part parent id. A non-null
        /// extraResumableData (an upload URL from an earlier failure) selects resuming over a fresh
        /// upload.
        /// </summary>
        public Task<ICloudFile> Upload(Stream stream, CancellationToken cancellationToken, Action<long> progress, object extraResumableData = null)
        {
            return Task<ICloudFile>.Factory.StartNewTCS(tcs =>
            {
                Task loadTask = Task.Factory.CompletedTask();
                if(Parent == null)
                {
                    loadTask = Load();
                }

                loadTask.ContinueWithTCS(tcs, () =>
                {
                    if (extraResumableData == null)
                    {
                        NormalUpload(stream, cancellationToken, progress).CompleteWithTCS(tcs);
                    }
                    else
                    {
                        ResumeUpload(stream, cancellationToken, progress, extraResumableData).CompleteWithTCS(tcs);
                    }
                });
            });
        }

        /// <summary>
        /// After the base fields, records the size and the download URL that Download depends on.
        /// </summary>
        protected override void OnLoad(ItemInfo itemInfo)
        {
            base.OnLoad(itemInfo);
            _fileSize = itemInfo.size;
            _downloadUrl = itemInfo.downloadUrl;
        }

        #region private
        /// <summary>
        /// Lists the parent folder to find a leftover empty item named "~temp_" plus this file's
        /// name, e.g. "~temp_a.txt" for "a.txt". When the parent id is not four-part, this entry's
        /// own item id is listed instead.
        /// </summary>
        private Task<ICloudFile> NormalUpload(Stream stream, CancellationToken cancellationToken, Action<long> progress)
        {
            return Task<ICloudFile>.Factory.StartNewTCS(tcs =>
            {
                string[] splited = _parentFolder.Id.Split('<');
                string destinationId = splited.Length == 4 ? splited[2] : ItemId;

                TeamsSharePointAPI.ListItems(DriveId, destinationId, string.Empty, _service, cancellationToken)
                    .ContinueWithTCSTask(tcs, (task) =>
                    {
                        switch (task.Status)
                        {
                            case TaskStatus.RanToCompletion:
                                ItemInfos infos = task.Result;
                                string uploadingName = "~temp_" + Name;

                                int i = 0;
                                for (i = 0; i < infos.itemInfos.Length; i++)
                                {
                                    ItemInfo info = infos.itemInfos[i];
                                    // Only the first empty match is deleted, and the session
                                    // starts after that delete; the break keeps i below the
                                    // length, so the session is not started a second time below.
                                    if (info.name == uploadingName && info.size == 0)
                                    {
                                        TeamsSharePointAPI.DeleteItem(DriveId, info.id, _service, cancellationToken)
                                            .ContinueWithTCS(tcs, () =>
                                            {
                                                CreateUploadSession(tcs, stream, cancellationToken, progress);
                                            });
                                        break;
                                    }
                                }

                                // i equals the length only when the loop ran to the end without a
                                // match, which includes an empty listing.
                                if (i == infos.itemInfos.Length)
                                {
                                    CreateUploadSession(tcs, stream, cancellationToken, progress);
                                }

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

        /// <summary>
        /// extraResumableData is read as the upload URL string. The status request returns the next
        /// expected range, and its failures also carry the URL on as resumable data.
        /// </summary>
        private Task<ICloudFile> ResumeUpload(Stream stream, CancellationToken cancellationToken, Action<long> progress, object extraResumableData)
        {
            return Task<ICloudFile>.Factory.StartNewTCS(tcs =>
            {
                string uploadUrl = extraResumableData as string;
                TeamsSharePointAPI.RequestUploadStatus(uploadUrl, _service, cancellationToken)
                    .ContinueWithExceptionHandlerTCS(tcs, (nextRange) =>
                    {
                        // A next range beginning with '0', e.g. "0-", takes the restart path; any
                        // other, e.g. "1048576-", continues the same session from that range.
                        if (nextRange[0] == '0')
                        {
                            /* Previous session has been succeeded on the server. start the upload session from the scratch */
                            TeamsSharePointAPI.RequestUploadCancel(uploadUrl, _service, cancellationToken).IgnoreExceptions()
                                .ContinueWithTCS(tcs, () =>
                                {
                                    CreateUploadSession(tcs, stream, cancellationToken, progress);
                                });
                        }
                        else
                        {
                            TeamsSharePointAPI.ResumableUploadMain(uploadUrl, nextRange, stream.Length, stream, progress, _service, cancellationToken)
                                .ContinueWithTCSTask(tcs, (task) =>
                                {
                                    switch (task.Status)
                                    {
                                        case TaskStatus.RanToCompletion:
                                            // On success, the returned item refreshes this entry,
                                            // and the entry itself is the result.
                                            OnLoad(task.Result);
                                            tcs.TrySetResult(this);
                                            break;
                                        case TaskStatus.Canceled:
                                            // A cancelled upload also sends a cancel for the
                                            // server session, ignoring its errors, before the task
                                            // is marked cancelled.
                                            TeamsSharePointAPI.RequestUploadCancel(uploadUrl, _service, cancellationToken)
                                                .IgnoreExceptions()
                                                .ContinueWithTCS(tcs, () =>
                                                {
                                                    tcs.TrySetCanceled();
                                                });
                                            break;
                                        case TaskStatus.Faulted:
                                            // The fault keeps the URL attached, so the same
                                            // session can be resumed.
                                            ResumableUploadExceptionHandler(tcs, task.Exception, uploadUrl);
                                            break;
                                    }
                                });
                        }
                    }, ResumableUploadExceptionHandler, uploadUrl);
            });
        }

        /// <summary>
        /// Opens a session named after this file in the parent folder's item on this entry's drive,
        /// then uploads the whole stream starting from the session's first expected range. Throws
        /// when the parent id is not four-part.
        /// </summary>
        private void CreateUploadSession(TaskCompletionSource<ICloudFile> tcs, Stream stream, CancellationToken cancellationToken, Action<long> progress)
        {
            string[] splited = _parentFolder.Id.Split('<');
            if (splited.Length != 4)/* parentFolder should've been set by previous task */
            {
                throw new ArgumentException();        
            }

            TeamsSharePointAPI.CreateUploadSession(DriveId, splited[2], Name, _service, cancellationToken)
                .ContinueWithTCS(tcs, session =>
                {
                    /* Start the upload from beginning */
                    TeamsSharePointAPI.ResumableUploadMain(session.uploadUrl, session.nextExpectedRanges[0], stream.Length, stream, progress, _service, cancellationToken)
                        .ContinueWithTCSTask(tcs, (task) =>
                        {
                            switch (task.Status)
                            {
                                case TaskStatus.RanToCompletion:
                                    OnLoad(task.Result);
                                    tcs.TrySetResult(this);
                                    break;
                                case TaskStatus.Canceled:
                                    TeamsSharePointAPI.RequestUploadCancel(session.uploadUrl, _service, cancellationToken)
                                        .IgnoreExceptions()
                                        .ContinueWithTCS(tcs, () =>
                                        {
                                            tcs.TrySetCanceled();
                                        });
                                    break;
                                case TaskStatus.Faulted:
                                    // The session URL becomes the resumable data, which Upload
                                    // accepts back as extraResumableData.
                                    ResumableUploadExceptionHandler(tcs, task.Exception, session.uploadUrl);
                                    break;
                            }
                        });
                });
        }
        #endregion
    }
}
