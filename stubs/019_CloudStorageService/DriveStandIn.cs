// Stands in for the Google Drive v3 REST service and Google's OAuth2 endpoints (authorize, token,
// revoke, userinfo) that 019's GoogleDriveAPI and GoogleDriveOAuth2 call. It listens on 127.0.0.1,
// keeps the files it is given in memory and answers from them (uploads beyond QuotaLimit are refused);
// the service code reaches it through the GOOGLEDRIVE_BASE_URL setting.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web.Script.Serialization;

namespace StandIns.GoogleDrive
{
    public class DriveStandIn : IDisposable
    {
        public const string RootId = "root0";

        class Item
        {
            public string id, name, mimeType, created, modified;
            public List<string> parents = new List<string>();
            public bool trashed;
            public byte[] content = new byte[0];
        }

        readonly HttpListener _listener = new HttpListener();
        readonly Dictionary<string, Item> _items = new Dictionary<string, Item>();
        readonly Dictionary<string, string> _codes = new Dictionary<string, string>();
        readonly HashSet<string> _refreshTokens = new HashSet<string>();
        readonly HashSet<string> _accessTokens = new HashSet<string>();
        readonly Dictionary<string, Dictionary<string, object>> _uploads = new Dictionary<string, Dictionary<string, object>>();
        readonly JavaScriptSerializer _json = new JavaScriptSerializer();
        int _next;

        public string BaseAddress { get; private set; }
        public long QuotaLimit = 15L * 1024 * 1024 * 1024;
        public string Email = "drive.user@example.test";
        public int TokenRequests;

        public DriveStandIn()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            BaseAddress = "http://127.0.0.1:" + port;
            _items[RootId] = new Item { id = RootId, name = "My Drive", mimeType = "application/vnd.google-apps.folder", created = Now(), modified = Now() };
            _listener.Prefixes.Add(BaseAddress + "/");
            _listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        /// <summary>Run on its own: prints the base address and serves until stdin ends.</summary>
        public static void Main()
        {
            Console.WriteLine(new DriveStandIn().BaseAddress);
            while (Console.In.ReadLine() != null) { }
        }

        /// <summary>Forget every access token, as when they run out.</summary>
        public void ExpireAccessTokens() { lock (this) _accessTokens.Clear(); }

        public bool HasRefreshToken(string token) { lock (this) return _refreshTokens.Contains(token); }

        static string Now() { return DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"); }

        void Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = _listener.GetContext(); } catch { return; }
                try
                {
                    lock (this) Handle(ctx);
                }
                catch (Exception ex)
                {
                    Send(ctx, 500, new { error = new { code = 500, message = ex.Message, errors = new[] { new { reason = "backendError" } } } });
                }
            }
        }

        void Handle(HttpListenerContext ctx)
        {
            var req = ctx.Request;
            string path = req.Url.AbsolutePath;
            var raw = new MemoryStream();
            req.InputStream.CopyTo(raw);
            string body = Encoding.UTF8.GetString(raw.ToArray());
            if (path == "/o/oauth2/auth")
            {
                // Redirects straight back with a code: there is no consent page, client_id and
                // response_type are not checked, and state is not carried over. Google asks the
                // user first and returns state with the code.
                string code = "code" + (++_next);
                _codes[code] = req.QueryString["redirect_uri"];
                ctx.Response.Redirect(req.QueryString["redirect_uri"] + "?code=" + code + "&scope=" + Uri.EscapeDataString(req.QueryString["scope"] ?? ""));
                ctx.Response.Close();
                return;
            }
            if (path == "/o/oauth2/token")
            {
                TokenRequests++;
                var form = ParseForm(body);
                string grant = Get(form, "grant_type");
                // Only the code and redirect_uri are checked, and client_id and client_secret are
                // not read. Google's token endpoint refuses a request without valid client
                // credentials.
                if (grant == "authorization_code" && _codes.ContainsKey(Get(form, "code") ?? "") && _codes[form["code"]] == Get(form, "redirect_uri"))
                {
                    _codes.Remove(form["code"]);
                    string refresh = "refresh" + (++_next);
                    _refreshTokens.Add(refresh);
                    Send(ctx, 200, new { access_token = NewAccessToken(), refresh_token = refresh, expires_in = 3600, token_type = "Bearer" });
                }
                else if (grant == "refresh_token" && _refreshTokens.Contains(Get(form, "refresh_token") ?? ""))
                    Send(ctx, 200, new { access_token = NewAccessToken(), expires_in = 3600, token_type = "Bearer" });
                else
                    Send(ctx, 400, new { error = "invalid_grant", error_description = "Bad code or refresh token" });
                return;
            }
            if (path == "/o/oauth2/revoke")
            {
                _refreshTokens.Remove(req.QueryString["token"] ?? "");
                Send(ctx, 200, new { });
                return;
            }
            var auth = req.Headers["Authorization"] ?? "";
            if (!auth.StartsWith("Bearer ") || !_accessTokens.Contains(auth.Substring(7)))
            {
                Send(ctx, 401, new { error = new { code = 401, message = "Invalid Credentials", errors = new[] { new { reason = "authError" } } } });
                return;
            }
            if (path == "/oauth2/v3/userinfo") { Send(ctx, 200, new { sub = "1", email = Email, name = "Drive User" }); return; }
            if (path == "/drive/v3/about")
            {
                // Usage includes trashed files and usageInDriveTrash is always 0, whereas Drive
                // reports the size of trashed files in that field.
                long used = _items.Values.Sum(i => (long)i.content.Length);
                Send(ctx, 200, new { user = new { displayName = "Drive User", emailAddress = Email, permissionId = "1" }, storageQuota = new { limit = QuotaLimit, usage = used, usageInDrive = used, usageInDriveTrash = 0 }, maxUploadSize = 5L << 40 });
                return;
            }
            Match m;
            if (path == "/drive/v3/files/trash" && req.HttpMethod == "DELETE")
            {
                foreach (var item in _items.Values.Where(i => i.trashed).ToList()) Remove(item);
                Send(ctx, 204, null);
                return;
            }
            // Every match comes back in one page with all fields, whatever pageSize, pageToken or
            // fields ask for. Drive pages the list and returns only a default few fields per file.
            if (path == "/drive/v3/files" && req.HttpMethod == "GET") { Send(ctx, 200, new { kind = "drive#fileList", files = Query(req.QueryString["q"]).Select(Json).ToArray() }); return; }
            if (path == "/drive/v3/files" && req.HttpMethod == "POST") { Send(ctx, 200, Json(Create(Dict(body), null))); return; }
            if ((m = Regex.Match(path, "^/drive/v3/files/([^/]+)/copy$")).Success)
            {
                var src = Find(m.Groups[1].Value);
                if (src == null) { NotFound(ctx); return; }
                var meta = Dict(body);
                var copy = Create(new Dictionary<string, object> { { "name", meta.ContainsKey("name") ? meta["name"] : src.name }, { "mimeType", src.mimeType }, { "parents", meta.ContainsKey("parents") ? meta["parents"] : src.parents.ToArray() } }, src.content);
                Send(ctx, 200, Json(copy));
                return;
            }
            if ((m = Regex.Match(path, "^/drive/v3/files/([^/]+)$")).Success)
            {
                var item = Find(m.Groups[1].Value);
                if (item == null) { NotFound(ctx); return; }
                if (req.HttpMethod == "GET" && req.QueryString["alt"] == "media") { SendBytes(ctx, req, item.content); return; }
                if (req.HttpMethod == "GET") { Send(ctx, 200, Json(item)); return; }
                if (req.HttpMethod == "DELETE") { Remove(item); Send(ctx, 204, null); return; }
                if (req.HttpMethod == "PATCH")
                {
                    var meta = Dict(body);
                    if (meta.ContainsKey("name")) item.name = (string)meta["name"];
                    if (meta.ContainsKey("trashed")) item.trashed = (bool)meta["trashed"];
                    // Each parameter is taken as a single id, while Drive reads addParents and
                    // removeParents as comma-separated lists.
                    if (req.QueryString["removeParents"] != null) item.parents.Remove(req.QueryString["removeParents"]);
                    if (req.QueryString["addParents"] != null) item.parents.Add(req.QueryString["addParents"]);
                    item.modified = Now();
                    Send(ctx, 200, Json(item));
                    return;
                }
            }
            if ((m = Regex.Match(path, "^/upload/drive/v3/files/?([^/]*)$")).Success)
            {
                string fileId = m.Groups[1].Value;
                if (req.QueryString["uploadType"] == "resumable" && req.QueryString["upload_id"] == null)
                {
                    if (fileId.Length > 0 && Find(fileId) == null) { NotFound(ctx); return; }
                    string uploadId = "upload" + (++_next);
                    var meta = body.Length > 0 ? Dict(body) : new Dictionary<string, object>();
                    meta["__fileId"] = fileId;
                    _uploads[uploadId] = meta;
                    ctx.Response.Headers["Location"] = BaseAddress + "/upload/drive/v3/files?uploadType=resumable&upload_id=" + uploadId;
                    Send(ctx, 200, null);
                    return;
                }
                // Outside a resumable session the whole body becomes the content, so a multipart
                // body is kept raw and an upload with no file id ends in 404. Drive splits
                // multipart bodies and creates a new file.
                var content = raw.ToArray();
                if (_items.Values.Sum(i => (long)i.content.Length) + content.Length > QuotaLimit)
                {
                    Send(ctx, 403, new { error = new { code = 403, message = "The user's Drive storage quota has been exceeded.", errors = new[] { new { reason = "storageQuotaExceeded" } } } });
                    return;
                }
                // The session's data must come in one request. Drive also takes it in
                // Content-Range chunks, answering 308 until the last one.
                if (req.QueryString["upload_id"] != null)
                {
                    var meta = _uploads[req.QueryString["upload_id"]];
                    _uploads.Remove(req.QueryString["upload_id"]);
                    string target = (string)meta["__fileId"];
                    Item item = target.Length > 0 ? Find(target) : Create(meta, null);
                    item.content = content;
                    item.modified = Now();
                    Send(ctx, 200, Json(item));
                    return;
                }
                var existing = Find(fileId);
                if (existing == null) { NotFound(ctx); return; }
                existing.content = content;
                existing.modified = Now();
                Send(ctx, 200, Json(existing));
                return;
            }
            NotFound(ctx);
        }

        string NewAccessToken()
        {
            string token = "access" + (++_next);
            _accessTokens.Add(token);
            return token;
        }

        Item Find(string id)
        {
            if (id == "root") id = RootId;
            Item item;
            return _items.TryGetValue(id, out item) ? item : null;
        }

        Item Create(Dictionary<string, object> meta, byte[] content)
        {
            var item = new Item { id = "file" + (++_next), name = meta.ContainsKey("name") ? (string)meta["name"] : "Untitled", created = Now(), modified = Now(), content = content ?? new byte[0] };
            item.mimeType = meta.ContainsKey("mimeType") && meta["mimeType"] != null ? (string)meta["mimeType"] : "application/octet-stream";
            if (meta.ContainsKey("parents") && meta["parents"] is System.Collections.IEnumerable)
                foreach (var p in (System.Collections.IEnumerable)meta["parents"]) item.parents.Add(p.ToString() == "root" ? RootId : p.ToString());
            if (item.parents.Count == 0) item.parents.Add(RootId);
            _items[item.id] = item;
            return item;
        }

        void Remove(Item item)
        {
            _items.Remove(item.id);
            foreach (var child in _items.Values.Where(i => i.parents.Contains(item.id)).ToList()) Remove(child);
        }

        /// <summary>The parts of the list query the service sends: trashed, parents, name and fullText.</summary>
        IEnumerable<Item> Query(string q)
        {
            IEnumerable<Item> items = _items.Values.Where(i => i.id != RootId);
            q = q ?? "";
            // Clauses match only as written, with no spaces around = and no backslash-escaped
            // quotes, both of which Drive allows. Anything else in q is ignored rather than
            // refused.
            if (q.Contains("trashed=false")) items = items.Where(i => !i.trashed);
            else if (Regex.IsMatch(q, @"^trashed\b")) items = items.Where(i => i.trashed);
            var m = Regex.Match(q, @"'([^']*)' in parents");
            if (m.Success) { var parent = m.Groups[1].Value == "root" ? RootId : m.Groups[1].Value; items = items.Where(i => i.parents.Contains(parent)); }
            m = Regex.Match(q, @"name contains '([^']*)'");
            // This is a case-insensitive substring match, whereas Drive's contains on name matches
            // only a prefix.
            if (m.Success) { var s = Uri.UnescapeDataString(m.Groups[1].Value); items = items.Where(i => i.name.IndexOf(s, StringComparison.OrdinalIgnoreCase) >= 0); }
            m = Regex.Match(q, @"fullText contains '([^']*)'");
            if (m.Success) { var s = Uri.UnescapeDataString(m.Groups[1].Value); items = items.Where(i => i.name.IndexOf(s, StringComparison.OrdinalIgnoreCase) >= 0 || Encoding.UTF8.GetString(i.content).IndexOf(s, StringComparison.OrdinalIgnoreCase) >= 0); }
            m = Regex.Match(q, @"name='([^']*)'");
            if (m.Success) { var s = Uri.UnescapeDataString(m.Groups[1].Value); items = items.Where(i => i.name == s); }
            return items.OrderBy(i => i.name).ToList();
        }

        object Json(Item i)
        {
            return new Dictionary<string, object>
            {
                { "kind", "drive#file" }, { "id", i.id }, { "name", i.name }, { "mimeType", i.mimeType }, { "trashed", i.trashed },
                { "parents", i.parents.ToArray() }, { "createdTime", i.created }, { "modifiedTime", i.modified },
                { "size", (long)i.content.Length }, { "ownedByMe", true },
                { "capabilities", new { canEdit = true, canComment = true, canShare = true, canCopy = true, canReadRevisions = true } },
            };
        }

        Dictionary<string, object> Dict(string body)
        {
            return string.IsNullOrWhiteSpace(body) ? new Dictionary<string, object>() : _json.Deserialize<Dictionary<string, object>>(body);
        }

        static Dictionary<string, string> ParseForm(string body)
        {
            return body.Split('&').Where(p => p.Length > 0).Select(p => p.Split(new[] { '=' }, 2))
                .ToDictionary(p => Uri.UnescapeDataString(p[0]), p => p.Length > 1 ? Uri.UnescapeDataString(p[1].Replace('+', ' ')) : "");
        }

        static string Get(Dictionary<string, string> d, string k) { string v; return d.TryGetValue(k, out v) ? v : null; }

        void NotFound(HttpListenerContext ctx)
        {
            Send(ctx, 404, new { error = new { code = 404, message = "File not found", errors = new[] { new { reason = "notFound" } } } });
        }

        void SendBytes(HttpListenerContext ctx, HttpListenerRequest req, byte[] data)
        {
            int start = 0, end = data.Length - 1;
            var range = Regex.Match(req.Headers["Range"] ?? "", @"bytes=(\d+)-(\d*)");
            if (range.Success)
            {
                start = int.Parse(range.Groups[1].Value);
                if (range.Groups[2].Value.Length > 0) end = Math.Min(end, int.Parse(range.Groups[2].Value));
                // The 206 is sent without the Content-Range header HTTP requires for it, and
                // suffix ranges such as bytes=-500 are not read.
                ctx.Response.StatusCode = 206;
            }
            int len = Math.Max(0, end - start + 1);
            ctx.Response.ContentLength64 = len;
            ctx.Response.OutputStream.Write(data, start, len);
            ctx.Response.Close();
        }

        void Send(HttpListenerContext ctx, int status, object value)
        {
            ctx.Response.StatusCode = status;
            if (value != null)
            {
                var bytes = Encoding.UTF8.GetBytes(_json.Serialize(value));
                ctx.Response.ContentType = "application/json";
                ctx.Response.ContentLength64 = bytes.Length;
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
            }
            ctx.Response.Close();
        }

        public void Dispose()
        {
            _listener.Close();
        }
    }
}
