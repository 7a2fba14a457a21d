using System;
using System.Threading;
using System.Threading.Tasks;

namespace CloudStorageService
{
    public static partial class TaskExtension
    {
        /// <summary>
        /// As ContinueWithTCSTask, with action run on the synchronization context of the caller
        /// (the UI thread of a pane), or on the pool when the caller has none.
        /// </summary>
        public static void ContinueWithTCSTaskInContext<T>(this Task task, TaskCompletionSource<T> tcs, Action<Task> action)
        {
            task.ContinueWith(t => TaskFactoryExtension.RunTCSAction(tcs, () => action(t)), CancellationToken.None, TaskContinuationOptions.None, CallerScheduler());
        }

        public static void ContinueWithTCSTaskInContext<TR, T>(this Task<TR> task, TaskCompletionSource<T> tcs, Action<Task<TR>> action)
        {
            task.ContinueWith(t => TaskFactoryExtension.RunTCSAction(tcs, () => action(task)), CancellationToken.None, TaskContinuationOptions.None, CallerScheduler());
        }
    }
}
