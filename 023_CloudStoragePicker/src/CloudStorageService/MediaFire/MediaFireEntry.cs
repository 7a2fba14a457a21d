/*
 * Implements the operations MediaFire folders and files share, with IsFolder choosing between the
 * folder and file form of each API call. Update fills the fields from a server Item. Load calls
 * Update on this entry, while Rename and Move return a new entry built by Create. The parent is
 * either given at construction or made lazily from the parent key the server sent. Unless
 * overridden, Copy faults, and Restore, shared links and trash deletion always return faulted
 * tasks.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;

namespace CloudStorageService.MediaFire
{
    /// <summary>
    /// What MediaFire folders (folder keys) and files (quick keys) share.
    /// </summary>
    internal abstract class MediaFireEntry : ICloudEntry, IEDPService
    {
        protected readonly MediaFireService _service;
        protected String _id;
        protected String _name;
        protected ICloudFolder _parent;
        protected String _parentKey;
        protected DateTime _createDate;
        protected DateTime _modifiedDate;
        /// <summary>
        /// Set only by Update, so an entry made from a key alone reports Loaded false until Load
        /// runs.
        /// </summary>
        protected bool _loaded;

        protected MediaFireEntry(String id, ICloudFolder parent, MediaFireService service, String name)
        {
            _id = id;
            _parent = parent;
            _service = service;
            _name = name;
        }

        protected abstract bool IsFolder { get; }

        internal virtual void Update(Item item)
        {
            _id = item.key;
            _name = item.name;
            _parentKey = item.parentKey;
            _createDate = ParseDate(item.created);
            _modifiedDate = ParseDate(item.modified);
            _loaded = true;
        }

        static DateTime ParseDate(String date)
        {
            DateTime value;
            // Text without a zone is taken as UTC, text with an offset such as +02:00 is shifted
            // to UTC, and null or unparseable text gives DateTime.MinValue instead of an error.
            return DateTime.TryParse(date, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out value) ? value : DateTime.MinValue;
        }

        internal MediaFireEntry Create(Item item, ICloudFolder parent)
        {
            // The new entry has this entry's kind, decided by IsFolder and not read from item, and
            // takes the parent passed in.
            MediaFireEntry entry = IsFolder ? (MediaFireEntry)new MediaFireFolder(item.key, parent, _service, item.name) : new MediaFireFile(item.key, parent, _service, item.name);
            entry.Update(item);
            return entry;
        }

        public String Id { get { return _id; } }

        public bool Loaded { get { return _loaded; } }

        public String Name { get { return _name; } }

        public ICloudFolder Parent
        {
            get
            {
                // The parent made here has only its key, with a null name and Loaded false until
                // Load is called on it; it is cached, so later reads return the same object.
                if (_parent == null && !String.IsNullOrEmpty(_parentKey))
                    _parent = new MediaFireFolder(_parentKey, null, _service, null);
                return _parent;
            }
        }

        public DateTime CreateDate { get { return _createDate; } }

        public DateTime ModifiedDate { get { return _modifiedDate; } }

        public virtual EntryCapability Capability
        {
            get { return EntryCapability.Rename | EntryCapability.Move | EntryCapability.Delete | EntryCapability.MoveToRecycleBin; }
        }

        public async Task Load()
        {
            Update(await MediaFireAPI.GetInfo(_service, IsFolder, _id).ConfigureAwait(false));
        }

        public async Task<ICloudEntry> Rename(String name)
        {
            // When _parent is null, the new entry can still build its own parent from the
            // parentKey in the answer.
            return Create(await MediaFireAPI.Rename(_service, IsFolder, _id, name).ConfigureAwait(false), _parent);
        }

        public Task<ICloudEntry> Move(ICloudFolder folder)
        {
            return Move(folder, null);
        }

        /// <summary>
        /// The server moves under the entry's own name, which the folder may hold already: a move
        /// under another name is a copy under that name (a folder made anew there, its content
        /// moved in), then the entry goes.
        /// </summary>
        public async Task<ICloudEntry> Move(ICloudFolder folder, String name)
        {
            if (name == null || name == _name)
                return Create(await MediaFireAPI.Move(_service, IsFolder, _id, folder.Id).ConfigureAwait(false), folder);
            // A folder is made anew in the target and each child is moved into it in turn. A file
            // relies on Copy, which here faults with CloudCopyNotSupportException unless a
            // subclass overrides it. A failure part way leaves what was already created or moved
            // in place.
            var moved = IsFolder ? await folder.CreateFolder(name, CancellationToken.None).ConfigureAwait(false) : await Copy(folder, name).ConfigureAwait(false);
            if (IsFolder)
                foreach (var entry in await ((ICloudFolder)this).List().ConfigureAwait(false))
                    await entry.Move((ICloudFolder)moved).ConfigureAwait(false);
            // Delete purges, so the old entry does not go to the trash.
            await Delete().ConfigureAwait(false);
            return moved;
        }

        public Task<ICloudEntry> Copy(ICloudFolder folder)
        {
            return Copy(folder, null);
        }

        public virtual Task<ICloudEntry> Copy(ICloudFolder folder, String name)
        {
            return Task<ICloudEntry>.Factory.FaultedTask(new CloudCopyNotSupportException());
        }

        /// <summary>
        /// Removes the entry for good; MoveToRecycleBin keeps it in the trash until the trash is
        /// emptied.
        /// </summary>
        public Task Delete(CancellationToken cancellationToken = default(CancellationToken))
        {
            return MediaFireAPI.Delete(_service, IsFolder, _id, true, cancellationToken);
        }

        public Task MoveToRecycleBin(IntPtr owner, CancellationToken cancellationToken = default(CancellationToken))
        {
            return MediaFireAPI.Delete(_service, IsFolder, _id, false, cancellationToken);
        }

        public Task<ICloudEntry> Restore()
        {
            // The unsupported calls return faulted tasks rather than throwing, so the error shows
            // up where the caller awaits.
            return Task<ICloudEntry>.Factory.FaultedTask(new NotSupportedException());
        }

        public Task<Uri> GetSharedLink()
        {
            return Task<Uri>.Factory.FaultedTask(new NotSupportedException());
        }

        public Task TrashDelete(CancellationToken cancellationToken = default(CancellationToken))
        {
            return Task.Factory.FaultedTask(new NotSupportedException());
        }

        public String GetDomain(ICloudEntry cloudEntry)
        {
            return _service.GetDomain(cloudEntry);
        }
    }
}
