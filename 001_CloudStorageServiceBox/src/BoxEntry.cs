/*
 * Represents one cloud entry by its id and holds the name, the three timestamps and the parent
 * folder taken from JSON records. The static factory chooses a folder, file or plain entry from
 * the record's type field. The base operations throw NotSupportedException, so the subclasses
 * override them. Those subclasses call OnLoad with each fresh record, which refreshes the shared
 * fields and marks the entry loaded. Moving to the recycle bin falls back to Delete. Local cache
 * paths come from BoxLocalCache.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using CloudStorageService.Box.API.Json;
using CloudStoragePicker;

namespace CloudStorageService.Box
{
    internal class BoxEntry : ICloudEntry, ICloudFileLocalCache
    {
        /// <summary>
        /// The type field must be exactly "folder" or "file" to get a full entry. Any other value
        /// gives a bare entry built from the id alone, which stays unloaded with a null name and
        /// default dates.
        /// </summary>
        public static BoxEntry CreateBoxEntry(File file, BoxFolder parentFolder, BoxService service)
        {
            if (file.type == "folder")
                return new BoxFolder(file, parentFolder, service);
            else if (file.type == "file")
                return new BoxFile(file, parentFolder, service);
            else
                return new BoxEntry(file.id, parentFolder, service);
        }

        /// <summary>
        /// New entries start unloaded, and name and dates keep their defaults until OnLoad runs.
        /// The id and service cannot change after construction.
        /// </summary>
        protected BoxEntry(string id, BoxFolder parentFolder, BoxService service)
        {
            _id = id;
            _service = service;
            _parentFolder = parentFolder;
            _loaded = false;
        }

        #region ICloudEntry members

        public string Id
        {
            get { return _id; }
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
            get { return _parentFolder; }
        }

        public DateTime CreateDate
        {
            get { return _createdTime; }
        }

        public DateTime ModifiedDate
        {
            get { return _modifiedTime; }
        }

        public DateTime ContentModifiedDate
        {
            get { return _contentModifiedTime; }
        }

        public virtual EntryCapability Capability
        {
            get { return EntryCapability.File | EntryCapability.Folder | EntryCapability.Move | EntryCapability.Copy | EntryCapability.Delete | EntryCapability.Restore | EntryCapability.GetSharedLink | EntryCapability.TrashDelete; }
        }

        public virtual SearchCapability SearchCapability
        {
            get { return SearchCapability.KeyWord; }
        }

        /// <summary>
        /// A plain entry cannot fetch its own record. BoxFile and BoxFolder override this to
        /// request it and pass the result to OnLoad.
        /// </summary>
        public virtual Task Load()
        {
            throw new NotSupportedException();
        }

        protected void OnLoad(API.Json.File file)
        {
            _name = file.name;
            // A missing timestamp becomes default(DateTime) instead of failing. A present one is
            // parsed by Convert.ToDateTime using the current culture.
            _createdTime = file.createAt == null ? default(DateTime) : Convert.ToDateTime(file.createAt);
            _modifiedTime = file.modifiedAt == null ? default(DateTime) : Convert.ToDateTime(file.modifiedAt);
            _contentModifiedTime = file.contentModifiedAt == null ? default(DateTime) : Convert.ToDateTime(file.contentModifiedAt);

            if (file.parent != null)
            {
                // case 1: parent folder is set but its id doesn't match the reported parent id
                // case 2: parent folder is not set
                if (_parentFolder == null || _parentFolder.Id != file.parent.id)
                {
                    // The replacement parent is an unloaded stub carrying only the reported id, so
                    // its name stays null until it is loaded itself.
                    _parentFolder = new BoxFolder(file.parent.id, null, null, _service);
                }
            }
            // no parent reported and this is not the root folder: the parent is the root folder
            else if (file.id != BoxFolder.API_FOLDER_ID)
            {
                // For example, a record with id "5" and no parent gets a stub of root folder "0"
                // as its parent. The root's own record (id "0") leaves _parentFolder as it was.
                _parentFolder = new BoxFolder(BoxFolder.API_FOLDER_ID, null, null, _service);
            }

            // Loaded turns true only after every field above has been copied.
            _loaded = true;
        }

        public virtual Task<ICloudEntry> Rename(string name)
        {
            throw new NotSupportedException();
        }

        public virtual Task<ICloudEntry> Move(ICloudFolder folder)
        {
            throw new NotSupportedException();
        }

        public virtual Task<ICloudEntry> Copy(ICloudFolder folder)
        {
            throw new NotSupportedException();
        }

        public virtual Task<ICloudEntry> Move(ICloudFolder folder, string name)
        {
            throw new NotSupportedException();
        }

        public virtual Task<ICloudEntry> Copy(ICloudFolder folder, string name)
        {
            throw new NotSupportedException();
        }

        public virtual Task Delete(CancellationToken cancellationToken = default(CancellationToken))
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// By default the recycle bin means Delete. The owner handle is not used here.
        /// </summary>
        public virtual Task MoveToRecycleBin(IntPtr owner, CancellationToken cancellationToken = default(CancellationToken))
        {
            return Delete(cancellationToken);
        }

        public virtual Task<ICloudEntry> Restore()
        {
            throw new NotSupportedException();
        }

        public virtual Task<Uri> GetSharedLink()
        {
            throw new NotSupportedException();
        }

        public virtual Task TrashDelete(CancellationToken cancellationToken = default(CancellationToken))
        {
            throw new NotSupportedException();
        }
        #endregion

        #region ICloudFileLocalCache

        /// <summary>
        /// The cache path is worked out by BoxLocalCache from the service and this entry.
        /// </summary>
        public Task<string> GetLocalCachePath(CancellationToken cancellationToken)
        {
            return BoxLocalCache.GetCacheEntryPath(_service, this);
        }
        #endregion

        /// <summary>
        /// A not-found error is rethrown as a new CloudFileNotFoundException carrying this entry's
        /// name and the original inner cause. Any other failure passes all inner exceptions on
        /// unchanged. Because TrySetException is used, a source that has already completed is left
        /// alone.
        /// </summary>
        protected void CloudFileNotFoundHandler<T>(TaskCompletionSource<T> tcs, AggregateException exception)
        {
            var CFNFExcp = exception.InnerException as CloudFileNotFoundException;
            if (CFNFExcp != null)
                tcs.TrySetException(new CloudFileNotFoundException(_name, CFNFExcp.InnerException));
            else
                tcs.TrySetException(exception.InnerExceptions);
        }

        protected readonly string _id;
        protected readonly BoxService _service;
        protected bool _loaded;
        protected string _name;
        protected DateTime _createdTime;
        protected DateTime _modifiedTime;
        protected DateTime _contentModifiedTime;
        /// <summary>
        /// This field is not readonly because OnLoad may replace it with a stub built from the
        /// parent id the server reports.
        /// </summary>
        protected BoxFolder _parentFolder;
    }
}
