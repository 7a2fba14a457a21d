/*
 * Holds an entry's id, name, path and dates in read-only fields that the constructor sets once,
 * and reports the entry as loaded, without parent and without capabilities. Load returns a
 * completed task, while each operation (rename, move, copy, delete, restore, link) returns a task
 * from FaultedTask with a NotSupportedException. UserCloudFile adds a size, and UserCloudFolder
 * likewise refuses listing and creating children.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace CloudStorageService
{
    /// <summary>
    /// An entry known by its id and name only, as a pane keeps it (a recent archive) and hands it
    /// on: it carries what is known and no service, so it offers nothing; who works on it asks
    /// the account's service for the entry by id (GetFileById, GetFolderById).
    /// </summary>
    public abstract class UserCloudEntry : ICloudEntry
    {
        readonly string _id;
        readonly string _name;
        readonly string _path;
        readonly DateTime _createDate;
        readonly DateTime _modifiedDate;

        /// <summary>
        /// Values are stored as given, with no null or range checks, so an empty id or null name
        /// passes straight through to the properties.
        /// </summary>
        protected UserCloudEntry(string id, string name, string path, DateTime createDate, DateTime modifiedDate)
        {
            _id = id;
            _name = name;
            _path = path;
            _createDate = createDate;
            _modifiedDate = modifiedDate;
        }

        public string Id { get { return _id; } }

        public string Name { get { return _name; } }

        /// <summary>
        /// The entry's path where the keeper knew it.
        /// </summary>
        public string Path { get { return _path; } }

        /// <summary>
        /// Always true, so callers do not wait on Load, which only hands back an already completed
        /// task.
        /// </summary>
        public bool Loaded { get { return true; } }

        /// <summary>
        /// No folder link is kept, so walking up from this entry ends here at null.
        /// </summary>
        public ICloudFolder Parent { get { return null; } }

        public DateTime CreateDate { get { return _createDate; } }

        public DateTime ModifiedDate { get { return _modifiedDate; } }

        /// <summary>
        /// Reports no operation, yet each operation can still be called and hands back a
        /// NotSupportedException task.
        /// </summary>
        public EntryCapability Capability { get { return EntryCapability.None; } }

        public Task Load()
        {
            return Task.Factory.CompletedTask();
        }

        /// <summary>
        /// Shared by every operation below, so the failure comes back in the returned task built by
        /// FaultedTask rather than being thrown here.
        /// </summary>
        static Task<T> NoService<T>()
        {
            return Task<T>.Factory.FaultedTask(new NotSupportedException());
        }

        public Task<ICloudEntry> Rename(string name) { return NoService<ICloudEntry>(); }
        public Task<ICloudEntry> Move(ICloudFolder folder) { return NoService<ICloudEntry>(); }
        public Task<ICloudEntry> Move(ICloudFolder folder, string name) { return NoService<ICloudEntry>(); }
        public Task<ICloudEntry> Copy(ICloudFolder folder) { return NoService<ICloudEntry>(); }
        public Task<ICloudEntry> Copy(ICloudFolder folder, string name) { return NoService<ICloudEntry>(); }
        /// <summary>
        /// These return a plain Task, so they call NoService with VoidTaskResult and return that
        /// Task&lt;VoidTaskResult&gt; as a Task.
        /// </summary>
        public Task Delete(CancellationToken cancellationToken = default(CancellationToken)) { return NoService<VoidTaskResult>(); }
        public Task MoveToRecycleBin(IntPtr owner, CancellationToken cancellationToken = default(CancellationToken)) { return NoService<VoidTaskResult>(); }
        public Task<ICloudEntry> Restore() { return NoService<ICloudEntry>(); }
        public Task<Uri> GetSharedLink() { return NoService<Uri>(); }
        public Task TrashDelete(CancellationToken cancellationToken = default(CancellationToken)) { return NoService<VoidTaskResult>(); }
    }

    public class UserCloudFile : UserCloudEntry, ICloudFile
    {
        readonly long _fileSize;

        public UserCloudFile(string id, string name, string path, DateTime createDate, DateTime modifiedDate, long fileSize)
            : base(id, name, path, createDate, modifiedDate)
        {
            // Kept as passed, so a negative or unknown size is reported unchanged by FileSize.
            _fileSize = fileSize;
        }

        public long FileSize { get { return _fileSize; } }
    }

    public class UserCloudFolder : UserCloudEntry, ICloudFolder
    {
        public UserCloudFolder(string id, string name, string path, DateTime createDate, DateTime modifiedDate)
            : base(id, name, path, createDate, modifiedDate)
        {
        }

        /// <summary>
        /// Listing and creating children both fail the same way; the children have to come from the
        /// account's service instead.
        /// </summary>
        public Task<ICloudEntry[]> List(CancellationToken cancellationToken = default(CancellationToken))
        {
            return Task<ICloudEntry[]>.Factory.FaultedTask(new NotSupportedException());
        }

        public Task<ICloudFile> CreateFile(string name, CancellationToken cancellationToken)
        {
            return Task<ICloudFile>.Factory.FaultedTask(new NotSupportedException());
        }

        public Task<ICloudFolder> CreateFolder(string name, CancellationToken cancellationToken)
        {
            return Task<ICloudFolder>.Factory.FaultedTask(new NotSupportedException());
        }
    }
}
