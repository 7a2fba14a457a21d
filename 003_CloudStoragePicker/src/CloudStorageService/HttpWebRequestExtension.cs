/*
 * Wraps HttpWebRequest in tasks for the services. It builds requests with timeouts, writes bodies
 * from strings, streams or callbacks, and reads responses as nothing, a header, text, a bitmap, a
 * byte range or JSON. Each response reader goes through GetResponseAsync(cancellationToken), which
 * ties the token to Abort while the response is awaited and turns the resulting WebException into
 * OperationCanceledException. Stream bodies and RequestDownloader both copy through CopyStream.
 * UriExtension turns the query or fragment of an address into a name/value dictionary.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Net;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using SecureStringOperations;

namespace CloudStorageService
{
    /// <summary>
    /// Task-based request and response helpers over HttpWebRequest. A cancelled token aborts the
    /// request; a failed request faults the task with its WebException.
    /// </summary>
    public static class HttpWebRequestExtension
    {
        /// <summary>
        /// Time allowed for a request to get its response, in milliseconds.
        /// </summary>
        public const int DefaultTimeout = 100000;

        public static HttpWebRequest CreateHttpWebRequestWithTimeout(this string url)
        {
            // A null or malformed url throws from the Uri constructor before any request exists.
            return CreateHttpWebRequestWithTimeout(new Uri(url));
        }

        public static HttpWebRequest CreateHttpWebRequestWithTimeout(this Uri uri)
        {
            var req = (HttpWebRequest)WebRequest.Create(uri);
            // 100000 ms is 100 seconds. The same figure also bounds each read and write on the
            // request and response streams.
            req.Timeout = DefaultTimeout;
            req.ReadWriteTimeout = DefaultTimeout;
            return req;
        }

        static CancellationTokenRegistration AbortOnCancel(WebRequest req, CancellationToken cancellationToken)
        {
            // Callers dispose the returned registration when the request is done, so a later
            // cancel no longer aborts it. A token that is already cancelled runs Abort at once.
            return cancellationToken.Register(() => req.Abort());
        }

        public static async Task<WebResponse> GetResponseAsync(this HttpWebRequest req, CancellationToken cancellationToken)
        {
            // Checking first means no request is started when the token is already cancelled.
            cancellationToken.ThrowIfCancellationRequested();
            using (AbortOnCancel(req, cancellationToken))
            {
                try
                {
                    return await req.GetResponseAsync().ConfigureAwait(false);
                }
                catch (WebException) when (cancellationToken.IsCancellationRequested)
                {
                    // Only WebExceptions raised after cancellation are mapped; any other network
                    // failure still faults the task with its WebException.
                    throw new OperationCanceledException(cancellationToken);
                }
            }
        }

        public static async Task SetStringBody(this HttpWebRequest req, string body, CancellationToken cancellationToken = default(CancellationToken))
        {
            // A null body becomes zero bytes, so the request goes out with ContentLength 0.
            var bytes = Encoding.UTF8.GetBytes(body ?? string.Empty);
            // The length has to be set before the request stream is opened, or the request cannot
            // use it.
            req.ContentLength = bytes.Length;
            using (AbortOnCancel(req, cancellationToken))
            using (var stream = await req.GetRequestStreamAsync().ConfigureAwait(false))
                await stream.WriteAsync(bytes, 0, bytes.Length, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Sends the rest of stream as the body.
        /// </summary>
        public static Task SetStreamBody(this HttpWebRequest req, Stream stream)
        {
            return req.SetStreamBody(stream, CancellationToken.None, null);
        }

        public static Task SetStreamBody(this HttpWebRequest req, Stream stream, CancellationToken cancellationToken)
        {
            return req.SetStreamBody(stream, cancellationToken, null);
        }

        public static Task SetStreamBody(this HttpWebRequest req, Stream stream, CancellationToken cancellationToken, Action<long> progress)
        {
            // Example: a stream of length 1000 at position 200 sends 800 bytes. A non-seekable
            // stream leaves ContentLength at its default of -1, so the overload below switches to
            // chunked sending and copies until the stream ends.
            if (stream.CanSeek)
                req.ContentLength = stream.Length - stream.Position;
            // The length handed to CopyStream caps the copy, so bytes past it in the source stream
            // are not sent.
            return req.SetStreamBody(req.ContentLength, (length, body) => CopyStream(stream, body, length, cancellationToken, progress), cancellationToken);
        }

        public static Task SetBody(this HttpWebRequest req, Stream stream, CancellationToken cancellationToken, Action<long> progress)
        {
            return req.SetStreamBody(stream, cancellationToken, progress);
        }

        /// <summary>
        /// Opens a body of length bytes and lets writeAction write it.
        /// </summary>
        public static async Task SetStreamBody(this HttpWebRequest req, long length, Func<long, Stream, Task> writeAction, CancellationToken cancellationToken)
        {
            // A length of 0 is a real empty body; only a negative length means the size is
            // unknown.
            if (length >= 0)
                req.ContentLength = length;
            else
                req.SendChunked = true;
            // With buffering off the body goes straight to the network. That is why ContentLength
            // or chunking has to be fixed just above.
            req.AllowWriteStreamBuffering = false;
            using (AbortOnCancel(req, cancellationToken))
            using (var body = await req.GetRequestStreamAsync().ConfigureAwait(false))
                await writeAction(length, body).ConfigureAwait(false);
        }

        /// <summary>
        /// Copies up to length bytes (all when negative), telling progress the count so far.
        /// </summary>
        internal static async Task CopyStream(Stream from, Stream to, long length, CancellationToken cancellationToken, Action<long> progress)
        {
            // 81920 bytes is the same buffer size that Stream.CopyTo uses by default.
            var buffer = new byte[81920];
            long done = 0;
            while (length < 0 || done < length)
            {
                // Example: with length 100000 and 81920 already done, want is 18080. The cast
                // cannot overflow because Math.Min keeps the value at or below the buffer length.
                int want = length < 0 ? buffer.Length : (int)Math.Min(buffer.Length, length - done);
                int read = await from.ReadAsync(buffer, 0, want, cancellationToken).ConfigureAwait(false);
                // When the source ends before length bytes, the loop stops without an error and
                // the copy is short.
                if (read <= 0)
                    break;
                await to.WriteAsync(buffer, 0, read, cancellationToken).ConfigureAwait(false);
                done += read;
                // Progress receives the running total, not the size of this chunk: 81920, then
                // 100000 in the example above.
                progress?.Invoke(done);
            }
        }

        public static async Task<VoidTaskResult> GetVoidResponse(this HttpWebRequest req, CancellationToken cancellationToken = default(CancellationToken))
        {
            // The response is disposed at once; only whether the request succeeded matters.
            using (await req.GetResponseAsync(cancellationToken).ConfigureAwait(false))
                return default(VoidTaskResult);
        }

        public static async Task<string> GetStringResponseHeader(this HttpWebRequest req, string header, CancellationToken cancellationToken = default(CancellationToken))
        {
            using (var resp = await req.GetResponseAsync(cancellationToken).ConfigureAwait(false))
                return resp.Headers[header];
        }

        public static async Task<string> GetStringResponse(this HttpWebRequest req, CancellationToken cancellationToken = default(CancellationToken))
        {
            using (var resp = await req.GetResponseAsync(cancellationToken).ConfigureAwait(false))
            using (var reader = new StreamReader(resp.GetResponseStream(), Encoding.UTF8))
                return await reader.ReadToEndAsync().ConfigureAwait(false);
        }

        public static async Task<Bitmap> GetBitmapResponse(this HttpWebRequest req, CancellationToken cancellationToken = default(CancellationToken))
        {
            using (var resp = await req.GetResponseAsync(cancellationToken).ConfigureAwait(false))
            using (var stream = resp.GetResponseStream())
            {
                // The MemoryStream is left undisposed because a Bitmap needs its source stream to
                // stay open for as long as the bitmap lives.
                var mem = new MemoryStream();
                await stream.CopyToAsync(mem, 81920, cancellationToken).ConfigureAwait(false);
                mem.Position = 0;
                return new Bitmap(mem);
            }
        }

        /// <summary>
        /// Asks for rangeSize bytes from rangeOffset (the whole body when rangeSize is negative) and
        /// hands the body to streamAction with its length.
        /// </summary>
        public static async Task GetStreamResponse(this HttpWebRequest req, long rangeOffset, long rangeSize, Func<long, Stream, Task> streamAction, CancellationToken cancellationToken)
        {
            // Example: offset 100 with size 50 asks for bytes 100 to 149. A size of 0 or less with
            // an offset above 0 asks from the offset to the end. Both at zero sends no Range
            // header.
            if (rangeSize > 0)
                req.AddRange(rangeOffset, rangeOffset + rangeSize - 1);
            else if (rangeOffset > 0)
                req.AddRange(rangeOffset);
            using (var resp = await req.GetResponseAsync(cancellationToken).ConfigureAwait(false))
            using (var stream = resp.GetResponseStream())
                await streamAction(resp.ContentLength, stream).ConfigureAwait(false);
        }

        public static async Task<T> GetJsonResponse<T>(this HttpWebRequest req, DataContractJsonSerializer serializer = null, CancellationToken cancellationToken = default(CancellationToken))
        {
            using (var resp = await req.GetResponseAsync(cancellationToken).ConfigureAwait(false))
                return await resp.GetJsonResponse<T>(serializer).ConfigureAwait(false);
        }

        /// <summary>
        /// Reads a JSON body whose token fields go into MelveRix (TSecret) and never into a plain
        /// string; the other fields are read into TData. A failed request faults the task with an
        /// AggregateException, which is what the callers' await catches.
        /// </summary>
        public static Task<Tuple<TData, TSecret>> GetJsonResponse<TData, TSecret>(this HttpWebRequest req, CancellationToken cancellationToken = default(CancellationToken))
        {
            // The continuation runs even when the response task faults or is cancelled.
            // task.Result then rethrows, so the returned task ends faulted rather than cancelled
            // in both cases.
            return req.GetResponseAsync(cancellationToken).ContinueWith(task =>
            {
                using (var resp = task.Result)
                using (var stream = resp.GetResponseStream())
                    return StreamOperations.ParseSecretStream<TData, TSecret>(stream);
            }, CancellationToken.None, TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default);
        }

        /// <summary>
        /// Reads the body as JSON and disposes the response.
        /// </summary>
        public static Task<T> GetJsonResponse<T>(this WebResponse resp, DataContractJsonSerializer serializer = null)
        {
            // Task.Run keeps the synchronous copy and deserialisation off the caller's thread.
            return Task.Run(() =>
            {
                using (resp)
                using (var stream = resp.GetResponseStream())
                {
                    var mem = new MemoryStream();
                    stream.CopyTo(mem);
                    mem.Position = 0;
                    // A serializer that is passed in must produce something castable to T, or the
                    // cast throws InvalidCastException.
                    return (T)(serializer ?? new DataContractJsonSerializer(typeof(T))).ReadObject(mem);
                }
            });
        }
    }

    public static class UriExtension
    {
        /// <summary>
        /// The query's name/value pairs, unescaped; null when the address has no query.
        /// </summary>
        public static Dictionary<string, string> GetQueryData(this Uri uri)
        {
            return ParsePairs(uri.Query);
        }

        /// <summary>
        /// The fragment's name/value pairs, unescaped; null when the address has no fragment.
        /// </summary>
        public static Dictionary<string, string> GetFragmentData(this Uri uri)
        {
            return ParsePairs(uri.Fragment);
        }

        static Dictionary<string, string> ParsePairs(string part)
        {
            // The part still carries its leading '?' or '#', so a bare "?" of length 1 also counts
            // as having no data.
            if (string.IsNullOrEmpty(part) || part.Length < 2)
                return null;
            var data = new Dictionary<string, string>();
            // Example: "?a=1&b&c=x%20y+z" gives a="1", b="" and c="x y z".
            foreach (var pair in part.Substring(1).Split('&'))
            {
                // Empty pieces, from "&&" or a trailing '&', are skipped.
                if (pair.Length == 0)
                    continue;
                // The split is at the first '=' only, so a value may itself contain '='.
                int eq = pair.IndexOf('=');
                string name = eq < 0 ? pair : pair.Substring(0, eq);
                string value = eq < 0 ? string.Empty : pair.Substring(eq + 1);
                // '+' is replaced before unescaping, so an encoded %2B stays a literal plus. A
                // repeated name keeps its last value.
                data[Uri.UnescapeDataString(name.Replace('+', ' '))] = Uri.UnescapeDataString(value.Replace('+', ' '));
            }
            return data;
        }
    }
}
