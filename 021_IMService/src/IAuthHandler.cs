using SecureStringOperations;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Reflection;

namespace IMService
{
    /// <summary>
    /// Defines methods for authenticating a user.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = false)]
    public interface IAuthHandler
    {
        /// <summary>
        /// The WebAuthenticationMode flags this handler can use.
        /// </summary>
        WebAuthenticationMode SupportedWebAuthenticationMode { get; }

        /// <summary>
        /// Runs a web server to retrieve the refresh token from the request query in background.
        /// For service providers that support the loopback method.
        /// </summary>
        /// <param name="callback">The request URI.</param>
        /// <param name="cancellationToken">A cancellation token used to end the background running web server.</param>
        /// <param name="local">A handle to return the local provided callback endpoint.</param>
        /// <returns>A task that returns the refresh token when fullfilled.</returns>
        /// <exception cref="System.ArgumentNullException" />
        /// <exception cref="System.ArgumentException" />
        /// <exception cref="System.Net.WebException" />
        /// <exception cref="System.Threading.Tasks.TaskCanceledException" />
        /// <exception cref="System.OperationCanceledException" />
        /// <exception cref="System.IO.IOException" />
        /// <exception cref="System.TimeoutException" />
        Task<MelveRix> RunLocalCallbackServer(Uri callback, CancellationToken cancellationToken, out Uri local);

        /// <summary>
        /// Runs a web server to retrieve the refresh token from the request query in background.
        /// For service providers that support the loopback method.
        /// </summary>
        /// <param name="callback">The request URI.</param>
        /// <param name="cancellationToken">A cancellation token used to end the background running web server.</param>
        /// <param name="local">A handle to return the local provided callback endpoint.</param>
        /// <param name="localPort">The new host port for the client callback.</param>
        /// <returns>A task that returns the refresh token when fullfilled.</returns>
        /// <exception cref="System.ArgumentNullException" />
        /// <exception cref="System.ArgumentException" />
        /// <exception cref="System.Net.WebException" />
        /// <exception cref="System.Threading.Tasks.TaskCanceledException" />
        /// <exception cref="System.OperationCanceledException" />
        /// <exception cref="System.IO.IOException" />
        /// <exception cref="System.TimeoutException" />
        Task<MelveRix> RunLocalCallbackServer(Uri callback, CancellationToken cancellationToken, out Uri local, int localPort);

        /// <summary>
        /// Runs a web server to retrieve the refresh token from the request query in background.
        /// For service providers that support the loopback method.
        /// </summary>
        /// <param name="callback">The request URI.</param>
        /// <param name="cancellationToken">A cancellation token used to end the background running web server.</param>
        /// <param name="local">A handle to return the local provided callback endpoint.</param>
        /// <returns>A task that returns the refresh token when fullfilled.</returns>
        /// <exception cref="System.ArgumentNullException" />
        /// <exception cref="System.ArgumentException" />
        /// <exception cref="System.Net.WebException" />
        /// <exception cref="System.Threading.Tasks.TaskCanceledException" />
        /// <exception cref="System.OperationCanceledException" />
        /// <exception cref="System.IO.IOException" />
        /// <exception cref="System.TimeoutException" />
        Task<MelveRix> RunLocalCallbackServer(Uri callback, CancellationToken cancellationToken, Uri local);

        /// <summary>
        /// Runs a web server to retrieve the refresh token from the request query in background.
        /// For service providers that support the loopback method.
        /// </summary>
        /// <param name="localCallback">The request URI.</param>
        /// <param name="webCallback">The web service callback URI.</param>
        /// <param name="cancellationToken">A cancellation token used to end the background running web server.</param>
        /// <returns>A task that returns the refresh token when fullfilled.</returns>
        /// <exception cref="System.ArgumentNullException" />
        /// <exception cref="System.ArgumentException" />
        /// <exception cref="System.Net.WebException" />
        /// <exception cref="System.Threading.Tasks.TaskCanceledException" />
        /// <exception cref="System.OperationCanceledException" />
        /// <exception cref="System.IO.IOException" />
        /// <exception cref="System.TimeoutException" />
        Task<MelveRix> RunLocalCallbackServer(Uri localCallback, Uri webCallback, CancellationToken cancellationToken);


        /// <summary>
        /// Authenticate via a designated web browser user interface and listen to the response to the provided callback URI.
        /// </summary>
        /// <param name="request">The authentication request URI.</param>
        /// <param name="callback">The callback URI to listen for the authentication response.</param>
        /// <param name="width">Width of the request dialog in pixels.</param>
        /// <param name="height">Height of the request dialog in pixels.</param>
        /// <param name="mode">Indicates which mode shall be used.</param>
        /// <param name="cancellationToken">A cancellation token used to end the auth flow.</param>
        /// <returns>A task that returns the received token when fullfilled.</returns>
        /// <exception cref="System.ArgumentNullException" />
        /// <exception cref="System.ArgumentException" />
        /// <exception cref="System.Net.WebException" />
        /// <exception cref="System.OperationCanceledException" />
        /// <exception cref="System.InvalidOperationException" />
        Task<MelveRix> WebAuthenticate(Uri request, Uri callback, int width, int height, WebAuthenticationMode mode, CancellationToken cancellationToken);

        
        
        /// <summary>
        /// Lets the caller run its own sign-in step and returns the token it produces. The handler
        /// supplies the string array, and the token can be used to cancel the step.
        /// </summary>
        Task<MelveRix> DialogAuthenticate(Func<string[], CancellationToken, Task<MelveRix>> loginAction);

        /// <summary>
        /// Stores or retrieves the last refresh token used.
        /// </summary>
        MelveRix RefreshToken { get; set; }

        /// <summary>
        /// Stores or retrieves the last profile picture used.
        /// </summary>
        string Profile { get; set; }

        /// <summary>
        /// Stores or retrieves the last nickname used.
        /// </summary>
        string Nickname { get; set; }

        /// <summary>
        /// Stores or retrieves the last short id used.
        /// </summary>
        string AuthId { get; set; }
    }
}
