/*
 * Represents a Google Drive folder and lists, searches and creates entries through GoogleDriveAPI,
 * each operation returned as a Task that a TaskCompletionSource completes. Listing and search
 * fetch pages recursively, passing the same entries list and completion source along with each
 * next-page token until none comes back. RetrieveEntries turns each page's File records into
 * entries. It drops copy-protected items the user can't edit, and in search mode it keeps only
 * owned or shared-with-me items. Writing a new file uses a two-step resumable upload and retries
 * the preparation step after a rate-limit delay.
 */
using CloudStoragePicker;
using CloudStorageService.OAuth2;
using CloudStorageService.OAuth2.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace CloudStorageService.GoogleDrive
{
    internal class GoogleDriveFolder : GoogleDriveEntry, ICloudFolder, ICloudFolderCreateFileWrite, ICloudFolderSearchFiles
    {
        /// <summary>
        /// Known-folder key passed to every List and Search call. It is None unless set through the
        /// metadata constructor.
        /// </summary>
        protected KnownFolderKey _folderKey;

        public override EntryCapability Capability
        {
            get
            {
                // A folder without a parent gets only the two create capabilities and none of the
                // base ones.
                EntryCapability capability = EntryCapability.MkFolder | EntryCapability.MkFile;

                if (_parentFolder != null)
                {
                    // Any folder with a parent adds MkFolder and MkFile to the base capabilities.
                    capability = base.Capability | EntryCapability.MkFolder | EntryCapability.MkFile;
                }
                return capability;
            }
        }

        public GoogleDriveFolder(File directory, GoogleDriveFolder parentFolder, OAuth2Service oauth, KnownFolderKey key = KnownFolderKey.None) : base(directory, parentFolder, oauth)
        {
            _folderKey = key;
        }

        public GoogleDriveFolder(string folderId, string foldername, GoogleDriveFolder parentFolder, OAuth2Service oauth) : base(folderId, parentFolder, oauth)
        {
            _name = foldername;
            _folderKey = KnownFolderKey.None;
        }

        /// <summary>
        /// Lists all direct children by calling Find with no name filter.
        /// </summary>
        public Task<ICloudEntry[]> List(CancellationToken cancellationToken = default(CancellationToken))
        {
            return Task<ICloudEntry[]>.Factory.StartNewTCS(tcs =>
            {
                Find(null, cancellationToken).ContinueWithTCS(tcs, entries =>
                {
                    tcs.SetResult(entries);
                });
            });
        }

        /// <summary>
        /// Forwards to Search and returns its result unchanged.
        /// </summary>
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
        /// Creates the named file in this folder with a MIME type looked up from the name, then
        /// wraps the returned metadata as a GoogleDriveFile whose parent is this folder.
        /// </summary>
        public Task<ICloudFile> CreateFile(string name, CancellationToken cancellationToken)
        {
            return Task<ICloudFile>.Factory.StartNewTCS(tcs =>
            {
                GoogleDriveAPI.Create(name, ItemId, CloudMimeTypeMapping.GetMimeType(name), _oauth, cancellationToken).ContinueWithTCS(tcs, file =>
                {
                    tcs.SetResult(new GoogleDriveFile(file, this, _oauth));
                });
            });
        }

        /// <summary>
        /// The same Create call makes a folder when given the Drive folder MIME type.
        /// </summary>
        public Task<ICloudFolder> CreateFolder(string name, CancellationToken cancellationToken)
        {
            return Task<ICloudFolder>.Factory.StartNewTCS(tcs =>
            {
                GoogleDriveAPI.Create(name, ItemId, "application/vnd.google-apps.folder", _oauth, cancellationToken).ContinueWithTCS(tcs, file =>
                {
                    tcs.SetResult(new GoogleDriveFolder(file, this, _oauth));
                });
            });
        }

        /// <summary>
        /// Lists this folder's children, optionally filtered by fileName (null means all), and
        /// gathers every page before completing.
        /// </summary>
        public Task<ICloudEntry[]> Find(string fileName, CancellationToken cancellationToken = default(CancellationToken))
        {
            return Task<ICloudEntry[]>.Factory.StartNewTCS(tcs =>
            {
                List<ICloudEntry> entries = new List<ICloudEntry>();

                ListItemPages(tcs, cancellationToken, entries, null, this.ItemId, fileName);
            });
        }
        /// <summary>
        /// An empty name becomes a plain listing, which ignores the callback and returns the full
        /// list. Otherwise a paged search runs. When IsAllSubfolders is set, a null folder id is
        /// passed so the query isn't limited to this folder.
        /// </summary>
        public Task<ICloudEntry[]> Search(string fileName, SearchOptions searchOptions, Action<ICloudEntry[]> enumCloudEntryVirtualizationAction, CancellationToken cancellationToken = default(CancellationToken))
        {
            return Task<ICloudEntry[]>.Factory.StartNewTCS(tcs =>
            {
                List<ICloudEntry> entries = new List<ICloudEntry>();
                if (string.IsNullOrEmpty(fileName))
                {
                    ListItemPages(tcs, cancellationToken, entries, null, searchOptions.IsAllSubfolders ? null : ItemId, null);
                }
                else
                {
                    SearchItemPages(tcs, enumCloudEntryVirtualizationAction, cancellationToken, entries, null, searchOptions.IsAllSubfolders ? null : ItemId, fileName, searchOptions);
                }
            });
        }

        /// <summary>
        /// Handles one page per call: it adds the page's entries, then either recurses with
        /// nextPageToken or completes with the whole list. Not-found and not-modified faults
        /// complete with an empty array instead of an error, dropping any pages already gathered.
        /// Other faults pass on all inner exceptions.
        /// </summary>
        protected virtual void ListItemPages(TaskCompletionSource<ICloudEntry[]> tcs, CancellationToken cancellationToken, List<ICloudEntry> entries, string nextPageToken, string currentFolderId, string fileName)
        {
            GoogleDriveAPI.List(nextPageToken, currentFolderId, fileName, _folderKey, _oauth, cancellationToken).ContinueWithTCSTask(tcs, task =>
            {
                switch (task.Status)
                {
                    case TaskStatus.RanToCompletion:
                        FileList fileList = task.Result;
                        RetrieveEntries(entries, fileList); //Retrieve data and put it in entries

                        if (fileList.nextPageToken != null)
                        {
                            ListItemPages(tcs, cancellationToken, entries, fileList.nextPageToken, currentFolderId, fileName);
                        }
                        else
                        {
                            tcs.TrySetResult(entries.ToArray());
                        }
                        break;

                    case TaskStatus.Faulted:
                        if (task.Exception.InnerException is CloudFileNotFoundException || task.Exception.InnerException is CloudNotModifiedException)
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
        /// Like ListItemPages, but each page is also handed to enumCloudEntryVirtualizationAction
        /// as it arrives. With a callback, the final result is an empty array because the caller
        /// has already received every page; without one, all pages are returned at the end. For
        /// example, with two pages of 3 and 2 entries, the callback gets 3 and then 2, and the task
        /// ends with 0 entries.
        /// </summary>
        private void SearchItemPages(TaskCompletionSource<ICloudEntry[]> tcs, Action<ICloudEntry[]> enumCloudEntryVirtualizationAction, CancellationToken cancellationToken, List<ICloudEntry> entries, string nextPageToken, string currentFolderId, string searchName, SearchOptions searchOptions)
        {
            GoogleDriveAPI.Search(nextPageToken, currentFolderId, searchName, searchOptions, _folderKey,  _oauth, cancellationToken).ContinueWithTCSTask(tcs, task =>
            {
                switch (task.Status)
                {
                    case TaskStatus.RanToCompletion:
                        FileList fileList = task.Result;
                        List<ICloudEntry> virtualizationEntries = new List<ICloudEntry>();
                        // Passing true builds each entry without this folder as its parent, as
                        // either an owned or a shared entry.
                        RetrieveEntries(virtualizationEntries, fileList, true);
                        entries.AddRange(virtualizationEntries);

                        enumCloudEntryVirtualizationAction?.Invoke(virtualizationEntries.ToArray());

                        if (fileList.nextPageToken != null)
                        {
                            SearchItemPages(tcs, enumCloudEntryVirtualizationAction, cancellationToken, entries, fileList.nextPageToken, currentFolderId, searchName, searchOptions);
                        }
                        else
                        {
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
                        if (task.Exception.InnerException is CloudFileNotFoundException || task.Exception.InnerException is CloudNotModifiedException)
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
        /// Skips files that require writer permission to copy when the user can't edit them. In
        /// search mode, it drops items neither owned by nor shared with the user; owned items use
        /// the plain factory and shared items the shared factory, with no parent folder in either
        /// case. In listing mode, this folder is attached as the parent.
        /// </summary>
        protected virtual void RetrieveEntries(List<ICloudEntry> entries, FileList fileList, bool isSearch = false)
        {
            foreach (File file in fileList.files)
            {
                if (file.copyRequiresWriterPermission && !file.capabilities.canEdit)
                {
                    continue;
                }
                if (isSearch)
                {
                    if (!file.ownedByMe && file.sharedWithMeTime == null)
                    {
                        continue;
                    }

                    if (file.ownedByMe)
                    {
                        entries.Add(GoogleDriveEntry.CreateGoogleDriveEntry(file, _oauth));
                    }
                    else
                    {
                        entries.Add(GoogleDriveEntry.CreateGoogleDriveSharedEntry(file, _oauth));
                    }
                }
                else
                {
                    entries.Add(GoogleDriveEntry.CreateGoogleDriveEntry(file, this, _oauth));
                }
            }
        }

        /// <summary>
        /// Creates a new file named name in this folder and streams length bytes into it.
        /// </summary>
        public Task<ICloudFile> CreateFileWriteStream(string name, long length, Func<long, System.IO.Stream, Task> writeAction, CancellationToken cancellationToken)
        {
            return Task<ICloudFile>.Factory.StartNewTCS(tcs =>
            {
                CreateFileWriteStreamTcs(tcs, name, length, writeAction, cancellationToken);
            });
        }

        /// <summary>
        /// PrepareResumableUpload gets no item id here, so the upload makes a new file. The result
        /// is a new GoogleDriveFile built from the returned metadata. A rate-limit fault during
        /// preparation waits DelaySeconds seconds and then repeats this method with the same tcs.
        /// </summary>
        private void CreateFileWriteStreamTcs(TaskCompletionSource<ICloudFile> tcs, string name, long length, Func<long, System.IO.Stream, Task> writeAction, CancellationToken cancellationToken)
        {
            string contentType = CloudMimeTypeMapping.GetMimeType(name);
            GoogleDriveAPI.PrepareResumableUpload(name, ItemId, contentType, length, _oauth, cancellationToken).ContinueWithTCSTask(tcs, locationTask =>
            {
                switch (locationTask.Status)
                {
                    case TaskStatus.RanToCompletion:
                        GoogleDriveAPI.ResumableUpload(locationTask.Result, contentType, length, writeAction, _oauth, cancellationToken).ContinueWithTCS(tcs, file =>
                        {
                            FinishUpload(tcs, new GoogleDriveFile(file, this, _oauth));
                        });
                        break;

                    case TaskStatus.Faulted:
                        if (locationTask.Exception != null)
                        {
                            if (locationTask.Exception?.InnerException is CloudRateLimitException)
                            {
                                Utils.DelayExecute((locationTask.Exception.InnerException as CloudRateLimitException).DelaySeconds * 1000, cancellationToken, () =>
                                {
                                    CreateFileWriteStreamTcs(tcs, name, length, writeAction, cancellationToken);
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

        public override ICloudFolder GetShared2MeFolder()
        {
            // The virtual folder's id is this folder's id, then "<", then the shared-folder
            // marker, so one id string carries both parts.
            return new GoogleDriveShared2MeFolder(ItemId + "<" + Utils.CLDID_SHARED2MEFOLDER, GoogleDriveAPI.SHARED2MEFOLDERNAME, this, _oauth);
        }
    }
}
