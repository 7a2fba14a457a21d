/*
 * Represents the virtual shared-to-me folder of a Google Drive account. ListItemPages first tries
 * a cached entry list from a static dictionary keyed by folder Id. Otherwise it pages through
 * GoogleDriveAPI.List recursively, collects all pages into one list, caches it, and completes the
 * task. RetrieveEntries filters each page. RefreshShared2MeFolderCache drops the cached list so
 * the next listing fetches again. Load sets the fixed display name and attaches a root folder as
 * parent when none was given.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Diagnostics.CodeAnalysis;
using System.Collections.Concurrent;
using CloudStorageService.OAuth2;

namespace CloudStorageService.GoogleDrive
{
    class GoogleDriveShared2MeFolder : GoogleDriveFolder
    {
        /// <summary>
        /// The dictionary is static, so the cache outlives any single folder object, and instances
        /// with the same Id share one entry.
        /// </summary>
        private static Shared2MeFileCacheDict _googleDriveShare2MeCacheDict = new Shared2MeFileCacheDict();

        public GoogleDriveShared2MeFolder(string folderId, string foldername, GoogleDriveFolder parentFolder, OAuth2Service oauth) : base(folderId, foldername, parentFolder, oauth)
        {
            _folderKey = KnownFolderKey.Shared2MeFolder;
        }

        public override EntryCapability Capability
        {
            get
            {
                return EntryCapability.Shared2Me;
            }
        }

        public override bool IsShared2MeFolder()
        {
            return true;
        }

        public override Task Load()
        {
            return Task.Factory.StartNewTCS(tcs =>
            {
                _name = GoogleDriveAPI.SHARED2MEFOLDERNAME;
                // With no parent, the root id is fetched with .Result, which blocks this task's
                // thread until the request finishes.
                if (_parentFolder == null)
                {
                    var rootId = GoogleDriveAPI.GetRootFolderId(_oauth).Result;
                    _parentFolder = new GoogleDriveFolder(rootId, null, null, _oauth);
                }
                _loaded = true;
                tcs.TrySetResult();
            });
        }

        protected override void ListItemPages(TaskCompletionSource<ICloudEntry[]> tcs, CancellationToken cancellationToken, List<ICloudEntry> entries, string nextPageToken, string currentFolderId, string fileName)
        {
            // The cache is used only when the time limit for this Id hasn't passed and a list is
            // stored; otherwise a fresh fetch follows.
            if (!_googleDriveShare2MeCacheDict.IsTimeExceed(Id))
            {
                List<ICloudEntry> entryList = _googleDriveShare2MeCacheDict.GetEntries(Id);
                if (entryList != null)
                {
                    tcs.TrySetResult(entryList.ToArray());
                    return;
                }
            }

            GoogleDriveAPI.List(nextPageToken, currentFolderId, fileName, _folderKey, _oauth, cancellationToken).ContinueWithTCSTask(tcs, task =>
            {
                switch (task.Status)
                {
                    case TaskStatus.RanToCompletion:
                        FileList fileList = task.Result;
                        RetrieveEntries(entries, fileList);

                        // Each recursion reuses the same entries list, so two pages of 100 files
                        // end in one 200-entry result.
                        if (fileList.nextPageToken != null)
                        {
                            ListItemPages(tcs, cancellationToken, entries, fileList.nextPageToken, currentFolderId, fileName);
                        }
                        else
                        {
                            // Caching happens only after the last page, so a partial list is never
                            // stored.
                            _googleDriveShare2MeCacheDict.UpdateEntry(Id, entries);
                            tcs.TrySetResult(entries.ToArray());
                        }
                        break;
                    case TaskStatus.Faulted:
                        // Not-found and not-modified errors both yield an empty listing instead of
                        // a fault.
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

        protected override void RetrieveEntries(List<ICloudEntry> entries, FileList fileList, bool isSearch = false)
        {
            foreach (File file in fileList.files)
            {
                // A file is kept if copying it doesn't require writer permission, or if the user
                // can edit it anyway.
                if (!file.copyRequiresWriterPermission || file.capabilities.canEdit)
                {
                    // Search results are created without this folder as their parent.
                    if (isSearch)
                    {
                        entries.Add(GoogleDriveEntry.CreateGoogleDriveSharedEntry(file, _oauth));
                    }
                    else
                    {
                        entries.Add(GoogleDriveEntry.CreateGoogleDriveSharedEntry(file, this, _oauth));
                    }
                }
            }
        }

        public override void RefreshShared2MeFolderCache()
        {
            _googleDriveShare2MeCacheDict.ClearEntry(Id);
        }
    }
}
