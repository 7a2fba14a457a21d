/*
 * Builds each IM service from fixed app settings. Every method first calls EndPoints.Register, so
 * requests to a host with a set base are rerouted before the new service makes any. Repeat calls
 * add nothing for hosts already registered. The XMPP services (Facebook, Google Talk) also get an
 * XmppConfig from CreateXmppConfig. The Google services and Slack get their revoke delegate set
 * after construction, and Logout then uses it.
 */
using System;
using IMService.Proxy;
using IMService.XMPP;
using SecureStringOperations;

namespace IMService
{
    /// <summary>
    /// Creates each IM service with its app registration and endpoints. The ids and secrets are
    /// the product's own and are not in the code (placeholders). The XMPP servers of Facebook and
    /// Google Talk can be set as "host:port" in IMSERVICE_FACEBOOK_XMPP / IMSERVICE_GTALK_XMPP;
    /// the web hosts through EndPoints.
    /// </summary>
    public static class IMServiceFactory
    {
        private const string FacebookClientId = "<FACEBOOK_CLIENT_ID>";
        private const string FacebookClientSecret = "<FACEBOOK_CLIENT_SECRET>";
        private const string FacebookCallbackURL = "https://www.facebook.com/connect/login_success.html";
        private const string FacebookXmppDomain = "chat.facebook.com";

        private const string GoogleClientId = "<GOOGLE_CLIENT_ID>";
        private const string GoogleClientSecret = "<GOOGLE_CLIENT_SECRET>";
        private const string GoogleCallbackURL = "http://localhost/";
        private const string GTalkAuthURL = "https://accounts.google.com/o/oauth2/auth";
        private const string GTalkTokenURL = "https://accounts.google.com/o/oauth2/token";
        private const string GTalkScope = "https://www.googleapis.com/auth/googletalk";
        /// <summary>
        /// Needed because GTalkService reads the userinfo address at every silent login to name the
        /// SASL user and the XMPP domain.
        /// </summary>
        private const string GTalkEmailScope = "https://www.googleapis.com/auth/userinfo.email";
        private const string GTalkXmppServer = "talk.google.com";
        /// <summary>
        /// Only the starting domain: GTalkService replaces it with the signed-in account's domain.
        /// </summary>
        private const string GTalkXmppDomain = "gmail.com";

        private const string Office365ClientId = "<OFFICE365_CLIENT_ID>";
        /// <summary>
        /// Each local callback address in this class uses a different port.
        /// </summary>
        private const string Office365CallbackURL = "http://localhost:60804/";

        private const string TeamsClientId = "<TEAMS_CLIENT_ID>";
        private const string TeamsClientSecret = "<TEAMS_CLIENT_SECRET>";
        private const string TeamsCallbackURL = "http://localhost:60805/";

        private const string SlackClientId = "<SLACK_CLIENT_ID>";
        private const string SlackClientSecret = "<SLACK_CLIENT_SECRET>";
        private const string SlackLocalURL = "http://localhost:50002/";

        /// <summary>
        /// The XMPP resource carried by every XmppConfig built here.
        /// </summary>
        private const string Resource = "QuavoTor";

        public static IIMService FacebookService(IAuthHandler handler)
        {
            EndPoints.Register();
            // Facebook uses its XMPP domain as both the default server and the domain.
            return new Facebook.FacebookService(handler,
                Facebook.FacebookOAuth2.CreateConfig(FacebookClientId, MelveRix.ToMelveRix(FacebookClientSecret), FacebookCallbackURL),
                CreateXmppConfig("IMSERVICE_FACEBOOK_XMPP", FacebookXmppDomain, FacebookXmppDomain));
        }

        public static IIMService GTalkService(IAuthHandler handler)
        {
            EndPoints.Register();
            var config = new OAuth2.OAuth2Config(GTalkAuthURL, GTalkTokenURL, GTalkAuthURL, GoogleCallbackURL, GoogleClientId,
                MelveRix.ToMelveRix(GoogleClientSecret), new string[] { GTalkScope, GTalkEmailScope }, "", 630, 470, true, false);
            var service = new GTalk.GTalkService(handler, config, CreateXmppConfig("IMSERVICE_GTALK_XMPP", GTalkXmppServer, GTalkXmppDomain));
            // Google Talk and Google Chat sign in with the same Google client id and secret, so
            // Google Chat's revoke call serves both.
            service.RevokeRefreshToken = GoogleChat.GoogleChatOAuth2.RevokeRefreshToken;
            return service;
        }

        public static IIMService GoogleChatService(IAuthHandler handler)
        {
            EndPoints.Register();
            var service = new GoogleChat.GoogleChatService(handler,
                GoogleChat.GoogleChatOAuth2.CreateConfig(GoogleClientId, MelveRix.ToMelveRix(GoogleClientSecret), GoogleCallbackURL));
            service.RevokeRefreshToken = GoogleChat.GoogleChatOAuth2.RevokeRefreshToken;
            return service;
        }

        /// <summary>
        /// The Office 365 secret is not given here: the service fetches it from the vendor server.
        /// </summary>
        public static IIMService Office365Service(IAuthHandler handler)
        {
            EndPoints.Register();
            return new Office365.Office365Service(handler,
                Office365.Office365OAuth2.CreateConfig(Office365ClientId, null, Office365CallbackURL));
        }

        public static IIMService TeamsService(IAuthHandler handler)
        {
            EndPoints.Register();
            return new Teams.TeamsService(handler,
                Teams.TeamsOAuth2.CreateConfig(TeamsClientId, MelveRix.ToMelveRix(TeamsClientSecret), TeamsCallbackURL));
        }

        public static IIMService SlackService(IAuthHandler handler)
        {
            EndPoints.Register();
            var service = new Slack.SlackService(handler,
                Slack.SlackOAuth2.CreateConfig(SlackClientId, MelveRix.ToMelveRix(SlackClientSecret), null, null, SlackLocalURL));
            service.RevokeRefreshToken = Slack.SlackOAuth2.RevokeRefreshToken;
            return service;
        }

        /// <summary>
        /// The XMPP server comes from the setting when it is set, else the given server (an
        /// empty one is looked up by the domain's SRV record).
        /// </summary>
        static XmppConfig CreateXmppConfig(string setting, string server, string domain)
        {
            // Kept when the setting is unset or has no colon.
            int port = XmppAPI.DefaultPort;
            string value = EndPoints.GetSetting(setting);
            if (value != null)
            {
                // The last colon splits host from port: "xmpp.example.test:5223" gives that host
                // and port 5223, while "xmpp.example.test" gives the whole value and the default
                // port. A part after the colon that is not a number, including an empty one, makes
                // int.Parse throw FormatException out of the factory method.
                int colon = value.LastIndexOf(':');
                server = colon < 0 ? value : value.Substring(0, colon);
                port = colon < 0 ? port : int.Parse(value.Substring(colon + 1));
            }
            // No proxy: the proxy type is None, with an empty host and empty credentials.
            return new XmppConfig(server, domain, port, Resource, false, new TcpProxyConfig(ProxyType.None, string.Empty, 0, string.Empty, string.Empty));
        }
    }
}
