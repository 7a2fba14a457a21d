using System;
using System.Threading;
using System.Threading.Tasks;
using CloudStorageService;

namespace CloudStoragePicker
{
    /// <summary>
    /// A folder as a picker shows it. Listing and search hand their entries to the caller's
    /// action batch by batch where one is given (the action completes the batch's task source
    /// once it has taken the batch); the task's result holds every entry. A search tells the
    /// action at last that it is done (the flag set, with every entry found).
    /// </summary>
    public interface IPickerFolder : IPickerEntry
    {
        Task<IPickerEntry[]> List(IntPtr owner, Action<IPickerEntry[], TaskCompletionSource<IPickerEntry[]>, CancellationToken> enumAction, CancellationToken cancellationToken, bool refresh = false);
        Task<IPickerEntry[]> SearchFiles(string name, SearchOptions searchOptions, Action<IPickerEntry[], TaskCompletionSource<IPickerEntry[]>, bool, CancellationToken> enumAction, CancellationToken cancellationToken);

        bool SupportCreateFolder { get; }
        Task<IPickerFolder> CreateFolder(string name);

        /// <summary>
        /// Whether the folder stands for an account that signs in, and whether it is signed in.
        /// </summary>
        bool SupportLogin { get; }
        bool Loggedin { get; }

        bool HasQuota { get; }
        /// <summary>
        /// Reads the account's quota into QuotaTotal (null where the service sets no limit),
        /// QuotaUsed and QuotaFree.
        /// </summary>
        Task GetQuota();
        long? QuotaTotal { get; }
        long QuotaUsed { get; }
        long QuotaFree { get; }

        Task EmptyTrash();
    }
}
