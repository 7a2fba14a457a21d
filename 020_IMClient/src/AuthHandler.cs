using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using IMClient.Login;
using IMClient.Properties;
using IMService;
using SecureStringOperations;

namespace IMClient
{
    /// <summary>
    /// The sign-in side the services call: the user's browser with a local callback server, or
    /// a web view of our own, and the account's state for the client to keep.
    /// </summary>
    class AuthHandler : IAuthHandler
    {
        const int DynamicPortFirst = 49152;
        const int DynamicPortLast = 65535;
        static readonly Random PortRandom = new Random();

        readonly IntPtr _owner;

        public AuthHandler(IntPtr owner)
        {
            _owner = owner;
        }

        public WebAuthenticationMode SupportedWebAuthenticationMode
        {
            get { return WebAuthenticationMode.EmbedURL | WebAuthenticationMode.EmbedTitle | WebAuthenticationMode.External | WebAuthenticationMode.LocalCallback; }
        }

        public MelveRix RefreshToken { get; set; }

        public string Profile { get; set; }

        public string Nickname { get; set; }

        public string AuthId { get; set; }

        /// <summary>
        /// A callback on localhost with a port is served there; otherwise on a free dynamic port.
        /// </summary>
        public Task<MelveRix> RunLocalCallbackServer(Uri callback, CancellationToken cancellationToken, out Uri local)
        {
            if (callback.IsLoopback && !callback.IsDefaultPort)
            {
                local = callback;
                return RunLocalCallbackServer(callback, cancellationToken, local);
            }
            var listener = StartListener(callback, 0, out local);
            return Serve(listener, cancellationToken);
        }

        public Task<MelveRix> RunLocalCallbackServer(Uri callback, CancellationToken cancellationToken, out Uri local, int localPort)
        {
            var listener = StartListener(callback, localPort, out local);
            return Serve(listener, cancellationToken);
        }

        public Task<MelveRix> RunLocalCallbackServer(Uri callback, CancellationToken cancellationToken, Uri local)
        {
            Uri bound;
            var listener = StartListener(local, local.Port, out bound);
            return Serve(listener, cancellationToken);
        }

        public Task<MelveRix> RunLocalCallbackServer(Uri localCallback, Uri webCallback, CancellationToken cancellationToken)
        {
            return RunLocalCallbackServer(webCallback, cancellationToken, localCallback);
        }

        /// <summary>
        /// Listens on http://localhost:port with the callback's path; port 0 picks a free
        /// dynamic port.
        /// </summary>
        static HttpListener StartListener(Uri callback, int port, out Uri local)
        {
            for (int attempt = 0; ; attempt++)
            {
                int tryPort = port > 0 ? port : PortRandom.Next(DynamicPortFirst, DynamicPortLast + 1);
                var uri = new UriBuilder("http", "localhost", tryPort, callback.AbsolutePath).Uri;
                var listener = new HttpListener();
                listener.Prefixes.Add(uri.GetLeftPart(UriPartial.Path).TrimEnd('/') + "/");
                try
                {
                    listener.Start();
                    local = uri;
                    return listener;
                }
                catch (Exception e) when ((e is HttpListenerException || e is SocketException) && port == 0 && attempt < 20)
                {
                    listener.Close();
                }
            }
        }

        /// <summary>
        /// Answers the first request with a page telling the user to go back to the program,
        /// and ends with the address the browser was sent to.
        /// </summary>
        static Task<MelveRix> Serve(HttpListener listener, CancellationToken cancellationToken)
        {
            var registration = cancellationToken.Register(listener.Close);
            return Task.Factory.FromAsync(listener.BeginGetContext, listener.EndGetContext, null).ContinueWith(task =>
            {
                registration.Dispose();
                try
                {
                    cancellationToken.ThrowIfCancellationRequested();
                    var context = task.Result;
                    var url = MelveRix.ToMelveRix(context.Request.Url.ToString());
                    byte[] page = Encoding.UTF8.GetBytes(Resources.AUTH_CALLBACK_PAGE);
                    context.Response.ContentType = "text/html; charset=utf-8";
                    context.Response.ContentLength64 = page.Length;
                    context.Response.OutputStream.Write(page, 0, page.Length);
                    context.Response.Close();
                    return url;
                }
                finally
                {
                    listener.Close();
                }
            }, TaskScheduler.Default);
        }

        /// <summary>
        /// External: opens the request in the user's browser and ends at once, the local
        /// callback server gets the answer. Otherwise our own web view shows the request and the
        /// task ends with the callback address reached (EmbedURL) or the page title (EmbedTitle).
        /// </summary>
        public Task<MelveRix> WebAuthenticate(Uri request, Uri callback, int width, int height, WebAuthenticationMode mode, CancellationToken cancellationToken)
        {
            if ((mode & WebAuthenticationMode.External) != 0)
            {
                // IMCLIENT_BROWSER names a program to open the page with; unset, the system's
                // default browser opens it, as the picker core's sign-in opens it.
                string browser = Environment.GetEnvironmentVariable("IMCLIENT_BROWSER");
                if (string.IsNullOrEmpty(browser))
                    CloudStoragePicker.PickerAuthHandler.OpenInBrowser(request);
                else
                    Process.Start(new ProcessStartInfo(browser, "\"" + request.AbsoluteUri + "\"") { UseShellExecute = false });
                return Task<MelveRix>.Factory.CompletedTask(null);
            }
            var tcs = new TaskCompletionSource<MelveRix>();
            var thread = new Thread(() =>
            {
                using (var form = new WebAuthForm(request, callback, width, height, (mode & WebAuthenticationMode.EmbedTitle) != 0))
                {
                    using (cancellationToken.Register(() => form.BeginInvoke((Action)form.Close)))
                    {
                        Application.Run(form);
                    }
                    if (form.Result != null)
                        tcs.TrySetResult(MelveRix.ToMelveRix(form.Result));
                    else
                        tcs.TrySetCanceled();
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            return tcs.Task;
        }

        /// <summary>
        /// Shows the XMPP account's sign-in dialog, which runs loginAction with its fields; the
        /// task ends with what the action returned, or cancelled when the user closes it.
        /// </summary>
        public Task<MelveRix> DialogAuthenticate(Func<string[], CancellationToken, Task<MelveRix>> loginAction)
        {
            var tcs = new TaskCompletionSource<MelveRix>();
            var thread = new Thread(() =>
            {
                using (var form = new XmppLoginForm(loginAction))
                {
                    var result = _owner == IntPtr.Zero ? form.ShowDialog() : form.ShowDialog(new OwnerWindow(_owner));
                    if (result == DialogResult.OK)
                        tcs.TrySetResult(form.AuthData);
                    else
                        tcs.TrySetCanceled();
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            return tcs.Task;
        }
    }
}
