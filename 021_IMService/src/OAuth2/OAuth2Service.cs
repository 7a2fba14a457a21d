using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using SecureStringOperations;

namespace IMService.OAuth2
{
    /// <summary>
    /// Base of the IM services that sign in with OAuth2. The refresh token is kept by the auth
    /// handler (the client stores it per profile); the access token lives here and is renewed
    /// before a request when it has run out. Validity is counted in Environment.TickCount
    /// milliseconds.
    /// </summary>
    internal abstract class OAuth2Service
    {
        protected readonly IAuthHandler _authHandler;
        protected readonly OAuth2Config _config;
        protected MelveRix _accessToken;
        protected int _tokenValidStart;
        protected int _tokenValidEnd;

        protected OAuth2Service(IAuthHandler handler, OAuth2Config config)
        {
            _authHandler = handler;
            _config = config;
        }

        /// <summary>
        /// Revokes a refresh token at the service; set by the factory for services that offer it.
        /// </summary>
        public Func<string, Task> RevokeRefreshToken { get; set; }

        public MelveRix AccessToken
        {
            get { return _accessToken; }
        }

        public MelveRix RefreshToken
        {
            get { return _authHandler.RefreshToken; }
            set { _authHandler.RefreshToken = value; }
        }

        /// <summary>
        /// With a kept refresh token the access token is renewed without a browser; when the
        /// service refuses it, the browser sign-in runs.
        /// </summary>
        public virtual Task Login()
        {
            return Task.Factory.StartNewTCS(tcs =>
            {
                var refreshToken = RefreshToken;
                if (refreshToken == null || refreshToken.IsEmpty)
                {
                    ShowAuth(tcs);
                    return;
                }
                RefreshAuthenticateToken(refreshToken).ContinueWithTCSTask(tcs, task =>
                {
                    if (task.Status == TaskStatus.RanToCompletion)
                    {
                        KeepToken(task.Result);
                        tcs.TrySetResult();
                    }
                    else if (task.IsFaulted && task.Exception.InnerException is UnauthorizedAccessException)
                    {
                        ShowAuth(tcs);
                    }
                    else
                    {
                        task.TransferToTCS(tcs);
                    }
                });
            });
        }

        /// <summary>
        /// Renews the access token from the kept refresh token; never shows UI.
        /// </summary>
        public virtual Task LoginSilent()
        {
            var refreshToken = RefreshToken;
            if (refreshToken == null || refreshToken.IsEmpty)
            {
                return Task.Factory.FaultedTask(new UnauthorizedAccessException());
            }
            return Task.Factory.StartNewTCS(tcs =>
            {
                RefreshAuthenticateToken(refreshToken).ContinueWithTCS(tcs, token =>
                {
                    KeepToken(token);
                    tcs.TrySetResult();
                });
            });
        }

        /// <summary>
        /// Revokes the refresh token where the service offers it, then forgets both tokens, also
        /// when the revocation fails.
        /// </summary>
        public virtual Task Logout()
        {
            return Task.Factory.StartNewTCS(tcs =>
            {
                var refreshToken = RefreshToken;
                Task revoke = (RevokeRefreshToken == null || refreshToken == null || refreshToken.IsEmpty)
                    ? Task.Factory.CompletedTask()
                    : RevokeRefreshToken(refreshToken.ToString());
                revoke.ContinueWith(task =>
                {
                    RefreshToken = null;
                    _accessToken = null;
                    _tokenValidStart = _tokenValidEnd = 0;
                    tcs.TrySetResult();
                }, TaskContinuationOptions.ExecuteSynchronously);
            });
        }

        /// <summary>
        /// Runs the browser sign-in. An external browser sends the code back to a local callback
        /// server (on the config's port when it has one); otherwise the handler's own web view
        /// shows the page and reports the address (or, in title mode, the title) it ends on.
        /// </summary>
        protected void ShowAuth(TaskCompletionSource<VoidTaskResult> tcs)
        {
            var cancellation = CancellationToken.None;
            var modes = _authHandler.SupportedWebAuthenticationMode;
            if (_config.external && (modes & WebAuthenticationMode.LocalCallback) != 0)
            {
                Uri local;
                var callback = new Uri(_config.localURL ?? _config.callbackURL);
                // The callback server stops when the browser could not be shown.
                var serverCancellation = new CancellationTokenSource();
                Task<MelveRix> server = _config.localPort > 0
                    ? _authHandler.RunLocalCallbackServer(callback, serverCancellation.Token, out local, _config.localPort)
                    : _authHandler.RunLocalCallbackServer(callback, serverCancellation.Token, out local);
                string localCallback = local.ToString();
                var browser = Task<MelveRix>.Factory.StartNewTCS(browserTcs =>
                    _authHandler.WebAuthenticate(EndPoints.Resolve(GetAuthenticateRequestURL(localCallback)), local, _config.width, _config.height,
                        WebAuthenticationMode.External | WebAuthenticationMode.LocalCallback, cancellation).TransferToTCS(browserTcs));
                browser.ContinueWith(task => serverCancellation.Cancel(), TaskContinuationOptions.NotOnRanToCompletion);
                browser.ContinueWithTCS(tcs, ignored =>
                    {
                        server.ContinueWithTCS(tcs, url =>
                        {
                            string code = OAuth2API.ParseAuthenticateRedirectURL(new Uri(url.ToString()));
                            CompleteLogin(tcs, code, localCallback);
                        });
                    });
                return;
            }

            var mode = (modes & WebAuthenticationMode.EmbedTitle) != 0 && _config.oobURL != null
                ? WebAuthenticationMode.EmbedTitle : WebAuthenticationMode.EmbedURL;
            if (_config.silent && (modes & WebAuthenticationMode.Silent) != 0)
                mode |= WebAuthenticationMode.Silent;
            string callbackURL = mode.HasFlag(WebAuthenticationMode.EmbedTitle) ? OAuth2Config.OOB : _config.callbackURL;
            _authHandler.WebAuthenticate(EndPoints.Resolve(GetAuthenticateRequestURL(callbackURL)), new Uri(mode.HasFlag(WebAuthenticationMode.EmbedTitle) ? _config.oobURL : _config.callbackURL),
                _config.width, _config.height, mode, cancellation)
                .ContinueWithTCS(tcs, result =>
                {
                    string code = mode.HasFlag(WebAuthenticationMode.EmbedTitle)
                        ? OAuth2API.ParseAuthenticateRedirectTitle(result.ToString())
                        : OAuth2API.ParseAuthenticateRedirectURL(new Uri(result.ToString()));
                    CompleteLogin(tcs, code, callbackURL);
                });
        }

        /// <summary>
        /// Exchanges the code for the tokens and keeps them.
        /// </summary>
        protected virtual void CompleteLogin(TaskCompletionSource<VoidTaskResult> tcs, string code, string callback)
        {
            GetAuthenticateToken(code, callback).ContinueWithTCS(tcs, token =>
            {
                KeepToken(token);
                tcs.TrySetResult();
            });
        }

        protected virtual Task<OAuth2Token> GetAuthenticateToken(string code, string callback)
        {
            return OAuth2API.GetAuthenticateToken(_config.tokenURL, _config.clientId, _config.secret, code, callback);
        }

        protected virtual Task<OAuth2Token> RefreshAuthenticateToken(MelveRix refreshToken)
        {
            return OAuth2API.RefreshAuthenticateToken(_config.tokenURL, _config.clientId, _config.secret, refreshToken);
        }

        protected virtual Uri GetAuthenticateRequestURL(string localCallback)
        {
            return OAuth2API.GetAuthenticateRequestURL(_config.authURL, _config.clientId, _config.scope, localCallback, _config.extraAuthParam);
        }

        /// <summary>
        /// Keeps the access token and its validity (one minute short of expires_in; a lifetime
        /// beyond what TickCount can count is cut to a day), and the refresh token when one came.
        /// </summary>
        void KeepToken(OAuth2Token token)
        {
            _accessToken = token.accessToken;
            _tokenValidStart = Environment.TickCount;
            long lifetime = Math.Min(Math.Max(token.expiresIn - 60L, 0L), 86400L);
            _tokenValidEnd = unchecked(_tokenValidStart + (int)(lifetime * 1000));
            if (token.refreshToken != null && !token.refreshToken.IsEmpty)
            {
                RefreshToken = token.refreshToken;
            }
        }

        bool IsAccessTokenValid
        {
            get { return _accessToken != null && !_accessToken.IsEmpty && unchecked(Environment.TickCount - _tokenValidEnd) < 0; }
        }

        /// <summary>
        /// A request to url carrying the access token, renewed first when it has run out.
        /// </summary>
        public Task<HttpWebRequest> CreateHttp(string url)
        {
            if (IsAccessTokenValid)
            {
                return Task<HttpWebRequest>.Factory.CompletedTask(OAuth2API.CreateHttp(new Uri(url), _accessToken));
            }
            return Task<HttpWebRequest>.Factory.StartNewTCS(tcs =>
            {
                LoginSilent().ContinueWithTCS(tcs, () =>
                {
                    tcs.TrySetResult(OAuth2API.CreateHttp(new Uri(url), _accessToken));
                });
            });
        }
    }
}
