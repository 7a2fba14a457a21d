using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace IMService.Utilities
{
    /// <summary>
    /// Wraps an action so it runs on the synchronization context current at wrapping time (the
    /// UI thread of a sign-in), or directly where there is none.
    /// </summary>
    static class SynchronizationContextDispatcher
    {
        public static Action<T> CreateAction<T>(Action<T> action)
        {
            var context = SynchronizationContext.Current;
            if (context == null)
                return action;
            return arg => context.Post(state => action((T)state), arg);
        }
    }

    static class TaskExceptionHandler
    {
        /// <summary>
        /// A refresh request the service answered with 400 or 401 means the stored token is no
        /// longer valid, which the callers take as "sign in again"; other faults pass unchanged.
        /// </summary>
        public static void HandleRefreshtokenRequestException<T>(TaskCompletionSource<T> tcs, AggregateException exception)
        {
            var webException = exception.InnerException as WebException;
            var response = webException?.Response as HttpWebResponse;
            if (response != null && (response.StatusCode == HttpStatusCode.BadRequest || response.StatusCode == HttpStatusCode.Unauthorized))
            {
                tcs.TrySetException(new UnauthorizedAccessException(webException.Message, webException));
                return;
            }
            tcs.TrySetException(exception.InnerExceptions);
        }
    }
}

// Namespaces the files name in usings and take nothing from.
namespace IMService.TaskUtility { }
namespace TaskExtension { }
