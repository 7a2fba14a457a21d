// Stands in for the contact sources' web services on 127.0.0.1: the OAuth2 sign-in, token and
// revoke endpoints (Google, Microsoft, Slack, Yahoo), Google People, Microsoft Graph contacts and
// users, the Slack Web API and Yahoo's userinfo and CardDAV address books. Each host is served under
// its own path prefix; point the RECIPIENTS_*_URL settings at BaseUrl + prefix.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;

namespace ContactsStandIn
{
    public class Person
    {
        public string Id, First, Last, Email, Company, Phone;
    }

    public class ContactsServer : IDisposable
    {
        public static readonly string[,] Prefixes =
        {
            { "RECIPIENTS_GOOGLE_ACCOUNTS_URL", "/google-accounts" },
            { "RECIPIENTS_GOOGLE_PEOPLE_URL", "/google-people" },
            { "RECIPIENTS_MICROSOFT_LOGIN_URL", "/ms-login" },
            { "RECIPIENTS_MICROSOFT_GRAPH_URL", "/ms-graph" },
            { "RECIPIENTS_SLACK_URL", "/slack" },
            { "RECIPIENTS_YAHOO_LOGIN_URL", "/yahoo-login" },
            { "RECIPIENTS_YAHOO_CARDDAV_URL", "/yahoo-carddav" },
        };

        readonly HttpListener _listener = new HttpListener();
        readonly object _sync = new object();
        readonly Dictionary<string, string> _codes = new Dictionary<string, string>();      // code -> user
        readonly Dictionary<string, string> _refresh = new Dictionary<string, string>();    // refresh -> user
        readonly Dictionary<string, string> _access = new Dictionary<string, string>();     // access -> user
        int _next;

        /// <summary>
        /// The signed-in user (email) and the people each source lists for it.
        /// </summary>
        public string UserEmail = "owner@example.org";
        public string UserFirst = "Olive", UserLast = "Owner";
        public List<Person> People = new List<Person>();
        public List<string> Requests = new List<string>();

        public ContactsServer()
        {
            for (int port = new Random().Next(20000, 40000); ; port++)
            {
                try
                {
                    BaseUrl = "http://127.0.0.1:" + port;
                    _listener.Prefixes.Add(BaseUrl + "/");
                    _listener.Start();
                    break;
                }
                catch (HttpListenerException)
                {
                    _listener.Prefixes.Clear();
                }
            }
            _listener.BeginGetContext(OnContext, null);
        }

        public string BaseUrl { get; private set; }

        /// <summary>
        /// Points every source's setting at this server (environment of the current process).
        /// </summary>
        public void SetEnvironment()
        {
            for (int i = 0; i < Prefixes.GetLength(0); i++)
                Environment.SetEnvironmentVariable(Prefixes[i, 0], BaseUrl + Prefixes[i, 1]);
        }

        /// <summary>
        /// A refresh token the source would have issued earlier to the user.
        /// </summary>
        public string IssueRefreshToken()
        {
            lock (_sync)
            {
                string token = "rt-" + (++_next);
                _refresh[token] = UserEmail;
                return token;
            }
        }

        /// <summary>
        /// An access token the source would have issued earlier to the user.
        /// </summary>
        public string IssueAccessToken()
        {
            lock (_sync)
            {
                string token = "at-" + (++_next);
                _access[token] = UserEmail;
                return token;
            }
        }

        public bool IsRevoked(string refreshToken)
        {
            lock (_sync) return !_refresh.ContainsKey(refreshToken);
        }

        public void Dispose()
        {
            _listener.Close();
        }

        void OnContext(IAsyncResult ar)
        {
            HttpListenerContext context;
            try
            {
                context = _listener.EndGetContext(ar);
                _listener.BeginGetContext(OnContext, null);
            }
            catch (Exception)
            {
                return;
            }
            try
            {
                Handle(context);
            }
            catch (Exception ex)
            {
                Reply(context, 500, "text/plain", ex.Message);
            }
        }

        void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            string path = request.Url.AbsolutePath;
            string body = new System.IO.StreamReader(request.InputStream).ReadToEnd();
            lock (_sync) Requests.Add(request.HttpMethod + " " + path);
            var query = HttpUtility.ParseQueryString(request.Url.Query);
            var form = HttpUtility.ParseQueryString(body);

            if (path.EndsWith("/o/oauth2/auth") || path.EndsWith("/oauth2/v2.0/authorize") || path.EndsWith("/oauth/v2/authorize") || path.EndsWith("/oauth2/request_auth"))
            {
                // The user is signed in at the source and consents at once.
                string code;
                lock (_sync) { code = "code-" + (++_next); _codes[code] = UserEmail; }
                context.Response.Redirect(query["redirect_uri"] + "?code=" + code + "&state=" + query["state"]);
                context.Response.Close();
                return;
            }
            if (path.EndsWith("/o/oauth2/token") || path.EndsWith("/oauth2/v2.0/token") || path.EndsWith("/api/oauth.v2.access") || path.EndsWith("/oauth2/get_token"))
            {
                Token(context, form);
                return;
            }
            if (path.EndsWith("/o/oauth2/revoke") || path.EndsWith("/api/auth.revoke"))
            {
                // Only the refresh token named in the query is dropped; the access tokens issued
                // with it stay valid, where Google's revoke ends the whole grant.
                lock (_sync) _refresh.Remove(query["token"]);
                Json(context, "{\"ok\":true}");
                return;
            }

            string user = Authorized(request);
            if (user == null)
            {
                // Every source gets 401 here, Slack included, whose Web API answers a bad token
                // with status 200 and ok:false; the ok:false field is sent to all of them.
                Reply(context, 401, "application/json", "{\"error\":\"invalid_token\",\"ok\":false}");
                return;
            }
            if (path.StartsWith("/google-people")) GooglePeople(context, path, query);
            else if (path.StartsWith("/ms-graph")) Graph(context, path);
            else if (path.StartsWith("/slack")) Slack(context, path);
            else if (path.StartsWith("/yahoo-login")) Json(context, string.Format("{{\"email\":\"{0}\",\"given_name\":\"{1}\",\"family_name\":\"{2}\"}}", UserEmail, UserFirst, UserLast));
            else if (path.StartsWith("/yahoo-carddav")) CardDav(context, path, body);
            else Reply(context, 404, "text/plain", "not found");
        }

        void Token(HttpListenerContext context, System.Collections.Specialized.NameValueCollection form)
        {
            string user;
            lock (_sync)
            {
                string grant = form["grant_type"];
                if (grant == "authorization_code" && _codes.TryGetValue(form["code"] ?? string.Empty, out user))
                    _codes.Remove(form["code"]);
                else if (grant == "refresh_token" && _refresh.TryGetValue(form["refresh_token"] ?? string.Empty, out user)) { }
                else
                {
                    Reply(context, 400, "application/json", "{\"error\":\"invalid_grant\",\"error_description\":\"Bad code or refresh token.\"}");
                    return;
                }
                string access = "at-" + (++_next);
                _access[access] = user;
                // A refresh grant hands back the same refresh token it was given, and client_id,
                // client_secret and redirect_uri are not checked, where an OAuth2 token endpoint
                // checks the client and that redirect_uri matches the authorization request.
                string refresh = form["refresh_token"] ?? "rt-" + (++_next);
                _refresh[refresh] = user;
                // expires_in is reported, but an access token never lapses here.
                Json(context, string.Format("{{\"access_token\":\"{0}\",\"refresh_token\":\"{1}\",\"expires_in\":3600,\"token_type\":\"Bearer\",\"ok\":true}}", access, refresh));
            }
        }

        string Authorized(HttpListenerRequest request)
        {
            string header = request.Headers["Authorization"] ?? string.Empty;
            string user;
            lock (_sync)
                return header.StartsWith("Bearer ") && _access.TryGetValue(header.Substring(7), out user) ? user : null;
        }

        static string Str(string value)
        {
            return "\"" + (value ?? string.Empty).Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
        }

        string GooglePerson(Person p)
        {
            return string.Format("{{\"resourceName\":{0},\"names\":[{{\"metadata\":{{\"primary\":true}},\"displayName\":{1},\"givenName\":{2},\"familyName\":{3}}}],\"emailAddresses\":[{{\"value\":{4},\"type\":\"work\"}}],\"organizations\":[{{\"metadata\":{{\"primary\":true}},\"name\":{5}}}],\"phoneNumbers\":[{{\"metadata\":{{\"primary\":true}},\"value\":{6},\"type\":\"work\"}}]}}",
                Str("people/" + p.Id), Str(p.First + " " + p.Last), Str(p.First), Str(p.Last), Str(p.Email), Str(p.Company), Str(p.Phone));
        }

        void GooglePeople(HttpListenerContext context, string path, System.Collections.Specialized.NameValueCollection query)
        {
            if (path.EndsWith("/v1/people/me"))
                Json(context, string.Format("{{\"names\":[{{\"displayName\":{0}}}],\"emailAddresses\":[{{\"value\":{1}}}]}}", Str(UserFirst + " " + UserLast), Str(UserEmail)));
            else if (path.EndsWith("/v1/people/me/connections"))
            {
                // Two pages: the first person, then the rest.
                bool second = query["pageToken"] == "p2";
                // pageSize is ignored, unlike the People API, where it sets the page length; with
                // an empty People list the first page is empty yet still names page p2.
                var page = second ? People.Skip(1) : People.Take(1);
                Json(context, "{\"connections\":[" + string.Join(",", page.Select(GooglePerson)) + "]" + (second ? "" : ",\"nextPageToken\":\"p2\"") + "}");
            }
            else if (path.EndsWith("/v1/otherContacts"))
                Json(context, "{\"otherContacts\":[]}");
            else
                Reply(context, 404, "text/plain", "not found");
        }

        void Graph(HttpListenerContext context, string path)
        {
            // Contacts come back in one response with no @odata.nextLink whatever $top asks, and
            // contact folders and users always list nothing.
            if (path.EndsWith("/v1.0/me"))
                Json(context, string.Format("{{\"mail\":{0},\"displayName\":{1},\"userPrincipalName\":{0}}}", Str(UserEmail), Str(UserFirst + " " + UserLast)));
            else if (path.EndsWith("/v1.0/me/contacts"))
                Json(context, "{\"value\":[" + string.Join(",", People.Select(p => string.Format("{{\"id\":{0},\"givenName\":{1},\"surname\":{2},\"displayName\":{3},\"companyName\":{4},\"emailAddresses\":[{{\"name\":{3},\"address\":{5}}}],\"businessPhones\":[{6}]}}",
                    Str(p.Id), Str(p.First), Str(p.Last), Str(p.First + " " + p.Last), Str(p.Company), Str(p.Email), Str(p.Phone)))) + "]}");
            else if (path.EndsWith("/v1.0/me/contactfolders") || path.EndsWith("/v1.0/users"))
                Json(context, "{\"value\":[]}");
            else
                Reply(context, 404, "text/plain", "not found");
        }

        void Slack(HttpListenerContext context, string path)
        {
            // users.list returns every person in one response with no cursor in response_metadata,
            // and auth.test and users.info always name user U0 whatever the token.
            if (path.EndsWith("/api/auth.test"))
                Json(context, "{\"ok\":true,\"user_id\":\"U0\"}");
            else if (path.EndsWith("/api/users.info"))
                Json(context, string.Format("{{\"ok\":true,\"user\":{{\"id\":\"U0\",\"profile\":{{\"real_name\":{0},\"email\":{1}}}}}}}", Str(UserFirst + " " + UserLast), Str(UserEmail)));
            else if (path.EndsWith("/api/users.list"))
                Json(context, "{\"ok\":true,\"members\":[" + string.Join(",", People.Select(p => string.Format("{{\"id\":{0},\"profile\":{{\"first_name\":{1},\"last_name\":{2},\"real_name\":{3},\"email\":{4},\"phone\":{5}}}}}",
                    Str(p.Id), Str(p.First), Str(p.Last), Str(p.First + " " + p.Last), Str(p.Email), Str(p.Phone)))) + "]}");
            else
                Reply(context, 404, "text/plain", "not found");
        }

        void CardDav(HttpListenerContext context, string path, string body)
        {
            const string Head = "<d:multistatus xmlns:d=\"DAV:\" xmlns:c=\"urn:ietf:params:xml:ns:carddav\">";
            string rest = path.Substring("/yahoo-carddav".Length);
            string xml;
            // The Depth header is not read, and on the book any method other than PROPFIND is
            // answered as an addressbook-multiget, returning each card whose href appears anywhere
            // in the body; every card has the ETag "1".
            if (rest == "/")
                xml = Head + "<d:response><d:href>/</d:href><d:propstat><d:prop><d:current-user-principal><d:href>/principals/owner/</d:href></d:current-user-principal></d:prop></d:propstat></d:response></d:multistatus>";
            else if (rest == "/principals/owner/")
                xml = Head + "<d:response><d:href>/principals/owner/</d:href><d:propstat><d:prop><c:addressbook-home-set><d:href>/books/owner/</d:href></c:addressbook-home-set></d:prop></d:propstat></d:response></d:multistatus>";
            else if (rest == "/books/owner/")
                xml = Head + "<d:response><d:href>/books/owner/</d:href><d:propstat><d:prop><d:resourcetype><d:collection/></d:resourcetype></d:prop></d:propstat></d:response>"
                    + "<d:response><d:href>/books/owner/main/</d:href><d:propstat><d:prop><d:resourcetype><d:collection/><c:addressbook/></d:resourcetype></d:prop></d:propstat></d:response></d:multistatus>";
            else if (rest == "/books/owner/main/" && context.Request.HttpMethod == "PROPFIND")
                xml = Head + string.Concat(People.Select(p => "<d:response><d:href>/books/owner/main/" + p.Id + ".vcf</d:href><d:propstat><d:prop><d:getetag>\"1\"</d:getetag></d:prop></d:propstat></d:response>")) + "</d:multistatus>";
            else if (rest == "/books/owner/main/")
                xml = Head + string.Concat(People.Where(p => body.Contains("/" + p.Id + ".vcf")).Select(p => "<d:response><d:href>/books/owner/main/" + p.Id + ".vcf</d:href><d:propstat><d:prop><c:address-data>"
                    + SecurityElementEscape("BEGIN:VCARD\r\nVERSION:3.0\r\nUID:" + p.Id + "\r\nFN:" + p.First + " " + p.Last + "\r\nN:" + p.Last + ";" + p.First + ";;;\r\nORG:" + p.Company + "\r\nEMAIL;TYPE=INTERNET:" + p.Email + "\r\nTEL;TYPE=WORK:" + p.Phone + "\r\nEND:VCARD\r\n")
                    + "</c:address-data></d:prop></d:propstat></d:response>")) + "</d:multistatus>";
            else
            {
                Reply(context, 404, "text/plain", "not found");
                return;
            }
            Reply(context, 207, "application/xml", xml);
        }

        static string SecurityElementEscape(string text)
        {
            return System.Security.SecurityElement.Escape(text).Replace("\r", "&#13;");
        }

        static void Json(HttpListenerContext context, string json)
        {
            Reply(context, 200, "application/json", json);
        }

        static void Reply(HttpListenerContext context, int status, string contentType, string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            context.Response.StatusCode = status;
            context.Response.ContentType = contentType;
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
    }
}
