/*
 * Wraps one OneDrive item as a cloud entry: the factory methods pick a file, folder, shared or
 * plain wrapper from an Item's facets, and OnLoad copies the item's name, dates, SHA-1 and parent
 * into fields. An entry can also start from an id alone and be filled later by Load. Rename, move,
 * copy and delete call OneDriveAPI with ItemId and build their results through
 * CreateOneDriveEntry. API failures pass through the handlers at the end of the class, which
 * re-raise not-found errors with the entry's name.
 */
using System;
using System.Net.Http;
using System.Runtime.Serialization.Json;
using System.Threading;
using System.Threading.Tasks;

using CloudStorageService.OAuth2;

namespace CloudStorageService.OneDrive
{
    internal class OneDriveEntry : ICloudEntry, ICloudFileLocalCache
        , ISharedWithMeEntry
    {
        #region internal members
        protected readonly OAuth2Service _oauth;
        /// <summary>
        /// Possibly composite: ItemId keeps only the part before a single '&lt;' when talking to
        /// the API.
        /// </summary>
        protected string _id;
        /// <summary>
        /// Set only by OnLoad; cleared after rename, move or delete, since the item this wrapper
        /// described has changed.
        /// </summary>
        protected bool _loaded;
        protected string _name;
        protected DateTime _createdTime;
        protected DateTime _modifiedTime;
        protected DateTime? _dateTaken;
        /// <summary>
        /// May be replaced by SetParentFolder when loaded data names a different parent.
        /// </summary>
        protected OneDriveFolder _parentFolder;

        private string _sha1Hash;

        /// <summary>
        /// The file facet is tested first, so an item carrying both file and folder becomes a file;
        /// an item with neither becomes a plain entry.
        /// </summary>
        public static OneDriveEntry CreateOneDriveEntry(Item item, OneDriveFolder parentFolder, OAuth2Service oauth)
        {
            if (item.file != null)
            {
                return new OneDriveFile(item, parentFolder, oauth);
            }
            if (item.folder != null)
            {
                return new OneDriveFolder(item, parentFolder, oauth);
            }
            return new OneDriveEntry(item, parentFolder, oauth);
        }
        /// <summary>
        /// Like CreateOneDriveEntry, but the facets of remoteItem also count, so a shared item
        /// whose own facets are null still becomes a shared file or folder.
        /// </summary>
        public static OneDriveEntry CreateOneDriveSharedEntry (Item item, OneDriveFolder parentFolder, OAuth2Service oauth)
        {
            if ((item.file != null)
                || ((item.remoteItem != null) && (item.remoteItem.file != null)))
            {
                return new OneDriveSharedFile(item, parentFolder, oauth);
            }
            if ((item.folder != null)
                || ((item.remoteItem != null) && (item.remoteItem.folder != null)))
            {
                return new OneDriveSharedFolder(item, parentFolder, oauth);
            }
            return new OneDriveEntry(item, parentFolder, oauth);
        }

        protected OneDriveEntry(Item file, OneDriveFolder parentFolder, OAuth2Service oauth)
        {
            _oauth = oauth;
            _id = file.id;
            _parentFolder = parentFolder;
            // OnLoad is virtual and runs here, before any derived constructor body, so overrides
            // see only fields set by base constructors.
            this.OnLoad(file);
        }
        protected OneDriveEntry(string id, OneDriveFolder parentFolder, OAuth2Service oauth)
        {
            _oauth = oauth;
            _id = id;
            _parentFolder = parentFolder;
            // Name, dates and hash stay at their defaults until Load runs.
            _loaded = false;
        }

        protected string ParentId
        {
            get
            {
                if (_parentFolder != null)
                {
                    return _parentFolder.ItemId;
                }
                return null;
            }
        }

        #endregion

        #region ICloudEntry Members

        public string Id
        {
            get { return _id; }
        }

        protected string ItemId
        {
            get
            {
                // Example: "abc<xyz" yields "abc"; "abc" or "a<b<c" (one or three parts) returns
                // the whole id unchanged.
                var componets = _id.Split('<');
                if (componets.Length == 2)
                {
                    return componets[0];
                }
                return _id;
            }
        }

        public bool Loaded
        {
            get
            {
                return _loaded;
            }
        }
        public String Name
        {
            get
            {
                return _name;
            }
        }
        public ICloudFolder Parent
        {
            get
            {
                return _parentFolder;
            }
        }
        public DateTime CreateDate
        {
            get
            {
                return _createdTime;
            }
        }
        public DateTime ModifiedDate
        {
            get { return _modifiedTime; }
        }
        public string Sha1Hash
        {
            get { return _sha1Hash; }
        }

        public virtual EntryCapability Capability
        {
            get
            {
                var capability = EntryCapability.SHARED_WITH_ME
                    | EntryCapability.COPY
                    | EntryCapability.RENAME
                    | EntryCapability.MOVE
                    | EntryCapability.DELETE
                    | EntryCapability.RECYCLE_BIN
                    | EntryCapability.SHARED_LINK
                    | EntryCapability.LOCAL_CACHE;

                return capability;
            }
        }

        public virtual SearchCapability SearchCapability
        {
            get
            {
                return SearchCapability.CONTENT | SearchCapability.THUMBNAIL;
            }
        }

        /// <summary>
        /// Fetches the item by ItemId, then refreshes this same instance through OnLoad; a
        /// not-found error is re-raised with the entry's name.
        /// </summary>
        public virtual Task Load()
        {
            return Task.Factory.StartNewTCS(tcs =>
            {
                OneDriveAPI.Get(ItemId, _oauth)
                    .ContinueWithExceptionHandlerTCS(tcs, (Item item) =>
                    {
                        OnLoad(item);

                        tcs.SetResult();
                    }, this.CloudFileNotFoundHandler);
            });
        }

        /// <summary>
        /// Fields are overwritten on each call, except _sha1Hash, which keeps its old value when
        /// the item has no file hashes.
        /// </summary>
        protected virtual void OnLoad(Item file)
        {
            _name = file.name;
            _createdTime = Convert.ToDateTime(file.createdDateTime);
            _modifiedTime = Convert.ToDateTime(file.lastModifiedDateTime);
            _dateTaken = GetDateTaken(file);
            
            if (file.file != null && file.file.hashes != null)
            {
                _sha1Hash = file.file.hashes.sha1Hash;
            }

            // Runs after the other fields so the entry is complete before _loaded is set.
            SetParentFolder(file);

            _loaded = true;
        }

        protected virtual void SetParentFolder(Item file)
        {
            // Root items carry a parent reference but have no parent to track, so they keep the
            // current one.
            if (file.parentReference != null
                && file.root==null)
            {
                if (_parentFolder == null
                    || _parentFolder.ItemId != file.parentReference.id)
                {
                    // Built only when the parent is missing or has a different ItemId, so an
                    // unchanged parent object is reused.
                    _parentFolder = new OneDriveFolder(file.parentReference.id, null, null, _oauth);
                }
            }
        }

        /// <summary>
        /// This instance is marked unloaded and the returned entry, built from the API response,
        /// replaces it; the parent is carried over unchanged.
        /// </summary>
        public Task<ICloudEntry> Rename(string name)
        {
            return Task<ICloudEntry>.Factory.StartNewTCS(tcs =>
            {
                OneDriveAPI.Rename(name, ItemId, _oauth)
                    .ContinueWithExceptionHandlerTCS(tcs, item =>
                    {
                        _loaded = false;
                        tcs.SetResult(CreateOneDriveEntry(item, _parentFolder, _oauth));
                    }, this.CloudFileNotFoundHandler);
            });
        }

        public virtual Task<ICloudEntry> Move(ICloudFolder folder)
        {
            return Move(folder, CancellationToken.None);
        }
        public virtual Task<ICloudEntry> Move(ICloudFolder folder, CancellationToken cancellationToken = default(CancellationToken))
        {
            return Task<ICloudEntry>.Factory.StartNewTCS(tcs =>
            {
                // A null name keeps the item's current name, as the named Move overload does when
                // given null or empty.
                OneDriveAPI.Move(null, ItemId, folder.Id, _oauth)
                        .ContinueWithTCS(tcs, item =>
                        {
                            _loaded = false;
                            // The new entry's parent is the target folder cast to OneDriveFolder.
                            tcs.SetResult(CreateOneDriveEntry(item, (OneDriveFolder)folder, _oauth));
                        });
            });
        }

        public virtual Task<ICloudEntry> Copy(ICloudFolder folder)
        {
            return this.Copy(folder, CancellationToken.None);
        }

        public virtual Task<ICloudEntry> Copy(ICloudFolder folder, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Thrown synchronously, before any task is created.
            if (!(folder is OneDriveFolder))
            {
                throw new ArgumentException();
            }

            return Task<ICloudEntry>.Factory.StartNewTCS(tcs =>
            {
                // The copy keeps the current name; this instance is left loaded because the source
                // item still exists.
                OneDriveAPI.Copy(ItemId, _name, folder.Id, _oauth, cancellationToken)
                        .ContinueWithTCS(tcs, item =>
                        {
                            tcs.SetResult(CreateOneDriveEntry(item, (OneDriveFolder)folder, _oauth));
                        });
            });
        }

        /// <summary>
        /// A null or empty name keeps the current one. Like the other overloads, this one sends
        /// ItemId, so composite ids are stripped before reaching the API.
        /// </summary>
        public virtual Task<ICloudEntry> Move(ICloudFolder folder, string name)
        {
            name = string.IsNullOrEmpty(name) ? this.Name : name;
            return Task<ICloudEntry>.Factory.StartNewTCS(tcs =>
            {
                OneDriveAPI.Move(name, ItemId, folder.Id, _oauth)
                    .ContinueWithTCS(tcs, item =>
                    {
                        _loaded = false;
                        tcs.SetResult(CreateOneDriveEntry(item, (OneDriveFolder)folder, _oauth));
                    });
            });
        }

        /// <summary>
        /// As with the named move, ItemId is sent. The folder type check runs after the name
        /// default, so an unsupported folder still throws synchronously.
        /// </summary>
        public virtual Task<ICloudEntry> Copy(ICloudFolder folder, string name)
        {
            name = string.IsNullOrEmpty(name) ? this.Name : name;
            if (!(folder is OneDriveFolder))
            {
                throw new ArgumentException();
            }

            return Task<ICloudEntry>.Factory.StartNewTCS(tcs =>
            {
                OneDriveAPI.Copy(ItemId, name, folder.Id, _oauth)
                        .ContinueWithTCS(tcs, item =>
                        {
                            tcs.SetResult(CreateOneDriveEntry(item, (OneDriveFolder)folder, _oauth));
                        });
            });
        }

        /// <summary>
        /// On success this instance is marked unloaded; not-found errors are re-raised with the
        /// entry's name.
        /// </summary>
        public Task Delete(CancellationToken cancellationToken = default(CancellationToken))
        {
            return Task.Factory.StartNewTCS(tcs =>
            {
                OneDriveAPI.Delete(ItemId, _oauth, cancellationToken)
                    .ContinueWithExceptionHandlerTCS(tcs, () =>
                    {
                        _loaded = false;
                        tcs.SetResult();
                    }, this.CloudFileNotFoundHandler);
            });
        }

        /// <summary>
        /// Calls Delete directly; owner is not used.
        /// </summary>
        public Task MoveToRecycleBin(IntPtr owner, CancellationToken cancellationToken = default(CancellationToken))
        {
            return this.Delete(cancellationToken);
        }

        public Task<ICloudEntry> Restore()
        {
            throw new NotSupportedException();
        }

        public Task<Uri> GetSharedLink()
        {
            return OneDriveAPI.ShareReadLink(ItemId, _oauth);
        }

        public Task TrashDelete(CancellationToken cancellationToken = default(CancellationToken))
        {
            throw new NotSupportedException();
        }

        public Task<string> GetLocalCachePath(CancellationToken cancellationToken)
        {
            // Hands this entry to the local cache, which builds the path for it.
            return OneDriveLocalCache.GetCacheFilePath(_oauth, this);
        }

        #endregion

        /// <summary>
        /// Only the first inner exception is checked: a not-found error is replaced by one carrying
        /// _name and its original inner exception, while anything else forwards all inner
        /// exceptions. TrySetException does nothing if the task has already finished.
        /// </summary>
        protected void CloudFileNotFoundHandler<T>(TaskCompletionSource<T> tcs, AggregateException exception)
        {
            var e = exception.InnerException as CloudFileNotFoundException;
            if (e != null)
            {
                tcs.TrySetException(new CloudFileNotFoundException(_name, e.InnerException));
            }
            else
            {
                tcs.TrySetException(exception.InnerExceptions);
            }
        }

        /// <summary>
        /// The same exception object gets extraExceptionParam as its ResumableData before being
        /// forwarded, so the caller can continue the upload from it.
        /// </summary>
        protected void ResumableUploadExceptionHandler<T>(TaskCompletionSource<T> tcs, AggregateException exception, object extraExceptionParam)
        {
            var e = exception.InnerException as ICloudResumableException;
            if (e != null)
            {
                e.ResumableData = extraExceptionParam;
            }

            tcs.TrySetException(exception.InnerExceptions);
        }

        /// <summary>
        /// Returns null when the item has no photo facet or when its taken date cannot be
        /// converted, so a bad value never stops OnLoad.
        /// </summary>
        private DateTime? GetDateTaken(Item item)
        {
            DateTime? v = null;
            try
            {
                if (item.photo != null)
                {
                    // 2015-08-28T20'25':55Z
                    v = Convert.ToDateTime(item.photo.takenDateTime);
                }
            }
            catch (Exception) { v = null; }

            return v;
        }

        /// <summary>
        /// The base entry is not a shared-with-me item; the shared subclasses override these
        /// members.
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
        /// True by default, while ShowShared2MeFolderInThisFolder defaults to false.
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
        /// A later OnLoad replaces this name with the one from the service.
        /// </summary>
        public virtual void SetShared2MeFolderName (string name)
        {
            _name = name;
        }
    }
}
