/*
 * Shared base of CloudMe folders and files. It holds the fields the server reports, fills them
 * from an API Entry in Update, and runs rename, move, copy, delete and load through CloudMeAPI
 * under the Kind of the subclass. Operations that change the entry return a new object from
 * Create, while Load refreshes this object in place. A parent can be given by the caller or built
 * lazily from the parent id the server returned.
 */
using System;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;

namespace CloudStorageService.CloudMe
{
    /// <summary>
    /// What CloudMe folders and files share: the server's fields, loading them, and the entry
    /// operations, which the API runs under the kind ("folders" or "files") of the entry.
    /// </summary>
    abstract class CloudMeEntry : ICloudEntry, IEDPService
    {
        protected readonly CloudMeService _service;
        protected string _id;
        protected string _name;
        /// <summary>
        /// _parent is the folder object the caller gave; _parentId is the server's id, used to
        /// build a parent when none was given.
        /// </summary>
        protected ICloudFolder _parent;
        protected string _parentId;
        protected DateTime _createDate;
        protected DateTime _modifiedDate;
        /// <summary>
        /// Set by Update, so it is true once any server entry has been applied.
        /// </summary>
        protected bool _loaded;

        protected CloudMeEntry(string id, string name, ICloudFolder parent, CloudMeService service)
        {
            _id = id;
            _name = name;
            _parent = parent;
            _service = service;
        }

        protected abstract string Kind { get; }

        /// <summary>
        /// Builds the object returned by rename, move and copy, so those calls give a new object
        /// and leave this one unchanged.
        /// </summary>
        internal abstract CloudMeEntry Create(Entry entry, ICloudFolder parent);

        internal static CloudMeEntry FromEntry(Entry entry, ICloudFolder parent, CloudMeService service)
        {
            // The type of the new object depends only on Entry.IsFolder; a file gets no parent in
            // its constructor, and Update sets one if it is not null.
            CloudMeEntry created = entry.IsFolder ? (CloudMeEntry)new CloudMeFolder(entry.id, entry.name, parent, service) : new CloudMeFile(entry.id, entry.name, service);
            created.Update(entry, parent);
            return created;
        }

        internal virtual void Update(Entry entry, ICloudFolder parent)
        {
            _id = entry.id;
            _name = entry.name;
            _parentId = entry.parentId;
            // A null parent keeps the current one, so Load, which passes null, does not lose a
            // known parent.
            if (parent != null)
                _parent = parent;
            _createDate = ParseDate(entry.created);
            _modifiedDate = ParseDate(entry.modified);
            _loaded = true;
        }

        static DateTime ParseDate(string date)
        {
            DateTime value;
            // Text without a zone is read as UTC. A missing or unreadable date gives
            // DateTime.MinValue instead of an exception.
            return DateTime.TryParse(date, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out value) ? value : DateTime.MinValue;
        }

        public string Id { get { return _id; } }

        public bool Loaded { get { return _loaded; } }

        public string Name { get { return _name; } }

        public ICloudFolder Parent
        {
            get
            {
                // Built once and cached, with a null name and not loaded; it stays null when the
                // server gave no parent id.
                if (_parent == null && !string.IsNullOrEmpty(_parentId))
                    _parent = new CloudMeFolder(_parentId, null, _service);
                return _parent;
            }
        }

        public DateTime CreateDate { get { return _createDate; } }

        public DateTime ModifiedDate { get { return _modifiedDate; } }

        public virtual EntryCapability Capability
        {
            // Folders of a special type return without these, so they cannot be renamed, moved,
            // copied or deleted.
            get { return EntryCapability.Rename | EntryCapability.Move | EntryCapability.Copy | EntryCapability.Delete; }
        }

        public async Task Load()
        {
            Update(await CloudMeAPI.GetEntry(_service, Kind, _id).ConfigureAwait(false), null);
        }

        public async Task<ICloudEntry> Rename(string name)
        {
            return Create(await CloudMeAPI.Rename(_service, Kind, _id, name).ConfigureAwait(false), _parent);
        }

        public Task<ICloudEntry> Move(ICloudFolder folder)
        {
            return Move(folder, null);
        }

        public async Task<ICloudEntry> Move(ICloudFolder folder, string name)
        {
            // The returned entry gets the target folder as parent, since the server answer only
            // holds its id.
            return Create(await CloudMeAPI.Transfer(_service, "move", Kind, _id, folder.Id, name).ConfigureAwait(false), folder);
        }

        public Task<ICloudEntry> Copy(ICloudFolder folder)
        {
            return Copy(folder, null);
        }

        public async Task<ICloudEntry> Copy(ICloudFolder folder, string name)
        {
            return Create(await CloudMeAPI.Transfer(_service, "copy", Kind, _id, folder.Id, name).ConfigureAwait(false), folder);
        }

        /// <summary>
        /// Deletes through the API's DELETE call, not the recycle bin.
        /// </summary>
        public Task Delete(CancellationToken cancellationToken = default(CancellationToken))
        {
            return CloudMeAPI.Delete(_service, Kind, _id, cancellationToken);
        }

        /// <summary>
        /// The recycle bin, restore, shared links and trash deletion are refused with
        /// NotSupportedException through FaultedTask, so the failure appears when the task is
        /// awaited.
        /// </summary>
        public Task MoveToRecycleBin(IntPtr owner, CancellationToken cancellationToken = default(CancellationToken))
        {
            return Task.Factory.FaultedTask(new NotSupportedException());
        }

        public Task<ICloudEntry> Restore()
        {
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

        public string GetDomain(ICloudEntry cloudEntry)
        {
            return _service.GetDomain(cloudEntry);
        }
    }
}
