/*
 * Runs a Facebook chat account as an XMPP service whose login goes through an OAuth2 service built
 * at construction. Login, LoginSilent and Logout forward to that service, and GetAccountInfo asks
 * the Graph API for the user's name and email. When the base class reaches authentication it calls
 * SASL. SASL creates FacebookSASL with the OAuth2 config and the login service's access token as
 * it stands at that moment.
 */
using Microsoft.Win32;
using System.Threading.Tasks;
using IMService.XML;
using IMService.XMPP;
using Proxy = IMService.Proxy;
using XMPP = IMService.XMPP;
using SecureStringOperations;
using System.Threading;
using System.Security;

namespace IMService.Facebook
{
    class FacebookService : XMPP.XmppService, IIMService
    {
        private const string RegPath = @"Software\QuavoTor Computing\QuavoTor\WXF\WzWXFfb";
        private OAuth2.OAuth2Service _loginService;
        private OAuth2.OAuth2Config _oauth2Config;


        public FacebookService(IAuthHandler handler, OAuth2.OAuth2Config oauth2Config, XMPP.XmppConfig xmppConfig)
            : base(xmppConfig, RegPath)
        {
            this._oauth2Config = oauth2Config;
            this._loginService = new FacebookOAuth2Service(handler, oauth2Config);
        }

        public Task Logout()
        {
            return this._loginService.Logout();
        }

        public Task Login()
        {
            // Wrapping the OAuth2 login in a new TCS gives callers a task with no result,
            // completed only when the continuation runs.
            return Task.Factory.StartNewTCS(tcs =>
            {
                this._loginService.Login().ContinueWithTCS(tcs, () =>
                {
                    tcs.SetResult();
                });
            });
        }

        protected override Task LoginSilent()
        {
            return Task.Factory.StartNewTCS(tcs =>
                {
                    this._loginService.LoginSilent().ContinueWithTCS(tcs, () =>
                    {
                        tcs.SetResult();
                    });
                });
        }

        public Task<AccountInfo> GetAccountInfo()
        {
            return Task.Factory.StartNewTCS<AccountInfo>(tcs =>
            {
                FacebookAPI.GetUser(this._loginService).ContinueWithTCS(tcs, userInfo =>
                {
                    // The id field is left unset, unlike the plain XMPP service, which builds one.
                    tcs.SetResult(new AccountInfo { userName = userInfo.name, email = userInfo.email });
                });
            });
        }

        protected override IMService.XMPP.IXmppStream SASL(IMService.XMPP.IXmppStream xmppStream, System.Threading.CancellationToken cancellationToken)
        {
            return new FacebookSASL(xmppStream, this._oauth2Config, this._loginService.AccessToken, cancellationToken);
        }
        
        /// <summary>
        /// Unlike CommonServiceSASL, this does not inspect the offered mechanisms. Any features
        /// element starts X-FACEBOOK-PLATFORM, and each challenge element is answered in turn.
        /// Success completes _tcs, failure raises XMPPUnauthorizedAccessException, and any other
        /// element raises XMPPConnectionException.
        /// </summary>
        class FacebookSASL : IMService.XMPP.XmppNegotiation
        {
            SecureStringOperations.MelveRix _accessToken;
            private OAuth2.OAuth2Config _oauth2Config;

            public FacebookSASL(IMService.XMPP.IXmppStream xmppStream, OAuth2.OAuth2Config oauth2Config, SecureStringOperations.MelveRix accessToken, CancellationToken cancellationToken)
                : base(xmppStream, cancellationToken)
            {
                this._accessToken = accessToken;
                this._oauth2Config = oauth2Config;
            }

            protected override void OnParseElement(Element element)
            {
                if (element is ElementXmlHead || element is ElementStreamHead)
                {
                    return;
                }
                else if (element.Name == "features")
                {
                    _xmppStream.Stream.Write(FacebookAPI.SASL, this._cancellationToken);
                }
                else if (element.Name == "challenge")
                {
                    // The access token is turned into a string for each challenge, so the answer
                    // uses the token captured when this object was built.
                    _xmppStream.Stream.Write(FacebookAPI.Chanllenge(element, _oauth2Config, _accessToken.ToString()), _cancellationToken);
                }
                else if (element.Name == "success")
                {
                    _tcs.TrySetResult();
                }
                else if (element.Name == "failure")
                {
                    throw new XMPPUnauthorizedAccessException();
                }
                else
                {
                    throw new XMPPConnectionException();
                }

             }
        }

    }
}
