// Stands in for the web servers the IM services call, on one loopback port: the OAuth2 sign-in
// and token servers (accounts.google.com, login.microsoftonline.com, slack.com/oauth,
// graph.facebook.com/oauth), Google userinfo, Google Chat and People, Microsoft Graph (me, groups,
// teams, chats), the Slack Web API and the vendor's server/info. Point each host's setting
// (IMSERVICE_*_BASE, see IMService.EndPoints) at BaseAddress. The authorize pages approve at once,
// as a user who clicks "Allow" would (or refuse, when Refuse is set). It reads HTTP from the
// socket itself and takes a POST without a length as one without a body, as the real servers do
// (Mono's HttpListener answers it 411: Mono's client sends the body-less POST without a length).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web;
using System.Web.Script.Serialization;

namespace IMServiceStandIn
{
    /// <summary>A person the services know: the signed-in user or a contact.</summary>
    public class Person
    {
        public string Id;
        public string Name;
        public string FirstName;
        public string LastName;
        public string Email;
    }

    /// <summary>A message a service received: where it went and its text.</summary>
    public class Received
    {
        public string Target;
        public string Text;
        public DateTime Time;
    }

    public class HttpStandIn : IDisposable
    {
        readonly TcpListener _listener;
        readonly JavaScriptSerializer _json = new JavaScriptSerializer();
        readonly object _lock = new object();
        readonly Dictionary<string, string[]> _codes = new Dictionary<string, string[]>();      // code -> provider, client_id, redirect_uri
        readonly Dictionary<string, string> _refreshTokens = new Dictionary<string, string>();   // refresh token -> provider
        readonly Dictionary<string, string> _accessTokens = new Dictionary<string, string>();    // access token -> provider
        readonly RSACryptoServiceProvider _serverKey = new RSACryptoServiceProvider(2048);
        int _next;

        // The signed-in user of each provider ("google", "microsoft", "slack", "facebook").
        public readonly Dictionary<string, Person> Me = new Dictionary<string, Person>();
        public readonly List<Person> SlackMembers = new List<Person>();
        public readonly List<Person> GoogleContacts = new List<Person>();
        public readonly List<Person> GoogleOtherContacts = new List<Person>();
        // space name -> display name, type ("SPACE", "DIRECT_MESSAGE"), member ids
        public readonly Dictionary<string, Tuple<string, string, string[]>> GoogleSpaces = new Dictionary<string, Tuple<string, string, string[]>>();
        public readonly List<Tuple<string, string>> Groups = new List<Tuple<string, string>>();                    // id, name
        public readonly List<Tuple<string, string>> Teams = new List<Tuple<string, string>>();                     // id, name
        public readonly Dictionary<string, List<Tuple<string, string>>> Channels = new Dictionary<string, List<Tuple<string, string>>>(); // team -> id, name
        public readonly Dictionary<string, Tuple<string, string[]>> Chats = new Dictionary<string, Tuple<string, string[]>>();         // id -> topic, member names
        public readonly List<Received> Messages = new List<Received>();
        public readonly List<string> Requests = new List<string>();
        public readonly List<string> RevokedTokens = new List<string>();
        /// <summary>Office 365 client secret the vendor server hands out (encrypted) and its expiry.</summary>
        public string Office365Secret = "stand-in-o365-secret";
        public DateTime Office365SecretExpiry = DateTime.UtcNow.AddDays(90);
        /// <summary>When set, the sign-in pages refuse like a user who clicks "Deny".</summary>
        public bool Refuse;

        public HttpStandIn(int port = 0)
        {
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            BaseAddress = "http://127.0.0.1:" + ((IPEndPoint)_listener.LocalEndpoint).Port + "/";
            new Thread(Loop) { IsBackground = true }.Start();
        }

        public string BaseAddress { get; private set; }

        /// <summary>True while token is an access token issued for provider and not revoked.</summary>
        public bool IsValidAccessToken(string provider, string token)
        {
            lock (_lock)
            {
                string p;
                return token != null && _accessTokens.TryGetValue(token, out p) && p == provider;
            }
        }

        public bool HasRefreshToken(string token)
        {
            lock (_lock) return _refreshTokens.ContainsKey(token);
        }

        void Loop()
        {
            while (true)
            {
                TcpClient client;
                try { client = _listener.AcceptTcpClient(); }
                catch { return; }
                ThreadPool.QueueUserWorkItem(_ =>
                {
                    using (client)
                    {
                        try
                        {
                            while (Handle(client.GetStream())) { }
                        }
                        catch (IOException) { }
                    }
                });
            }
        }

        static string ReadLine(Stream stream)
        {
            var line = new List<byte>();
            int b;
            while ((b = stream.ReadByte()) >= 0 && b != '\n')
                line.Add((byte)b);
            return b < 0 && line.Count == 0 ? null : Encoding.ASCII.GetString(line.ToArray()).TrimEnd('\r');
        }

        /// <summary>Answers one request of the connection; false once the client is done.</summary>
        bool Handle(Stream stream)
        {
            string[] start = (ReadLine(stream) ?? string.Empty).Split(' ');
            // A malformed request line closes the connection with no reply, whereas an HTTP server
            // answers 400.
            if (start.Length < 3)
                return false;
            var headers = new WebHeaderCollection();
            for (string line; !string.IsNullOrEmpty(line = ReadLine(stream)); )
                headers.Add(line);
            // Only Content-Length is read, so a chunked body counts as empty and its chunks are
            // then parsed as the next request. The real servers accept chunked encoding.
            var content = new byte[int.Parse(headers["Content-Length"] ?? "0")];
            for (int read = 0, n; read < content.Length; read += n)
                if ((n = stream.Read(content, read, content.Length - read)) == 0)
                    return false;
            string body = Encoding.UTF8.GetString(content);
            var url = new Uri(new Uri(BaseAddress), start[1]);
            string path = Uri.UnescapeDataString(url.AbsolutePath);
            lock (_lock) Requests.Add(start[0] + " " + url.PathAndQuery);
            var query = HttpUtility.ParseQueryString(url.Query);
            var form = HttpUtility.ParseQueryString(body);
            int status = 200;
            object reply;
            string location = null;
            try
            {
                reply = Route(start[0], path, query, form, body, headers["Authorization"], ref status, ref location);
            }
            catch (Exception e)
            {
                status = 500;
                reply = new Dictionary<string, object> { { "error", "server_error" }, { "error_description", e.Message } };
            }
            byte[] data = Encoding.UTF8.GetBytes(reply as string ?? _json.Serialize(reply));
            string head = "HTTP/1.1 " + status + " " + (HttpStatusCode)status + "\r\n" + (location != null ? "Location: " + location + "\r\n" : "")
                + "Content-Type: " + (reply is string ? "text/plain" : "application/json") + "\r\nContent-Length: " + data.Length + "\r\n\r\n";
            byte[] headData = Encoding.ASCII.GetBytes(head);
            stream.Write(headData, 0, headData.Length);
            stream.Write(data, 0, data.Length);
            return !string.Equals(headers["Connection"], "close", StringComparison.OrdinalIgnoreCase);
        }

        string NewId(string prefix)
        {
            return prefix + Interlocked.Increment(ref _next) + "-" + Guid.NewGuid().ToString("N").Substring(0, 8);
        }

        static Dictionary<string, object> Error(string code, string description)
        {
            return new Dictionary<string, object> { { "error", code }, { "error_description", description } };
        }

        object Route(string method, string path, System.Collections.Specialized.NameValueCollection query,
            System.Collections.Specialized.NameValueCollection form, string body, string authorization, ref int status, ref string location)
        {
            // Sign-in pages.
            string provider = path == "/o/oauth2/auth" ? "google" : path == "/common/oauth2/authorize" ? "microsoft"
                : path == "/oauth/v2/authorize" ? "slack" : path == "/oauth/authorize" ? "facebook" : null;
            if (provider != null)
                return Authorize(provider, query, ref status, ref location);

            // Token servers.
            provider = path == "/o/oauth2/token" ? "google" : path == "/common/oauth2/token" ? "microsoft"
                : path == "/api/oauth.v2.access" ? "slack" : path == "/oauth/access_token" ? "facebook" : null;
            if (provider != null)
                return Token(provider, form, ref status);

            if (path == "/o/oauth2/revoke" || path == "/api/auth.revoke")
            {
                string token = query["token"];
                lock (_lock)
                {
                    bool known = _refreshTokens.Remove(token) | _accessTokens.Remove(token);
                    // An unknown token gets 400 with an OAuth error on the Slack path too, whereas
                    // the Slack Web API answers HTTP 200 with ok false.
                    if (!known) { status = 400; return Error("invalid_token", "Token is not valid."); }
                    RevokedTokens.Add(token);
                }
                return path == "/api/auth.revoke" ? (object)new Dictionary<string, object> { { "ok", true }, { "revoked", true } } : new Dictionary<string, object>();
            }

            if (path == "/api/v3/server/info" && method == "POST")
                return ServerInfo();

            string bearer = authorization != null && authorization.StartsWith("Bearer ") ? authorization.Substring(7) : null;
            if (path.StartsWith("/api/"))
                return Slack(path.Substring(5), bearer, query, form, ref status);
            if (path.StartsWith("/oauth2/"))
                return Authorized("google", bearer, ref status) ?? GoogleUser();
            if (path.StartsWith("/v1/"))
                return Authorized("google", bearer, ref status) ?? Google(path.Substring(4), method, body, ref status);
            if (path.StartsWith("/v1.0/"))
                return Authorized("microsoft", bearer, ref status) ?? Graph(path.Substring(6), method, body, ref status);
            if (path == "/me")
                return Authorized("facebook", bearer, ref status) ?? new Dictionary<string, object> { { "id", Me["facebook"].Id }, { "name", Me["facebook"].Name }, { "email", Me["facebook"].Email } };
            status = 404;
            return Error("not_found", path);
        }

        object Authorized(string provider, string bearer, ref int status)
        {
            if (IsValidAccessToken(provider, bearer))
                return null;
            status = 401;
            return provider == "microsoft"
                ? (object)new Dictionary<string, object> { { "error", new Dictionary<string, object> { { "code", "InvalidAuthenticationToken" }, { "message", "Access token is empty or invalid." } } } }
                : Error("invalid_token", "Invalid Credentials");
        }

        object Authorize(string provider, System.Collections.Specialized.NameValueCollection query, ref int status, ref string location)
        {
            string redirect = query["redirect_uri"];
            // Scope and state are neither checked nor carried into the redirect. The real servers
            // return state unchanged with the code or the error.
            if (string.IsNullOrEmpty(redirect) || string.IsNullOrEmpty(query["client_id"]) || query["response_type"] != "code")
            {
                status = 400;
                return "invalid request";
            }
            string separator = redirect.Contains("?") ? "&" : "?";
            status = 302;
            if (Refuse)
            {
                location = redirect + separator + "error=access_denied&error_description=" + Uri.EscapeDataString("The user denied access.");
                return "denied";
            }
            string code = NewId("code-");
            lock (_lock) _codes[code] = new[] { provider, query["client_id"], redirect };
            location = redirect + separator + "code=" + Uri.EscapeDataString(code);
            return "approved";
        }

        object Token(string provider, System.Collections.Specialized.NameValueCollection form, ref int status)
        {
            string grant = form["grant_type"];
            lock (_lock)
            {
                if (grant == "authorization_code")
                {
                    string[] issued;
                    // client_secret only has to be non-empty, and credentials in an HTTP Basic
                    // header are not read. The real servers check the secret, and Google,
                    // Microsoft and Slack also take it by Basic.
                    if (!_codes.TryGetValue(form["code"] ?? string.Empty, out issued) || issued[0] != provider
                        || issued[1] != form["client_id"] || issued[2] != form["redirect_uri"] || string.IsNullOrEmpty(form["client_secret"]))
                    {
                        status = 400;
                        return Error("invalid_grant", "The authorization code is not valid.");
                    }
                    _codes.Remove(form["code"]);
                }
                else if (grant == "refresh_token")
                {
                    string p;
                    // Neither client_id nor client_secret is checked on a refresh, though the real
                    // servers require at least the client_id.
                    if (!_refreshTokens.TryGetValue(form["refresh_token"] ?? string.Empty, out p) || p != provider)
                    {
                        status = 400;
                        return Error("invalid_grant", "Token has been expired or revoked.");
                    }
                }
                else if (grant == "fb_exchange_token" && provider == "facebook")
                {
                    // Only the token is checked, whereas Facebook also requires client_id and
                    // client_secret for this exchange.
                    if (!IsValidAccessToken("facebook", form["fb_exchange_token"]))
                    {
                        status = 400;
                        return Error("invalid_grant", "The exchange token is not valid.");
                    }
                }
                else
                {
                    status = 400;
                    return Error("unsupported_grant_type", grant);
                }

                string access = NewId(provider + "-access-");
                _accessTokens[access] = provider;
                if (provider == "slack")
                {
                    // A user token: it does not run out and stands for the refresh token too.
                    _refreshTokens[access] = provider;
                    return new Dictionary<string, object> { { "ok", true }, { "app_id", "A0STANDIN" },
                        { "authed_user", new Dictionary<string, object> { { "id", Me[provider].Id }, { "access_token", access }, { "token_type", "user" } } } };
                }
                // The reply is form-encoded text, whereas the current Graph API answers JSON with
                // access_token, token_type and expires_in.
                if (provider == "facebook")
                    return "access_token=" + Uri.EscapeDataString(access) + "&expires=5183999";
                // expires_in is only reported: access tokens stay valid here until revoked.
                var reply = new Dictionary<string, object> { { "access_token", access }, { "token_type", "Bearer" }, { "expires_in", 3599 } };
                // A refresh gets no new refresh token here, while Microsoft's token server sends a
                // new one with each refresh.
                if (grant == "authorization_code")
                {
                    string refresh = NewId(provider + "-refresh-");
                    _refreshTokens[refresh] = provider;
                    reply["refresh_token"] = refresh;
                }
                return reply;
            }
        }

        object ServerInfo()
        {
            byte[] secret = _serverKey.Encrypt(Encoding.UTF8.GetBytes(Office365Secret), false);
            return new Dictionary<string, string>
            {
                { "version", "3" }, { "api", "3.0" }, { "timestamp", DateTime.UtcNow.ToString("o") },
                { "v_o3sk", Convert.ToBase64String(secret) }, { "v_o3date", Office365SecretExpiry.ToString("o") },
            };
        }

        object GoogleUser()
        {
            var me = Me["google"];
            return new Dictionary<string, object> { { "sub", me.Id }, { "id", me.Id }, { "email", me.Email }, { "name", me.Name } };
        }

        static Dictionary<string, object> GooglePerson(Person p)
        {
            return new Dictionary<string, object>
            {
                { "resourceName", "people/" + p.Id },
                { "metadata", new Dictionary<string, object> { { "sources", new[] { new Dictionary<string, object> { { "type", "PROFILE" }, { "id", p.Id } } } } } },
                { "names", new[] { new Dictionary<string, object> { { "displayName", p.Name }, { "givenName", p.FirstName }, { "familyName", p.LastName } } } },
                { "emailAddresses", new[] { new Dictionary<string, object> { { "value", p.Email } } } },
            };
        }

        object Google(string path, string method, string body, ref int status)
        {
            // Lists come back whole with no paging, and no field mask is required, though the
            // People API refuses these calls without personFields or readMask.
            if (path == "people/me/connections")
                return new Dictionary<string, object> { { "connections", GoogleContacts.Select(GooglePerson).ToArray() }, { "totalItems", GoogleContacts.Count } };
            if (path == "otherContacts")
                return new Dictionary<string, object> { { "otherContacts", GoogleOtherContacts.Select(GooglePerson).ToArray() } };
            if (path == "spaces")
                return new Dictionary<string, object> { { "spaces", GoogleSpaces.Select(s => new Dictionary<string, object> { { "name", s.Key }, { "displayName", s.Value.Item1 }, { "spaceType", s.Value.Item2 } }).ToArray() } };
            var m = Regex.Match(path, "^(spaces/[^/]+)/(members|messages)$");
            Tuple<string, string, string[]> space;
            if (m.Success && GoogleSpaces.TryGetValue(m.Groups[1].Value, out space))
            {
                if (m.Groups[2].Value == "members")
                    return new Dictionary<string, object> { { "memberships", space.Item3.Select(id => new Dictionary<string, object> { { "name", m.Groups[1].Value + "/members/" + id }, { "state", "JOINED" } }).ToArray() } };
                if (method == "POST")
                {
                    var text = (string)_json.Deserialize<Dictionary<string, object>>(body)["text"];
                    lock (_lock) Messages.Add(new Received { Target = m.Groups[1].Value, Text = text, Time = DateTime.UtcNow });
                    return new Dictionary<string, object> { { "name", m.Groups[1].Value + "/messages/" + NewId("m") }, { "text", text } };
                }
            }
            status = 404;
            return Error("not_found", path);
        }

        object Graph(string path, string method, string body, ref int status)
        {
            var me = Me["microsoft"];
            if (path == "me")
                return new Dictionary<string, object> { { "id", me.Id }, { "displayName", me.Name }, { "mail", me.Email }, { "userPrincipalName", me.Email } };
            if (path == "me/memberOf/$/microsoft.graph.group")
                return new Dictionary<string, object> { { "value", Groups.Select(g => new Dictionary<string, object> { { "id", g.Item1 }, { "displayName", g.Item2 } }).ToArray() } };
            if (path == "me/joinedTeams")
                return new Dictionary<string, object> { { "value", Teams.Select(t => new Dictionary<string, object> { { "id", t.Item1 }, { "displayName", t.Item2 } }).ToArray() } };
            if (path == "me/chats")
                return new Dictionary<string, object> { { "value", Chats.Select(c => new Dictionary<string, object> { { "id", c.Key }, { "topic", c.Value.Item1 } }).ToArray() } };
            var m = Regex.Match(path, "^teams/([^/]+)/channels$");
            if (m.Success && Channels.ContainsKey(m.Groups[1].Value))
                return new Dictionary<string, object> { { "value", Channels[m.Groups[1].Value].Select(c => new Dictionary<string, object> { { "id", c.Item1 }, { "displayName", c.Item2 },
                    { "webUrl", "https://teams.microsoft.com/l/channel/" + Uri.EscapeDataString(c.Item1) + "?groupId=" + m.Groups[1].Value + "&tenantId=standin" } }).ToArray() } };
            m = Regex.Match(path, "^chats/([^/]+)/members$");
            if (m.Success && Chats.ContainsKey(m.Groups[1].Value))
                return new Dictionary<string, object> { { "value", Chats[m.Groups[1].Value].Item2.Select((n, i) => new Dictionary<string, object> { { "id", "member" + i }, { "displayName", n } }).ToArray() } };
            m = Regex.Match(path, "^(chats/[^/]+|teams/[^/]+/channels/[^/]+)/messages$");
            if (m.Success && method == "POST")
            {
                var content = (Dictionary<string, object>)_json.Deserialize<Dictionary<string, object>>(body)["body"];
                lock (_lock) Messages.Add(new Received { Target = m.Groups[1].Value, Text = (string)content["content"], Time = DateTime.UtcNow });
                status = 201;
                return new Dictionary<string, object> { { "id", NewId("msg") } };
            }
            m = Regex.Match(path, "^[^/]+/groups\\('([^']+)'\\)/Conversations$");
            if (m.Success && method == "POST" && Groups.Any(g => g.Item1 == m.Groups[1].Value))
            {
                var conversation = _json.Deserialize<Dictionary<string, object>>(body);
                lock (_lock) Messages.Add(new Received { Target = m.Groups[1].Value, Text = conversation["Topic"] + "|" + body, Time = DateTime.UtcNow });
                status = 201;
                return new Dictionary<string, object> { { "id", NewId("conv") } };
            }
            status = 404;
            return new Dictionary<string, object> { { "error", new Dictionary<string, object> { { "code", "ResourceNotFound" }, { "message", path } } } };
        }

        object Slack(string method, string bearer, System.Collections.Specialized.NameValueCollection query,
            System.Collections.Specialized.NameValueCollection form, ref int status)
        {
            if (!IsValidAccessToken("slack", bearer))
                return new Dictionary<string, object> { { "ok", false }, { "error", "invalid_auth" } };
            var me = Me["slack"];
            switch (method)
            {
                case "auth.test":
                    return new Dictionary<string, object> { { "ok", true }, { "user", me.Name }, { "user_id", me.Id }, { "team", "Stand-in" }, { "team_id", "T0STANDIN" } };
                case "users.info":
                    var user = SlackMembers.Concat(new[] { me }).FirstOrDefault(p => p.Id == query["user"]);
                    return user == null ? (object)new Dictionary<string, object> { { "ok", false }, { "error", "user_not_found" } }
                        : new Dictionary<string, object> { { "ok", true }, { "user", SlackUser(user) } };
                case "users.list":
                    return new Dictionary<string, object> { { "ok", true }, { "members", SlackMembers.Select(SlackUser).ToArray() } };
                case "conversations.open":
                    // users is taken as one id, whereas Slack also accepts a comma-separated list
                    // that opens a group DM.
                    if (!SlackMembers.Any(p => p.Id == form["users"]))
                        return new Dictionary<string, object> { { "ok", false }, { "error", "user_not_found" } };
                    return new Dictionary<string, object> { { "ok", true }, { "channel", new Dictionary<string, object> { { "id", "D" + form["users"] }, { "is_im", true }, { "user", form["users"] } } } };
                case "chat.postMessage":
                    // Any channel is accepted and recorded, whereas Slack answers
                    // channel_not_found for one that does not exist.
                    lock (_lock) Messages.Add(new Received { Target = form["channel"], Text = form["text"], Time = DateTime.UtcNow });
                    return new Dictionary<string, object> { { "ok", true }, { "channel", form["channel"] }, { "ts", DateTime.UtcNow.Ticks.ToString() } };
            }
            status = 404;
            return new Dictionary<string, object> { { "ok", false }, { "error", "unknown_method" } };
        }

        static Dictionary<string, object> SlackUser(Person p)
        {
            return new Dictionary<string, object> { { "id", p.Id }, { "name", p.Name },
                { "profile", new Dictionary<string, object> { { "first_name", p.FirstName }, { "last_name", p.LastName }, { "real_name", p.Name }, { "email", p.Email } } } };
        }

        public void Dispose()
        {
            _listener.Stop();
        }
    }
}
