using System;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Win32;
using SecureStringOperations;

namespace RecipientClient
{
    /// <summary>
    /// What a contact source asks of the program while signing in: the system browser with a
    /// loopback listener for OAuth, the source's login dialog, and the profile's tokens (loaded from
    /// and saved to the profile's registry key; the secure token under DPAPI for the current user).
    /// </summary>
    internal class AuthHandler : IAuthHandler
    {
        private const string TokenValue = "Token";
        private const string SecureTokenValue = "SecureToken";
        private const string ShareDataValue = "ShareData";
        /// <summary>
        /// The lock is static, so every ShareData in the process, from any handler or source, waits
        /// on this single slot.
        /// </summary>
        private static readonly SemaphoreSlim ShareDataLock = new SemaphoreSlim(1, 1);

        private readonly Client _client;
        private readonly IntPtr _owner;

        public AuthHandler(Client client, IntPtr owner, RegistryKey profileKey)
        {
            _client = client;
            _owner = owner;
            if (profileKey == null)
                return;
            // The constructor takes ownership of profileKey and disposes it here, so callers must
            // not use the key afterwards.
            using (profileKey)
            {
                // Profile is the last segment of the key path; for example, ...\Profiles\work
                // gives "work".
                Profile = profileKey.Name.Substring(profileKey.Name.LastIndexOf('\\') + 1);
                RefreshToken = profileKey.GetValue(TokenValue) as string;
                string secure = profileKey.GetValue(SecureTokenValue) as string;
                if (!string.IsNullOrEmpty(secure))
                {
                    // Only the same Windows user can unprotect this. A value saved by another
                    // user, or one that is not Base64, throws here.
                    byte[] plain = ProtectedData.Unprotect(Convert.FromBase64String(secure), null, DataProtectionScope.CurrentUser);
                    SecureRefreshToken = MelveRix.UTF8ByteArrayToMelveRix(plain);
                    // The plain token bytes are cleared as soon as they have been converted, so
                    // they do not stay in the array.
                    Array.Clear(plain, 0, plain.Length);
                }
            }
        }

        public WebAuthenticationMode SupportedWebAuthenticationMode
        {
            get { return WebAuthenticationMode.External | WebAuthenticationMode.LocalCallback; }
        }

        public string Profile { get; set; }

        public string RefreshToken { get; set; }

        public MelveRix SecureRefreshToken { get; set; }

        internal void Save(RegistryKey key)
        {
            // A null token deletes the stored value, so a cleared token is not read back at the
            // next sign-in. Deleting a value that is missing does not throw.
            if (RefreshToken != null)
                key.SetValue(TokenValue, RefreshToken);
            else
                key.DeleteValue(TokenValue, false);
            if (SecureRefreshToken != null)
            {
                byte[] plain = SecureRefreshToken.ToUTF8ByteArray();
                key.SetValue(SecureTokenValue, Convert.ToBase64String(ProtectedData.Protect(plain, null, DataProtectionScope.CurrentUser)));
                Array.Clear(plain, 0, plain.Length);
            }
            else
                key.DeleteValue(SecureTokenValue, false);
        }

        public Task<string> RunLocalCallbackServer(Uri callback, CancellationToken cancellationToken, out Uri local)
        {
            return AuthCallbackServer.Start(callback, cancellationToken, out local, 0);
        }

        public Task<string> RunLocalCallbackServer(Uri callback, CancellationToken cancellationToken, out Uri local, int localPort)
        {
            return AuthCallbackServer.Start(callback, cancellationToken, out local, localPort);
        }

        public Task<string> RunLocalCallbackServer(Uri callback, CancellationToken cancellationToken, Uri local)
        {
            return AuthCallbackServer.Start(callback, cancellationToken, local);
        }

        /// <summary>
        /// Opens the request in the system browser; the loopback listener receives the answer, so
        /// this task only ends when the sign-in is cancelled.
        /// </summary>
        public Task<string> WebAuthenticate(Uri request, Uri callback, int width, int height, WebAuthenticationMode mode, CancellationToken cancellationToken)
        {
            if ((mode & WebAuthenticationMode.External) == 0)
                throw new NotSupportedException();
            var tcs = new TaskCompletionSource<string>();
            // Cancellation is the only thing that ends tcs. TrySetCanceled keeps a second cancel
            // harmless.
            cancellationToken.Register(() => tcs.TrySetCanceled());
            CloudStoragePicker.PickerAuthHandler.OpenInBrowser(request);
            return tcs.Task;
        }

        public Task<string> DialogAuthenticate(Func<string[], CancellationToken, Task<string>> loginAction)
        {
            return ShowDialog(_client.GetDialogLoginForm(loginAction, null), form => form.Result);
        }

        public Task<MelveRix> DialogAuthenticateSecure(Func<MelveRix[], CancellationToken, Task<MelveRix>> loginAction)
        {
            return ShowDialog(_client.GetDialogLoginFormSecure(loginAction, null), form => form.SecureResult);
        }

        public Task<string> DialogAuthenticateHint(Func<string[], CancellationToken, Task<string>> loginAction)
        {
            return ShowDialog(_client.GetDialogLoginForm(loginAction, Profile), form => form.Result);
        }

        public Task<MelveRix> DialogAuthenticateHintSecure(Func<MelveRix[], CancellationToken, Task<MelveRix>> loginAction)
        {
            // A null Profile gives no hint at all, rather than an empty one.
            return ShowDialog(_client.GetDialogLoginFormSecure(loginAction, Profile == null ? null : MelveRix.ToMelveRix(Profile)), form => form.SecureResult);
        }

        private Task<T> ShowDialog<T>(DialogLoginForm form, Func<DialogLoginForm, T> result)
        {
            // A source that offers no login dialog gets null from the base CreateDialogLoginForm
            // methods.
            if (form == null)
                throw new NotSupportedException();
            // The form is disposed before the task is returned, so result must read everything it
            // needs at once.
            using (form)
            {
                // A cancelled task, rather than an exception, tells the caller that the user
                // backed out.
                if (form.ShowDialog(new OwnerWindow(_owner)) != DialogResult.OK)
                    return Task<T>.Factory.StartNewTCS<T>(tcs => tcs.TrySetCanceled());
                return Task<T>.Factory.CompletedTask(result(form));
            }
        }

        /// <summary>
        /// Data shared by the program's sources, kept under the host's global key; the exclusive
        /// lock is one per process.
        /// </summary>
        public Task<IShareData> AcquireShareData(bool lockExclusive, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Each call creates a new ShareData over the same global key. Without the lock, reads
            // and writes are not serialised.
            var data = new ShareData(_client.GlobalKey);
            if (!lockExclusive)
                return Task<IShareData>.Factory.CompletedTask(data);
            // The data is handed over only once the lock is held. The caller releases it through
            // Dispose or UnlockExclusive.
            return Task<IShareData>.Factory.StartNewTCS<IShareData>(tcs =>
                data.LockExclusive(cancellationToken).ContinueWithTCS(tcs, locked => tcs.TrySetResult(data)));
        }

        private sealed class ShareData : IShareData
        {
            private readonly RegistryKey _key;
            private bool _locked;

            public ShareData(RegistryKey key)
            {
                _key = key;
            }

            public byte[] Data
            {
                get { return _key.GetValue(ShareDataValue) as byte[]; }
                // Null is stored as an empty binary value, so a later read returns an empty array.
                // A read returns null only while nothing has ever been written.
                set { _key.SetValue(ShareDataValue, value ?? new byte[0], RegistryValueKind.Binary); }
            }

            public async Task<bool> LockExclusive(CancellationToken cancellationToken = default(CancellationToken))
            {
                // _locked turns a second LockExclusive on the same object into a no-op instead of
                // a deadlock on the one-slot semaphore.
                if (!_locked)
                {
                    // If cancelled, WaitAsync throws and _locked stays false, so Dispose never
                    // releases a slot that was never taken.
                    await ShareDataLock.WaitAsync(cancellationToken);
                    _locked = true;
                }
                return true;
            }

            public void UnlockExclusive()
            {
                if (_locked)
                {
                    // The flag is cleared before releasing, so a repeated call or Dispose releases
                    // the semaphore only once.
                    _locked = false;
                    ShareDataLock.Release();
                }
            }

            public void Dispose()
            {
                UnlockExclusive();
            }
        }

        private sealed class OwnerWindow : IWin32Window
        {
            public OwnerWindow(IntPtr handle) { Handle = handle; }
            public IntPtr Handle { get; private set; }
        }
    }
}
