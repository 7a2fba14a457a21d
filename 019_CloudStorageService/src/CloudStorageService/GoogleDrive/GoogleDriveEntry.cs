/*
 * Represents one Google Drive item, a file or a folder, as an ICloudEntry. It is built either from
 * a File record fetched from the server or as an unloaded stub that holds only an id. Static
 * factories pick the folder or file subclass by the folder MIME type, and the shared-with-me
 * factories do the same for the shared types. Each rename, move, copy, delete, trash or share call
 * first runs Load when _loaded is false, then calls GoogleDriveAPI and builds a fresh entry from
 * the returned File. Load refreshes the cached fields through OnLoad, which also fills in a
 * missing parent, and it retries itself after rate-limit errors.
 */
using CloudStorageService.OAuth2;
using System;
using System.Threading.Tasks;
using System.Threading;
using System.Security;

namespace CloudStorageService.GoogleDrive
{
    /// <summary>
    /// Base for file and folder entries. The shared-folder members at the end return "not shared"
    /// defaults, which derived types can override.
    /// </summary>
    internal class GoogleDriveEntry : ICloudEntry, ICloudFileLocalCache, ISharedWithMeEntry
    {
        protected readonly OAuth2Service _oauth;
        /// <summary>
        /// Full id. It may carry a suffix after '&lt;', which ItemId strips before API calls.
        /// </summary>
        protected string _id;
        /// <summary>
        /// Last File record from the server. It is null for an entry built from an id until Load
        /// runs.
        /// </summary>
        protected File _file;
        protected DateTime _modifiedDate;
        protected DateTime _createdDate;
        /// <summary>
        /// Null when the file has no photo metadata or its time text can't be parsed.
        /// </summary>
        protected DateTime? _dateTaken;
        protected string _name;
        /// <summary>
        /// False for id-only stubs and after rename, delete, trash or restore, so the next
        /// operation reloads first.
        /// </summary>
        protected bool _loaded;
        /// <summary>
        /// Holds "id/resourceKey" when the server sent a resource key, otherwise it is empty; for
        /// example, id "abc" with key "k1" gives "abc/k1".
        /// </summary>
        protected string _resourceKey;
        /// <summary>
        /// Null when the parent is unknown; SetParentFolder may then fill it from the first parent
        /// id on the server record.
        /// </summary>
        protected GoogleDriveFolder _parentFolder;

        /// <summary>
        /// Compares the MIME type with Drive's folder type to pick the subclass, and passes the
        /// whole File record and the parent on.
        /// </summary>
        public static GoogleDriveEntry CreateGoogleDriveEntry(File file, GoogleDriveFolder parentFolder, OAuth2Service oauth)
        {
            if (file.mimeType == "application/vnd.google-apps.folder")
                return new GoogleDriveFolder(file, parentFolder, oauth, KnownFolderKey.None);
            else
                return new GoogleDriveFile(file, parentFolder, oauth);
        }

        /// <summary>
        /// Without a parent, only the id and name are passed on, with a null parent, instead of the
        /// whole File record.
        /// </summary>
        public static GoogleDriveEntry CreateGoogleDriveEntry(File file, OAuth2Service oauth)
        {
            if (file.mimeType == "application/vnd.google-apps.folder")
                return new GoogleDriveFolder(file.id, file.name, null, oauth);
            else
                return new GoogleDriveFile(file.id, file.name, null, oauth);
        }

        /// <summary>
        /// Same split as CreateGoogleDriveEntry, but it produces the shared-with-me folder and file
        /// types.
        /// </summary>
        public static GoogleDriveEntry CreateGoogleDriveSharedEntry(File file, GoogleDriveFolder parentFolder, OAuth2Service oauth)
        {
            if (file.mimeType == "application/vnd.google-apps.folder")
                return new GoogleDriveSharedFolder(file, parentFolder, oauth);
            else
                return new GoogleDriveSharedFile(file, parentFolder, oauth);
        }
        public static GoogleDriveEntry CreateGoogleDriveSharedEntry(File file, OAuth2Service oauth)
        {
            if (file.mimeType == "application/vnd.google-apps.folder")
                return new GoogleDriveSharedFolder(file.id, file.name, null, oauth);
            else
                return new GoogleDriveSharedFile(file.id, file.name, null, oauth);
        }

        /// <summary>
        /// Runs the File constructor first, then records the given parent.
        /// </summary>
        protected GoogleDriveEntry(File file, GoogleDriveFolder parentFolder, OAuth2Service oauth) : this(file, oauth)
        {
            _parentFolder = parentFolder;
        }

        /// <summary>
        /// Copies every cached field from the record and marks the entry loaded; the parent stays
        /// null unless the chained constructor sets it.
        /// </summary>
        protected GoogleDriveEntry(File file, OAuth2Service oauth)
        {
            _file = file;
            _oauth = oauth;
            _id = file.id;
            _resourceKey = file.resourceKey == null ? string.Empty : (file.id + "/" + file.resourceKey);
            // Convert.ToDateTime parses the server's text timestamp, and a null string gives
            // DateTime.MinValue.
            _modifiedDate = Convert.ToDateTime(_file.modifiedTime);
            _createdDate = Convert.ToDateTime(_file.createdTime);
            _dateTaken = GetDateTaken(file);
            _name = file.name;
            _loaded = true;
        }

        /// <summary>
        /// Id-only stub: the name, the dates and _file stay unset until Load.
        /// </summary>
        protected GoogleDriveEntry(string fileId, GoogleDriveFolder parentFolder, OAuth2Service oauth)
        {
            _id = fileId;
            _parentFolder = parentFolder;
            _oauth = oauth;
            _loaded = false;
        }

        protected string ParentId
        {
            get
            {
                // Uses the parent's ItemId, so any '<' suffix is dropped.
                return _parentFolder == null ? null : _parentFolder.ItemId;
            }
        }

        public string Id
        {
            get { return _id; }
        }

        /// <summary>
        /// Id as sent to the API: "abc&lt;xyz" gives "abc". Only a split into exactly two parts is
        /// trimmed, so an id with no '&lt;', or with two or more, is returned whole.
        /// </summary>
        protected string ItemId
        {
            get
            {
                var segs = _id.Split('<');
                return segs.Length == 2 ? segs[0] : _id;
            }
        }

        public bool Loaded
        {
            get { return _loaded; }
        }

        public string Name
        {
            get { return _name; }
        }

        public ICloudFolder Parent
        {
            get
            {
                return _parentFolder == null ? null : _parentFolder;
            }
        }

        public DateTime CreateDate
        {
            get { return _createdDate; }
        }

        public DateTime ModifiedDate
        {
            get { return _modifiedDate; }
        }

        /// <summary>
        /// Offers the full set of operations; virtual so derived types can narrow it.
        /// </summary>
        public virtual EntryCapability Capability
        {
            get
            {
                return EntryCapability.DirectDelete
                    | EntryCapability.OpenRead
                    | EntryCapability.OpenWrite
                    | EntryCapability.OpenAppend
                    | EntryCapability.MoveTo
                    | EntryCapability.Rename
                    | EntryCapability.CopyTo
                    | EntryCapability.SharedLink;
            }
        }

        public virtual SearchCapability SearchCapability
        {
            get
            {
                // Entries without a known parent add DefaultWhenNoParent to plain Search.
                return SearchCapability.Search | (Parent == null ? SearchCapability.DefaultWhenNoParent : SearchCapability.None);
            }
        }

        /// <summary>
        /// Hands the work to LoadTcs, whose retries may complete the task long after the first
        /// request.
        /// </summary>
        public virtual Task Load()
        {
            return Task.Factory.StartNewTCS(tcs =>
            {
                LoadTcs(tcs);
            });
        }

        /// <summary>
        /// Fetches the item by ItemId and maps each outcome onto tcs. A rate-limit retry calls back
        /// into this method with the same tcs, so the caller's task stays pending across retries.
        /// </summary>
        private void LoadTcs(TaskCompletionSource<VoidTaskResult> tcs)
        {
            GoogleDriveAPI.Get(ItemId, null, _oauth).ContinueWith(task =>
            {
                switch (task.Status)
                {
                    case TaskStatus.RanToCompletion:
                        var file = task.Result;
                        // A trashed item counts as missing and is reported with the cached name.
                        if (file.trashed)
                        {
                            tcs.TrySetException(new CloudFileNotFoundException(_name));
                        }
                        else
                        {
                            OnLoad(file);
                            tcs.TrySetResult();
                        }
                        break;
                    case TaskStatus.Faulted:
                        var ex = task.Exception.InnerException;
                        // Not-modified means the cached data is current, so the task succeeds
                        // without calling OnLoad.
                        if (ex is CloudNotModifiedException)
                        {
                            tcs.TrySetResult();
                        }
                        else if (ex is CloudRateLimitException)
                        {
                            // Waits for DelaySeconds from the exception, so 5 becomes 5000 ms,
                            // then repeats the whole request.
                            Utils.DelayExecute((ex as CloudRateLimitException).DelaySeconds * 1000, CancellationToken.None, () => { LoadTcs(tcs); }, null);
                        }
                        else if (ex is CloudFileNotFoundException)
                        {
                            // Rewrapped so the message carries this entry's name.
                            tcs.TrySetException(new CloudFileNotFoundException(_name, ex.InnerException));
                        }
                        else
                        {
                            // Any other failure passes on every inner exception of the aggregate.
                            tcs.TrySetException(task.Exception.InnerExceptions);
                        }
                        break;
                    case TaskStatus.Canceled:
                        tcs.TrySetCanceled();
                        break;
                }
            }, CancellationToken.None, TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default);
        }

        /// <summary>
        /// Replaces the cached fields with the fresh record. It is virtual so derived types can
        /// read more of the record, and SetParentFolder runs before _loaded is set.
        /// </summary>
        protected virtual void OnLoad(File file)
        {
            _file = file;
            _name = file.name;
            _resourceKey = file.resourceKey == null ? string.Empty : (file.id + "/" + file.resourceKey);
            _modifiedDate = Convert.ToDateTime(file.modifiedTime);
            _createdDate = Convert.ToDateTime(file.createdTime);
            _dateTaken = GetDateTaken(file);

            SetParentFolder(file);

            _loaded = true;
        }

        /// <summary>
        /// Fills in a parent only when none is known, making an id-only folder from the first id in
        /// parents. Further parents are ignored, and a null or empty list leaves the parent null.
        /// </summary>
        protected virtual void SetParentFolder(File file)
        {
            if (_parentFolder == null)
            {
                if ((file.parents == null ? 0 : file.parents.Length) > 0)
                {
                    _parentFolder = new GoogleDriveFolder(file.parents[0], null, null, _oauth);
                }
            }
        }

        /// <summary>
        /// Loads first when needed, because the request uses the resource key. This entry is then
        /// marked unloaded, and a new entry built from the returned record is the result.
        /// </summary>
        public Task<ICloudEntry> Rename(string name)
        {
            return Task<ICloudEntry>.Factory.StartNewTCS<ICloudEntry>(tcs =>
                {
                    if (!_loaded)
                        Load().Wait();
                    GoogleDriveAPI.Rename(ItemId,_resourceKey, name, _oauth).ContinueWithTCS(tcs, file =>
                    {
                        _loaded = false;
                        tcs.SetResult(CreateGoogleDriveEntry(file, _parentFolder, _oauth));
                    });
                }
            );
        }

        /// <summary>
        /// Sends the whole cached File record, which is why loading comes first. The target must be
        /// a GoogleDriveFolder or the cast throws; this entry's parent is updated as well as the
        /// returned entry's.
        /// </summary>
        public Task<ICloudEntry> Move(ICloudFolder folder)
        {
            return Task<ICloudEntry>.Factory.StartNewTCS<ICloudEntry>(tcs =>
            {
                if (!_loaded)
                    Load().Wait();
                GoogleDriveAPI.Move(_file, null, folder.Id, _oauth).ContinueWithTCS(tcs, file =>
                {
                    _parentFolder = (GoogleDriveFolder)folder;
                    tcs.SetResult(CreateGoogleDriveEntry(file, _parentFolder, _oauth));
                });
            }
            );
        }

        /// <summary>
        /// Leaves this entry's parent untouched and returns a new entry under the target folder,
        /// passing a null name. The target must be a GoogleDriveFolder for the cast.
        /// </summary>
        public virtual Task<ICloudEntry> Copy(ICloudFolder folder)
        {
            return Task<ICloudEntry>.Factory.StartNewTCS<ICloudEntry>(tcs =>
            {
                if (!_loaded)
                    Load().Wait();
                GoogleDriveAPI.Copy(ItemId, _resourceKey, null, folder.Id, _oauth).ContinueWithTCS(tcs, file =>
                {
                    tcs.SetResult(CreateGoogleDriveEntry(file, (GoogleDriveFolder)folder, _oauth));
                });
            }
                );
        }

        /// <summary>
        /// Same as Move(folder), but the new name is sent along with the record.
        /// </summary>
        public Task<ICloudEntry> Move(ICloudFolder folder, string name)
        {
            return Task<ICloudEntry>.Factory.StartNewTCS<ICloudEntry>(tcs =>
            {
                if (!_loaded)
                    Load().Wait();
                GoogleDriveAPI.Move(_file, name, folder.Id, _oauth).ContinueWithTCS(tcs, file =>
                {
                    _parentFolder = (GoogleDriveFolder)folder;
                    tcs.SetResult(CreateGoogleDriveEntry(file, _parentFolder, _oauth));
                });
            }
            );
        }

        /// <summary>
        /// Same as Copy(folder), but the given name is sent in place of null.
        /// </summary>
        public virtual Task<ICloudEntry> Copy(ICloudFolder folder, string name)
        {
            return Task<ICloudEntry>.Factory.StartNewTCS<ICloudEntry>(tcs =>
            {
                if (!_loaded)
                    Load().Wait();
                GoogleDriveAPI.Copy(ItemId, _resourceKey, name, folder.Id, _oauth).ContinueWithTCS(tcs, file =>
                {
                    tcs.SetResult(CreateGoogleDriveEntry(file, (GoogleDriveFolder)folder, _oauth));
                });
            }
                );
        }

        /// <summary>
        /// Once the server confirms the deletion, _loaded is cleared so any later operation fetches
        /// the item again first.
        /// </summary>
        public Task Delete(CancellationToken cancellationToken = default(CancellationToken))
        {
            return Task.Factory.StartNewTCS(
                tcs =>
                {
                    if (!_loaded)
                        Load().Wait();
                    GoogleDriveAPI.Delete(ItemId, _resourceKey, _oauth, cancellationToken).ContinueWithTCS(tcs, () =>
                    {
                        _loaded = false;
                        tcs.SetResult();
                    });
                }
            );
        }

        /// <summary>
        /// Trashes the item by ItemId and resource key, then clears _loaded as Delete does.
        /// </summary>
        public virtual Task MoveToRecycleBin(IntPtr owner, CancellationToken cancellationToken = default(CancellationToken))
        {
            return Task.Factory.StartNewTCS(
                tcs =>
                {
                    if (!_loaded)
                        Load().Wait();
                    GoogleDriveAPI.MoveToTrash(ItemId, _resourceKey, _oauth, cancellationToken).ContinueWithTCS(tcs, () =>
                    {
                        _loaded = false;
                        tcs.SetResult();
                    });
                }
            );
        }

        /// <summary>
        /// Calls the API at once without loading, using only ItemId and the resource key, and
        /// returns this same entry marked unloaded.
        /// </summary>
        public virtual Task<ICloudEntry> Restore()
        {
            return Task<ICloudEntry>.Factory.StartNewTCS<ICloudEntry>(tcs =>
                GoogleDriveAPI.Restore(ItemId, _resourceKey, _oauth).ContinueWithTCS(tcs, () =>
                {
                    _loaded = false;
                    tcs.SetResult(this);
                })
            );
        }

        /// <summary>
        /// The load here runs on the calling thread before the task is returned. The last argument
        /// is true when the file belongs to someone else.
        /// </summary>
        public Task<Uri> GetSharedLink()
        {
            if (!_loaded)
                Load().Wait();
            return GoogleDriveAPI.ShareReadLink(_file, _resourceKey, _oauth, !_file.ownedByMe);
        }

        /// <summary>
        /// Throws at call time instead of returning a faulted task.
        /// </summary>
        public Task TrashDelete(CancellationToken cancellationToken = default(CancellationToken))
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Leaves the cache path lookup to GoogleDriveLocalCache, passing this entry's account and
        /// the entry itself.
        /// </summary>
        public Task<string> GetLocalCachePath(CancellationToken cancellationToken)
        {
            return GoogleDriveLocalCache.GetCacheFilePath(_oauth, this);
        }

        /// <summary>
        /// Reloads the uploaded file so its fields are current before handing it to the waiting
        /// tcs.
        /// </summary>
        protected void FinishUpload(TaskCompletionSource<ICloudFile> tcs, ICloudFile file)
        {
            file.Load().ContinueWithTCS(tcs, () => { tcs.SetResult(file); });
        }

        /// <summary>
        /// Reads photo time text of the form "year:month:day hour:minute:second", splitting first
        /// on the space and then on colons. Any missing part, non-number or out-of-range value is
        /// caught and yields null.
        /// </summary>
        private DateTime? GetDateTaken(File file)
        {
            DateTime? dateTaken = null;
            try
            {
                if (file.imageMediaMetadata != null && file.imageMediaMetadata.time != null)
                {
                    var timeseg = file.imageMediaMetadata.time.Split(' ');
                    var dateseg = timeseg[0].Split(':');
                    var tineseg = timeseg[1].Split(':');
                    dateTaken = new DateTime(Convert.ToInt32(dateseg[0]), Convert.ToInt32(dateseg[1]), Convert.ToInt32(dateseg[2]),
                                Convert.ToInt32(tineseg[0]), Convert.ToInt32(tineseg[1]), Convert.ToInt32(tineseg[2]));
                }
            }
            catch (Exception)
            {
                dateTaken = null;
            }
            return dateTaken;
        }

        #region Shared Folder Support
        /// <summary>
        /// Plain entries are not shared-with-me items, so this and the checks below report no
        /// shared folder and false.
        /// </summary>
        public virtual ICloudFolder GetShared2MeFolder(string name, CancellationToken cancellationToken = default(CancellationToken))
        {
            return null;
        }

        public virtual bool IsSharedWithMeFile()
        {
            return false;
        }

        public virtual ICloudFolder GetShared2MeFolder()
        {
            return null;
        }

        public virtual bool IsSharedWithMeItem()
        {
            return false;
        }
        public virtual bool IsShared2MeFolder()
        {
            return false;
        }
        /// <summary>
        /// Defaults to true, unlike the other shared-folder flags.
        /// </summary>
        public virtual bool IsShared2MeFolderShowInRoot()
        {
            return true;
        }
        public virtual bool ShowShared2MeFolderInThisFolder()
        {
            return false;
        }
        public virtual void RefreshShared2MeFolderCache()
        {
        }
        /// <summary>
        /// Sets the display name directly; a later Load replaces it with the server's name.
        /// </summary>
        public virtual void SetShared2MeFolderName(string name)
        {
            _name = name;
        }
        #endregion
    }
}
