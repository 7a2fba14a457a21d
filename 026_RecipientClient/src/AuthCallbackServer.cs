/*
 * Runs a short-lived local HTTP listener that waits for an OAuth2 authorization redirect and
 * exposes the outcome as a Task<string>. A constructor registers the listener prefix, starts
 * listening, ties the cancellation token to Dispose and begins one asynchronous accept.
 * ListenerCallback answers each request. The first request on the callback path completes the task
 * with its full URI, and then the listener shuts down. Any other request gets a 404, and the
 * accept is re-armed. The task's completion, by result or by cancellation, is the shared gate that
 * lets cleanup run once.
 */
using System;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using RecipientClient.Properties;

namespace RecipientClient
{
    /// <summary>
    /// Oauth2 based authentication listener for localhost
    /// </summary>
    class AuthCallbackServer : IDisposable
    {
        /// <summary>
        /// This is the success page the browser is sent to after a callback, with the callback's
        /// query string appended.
        /// </summary>
        private readonly Uri _redirect;
        /// <summary>
        /// This is the full callback URI, and only requests whose path equals its AbsolutePath
        /// complete the task.
        /// </summary>
        private readonly Uri _local;
        private readonly int _localPort;

        /// <summary>
        /// It completes once: with the callback URI on success, or canceled by Dispose or by a
        /// failed remote setup.
        /// </summary>
        private readonly TaskCompletionSource<string> _tcs;
        private readonly CancellationTokenRegistration _ctr;
        private readonly HttpListener _listener;

        public static bool Supported { get { return HttpListener.IsSupported; } }

        /// <summary>
        /// Initializes an AuthCallbackServer to listen for redirection to a loopback address (http://localhost/).
        /// </summary>
        /// <param name="redirect">Redirect URI for authorization success</param>
        /// <param name="cancellationToken">Cancellation token</param>
        /// <param name="local">Callout parameters: Loopback address</param>
        public AuthCallbackServer(Uri redirect, CancellationToken cancellationToken, out Uri local, int localPort)
        {
            _redirect = redirect;
            _localPort = localPort;

            _tcs = new TaskCompletionSource<string>();
            _listener = new HttpListener();
            Random rnd = new Random();
            // The loop retries until a prefix is accepted. A caller-given port is tried first, and
            // after an HttpListenerException the port is reset to 0 so the next pass draws a
            // random one.
            while (true)
            {
                try
                {
                    if (_localPort < 1) { _localPort = rnd.Next(49152, 65536); }  // Port numbers in range 49152-65535 are dynamic and/or private.
                    string tentativeLocalUri = string.Format("http://localhost:{0}/Home/", _localPort);
                    _listener.Prefixes.Add(tentativeLocalUri);
                    _local = local = new Uri(tentativeLocalUri + "Authorize/Callback");
                    break;
                } catch (HttpListenerException)
                {
                    _localPort = 0;
                    continue;
                }
            }
            _listener.Start();
            // Canceling the token runs Dispose, which cancels the task and closes the listener.
            _ctr = cancellationToken.Register(Dispose, useSynchronizationContext: false);
            _listener.BeginGetContext(ListenerCallback, null);
        }

        /// <summary>
        /// Initializes an AuthCallbackServer to listen for redirection to a remote address.
        /// </summary>
        /// <param name="redirect">Redirect URI for authorization success</param>
        /// <param name="cancellationToken">Cancellation token</param>
        /// <param name="local">Callout address: Remote EFS address</param>
        public AuthCallbackServer(Uri redirect, CancellationToken cancellationToken, Uri local)
        {
            _redirect = redirect;

            _tcs = new TaskCompletionSource<string>();
            _listener = new HttpListener();
            // Any failure while adding the prefix or starting leaves the task canceled, so Start
            // still returns a finished task.
            try
            {
                _listener.Prefixes.Add(local.OriginalString);
                _local = local;
                _listener.Start();
                _ctr = cancellationToken.Register(Dispose, useSynchronizationContext: false);
                _listener.BeginGetContext(ListenerCallback, null);
            }
            catch (Exception)
            {
                _tcs.TrySetCanceled();
            }
        }

        ~AuthCallbackServer()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            // TrySetCanceled succeeds only while the task is still pending, so the listener and
            // registration are released here at most once; after a successful callback,
            // ListenerCallback has already released them.
            if (_tcs.TrySetCanceled())
            {
                _listener.Close();
                _ctr.Dispose();
            }
        }

        public Task<string> Task { get { return _tcs.Task; } }

        private void ListenerCallback(IAsyncResult asyncResult)
        {
            try
            {
                HttpListenerContext context;
                try
                {
                    // Once the listener is closed, the pending accept ends with one of these
                    // exceptions and the callback simply returns.
                    context = _listener.EndGetContext(asyncResult);
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                catch (HttpListenerException)
                {
                    return;
                }
                var request = context.Request;
                var response = context.Response;
                response.KeepAlive = false;
                var uri = request.Url;

                // TrySetResult lets only the first matching request win; a later match fails it
                // and gets the 404 branch.
                if (uri.AbsolutePath == _local.AbsolutePath && _tcs.TrySetResult(uri.AbsoluteUri))
                {
                    if (request.QueryString.Get("error") != null)
                    {
                        // User declined authorization: answer with the cancel page.
                        string rspString = Resources.AuthorizationCancel;
                        var buf = Encoding.UTF8.GetBytes(rspString);
                        response.ContentLength64 = buf.Length;
                        var output = response.OutputStream;
                        output.Write(buf, 0, buf.Length);
                        output.Close();
                    }
                    else
                    {
                        // For a callback ending in ?code=abc, the browser is redirected to the
                        // success URI with ?code=abc appended.
                        response.Redirect(_redirect.AbsoluteUri + request.Url.Query);
                    }
                    response.Close();

                    _listener.Close();
                    _ctr.Dispose();
                }
                else
                {
                    // Unknown request
                    response.StatusCode = (int)HttpStatusCode.NotFound;
                    response.Close();
                    // This re-arms the accept so the listener keeps waiting for the real callback.
                    _listener.BeginGetContext(ListenerCallback, null);
                }
            }
            catch
            {
                // something odd happened - possibly listener closed.
            }
        }

        public static Task<string> Start(Uri redirect, CancellationToken cancellationToken, out Uri local, int localPort)
        {
            // Throws NotSupportedException when HttpListener is unavailable on this platform.
            if (!Supported) { throw new NotSupportedException(); }
            return new AuthCallbackServer(redirect, cancellationToken, out local, localPort).Task;
        }

        public static Task<string> Start(Uri redirect, CancellationToken cancellationToken, Uri local)
        {
            if (!Supported) { throw new NotSupportedException(); }
            return new AuthCallbackServer(redirect, cancellationToken, local).Task;
        }
    }
}
