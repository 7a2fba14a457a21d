// Stands in for the WD My Cloud services that 024's NASCloudAPI calls: the config service (which
// hands out the other addresses), the sign-in service (authorize, token, userinfo), the device
// service (the user's devices), the share service, and each device's proxy file API (/sdk/v2 and
// /sdk/v3 files, resumable uploads, searches, file permissions). It listens on 127.0.0.1, keeps
// the files it is given in memory, one tree per device, and answers from them; the service code
// reaches it through the NASCLOUD_BASE_URL setting. It reads HTTP from the socket itself: Mono's
// HttpListener refuses the body-less PUT and POST requests of the resumable upload (411), which
// Mono's client sends without a Content-Length.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web.Script.Serialization;

namespace StandIns.NASCloud
{
    public class NasStandIn : IDisposable
    {
        public const string FolderMimeType = "application/x.wd.dir";

        class Item
        {
            public string id, name, mimeType, parentId, created, modified;
            public byte[] content = new byte[0];
        }

        class Device
        {
            public string id, name;
            public readonly Dictionary<string, Item> items = new Dictionary<string, Item>();
        }

        readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 0);
        readonly List<Device> _devices = new List<Device>();
        readonly Dictionary<string, string> _codes = new Dictionary<string, string>();
        readonly HashSet<string> _refreshTokens = new HashSet<string>();
        readonly HashSet<string> _accessTokens = new HashSet<string>();
        readonly JavaScriptSerializer _json = new JavaScriptSerializer { MaxJsonLength = int.MaxValue };
        int _next;

        public string BaseAddress { get; private set; }
        public string Email = "nas.user@example.test";
        public string UserId = "auth0|nasuser1";
        public int TokenRequests;
        /// <summary>Refuse every authorization code, as for a sign-in the user did not finish.</summary>
        public bool RefuseCodes;

        public NasStandIn(params string[] deviceNames)
        {
            _listener.Start();
            BaseAddress = "http://127.0.0.1:" + ((IPEndPoint)_listener.LocalEndpoint).Port;
            foreach (var name in deviceNames)
            {
                var device = new Device { id = "device" + (++_next), name = name };
                device.items["root"] = new Item { id = "root", name = name, mimeType = FolderMimeType, parentId = "", created = Now(), modified = Now() };
                _devices.Add(device);
            }
            new Thread(Serve) { IsBackground = true }.Start();
        }

        /// <summary>Forget every access token, as when they run out.</summary>
        public void ExpireAccessTokens() { lock (this) _accessTokens.Clear(); }

        public bool HasRefreshToken(string token) { lock (this) return _refreshTokens.Contains(token); }

        /// <summary>The content of a file of that name on any device, or null.</summary>
        public byte[] FileContent(string name)
        {
            lock (this)
            {
                var item = _devices.SelectMany(d => d.items.Values).FirstOrDefault(i => i.name == name && i.mimeType != FolderMimeType);
                return item == null ? null : item.content;
            }
        }

        static string Now() { return DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ"); }

        /// <summary>Each connection on a thread of its own, request after request.</summary>
        void Serve()
        {
            while (true)
            {
                TcpClient client;
                try { client = _listener.AcceptTcpClient(); } catch { return; }
                new Thread(() =>
                {
                    using (client)
                    {
                        Context ctx;
                        try
                        {
                            while ((ctx = Context.Read(client.GetStream(), BaseAddress)) != null)
                            {
                                try
                                {
                                    lock (this) Handle(ctx);
                                }
                                catch (Exception ex) when (!(ex is IOException))
                                {
                                    Send(ctx, 500, new { label = "internalError", message = ex.Message });
                                }
                            }
                        }
                        catch (IOException)
                        {
                            // The client went away.
                        }
                    }
                }) { IsBackground = true }.Start();
            }
        }

        /// <summary>The parts of a request and its answer that the handlers use.</summary>
        class Context
        {
            /// <summary>
            /// Request and Response are one object, so the request's headers and the response's
            /// share one Headers collection, unlike HttpListenerContext, where they are separate.
            /// </summary>
            public readonly Context Request, Response;
            public Uri Url;
            public string HttpMethod;
            public NameValueCollection QueryString = new NameValueCollection();
            public WebHeaderCollection Headers = new WebHeaderCollection();
            public Stream InputStream;
            public int StatusCode = 200;
            public string ContentType;
            /// <summary>
            /// ContentLength64 is set by the handlers but never read: Close writes Content-Length
            /// from what OutputStream holds, where HttpListenerResponse sends the value set here.
            /// </summary>
            public long ContentLength64;
            public readonly MemoryStream OutputStream = new MemoryStream();
            Stream _net;

            Context() { Request = Response = this; }

            public static Context Read(Stream net, string baseAddress)
            {
                var ctx = new Context { _net = net };
                var head = new List<string>();
                var line = new StringBuilder();
                int b;
                while ((b = net.ReadByte()) >= 0)
                {
                    if (b == '\n' && head.Count == 0 && line.Length == 0) continue;
                    if (b == '\n')
                    {
                        if (line.Length == 0) break;
                        head.Add(line.ToString());
                        line.Clear();
                    }
                    else if (b != '\r') line.Append((char)b);
                }
                if (head.Count == 0) return null;
                var first = head[0].Split(' ');
                ctx.HttpMethod = first[0];
                ctx.Url = new Uri(baseAddress + first[1]);
                foreach (var h in head.Skip(1)) ctx.Headers.Add(h.Substring(0, h.IndexOf(':')), h.Substring(h.IndexOf(':') + 1).Trim());
                foreach (var pair in ctx.Url.Query.TrimStart('?').Split('&').Where(p => p.Length > 0).Select(p => p.Split(new[] { '=' }, 2)))
                    ctx.QueryString[Uri.UnescapeDataString(pair[0])] = pair.Length > 1 ? Uri.UnescapeDataString(pair[1].Replace('+', ' ')) : "";
                if ((ctx.Headers["Expect"] ?? "").ToLowerInvariant() == "100-continue")
                {
                    var go = Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n");
                    net.Write(go, 0, go.Length);
                }
                // The body is read only by its Content-Length, so a chunked body is not decoded,
                // unlike HttpListener, which reads Transfer-Encoding: chunked bodies.
                var body = new byte[long.Parse(ctx.Headers["Content-Length"] ?? "0")];
                for (int read = 0, n; read < body.Length && (n = net.Read(body, read, body.Length - read)) > 0; read += n) { }
                ctx.InputStream = new MemoryStream(body);
                return ctx;
            }

            public void Redirect(string url)
            {
                StatusCode = 302;
                Headers["Location"] = url;
            }

            public void Close()
            {
                // Every status goes out with the reason phrase "Status", and of the response
                // headers only Content-Length, Content-Type and Location are written, while
                // HttpListenerResponse sends the standard phrase and every header that was set.
                var head = new StringBuilder("HTTP/1.1 " + StatusCode + " Status\r\nContent-Length: " + OutputStream.Length + "\r\n");
                if (ContentType != null) head.Append("Content-Type: " + ContentType + "\r\n");
                if (Headers["Location"] != null) head.Append("Location: " + Headers["Location"] + "\r\n");
                var bytes = Encoding.ASCII.GetBytes(head + "\r\n");
                _net.Write(bytes, 0, bytes.Length);
                OutputStream.WriteTo(_net);
                _net.Flush();
            }
        }

        void Handle(Context ctx)
        {
            var req = ctx.Request;
            string path = Uri.UnescapeDataString(req.Url.AbsolutePath);
            var raw = new MemoryStream();
            req.InputStream.CopyTo(raw);
            string body = Encoding.UTF8.GetString(raw.ToArray());
            if (path == "/config/v1/config")
            {
                var urls = new Dictionary<string, object>
                {
                    { "service.auth0.url", BaseAddress + "/auth0" }, { "service.device.url", BaseAddress + "/devices" }, { "service.share.url", BaseAddress + "/shares" },
                };
                Send(ctx, 200, new { data = new { componentMap = new Dictionary<string, object> { { "cloud.service.urls", urls } } } });
                return;
            }
            if (path == "/auth0/authorize")
            {
                string code = "code" + (++_next);
                _codes[code] = req.QueryString["redirect_uri"];
                ctx.Response.Redirect(req.QueryString["redirect_uri"] + "?code=" + code);
                ctx.Response.Close();
                return;
            }
            if (path == "/auth0/oauth/token")
            {
                TokenRequests++;
                // The code comes as JSON, a refresh token as a form.
                var form = body.TrimStart().StartsWith("{") ? Dict(body).ToDictionary(p => p.Key, p => p.Value as string) : ParseForm(body);
                string grant = Get(form, "grant_type");
                if (grant == "authorization_code" && !RefuseCodes && _codes.ContainsKey(Get(form, "code") ?? "") && _codes[form["code"]] == Get(form, "redirect_uri"))
                {
                    _codes.Remove(form["code"]);
                    string refresh = "refresh" + (++_next);
                    _refreshTokens.Add(refresh);
                    // expires_in is reported, but an access token stays valid until
                    // ExpireAccessTokens clears it, unlike an OAuth2 server, where it lapses after
                    // that many seconds; client_id and client_secret are not checked.
                    Send(ctx, 200, new { access_token = NewAccessToken(), refresh_token = refresh, expires_in = 3600, token_type = "Bearer" });
                }
                else if (grant == "refresh_token" && _refreshTokens.Contains(Get(form, "refresh_token") ?? ""))
                    Send(ctx, 200, new { access_token = NewAccessToken(), expires_in = 3600, token_type = "Bearer" });
                else
                    Send(ctx, 403, new { error = "invalid_grant", error_description = "Invalid authorization code" });
                return;
            }
            var auth = req.Headers["Authorization"] ?? "";
            if (!auth.StartsWith("Bearer ") || !_accessTokens.Contains(auth.Substring(7)))
            {
                // A missing or unknown bearer token gets 401 with an empty body and no
                // WWW-Authenticate header, which Close never writes, though an OAuth2 resource
                // server sends one with its 401.
                Send(ctx, 401, null);
                return;
            }
            if (path == "/auth0/userinfo")
            {
                Send(ctx, 200, new { sub = UserId, email = Email, email_verified = true, name = Email, nickname = "nasuser" });
                return;
            }
            if (path == "/devices/device/v1/user/" + UserId)
            {
                Send(ctx, 200, new { data = _devices.Select(d => new { deviceId = d.id, name = d.name, type = "mycloud", network = new { internalDNSName = d.id + ".local", proxyURL = BaseAddress + "/nas/" + d.id } }).ToArray() });
                return;
            }
            if (path == "/shares/v1/shares" && req.HttpMethod == "POST")
            {
                var share = Dict(body);
                string shareId = "share" + (++_next);
                Send(ctx, 200, new { data = new { shareId = shareId, url = BaseAddress + "/s/" + shareId, userIds = new[] { (string)share["ownerId"] }, authId = "auth" + shareId } });
                return;
            }
            var m = Regex.Match(path, "^/nas/([^/]+)(/.*)$");
            var device = m.Success ? _devices.FirstOrDefault(d => d.id == m.Groups[1].Value) : null;
            if (device == null) { Send(ctx, 404, null); return; }
            HandleDevice(ctx, device, m.Groups[2].Value, body, raw.ToArray());
        }

        /// <summary>One device's proxy file API.</summary>
        void HandleDevice(Context ctx, Device device, string path, string body, byte[] raw)
        {
            var req = ctx.Request;
            string method = req.HttpMethod;
            string filesURL = BaseAddress + "/nas/" + device.id + "/sdk/v2/files/";
            Match m;
            if (path == "/sdk/v2/files" && method == "POST")
            {
                var item = Create(device, MultipartJson(body));
                if (item == null) { Send(ctx, 409, null); return; }
                ctx.Response.Headers["Location"] = filesURL + item.id;
                Send(ctx, 201, null);
                return;
            }
            if (path == "/sdk/v2/files/resumable" && method == "POST")
            {
                var item = Create(device, MultipartJson(body));
                if (item == null) { Send(ctx, 409, null); return; }
                ctx.Response.Headers["Location"] = filesURL + item.id + "/resumable";
                Send(ctx, 201, null);
                return;
            }
            if (path == "/sdk/v2/filesSearch/parents")
            {
                var children = device.items.Values.Where(i => i.parentId == req.QueryString["ids"]).OrderBy(i => i.name).ToList();
                Page(ctx, children.Select(Json).ToList(), "files");
                return;
            }
            if (path == "/sdk/v2/filesSearch/parentAndName")
            {
                var item = device.items.Values.FirstOrDefault(i => i.parentId == req.QueryString["parentID"] && i.name == req.QueryString["name"]);
                if (item == null) Send(ctx, 404, null); else Send(ctx, 200, Json(item));
                return;
            }
            if (path == "/sdk/v2/filesSearch/text")
            {
                string q = req.QueryString["q"] ?? "";
                var found = device.items.Values.Where(i => i.id != "root" && i.name.IndexOf(q, StringComparison.OrdinalIgnoreCase) >= 0).OrderBy(i => i.name);
                Page(ctx, found.Select(i => (object)new { file = Json(i) }).ToList(), "matches");
                return;
            }
            if (path == "/sdk/v1/filePerms" && method == "POST")
            {
                Send(ctx, Find(device, (string)Dict(body)["fileID"]) == null ? 404 : 204, null);
                return;
            }
            if ((m = Regex.Match(path, "^/sdk/v[23]/files/([^/]+)(/.*)?$")).Success)
            {
                var item = Find(device, m.Groups[1].Value);
                string rest = m.Groups[2].Value;
                if (item == null) { Send(ctx, 404, null); return; }
                if (rest == "" && method == "GET") { Send(ctx, 200, Json(item)); return; }
                if (rest == "" && method == "DELETE") { Remove(device, item); Send(ctx, 204, null); return; }
                if (rest == "" && method == "PATCH")
                {
                    var meta = Dict(body);
                    string name = meta.ContainsKey("name") ? (string)meta["name"] : item.name;
                    string parentId = meta.ContainsKey("parentID") ? (string)meta["parentID"] : item.parentId;
                    if (Find(device, parentId) == null) { Send(ctx, 404, null); return; }
                    if (device.items.Values.Any(i => i != item && i.parentId == parentId && i.name == name)) { Send(ctx, 409, null); return; }
                    item.name = name;
                    item.parentId = parentId;
                    item.modified = Now();
                    Send(ctx, 204, null);
                    return;
                }
                if (rest == "/content" && method == "GET") { SendBytes(ctx, req, item.content); return; }
                if (rest == "/resumable" && method == "POST")
                {
                    if (req.QueryString["truncate"] == "true") item.content = new byte[0];
                    ctx.Response.Headers["Location"] = filesURL + item.id + "/resumable";
                    Send(ctx, 201, null);
                    return;
                }
                if (rest == "/resumable" && method == "DELETE") { Remove(device, item); Send(ctx, 204, null); return; }
                if (rest == "/resumable/content" && method == "PUT")
                {
                    if (req.QueryString["done"] == "true") { item.modified = Now(); Send(ctx, 204, null); return; }
                    // A part is taken only where the file's content ends.
                    long offset = long.Parse(req.QueryString["offset"] ?? "0");
                    if (offset != item.content.Length) { Send(ctx, 409, null); return; }
                    item.content = item.content.Concat(raw).ToArray();
                    Send(ctx, 204, null);
                    return;
                }
            }
            Send(ctx, 404, null);
        }

        /// <summary>Pages of at most limit entries; the page token is the offset of the next page.</summary>
        void Page(Context ctx, List<object> all, string field)
        {
            int limit = int.Parse(ctx.Request.QueryString["limit"] ?? "1000");
            int offset = int.Parse(ctx.Request.QueryString["pageToken"] ?? "0");
            var page = all.Skip(offset).Take(limit).ToArray();
            string next = offset + limit < all.Count ? (offset + limit).ToString() : "";
            Send(ctx, 200, new Dictionary<string, object> { { field, page }, { "pageToken", next } });
        }

        /// <summary>The JSON part of a multipart/related body.</summary>
        Dictionary<string, object> MultipartJson(string body)
        {
            int start = body.IndexOf('{'), end = body.LastIndexOf('}');
            return Dict(body.Substring(start, end - start + 1));
        }

        /// <summary>A new item under an existing parent; null where the parent holds that name already.</summary>
        Item Create(Device device, Dictionary<string, object> meta)
        {
            string parentId = (string)meta["parentID"];
            string name = (string)meta["name"];
            if (Find(device, parentId) == null || device.items.Values.Any(i => i.parentId == parentId && i.name == name))
                return null;
            var item = new Item { id = "item" + (++_next), name = name, parentId = parentId, created = Now(), modified = Now() };
            item.mimeType = meta.ContainsKey("mimeType") ? (string)meta["mimeType"] : "application/octet-stream";
            device.items[item.id] = item;
            return item;
        }

        static Item Find(Device device, string id)
        {
            Item item;
            return id != null && device.items.TryGetValue(id, out item) ? item : null;
        }

        static void Remove(Device device, Item item)
        {
            device.items.Remove(item.id);
            foreach (var child in device.items.Values.Where(i => i.parentId == item.id).ToList()) Remove(device, child);
        }

        string NewAccessToken()
        {
            string token = "access" + (++_next);
            _accessTokens.Add(token);
            return token;
        }

        static object Json(Item i)
        {
            var json = new Dictionary<string, object>
            {
                { "id", i.id }, { "name", i.name }, { "mimeType", i.mimeType }, { "parentID", i.parentId },
                { "cTime", i.created }, { "mTime", i.modified }, { "eTag", "\"" + i.modified + "\"" },
            };
            if (i.mimeType != FolderMimeType) json["size"] = (long)i.content.Length;
            return json;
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

        static void SendBytes(Context ctx, Context req, byte[] data)
        {
            int start = 0, end = data.Length - 1;
            // Only the bytes=start- and bytes=start-end forms are read; a suffix range such as
            // bytes=-500 is ignored and the whole file goes out with 200. A 206 carries no
            // Content-Range header, and a start at the end of the file (bytes=10- on a 10-byte
            // file gives len = 9 - 10 + 1 = 0) gets 206 with an empty body, where HTTP needs
            // Content-Range and answers such a range with 416.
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

        /// <summary>Errors carry no body: the service tells them by their status.</summary>
        void Send(Context ctx, int status, object value)
        {
            ctx.Response.StatusCode = status;
            var bytes = value == null ? new byte[0] : Encoding.UTF8.GetBytes(_json.Serialize(value));
            if (value != null) ctx.Response.ContentType = "application/json";
            ctx.Response.ContentLength64 = bytes.Length;
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
            ctx.Response.Close();
        }

        public void Dispose()
        {
            _listener.Stop();
        }
    }
}
