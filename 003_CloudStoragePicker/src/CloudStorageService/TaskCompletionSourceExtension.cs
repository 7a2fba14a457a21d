using System;
using System.Threading.Tasks;

namespace CloudStorageService
{
    /// <summary>
    /// Runs blocking work (a synchronous library call) for a TaskCompletionSource.
    /// </summary>
    public static class TaskCompletionSourceExtension
    {
        /// <summary>
        /// Runs action on a new task, so the caller doesn't wait for it; an exception thrown by
        /// action faults tcs. The action completes tcs itself.
        /// </summary>
        public static void ExecuteNew<T>(this TaskCompletionSource<T> tcs, Action action)
        {
            Task.Factory.StartNew(() => TaskFactoryExtension.RunTCSAction(tcs, action), TaskCreationOptions.LongRunning);
        }
    }
}
