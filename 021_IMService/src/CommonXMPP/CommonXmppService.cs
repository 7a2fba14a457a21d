/*
 * Provides an IM service over plain XMPP whose credentials and connection settings travel as one
 * refresh token of twelve serialized string fields. Login uses the handler's stored token when it
 * parses. Otherwise the handler's dialog calls LoginXMPPServer, which stores the entered fields,
 * tries a test connection and returns them as a new token; CompleteLogin then parses that token
 * and stores it on the handler. The SaveAuthData overloads fill _username, _password and
 * XmppConfig, which SASL and GetAccountInfo later read. Logout clears all of these values.
 */
using IMService.Proxy;
using IMService.XML;
using IMService.XMPP;
using SecureStringOperations;
using System;
using System.Security;
using System.Threading;
using System.Threading.Tasks;

namespace IMService.CommonXMPP
{
    class CommonXmppService : XmppService, IIMService
    {
        private const string RegPath = @"Software\QuavoTor Computing\QuavoTor\WXF\WzWXFxmpp";
        private IAuthHandler _authHandler;

        private string _username;
        private MelveRix _password;

        public CommonXmppService(IAuthHandler handler)
            : base(RegPath)
        {
            this._authHandler = handler;
        }
        public Task Login()
        {
            return Task.Factory.StartNewTCS(tcs =>
             {
                 var authData = this._authHandler.RefreshToken;
                 if (authData != null && !authData.IsEmpty)
                 {
                     try
                     {
                         // A stored token that throws while parsing falls back to the interactive
                         // dialog instead of failing the login.
                         SaveAuthData(authData);
                         tcs.TrySetResult();
                     }
                     catch
                     {
                         this._authHandler.DialogAuthenticate(LoginXMPPServer)
                             .ContinueWithTCS(tcs, refreshToken =>
                         {
                             CompleteLogin(tcs, refreshToken);
                         });
                     }
                 }
                 else
                 {
                     this._authHandler.DialogAuthenticate(LoginXMPPServer)
                         .ContinueWithTCS(tcs, refreshToken =>
                     {
                         CompleteLogin(tcs, refreshToken);
                     });
                 }
             });
        }

        /// <summary>
        /// Clears both the local credentials and every value on the handler, so a later LoginSilent
        /// faults with UnauthorizedAccessException until Login runs again.
        /// </summary>
        public Task Logout()
        {
            this._username = null;
            this._password = null;
            this.XmppConfig = null;
            this._authHandler.RefreshToken = null;
            this._authHandler.AuthId = null;
            this._authHandler.Nickname = null;
            this._authHandler.Profile = null;

            return Task.Factory.CompletedTask();
        }

        public Task<AccountInfo> GetAccountInfo()
        {
            return Task.Factory.StartNewTCS<AccountInfo>(tcs =>
            {
                // The id joins domain, server and username with colons. For example, domain
                // "example.org", server "xmpp.example.org" and user "bob" give
                // "example.org:xmpp.example.org:bob". Email is always null here.
                tcs.SetResult(new AccountInfo { userName = this._username, email = null, id = String.Format("{0}:{1}:{2}", this._xmppConfig.Domain, this._xmppConfig.Server, this._username) });
            });
        }

        protected override IXmppStream SASL(IXmppStream xmppStream, CancellationToken cancellationToken)
        {
            // The credentials are read when this is called, so they reflect the latest
            // SaveAuthData.
            return new CommonServiceSASL(xmppStream, this._username, this._password, cancellationToken);
        }

        protected override Task LoginSilent()
        {
            var authData = this._authHandler.RefreshToken;
            // With no stored token, the method returns an already faulted task and does not
            // prompt.
            if (authData == null || authData.IsEmpty)
            {
                return Task.Factory.FaultedTask(new System.UnauthorizedAccessException());
            }

            return Task.Factory.StartNewTCS(tcs =>
            {
                CompleteLogin(tcs, authData);
            });
        }

        private Task<MelveRix> LoginXMPPServer(string[] loginData, CancellationToken cancellationToken)
        {
            // This check throws synchronously to the dialog caller, not through the returned task.
            if (loginData == null || loginData.Length != 12)
            {
                throw new ArgumentException();
            }

            return Task.Factory.StartNewTCS<MelveRix>(tcs =>
            {
                // The settings are stored before TestConnect so the test uses them. A failed or
                // cancelled test leaves them stored.
                this.SaveAuthData(loginData);

                this.TestConnect(cancellationToken).ContinueWith(task =>
                {
                    switch (task.Status)
                    {
                        // Cancellation of the test connection cancels the returned task.
                        case TaskStatus.Canceled:
                            tcs.TrySetCanceled();
                            break;
                        case TaskStatus.Faulted:
                            tcs.SetException(task.Exception);
                            break;
                        case TaskStatus.RanToCompletion:
                            // The refresh token is the 12 serialized fields themselves, password
                            // included, so it is parsed again by SaveAuthData(MelveRix).
                            var refreshToken = MelveRix.ToMelveRix(UtilsFormatter.SerializeDataString(loginData));
                            tcs.TrySetResult(refreshToken);
                            break;
                    }
                }, CancellationToken.None);
            });
        }

        private void SaveAuthData(MelveRix refreshToken)
        {
            var authData = UtilsFormatter.DeserializeDataString(refreshToken.ToString());
            SaveAuthData(authData);
        }

        /// <summary>
        /// Field order is username, password, domain, server, port, resource, SSL flag, proxy type,
        /// proxy host, proxy port, proxy user and proxy password. Any conversion error, such as a
        /// non-numeric port in field 4, becomes UnauthorizedAccessException, so every bad token
        /// shows up as one exception type.
        /// </summary>
        private void SaveAuthData(string[] tokens)
        {
            if (tokens.Length != 12)
            {
                throw new UnauthorizedAccessException();
            }

            try
            {
                string username = tokens[0];
                SecureStringOperations.MelveRix password = MelveRix.ToMelveRix(tokens[1]);
                string domain = tokens[2];
                string server = tokens[3];
                int port = Convert.ToInt32(tokens[4]);
                string resource = tokens[5];
                // Any non-empty text, even "0" or "false", turns SSL on. Only an empty string
                // turns it off.
                bool useSSL = (tokens[6] != string.Empty);
                ProxyType proxyType = (ProxyType)Convert.ToInt32(tokens[7]);
                string proxyHostname = tokens[8];
                // An empty proxy port field becomes 0 instead of failing Convert.ToInt32.
                int proxyPort = tokens[9].Length != 0 ? Convert.ToInt32(tokens[9]) : 0;
                string proxyUsername = tokens[10];
                string proxyPassword = tokens[11];
                SaveAuthData(username, password, domain, server, port, resource, useSSL, proxyType, proxyHostname, proxyPort, proxyUsername, proxyPassword);
            }
            catch
            {
                throw new UnauthorizedAccessException();
            }
        }

        private void SaveAuthData(string username, MelveRix password, string domain, string server, int port, string resource, bool useSSL, ProxyType proxyType, string proxyHostname, int proxyPort, string proxyUsername, string proxyPassword)
        {
            this._username = username;
            this._password = password;

            // The XmppConfig constructor takes server before domain, the reverse of the token's
            // field order.
            XMPP.XmppConfig xmppConfig = new XMPP.XmppConfig(server, domain, port, resource, useSSL,
                new Proxy.TcpProxyConfig(proxyType, proxyHostname, proxyPort, proxyUsername, proxyPassword));
            this.XmppConfig = xmppConfig;
        }

        private void CompleteLogin(TaskCompletionSource<VoidTaskResult> tcs, MelveRix refreshToken)
        {
            try
            {
                // The token is stored on the handler only after it parses, so a token that fails
                // to parse is never saved.
                this.SaveAuthData(refreshToken);
                this._authHandler.RefreshToken = refreshToken;
                tcs.TrySetResult();
            }
            catch
            {
                throw new UnauthorizedAccessException();
            }
        }
    }
}
