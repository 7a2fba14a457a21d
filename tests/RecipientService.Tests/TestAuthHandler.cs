/*
 * Lets the contact clients sign in with no user. RunLocalCallbackServer creates a pending task and
 * keeps it in _local. WebAuthenticate then sends the authorization request itself, takes the
 * redirect's Location header (or AuthorizationAnswer), and completes that task. So
 * RunLocalCallbackServer has to be called before WebAuthenticate. StandInFixture gives each test
 * class one ContactsServer with two seeded people and disposes it when the class is done.
 */
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using CloudStorageService;
using ContactsStandIn;
using SecureStringOperations;

namespace RecipientService.Tests
{
    /// <summary>
    /// Plays the program's part in sign-in: the browser follows the source's answer to the
    /// authorization request and hands the redirect to the local callback; tokens stay in memory.
    /// </summary>
    class TestAuthHandler : IAuthHandler
    {
        /// <summary>
        /// Replaced on every RunLocalCallbackServer call, so WebAuthenticate completes only the
        /// most recent one. It is null until the first call.
        /// </summary>
        TaskCompletionSource<string> _local;

        public string AuthorizationAnswer;   // replaces the source's redirect when set (e.g. a refusal)

        /// <summary>
        /// WebAuthenticate ignores its mode argument, so either flag leads to the same
        /// request-and-redirect path.
        /// </summary>
        public WebAuthenticationMode SupportedWebAuthenticationMode => WebAuthenticationMode.External | WebAuthenticationMode.LocalCallback;
        public string Profile { get; set; }
        public string RefreshToken { get; set; }
        public MelveRix SecureRefreshToken { get; set; }

        public Task<string> RunLocalCallbackServer(Uri callback, CancellationToken cancellationToken, out Uri local)
        {
            // The assignment expression sets the out parameter and passes that same Uri on. The
            // caller gets exactly the address the third overload receives.
            return RunLocalCallbackServer(callback, cancellationToken, local = new Uri("http://localhost:50123/Home/Authorize/Callback"));
        }

        public Task<string> RunLocalCallbackServer(Uri callback, CancellationToken cancellationToken, out Uri local, int localPort)
        {
            // Builds the same callback path on the port the caller asks for.
            return RunLocalCallbackServer(callback, cancellationToken, local = new Uri("http://localhost:" + localPort + "/Home/Authorize/Callback"));
        }

        /// <summary>
        /// Neither callback nor local is used. Only a fresh completion source is created, and its
        /// task stands for the browser's return.
        /// </summary>
        public Task<string> RunLocalCallbackServer(Uri callback, CancellationToken cancellationToken, Uri local)
        {
            _local = new TaskCompletionSource<string>();
            return _local.Task;
        }

        public Task<string> WebAuthenticate(Uri request, Uri callback, int width, int height, WebAuthenticationMode mode, CancellationToken cancellationToken)
        {
            var req = (HttpWebRequest)WebRequest.Create(request);
            // Turning off redirects keeps the answer's Location header readable instead of having
            // it followed.
            req.AllowAutoRedirect = false;
            using (var response = (HttpWebResponse)req.GetResponse())
                _local.TrySetResult(AuthorizationAnswer ?? response.Headers["Location"]);
            // The answer travels through the _local task, so the task returned here is left
            // pending.
            return new TaskCompletionSource<string>().Task;
        }

        /// <summary>
        /// These members throw, so a client that takes a dialog or share-data path fails the test.
        /// </summary>
        public Task<string> DialogAuthenticate(Func<string[], CancellationToken, Task<string>> loginAction) => throw new NotSupportedException();
        public Task<MelveRix> DialogAuthenticateSecure(Func<MelveRix[], CancellationToken, Task<MelveRix>> loginAction) => throw new NotSupportedException();
        public Task<string> DialogAuthenticateHint(Func<string[], CancellationToken, Task<string>> loginAction) => throw new NotSupportedException();
        public Task<MelveRix> DialogAuthenticateHintSecure(Func<MelveRix[], CancellationToken, Task<MelveRix>> loginAction) => throw new NotSupportedException();
        public Task<IShareData> AcquireShareData(bool lockExclusive, CancellationToken cancellationToken = default(CancellationToken)) => throw new NotSupportedException();
    }

    public class StandInFixture : IDisposable
    {
        /// <summary>
        /// Created when the fixture is constructed, before its constructor body runs, and shared by
        /// every test in the class.
        /// </summary>
        public readonly ContactsServer Server = new ContactsServer();

        public StandInFixture()
        {
            Server.SetEnvironment();
            Server.People.Add(new Person { Id = "p1", First = "Ann", Last = "Lee", Email = "ann@acme.com", Company = "Acme", Phone = "555-1" });
            Server.People.Add(new Person { Id = "p2", First = "Bob", Last = "Stone", Email = "bob@globex.com", Company = "Globex", Phone = "555-2" });
        }

        /// <summary>
        /// Disposing the fixture disposes the server when the class's tests end.
        /// </summary>
        public void Dispose() => Server.Dispose();
    }
}
