using System;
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

        /// <summary>
        /// The folder once loaded (window messages handled meanwhile), with the chain the tree
        /// found to it (the default when it found none); the default folder when the load failed
        /// or was cancelled.
        /// </summary>
        public TFolder Take(out TParents parents)
        {
            parents = default(TParents);
            try
            {
                var folder = Folder.GetResultWithMsgPump();
                if (Parents.Task.Status == TaskStatus.RanToCompletion)
                    parents = Parents.Task.Result;
                return folder;
            }
            catch (Exception)
            {
                return default(TFolder);
            }
        }
    }
}
