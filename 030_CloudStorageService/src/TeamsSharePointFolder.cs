/*
 * Implements folder operations on a team's drive items by chaining asynchronous API calls into
 * task completion sources. Listing and searching follow the server's nextLink pages recursively,
 * accumulating into one shared list, and complete the task only after the last page. Uploads open
 * an upload session and send the stream through ResumableUploadMain. A zero-length stream instead
 * sends a single zero byte, and a resume first asks the stored upload url for its next expected
 * range. Items become folder or file entries depending on which facet is set. Not-found and
 * not-modified errors give an empty result instead of a failure.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Permissions;
using System.Threading;
using System.Threading.Tasks;

namespace CloudStorageService
{
    namespace TeamsSharePoint
    {
        internal class TeamsSharePointFolder : TeamsSharePointEntry, ICloudFolder, ICloudFolderCreateFileUpload, ICloudFolderSearchFiles
        {
            public TeamsSharePointFolder(string id, string name, TeamsSharePointFolder parentFolder, TeamsSharePointService service)
                : base(id, name, parentFolder, service)
            {
            }

            public TeamsSharePointFolder(string teamId, ItemInfo itemInfo, TeamsSharePointFolder parentFolder, TeamsSharePointService service)
                : base(teamId, itemInfo, parentFolder, service)
            {
            }

            #region Fields & Properties

            /// <summary>
            /// Adds space-usage denial and refresh prevention to whatever the base entry already
            /// allows.
            /// </summary>
            public override EntryCapability Capability => (base.Capability | EntryCapability.DenySpaceUsage | EntryCapability.PreventRefresh);
            
            /// <summary>
            /// Only name-contains searching is advertised; SearchFiles rewrites wildcards to fit
            /// that.
            /// </summary>
            public virtual SearchCapability SearchCapability => SearchCapability.NameContains;

            #endregion

            #region Methods
            
            /// <summary>
            /// Creates a file by opening an upload session and sending a one-byte zero-filled
            /// stream from the first range the server expects. On success the returned item is
            /// wrapped as a file whose parent is this folder.
            /// </summary>
            public virtual Task<ICloudFile> CreateFile(string name, CancellationToken cancellationToken)
            {
                return Task.Factory.StartNewTCS<ICloudFile>(tcs =>
                {
                    TeamsSharePointAPI.CreateUploadSession(DriveId, ItemId, name, _service, cancellationToken).ContinueWithTCS(tcs, (session) =>
                    {
                        // The progress callback is a no-op, so callers get no progress reports on
                        // this path.
                        TeamsSharePointAPI.ResumableUploadMain(session.uploadUrl, session.nextExpectedRanges[0], 1, new MemoryStream(new byte[1]), (progressInBytes) => {}, _service, cancellationToken).ContinueWithTCSTask(tcs, (task)=> {
                            switch (task.Status)
                            {
                                case TaskStatus.RanToCompletion:
                                    tcs.TrySetResult(new TeamsSharePointFile(TeamId, task.Result, this, _service));
                                    return;
                                case TaskStatus.Canceled:
                                    // On cancellation the server session is cancelled first, with
                                    // its errors ignored, and only after that request finishes is
                                    // the task marked cancelled.
                                    TeamsSharePointAPI.RequestUploadCancel(session.uploadUrl, _service, cancellationToken).IgnoreExceptions().ContinueWithTCS(tcs, () =>
                                    {
                                        tcs.TrySetCanceled();
                                    });
                                    return;
                                case TaskStatus.Faulted:
                                    // Unlike the other upload paths, a fault here passes the whole
                                    // aggregate exception on without
                                    // ResumableUploadExceptionHandler.
                                    tcs.TrySetException(task.Exception);
                                    return;
                            }
                        });
                    });

                });
            }

            /// <summary>
            /// Picks one of three paths. A zero-length stream goes to CreateFile and ignores
            /// extraResumableData. A null extraResumableData starts a fresh upload. Any other value
            /// is handed to ResumeUpload, which expects the upload url string of an earlier
            /// session. Reading stream.Length throws for streams that cannot seek.
            /// </summary>
            public virtual Task<ICloudFile> CreateFileUpload(string name, Stream stream, CancellationToken cancellationToken, Action<long> progress, Object extraResumableData = null)
            {
                if (stream.Length == 0)
                    return CreateFile(name, cancellationToken);

                if (extraResumableData == null)
                    return NormalUpload(DriveId, ItemId, name, stream, cancellationToken, progress);
                else
                    return ResumeUpload(DriveId, ItemId, name, stream, cancellationToken, progress, extraResumableData);
            }

            /// <summary>
            /// Creates the child folder through the API and wraps the returned item as a folder
            /// under this one. Faults are routed to CloudFileNotFoundHandler.
            /// </summary>
            public virtual Task<ICloudFolder> CreateFolder(string name, CancellationToken cancellationToken = default(CancellationToken))
            {
                return Task.Factory.StartNewTCS<ICloudFolder>(tcs =>
                {
                    TeamsSharePointAPI.CreateFolder(DriveId, ItemId, name, _service, cancellationToken).ContinueWithExceptionHandlerTCS(tcs, (folder) =>
                    {
                        tcs.TrySetResult(new TeamsSharePointFolder(TeamId, folder, this, _service));
                    },
                    CloudFileNotFoundHandler<ICloudFolder>);
                });
            }

            /// <summary>
            /// Starts paging with an empty next-page link. ListItemPages fills entryList and
            /// completes tcs itself.
            /// </summary>
            public virtual Task<ICloudEntry[]> List(CancellationToken cancellationToken = default(CancellationToken))
            {
                return Task.Factory.StartNewTCS<ICloudEntry[]>(tcs =>
                {
                    List<TeamsSharePointEntry> entryList = new List<TeamsSharePointEntry>();
                    ListItemPages(entryList, DriveId, ItemId, string.Empty, tcs, cancellationToken);
                });
            }
            
            public virtual Task<ICloudEntry[]> SearchFiles(string name, SearchOptions searchOptions,
                Action<ICloudEntry[]> enumCloudEntryVirtualizationAction, CancellationToken cancellationToken = default(CancellationToken))
            {
                return Task.Factory.StartNewTCS<ICloudEntry[]>(tcs =>
                {
                    List<TeamsSharePointEntry> entryList = new List<TeamsSharePointEntry>();

                    // Wildcards are rewritten before the query: '?' becomes '.' and '*' becomes a
                    // space, so "a*b?.txt" turns into "a b..txt".
                    name = name.Replace("?", ".").Replace("*", " ");
                    SearchItemPages(entryList, DriveId, ItemId, null, name, searchOptions, tcs, enumCloudEntryVirtualizationAction, cancellationToken);
                });
            }

            /// <summary>
            /// Fetches one page of children, appends it to the shared list, and calls itself with
            /// nextLink until no link is returned. Only then is tcs completed with everything
            /// gathered, so three pages of 200 items end as one array of 600.
            /// </summary>
            protected void ListItemPages(List<TeamsSharePointEntry> entries, string driveId, string itemId, string nextPageLink,
                TaskCompletionSource<ICloudEntry[]> tcs, CancellationToken cancellationToken)
            {
                TeamsSharePointAPI.ListItems(driveId, itemId, nextPageLink, _service, cancellationToken).ContinueWithTCSTask(tcs, (task) =>
                {
                    switch (task.Status)
                    {
                        case TaskStatus.RanToCompletion:
                            ItemInfos items = task.Result;

                            // Entries built from full item info keep this folder as their parent.
                            RetrieveEntries(entries, items, this);

                            if (!string.IsNullOrEmpty(items.nextLink))
                            {
                                ListItemPages(entries, driveId, itemId, items.nextLink, tcs, cancellationToken);
                            }
                            else
                            {
                                tcs.TrySetResult(entries.ToArray());
                            }
                            break;
                        case TaskStatus.Faulted:
                            // A missing folder or a not-modified reply yields an empty array
                            // rather than an error. Entries gathered from earlier pages are
                            // dropped in that case.
                            if ((task.Exception.InnerException is CloudFileNotFoundException) ||
                                         (task.Exception.InnerException is CloudNotModifiedException))
                            {
                                tcs.TrySetResult(new TeamsSharePointEntry[0]);
                            }
                            else
                            {
                                // Passing InnerExceptions keeps the caller's aggregate exception
                                // one level deep instead of nesting the received aggregate.
                                tcs.TrySetException(task.Exception.InnerExceptions);
                            }
                            break;
                        case TaskStatus.Canceled:
                            tcs.TrySetCanceled();
                            break;
                    }
                });
            }

            /// <summary>
            /// Works like ListItemPages for search results. Each hit is built from only its id and
            /// name with a null parent, using the id form TeamId&lt;drive&lt;item id&lt;item. Every
            /// page is added to the running list and, when a callback is given, also handed to it
            /// as soon as it arrives.
            /// </summary>
            protected void SearchItemPages(List<TeamsSharePointEntry> entries, string driveId, string itemId, string nextPageLink, string searchName, SearchOptions searchOptions,
                TaskCompletionSource<ICloudEntry[]> tcs, Action<ICloudEntry[]> enumCloudEntryVirtualizationAction, CancellationToken cancellationToken)
            {
                TeamsSharePointAPI.Search(driveId, itemId, searchName, nextPageLink, searchOptions, _service, cancellationToken).ContinueWithTCSTask(tcs, (task) =>
                {
                    switch (task.Status)
                    {
                        case TaskStatus.RanToCompletion:
                            ItemInfos itemInfos = task.Result;
                            List<TeamsSharePointEntry> pageEntries = new List<TeamsSharePointEntry>();
                            for (int i = 0; i < itemInfos.itemInfos.Length; i++)
                            {
                                var info = itemInfos.itemInfos[i];
                                if (info.folder != null)
                                {
                                    // The drive id used here is the parameter, so searches started
                                    // by the team folder label hits with the channel's drive
                                    // rather than this folder's.
                                    pageEntries.Add(new TeamsSharePointFolder(TeamId + "<" + driveId + "<" + info.id + "<item", info.name, null, _service));
                                }
                                else if (info.file != null)
                                {
                                    pageEntries.Add(new TeamsSharePointFile(TeamId + "<" + driveId + "<" + info.id + "<item", info.name, null, _service));
                                }
                            }

                            entries.AddRange(pageEntries);
                            // The callback runs once per page, so a long result reaches the caller
                            // in portions before the task completes.
                            enumCloudEntryVirtualizationAction?.Invoke(pageEntries.ToArray());

                            if (!string.IsNullOrEmpty(itemInfos.nextLink))
                            {
                                SearchItemPages(entries, driveId, itemId, itemInfos.nextLink, searchName, searchOptions, tcs, enumCloudEntryVirtualizationAction, cancellationToken);
                            }
                            else
                            {
                                // With a callback the hits were already delivered page by page, so
                                // the final result is empty. Without one it is the full
                                // accumulated list.
                                if (enumCloudEntryVirtualizationAction == null)
                                {
                                    tcs.TrySetResult(entries.ToArray());
                                }
                                else
                                {
                                    tcs.TrySetResult(new ICloudEntry[0]);
                                }
                            }
                            break;
                        case TaskStatus.Faulted:
                            if ((task.Exception.InnerException is CloudFileNotFoundException) ||
                                (task.Exception.InnerException is CloudNotModifiedException))
                            {
                                // As in listing, not-found and not-modified end the search with no
                                // entries; pages already sent to the callback are not taken back.
                                tcs.TrySetResult(new ICloudEntry[0]);
                            }
                            else
                            {
                                tcs.TrySetException(task.Exception.InnerExceptions);
                            }
                            break;
                        case TaskStatus.Canceled:
                            tcs.TrySetCanceled();
                            break;
                    }
                });
            }

            #region NormalUpload

            /// <summary>
            /// Before a fresh upload, this lists the first page of this folder's children. If one
            /// of them is a zero-size item named "~temp_" followed by Name, it is deleted. Only
            /// then is the upload session opened.
            /// </summary>
            private Task<ICloudFile> NormalUpload(string driveId, string itemId, string name, Stream stream, CancellationToken cancellationToken, Action<Int64> progress)
            {
                return Task.Factory.StartNewTCS<ICloudFile>(tcs =>
                {
                    TeamsSharePointAPI.ListItems(driveId, itemId, string.Empty, _service, cancellationToken).ContinueWithTCSTask(tcs, (task) =>
                    {
                        switch (task.Status)
                        {
                            case TaskStatus.RanToCompletion:
                                ItemInfos itemInfos = task.Result;
                                string tempName = "~temp_" + Name;
                                int i = 0;
                                for (; i < itemInfos.itemInfos.Length; i++)
                                {
                                    var item = itemInfos.itemInfos[i];
                                    if (item.name == tempName && item.size == 0)
                                    {
                                        // The session is created after the delete completes. The
                                        // break keeps i below the length, so the second
                                        // CreateUploadSession call below is skipped.
                                        TeamsSharePointAPI.DeleteItem(driveId, item.id, _service, cancellationToken).ContinueWithTCS(tcs, () =>
                                        {
                                            CreateUploadSession(tcs, driveId, itemId, name, stream, cancellationToken, progress);
                                        });
                                        break;
                                    }
                                }
                                // i equals the length only when no matching item was found, and
                                // this includes an empty listing.
                                if (i == itemInfos.itemInfos.Length)
                                {
                                    CreateUploadSession(tcs, driveId, itemId, name, stream, cancellationToken, progress);
                                }
                                break;
                            case TaskStatus.Faulted:
                                // A failed listing fails the upload; no session has been opened
                                // yet at this point.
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
            /// Opens a session and uploads the whole stream, from the first expected range up to
            /// stream.Length, reporting progress through the callback. Success wraps the returned
            /// item as a file in this folder.
            /// </summary>
            private void CreateUploadSession(TaskCompletionSource<ICloudFile> tcs, string driveId, string itemId, string name, Stream stream, CancellationToken cancellationToken, Action<Int64> progress)
            {
                TeamsSharePointAPI.CreateUploadSession(driveId, itemId, name, _service, cancellationToken).ContinueWithTCS(tcs, (session) =>
                {
                    TeamsSharePointAPI.ResumableUploadMain(session.uploadUrl, session.nextExpectedRanges[0], stream.Length, stream, progress, _service, cancellationToken).ContinueWithTCSTask(tcs, (task) =>
                    {
                        switch (task.Status)
                        {
                            case TaskStatus.RanToCompletion:
                                tcs.TrySetResult(new TeamsSharePointFile(TeamId, task.Result, this, _service));
                                break;
                            case TaskStatus.Canceled:

                                // Cancellation asks the server to drop the session before the task
                                // is cancelled, and any error from that request is ignored.
                                TeamsSharePointAPI.RequestUploadCancel(session.uploadUrl, _service, cancellationToken).IgnoreExceptions().ContinueWithTCS(tcs,
                                    () =>
                                    {
                                        tcs.TrySetCanceled();
                                    });
                                break;
                            case TaskStatus.Faulted:
                                // The handler receives the session url along with the fault.
                                ResumableUploadExceptionHandler(tcs, task.Exception, session.uploadUrl);
                                break;
                        }
                    });
                });
            }

            /// <summary>
            /// Treats extraResumableData as the upload url of an existing session. It asks that url
            /// for the next expected range and continues sending the stream from there.
            /// </summary>
            private Task<ICloudFile> ResumeUpload(string driveId, string itemId, string name, Stream stream, CancellationToken cancellationToken, Action<Int64> progress, object extraResumableData)
            {   
                return Task.Factory.StartNewTCS<ICloudFile>(tcs => {
                    // The as-cast turns any non-string value into null.
                    string uploadUrl = extraResumableData as string;
                    // Faults from the status request go to ResumableUploadExceptionHandler
                    // together with the stored upload url.
                    TeamsSharePointAPI.RequestUploadStatus(uploadUrl, _service, cancellationToken).ContinueWithExceptionHandlerTCS(tcs, (nextRange) => {
                        // A range starting with '0' is treated as nothing accepted yet. In that
                        // case the old session is cancelled, ignoring errors, and a new one
                        // uploads from scratch. For example "0-" restarts while "327680-" resumes.
                        if (nextRange[0] == '0') {
                            TeamsSharePointAPI.RequestUploadCancel(uploadUrl, _service, cancellationToken).IgnoreExceptions().ContinueWithTCS(tcs, () => {
                                CreateUploadSession(tcs, driveId, itemId, name, stream, cancellationToken, progress);
                            });
                            return;
                        }

                        // nextRange from the status reply replaces the session's first expected
                        // range used on a fresh upload.
                        TeamsSharePointAPI.ResumableUploadMain(uploadUrl, nextRange, stream.Length, stream, progress, _service, cancellationToken).ContinueWithTCSTask(tcs, (task) => {
                            switch (task.Status)
                            {
                                case TaskStatus.RanToCompletion:
                                    tcs.TrySetResult(new TeamsSharePointFile(TeamId, task.Result, this, _service));
                                    break;
                                case TaskStatus.Canceled:
                                    TeamsSharePointAPI.RequestUploadCancel(uploadUrl, _service, cancellationToken).IgnoreExceptions().ContinueWithTCS(tcs, () =>
                                    {
                                        tcs.TrySetCanceled();
                                    });
                                    break;
                                case TaskStatus.Faulted:
                                    ResumableUploadExceptionHandler(tcs, task.Exception, uploadUrl);
                                    break;
                            }
                        });
                    }, ResumableUploadExceptionHandler<ICloudFile>, uploadUrl);
                });
            }

            #endregion

            /// <summary>
            /// Maps one page of item infos to entries under parentFolder. An item with a folder
            /// facet becomes a folder even if it also has a file facet. Items with neither facet
            /// are skipped.
            /// </summary>
            private void RetrieveEntries(List<TeamsSharePointEntry> pageEntries, ItemInfos items, TeamsSharePointFolder parentFolder)
            {
                for (int i = 0; i < items.itemInfos.Length; i++)
                {
                    var info = items.itemInfos[i];
                    if (info.folder != null)
                    {
                        pageEntries.Add(new TeamsSharePointFolder(TeamId, info, parentFolder, _service));
                    }
                    else if (info.file != null)
                    {
                        pageEntries.Add(new TeamsSharePointFile(TeamId, info, parentFolder, _service));
                    }
                }
            }

            #endregion
        }
    }
}
