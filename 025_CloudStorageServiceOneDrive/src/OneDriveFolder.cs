/*
 * Represents a OneDrive folder and implements listing, searching, folder creation and file uploads
 * on top of OneDriveAPI calls. Each public operation returns a task built with StartNewTCS. That
 * task's completion source is settled from continuations of the API tasks, so results and errors
 * flow back through the source rather than through return values. Listing and searching page
 * through results recursively. Each page's items become entries through RetrieveEntries, and the
 * skip token that TryParseSkipToken takes from nextLink drives the next request. One entries list
 * collects every page. Uploads open an upload session, or reuse a given upload URL, and then send
 * the content with ResumableUploadMain.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using CloudStorageService.OAuth2;

namespace CloudStorageService.OneDrive
{
    class OneDriveFolder : OneDriveEntry, ICloudFolder, ICloudFolderCreateFileUploadExternal, ICloudFolderCreateFileUpload, ICloudFolderSearchFiles
    {
        public OneDriveFolder(Item file, OneDriveFolder parentFolder, OAuth2Service oauth)
            : base(file, parentFolder, oauth)
        {
        }

        public OneDriveFolder(string folderId, string foldername, OneDriveFolder parentFolder, OAuth2Service oauth)
            : base(folderId, parentFolder, oauth)
        {
            _name = foldername;
        }

        /// <summary>
        /// A folder with a parent adds IsSharedWithMeWith to the base capabilities. A folder
        /// without a parent gets only IsSharedWithMe and IsSharedWithMeWith, whatever the base
        /// would grant.
        /// </summary>
        public override EntryCapability Capability
        {
            get
            {
                if (_parentFolder != null)
                {
                    return base.Capability | EntryCapability.IsSharedWithMeWith;
                }
                else
                {
                    return EntryCapability.IsSharedWithMe | EntryCapability.IsSharedWithMeWith;
                }
            }
        }

        #region ICloudFolder members

        public Task<ICloudEntry[]> List(CancellationToken cancellationToken = default(CancellationToken))
        {
            return Task<ICloudEntry[]>.Factory.StartNewTCS(tcs =>
            {
                var entries = new List<ICloudEntry>();
                ListItemPages(tcs, cancellationToken, entries, null);
            });
        }

        /// <summary>
        /// Requests one page of children and calls itself from the continuation with the next skip
        /// token, so pages are fetched strictly one after another into the same entries list. The
        /// source is settled once: when a page has no usable skip token, or on fault or
        /// cancellation.
        /// </summary>
        protected virtual void ListItemPages(TaskCompletionSource<ICloudEntry[]> tcs, CancellationToken cancellationToken, List<ICloudEntry> entries, string nextPageToken)
        {
            OneDriveAPI.List(ItemId, _oauth, nextPageToken, cancellationToken).ContinueWithTCSTask(tcs, (task) =>
            {
                switch (task.Status)
                {
                    // Statuses other than the three handled below leave the completion source
                    // untouched.
                    default: return;

                    case TaskStatus.RanToCompletion:
                        var fileList = task.Result;

                        this.RetrieveEntries(entries, fileList);

                        if (!string.IsNullOrEmpty(fileList.nextLink))
                        {
                            // Unescaping first lets TryParseSkipToken find a percent-encoded
                            // "$skiptoken=" marker. An empty token ends paging just as a missing
                            // nextLink does.
                            var skipToken = TryParseSkipToken(Uri.UnescapeDataString(fileList.nextLink));
                            if (!string.IsNullOrEmpty(skipToken))
                            {
                                ListItemPages(tcs, cancellationToken, entries, skipToken);
                                break;
                            }
                        }

                        tcs.TrySetResult(entries.ToArray());

                        break;

                    case TaskStatus.Faulted:
                        // Not-found and not-modified count as an empty folder. The result is an
                        // empty array, even if earlier pages had already added entries. Any other
                        // failure passes on all inner exceptions.
                        if (task.Exception.InnerException is CloudFileNotFoundException ||
                            task.Exception.InnerException is CloudNotModifiedException)
                        {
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

        public Task<ICloudEntry[]> SearchFiles(string searchName, SearchOptions searchOptions, Action<ICloudEntry[]> enumCloudEntryVirtualizationAction, CancellationToken cancellationToken = default(CancellationToken))
        {
            return Task<ICloudEntry[]>.Factory.StartNewTCS(tcs =>
            {
                Search(searchName, searchOptions, enumCloudEntryVirtualizationAction, cancellationToken).ContinueWithTCS(tcs, entries =>
                {
                    tcs.SetResult(entries);
                });
            });
        }

        /// <summary>
        /// A null or empty name falls back to plain listing of this folder. That path gives entries
        /// this folder as parent and never calls the virtualization callback.
        /// </summary>
        Task<ICloudEntry[]> Search(string fileName, SearchOptions searchOptions, Action<ICloudEntry[]> enumCloudEntryVirtualizationAction, CancellationToken cancellationToken = default(CancellationToken))
        {
            return Task<ICloudEntry[]>.Factory.StartNewTCS(tcs =>
            {
                var entries = new List<ICloudEntry>();

                if (string.IsNullOrEmpty(fileName))
                {
                    ListItemPages(tcs, cancellationToken, entries, null);
                }
                else
                {
                    SearchItemPages(tcs, enumCloudEntryVirtualizationAction, cancellationToken, entries, null, fileName, searchOptions);
                }
            });
        }

        void SearchItemPages(TaskCompletionSource<ICloudEntry[]> tcs, Action<ICloudEntry[]> enumCloudEntryVirtualizationAction, CancellationToken cancellationToken, List<ICloudEntry> entries, string nextPageToken, string searchName, SearchOptions searchOptions)
        {
            Task<Children> tasks;
            // The root folder, matched case-insensitively, and the shared-with-me folder search
            // across all files. Any other folder limits the search to its own item id.
            if (ItemId.Equals((_oauth as OneDriveService).RootId, StringComparison.OrdinalIgnoreCase) ||
                this is OneDriveShared2MeFolder)
            {
                tasks = OneDriveAPI.SearchForAllFiles(searchName, searchOptions, _oauth, nextPageToken, cancellationToken);
            }
            else
            {
                tasks = OneDriveAPI.Search(ItemId, searchName, searchOptions, _oauth, nextPageToken, cancellationToken);
            }

            tasks.ContinueWithTCSTask(tcs, (task) =>
            {
                switch (task.Status)
                {
                    default: return;

                    case TaskStatus.RanToCompletion:
                        var fileList = task.Result;

                        // Each page gets its own list so the callback receives only that page,
                        // while entries keeps the running total.
                        var tempEntries = new List<ICloudEntry>();
                        this.RetrieveEntries(tempEntries, fileList, true);

                        entries.AddRange(tempEntries);
                        enumCloudEntryVirtualizationAction?.Invoke(tempEntries.ToArray());

                        if (!string.IsNullOrEmpty(fileList.nextLink))
                        {
                            var skipToken = TryParseSkipToken(Uri.UnescapeDataString(fileList.nextLink));
                            if (!string.IsNullOrEmpty(skipToken))
                            {
                                SearchItemPages(tcs, enumCloudEntryVirtualizationAction, cancellationToken, entries, skipToken, searchName, searchOptions);
                                break;
                            }
                        }
                        // With a callback, every page has already been delivered through it, so
                        // the final result is an empty array. Without one, the result holds the
                        // entries of all pages.
                        if (enumCloudEntryVirtualizationAction == null)
                        {
                            tcs.TrySetResult(entries.ToArray());
                        }
                        else
                        {
                            tcs.TrySetResult(new ICloudEntry[0]);
                        }
                        break;
                        
                    case TaskStatus.Faulted:
                        if (task.Exception.InnerException is CloudFileNotFoundException ||
                            task.Exception.InnerException is CloudNotModifiedException)
                        {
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

        /// <summary>
        /// Plain listing gives each entry this folder as parent. Search results get a null parent
        /// and skip any item whose id equals this folder's own. Only a search from the root checks
        /// whether an item is shared.
        /// </summary>
        protected virtual void RetrieveEntries(List<ICloudEntry> entries, Children fileList, bool isSearch = false)
        {
            foreach (var file in fileList.value)
            {
                if (isSearch)
                {
                    if (ItemId == file.id)
                    {
                        continue;
                    }

                    var onedriveService = _oauth as OneDriveService;
                    bool isShared = false;
                    if (ItemId.Equals(onedriveService.RootId, StringComparison.OrdinalIgnoreCase))
                    {
                        if (onedriveService.DriveType.Equals("personal"))
                        {
                            // On a personal drive, the part of each id before the first '!' is
                            // compared. For example, root "A1!100" and item "B2!7" give "A1" and
                            // "B2", which differ, so the item is created as shared. If either id
                            // lacks '!', the item is not marked shared.
                            if (onedriveService.RootId.IndexOf('!') != -1 && file.id.IndexOf('!') != -1)
                            {
                                string rootDriveId = onedriveService.RootId.Substring(0, onedriveService.RootId.IndexOf('!'));
                                string itemDriveId = file.id.Substring(0, file.id.IndexOf('!'));

                                isShared = !rootDriveId.Equals(itemDriveId, StringComparison.OrdinalIgnoreCase);
                            }
                        }
                        else
                        {
                            // On other drive types, an item is shared when its parent reference's
                            // drive id differs from the service's drive id, compared
                            // case-insensitively.
                            isShared = !file.parentReference.driveId.Equals(onedriveService.DriveId, StringComparison.OrdinalIgnoreCase);
                        }
                    }

                    if (isShared)
                    {
                        entries.Add(OneDriveEntry.CreateOneDriveSharedEntry(file, null, _oauth));
                    }
                    else
                    {
                        entries.Add(OneDriveEntry.CreateOneDriveEntry(file, null, _oauth));
                    }
                }
                else
                {
                    entries.Add(OneDriveEntry.CreateOneDriveEntry(file, this, _oauth));
                }
            }
        }

        /// <summary>
        /// Takes the text after the last "$skiptoken=" up to the next "&amp;$", if there is one.
        /// For example, "...&amp;$skiptoken=XYZ&amp;$top=50" yields "XYZ", and a link ending in
        /// "$skiptoken=XYZ" also yields "XYZ". Returns an empty string when the link is null, empty
        /// or has no marker.
        /// </summary>
        protected string TryParseSkipToken(string nextLink)
        {
            if (!string.IsNullOrEmpty(nextLink))
            {
                var lastPartialSkipTokenIndex = nextLink.LastIndexOf("$skiptoken=");
                if (lastPartialSkipTokenIndex != -1)
                {
                    var skipTokenString = nextLink.Substring(lastPartialSkipTokenIndex);
                    var firstPartialSkipTokenIndex = skipTokenString.IndexOf("&$");
                    if (firstPartialSkipTokenIndex != -1)
                    {
                        skipTokenString = skipTokenString.Substring(0, firstPartialSkipTokenIndex);
                    }
                    return skipTokenString.Substring("$skiptoken=".Length);
                }
            }

            return string.Empty;
        }

        public Task<ICloudFile> CreateFile(string name, CancellationToken cancellationToken)
        {
            return Task<ICloudFile>.Factory.StartNewTCS(tcs =>
            {
                OneDriveAPI.CreateUploadSession(name, ItemId, _oauth, cancellationToken, false).ContinueWithTCS(tcs, session =>
                {
                    // Sends a one-byte buffer holding a single zero through the session, starting
                    // at the session's first expected range. The returned item is wrapped as a
                    // file of this folder.
                    OneDriveAPI.ResumableUploadMain(session.uploadUrl, session.nextExpectedRanges[0], 1, new MemoryStream(new byte[1]), _ => { }, _oauth, cancellationToken).ContinueWithTCS(tcs, item =>
                    {
                        tcs.TrySetResult(new OneDriveFile(item, this, _oauth));
                    });
                });
            });
        }

        public Task<ICloudFolder> CreateFolder(string name, CancellationToken cancellationToken)
        {
            return Task<ICloudFolder>.Factory.StartNewTCS(tcs =>
            {
                // Failures go through CloudFileNotFoundHandler instead of straight to the source.
                OneDriveAPI.CreateFolder(name, ItemId, _oauth, cancellationToken).ContinueWithExceptionHandlerTCS(tcs, folder =>
                {
                    tcs.TrySetResult(new OneDriveFolder(folder, this, _oauth));
                }, CloudFileNotFoundHandler<ICloudFolder>);
            });
        }

        /// <summary>
        /// Uploads the whole stream in a new session. There is no resume branch and no resumable
        /// exception handler here, unlike CreateFileUpload.
        /// </summary>
        public Task<ICloudFile> CreateFileUploadExternal(string name, Stream stream, CancellationToken cancellationToken, Action<long> progress)
        {
            return Task<ICloudFile>.Factory.StartNewTCS(tcs =>
            {
                OneDriveAPI.CreateUploadSession(name, ItemId, _oauth, cancellationToken, false).ContinueWithTCS(tcs, session =>
                {
                    OneDriveAPI.ResumableUploadMain(session.uploadUrl, session.nextExpectedRanges[0], stream.Length, stream, progress, _oauth, cancellationToken).ContinueWithTCS(tcs, item =>
                    {
                        tcs.TrySetResult(new OneDriveFile(item, this, _oauth));
                    });
                });
            });
        }

        public Task<ICloudFile> CreateFileUpload(string name, Stream stream, CancellationToken cancellationToken, Action<long> progress, object extraResumableData = null)
        {
            // A zero-length stream is routed to CreateFile, so the resulting file comes from that
            // one-byte upload and not from the stream.
            if (stream.Length == 0)
            {
                return CreateFile(name, cancellationToken);
            }

            return Task<ICloudFile>.Factory.StartNewTCS(tcs =>
            {
                // Without resume data a new session is opened. Upload failures go to
                // ResumableUploadExceptionHandler together with that session's upload URL.
                if (extraResumableData == null)
                {
                    OneDriveAPI.CreateUploadSession(name, ItemId, _oauth, cancellationToken, false)
                        .ContinueWithTCS(tcs, session =>
                    {
                        OneDriveAPI.ResumableUploadMain(session.uploadUrl, session.nextExpectedRanges[0], stream.Length, stream, progress, _oauth, cancellationToken)
                            .ContinueWithExceptionHandlerTCS(tcs, item =>
                        {
                            tcs.TrySetResult(new OneDriveFile(item, this, _oauth));
                        }, ResumableUploadExceptionHandler<ICloudFile>, session.uploadUrl);
                    });
                }
                else
                {
                    // Resume data is read as the upload URL of an earlier session, and a
                    // non-string value becomes null. The URL's status request gives the next
                    // range, and the upload continues from there. Failures at either step reach
                    // ResumableUploadExceptionHandler with the same URL.
                    string uploadUrl = extraResumableData as string;
                    OneDriveAPI.RequestUploadStatus(uploadUrl, _oauth, cancellationToken).ContinueWithExceptionHandlerTCS(tcs, nextRange =>
                    {
                        OneDriveAPI.ResumableUploadMain(uploadUrl, nextRange, stream.Length, stream, progress, _oauth, cancellationToken).ContinueWithExceptionHandlerTCS(tcs, item =>
                        {
                            tcs.TrySetResult(new OneDriveFile(item, this, _oauth));
                        }, ResumableUploadExceptionHandler<ICloudFile>, uploadUrl);
                    }, ResumableUploadExceptionHandler<ICloudFile>, uploadUrl);
                }
            });
        }

        #endregion

        public override ICloudFolder GetShared2MeFolder()
        {
            // The id is this folder's item id followed by "<" and the shared-with-me marker. The
            // new folder takes this folder as its parent.
            return new OneDriveShared2MeFolder(ItemId + "<" + Utils.CLDID_SHARED2MEFOLDER, OneDriveAPI.SHARED2MEFOLDERNAME, this, _oauth);
        }
    }
}
