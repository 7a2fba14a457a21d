using System;
using System.Threading;
using System.Threading.Tasks;
using CloudStorageService;

namespace CloudStoragePicker
{
    /// <summary>
    /// A file or folder as the picker and its panes show it: the service's entry (Entry) with the
    /// account it belongs to, its display data, icons and the actions it allows.
    /// </summary>
    public interface IPickerEntry
    {
        string Id { get; }
        string Name { get; }
        string DisplayName { get; }
        string TypeName { get; }
        Picker Picker { get; }
        IPickerFolder Parent { get; }

        /// <summary>
        /// The service's entry; null for virtual places (a provider's root, frequent folders...).
        /// </summary>
        ICloudEntry Entry { get; }

        /// <summary>
        /// The path on this computer, for entries that have one.
        /// </summary>
        string SystemPath { get; }

        /// <summary>
        /// The readable path from the account's root, for example "Drive\Docs\a.txt".
        /// </summary>
        string FullPath { get; }

        DateTime CreateDate { get; }
        DateTime ModifiedDate { get; }
        bool Loaded { get; }
        IconImages IconImages { get; }
        SortGroup SortGroup { get; }

        bool SupportRename { get; }
        bool SupportDelete { get; }
        bool SupportMove { get; }
        bool SupportCopy { get; }
        bool SupportMoveToRecycleBin { get; }
        bool SupportShareLink { get; }
        bool CanbePin { get; }

        Task Load();
        Task LoadIcon(CancellationToken cancellationToken);

        /// <summary>
        /// Icon bitmaps (HBITMAP) of the entry in the panes' sizes; the caller owns each handle.
        /// </summary>
        IntPtr GetSysSmallBitmap();
        IntPtr GetLargeBitmap();
        IntPtr GetJumboBitmap();
        IntPtr GetPreviewThumbnailBitmap();

        Task<IPickerEntry> Rename(string newName);
        Task<IPickerEntry> Move(IPickerFolder folder);
        Task Delete();
        Task MoveToRecycleBin(IntPtr owner);
    }
}
