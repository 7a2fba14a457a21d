/*
 * Lets the host supply the scheduler that COM work runs on and the objects that carry out
 * transfers, with built-in fallbacks for both. ExternalThread hands out one scheduler, created on
 * first use. ExternalTransfer checks the host's factory on each call; when there is none, it wraps
 * the HttpWebRequest in RequestDownloader or RequestUploader, which delegate to
 * HttpWebRequestExtension. The fallback scheduler owns one background STA thread that drains a
 * blocking queue, so its tasks run one at a time in the order they were queued.
 */
using System;
using System.IO;
using System.Net;
using System.Runtime.Serialization.Json;
using System.Threading;
using System.Threading.Tasks;

namespace CloudStorageService
{
    /// <summary>
    /// What the host may hand the services: the thread that COM work runs on and the objects that
    /// carry out downloads and uploads. Where the host hands nothing, the services' own requests do it.
    /// </summary>
    public static partial class ExternalManager
    {
        public static class ExternalThread
        {
            static TaskScheduler _staTaskScheduler;

            /// <summary>
            /// The host's single-threaded-apartment scheduler; a scheduler on a thread of its own by default.
            /// </summary>
            public static TaskScheduler STATaskScheduler
            {
                // The first read creates the fallback scheduler and starts its thread. Setting
                // null makes the next read create a fresh one instead of reusing the old
                // scheduler.
                get { return _staTaskScheduler ?? (_staTaskScheduler = new StaTaskScheduler()); }
                set { _staTaskScheduler = value; }
            }
        }

        public static partial class ExternalTransfer
        {
            /// <summary>
            /// Set by a host that carries out the transfers itself.
            /// </summary>
            public static Func<HttpWebRequest, IExternalDownloader> DownloaderFactory { get; set; }

            public static Func<HttpWebRequest, IExternalUploader> UploaderFactory { get; set; }

            public static IExternalDownloader CreateExternalDownloader(HttpWebRequest request)
            {
                // The factory is read at every call, so a factory set later affects only transfers
                // created after that point.
                return DownloaderFactory != null ? DownloaderFactory(request) : new RequestDownloader(request);
            }

            public static IExternalUploader CreateExternalUploader(HttpWebRequest request)
            {
                return UploaderFactory != null ? UploaderFactory(request) : new RequestUploader(request);
            }
        }

        class RequestDownloader : IExternalDownloader
        {
            readonly HttpWebRequest _request;

            public RequestDownloader(HttpWebRequest request)
            {
                _request = request;
            }

            public async Task DownloadToStreamAsync(Stream stream, CancellationToken cancellationToken, Action<long> progress)
            {
                // The length of -1 makes CopyStream copy until the body ends. The token aborts the
                // request while it waits for the response, and afterwards it cancels each read and
                // write of the copy.
                using (var resp = await _request.GetResponseAsync(cancellationToken).ConfigureAwait(false))
                using (var body = resp.GetResponseStream())
                    await HttpWebRequestExtension.CopyStream(body, stream, -1, cancellationToken, progress).ConfigureAwait(false);
            }
        }

        class RequestUploader : IExternalUploader
        {
            readonly HttpWebRequest _request;

            public RequestUploader(HttpWebRequest request)
            {
                _request = request;
            }

            public string Method
            {
                get { return _request.Method; }
                set { _request.Method = value; }
            }

            public void SetHeader(string key, string value)
            {
                // HttpWebRequest rejects Content-Type through its Headers collection because it is
                // a restricted header, so that header must go through the ContentType property.
                if (string.Equals(key, "Content-Type", StringComparison.OrdinalIgnoreCase))
                    _request.ContentType = value;
                else
                    _request.Headers[key] = value;
            }

            public Task SetStreamBody(Stream stream, CancellationToken cancellationToken, Action<long> progress)
            {
                // Non-seekable streams are sent chunked by the extension, and seekable ones with
                // their remaining length.
                return _request.SetStreamBody(stream, cancellationToken, progress);
            }

            public Task<T> GetJsonResponse<T>(DataContractJsonSerializer serializer, CancellationToken cancellationToken)
            {
                return _request.GetJsonResponse<T>(serializer, cancellationToken);
            }
        }

        /// <summary>
        /// Runs tasks one by one on a background thread in a single-threaded apartment.
        /// </summary>
        class StaTaskScheduler : TaskScheduler
        {
            readonly System.Collections.Concurrent.BlockingCollection<Task> _tasks = new System.Collections.Concurrent.BlockingCollection<Task>();

            public StaTaskScheduler()
            {
                // The consuming enumeration blocks while the queue is empty. No code here ever
                // marks the queue complete, so the thread keeps waiting for as long as the process
                // runs.
                var thread = new Thread(() =>
                {
                    foreach (var task in _tasks.GetConsumingEnumerable())
                        TryExecuteTask(task);
                });
                // As a background thread it does not keep the process alive at exit.
                thread.IsBackground = true;
                // The apartment state must be set before Start, or the call throws.
                thread.SetApartmentState(ApartmentState.STA);
                thread.Start();
            }

            protected override void QueueTask(Task task)
            {
                _tasks.Add(task);
            }

            protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued)
            {
                // Refusing inline execution keeps every task on the STA thread, even when a
                // waiting thread could have run it directly.
                return false;
            }

            protected override System.Collections.Generic.IEnumerable<Task> GetScheduledTasks()
            {
                // Returns a snapshot of the queue as it stands, for debuggers.
                return _tasks.ToArray();
            }
        }
    }
}
