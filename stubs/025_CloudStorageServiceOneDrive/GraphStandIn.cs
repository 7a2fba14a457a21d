// Stands in for Microsoft Graph (v1.0: the user's drive, drive items, special folders, search, upload
// sessions, copy monitors, sharing links, joined teams, channels and their files folders, group drives
// and sites)
// and the Microsoft sign-in endpoints (authorize and token, v2.0 and v1) that 025's OneDriveAPI /
// OneDriveOAuth2 and 030's TeamsSharePointAPI / TeamsSharePointOAuth2 call. It listens on
// 127.0.0.1, keeps the files it is given in memory and answers from them; the services reach it
// through the ONEDRIVE_BASE_URL and TEAMSSHAREPOINT_BASE_URL settings.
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

namespace StandIns.Graph
{
    public class GraphStandIn : IDisposable
    {
        /// <summary>The id of the user's own drive.</summary>
        public const string MyDrive = "me";

        class Item
        {
            public string id, name, driveId, parentId, created, modified;
            public bool folder;
            public byte[] content = new byte[0];
        }

        class Team
        {
            public string id, name, driveId;
            public List<KeyValuePair<string, string>> channels = new List<KeyValuePair<string, string>>(); // channel id, folder item id
        }

        class Upload
        {
            public string driveId, parentId, name;
            public MemoryStream data = new MemoryStream();
        }

        readonly HttpListener _listener = new HttpListener();
        readonly Dictionary<string, Item> _items = new Dictionary<string, Item>();
        readonly Dictionary<string, string> _roots = new Dictionary<string, string>(); // drive id, root item id
        readonly List<Team> _teams = new List<Team>();
        readonly Dictionary<string, string> _codes = new Dictionary<string, string>();
        readonly HashSet<string> _refreshTokens = new HashSet<string>();
        readonly HashSet<string> _accessTokens = new HashSet<string>();
        readonly Dictionary<string, Upload> _uploads = new Dictionary<string, Upload>();
        readonly Dictionary<string, string> _monitors = new Dictionary<string, string>();
        readonly HashSet<string> _denied = new HashSet<string>();
        readonly JavaScriptSerializer _json = new JavaScriptSerializer();
        int _next;

        public string BaseAddress { get; private set; }
        public long QuotaTotal = 5L * 1024 * 1024 * 1024 * 1024;
        public string Email = "graph.user@example.test";
        public string DisplayName = "Graph User";
        /// <summary>The scope the last code was asked for, and the extra parameters of that request.</summary>
        public string LastAuthorizeQuery;

        public GraphStandIn()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            BaseAddress = "http://127.0.0.1:" + port;
            AddDrive(MyDrive);
            _listener.Prefixes.Add(BaseAddress + "/");
            _listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        /// <summary>A team the user joined, with a drive of its own and one folder per channel.</summary>
        public string AddTeam(string name, params string[] channels)
        {
            lock (this)
            {
                var team = new Team { id = "team" + (++_next), name = name };
                team.driveId = "drive-" + team.id;
                AddDrive(team.driveId);
                foreach (var channel in channels)
                {
                    var folder = NewItem(team.driveId, _roots[team.driveId], channel, true);
                    team.channels.Add(new KeyValuePair<string, string>("19:" + (++_next) + "@thread.tacv2", folder.id));
                }
                _teams.Add(team);
                return team.id;
            }
        }

        /// <summary>A channel whose files the user may not open (a private channel he is not in).</summary>
        public void DenyChannel(string teamId, string channelName)
        {
            lock (this)
            {
                var team = _teams.First(t => t.id == teamId);
                _denied.Add(team.channels.Select(c => c.Value).First(id => Find(id).name == channelName));
            }
        }

        /// <summary>Forget every access token, as when they run out.</summary>
        public void ExpireAccessTokens() { lock (this) _accessTokens.Clear(); }

        public bool HasRefreshToken(string token) { lock (this) return _refreshTokens.Contains(token); }

        /// <summary>The content of the item of that name in a drive, or null.</summary>
        public byte[] ContentOf(string driveId, string name)
        {
            lock (this) return _items.Values.Where(i => i.driveId == driveId && i.name == name && !i.folder).Select(i => i.content).FirstOrDefault();
        }

        static string Now() { return DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"); }

        void AddDrive(string driveId)
        {
            var root = new Item { id = "root-" + driveId, name = "root", driveId = driveId, folder = true, created = Now(), modified = Now() };
            _items[root.id] = root;
            _roots[driveId] = root.id;
        }

        Item NewItem(string driveId, string parentId, string name, bool folder)
        {
            var item = new Item { id = "item" + (++_next), name = name, driveId = driveId, parentId = parentId, folder = folder, created = Now(), modified = Now() };
            _items[item.id] = item;
            return item;
        }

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
                    try { Error(ctx, 500, "generalException", ex.Message); } catch { }
                }
            }
        }

        void Handle(HttpListenerContext ctx)
        {
            var req = ctx.Request;
            string path = Uri.UnescapeDataString(req.Url.AbsolutePath);
            string method = req.HttpMethod.ToUpperInvariant();
            var raw = new MemoryStream();
            req.InputStream.CopyTo(raw);
            string body = Encoding.UTF8.GetString(raw.ToArray());
            Match m;

            if (path.EndsWith("/oauth2/v2.0/authorize") || path.EndsWith("/oauth2/authorize"))
            {
                // Unlike the Microsoft sign-in page, this shows no page and checks no client_id,
                // scope or user; it redirects at once with a new code. It never adds the state
                // parameter to the redirect, which Microsoft echoes back whenever one was sent.
                LastAuthorizeQuery = req.Url.Query;
                string code = "code" + (++_next);
                _codes[code] = req.QueryString["redirect_uri"];
                ctx.Response.Redirect(req.QueryString["redirect_uri"] + "?code=" + code);
                ctx.Response.Close();
                return;
            }
            if (path.EndsWith("/oauth2/v2.0/token") || path.EndsWith("/oauth2/token"))
            {
                var form = ParseForm(body);
                string grant = Get(form, "grant_type");
                // Only the code and redirect_uri are checked here; client_id, client_secret and a
                // PKCE code_verifier are ignored, where Microsoft's token endpoint refuses a
                // request whose client or verifier does not match.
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

            // Pre-authenticated addresses the replies hand out: copy monitors, downloads, upload sessions.
            if ((m = Regex.Match(path, "^/monitor/(.+)$")).Success)
            {
                string id;
                if (!_monitors.TryGetValue(m.Groups[1].Value, out id)) { Error(ctx, 404, "itemNotFound", "No such monitor"); return; }
                // The copy is finished before the copy request is answered, so a monitor always
                // reports completed at 100 percent, where Graph may report inProgress first.
                Send(ctx, 200, new { status = "completed", resourceId = id, percentageComplete = 100.0 });
                return;
            }
            if ((m = Regex.Match(path, "^/download/([^/]+)$")).Success)
            {
                var item = Find(m.Groups[1].Value);
                if (item == null || item.folder) { Error(ctx, 404, "itemNotFound", "Item not found"); return; }
                SendBytes(ctx, req, item.content);
                return;
            }
            if ((m = Regex.Match(path, "^/upload/(.+)$")).Success)
            {
                HandleUpload(ctx, req, method, m.Groups[1].Value, raw.ToArray());
                return;
            }

            var auth = req.Headers["Authorization"] ?? "";
            if (!auth.StartsWith("Bearer ") || !_accessTokens.Contains(auth.Substring(7)))
            {
                Error(ctx, 401, "InvalidAuthenticationToken", "Access token has expired or is not yet valid.");
                return;
            }
            if (!path.StartsWith("/v1.0/")) { Error(ctx, 404, "itemNotFound", "Unknown address"); return; }
            path = path.Substring("/v1.0".Length);

            if (path == "/me" && method == "GET")
            {
                Send(ctx, 200, new { id = "user1", mail = Email, givenName = "Graph", surname = "User", displayName = DisplayName });
                return;
            }
            if (path == "/me/drive" && method == "GET") { Send(ctx, 200, DriveJson(MyDrive)); return; }
            // Always an empty list here, whatever was shared, unlike Graph.
            if (path == "/me/drive/sharedWithMe") { Send(ctx, 200, new { value = new object[0] }); return; }
            if (path == "/me/joinedTeams")
            {
                Send(ctx, 200, new { value = _teams.Select(t => new { id = t.id, displayName = t.name, description = t.name, visibility = "private" }).ToArray() });
                return;
            }
            if ((m = Regex.Match(path, "^/teams/([^/]+)/channels$")).Success)
            {
                var team = _teams.FirstOrDefault(t => t.id == m.Groups[1].Value);
                if (team == null) { Error(ctx, 404, "NotFound", "No such team"); return; }
                Send(ctx, 200, new { value = team.channels.Select(c => new { id = c.Key, displayName = Find(c.Value).name, description = "", email = "" }).ToArray() });
                return;
            }
            if ((m = Regex.Match(path, "^/teams/([^/]+)/channels/([^/]+)/filesFolder$")).Success)
            {
                var team = _teams.FirstOrDefault(t => t.id == m.Groups[1].Value);
                var channel = team == null ? default(KeyValuePair<string, string>) : team.channels.FirstOrDefault(c => c.Key == m.Groups[2].Value);
                if (channel.Value == null) { Error(ctx, 404, "NotFound", "No such channel"); return; }
                if (_denied.Contains(channel.Value)) { Error(ctx, 403, "accessDenied", "The caller is not a member of the channel"); return; }
                Send(ctx, 200, Json(Find(channel.Value)));
                return;
            }
            if ((m = Regex.Match(path, "^/groups/([^/]+)/(drive|sites/root)$")).Success)
            {
                var team = _teams.FirstOrDefault(t => t.id == m.Groups[1].Value);
                if (team == null) { Error(ctx, 404, "NotFound", "No such group"); return; }
                if (m.Groups[2].Value == "drive")
                    Send(ctx, 200, DriveJson(team.driveId));
                else
                    Send(ctx, 200, new { id = "site-" + team.id, name = team.name, displayName = team.name, webUrl = BaseAddress + "/sites/" + team.id });
                return;
            }

            // Drive items: /me/drive/..., /drives/{id}/... or /me/drives/{id}/...
            m = Regex.Match(path, "^(?:/me/drive|/(?:me/)?drives/([^/]+))/(root|items/[^/:]+|special/[^/]+|search\\(q='.*'\\))(.*)$");
            if (!m.Success) { Error(ctx, 404, "itemNotFound", "Unknown address"); return; }
            string driveId = m.Groups[1].Success ? m.Groups[1].Value : MyDrive;
            if (!_roots.ContainsKey(driveId)) { Error(ctx, 404, "itemNotFound", "No such drive"); return; }
            string target = m.Groups[2].Value, rest = m.Groups[3].Value;
            if (target.StartsWith("search("))
            {
                rest = "/" + target;
                target = "root";
            }
            Item current;
            if (target == "root" || target == "items/root")
                current = Find(_roots[driveId]);
            else if (target.StartsWith("items/"))
                current = Find(target.Substring("items/".Length));
            else if (target.StartsWith("special/"))
                // As Graph, a special folder is a folder of the root, made when first asked for.
                current = Children(Find(_roots[driveId])).FirstOrDefault(i => i.folder && i.name == target.Substring("special/".Length))
                    ?? NewItem(driveId, _roots[driveId], target.Substring("special/".Length), true);
            else
                current = null;
            if (current == null || current.driveId != driveId) { Error(ctx, 404, "itemNotFound", "Item not found"); return; }
            HandleItem(ctx, method, current, rest, body);
        }

        void HandleItem(HttpListenerContext ctx, string method, Item item, string rest, string body)
        {
            Match m;
            if (rest == "" && method == "GET") { Send(ctx, 200, Json(item)); return; }
            // The item and its subtree leave the store at once and stop counting as used; Graph
            // moves a deleted item to the recycle bin, and the quota's deleted figure (always 0
            // here) counts it.
            if (rest == "" && method == "DELETE") { Remove(item); Send(ctx, 204, null); return; }
            if (rest == "" && method == "PATCH")
            {
                var meta = Dict(body);
                string name = meta.ContainsKey("name") ? (string)meta["name"] : item.name;
                string parentId = item.parentId;
                if (meta.ContainsKey("parentReference"))
                {
                    var parent = Find((string)((Dictionary<string, object>)meta["parentReference"])["id"]);
                    if (parent == null || !parent.folder || parent.driveId != item.driveId) { Error(ctx, 404, "itemNotFound", "Parent not found"); return; }
                    parentId = parent.id;
                }
                if (Taken(parentId, name, item)) { Error(ctx, 409, "nameAlreadyExists", "Name already exists"); return; }
                item.name = name;
                item.parentId = parentId;
                item.modified = Now();
                Send(ctx, 200, Json(item));
                return;
            }
            if (rest == "/children" && method == "GET")
            {
                Send(ctx, 200, new Dictionary<string, object> { { "value", Children(item).Select(Json).ToArray() } });
                return;
            }
            if (rest == "/children" && method == "POST")
            {
                var meta = Dict(body);
                string name = (string)meta["name"];
                if (Taken(item.id, name, null)) { Error(ctx, 409, "nameAlreadyExists", "Name already exists"); return; }
                Send(ctx, 201, Json(NewItem(item.driveId, item.id, name, meta.ContainsKey("folder"))));
                return;
            }
            if ((m = Regex.Match(rest, "^/search\\(q='(.*)'\\)$")).Success)
            {
                string q = m.Groups[1].Value.Replace("''", "'");
                // As Graph's search on business drives, it answers from the item's whole drive.
                Send(ctx, 200, new Dictionary<string, object> { { "value", Descendants(Find(_roots[item.driveId])).Where(i => i.name.IndexOf(q, StringComparison.OrdinalIgnoreCase) >= 0).Select(Json).ToArray() } });
                return;
            }
            if (rest == "/copy" && method == "POST")
            {
                var meta = Dict(body);
                var parentRef = (Dictionary<string, object>)meta["parentReference"];
                var parent = Find((string)parentRef["id"]);
                if (parent == null || !parent.folder) { Error(ctx, 404, "itemNotFound", "Parent not found"); return; }
                string name = meta.ContainsKey("name") && meta["name"] != null ? (string)meta["name"] : item.name;
                if (Taken(parent.id, name, null)) { Error(ctx, 409, "nameAlreadyExists", "Name already exists"); return; }
                var copy = CopyTree(item, parent, name);
                string monitor = "m" + (++_next);
                _monitors[monitor] = copy.id;
                ctx.Response.Headers["Location"] = BaseAddress + "/monitor/" + monitor;
                Send(ctx, 202, null);
                return;
            }
            if (rest == "/content" && method == "GET")
            {
                if (item.folder) { Error(ctx, 404, "itemNotFound", "Not a file"); return; }
                ctx.Response.StatusCode = 302;
                ctx.Response.Headers["Location"] = DownloadUrl(item);
                ctx.Response.Close();
                return;
            }
            if ((m = Regex.Match(rest, "^:/(.+):/createUploadSession$")).Success && method == "POST")
            {
                string id = "u" + (++_next);
                _uploads[id] = new Upload { driveId = item.driveId, parentId = item.id, name = m.Groups[1].Value };
                Send(ctx, 200, new { uploadUrl = BaseAddress + "/upload/" + id, expirationDateTime = DateTime.UtcNow.AddDays(1).ToString("o"), nextExpectedRanges = new[] { "0-" } });
                return;
            }
            if (rest == "/createLink" && method == "POST")
            {
                // The body's type and scope are ignored, so every link is a read-only view link;
                // Graph makes the kind of link the request asks for, such as an edit link.
                Send(ctx, 200, new { id = "link-" + item.id, roles = new[] { "read" }, link = new { type = "view", webUrl = BaseAddress + "/share/" + item.id } });
                return;
            }
            // Always an empty list here, unlike Graph, which lists the item's actual permissions.
            if (rest == "/permissions") { Send(ctx, 200, new { value = new object[0] }); return; }
            Error(ctx, 400, "invalidRequest", "Unsupported request " + method + " " + rest);
        }

        /// <summary>
        /// An upload session: each PUT carries the part named by Content-Range; once all bytes
        /// are in, the file is made (or its content replaced) and returned.
        /// </summary>
        void HandleUpload(HttpListenerContext ctx, HttpListenerRequest req, string method, string id, byte[] data)
        {
            Upload upload;
            if (!_uploads.TryGetValue(id, out upload)) { Error(ctx, 404, "itemNotFound", "Upload session not found"); return; }
            if (method == "DELETE") { _uploads.Remove(id); Send(ctx, 204, null); return; }
            if (method == "GET") { Send(ctx, 200, new { nextExpectedRanges = new[] { upload.data.Length + "-" } }); return; }
            var range = Regex.Match(req.Headers["Content-Range"] ?? "", @"bytes (\d+)-(\d+)/(\d+)");
            if (!range.Success || long.Parse(range.Groups[1].Value) != upload.data.Length) { Error(ctx, 416, "invalidRange", "Unexpected range"); return; }
            upload.data.Write(data, 0, data.Length);
            long total = long.Parse(range.Groups[3].Value);
            if (upload.data.Length < total)
            {
                Send(ctx, 202, new { nextExpectedRanges = new[] { upload.data.Length + "-" } });
                return;
            }
            _uploads.Remove(id);
            var item = Children(Find(upload.parentId)).FirstOrDefault(i => i.name == upload.name && !i.folder) ?? NewItem(upload.driveId, upload.parentId, upload.name, false);
            item.content = upload.data.ToArray();
            item.modified = Now();
            Send(ctx, 201, Json(item));
        }

        string NewAccessToken()
        {
            string token = "access" + (++_next);
            _accessTokens.Add(token);
            return token;
        }

        Item Find(string id)
        {
            Item item;
            return id != null && _items.TryGetValue(id, out item) ? item : null;
        }

        IEnumerable<Item> Children(Item folder)
        {
            return _items.Values.Where(i => i.parentId == folder.id).OrderBy(i => i.name).ToList();
        }

        IEnumerable<Item> Descendants(Item folder)
        {
            foreach (var child in Children(folder))
            {
                yield return child;
                if (child.folder)
                    foreach (var d in Descendants(child)) yield return d;
            }
        }

        bool Taken(string parentId, string name, Item except)
        {
            return _items.Values.Any(i => i.parentId == parentId && i != except && string.Equals(i.name, name, StringComparison.OrdinalIgnoreCase));
        }

        Item CopyTree(Item item, Item parent, string name)
        {
            var copy = NewItem(parent.driveId, parent.id, name, item.folder);
            copy.content = (byte[])item.content.Clone();
            foreach (var child in Children(item))
                CopyTree(child, copy, child.name);
            return copy;
        }

        void Remove(Item item)
        {
            foreach (var child in Children(item)) Remove(child);
            _items.Remove(item.id);
        }

        string PathOf(Item item)
        {
            var names = new List<string>();
            for (var p = Find(item.parentId); p != null && p.parentId != null; p = Find(p.parentId))
                names.Insert(0, p.name);
            return "/drives/" + item.driveId + "/root:" + (names.Count > 0 ? "/" + string.Join("/", names) : "");
        }

        string DownloadUrl(Item item)
        {
            return BaseAddress + "/download/" + item.id + "?sig=" + item.modified.GetHashCode();
        }

        object DriveJson(string driveId)
        {
            long used = _items.Values.Where(i => i.driveId == driveId).Sum(i => (long)i.content.Length);
            return new
            {
                id = driveId,
                name = driveId == MyDrive ? "OneDrive" : "Documents",
                driveType = "business",
                owner = new { user = new { id = "user1", displayName = DisplayName, email = Email } },
                quota = new { total = QuotaTotal, used = used, remaining = QuotaTotal - used, deleted = 0L, state = "normal" },
            };
        }

        object Json(Item i)
        {
            var json = new Dictionary<string, object>
            {
                { "id", i.id }, { "name", i.name }, { "size", (long)i.content.Length },
                { "createdDateTime", i.created }, { "lastModifiedDateTime", i.modified },
                { "webUrl", BaseAddress + "/web/" + i.id },
            };
            if (i.parentId == null)
                json["root"] = new Dictionary<string, object>();
            else
                json["parentReference"] = new { driveId = i.driveId, driveType = "business", id = i.parentId, path = PathOf(i) };
            if (i.folder)
                json["folder"] = new { childCount = Children(i).Count() };
            else
            {
                // The MIME type is fixed whatever the name, and a sha1Hash is given though the
                // drive says business; Graph derives the type from the file and gives business
                // drives a quickXorHash, not sha1Hash.
                json["file"] = new { mimeType = "application/octet-stream", hashes = new { sha1Hash = Sha1(i.content) } };
                json["@microsoft.graph.downloadUrl"] = DownloadUrl(i);
            }
            return json;
        }

        static string Sha1(byte[] data)
        {
            using (var sha = System.Security.Cryptography.SHA1.Create())
                return BitConverter.ToString(sha.ComputeHash(data)).Replace("-", "");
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

        void Error(HttpListenerContext ctx, int status, string code, string message)
        {
            Send(ctx, status, new { error = new { code = code, message = message } });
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

        public void Dispose()
        {
            _listener.Close();
        }
    }
}
