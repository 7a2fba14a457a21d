/*
 * The main account's state is split: the refresh token and profile name live in the auth handler,
 * while the access token and its UTC expiry stay in fields. The extra account's tokens live only
 * in fields and never reach the handler. A main sign-in, either silent through Login or through
 * the browser ending in CompleteLogin, must succeed before HttpExecute is used, because renewal
 * needs the stored refresh token. Each request goes through HttpExecute, which renews a token near
 * expiry, builds the request with the current token and retries once after a refusal. Subclasses
 * supply GetAccountInfoInternal, whose e-mail names the profile.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using SecureStringOperations;

namespace RecipientService.OAuth2
{
    /// <summary>
    /// Base of the contact sources that sign in with OAuth2: runs the browser modes of
    /// OAuth2BaseService, exchanges the code for tokens, keeps the refresh token in the auth handler
    /// and sends requests with the access token, renewing it when it runs out or is refused. A second
    /// ("extra") account can sign in beside the main one.
    /// </summary>
    public abstract class OAuth2Service : OAuth2BaseService, IExtraRecipientService
    {
        /// <summary>
        /// Lifetime assumed when the token answer gives none, and how early a token is renewed.
        /// </summary>
        const int DefaultTokenLifetime = 3600;
        const int TokenRenewMargin = 60;

        /// <summary>
        /// The UTC instant when the main access token expires. Logout sets it to MinValue, and the
        /// access token to null, so the next request renews first.
        /// </summary>
        protected DateTime _tokenValidEnd;
        /// <summary>
        /// The extra account's tokens. No expiry is tracked for them, and Logout leaves them
        /// unchanged.
        /// </summary>
        MelveRix _extraAccessToken;
        MelveRix _extraRefreshToken;

        protected OAuth2Service(IAuthHandler authHandler, OAuth2Config config) : base(authHandler, config)
        {
        }

        public MelveRix AccessToken
        {
            get { return _accessToken; }
        }

        /// <summary>
        /// The account hinted to the sign-in page (login_hint); set by the extra login.
        /// </summary>
        public string Email { get; protected set; }

        /// <summary>
        /// A stored refresh token is tried first. Only an UnauthorizedAccessException from the
        /// renewal falls back to the interactive sign-in; any other failure faults the returned
        /// task without prompting.
        /// </summary>
        public Task Login()
        {
            return Task.Factory.StartNewTCS(tcs =>
            {
                var refreshToken = _authHandler.SecureRefreshToken;
                if (refreshToken == null || refreshToken.IsEmpty)
                {
                    // With no refresh token stored, the interactive sign-in runs for the main
                    // account, passing false where ExtraLoginExtension passes true.
                    ShowAuth(tcs, false);
                    return;
                }
                RefreshAccessToken().ContinueWithTCSTask(tcs, task =>
                {
                    if (task.Status == TaskStatus.RanToCompletion)
                        tcs.TrySetResult();
                    else if (task.IsFaulted && task.Exception.InnerException is UnauthorizedAccessException)
                        ShowAuth(tcs, false);
                    else
                        task.TransferToTCS(tcs);
                });
            });
        }

        /// <summary>
        /// Revokes the refresh token where the source offers it; the tokens are forgotten even when
        /// the revocation fails.
        /// </summary>
        public Task Logout()
        {
            return Task.Factory.StartNewTCS(tcs =>
            {
                var refreshToken = _authHandler.SecureRefreshToken;
                // Without a refresh token there is nothing to revoke, so a completed task lets the
                // clearing below run at once.
                Task revoke = (refreshToken == null || refreshToken.IsEmpty)
                    ? Task.Factory.CompletedTask()
                    : RevokeRefreshToken(_config.clientId, _config.secret, refreshToken);
                revoke.ContinueWithTCSTask(tcs, task =>
                {
                    // With the handler's token and profile cleared, the next Login goes straight
                    // to the interactive sign-in.
                    _authHandler.SecureRefreshToken = null;
                    _authHandler.Profile = null;
                    _accessToken = null;
                    _tokenValidEnd = DateTime.MinValue;
                    tcs.TrySetResult();
                });
            });
        }

        /// <summary>
        /// With a refresh token, the extra account signs in silently. Without one, silentMode
        /// faults at once with UnauthorizedAccessException instead of opening the sign-in page;
        /// otherwise the interactive flow runs for the extra account.
        /// </summary>
        public Task ExtraLoginExtension(bool silentMode, string email, MelveRix refreshToken)
        {
            Email = email;
            if (refreshToken != null && !refreshToken.IsEmpty)
            {
                return Task.Factory.StartNewTCS(tcs =>
                    RefreshAuthenticateToken(refreshToken).ContinueWithTCS(tcs, token =>
                    {
                        // The refresh answer may lack a new refresh token, in which case
                        // KeepExtraToken keeps the one passed in.
                        KeepExtraToken(token, refreshToken);
                        tcs.TrySetResult();
                    }));
            }
            if (silentMode)
                return Task.Factory.FaultedTask(new UnauthorizedAccessException());
            return Task.Factory.StartNewTCS(tcs => ShowAuth(tcs, true));
        }

        public virtual Task<AccountInfo> ExtraGetAccountInfo()
        {
            // Uses the extra access token, which stays null until an extra login has succeeded.
            return GetAccountInfoInternal(GetExtraAccessToken());
        }

        public MelveRix GetExtraRefreshToken()
        {
            return _extraRefreshToken;
        }

        public MelveRix GetExtraAccessToken()
        {
            return _extraAccessToken;
        }

        protected abstract Task<AccountInfo> GetAccountInfoInternal(MelveRix accessToken);

        protected virtual Task<OAuth2Token> GetAuthenticateToken(string code, string callback)
        {
            return OAuth2API.GetAuthenticateToken(_config.tokenURL, _config.clientId, _config.secret, code, callback);
        }

        protected virtual Task<OAuth2Token> RefreshAuthenticateToken(MelveRix refreshToken)
        {
            return OAuth2API.RefreshAuthenticateToken(_config.tokenURL, _config.clientId, _config.secret, refreshToken, _config.extraAuthParam);
        }

        protected override Uri GetAuthenticateRequestURL(string authURL, string clientId, string scope, string callbackURL)
        {
            // Asks for an authorization code ("code" response type), which CompleteLoginURLMode
            // later reads back out of the redirect URL.
            return OAuth2API.GetAuthenticateRequestURL(authURL, clientId, scope, "code", callbackURL, GetExtraAuthParam());
        }

        protected override void CompleteLoginURLMode(TaskCompletionSource<VoidTaskResult> tcs, Uri url, string callback, bool isExtraLogin)
        {
            string code = OAuth2API.ParseAuthenticateRedirectURL(url);
            CompleteLogin(tcs, MelveRix.ToMelveRix(code), callback, isExtraLogin);
        }

        /// <summary>
        /// Exchanges the code; the main login then names the handler's profile after the account.
        /// </summary>
        protected override void CompleteLogin(TaskCompletionSource<VoidTaskResult> tcs, MelveRix code, string callbackURL, bool isExtraLogin)
        {
            GetAuthenticateToken(code.ToString(), callbackURL).ContinueWithTCS(tcs, token =>
            {
                // The extra account keeps its tokens only in fields and skips the profile lookup.
                if (isExtraLogin)
                {
                    KeepExtraToken(token, token.refreshToken);
                    tcs.TrySetResult();
                    return;
                }
                KeepToken(token);
                // The profile lookup uses the access token just kept, and Profile is set to the
                // account's e-mail only after that lookup succeeds.
                GetAccountInfoInternal(_accessToken).ContinueWithTCS(tcs, info =>
                {
                    _authHandler.Profile = info.email;
                    tcs.TrySetResult();
                });
            });
        }

        void KeepToken(OAuth2Token token)
        {
            _accessToken = token.accessToken;
            // Example: an expiresIn of 0 or less gives 3600 seconds, 7200 gives 7200, and any
            // value above 31,536,000 (one year) is cut to one year.
            _tokenValidEnd = DateTime.UtcNow.AddSeconds(token.expiresIn > 0 ? Math.Min(token.expiresIn, 365 * 24 * 3600) : DefaultTokenLifetime);
            // A renewal answer without a refresh token leaves the stored one in place.
            if (token.refreshToken != null && !token.refreshToken.IsEmpty)
                _authHandler.SecureRefreshToken = token.refreshToken;
        }

        void KeepExtraToken(OAuth2Token token, MelveRix refreshToken)
        {
            _extraAccessToken = token.accessToken;
            _extraRefreshToken = (token.refreshToken != null && !token.refreshToken.IsEmpty) ? token.refreshToken : refreshToken;
        }

        /// <summary>
        /// Gets a new access token for the kept refresh token; without one the task faults with
        /// UnauthorizedAccessException.
        /// </summary>
        protected Task RefreshAccessToken()
        {
            return Task.Factory.StartNewTCS(tcs =>
            {
                var refreshToken = _authHandler.SecureRefreshToken;
                if (refreshToken == null || refreshToken.IsEmpty)
                    throw new UnauthorizedAccessException();
                RefreshAuthenticateToken(refreshToken).ContinueWithTCS(tcs, token =>
                {
                    KeepToken(token);
                    tcs.TrySetResult();
                });
            });
        }

        Task EnsureAccessToken()
        {
            // Example: with a token valid until 12:00:00 UTC and the 60-second margin, a request
            // at 11:58:30 uses the token as it is, while one at 11:59:30 renews first. A null
            // token is always renewed.
            if (_accessToken != null && DateTime.UtcNow < _tokenValidEnd.AddSeconds(-TokenRenewMargin))
                return Task.Factory.CompletedTask();
            return RefreshAccessToken();
        }

        /// <summary>
        /// Runs action with a request to url that carries the access token; when the source
        /// refuses the token, it is renewed and action runs once more.
        /// </summary>
        public Task<T> HttpExecute<T>(string url, Action<TaskCompletionSource<T>, HttpWebRequest> action)
        {
            return Task<T>.Factory.StartNewTCS(tcs =>
            {
                EnsureAccessToken().ContinueWithTCS(tcs, () =>
                {
                    // Each attempt gets its own completion source, so the first failure can be
                    // inspected before any retry instead of reaching the caller's tcs.
                    var first = new TaskCompletionSource<T>();
                    RunRequest(url, action, first);
                    first.Task.ContinueWithTCSTask(tcs, task =>
                    {
                        // Only one retry is made: after renewal, the second attempt's outcome,
                        // success or failure, goes straight to the caller.
                        if (task.IsFaulted && IsUnauthorized(task.Exception.InnerException))
                        {
                            RefreshAccessToken().ContinueWithTCS(tcs, () =>
                            {
                                var second = new TaskCompletionSource<T>();
                                RunRequest(url, action, second);
                                second.Task.TransferToTCS(tcs);
                            });
                        }
                        else
                            task.TransferToTCS(tcs);
                    });
                });
            });
        }

        /// <summary>
        /// A refusal is an UnauthorizedAccessException or a WebException whose HTTP response has
        /// status 401. A 403, or a WebException with no response, does not trigger renewal.
        /// </summary>
        static bool IsUnauthorized(Exception exception)
        {
            var response = (exception as WebException)?.Response as HttpWebResponse;
            return exception is UnauthorizedAccessException || (response != null && response.StatusCode == HttpStatusCode.Unauthorized);
        }

        /// <summary>
        /// The request is built with the access token current at call time, so the retry uses the
        /// renewed one. Exceptions thrown while building the request or inside action fault this
        /// attempt's tcs instead of escaping.
        /// </summary>
        void RunRequest<T>(string url, Action<TaskCompletionSource<T>, HttpWebRequest> action, TaskCompletionSource<T> tcs)
        {
            try
            {
                action(tcs, OAuth2API.CreateHttp(new Uri(url), _accessToken));
            }
            catch (Exception ex)
            {
                tcs.TrySetException(ex);
            }
        }
    }
}
