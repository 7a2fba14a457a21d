using System;
using System.Threading;
using System.Threading.Tasks;
using SecureStringOperations;

namespace CloudStorageService
{
    /// <summary>
    /// Hosts authentication UI and keeps per-account state; services call into it for dialogs, web
    /// flows and token storage. The picker (or the host) implements it for each account.
    /// </summary>
    public interface IAuthHandler
    {
        WebAuthenticationMode SupportedWebAuthenticationMode { get; }

        /// <summary>
        /// Overloads pick the local callback address themselves, use a given port, or use a given
        /// URI. The task ends with the address the browser was sent back to.
        /// </summary>
        Task<string> RunLocalCallbackServer(Uri callback, CancellationToken cancellationToken, out Uri local);

        Task<string> RunLocalCallbackServer(Uri callback, CancellationToken cancellationToken, out Uri local, int localPort);

        Task<string> RunLocalCallbackServer(Uri callback, CancellationToken cancellationToken, Uri local);

        /// <summary>
        /// Shows the request page; the task ends with the callback address (or the page title in
        /// EmbedTitle mode) once the service sends the browser back.
        /// </summary>
        Task<string> WebAuthenticate(Uri request, Uri callback, int width, int height, WebAuthenticationMode mode, CancellationToken cancellationToken);

        Task<string> DialogAuthenticate(Func<string[], CancellationToken, Task<string>> loginAction);

        /// <summary>
        /// The dialog's values go to loginAction, and its result becomes the task result.
        /// </summary>
        Task<MelveRix> DialogAuthenticateSecure(Func<MelveRix[], CancellationToken, Task<MelveRix>> loginAction);

        Task<string> DialogAuthenticateHint(Func<string[], CancellationToken, Task<string>> loginAction);

        Task<MelveRix> DialogAuthenticateHintSecure(Func<MelveRix[], CancellationToken, Task<MelveRix>> loginAction);

        string Profile { get; set; }

        string RefreshToken { get; set; }

        /// <summary>
        /// The protected form of the stored token.
        /// </summary>
        MelveRix SecureRefreshToken { get; set; }

        /// <summary>
        /// Shared data that may be taken under an exclusive lock; dispose it when done.
        /// </summary>
        Task<IShareData> AcquireShareData(bool lockExclusive, CancellationToken cancellationToken = default(CancellationToken));
    }

    public interface IShareData : IDisposable
    {
        byte[] Data { get; set; }

        Task<bool> LockExclusive(CancellationToken cancellationToken = default(CancellationToken));

        void UnlockExclusive();
    }
}
