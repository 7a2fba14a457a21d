using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;

namespace IMService
{
    /// <summary>
    /// Helpers the IM services call in forms the shared core does not have. Kept in this
    /// namespace, so they are found before the core's and never collide with them.
    /// </summary>
    static class IMExtensions
    {
        /// <summary>
        /// Reads "a=1&amp;b=2" (a leading '?' or '#' is skipped) into its unescaped pairs; a
        /// name without '=' gets an empty value.
        /// </summary>
        public static Dictionary<string, string> GetQueryData(this string query)
        {
            var data = new Dictionary<string, string>();
            if (query.Length > 0 && (query[0] == '?' || query[0] == '#'))
                query = query.Substring(1);
            foreach (var pair in query.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                string name = eq < 0 ? pair : pair.Substring(0, eq);
                string value = eq < 0 ? string.Empty : pair.Substring(eq + 1);
                data[Uri.UnescapeDataString(name.Replace('+', ' '))] = Uri.UnescapeDataString(value.Replace('+', ' '));
            }
            return data;
        }

        /// <summary>
        /// The response body read as a form-encoded query.
        /// </summary>
        public static Task<Dictionary<string, string>> GetQueryResponse(this HttpWebRequest req)
        {
            return Task<Dictionary<string, string>>.Factory.StartNewTCS(tcs =>
            {
                req.GetStringResponse().ContinueWithTCS(tcs, body => tcs.TrySetResult(body.GetQueryData()));
            });
        }

        /// <summary>
        /// On success action gets the result; a fault goes to exceptionHandler.
        /// </summary>
        public static void CompleteWithExceptionHandlerTCS<T, TR>(this Task<TR> task, TaskCompletionSource<T> tcs, Action<TR> action, Action<TaskCompletionSource<T>, AggregateException> exceptionHandler)
        {
            task.ContinueWithExceptionHandlerTCS(tcs, action, exceptionHandler);
        }
    }
}
