using System;
using System.Threading;
using System.Threading.Tasks;
using CloudStorageService;

namespace CloudStoragePicker
{
    /// <summary>
    /// Runs the pane view models' jobs: the job is started again after a fault, as the strategy
    /// says, as long as the fault is no cancellation and no refusal by the user. The returned task
    /// ends as the last run ended. The view models hold Invoke as their _executor delegate.
    /// </summary>
    public static class RetryExecutor
    {
        public static Task Invoke(Func<Task> job, RetryStrategy strategy)
        {
            var tcs = new TaskCompletionSource<VoidTaskResult>();
            var context = strategy.ContinueOnCapturedContext ? SynchronizationContext.Current : null;
            Run(job, strategy, strategy.RetryCount, context, tcs);
            return tcs.Task;
        }

        private static void Run(Func<Task> job, RetryStrategy strategy, int retriesLeft, SynchronizationContext context, TaskCompletionSource<VoidTaskResult> tcs)
        {
            Task task;
            try
            {
                task = job();
            }
            catch (Exception e)
            {
                task = Task.Factory.FaultedTask(e);
            }
            var scheduler = context != null ? TaskScheduler.FromCurrentSynchronizationContext() : TaskScheduler.Default;
            task.ContinueWith(t =>
            {
                if (t.IsFaulted && retriesLeft > 0 && IsRetryable(t.Exception.GetBaseException()))
                {
                    Task.Delay(strategy.Interval).ContinueWith(_ => Run(job, strategy, retriesLeft - 1, context, tcs), scheduler);
                    return;
                }
                if (t.IsFaulted)
                    tcs.TrySetException(t.Exception.InnerExceptions);
                else if (t.IsCanceled)
                    tcs.TrySetCanceled();
                else
                    tcs.TrySetResult(default(VoidTaskResult));
            }, scheduler);
        }

        private static bool IsRetryable(Exception e)
        {
            return !(e is OperationCanceledException) && !(e is CloudUnauthorizedAccessException);
        }
    }
}
