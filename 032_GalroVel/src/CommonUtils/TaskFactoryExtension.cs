using System;
using System.Threading;
using System.Threading.Tasks;

namespace GalroVel.CommonUtils
{
    /// <summary>
    /// The result type of a task that carries no value (TaskCompletionSource needs one).
    /// </summary>
    public struct VoidTaskResult
    {
    }

    /// <summary>
    /// Tasks driven by a TaskCompletionSource: the body gets the source and completes it itself,
    /// possibly after a chain of continuations. A body that throws faults the task.
    /// </summary>
    public static class TaskFactoryExtension
    {
        public static Task<T> StartNewTCS<T>(this TaskFactory factory, Action<TaskCompletionSource<T>> body)
        {
            var tcs = new TaskCompletionSource<T>();
            factory.StartNew(() => Run(tcs, body), CancellationToken.None, TaskCreationOptions.None, TaskScheduler.Default);
            return tcs.Task;
        }

        public static Task<T> StartNewTCS<T>(this TaskFactory<T> factory, Action<TaskCompletionSource<T>> body)
        {
            var tcs = new TaskCompletionSource<T>();
            Run(tcs, body);
            return tcs.Task;
        }

        public static Task StartNewTCS(this TaskFactory factory, Action<TaskCompletionSource<VoidTaskResult>> body)
        {
            var tcs = new TaskCompletionSource<VoidTaskResult>();
            Run(tcs, body);
            return tcs.Task;
        }

        private static void Run<T>(TaskCompletionSource<T> tcs, Action<TaskCompletionSource<T>> body)
        {
            try
            {
                body(tcs);
            }
            catch (Exception e)
            {
                tcs.TrySetException(e);
            }
        }

        public static bool TrySetResult(this TaskCompletionSource<VoidTaskResult> tcs)
        {
            return tcs.TrySetResult(default(VoidTaskResult));
        }

        /// <summary>
        /// On success runs onResult with the task's result; a fault or cancel goes to tcs.
        /// </summary>
        public static Task ContinueWithTCS<TResult, T>(this Task<TResult> task, TaskCompletionSource<T> tcs, Action<TResult> onResult)
        {
            return task.ContinueWith(t =>
            {
                if (PassFailure(t, tcs))
                {
                    return;
                }
                try
                {
                    onResult(t.Result);
                }
                catch (Exception e)
                {
                    tcs.TrySetException(e);
                }
            }, CancellationToken.None, TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default);
        }

        /// <summary>
        /// As ContinueWithTCS, on the caller's synchronization context.
        /// </summary>
        public static Task ContinueWithTCSInContext<T>(this Task task, TaskCompletionSource<T> tcs, Action onSuccess)
        {
            return task.ContinueWith(t =>
            {
                if (PassFailure(t, tcs))
                {
                    return;
                }
                try
                {
                    onSuccess();
                }
                catch (Exception e)
                {
                    tcs.TrySetException(e);
                }
            }, CancellationToken.None, TaskContinuationOptions.ExecuteSynchronously, CurrentScheduler());
        }

        /// <summary>
        /// Runs onDone with the finished task on the caller's synchronization context; a fault goes
        /// to tcs first.
        /// </summary>
        public static Task ContinueWithTCSTaskInContext<T>(this Task task, TaskCompletionSource<T> tcs, Action<Task> onDone)
        {
            return task.ContinueWith(t =>
            {
                if (t.IsFaulted)
                {
                    tcs.TrySetException(t.Exception.InnerExceptions);
                }
                try
                {
                    onDone(t);
                }
                catch (Exception e)
                {
                    tcs.TrySetException(e);
                }
            }, CancellationToken.None, TaskContinuationOptions.ExecuteSynchronously, CurrentScheduler());
        }

        /// <summary>
        /// Hands the finished task's outcome to tcs.
        /// </summary>
        public static void TransferToTCS<T>(this Task task, TaskCompletionSource<T> tcs)
        {
            if (PassFailure(task, tcs))
            {
                return;
            }
            Task<T> typed = task as Task<T>;
            tcs.TrySetResult(typed != null ? typed.Result : default(T));
        }

        private static bool PassFailure<T>(Task task, TaskCompletionSource<T> tcs)
        {
            if (task.IsFaulted)
            {
                tcs.TrySetException(task.Exception.InnerExceptions);
                return true;
            }
            if (task.IsCanceled)
            {
                tcs.TrySetCanceled();
                return true;
            }
            return false;
        }

        private static TaskScheduler CurrentScheduler()
        {
            return SynchronizationContext.Current != null ? TaskScheduler.FromCurrentSynchronizationContext() : TaskScheduler.Current;
        }
    }
}
