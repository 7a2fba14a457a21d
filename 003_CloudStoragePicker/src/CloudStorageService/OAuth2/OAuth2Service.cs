using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using RecipientService.OAuth2;
using SecureStringOperations;

namespace CloudStorageService.OAuth2
{
    /// <summary>
    /// Base of the cloud services that sign in with OAuth2. Sign-in runs the browser modes of
    /// OAuth2BaseService, exchanges the code at the token address and keeps the refresh token in
    /// the auth handler; requests carry the access token and renew it when it runs out or is refused.
    /// </summary>
    public abstract class OAuth2Service : OAuth2BaseService
    {
        /// <summary>
        /// Seconds (Unix time) between which the access token is valid.
        /// </summary>
        protected int _tokenValidStart;
        protected int _tokenValidEnd;

        /// <summary>
        /// Lifetime assumed when the token answer gives none.
        /// </summary>
        const int DefaultTokenLifetime = 3600;

        /// <summary>
        /// A token this close to its end is renewed before use.
        /// </summary>
        const int TokenRenewMargin = 60;

        protected OAuth2Service(IAuthHandler authHandler, RecipientService.OAuth2.OAuth2Config config) : base(authHandler, config)
        {
        }

        public MelveRix SecureRefreshToken
        {
            get { return _authHandler.SecureRefreshToken; }
            set { _authHandler.SecureRefreshToken = value; }
        }

        protected static int Now
        {
            get { return (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds(); }
        }

        /// <summary>
        /// With a kept refresh token the access token is renewed without a browser; a refused
        /// refresh token is dropped and the browser sign-in runs.
        /// </summary>
        public Task Login()
        {
            return Task.Factory.StartNewTCS(tcs =>
            {
                var refreshToken = SecureRefreshToken;
                if (refreshToken == null || refreshToken.IsEmpty)
                {
                    ShowAuth(tcs, false);
                    return;
                }
                RefreshAccessToken().ContinueWithTCSTask(tcs, task =>
                {
                    if (task.Status == TaskStatus.RanToCompletion)
                        tcs.TrySetResult();
                    else if (task.IsFaulted && task.Exception.InnerException is UnauthorizedAccessException)
                    {
                        SecureRefreshToken = null;
                        ShowAuth(tcs, false);
                    }
                    else
                        task.TransferToTCS(tcs);
                });
            });
        }

        /// <summary>
        /// Revokes the refresh token where the service offers it, then forgets the tokens; the
        /// tokens are forgotten even when the revocation fails.
        /// </summary>
        public Task Logout()
        {
            return Task.Factory.StartNewTCS(tcs =>
            {
                var refreshToken = SecureRefreshToken;
                Task revoke = (refreshToken == null || refreshToken.IsEmpty)
                    ? Task.Factory.CompletedTask()
                    : RevokeRefreshToken(_config.clientId, _config.secret, refreshToken);
                revoke.ContinueWithTCSTask(tcs, task =>
                {
                    SecureRefreshToken = null;
                    _accessToken = null;
                    _tokenValidStart = _tokenValidEnd = 0;
                    tcs.TrySetResult();
                });
            });
        }

        protected override Uri GetAuthenticateRequestURL(string authURL, string clientId, string scope, string callbackURL)
        {
            return OAuth2API.GetAuthenticateRequestURL(authURL, clientId, scope, "code", callbackURL, GetExtraAuthParam());
        }

        protected override void CompleteLoginURLMode(TaskCompletionSource<VoidTaskResult> tcs, Uri url, string callback, bool isExtraLogin)
        {
            CompleteLoginURLMode(tcs, url, callback);
        }

        /// <summary>
        /// Reads the code from the address the browser was sent back to and exchanges it.
        /// </summary>
        protected virtual void CompleteLoginURLMode(TaskCompletionSource<VoidTaskResult> tcs, Uri url, string callback)
        {
            string code = OAuth2API.ParseAuthenticateRedirectURL(url);
            CompleteLogin(tcs, MelveRix.ToMelveRix(code), callback, false);
        }

        protected override void CompleteLogin(TaskCompletionSource<VoidTaskResult> tcs, MelveRix code, string callbackURL, bool isExtraLogin)
        {
            OAuth2API.GetAuthenticateToken(_config.tokenURL, _config.clientId, _config.secret, code.ToString(), callbackURL)
                .ContinueWithTCS(tcs, token =>
                {
                    KeepToken(token);
                    tcs.TrySetResult();
                });
        }

        void KeepToken(OAuth2Token token)
        {
            _accessToken = token.accessToken;
            _tokenValidStart = Now;
            _tokenValidEnd = _tokenValidStart + (token.expiresIn > 0 ? token.expiresIn : DefaultTokenLifetime);
            if (token.refreshToken != null && !token.refreshToken.IsEmpty)
                SecureRefreshToken = token.refreshToken;
        }

        /// <summary>
        /// Gets a new access token for the kept refresh token. Without one the task faults with
        /// UnauthorizedAccessException.
        /// </summary>
        protected Task RefreshAccessToken()
        {
            return Task.Factory.StartNewTCS(tcs =>
            {
                var refreshToken = SecureRefreshToken;
                if (refreshToken == null || refreshToken.IsEmpty)
                    throw new UnauthorizedAccessException();
                OAuth2API.RefreshAuthenticateToken(_config.tokenURL, _config.clientId, _config.secret, refreshToken, string.Empty)
                    .ContinueWithTCS(tcs, token =>
                    {
                        KeepToken(token);
                        tcs.TrySetResult();
                    });
            });
        }

        Task EnsureAccessToken()
        {
            if (_accessToken != null && Now < _tokenValidEnd - TokenRenewMargin)
                return Task.Factory.CompletedTask();
            return RefreshAccessToken();
        }

        /// <summary>
        /// Runs action with a request to url that carries the access token. When the service
        /// refuses the token, it is renewed and action runs once more with a new request.
        /// </summary>
        public Task<T> HttpExecute<T>(string url, Action<TaskCompletionSource<T>, HttpWebRequest> action)
        {
            return Execute<T, HttpWebRequest>(url, req => req, action);
        }

        /// <summary>
        /// Like HttpExecute, with the download carried out by the host's downloader.
        /// </summary>
        public Task<T> ExternalDownloaderExecute<T>(string url, Action<TaskCompletionSource<T>, IExternalDownloader> action)
        {
            return Execute<T, IExternalDownloader>(url, ExternalManager.ExternalTransfer.CreateExternalDownloader, action);
        }

        /// <summary>
        /// Like HttpExecute, with the upload carried out by the host's uploader.
        /// </summary>
        public Task<T> ExternalUploaderExecute<T>(string url, Action<TaskCompletionSource<T>, IExternalUploader> action)
        {
            return Execute<T, IExternalUploader>(url, ExternalManager.ExternalTransfer.CreateExternalUploader, action);
        }

        Task<T> Execute<T, TReq>(string url, Func<HttpWebRequest, TReq> create, Action<TaskCompletionSource<T>, TReq> action)
        {
            return Task<T>.Factory.StartNewTCS(tcs =>
            {
                EnsureAccessToken().ContinueWithTCS(tcs, () =>
                {
                    var first = new TaskCompletionSource<T>();
                    RunRequest(url, create, action, first);
                    first.Task.ContinueWithTCSTask(tcs, task =>
                    {
                        if (task.IsFaulted && task.Exception.InnerException is UnauthorizedAccessException)
                        {
                            RefreshAccessToken().ContinueWithTCS(tcs, () =>
                            {
                                var second = new TaskCompletionSource<T>();
                                RunRequest(url, create, action, second);
                                second.Task.TransferToTCS(tcs);
                            });
                        }
                        else
                            task.TransferToTCS(tcs);
                    });
                });
            });
        }

        void RunRequest<T, TReq>(string url, Func<HttpWebRequest, TReq> create, Action<TaskCompletionSource<T>, TReq> action, TaskCompletionSource<T> tcs)
        {
            try
            {
                var req = OAuth2API.CreateHttp(new Uri(url), _accessToken);
                req.Timeout = HttpWebRequestExtension.DefaultTimeout;
                req.ReadWriteTimeout = HttpWebRequestExtension.DefaultTimeout;
                action(tcs, create(req));
            }
            catch (Exception ex)
            {
                tcs.TrySetException(ex);
            }
        }
    }
}
