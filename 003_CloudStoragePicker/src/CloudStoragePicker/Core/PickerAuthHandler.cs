using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using CloudStorageService;
using Microsoft.Win32;
using SecureStringOperations;

namespace CloudStoragePicker
{
    /// <summary>
    /// The part of a picker that serves its service as IAuthHandler: the account's tokens are kept
    /// in the account's registry key (the secure token encrypted for the current user), sign-in
    /// pages open in the user's browser and come back to a listener on the loopback address, and
    /// credential dialogs are the picker's login forms. Both picker families build on it.
    /// </summary>
    public abstract class PickerAuthHandler : IAuthHandler
    {
        const string RefreshTokenValue = "RefreshToken";
        const string SecureRefreshTokenValue = "SecureRefreshToken";
        const string ProfileValue = "Profile";
        const string ShareDataValue = "ShareData";

        protected readonly RegistryKey _regKey;

        protected PickerAuthHandler(RegistryKey regKey)
        {
            _regKey = regKey;
        }

        public virtual WebAuthenticationMode SupportedWebAuthenticationMode
        {
            get { return WebAuthenticationMode.External | WebAuthenticationMode.LocalCallback; }
        }

        public string RefreshToken
        {
            get { return _regKey.GetValue(RefreshTokenValue) as string; }
            set { SetValue(RefreshTokenValue, value); }
        }

        public MelveRix SecureRefreshToken
        {
            get
            {
                var data = _regKey.GetValue(SecureRefreshTokenValue) as byte[];
                if (data == null)
                    return null;
                var plain = ProtectedData.Unprotect(data, null, DataProtectionScope.CurrentUser);
                try
                {
                    return MelveRix.UTF8ByteArrayToMelveRix(plain);
                }
                finally
                {
                    Array.Clear(plain, 0, plain.Length);
                }
            }
            set
            {
                if (value == null)
                {
                    _regKey.DeleteValue(SecureRefreshTokenValue, false);
                    return;
                }
                var plain = value.ToUTF8ByteArray();
                try
                {
                    _regKey.SetValue(SecureRefreshTokenValue, ProtectedData.Protect(plain, null, DataProtectionScope.CurrentUser), RegistryValueKind.Binary);
                }
                finally
                {
                    Array.Clear(plain, 0, plain.Length);
                }
            }
        }

        public string Profile
        {
            get { return _regKey.GetValue(ProfileValue) as string; }
            set { SetValue(ProfileValue, value); }
        }

        void SetValue(string name, string value)
        {
            if (value == null)
                _regKey.DeleteValue(name, false);
            else
                _regKey.SetValue(name, value);
        }

        /// <summary>
        /// Whether the account has a token kept from an earlier sign-in.
        /// </summary>
        public bool IsAuthorized
        {
            get { return _regKey.GetValue(SecureRefreshTokenValue) != null || _regKey.GetValue(RefreshTokenValue) != null; }
        }

        public Task<string> RunLocalCallbackServer(Uri callback, CancellationToken cancellationToken, out Uri local)
        {
            return RunLocalCallbackServer(callback, cancellationToken, out local, FreeLoopbackPort());
        }

        public Task<string> RunLocalCallbackServer(Uri callback, CancellationToken cancellationToken, out Uri local, int localPort)
        {
            local = new Uri("http://127.0.0.1:" + localPort + "/");
            return RunLocalCallbackServer(callback, cancellationToken, local);
        }

        /// <summary>
        /// Listens on local until the browser is sent back there; the task ends with the address
        /// it was sent to. The browser is then shown the callback page.
        /// </summary>
        public Task<string> RunLocalCallbackServer(Uri callback, CancellationToken cancellationToken, Uri local)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add(local.GetLeftPart(UriPartial.Authority) + "/");
            listener.Start();
            var registration = cancellationToken.Register(() => listener.Close());
            return Task<string>.Factory.StartNewTCS(tcs =>
            {
                listener.GetContextAsync().ContinueWithTCSTask(tcs, task =>
                {
                    registration.Dispose();
                    if (task.Status != TaskStatus.RanToCompletion)
                    {
                        listener.Close();
                        if (cancellationToken.IsCancellationRequested)
                            tcs.TrySetCanceled();
                        else
                            task.TransferToTCS(tcs);
                        return;
                    }
                    var context = task.Result;
                    string url = context.Request.Url.AbsoluteUri;
                    context.Response.Redirect(callback.AbsoluteUri);
                    context.Response.Close();
                    listener.Close();
                    tcs.TrySetResult(url);
                });
            });
        }

        static int FreeLoopbackPort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        /// <summary>
        /// Opens the request in the user's browser. The task ends only by cancellation: the
        /// browser comes back through the local callback server.
        /// </summary>
        public Task<string> WebAuthenticate(Uri request, Uri callback, int width, int height, WebAuthenticationMode mode, CancellationToken cancellationToken)
        {
            if ((mode & WebAuthenticationMode.External) == 0)
                return Task<string>.Factory.FaultedTask(new NotSupportedException());
            OpenInBrowser(request);
            var tcs = new TaskCompletionSource<string>();
            cancellationToken.Register(() => tcs.TrySetCanceled());
            return tcs.Task;
        }

        /// <summary>
        /// Opens the address in the user's browser (also for the program's other sign-ins).
        /// </summary>
        public static void OpenInBrowser(Uri request)
        {
            try
            {
                Process.Start(new ProcessStartInfo(request.AbsoluteUri) { UseShellExecute = true });
            }
            catch (System.ComponentModel.Win32Exception) when (Environment.OSVersion.Platform == PlatformID.Unix)
            {
                // Mono's shell-execute finds the desktop's opener for an address but never runs
                // it: hand the address to the opener as the Windows shell would.
                Process.Start(new ProcessStartInfo("xdg-open", "\"" + request.AbsoluteUri + "\"") { UseShellExecute = false });
            }
        }

        /// <summary>
        /// The provider's credential dialog; null where it has none.
        /// </summary>
        protected virtual DialogLoginForm CreateDialogLoginFormSecure(Func<MelveRix[], CancellationToken, Task<MelveRix>> loginAction)
        {
            return null;
        }

        /// <summary>
        /// Shows the provider's credential dialog on a thread of its own; the task ends with what
        /// the login action returned, or is cancelled when the user closes the dialog.
        /// </summary>
        public Task<MelveRix> DialogAuthenticateSecure(Func<MelveRix[], CancellationToken, Task<MelveRix>> loginAction)
        {
            var tcs = new TaskCompletionSource<MelveRix>();
            var thread = new Thread(() =>
            {
                try
                {
                    using (var form = CreateDialogLoginFormSecure(loginAction))
                    {
                        if (form == null)
                            throw new NotSupportedException();
                        if (form.ShowDialog() == DialogResult.OK)
                            tcs.TrySetResult(form.SecureResult);
                        else
                            tcs.TrySetCanceled();
                    }
                }
                catch (Exception ex)
                {
                    tcs.TrySetException(ex);
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            return tcs.Task;
        }

        public Task<MelveRix> DialogAuthenticateHintSecure(Func<MelveRix[], CancellationToken, Task<MelveRix>> loginAction)
        {
            return DialogAuthenticateSecure(loginAction);
        }

        /// <summary>
        /// The plain-text form: the values reach loginAction as strings.
        /// </summary>
        public Task<string> DialogAuthenticate(Func<string[], CancellationToken, Task<string>> loginAction)
        {
            return DialogAuthenticateSecure((data, cancellationToken) =>
                    loginAction(Array.ConvertAll(data, d => d == null ? null : d.ToString()), cancellationToken)
                        .ContinueWith(task => MelveRix.ToMelveRix(task.GetAwaiter().GetResult())))
                .ContinueWith(task => task.Result.ToString(), TaskContinuationOptions.OnlyOnRanToCompletion);
        }

        public Task<string> DialogAuthenticateHint(Func<string[], CancellationToken, Task<string>> loginAction)
        {
            return DialogAuthenticate(loginAction);
        }

        /// <summary>
        /// The account's shared value, read and written under a lock that other processes of the
        /// same account honour.
        /// </summary>
        public Task<IShareData> AcquireShareData(bool lockExclusive, CancellationToken cancellationToken = default(CancellationToken))
        {
            var shareData = new RegistryShareData(_regKey, ShareDataValue);
            if (!lockExclusive)
                return Task<IShareData>.Factory.CompletedTask(shareData);
            return shareData.LockExclusive(cancellationToken).ContinueWith(task => (IShareData)shareData, TaskContinuationOptions.OnlyOnRanToCompletion);
        }

        class RegistryShareData : IShareData
        {
            readonly RegistryKey _key;
            readonly string _name;
            readonly Mutex _mutex;
            bool _locked;

            public RegistryShareData(RegistryKey key, string name)
            {
                _key = key;
                _name = name;
                _mutex = new Mutex(false, "CloudStoragePicker." + Convert.ToBase64String(Encoding.UTF8.GetBytes(key.Name)).Replace('/', '_'));
            }

            public byte[] Data
            {
                get { return _key.GetValue(_name) as byte[]; }
                set
                {
                    if (value == null)
                        _key.DeleteValue(_name, false);
                    else
                        _key.SetValue(_name, value, RegistryValueKind.Binary);
                }
            }

            public Task<bool> LockExclusive(CancellationToken cancellationToken = default(CancellationToken))
            {
                _locked = _mutex.WaitOne();
                return Task<bool>.Factory.CompletedTask(_locked);
            }

            public void UnlockExclusive()
            {
                if (_locked)
                    _mutex.ReleaseMutex();
                _locked = false;
            }

            public void Dispose()
            {
                UnlockExclusive();
                _mutex.Dispose();
            }
        }
    }
}
