/*
 * Starts an OAuth2 sign-in by choosing a web authentication mode from the flags the auth handler
 * supports and the config. It then drives the handler, and the resulting redirect URL or page
 * title is routed to completion methods that report through a TaskCompletionSource. ShowAuth tries
 * the external path and the embedded path in an order set by config.external. Each Try method
 * returns false when the handler lacks the needed flags. Subclasses build the authorization URL
 * and finish URL-mode logins, while title mode is finished here through CompleteLogin.
 * Local-callback modes run a listener and stop it through a CancellationTokenSource once the
 * sign-in ends.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace RecipientService.OAuth2
{
    public abstract partial class OAuth2BaseService
    {
        /// <summary>
        /// Supplies the supported mode flags, the web authentication call and the local callback
        /// server that every path below depends on.
        /// </summary>
        readonly protected IAuthHandler _authHandler;
        readonly protected OAuth2Config _config; 
        protected SecureStringOperations.MelveRix _accessToken;

        public OAuth2BaseService(IAuthHandler authHandler, OAuth2Config config)
        {
            _authHandler = authHandler;
            _config = config;
        }

        /// <summary>
        /// Failures are never thrown to the caller. Any exception from mode selection or from a
        /// synchronous handler call is set on tcs instead, and isExtraLogin is passed unchanged to
        /// whichever completion method runs.
        /// </summary>
        protected void ShowAuth(TaskCompletionSource<VoidTaskResult> tcs, bool isExtraLogin)
        {
            try
            {
                if (_config.external)
                {
                    if (ShowAuthTryExternal(tcs, isExtraLogin))
                        return;
                    if (ShowAuthTryEmbed(tcs, isExtraLogin))
                        return;
                }
                else
                {
                    if (ShowAuthTryEmbed(tcs, isExtraLogin))
                        return;
                    if (ShowAuthTryExternal(tcs, isExtraLogin))
                        return;
                }
                // Reached only when neither path fits the handler's flags and the config, and it
                // surfaces on tcs through the catch below.
                throw new NotSupportedException();
            } 
            catch (Exception ex) {
                tcs.TrySetException(ex);
            }
        }

        /// <summary>
        /// Both embed modes that use a local callback need oobURL to be set, and title mode is
        /// preferred over them. Without oobURL, only plain EmbedURL is tried. Each check masks and
        /// compares against the full mask, so a combined mode needs every bit. For example, with
        /// oobURL set and only EmbedURL supported, this returns false.
        /// </summary>
        private bool ShowAuthTryEmbed(TaskCompletionSource<VoidTaskResult> tcs, bool isExtraLogin)
        {
            WebAuthenticationMode supported = _authHandler.SupportedWebAuthenticationMode;
            if (_config.oobURL != null)
            {
                if ((supported & WebAuthenticationMode.EmbedTitle) == WebAuthenticationMode.EmbedTitle)
                {
                    ShowAuthEmbedTitleMode(tcs, isExtraLogin);
                    return true;
                }
                if ((supported & (WebAuthenticationMode.EmbedURL | WebAuthenticationMode.LocalCallback)) == (WebAuthenticationMode.EmbedURL | WebAuthenticationMode.LocalCallback))
                {
                    ShowAuthEmbedLocalCallbackMode(tcs, isExtraLogin);
                    return true;
                }
            }
            else if ((supported & WebAuthenticationMode.EmbedURL) == WebAuthenticationMode.EmbedURL)
            {
                ShowAuthEmbedURLMode(tcs, isExtraLogin);
                return true;
            }
            return false;
        }

        /// <summary>
        /// External sign-in is possible only when oobURL is set and both the External and
        /// LocalCallback flags are supported.
        /// </summary>
        private bool ShowAuthTryExternal(TaskCompletionSource<VoidTaskResult> tcs, bool isExtraLogin)
        {
            WebAuthenticationMode supported = _authHandler.SupportedWebAuthenticationMode;
            if (_config.oobURL != null)
            {
                if ((supported & (WebAuthenticationMode.External | WebAuthenticationMode.LocalCallback)) == (WebAuthenticationMode.External | WebAuthenticationMode.LocalCallback))
                {
                    ShowAuthExternalLocalCallbackMode(tcs, isExtraLogin);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The same callbackURL is sent as the redirect in the request, watched by the handler and
        /// passed to CompleteLoginURLMode, so the redirect used when the code is exchanged matches
        /// the request.
        /// </summary>
        private void ShowAuthEmbedURLMode(TaskCompletionSource<VoidTaskResult> tcs, bool isExtraLogin)
        {
            Uri url = GetAuthenticateRequestURL(_config.authURL, _config.clientId, _config.scope, _config.callbackURL);
            _authHandler.WebAuthenticate(url, new Uri(_config.callbackURL), _config.width, _config.height, WebAuthenticationMode.EmbedURL | (_config.silent ? WebAuthenticationMode.Silent : WebAuthenticationMode.None), CancellationToken.None).
                ContinueWithTCS(tcs, (authData => CompleteLoginURLMode(tcs, new Uri(authData), _config.callbackURL, isExtraLogin)));
        }

        /// <summary>
        /// The request uses the OOB redirect while the handler watches oobURL. The returned string
        /// is a page title rather than a URL, which is why it goes to CompleteLoginTitleMode.
        /// </summary>
        private void ShowAuthEmbedTitleMode(TaskCompletionSource<VoidTaskResult> tcs, bool isExtraLogin)
        {
            Uri url = GetAuthenticateRequestURL(_config.authURL, _config.clientId, _config.scope, OAuth2Config.OOB);
            _authHandler.WebAuthenticate(url, new Uri(_config.oobURL), _config.width, _config.height, WebAuthenticationMode.EmbedTitle | (_config.silent ? WebAuthenticationMode.Silent : WebAuthenticationMode.None), CancellationToken.None).
                ContinueWithTCS(tcs, (authData => CompleteLoginTitleMode(tcs, authData, isExtraLogin)));
        }

        /// <summary>
        /// The listener is started first because its address, localURL, becomes the redirect in the
        /// request. When localPort is below 1 (the default is -1), the handler picks the port. The
        /// listener task is not kept, so only the browser's result decides the outcome.
        /// </summary>
        private void ShowAuthEmbedLocalCallbackMode(TaskCompletionSource<VoidTaskResult> tcs, bool isExtraLogin)
        {
            var cts = new CancellationTokenSource();
            var callbackURL = new Uri(_config.callbackURL);
            Uri localURL;
            if (_config.localPort < 1)
                _authHandler.RunLocalCallbackServer(callbackURL, cts.Token, out localURL);
            else
                _authHandler.RunLocalCallbackServer(callbackURL, cts.Token, out localURL, _config.localPort);

            Uri url = GetAuthenticateRequestURL(_config.authURL, _config.clientId, _config.scope, localURL.AbsoluteUri);
            _authHandler.WebAuthenticate(url, callbackURL, _config.width, _config.height, WebAuthenticationMode.EmbedURL, CancellationToken.None).
                ContinueWithTCSTask(tcs, (task => {
                    // The listener is cancelled however the browser task ends.
                    cts.Cancel();
                    if (task.Status == TaskStatus.RanToCompletion)
                        CompleteLoginURLMode(tcs, new Uri(task.Result), localURL.AbsoluteUri, isExtraLogin);
                    else
                        task.TransferToTCS(tcs);
                }));
        }

        /// <summary>
        /// Without successURL, the listener works as in embed mode. With successURL, the listener
        /// is given successURL and config.localURL, and the redirect is callbackURL itself.
        /// </summary>
        private void ShowAuthExternalLocalCallbackMode(TaskCompletionSource<VoidTaskResult> tcs, bool isExtraLogin)
        {
            var cts = new CancellationTokenSource();
            var callbackURL = new Uri(_config.callbackURL);
            Uri localURL;
            Task<string> localTask = null;
            if (String.IsNullOrEmpty(_config.successURL))
            {
                if (_config.localPort < 1)
                    localTask = _authHandler.RunLocalCallbackServer(callbackURL, cts.Token, out localURL);
                else
                    localTask = _authHandler.RunLocalCallbackServer(callbackURL, cts.Token, out localURL, _config.localPort);
            }
            else
            {
                localURL = new Uri(_config.callbackURL);
                localTask = _authHandler.RunLocalCallbackServer(new Uri(_config.successURL), cts.Token, new Uri(_config.localURL));
            }

            Uri url = GetAuthenticateRequestURL(_config.authURL, _config.clientId, _config.scope, localURL.AbsoluteUri);
            Task<string> authTask;
            try
            {
                authTask = _authHandler.WebAuthenticate(url, callbackURL, _config.width, _config.height, WebAuthenticationMode.External, cts.Token);
            }
            catch
            {
                // A browser that can't be opened ends the sign-in, and the listener with it.
                cts.Cancel();
                throw;
            }
            
            // The listener and the browser race, and the first task to finish decides the result.
            // Cancelling cts stops the other task. A fault or cancellation is copied to tcs rather
            // than parsed.
            Task.Factory.ContinueWhenAnyTCSTask(new Task<string>[] {localTask, authTask}, tcs, (task => {
                cts.Cancel();
                if (task.Status == TaskStatus.RanToCompletion)
                    CompleteLoginURLMode(tcs, new Uri(task.Result), localURL.AbsoluteUri, isExtraLogin);
                else
                    task.TransferToTCS(tcs);
            }));
        }
        
        private void CompleteLoginTitleMode(TaskCompletionSource<VoidTaskResult> tcs, string title, bool isExtraLogin)
        {
            string code = OAuth2API.ParseAuthenticateRedirectTitle(title);
            // OOB is passed as the redirect so that it matches the one sent in the title-mode
            // request.
            CompleteLogin(tcs, SecureStringOperations.MelveRix.ToMelveRix(code), OAuth2Config.OOB, isExtraLogin);
        }

        protected abstract void CompleteLoginURLMode(TaskCompletionSource<VoidTaskResult> tcs, Uri url, string callback, bool isExtraLogin);

        protected abstract Uri GetAuthenticateRequestURL(string authURL, string clientId, string scope, string callbackURL);

        /// <summary>
        /// The default does nothing and returns a completed task.
        /// </summary>
        protected virtual Task RevokeRefreshToken(string clientId, SecureStringOperations.MelveRix secret, SecureStringOperations.MelveRix refreshToken)
        {
            return TaskFactoryExtension.CompletedTask(Task.Factory);
        }

        /// <summary>
        /// The default adds no extra authorization parameter.
        /// </summary>
        protected virtual string GetExtraAuthParam()
        {
            return string.Empty;
        }
    }
}
