/*
 * Lets a caller stop waiting on a picker entry's load when a token is canceled, by mirroring the
 * load's outcome into a task of its own.
 */
using System.Threading;
using System.Threading.Tasks;
using CloudStorageService;

namespace CloudStoragePicker
{
    public static class PickerEntryLoad
    {
        /// <summary>
        /// The entry's load, given up (canceled) when the token is: the entry itself goes on
        /// loading.
        /// </summary>
        public static Task Load(this IPickerEntry entry, CancellationToken cancellationToken)
        {
            var tcs = new TaskCompletionSource<VoidTaskResult>();
            // Registering on a token already canceled runs the callback at once; the TrySet calls
            // let whichever finishes first win.
            var registration = cancellationToken.Register(() => tcs.TrySetCanceled());
            entry.Load().ContinueWith(task =>
            {
                registration.Dispose();
                if (task.IsFaulted)
                    tcs.TrySetException(task.Exception.InnerExceptions);
                else if (task.IsCanceled)
                    tcs.TrySetCanceled();
                else
                    tcs.TrySetResult(default(VoidTaskResult));
            }, TaskContinuationOptions.ExecuteSynchronously);
            return tcs.Task;
        }
    }
}
