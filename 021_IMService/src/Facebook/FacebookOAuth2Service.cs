/*
 * Signs in to Facebook over OAuth2 and keeps the access token and its expiry window in fields
 * inherited from OAuth2Service. Login first tries a stored refresh token and falls back to the
 * interactive ShowAuth flow if no token is stored or the refresh faults. CompleteLogin then turns
 * the returned code into a token, and LoginSilent only ever uses the stored token. Every
 * successful path records the expiry window from Environment.TickCount. Each path also completes
 * the TaskCompletionSource that its public Task wraps.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Forms;
using IMService.Utilities;
using IMService.OAuth2;

namespace IMService.Facebook
{
    /// <summary>
    /// Authentication service class using OAuth2 of Facebook
    /// </summary>
    internal class FacebookOAuth2Service : OAuth2Service
    {
        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="handler">authentication provider</param>
        /// <param name="config">config object of OAuth2</param>
        public FacebookOAuth2Service(IAuthHandler handler, OAuth2Config config)
            : base(handler, config) { }

        #region implementation of IAuthService

        /// <summary>
        /// Login
        /// </summary>
        /// <returns>Task of login</returns>
        public override Task Login()
        {
            // The returned task ends only when a branch below sets, cancels or passes on tcs.
            return Task.Factory.StartNewTCS((tcs) =>
            {
                // Wrapped through SynchronizationContextDispatcher so the faulted continuation
                // below calls ShowAuth through it rather than directly; the else branch calls
                // ShowAuth itself.
                Action<TaskCompletionSource<VoidTaskResult>> ShowAuthAction = SynchronizationContextDispatcher.CreateAction<TaskCompletionSource<VoidTaskResult>>(ShowAuth);
                var wzRefreshToken = _authHandler.RefreshToken;
                // A null or empty stored token skips the refresh request and goes straight to the
                // interactive flow.
                if (!(wzRefreshToken == null || wzRefreshToken.IsEmpty))
                {
                    FacebookOAuth2.RefreshAuthenticateToken(_config.tokenURL, _config.clientId, _config.secret, wzRefreshToken)
                        .ContinueWithTCSTask(tcs, (t) =>
                        {
                            switch (t.Status)
                            {
                                case TaskStatus.RanToCompletion:
                                    {
                                        FacebookToken auth2Token = t.Result;
                                        _accessToken = auth2Token.accessToken;

                                        // This path does not write the new token back to
                                        // _authHandler.RefreshToken, unlike CompleteLogin and
                                        // LoginSilent.
                                        _tokenValidStart = Environment.TickCount;
                                        // The window ends 60 seconds before the server's expiry,
                                        // in milliseconds and capped at int.MaxValue; for example,
                                        // expires = 3600 gives (3600 - 60) * 1000 = 3,540,000 ms
                                        // after the start tick.
                                        _tokenValidEnd = _tokenValidStart + (int)Math.Min((auth2Token.expires - 60) * 1000L, int.MaxValue);

                                        tcs.TrySetResult();
                                        break;
                                    }
                                // A failed refresh is not reported to the caller; tcs is handed to
                                // the interactive flow, which must complete it.
                                case TaskStatus.Faulted:
                                    {
                                        AggregateException error = t.Exception;
                                        ShowAuthAction(tcs);
                                        break;
                                    }
                                case TaskStatus.Canceled:
                                    {
                                        tcs.TrySetCanceled();
                                        break;
                                    }
                            }
                        });
                }
                else
                {
                    ShowAuth(tcs);
                }
            });
        }
        /// <summary>
        /// proceed OAuth2
        /// </summary>
        /// <param name="tcs">current Task execution</param>
        /// <param name="code">OAuth2 code obtained in previous step</param>
        protected override void CompleteLogin(TaskCompletionSource<VoidTaskResult> tcs, string code, string callback)
        {
            // Exchanges the authorization code for a token at the configured token URL using the
            // configured callback URL.
            FacebookOAuth2.GetAuthenticateToken(_config.tokenURL, _config.clientId, _config.secret, code, _config.callbackURL)
                .ContinueWithTCSTask(tcs, (t1) =>
                {
                    var wzAccessToken = t1.Result.accessToken;
                    // The access token from the code exchange is passed as the refresh argument,
                    // and the token that comes back is stored as both the handler's RefreshToken
                    // and _accessToken.
                    FacebookOAuth2.RefreshAuthenticateToken(_config.tokenURL, _config.clientId, _config.secret, wzAccessToken)
                        .ContinueWithExceptionHandlerTCS(tcs, (auth2Token) =>
                        {
                            _authHandler.RefreshToken = auth2Token.accessToken;
                            _accessToken = auth2Token.accessToken;

                            _tokenValidStart = Environment.TickCount;
                            _tokenValidEnd = _tokenValidStart + (int)Math.Min((auth2Token.expires - 60) * 1000L, int.MaxValue);

                            // Unlike the TrySetResult calls elsewhere, SetResult throws if tcs was
                            // already completed.
                            tcs.SetResult();
                        }, TaskExceptionHandler.HandleRefreshtokenRequestException);
                });
        }
        /// <summary>
        /// Login silently
        /// </summary>
        /// <returns>Task of login</returns>
        public override Task LoginSilent()
        {
            var wzRefreshToken = _authHandler.RefreshToken;
            // With no stored token, the caller gets an already faulted task with
            // UnauthorizedAccessException and no UI is shown.
            if (wzRefreshToken == null || wzRefreshToken.IsEmpty)
            {
                return Task.Factory.FaultedTask(new System.UnauthorizedAccessException());
            }

            return Task.Factory.StartNewTCS((tcs) =>
            {
                FacebookOAuth2.RefreshAuthenticateToken(_config.tokenURL, _config.clientId, _config.secret, wzRefreshToken)
                    .ContinueWithExceptionHandlerTCS(tcs, (auth2Token) =>
                    {
                        // The refreshed token replaces the stored one, so the next LoginSilent or
                        // Login refreshes from it.
                        _authHandler.RefreshToken = auth2Token.accessToken;
                        _accessToken = auth2Token.accessToken;

                        _tokenValidStart = Environment.TickCount;
                        _tokenValidEnd = _tokenValidStart + (int)Math.Min((auth2Token.expires - 60) * 1000L, int.MaxValue);

                        tcs.TrySetResult();
                    }, TaskExceptionHandler.HandleRefreshtokenRequestException);
            });
        }
        #endregion
    }
}
