/*
 * Holds what ZenlaRo folders and files share: the fields copied from a server Item and the entry
 * operations. FromItem turns an Item into a ZenlaRoFolder or ZenlaRoFile and fills it through
 * Update, which also marks the entry loaded. Rename, Move and Copy do not change this object; each
 * returns a new entry built with FromItem from the server's answer. Recycle-bin, restore and trash
 * calls give faulted tasks with NotSupportedException.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace CloudStorageService.ZenlaRo
{
    /// <summary>
    /// What ZenlaRo folders and files share: the server's fields and the item operations.
    /// </summary>
    abstract class ZenlaRoEntry : ICloudEntry, IEDPService
    {
        protected readonly ZenlaRoService _service;
        protected string _id;
        protected string _name;
        protected string _parentId;
        protected ICloudFolder _parent;
        protected DateTime _createDate;
        protected DateTime _modifiedDate;
        protected bool _loaded;

        protected ZenlaRoEntry(string id, string name, ZenlaRoService service)
        {
            _id = id;
            _name = name;
            _service = service;
        }

        internal static ZenlaRoEntry FromItem(Item item, ICloudFolder parent, ZenlaRoService service)
        {
            // A folder is built without a name, and the name arrives in the following Update.
            // Update is virtual, so a file also takes its size there.
            ZenlaRoEntry entry = item.isFolder ? (ZenlaRoEntry)new ZenlaRoFolder(item.id, service) : new ZenlaRoFile(item.id, item.name, service);
            entry.Update(item);
            // The parent is set after Update because Update does not touch _parent.
            entry._parent = parent;
            return entry;
        }

        internal virtual void Update(Item item)
        {
            _id = item.id;
            _name = item.name;
            _parentId = item.parentId;
            _createDate = item.createdTime;
            _modifiedDate = item.modifiedTime;
            // An entry counts as loaded only once server fields have been copied into it, either
            // here or through Load.
            _loaded = true;
        }

        public string Id { get { return _id; } }

        public bool Loaded { get { return _loaded; } }

        public string Name { get { return _name; } }

        public ICloudFolder Parent
        {
            get
            {
                // When no parent object was given, one is made lazily from the server's parentId.
                // It has only an id and no name until its own Load. A top-level item with an empty
                // parentId gives null.
                if (_parent == null && !string.IsNullOrEmpty(_parentId))
                    _parent = new ZenlaRoFolder(_parentId, _service);
                return _parent;
            }
        }

        public DateTime CreateDate { get { return _createDate; } }

        public DateTime ModifiedDate { get { return _modifiedDate; } }

        public virtual EntryCapability Capability
        {
            get { return EntryCapability.Rename | EntryCapability.Move | EntryCapability.Copy | EntryCapability.Delete | EntryCapability.SharedLink; }
        }

        public async Task Load()
        {
            Update(await ZenlaRoAPI.GetItem(_service, _id).ConfigureAwait(false));
        }

        public async Task<ICloudEntry> Rename(string name)
        {
            // The new entry gets this entry's _parent, which may be null. Its Parent getter then
            // falls back to the answer's parentId.
            return FromItem(await ZenlaRoAPI.Rename(_service, _id, name).ConfigureAwait(false), _parent, _service);
        }

        public Task<ICloudEntry> Move(ICloudFolder folder)
        {
            return Move(folder, null);
        }

        public async Task<ICloudEntry> Move(ICloudFolder folder, string name)
        {
            // The target folder becomes the new entry's parent. A null name is sent as JSON null.
            return FromItem(await ZenlaRoAPI.Transfer(_service, "move", _id, folder.Id, name).ConfigureAwait(false), folder, _service);
        }

        public Task<ICloudEntry> Copy(ICloudFolder folder)
        {
            return Copy(folder, null);
        }

        public async Task<ICloudEntry> Copy(ICloudFolder folder, string name)
        {
            return FromItem(await ZenlaRoAPI.Transfer(_service, "copy", _id, folder.Id, name).ConfigureAwait(false), folder, _service);
        }

        public Task Delete(CancellationToken cancellationToken = default(CancellationToken))
        {
            return ZenlaRoAPI.Delete(_service, _id, cancellationToken);
        }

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
            return ZenlaRoAPI.GetSharedLink(_service, _id);
        }

        public Task TrashDelete(CancellationToken cancellationToken = default(CancellationToken))
        {
            return Task.Factory.FaultedTask(new NotSupportedException());
        }

        public string GetDomain(ICloudEntry cloudEntry)
        {
            // Delegates to the service.
            return _service.GetDomain(cloudEntry);
        }
    }
}
