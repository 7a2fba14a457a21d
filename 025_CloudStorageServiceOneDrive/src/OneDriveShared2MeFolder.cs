/*
 * Shows the items other users have shared with the signed-in OneDrive user as a virtual folder
 * whose only capability is opening files. Load just sets the fixed folder name and, when none was
 * given, creates a parent folder from the service's root id. Listing goes through ListItemPages.
 * It first tries a static cache keyed by folder Id, which all instances share. Otherwise it
 * fetches pages from ListShared2MeItems, adding each page to one list until no skip token remains,
 * then caches and returns that list. RefreshShared2MeFolderCache removes the entry, so the next
 * listing goes back to the service.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace CloudStorageService.OneDrive
{
    internal class OneDriveShared2MeFolder : OneDriveFolder
    {
        /// <summary>
        /// Static, so every instance with the same Id reads and writes the same cached list.
        /// </summary>
        private static Shared2MeFileCacheDict _oneDriveShare2MeCacheDict = new Shared2MeFileCacheDict();

        public OneDriveShared2MeFolder(string folderId, string foldername, OneDriveFolder parentFolder, OAuth2.OAuth2Service oauth)
            : base(folderId, foldername, parentFolder, oauth)
        {
        }

        public override EntryCapability Capability
        {
            get
            {
                // The same value is returned in every state, so callers may open items here but
                // not create, rename or delete them.
                var cap = EntryCapability.OpenFile;
                return cap;
            }
        }

        public override Task Load()
        {
            return Task.Factory.StartNewTCS(tcs =>
            {
                _name = OneDriveAPI.SHARED2MEFOLDERNAME;
                if (_parentFolder == null)
                {
                    // The cast assumes _oauth is a OneDriveService and throws InvalidCastException
                    // otherwise.
                    _parentFolder = new OneDriveFolder(((OneDriveService)_oauth).RootId, null, null, _oauth);
                }
                _loaded = true;
                tcs.SetResult();
            });
        }

        protected override void ListItemPages(TaskCompletionSource<ICloudEntry[]> tcs, CancellationToken cancellationToken, List<ICloudEntry> entries, string nextPageToken)
        {
            // Cached entries are used only while they have not expired and a non-null list exists;
            // otherwise the request falls through to the service.
            if (_oneDriveShare2MeCacheDict.IsTimeExceed(Id) == false)
            {
                List<ICloudEntry> outEntries = _oneDriveShare2MeCacheDict.GetEntries(Id);
                if (outEntries != null)
                {
                    tcs.TrySetResult(outEntries.ToArray());
                    return;
                }
            }
            OneDriveAPI.ListShared2MeItems(_oauth, nextPageToken, cancellationToken).ContinueWithTCSTask(tcs, task =>
            {
                switch (task.Status)
                {
                    case TaskStatus.RanToCompletion:
                        Children fileList = task.Result;

                        RetrieveEntries(entries, fileList);

                        // A nextLink with no parsable skip token counts as the last page. The
                        // recursive call shares the same entries list, so pages accumulate, and it
                        // completes tcs itself, which is why this branch returns.
                        if (!String.IsNullOrEmpty(fileList.nextLink))
                        {
                            string nextlinkToken = TryParseSkipToken(Uri.UnescapeDataString(fileList.nextLink));
                            if (!String.IsNullOrEmpty(nextlinkToken))
                            {
                                ListItemPages(tcs, cancellationToken, entries, nextlinkToken);
                                return;
                            }
                        }

                        // The cache is written only after every page is collected, so a partial
                        // listing is never cached.
                        _oneDriveShare2MeCacheDict.UpdateEntry(Id, entries);

                        tcs.TrySetResult(entries.ToArray());

                        break;
                    case TaskStatus.Faulted:
                        // A missing folder or a not-modified reply becomes an empty listing, and
                        // that empty result is not cached.
                        if ((task.Exception.InnerException is CloudFileNotFoundException) || (task.Exception.InnerException is CloudNotModifiedException))
                        {
                            tcs.TrySetResult(new ICloudEntry[0]);
                            return;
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

        protected override void RetrieveEntries(List<ICloudEntry> entries, Children fileList, bool isSearch = false)
        {
            // Outside a search, every item is kept with this folder as its parent. In a search,
            // only items from a drive other than the user's own are kept, and they get no parent.
            foreach (Item file in fileList.value)
            {
                if (isSearch == true)
                {
                    bool match = false;
                    OneDriveService service = (OneDriveService)_oauth;
                    // On personal drives the drive id is the part of an id before '!'. For
                    // example, root "ABC!101" and item "DEF!5" give "ABC" versus "DEF", so the
                    // item is kept. If either id lacks '!', the item is dropped.
                    if (service.DriveType.Equals("personal"))
                    {
                        if ((service.RootId.IndexOf('!') != -1) && (file.id.IndexOf('!') != -1))
                        {
                            string rootDriveId = service.RootId.Substring(0, service.RootId.IndexOf('!'));
                            string itemDriveId = file.id.Substring(0, file.id.IndexOf('!'));
                            match = !rootDriveId.Equals(itemDriveId, StringComparison.OrdinalIgnoreCase);
                        }
                    }
                    else
                    {
                        // On other drive types, the item's parentReference.driveId is compared to
                        // the service's DriveId, ignoring case.
                        match = !file.parentReference.driveId.Equals(service.DriveId, StringComparison.OrdinalIgnoreCase);
                    }

                    if (match == true)
                        entries.Add(OneDriveEntry.CreateOneDriveSharedEntry(file, null, _oauth));
                }
                else
                {
                    entries.Add(OneDriveEntry.CreateOneDriveSharedEntry(file, this, _oauth));
                }
            }
        }

        public override bool IsShared2MeFolder()
        {
            return true;
        }
        
        public override void RefreshShared2MeFolderCache()
        {
            _oneDriveShare2MeCacheDict.ClearEntry(Id);
        }
    }


}
