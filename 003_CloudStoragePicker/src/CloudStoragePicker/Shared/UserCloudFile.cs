using System;
using System.Threading;
using System.Threading.Tasks;
using CloudStorageService;

namespace CloudStoragePicker
{
    /// <summary>
    /// A cloud file known only by what a record kept of it (id, name, dates, size), as a recent
    /// archive's entry is handed to the host before its service has looked it up. It does no
    /// service call: those go through the service's own entry.
    /// </summary>
    public class UserCloudFile : ICloudFile
    {
        public UserCloudFile(string id, string name, string parentId, DateTime createDate, DateTime modifiedDate, long fileSize)
        {
            Id = id;
            Name = name;
            ParentId = parentId;
            CreateDate = createDate;
            ModifiedDate = modifiedDate;
            FileSize = fileSize;
        }

        public string Id { get; private set; }
        public string Name { get; private set; }
        public string ParentId { get; private set; }
        public DateTime CreateDate { get; private set; }
        public DateTime ModifiedDate { get; private set; }
        public long FileSize { get; private set; }
        public bool Loaded { get { return true; } }
        public ICloudFolder Parent { get { return null; } }
        public EntryCapability Capability { get { return default(EntryCapability); } }

        public Task Load() { return Task.Factory.CompletedTask(); }

        static Task<ICloudEntry> NotSupported() { return Task<ICloudEntry>.Factory.FaultedTask(new NotSupportedException()); }
        public Task<ICloudEntry> Rename(string name) { return NotSupported(); }
        public Task<ICloudEntry> Move(ICloudFolder folder) { return NotSupported(); }
        public Task<ICloudEntry> Move(ICloudFolder folder, string name) { return NotSupported(); }
        public Task<ICloudEntry> Copy(ICloudFolder folder) { return NotSupported(); }
        public Task<ICloudEntry> Copy(ICloudFolder folder, string name) { return NotSupported(); }
        public Task<ICloudEntry> Restore() { return NotSupported(); }
        public Task Delete(CancellationToken cancellationToken = default(CancellationToken)) { return NotSupported(); }
        public Task MoveToRecycleBin(IntPtr owner, CancellationToken cancellationToken = default(CancellationToken)) { return NotSupported(); }
        public Task TrashDelete(CancellationToken cancellationToken = default(CancellationToken)) { return NotSupported(); }
        public Task<Uri> GetSharedLink() { return Task<Uri>.Factory.FaultedTask(new NotSupportedException()); }
    }
}
