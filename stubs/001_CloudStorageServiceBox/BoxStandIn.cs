// Stands in for the Box 2.0 REST API (api.box.com/2.0 and the upload host upload.box.com/api/2.0)
// and Box's OAuth2 endpoints (account.box.com authorize, api.box.com token and revoke) that 001's
// BoxAPI, BoxService and BoxOAuth2 call. A program of its own: it listens on 127.0.0.1 (port from
// the first argument, else a free one), prints its base address, keeps the files and folders it is
// given in memory (with a trash) and runs until its standard input closes. The service code reaches
// it through the BOX_BASE_URL setting.
//   build: mcs -out:BoxStandIn.exe -r:System.Web.Extensions BoxStandIn.cs
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Web.Script.Serialization;

namespace StandIns.Box
{
    public class BoxStandIn
    {
        class Item
        {
            public string id, type, name, parentId, created, modified, sharedLink;
            public byte[] content = new byte[0];
            public bool trashed;
            public string Sha1 { get { using (var sha = SHA1.Create()) return string.Concat(sha.ComputeHash(content).Select(b => b.ToString("x2"))); } }
        }

        const long SpaceAmount = 10L * 1024 * 1024 * 1024;
        const string Email = "box.user@example.test";
        readonly HttpListener _listener = new HttpListener();
        readonly Dictionary<string, Item> _items = new Dictionary<string, Item>();
        readonly Dictionary<string, string> _codes = new Dictionary<string, string>();
        readonly HashSet<string> _refreshTokens = new HashSet<string>();
        readonly Dictionary<string, string> _accessTokens = new Dictionary<string, string>();
        readonly JavaScriptSerializer _json = new JavaScriptSerializer();
        static readonly Encoding Latin1 = Encoding.GetEncoding(28591);
        int _next = 100;
        public string BaseAddress { get; private set; }

        public static int Main(string[] args)
        {
            int port;
            if (args.Length == 0 || !int.TryParse(args[0], out port))
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            var standIn = new BoxStandIn(port);
            Console.WriteLine(standIn.BaseAddress);
            Console.Out.Flush();
            while (Console.In.ReadLine() != null) { }
            return 0;
        }

        public BoxStandIn(int port)
        {
            BaseAddress = "http://127.0.0.1:" + port;
            _items["0"] = new Item { id = "0", type = "folder", name = "All Files", created = Now(), modified = Now() };
            _listener.Prefixes.Add(BaseAddress + "/");
            _listener.Start();
            new System.Threading.Thread(Serve) { IsBackground = true }.Start();
        }

        static string Now() { return DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ"); }

        void Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = _listener.GetContext(); } catch { return; }
                try { lock (this) Handle(ctx); }
                catch (Exception ex) { Error(ctx, 500, "internal_server_error", ex.Message); }
            }
        }

        void Handle(HttpListenerContext ctx)
        {
            var req = ctx.Request;
            string path = req.Url.AbsolutePath, method = req.HttpMethod;
            var raw = new MemoryStream();
            req.InputStream.CopyTo(raw);
            string body = Encoding.UTF8.GetString(raw.ToArray());
            if (path == "/api/oauth2/authorize")
            {
                string code = "code" + (++_next);
                _codes[code] = req.QueryString["redirect_uri"];
                // Redirects at once with a fresh code, without a sign-in page and without checking
                // client_id. Box's authorize endpoint shows its own sign-in and consent page
                // first.
                ctx.Response.Redirect(req.QueryString["redirect_uri"] + "?code=" + code + "&state=" + Uri.EscapeDataString(req.QueryString["state"] ?? ""));
                ctx.Response.Close();
                return;
            }
            if (path == "/oauth2/token")
            {
                var form = ParseForm(body);
                string grant = Get(form, "grant_type"), code = Get(form, "code") ?? "", refresh = Get(form, "refresh_token") ?? "";
                // client_id and client_secret are never checked here, while Box rejects a token
                // request without valid client credentials.
                if (grant == "authorization_code" && _codes.ContainsKey(code) && _codes[code] == Get(form, "redirect_uri"))
                    _codes.Remove(code);
                else if (grant == "refresh_token" && _refreshTokens.Remove(refresh))
                    RevokeAccess(refresh);
                else
                {
                    Send(ctx, 400, new { error = "invalid_grant", error_description = "Invalid code or refresh token" });
                    return;
                }
                // Box hands out a new refresh token with each token answer; the old one ends.
                string newRefresh = "refresh" + (++_next), access = "access" + (++_next);
                _refreshTokens.Add(newRefresh);
                _accessTokens[access] = newRefresh;
                // Access tokens here never expire despite expires_in 3600. They end only when
                // their refresh token is used or revoked, whereas Box access tokens stop working
                // after the hour.
                Send(ctx, 200, new { access_token = access, refresh_token = newRefresh, expires_in = 3600, token_type = "bearer" });
                return;
            }
            if (path == "/oauth2/revoke")
            {
                string token = Get(ParseForm(body), "token") ?? "";
                // Only refresh tokens are revoked here, so an access token sent to revoke stays
                // valid. Box also revokes an access token given to this endpoint.
                if (_refreshTokens.Remove(token)) RevokeAccess(token);
                Send(ctx, 200, null);
                return;
            }
            var auth = req.Headers["Authorization"] ?? "";
            if (!auth.StartsWith("Bearer ") || !_accessTokens.ContainsKey(auth.Substring(7)))
            {
                Error(ctx, 401, "unauthorized", "Unauthorized");
                return;
            }
            Match m;
            if (path == "/2.0/users/me")
            {
                // Always the same fixed user, whatever token is sent.
                Send(ctx, 200, new { type = "user", id = "11446498", name = "Box User", login = Email, timezone = "UTC", space_amount = SpaceAmount, space_used = Used(), max_upload_size = 2147483648L });
                return;
            }
            if (path == "/2.0/folders/trash/items" && method == "GET")
            {
                var trashed = _items.Values.Where(i => i.trashed && !(Find(i.parentId)?.trashed ?? false)).OrderBy(i => i.name).ToList();
                SendPage(ctx, req, trashed);
                return;
            }
            if (path == "/2.0/folders" && method == "POST")
            {
                var meta = Dict(body);
                var parent = Live(ParentId(meta) ?? "", "folder");
                if (parent == null) { NotFound(ctx); return; }
                if (Conflict(parent.id, (string)meta["name"], null)) { Error(ctx, 409, "item_name_in_use", "Item with the same name already exists"); return; }
                Send(ctx, 201, Json(Add(new Item { type = "folder", name = (string)meta["name"], parentId = parent.id })));
                return;
            }
            if ((m = Regex.Match(path, "^/api/2.0/files(?:/([^/]+))?/content$")).Success && method == "POST")
            {
                Upload(ctx, req, raw.ToArray(), m.Groups[1].Success ? m.Groups[1].Value : null);
                return;
            }
            if ((m = Regex.Match(path, "^/2.0/(files|folders)/([^/]+)(/copy|/content|/items|/trash|/thumbnail.png)?$")).Success)
            {
                string type = m.Groups[1].Value == "files" ? "file" : "folder", id = m.Groups[2].Value, sub = m.Groups[3].Value;
                var item = Find(id);
                if (item == null || item.type != type) { NotFound(ctx); return; }
                if (sub == "/trash")
                {
                    if (!item.trashed) { NotFound(ctx); return; }
                    if (method == "DELETE") { Purge(item); Send(ctx, 204, null); }
                    else Send(ctx, 200, Json(item));
                    return;
                }
                if (item.trashed && method == "POST" && sub == "")
                {
                    // The restore request's body (new name and parent) is ignored here, unlike
                    // Box, which accepts them.
                    var parent = Find(item.parentId);
                    if (parent == null || parent.trashed) item.parentId = "0";
                    if (Conflict(item.parentId, item.name, item.id)) { Error(ctx, 409, "item_name_in_use", "Item with the same name already exists"); return; }
                    item.trashed = false;
                    Send(ctx, 201, Json(item));
                    return;
                }
                if (item.trashed || Trashed(item)) { NotFound(ctx); return; }
                if (sub == "/content" && method == "GET") { SendBytes(ctx, req, item.content); return; }
                if (sub == "/thumbnail.png" && method == "GET")
                {
                    // Only PNG images have a thumbnail here: the image itself.
                    if (item.content.Length > 8 && item.content[1] == 'P' && item.content[2] == 'N' && item.content[3] == 'G') SendBytes(ctx, req, item.content);
                    else NotFound(ctx);
                    return;
                }
                if (sub == "/items" && method == "GET")
                {
                    SendPage(ctx, req, Children(item.id).OrderBy(i => i.type == "folder" ? 0 : 1).ThenBy(i => i.name).ToList());
                    return;
                }
                if (sub == "/copy" && method == "POST")
                {
                    var meta = Dict(body);
                    var parent = Live(ParentId(meta) ?? "", "folder");
                    if (parent == null) { NotFound(ctx); return; }
                    string name = meta.ContainsKey("name") ? (string)meta["name"] : item.name;
                    if (Conflict(parent.id, name, null)) { Error(ctx, 409, "item_name_in_use", "Item with the same name already exists"); return; }
                    Send(ctx, 201, Json(Copy(item, parent.id, name)));
                    return;
                }
                if (sub != "") { NotFound(ctx); return; }
                if (method == "GET") { Send(ctx, 200, Json(item)); return; }
                if (method == "PUT")
                {
                    var meta = Dict(body);
                    string name = meta.ContainsKey("name") ? (string)meta["name"] : item.name;
                    string parentId = ParentId(meta) ?? item.parentId;
                    if (parentId != item.parentId && (Live(parentId, "folder") == null || IsWithin(parentId, item.id))) { NotFound(ctx); return; }
                    if (Conflict(parentId, name, item.id)) { Error(ctx, 409, "item_name_in_use", "Item with the same name already exists"); return; }
                    item.name = name;
                    item.parentId = parentId;
                    // Any shared_link key, even null, creates a link, and access is always
                    // reported as open. Box removes the link when shared_link is null and uses the
                    // requested access.
                    if (meta.ContainsKey("shared_link")) item.sharedLink = BaseAddress + "/s/" + item.id;
                    item.modified = Now();
                    Send(ctx, 200, Json(item));
                    return;
                }
                if (method == "DELETE")
                {
                    if (item.id == "0") { Error(ctx, 403, "access_denied_insufficient_permissions", "The root folder cannot be deleted"); return; }
                    if (type == "file" && req.Headers["If-Match"] != null && req.Headers["If-Match"] != item.Sha1) { Error(ctx, 412, "precondition_failed", "The resource has been modified"); return; }
                    if (type == "folder" && req.QueryString["recursive"] != "true" && Children(item.id).Any()) { Error(ctx, 400, "folder_not_empty", "Cannot delete - folder not empty"); return; }
                    item.trashed = true;
                    Send(ctx, 204, null);
                    return;
                }
            }
            NotFound(ctx);
        }

        /// <summary>A new file (fileId null) or a new version of one, from the multipart form.</summary>
        void Upload(HttpListenerContext ctx, HttpListenerRequest req, byte[] raw, string fileId)
        {
            var boundary = Regex.Match(req.ContentType ?? "", "boundary=\"?([^\";]+)").Groups[1].Value;
            Dictionary<string, object> attributes = null;
            byte[] content = null;
            foreach (var part in Latin1.GetString(raw).Split(new[] { "--" + boundary }, StringSplitOptions.None))
            {
                int split = part.IndexOf("\r\n\r\n");
                if (split < 0) continue;
                string headers = part.Substring(0, split), data = part.Substring(split + 4);
                if (data.EndsWith("\r\n")) data = data.Substring(0, data.Length - 2);
                if (headers.Contains("name=\"attributes\"")) attributes = Dict(Encoding.UTF8.GetString(Latin1.GetBytes(data)));
                else if (headers.Contains("name=\"file\"")) content = Latin1.GetBytes(data);
            }
            if (attributes == null || content == null) { Error(ctx, 400, "bad_request", "attributes and file are required"); return; }
            Item item;
            if (fileId != null)
            {
                item = Find(fileId);
                if (item == null || item.type != "file" || Trashed(item)) { NotFound(ctx); return; }
                if (req.Headers["If-Match"] != null && req.Headers["If-Match"] != item.Sha1) { Error(ctx, 412, "precondition_failed", "The resource has been modified"); return; }
            }
            else
            {
                var parent = Live(ParentId(attributes) ?? "", "folder");
                if (parent == null) { NotFound(ctx); return; }
                if (Conflict(parent.id, (string)attributes["name"], null)) { Error(ctx, 409, "item_name_in_use", "Item with the same name already exists"); return; }
                item = new Item { type = "file", name = (string)attributes["name"], parentId = parent.id };
            }
            // Only the account's total space is checked here. There is no check against
            // max_upload_size, which Box enforces for each file.
            if (Used() - item.content.Length + content.Length > SpaceAmount) { Error(ctx, 403, "storage_limit_exceeded", "Account storage limit reached"); return; }
            if (fileId == null) Add(item);
            item.content = content;
            item.modified = Now();
            Send(ctx, fileId == null ? 201 : 200, new { total_count = 1, entries = new[] { Json(item) } });
        }

        Item Add(Item item)
        {
            item.id = (++_next).ToString();
            item.created = item.modified = Now();
            _items[item.id] = item;
            return item;
        }

        Item Copy(Item source, string parentId, string name)
        {
            var copy = Add(new Item { type = source.type, name = name, parentId = parentId, content = source.content });
            foreach (var child in Children(source.id).ToList()) Copy(child, copy.id, child.name);
            return copy;
        }

        void Purge(Item item)
        {
            _items.Remove(item.id);
            foreach (var child in _items.Values.Where(i => i.parentId == item.id).ToList()) Purge(child);
        }

        void RevokeAccess(string refresh)
        {
            foreach (var access in _accessTokens.Where(p => p.Value == refresh).Select(p => p.Key).ToList()) _accessTokens.Remove(access);
        }

        Item Find(string id) { Item item; return id != null && _items.TryGetValue(id, out item) ? item : null; }

        /// <summary>An item of the type that is not in the trash, itself or through a folder above.</summary>
        Item Live(string id, string type) { var item = Find(id); return item != null && item.type == type && !Trashed(item) ? item : null; }

        bool Trashed(Item item) { for (; item != null; item = Find(item.parentId)) if (item.trashed) return true; return false; }

        bool IsWithin(string id, string ancestorId) { for (var item = Find(id); item != null; item = Find(item.parentId)) if (item.id == ancestorId) return true; return false; }

        IEnumerable<Item> Children(string id) { return _items.Values.Where(i => i.parentId == id && !i.trashed); }

        bool Conflict(string parentId, string name, string exceptId) { return Children(parentId).Any(i => i.id != exceptId && string.Equals(i.name, name, StringComparison.OrdinalIgnoreCase)); }

        long Used() { return _items.Values.Sum(i => (long)i.content.Length); }

        static string ParentId(Dictionary<string, object> meta)
        {
            var parent = meta.ContainsKey("parent") ? meta["parent"] as Dictionary<string, object> : null;
            return parent != null && parent.ContainsKey("id") ? parent["id"].ToString() : null;
        }

        Dictionary<string, object> Json(Item i)
        {
            var parent = Find(i.parentId);
            var json = new Dictionary<string, object>
            {
                { "type", i.type }, { "id", i.id }, { "name", i.name }, { "created_at", i.created }, { "modified_at", i.modified },
                { "content_modified_at", i.modified }, { "size", i.type == "file" ? i.content.Length : Size(i) },
                { "parent", parent == null ? null : new Dictionary<string, object> { { "type", "folder" }, { "id", parent.id }, { "name", parent.name } } },
                { "item_status", i.trashed ? "trashed" : "active" },
                { "shared_link", i.sharedLink == null ? null : new Dictionary<string, object> { { "url", i.sharedLink }, { "access", "open" } } },
            };
            if (i.type == "file") json["sha1"] = i.Sha1;
            return json;
        }

        long Size(Item folder) { return _items.Values.Where(i => i.parentId == folder.id).Sum(i => i.type == "file" ? (long)i.content.Length : Size(i)); }

        void SendPage(HttpListenerContext ctx, HttpListenerRequest req, List<Item> items)
        {
            int offset, limit;
            if (!int.TryParse(req.QueryString["offset"], out offset)) offset = 0;
            if (!int.TryParse(req.QueryString["limit"], out limit)) limit = 100;
            Send(ctx, 200, new { total_count = items.Count, offset = offset, limit = limit, entries = items.Skip(offset).Take(limit).Select(Json).ToArray() });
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

        void NotFound(HttpListenerContext ctx) { Error(ctx, 404, "not_found", "Not Found"); }

        void Error(HttpListenerContext ctx, int status, string code, string message)
        {
            Send(ctx, status, new { type = "error", status = status, code = code, message = message });
        }

        void SendBytes(HttpListenerContext ctx, HttpListenerRequest req, byte[] data)
        {
            int start = 0, end = data.Length - 1;
            var range = Regex.Match(req.Headers["Range"] ?? "", @"bytes=(\d+)-(\d*)");
            if (range.Success)
            {
                start = int.Parse(range.Groups[1].Value);
                if (range.Groups[2].Value.Length > 0) end = Math.Min(end, int.Parse(range.Groups[2].Value));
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
    }
}
