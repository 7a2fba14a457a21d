using System;
using System.Threading;
using System.Threading.Tasks;

namespace CloudStorageService
{
    public static partial class TaskExtension
    {
        /// <summary>
        /// As ContinueWithTCS, with action run on the synchronization context of the caller (the
        /// UI thread of a pane), or on the pool when the caller has none.
        /// </summary>
        public static void ContinueWithTCSInContext<T>(this Task task, TaskCompletionSource<T> tcs, Action action)
        {
            task.ContinueWith(t =>
            {
                if (!TransferFault(t, tcs))
                    TaskFactoryExtension.RunTCSAction(tcs, action);
            }, CancellationToken.None, TaskContinuationOptions.None, CallerScheduler());
        }

        public static void ContinueWithTCSInContext<T, TR>(this Task<TR> task, TaskCompletionSource<T> tcs, Action<TR> action)
        {
            task.ContinueWith(t =>
            {
                if (!TransferFault(t, tcs))
                    TaskFactoryExtension.RunTCSAction(tcs, () => action(task.Result));
            }, CancellationToken.None, TaskContinuationOptions.None, CallerScheduler());
        }

        static TaskScheduler CallerScheduler()
        {
            return SynchronizationContext.Current != null ? TaskScheduler.FromCurrentSynchronizationContext() : TaskScheduler.Default;
        }
    }

    public static partial class TaskFactoryExtension
    {
        /// <summary>
        /// StartNewTaskInSTA as a typed factory spells it (Task&lt;T&gt;.Factory).
        /// </summary>
        public static Task<T> StartNewTaskInSTA<T>(this TaskFactory<T> factory, Func<T> action)
        {
            return Task.Factory.StartNewTaskInSTA(action);
        }
    }
}
