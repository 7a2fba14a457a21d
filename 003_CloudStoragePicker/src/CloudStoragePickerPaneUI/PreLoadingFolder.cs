using System.Threading;
using System.Threading.Tasks;

namespace CloudStoragePickerPaneUI
{
    /// <summary>
    /// A folder the root page began to load ahead (the folder, the tree's chain to it and the
    /// cancellation of both), handed to the cloud page that opens it.
    /// </summary>
    public sealed class PreLoadingFolder<TFolder, TParents>
    {
        public PreLoadingFolder(Task<TFolder> folder, TaskCompletionSource<TParents> parents, CancellationTokenSource cancellation)
        {
            Folder = folder;
            Parents = parents;
            Cancellation = cancellation;
        }

        public Task<TFolder> Folder { get; private set; }

        public TaskCompletionSource<TParents> Parents { get; private set; }

        public CancellationTokenSource Cancellation { get; private set; }
    }
}
