using System;
using System.Threading;
using System.Threading.Tasks;
using CloudStorageService;

namespace CloudStoragePicker
{
    /// <summary>
    /// One entry (file or folder) as a picker shows it: the service's entry, the picker (account)
    /// it belongs to, its place in the picker's tree and what the user may do with it.
    /// </summary>
    public interface IPickerEntry
    {
        string Id { get; }
        string Name { get; }
        string DisplayName { get; }
        string TypeName { get; }
        /// <summary>
        /// The path shown to the user: the service's name, then the names of the folders down to
        /// this entry.
        /// </summary>
        string FullPath { get; }
        /// <summary>
        /// The entry's path on this computer, or empty where it has none.
        /// </summary>
        string SystemPath { get; }
        string ServiceName { get; }
        DateTime CreateDate { get; }
        DateTime ModifiedDate { get; }
        SortGroup SortGroup { get; }

        ICloudEntry Entry { get; }
        Picker Picker { get; }
        IPickerFolder Parent { get; }
        IconImages IconImages { get; }

        bool Loaded { get; }
        bool CanbePin { get; }
        bool SupportCopy { get; }
        bool SupportMove { get; }
        bool SupportRename { get; }
        bool SupportDelete { get; }
        bool SupportMoveToRecycleBin { get; }
        bool SupportShareLink { get; }
        bool SupportEdit { get; }

        Task Load();
        Task LoadIcon(CancellationToken cancellationToken = default(CancellationToken));
        Task LoadDateTaken(CancellationToken cancellationToken = default(CancellationToken));
        Task<IPickerEntry> Rename(string newName);
        Task<IPickerEntry> Rename(IntPtr owner, string newName);
        Task Move(IPickerFolder folder);
        Task Delete();
        Task MoveToRecycleBin(IntPtr owner);
    }
}
