// Stands in for the ZenlaRo file-share server (API v3) that 041's ZenlaRoAPI calls: server time,
// sign-in of one account by an auth key (HMAC-MD5 over source, source id, password, the server's
// minute and the application's secret, as the service builds it), bearer access tokens, the
// account's space and joined services, a folder tree ("ZenlaRo", "SharedFiles") whose files it
// keeps in memory, share links, short links and tracked shares (each of which it redirects).
// The service code reaches it through the ZENLARO_BASE_URL setting.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;

namespace StandIns.ZenlaRo
{
    /// <summary>
    /// Answers HTTP calls from an in-memory node tree with two top folders, all dispatched in
    /// Handle. Links made by Link are checked first: those under /share/ return the linked node's
    /// content, and the rest redirect with 302. Other calls are read from the path after /api/v3/.
    /// serverinfo needs no token. auth/login passes only if source id, e-mail and auth key match,
    /// the key checked for the current and the previous UTC minute, and hands out a random bearer
    /// token lasting TokenLifetime. Every other call needs an unexpired token and goes through
    /// fixed routes, then per-node routes by id. Uploads over MaxUpload give 413 and content writes
    /// over the quota give 507. The two top folders have no parent, so rename, move, copy and
    /// delete on them give 403.
    /// </summary>
    public class ZenlaRoStandIn : LoopbackFileServer
    {
        // The application's source id and secret as the service names them.
        public string SrcId = "YOUR-SRC-ID";
        public string Secret = "YOUR-SECRET";
        public string Email = "zenlaro.user@example.test";
        public string Password = "zr-pass-1";
        public string AccountType = "Standard";
        public long MaxUpload = 2L * 1024 * 1024 * 1024;
        public readonly List<JoinedService> Services = new List<JoinedService>();
        public readonly List<Dictionary<string, object>> TrackedShares = new List<Dictionary<string, object>>();
        public string LastAppVersion;
        public TimeSpan TokenLifetime = TimeSpan.FromHours(1);
        public int Logins;

        public class JoinedService
        {
            public string name;
            public bool sharingEnabled;
            public long totalSpace, usedSpace;
        }

        readonly Dictionary<string, DateTime> _tokens = new Dictionary<string, DateTime>();
        readonly Dictionary<string, string> _links = new Dictionary<string, string>();

        public ZenlaRoStandIn()
        {
            Nodes["ZenlaRo"] = new Node { id = "ZenlaRo", name = "ZenlaRo", isFolder = true };
            Nodes["SharedFiles"] = new Node { id = "SharedFiles", name = "Shared Files", isFolder = true };
        }

        static string ServerTime(DateTime time)
        {
            return time.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture);
        }

        string AuthKey(string src, DateTime minute)
        {
            var message = Encoding.UTF8.GetBytes(src + SrcId + Password + minute.ToString("yyyy-MM-dd-HH:mm") + Secret);
            using (var hmac = new HMACMD5(new byte[0]))
                return string.Concat(hmac.ComputeHash(message).Select(b => b.ToString("x2")));
        }

        object Item(Node n)
        {
            return new { id = n.id, name = n.name, isFolder = n.isFolder, parentId = n.parentId, size = n.content.Length, createdTime = Time(n.created), modifiedTime = Time(n.modified) };
        }

        string Link(string path, string target)
        {
            string code = Guid.NewGuid().ToString("N").Substring(0, 10);
            _links[path + code] = target;
            return BaseAddress + path + code;
        }

        static void Redirect(HttpListenerContext ctx, string location)
        {
            ctx.Response.StatusCode = 302;
            ctx.Response.RedirectLocation = location;
            ctx.Response.Close();
        }

        protected override void Handle(HttpListenerContext ctx)
        {
            string path = ctx.Request.Url.AbsolutePath;
            string target;
            if (_links.TryGetValue(path, out target))
            {
                if (path.StartsWith("/share/"))
                    SendContent(ctx, Get(target).content);
                else
                    Redirect(ctx, target);
                return;
            }
            string method = ctx.Request.HttpMethod;
            var call = path.Substring(path.IndexOf("/api/v3/") + 8).Split('/').Select(Uri.UnescapeDataString).ToArray();
            if (call[0] == "serverinfo")
            {
                var info = new Dictionary<string, object> { { "serverTime", ServerTime(DateTime.UtcNow) } };
                if (Query(ctx, "stringList") == "true")
                    info["stringList"] = new Dictionary<string, string> { { "release", Query(ctx, "release") }, { "build", Query(ctx, "build") }, { "src", Query(ctx, "src") } };
                SendJson(ctx, info);
                return;
            }
            if (call[0] == "auth" && call[1] == "login")
            {
                var login = ReadJson(ctx);
                var now = DateTime.UtcNow;
                var minute = new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, 0);
                string authKey = login["authKey"] as string;
                if ((string)login["srcId"] != SrcId || (string)login["email"] != Email
                    || (authKey != AuthKey((string)login["src"], minute) && authKey != AuthKey((string)login["src"], minute.AddMinutes(-1))))
                    throw new Refusal(401, "wrong e-mail or password");
                LastAppVersion = login["appVersion"] as string;
                Logins++;
                string token = Guid.NewGuid().ToString("N");
                _tokens[token] = DateTime.UtcNow + TokenLifetime;
                SendJson(ctx, new { accessToken = token, expiresTimestamp = _tokens[token].ToString("o") });
                return;
            }
            string auth = ctx.Request.Headers["Authorization"] ?? string.Empty;
            DateTime expires;
            if (!auth.StartsWith("Bearer ") || !_tokens.TryGetValue(auth.Substring(7), out expires) || expires < DateTime.UtcNow)
                throw new Refusal(401, "no valid access token");
            switch (method + " " + string.Join("/", call.Select((part, i) => i == 1 && call[0] == "folder" ? "{id}" : part)))
            {
                case "POST auth/logout":
                    _tokens.Remove(auth.Substring(7));
                    SendJson(ctx, new { });
                    return;
                case "GET user":
                    SendJson(ctx, new { email = Email, accountType = AccountType, totalSpace = QuotaLimit, usedSpace = UsedBytes(), maxUpload = MaxUpload, cloudStorage = new { services = Services } });
                    return;
                case "GET folder/{id}/items":
                    SendJson(ctx, new { items = Children(Folder(call[1]).id).Select(Item).ToArray() });
                    return;
                case "POST folder/{id}/folders":
                    SendJson(ctx, Item(Add("zf", call[1], (string)ReadJson(ctx)["name"], true)));
                    return;
                case "POST item/upload":
                {
                    var content = ReadBody(ctx);
                    if (content.Length > MaxUpload)
                        throw new Refusal(413, "file too large");
                    SendJson(ctx, Item(Add("zd", Query(ctx, "folderId"), Query(ctx, "name"), false, content)));
                    return;
                }
                case "POST shorten":
                    SendJson(ctx, new { url = Link("/s/", (string)ReadJson(ctx)["url"]) });
                    return;
                case "POST tracking/shared":
                {
                    var share = ReadJson(ctx);
                    TrackedShares.Add(share);
                    SendJson(ctx, new { url = Link("/t/", (string)share["url"]) });
                    return;
                }
            }
            var node = Get(call.Length > 1 ? call[1] : null);
            switch (method + " " + (call.Length > 2 ? call[2] : string.Empty))
            {
                case "GET ":
                    SendJson(ctx, Item(node));
                    return;
                case "GET content":
                    SendContent(ctx, node.content);
                    return;
                case "PUT content":
                {
                    var content = ReadBody(ctx);
                    if (UsedBytes() - node.content.Length + content.Length > QuotaLimit)
                        throw new Refusal(507, "quota exceeded");
                    node.content = content;
                    node.modified = DateTime.UtcNow;
                    SendJson(ctx, Item(node));
                    return;
                }
                case "POST share":
                    SendJson(ctx, new { url = Link("/share/", node.id) });
                    return;
            }
            if (node.parentId == null)
                throw new Refusal(403, "the top folders stay");
            switch (method + " " + (call.Length > 2 ? call[2] : string.Empty))
            {
                case "POST rename":
                    SendJson(ctx, Item(MoveNode(node, node.parentId, (string)ReadJson(ctx)["name"])));
                    return;
                case "POST move":
                {
                    var body = ReadJson(ctx);
                    SendJson(ctx, Item(MoveNode(node, (string)body["folderId"], body["name"] as string)));
                    return;
                }
                case "POST copy":
                {
                    var body = ReadJson(ctx);
                    SendJson(ctx, Item(CopyNode(node.isFolder ? "zf" : "zd", node, (string)body["folderId"], body["name"] as string)));
                    return;
                }
                case "DELETE ":
                    RemoveNode(node);
                    SendJson(ctx, new { });
                    return;
            }
            throw new Refusal(404, "no such call");
        }
    }
}
