/*
 * Represents one Teams/SharePoint drive item and runs its copy, move, delete, rename, load and
 * share-link operations through TeamsSharePointAPI. Each entry carries a composite id of four
 * '<'-separated parts (team, drive, item and kind), and the TeamId, DriveId and ItemId properties
 * cut it apart again on every read. Asynchronous calls are wrapped in TaskCompletionSource-based
 * tasks. Results arrive as ItemInfo, which OnLoad copies into the fields and which
 * CreateTeamsSharePointEntry turns into a folder, file or plain entry. OnLoad can also rebuild a
 * missing parent folder from the item's parent path, and later operations such as uploads rely on
 * that parent.
 */
using CloudStorageService.OAuth2;
using System;
using System.Threading.Tasks;
using System.Threading;

namespace CloudStorageService.TeamsSharePoint
{
    class TeamsSharePointEntry : ICloudEntry, ICloudEntryCheckSameDrive, ILazyCloudIO
    {
        protected readonly TeamsSharePointService _service;
        /// <summary>
        /// Composite id of the form team&lt;drive&lt;item&lt;kind, e.g. "t1&lt;d1&lt;i1&lt;item";
        /// TeamId, DriveId and ItemId split it on '&lt;'.
        /// </summary>
        protected string _id;
        /// <summary>
        /// Set true by OnLoad and cleared after delete, move and rename, so cached fields are known
        /// to be stale; file downloads reload when it is false.
        /// </summary>
        protected bool _loaded;
        protected string _name;
        protected string _webUrl;
        /// <summary>
        /// May be null for entries built without a parent; OnLoad then tries to rebuild it from the
        /// item's parent path.
        /// </summary>
        protected TeamsSharePointFolder _parentFolder;
        private DateTime _createDate;
        private DateTime _modifiedDate;

        /// <summary>
        /// Builds an unloaded entry from an already composed id; no server data is read until Load
        /// is called.
        /// </summary>
        public TeamsSharePointEntry(string id, string name, TeamsSharePointFolder parentFolder, TeamsSharePointService service)
        {
            _id = id;
            _name = name;
            _parentFolder = parentFolder;
            _service = service;
            _loaded = false;
        }

        /// <summary>
        /// Builds an entry from server data. The id is composed as team&lt;drive&lt;item&lt;item,
        /// taking the drive from itemInfo.parentReference, and OnLoad fills name, dates and
        /// possibly the parent at once, so the entry starts loaded.
        /// </summary>
        protected TeamsSharePointEntry(string teamId, ItemInfo itemInfo, TeamsSharePointFolder parentFolder, TeamsSharePointService service)
        {
            _id = teamId + '<' + itemInfo.parentReference.driveId + '<' + itemInfo.id + '<' + "item";
            _parentFolder = parentFolder;
            _service = service;
            OnLoad(itemInfo);
        }

        /// <summary>
        /// Picks the runtime type from the item's facets: a folder facet gives a folder, a file
        /// facet gives a file, and an item with neither becomes a plain entry with only the base
        /// behavior.
        /// </summary>
        static protected TeamsSharePointEntry CreateTeamsSharePointEntry(string teamSiteId, ItemInfo itemInfo, TeamsSharePointFolder parentFolder, TeamsSharePointService service)
        {
            TeamsSharePointEntry entry;
            if (itemInfo.folder != null)
            {
                entry = new TeamsSharePointFolder(teamSiteId, itemInfo, parentFolder, service);
            }
            else if (itemInfo.file != null)
            {
                entry = new TeamsSharePointFile(teamSiteId, itemInfo, parentFolder, service);
            }
            else
            {
                /* Not supported */
                entry = new TeamsSharePointEntry(teamSiteId, itemInfo, parentFolder, service);
            }
            return entry;
        }

        public string Id { get { return _id; } }
        public bool Loaded { get { return _loaded; } }
        public string Name { get { return _name; } }
        public ICloudFolder Parent { get { return _parentFolder; } }
        public DateTime CreateDate { get { return _createDate; } }
        public DateTime ModifiedDate { get { return _modifiedDate; } }

        /// <summary>
        /// Overridable; the team root folder narrows this to the trash capability alone.
        /// </summary>
        public virtual EntryCapability Capability
        {
            get
            {
                return EntryCapability.Copiable | EntryCapability.Moveable | EntryCapability.DeleteToRecycleBin |
                       EntryCapability.DeleteFromParent | EntryCapability.Renamable;
            }
        }

        /// <summary>
        /// These three properties re-split _id on every read. An id without exactly four parts,
        /// e.g. "x", yields "teams" for all three.
        /// </summary>
        protected string TeamId 
        { 
            get
            {
                string[] splited = _id.Split('<');
                if (splited.Length == 4)
                {
                    return splited[0];
                }
                return "teams";
            }
        }

        protected string DriveId
        {
            get
            {
                string[] splited = _id.Split('<');
                if (splited.Length == 4)
                {
                    return splited[1];
                }
                return "teams";
            }
        }

        protected string ItemId
        {
            get
            {
                string[] splited = _id.Split('<');
                if (splited.Length == 4)
                {
                    return splited[2];
                }
                return "teams";
            }
        }

        /// <summary>
        /// Copies under the entry's own name, with no cancellation.
        /// </summary>
        public Task<ICloudEntry> Copy(ICloudFolder folder)
        {
            return Copy(folder, null, default(CancellationToken));
        }

        /// <summary>
        /// The target must be a TeamsSharePointFolder whose id splits into four parts. Its drive
        /// and item ids become the copy destination, so a copy into another drive is expressed by
        /// the drive id pair. An empty or null name keeps the current name. Argument checks throw
        /// synchronously, before any task is created.
        /// </summary>
        public Task<ICloudEntry> Copy(ICloudFolder folder, string name, CancellationToken cancellationToken = default(CancellationToken))
        {
            name = string.IsNullOrEmpty(name) ? Name : name;
            if (!(folder is TeamsSharePointFolder)) { throw new ArgumentException(); }

            string parentId = String.Empty;
            string parentDriveId = String.Empty;
            string[] splited = folder.Id.Split('<');
            if (splited.Length == 4)
            {
                parentDriveId = splited[1];
                parentId = splited[2];
            }
            else
            {
                throw new ArgumentException();
            }

            return Task<ICloudEntry>.Factory.StartNewTCS(tcs =>
            {
                TeamsSharePointAPI.Copy(DriveId, ItemId, name, parentId, parentDriveId, _service, cancellationToken)
                    .ContinueWithTCS(tcs, (itemInfo) =>
                {   /* Task completed */
                    // The new entry is built from the returned item under this entry's team id and
                    // this entry's parent folder.
                    tcs.TrySetResult(CreateTeamsSharePointEntry(TeamId, itemInfo, _parentFolder, _service));
                });
            });
        }

        /// <summary>
        /// Same as the cancellable overload, but it always uses the default token.
        /// </summary>
        public Task<ICloudEntry> Copy(ICloudFolder folder, string name)
        {
            name = string.IsNullOrEmpty(name) ? Name : name;
            if (!(folder is TeamsSharePointFolder)) { throw new ArgumentException(); }

            string parentId = String.Empty;
            string parentDriveId = String.Empty;
            string[] splited = folder.Id.Split('<');
            if (splited.Length == 4)
            {
                parentDriveId = splited[1];
                parentId = splited[2];
            }
            else
            {
                throw new ArgumentException();
            }

            return Task<ICloudEntry>.Factory.StartNewTCS(tcs =>
            {
                TeamsSharePointAPI.Copy(DriveId, ItemId, name, parentId, parentDriveId, _service, default(CancellationToken))
                    .ContinueWithTCS(tcs, (itemInfo) =>
                {   /* Task completed */
                    tcs.TrySetResult(CreateTeamsSharePointEntry(TeamId, itemInfo, _parentFolder, _service));
                });
            });
        }

        /// <summary>
        /// A faulted delete goes through CloudFileNotFoundHandler, so a not-found error carries
        /// this entry's name.
        /// </summary>
        public Task Delete(CancellationToken cancellationToken = default(CancellationToken))
        {
            return Task.Factory.StartNewTCS(tcs =>
            {
                TeamsSharePointAPI.DeleteItem(DriveId, ItemId, _service, cancellationToken)
                    .ContinueWithTCSTask(tcs, task =>
                    {
                        switch (task.Status)
                        {
                            case TaskStatus.RanToCompletion:/* Task completed */
                                // The item no longer exists on the server, so the cached data is
                                // marked stale.
                                _loaded = false;
                                tcs.TrySetResult();
                                break;
                            case TaskStatus.Faulted:
                                CloudFileNotFoundHandler(tcs, task.Exception);
                                break;
                            case TaskStatus.Canceled:
                                // Cancellation is set on the outer task half a second later
                                // through Utils.DelayExecute rather than at once.
                                Utils.DelayExecute(500, CancellationToken.None, () =>
                                {
                                    /* Force Canceled here */
                                    tcs.SetCanceled();
                                }, null);
                                break;
                        }
                    });
            });
        }

        /// <summary>
        /// Asks the server for a sharing link using only the drive and item ids taken from _id, so
        /// no prior load is needed.
        /// </summary>
        public Task<Uri> GetSharedLink()
        {
            return TeamsSharePointAPI.GetShareLink(DriveId, ItemId, _service);
        }

        /// <summary>
        /// Trash deletion is not offered; MoveToRecycleBin calls Delete instead.
        /// </summary>
        public Task TrashDelete(CancellationToken cancellationToken = default(CancellationToken))
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Fetches the item's metadata by drive and item id and refreshes the fields through
        /// OnLoad; not-found failures are re-raised with this entry's name.
        /// </summary>
        public virtual Task Load()
        {
            return Task.Factory.StartNewTCS(tcs =>
            {
                TeamsSharePointAPI.LoadItem(DriveId, ItemId, _service, default(CancellationToken))
                  .ContinueWithExceptionHandlerTCS(tcs,
                  (itemInfo) =>
                  {   /* Task completed */
                      OnLoad(itemInfo);
                      tcs.TrySetResult();
                  }, CloudFileNotFoundHandler);
            });
        }

        /// <summary>
        /// Moves under the current name, with no cancellation.
        /// </summary>
        public Task<ICloudEntry> Move(ICloudFolder folder)
        {
            return Move(folder, null, default(CancellationToken));
        }

        /// <summary>
        /// Unlike Copy, this does not check the target's type; its id only has to split into four
        /// parts, otherwise ArgumentException is thrown synchronously.
        /// </summary>
        public Task<ICloudEntry> Move(ICloudFolder folder, string name, CancellationToken cancellationToken = new CancellationToken())
        {
            string parentId = String.Empty;
            string parentDriveId = String.Empty;
            string[] splited = folder.Id.Split('<');
            name = string.IsNullOrEmpty(name) ? Name : name;
            if (splited.Length == 4)
            {
                parentDriveId = splited[1];
                parentId = splited[2];
            }
            else
            {
                throw new ArgumentException();
            }

            // A folder id that does not split into four parts is rejected above, so parentDriveId
            // here always comes from the target folder.
            if (parentDriveId == this.DriveId)
            {
                // Same drive: a single server-side move into the target folder's item.
                return Task<ICloudEntry>.Factory.StartNewTCS(tcs =>
                {
                    TeamsSharePointAPI.Move(DriveId, this.ItemId, name, parentId, _service, cancellationToken)
                        .ContinueWithTCS(tcs, (itemInfo) =>
                        {   /* Task completed */
                            _loaded = false;
                            tcs.TrySetResult(CreateTeamsSharePointEntry(TeamId, itemInfo, _parentFolder, _service));
                        });
                });
            }
            else
            {
                // Different drives: the item is copied into the target drive first, and the source
                // is deleted only after the copy has succeeded, so a failed copy leaves the source
                // untouched.
                return Task<ICloudEntry>.Factory.StartNewTCS(tcs =>
                {
                    TeamsSharePointAPI.Copy(DriveId, ItemId, name, parentId, parentDriveId, _service, cancellationToken)
                        .ContinueWithTCS(tcs, (itemInfo) =>
                        {
                            TeamsSharePointAPI.DeleteItem(DriveId, ItemId, _service, cancellationToken)
                                .ContinueWithTCS(tcs, () =>
                                {   /* Task completed */
                                    _loaded = false;
                                    // The result wraps the copied item, and this entry is marked
                                    // stale because its source was deleted.
                                    tcs.TrySetResult(CreateTeamsSharePointEntry(TeamId, itemInfo, _parentFolder, _service));
                                });
                        });
                });
            }
        }

        /// <summary>
        /// Same as the cancellable Move, but it always uses the default token.
        /// </summary>
        public Task<ICloudEntry> Move(ICloudFolder folder, string name)
        {
            name = string.IsNullOrEmpty(name) ? Name : name;
            string parentId = String.Empty;
            string parentDriveId = String.Empty;
            string[] splited = folder.Id.Split('<');
            if (splited.Length == 4)
            {
                parentDriveId = splited[1];
                parentId = splited[2];
            }
            else
            {
                throw new ArgumentException();
            }

            // Same drive check as the overload above.
            if (parentDriveId == DriveId)
            {
                return Task<ICloudEntry>.Factory.StartNewTCS(tcs =>
                {
                    TeamsSharePointAPI.Move(DriveId, this.ItemId, name, parentId, _service, default(CancellationToken))
                        .ContinueWithTCS(tcs, (itemInfo) =>
                        {   /* Task completed */
                            _loaded = false;
                            tcs.TrySetResult(CreateTeamsSharePointEntry(TeamId, itemInfo, _parentFolder, _service));
                        });
                });
            }
            else
            {
                return Task<ICloudEntry>.Factory.StartNewTCS(tcs =>
                {
                    TeamsSharePointAPI.Copy(DriveId, ItemId, name, parentId, parentDriveId, _service, default(CancellationToken))
                        .ContinueWithTCS(tcs, (itemInfo) =>
                        {
                            TeamsSharePointAPI.DeleteItem(DriveId, ItemId, _service, default(CancellationToken))
                                .ContinueWithTCS(tcs, () =>
                                {    /* Task completed */
                                    _loaded = false;
                                    tcs.TrySetResult(CreateTeamsSharePointEntry(TeamId, itemInfo, _parentFolder, _service));
                                });
                        });
                });
            }
        }

        /// <summary>
        /// The owner handle is ignored; this is the same call as Delete.
        /// </summary>
        public Task MoveToRecycleBin(IntPtr owner, CancellationToken cancellationToken = default(CancellationToken))
        {
            return Delete(cancellationToken);
        }

        /// <summary>
        /// Renaming to the current name, compared ignoring case, fails at once with
        /// CloudDuplicateFileNameException; e.g. renaming "Report.docx" to "report.DOCX" never
        /// reaches the server.
        /// </summary>
        public Task<ICloudEntry> Rename(string name)
        {
            if (string.Equals(_name, name, StringComparison.OrdinalIgnoreCase))
            {
                return Task<ICloudEntry>.Factory.FaultedTask(new CloudDuplicateFileNameException());
            }

            return Task<ICloudEntry>.Factory.StartNewTCS(tcs =>
            {
                TeamsSharePointAPI.Rename(DriveId, ItemId, name, _service, default(CancellationToken))
                    .ContinueWithExceptionHandlerTCS(tcs,
                    (itemInfo) => 
                    {   /* Task completed */
                        _loaded = false;
                        // This entry is marked stale, and a fresh entry for the renamed item is
                        // returned.
                        tcs.TrySetResult(CreateTeamsSharePointEntry(TeamId, itemInfo, _parentFolder, _service));
                    }, CloudFileNotFoundHandler);
            });
        }

        public Task<ICloudEntry> Restore()
        {
            throw new NotSupportedException();
        }

        #region Protected
        /// <summary>
        /// Copies name, web URL and dates from the item; when the item has no creation time,
        /// DateTime.Now is used.
        /// </summary>
        protected virtual void OnLoad(ItemInfo itemInfo)
        {
            _name = itemInfo.name;
            _webUrl = itemInfo.webUrl;
            _createDate = itemInfo.createdDateTime == null ? DateTime.Now : Convert.ToDateTime(itemInfo.createdDateTime);
            _modifiedDate = itemInfo.createdDateTime == null ? DateTime.Now : Convert.ToDateTime(itemInfo.lastModifiedDateTime);

            // A missing parent is rebuilt only when the parent path lies under this entry's drive
            // root. The path from "/root:" onward is trimmed and split on '/'.
            // "/drives/d1/root:/General/Docs" gives three parts (root:, General, Docs), so the
            // parent is an item folder. "/drives/d1/root:/General" gives two parts, so the parent
            // is a channel folder. "/drives/d1/root:" gives one part, and no parent is set.
            if (_parentFolder == null)
            {                
                if (itemInfo.parentReference != null && itemInfo.parentReference.path.StartsWith("/drives/" + DriveId + "/root:"))
                {
                    var rootIndex = itemInfo.parentReference.path.IndexOf("/root:");
                    string[] parts = itemInfo.parentReference.path.Substring(rootIndex).Trim('/').Split('/');

                    if (parts.Length > 2)
                    {   
                        // Parent folders are created unnamed and unloaded, with an id made of this
                        // entry's team and drive plus the parent reference's item id.
                        string teamsSharePointfolderId = TeamId + '<' + DriveId + '<' + itemInfo.parentReference.id + '<' + "item";
                        _parentFolder = new TeamsSharePointFolder(teamsSharePointfolderId, string.Empty, null, _service);
                    }
                    else if (parts.Length == 2)
                    {                           
                        string teamsSharePointfolderId = TeamId + '<' + DriveId + '<' + itemInfo.parentReference.id + '<' + "channel";
                        _parentFolder = new TeamsSharePointChannelFolder(teamsSharePointfolderId , string.Empty, null, _service);
                    }
                }
            }

            _loaded = true;
        }

        /// <summary>
        /// When the first inner exception is an ICloudResumableException, attaches the resumable
        /// data to it (file uploads pass the upload URL), so a caller can hand that data back to
        /// Upload to resume. All inner exceptions then fault the task.
        /// </summary>
        protected void ResumableUploadExceptionHandler<T>(TaskCompletionSource<T> tcs, AggregateException exception, object extraExceptionParam)
        {
            ICloudResumableException resumebaleEx = exception.InnerException as ICloudResumableException;
            if (resumebaleEx != null)
            {
                resumebaleEx.ResumableData = extraExceptionParam;
            }
            tcs.TrySetException(exception.InnerExceptions);
        }

        /// <summary>
        /// Replaces a CloudFileNotFoundException with a new one that carries this entry's name and
        /// the original's inner exception; any other failure passes through unchanged.
        /// </summary>
        protected void CloudFileNotFoundHandler<T>(TaskCompletionSource<T> tcs, AggregateException exception)
        {
            var innerEx = exception.InnerException as CloudFileNotFoundException;
            if (innerEx != null)
            {
                tcs.TrySetException(new CloudFileNotFoundException(_name, innerEx.InnerException));
            }
            else
            {
                tcs.TrySetException(exception.InnerExceptions);
            }
        }
        #endregion

        #region ICloudEntryCheckSameDrive

        /// <summary>
        /// True only for another TeamsSharePointEntry whose drive id equals this one's; any other
        /// entry type, or null, gives false.
        /// </summary>
        public bool CheckIfInTheSameDrive(ICloudEntry cloudEntry)
        {
            TeamsSharePointEntry entry = cloudEntry as TeamsSharePointEntry;
            if (entry != null && entry.DriveId == DriveId)
            {
                return true;
            }
            return false;
        }
        #endregion
    }
}
