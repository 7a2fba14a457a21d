/*
 * Sets out what an authentication host must offer: web sign-in in one or more modes, a local
 * callback server, dialog prompts that run a caller-supplied login action, and storage of the
 * profile and refresh token. Secure variants pass MelveRix values where the plain ones pass
 * strings. Shared data comes from AcquireShareData, can be locked exclusively, and is released
 * through Dispose.
 */
using System;
using System.Threading.Tasks;
using System.Threading;

namespace RecipientService
{
    public interface IAuthHandler
    {
        WebAuthenticationMode SupportedWebAuthenticationMode { get; }
        
        /// <summary>
        /// Two overloads report the local address through out, and one of them lets the caller fix
        /// its port; the third takes a local Uri given by the caller.
        /// </summary>
        Task<string> RunLocalCallbackServer(Uri callback, CancellationToken cancellationToken, out Uri local);
        
        Task<string> RunLocalCallbackServer(Uri callback, CancellationToken cancellationToken, out Uri local, int localPort);
        
        Task<string> RunLocalCallbackServer(Uri callback, CancellationToken cancellationToken, Uri local);

        Task<string> WebAuthenticate(Uri request, Uri callback, int width, int height, WebAuthenticationMode mode, CancellationToken cancellationToken);
        
        Task<string> DialogAuthenticate(Func<string[], CancellationToken, Task<string>> loginAction);
        
        Task<SecureStringOperations.MelveRix> DialogAuthenticateSecure(Func<SecureStringOperations.MelveRix[], CancellationToken, Task<SecureStringOperations.MelveRix>> loginAction);

        Task<string> DialogAuthenticateHint(Func<string[], CancellationToken, Task<string>> loginAction);

        Task<SecureStringOperations.MelveRix> DialogAuthenticateHintSecure(Func<SecureStringOperations.MelveRix[], CancellationToken, Task<SecureStringOperations.MelveRix>> loginAction);

        string Profile { get; set; }
        
        string RefreshToken { get; set; }
        
        SecureStringOperations.MelveRix SecureRefreshToken { get; set; }

        Task<IShareData> AcquireShareData(bool lockExclusive, CancellationToken cancellationToken = default);
    }

    public interface IShareData : IDisposable
    {
        byte[] Data { get; set; }

        Task<bool> LockExclusive(CancellationToken cancellationToken = default);

        void UnlockExclusive();
    }

    /// <summary>
    /// Each member is its own bit, so modes combine; for example, EmbedURL | EmbedTitle gives 3.
    /// </summary>
    [Flags]
    public enum WebAuthenticationMode
    {
        EmbedURL = 1 << 0,
        EmbedTitle = 1 << 1,
        External = 1 << 2,
        LocalCallback = 1 << 3,
        Silent = 1 << 4,
    }
}
