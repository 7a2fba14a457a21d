/*
 * Signs into Google Talk in two stages. First, the nested OAuth2 service gets and renews the
 * Google tokens. Then LoginSilent reads the account's userinfo to learn its address. That address
 * becomes the SASL user, and its domain part overwrites the XMPP config's domain. So LoginSilent
 * must have completed before SASL is called, or a null user would be sent. GTalkSASL answers the
 * server's features with an X-OAUTH2 auth carrying the address and the current access token.
 */
using System;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using IMService.OAuth2;
using IMService.XML;
using IMService.XMPP;
using SecureStringOperations;

namespace IMService.GTalk
{
    /// <summary>
    /// Google Talk: Google OAuth2 sign-in, then XMPP with the X-OAUTH2 mechanism (the account's
    /// address and the access token).
    /// </summary>
    class GTalkService : XmppService, IIMService
    {
        /// <summary>
        /// Google Talk is an XMPP account, so it is paced by the XMPP send interval.
        /// </summary>
        private const string RegPath = @"Software\QuavoTor Computing\QuavoTor\WXF\WzWXFxmpp";
        private const string UserInfoURL = "https://www.googleapis.com/oauth2/v1/userinfo";
        /// <summary>
        /// Built once and shared by every GetUser call.
        /// </summary>
        private static readonly DataContractJsonSerializer UserSerializer = new DataContractJsonSerializer(typeof(User));

        private readonly GTalkOAuth2Service _loginService;
        /// <summary>
        /// Null until LoginSilent has read the userinfo; GetAccountInfo reads the same data but
        /// does not set this field.
        /// </summary>
        private string _email;

        public GTalkService(IAuthHandler handler, OAuth2Config oauth2Config, XmppConfig xmppConfig)
            : base(xmppConfig, RegPath)
        {
            _loginService = new GTalkOAuth2Service(handler, oauth2Config);
        }

        /// <summary>
        /// Revokes the Google token at sign-out (the same Google OAuth as Google Chat).
        /// </summary>
        public Func<string, Task> RevokeRefreshToken
        {
            // Passes straight through to the login service, so the delegate the factory sets is
            // the one the login service's Logout uses.
            get { return _loginService.RevokeRefreshToken; }
            set { _loginService.RevokeRefreshToken = value; }
        }

        public Task Login()
        {
            return _loginService.Login();
        }

        public Task Logout()
        {
            return _loginService.Logout();
        }

        /// <summary>
        /// Renews the access token and learns the account's address, which names the user and
        /// the XMPP domain.
        /// </summary>
        protected override Task LoginSilent()
        {
            return Task.Factory.StartNewTCS(tcs =>
            {
                _loginService.LoginSilent().ContinueWithTCS(tcs, () =>
                {
                    GetUser().ContinueWithTCS(tcs, user =>
                    {
                        _email = user.email;
                        _xmppConfig.Domain = user.email.Substring(user.email.IndexOf('@') + 1);
                        tcs.TrySetResult();
                    });
                });
            });
        }

        public Task<AccountInfo> GetAccountInfo()
        {
            return Task<AccountInfo>.Factory.StartNewTCS(tcs =>
            {
                GetUser().ContinueWithTCS(tcs, user =>
                {
                    tcs.TrySetResult(new AccountInfo { userName = user.name, email = user.email, id = user.id });
                });
            });
        }

        Task<User> GetUser()
        {
            return Task<User>.Factory.StartNewTCS(tcs =>
            {
                // CreateHttp renews the access token first when it has run out, so this request
                // carries a live token even if this service's LoginSilent has not run.
                _loginService.CreateHttp(UserInfoURL).ContinueWithTCS(tcs, req =>
                {
                    req.GetJsonResponse<User>(UserSerializer).CompleteWithTCS(tcs);
                });
            });
        }

        protected override IXmppStream SASL(IXmppStream xmppStream, CancellationToken cancellationToken)
        {
            // Reads the token at negotiation time, so it is the one kept by the last renewal.
            return new GTalkSASL(xmppStream, _email, _loginService.AccessToken, cancellationToken);
        }

        class GTalkOAuth2Service : OAuth2Service
        {
            /// <summary>
            /// Adds nothing, so all sign-in behaviour comes from OAuth2Service with the Google
            /// config.
            /// </summary>
            public GTalkOAuth2Service(IAuthHandler handler, OAuth2Config config) : base(handler, config) { }
        }

        class GTalkSASL : XmppNegotiation
        {
            readonly string _user;
            readonly MelveRix _accessToken;

            public GTalkSASL(IXmppStream xmppStream, string user, MelveRix accessToken, CancellationToken cancellationToken)
                : base(xmppStream, cancellationToken)
            {
                _user = user;
                _accessToken = accessToken;
            }

            protected override void OnParseElement(Element element)
            {
                // The XML declaration and the stream header come before the features and need no
                // answer.
                if (element is ElementXmlHead || element is ElementStreamHead)
                {
                    return;
                }
                switch (element.Name)
                {
                    case "features":
                        byte[] plain = Encoding.UTF8.GetBytes("\0" + _user + "\0" + _accessToken.ToString());
                        _xmppStream.Stream.Write("<auth xmlns='urn:ietf:params:xml:ns:xmpp-sasl' mechanism='X-OAUTH2' auth:service='oauth2' xmlns:auth='http://www.google.com/talk/protocol/auth'>"
                            + Convert.ToBase64String(plain) + "</auth>", _cancellationToken);
                        // Zeroes the plaintext bytes once they are written.
                        Array.Clear(plain, 0, plain.Length);
                        break;
                    case "success":
                        // Completes the negotiation's task.
                        _tcs.TrySetResult();
                        break;
                    case "failure":
                        throw new XMPPUnauthorizedAccessException();
                    default:
                        // Any element other than features, success or failure aborts the
                        // negotiation as a connection error.
                        throw new XMPPConnectionException();
                }
            }
        }
    }
}
