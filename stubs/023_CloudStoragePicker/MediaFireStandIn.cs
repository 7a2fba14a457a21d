// Stands in for the MediaFire web API (1.5) that 023's MediaFireAPI calls: sign-in of one account
// with e-mail, password and the application's SHA-1 signature (answering a session token), account
// info and limits, a folder tree ("myfiles") whose files it keeps in memory, a trash that keeps
// deleted entries (and their space) until it is emptied, uploads, and direct download links.
// Answers are JSON under "response". The service code reaches it through MEDIAFIRE_BASE_URL.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;

namespace StandIns.MediaFire
{
    public class MediaFireStandIn : LoopbackFileServer
    {
        public const string RootKey = "myfiles";
        // The application's registration as the service's ServiceFactory names it.
        public string ApplicationId = "YOUR_APPLICATION_ID";
        public string APIKey = "YOUR_API_KEY";
        public string Email = "mediafire.user@example.test";
        public string Password = "mf+pass/1=";
        public string DisplayName = "MediaFire User";
        public string Premium = "No";
        public long MaxChunkFileSize = 20L * 1024 * 1024;

        readonly HashSet<string> _sessions = new HashSet<string>();
        readonly Dictionary<string, string> _links = new Dictionary<string, string>();

        public MediaFireStandIn()
        {
            Nodes[RootKey] = new Node { id = RootKey, name = "My Files", isFolder = true };
        }

        public string Signature(string email, string password)
        {
            using (var sha1 = SHA1.Create())
                return string.Concat(sha1.ComputeHash(Encoding.UTF8.GetBytes(email + password + ApplicationId + APIKey)).Select(b => b.ToString("X2")));
        }

        object Item(Node n)
        {
            return new { key = n.id, name = n.name, parentKey = n.parentId, size = n.content.Length, created = Time(n.created), modified = Time(n.modified) };
        }

        void Send(HttpListenerContext ctx, object response)
        {
            var body = Json.Deserialize<Dictionary<string, object>>(Json.Serialize(response));
            body["result"] = "Success";
            SendJson(ctx, new { response = body });
        }

        protected override void SendError(HttpListenerContext ctx, int status, string message)
        {
            SendJson(ctx, new { response = new { result = "Error", error = status, message } }, status);
        }

        Node Key(HttpListenerContext ctx, string name, bool isFolder)
        {
            var node = Get(Query(ctx, name));
            if (node.isFolder != isFolder)
                throw new Refusal(404, "not found");
            return node;
        }

        protected override void Handle(HttpListenerContext ctx)
        {
            string path = ctx.Request.Url.AbsolutePath;
            if (path.StartsWith("/download/"))
            {
                string linked;
                if (!_links.TryGetValue(path.Split('/')[2], out linked))
                    throw new Refusal(404, "no such link");
                SendContent(ctx, Get(linked).content);
                return;
            }
            string action = path.Substring(path.IndexOf("/api/1.5/") + 9).Replace(".php", string.Empty);
            if (action == "user/get_session_token")
            {
                var form = Encoding.UTF8.GetString(ReadBody(ctx)).Split('&').Select(pair => pair.Split('='))
                    .ToDictionary(pair => pair[0], pair => Uri.UnescapeDataString(pair[1].Replace('+', ' ')));
                string password = Encoding.UTF8.GetString(Convert.FromBase64String(form["password"]));
                if (form["application_id"] != ApplicationId || form["email"] != Email || password != Password || form["signature"] != Signature(Email, Password))
                    throw new Refusal(401, "The credentials are invalid");
                string token = Guid.NewGuid().ToString("N");
                _sessions.Add(token);
                Send(ctx, new { session_token = token });
                return;
            }
            if (!_sessions.Contains(Query(ctx, "session_token") ?? string.Empty))
                throw new Refusal(401, "The session token is missing or no longer valid");
            switch (action)
            {
                case "user/get_info":
                    Send(ctx, new { user_info = new { displayName = DisplayName, email = Email, location = "US", premium = Premium, storageLimit = QuotaLimit, usedStorageSize = UsedBytes() } });
                    return;
                case "system/get_limits":
                    Send(ctx, new { limits = new { maxChunkFileSize = MaxChunkFileSize } });
                    return;
                case "device/empty_trash":
                    foreach (var trashed in Nodes.Values.Where(n => n.trashed).ToList())
                        if (Nodes.ContainsKey(trashed.id))
                            RemoveNode(trashed);
                    Send(ctx, new { });
                    return;
                case "folder/get_content":
                {
                    var children = Children(Key(ctx, "folder_key", true).id).ToList();
                    Send(ctx, new { folders = children.Where(n => n.isFolder).Select(Item).ToArray(), files = children.Where(n => !n.isFolder).Select(Item).ToArray() });
                    return;
                }
                case "folder/get_info":
                    Send(ctx, new { folder_info = Item(Key(ctx, "folder_key", true)) });
                    return;
                case "file/get_info":
                    Send(ctx, new { file_info = Item(Key(ctx, "quick_key", false)) });
                    return;
                case "folder/create":
                    Send(ctx, new { folder_info = Item(Add("fk", Query(ctx, "parent_key"), Query(ctx, "foldername"), true)) });
                    return;
                case "upload/simple":
                {
                    var folder = Key(ctx, "folder_key", true);
                    string name = Query(ctx, "filename");
                    var same = Children(folder.id).FirstOrDefault(n => !n.isFolder && string.Equals(n.name, name, StringComparison.OrdinalIgnoreCase));
                    if (same != null && Query(ctx, "action_on_duplicate") == "replace")
                        RemoveNode(same);
                    Send(ctx, new { file_info = Item(Add("qk", folder.id, name, false, ReadBody(ctx))) });
                    return;
                }
                case "file/get_links":
                {
                    string link = Guid.NewGuid().ToString("N");
                    var file = Key(ctx, "quick_key", false);
                    _links[link] = file.id;
                    Send(ctx, new { links = new { direct_download = BaseAddress + "/download/" + link + "/" + Uri.EscapeDataString(file.name) } });
                    return;
                }
                case "file/copy":
                    Send(ctx, new { file_info = Item(CopyNode("qk", Key(ctx, "quick_key", false), Query(ctx, "folder_key"), null)) });
                    return;
            }
            bool isFolder = action.StartsWith("folder/");
            var node = Key(ctx, isFolder ? "folder_key" + (action == "folder/move" ? "_src" : string.Empty) : "quick_key", isFolder);
            if (node.id == RootKey)
                throw new Refusal(403, "the top folder stays");
            string info = isFolder ? "folder_info" : "file_info";
            switch (action.Substring(action.IndexOf('/') + 1))
            {
                case "update":
                    Send(ctx, new Dictionary<string, object> { { info, Item(MoveNode(node, node.parentId, Query(ctx, isFolder ? "foldername" : "filename"))) } });
                    return;
                case "move":
                    Send(ctx, new Dictionary<string, object> { { info, Item(MoveNode(node, Query(ctx, isFolder ? "folder_key_dst" : "folder_key"), null)) } });
                    return;
                case "delete":
                    node.trashed = true;
                    Send(ctx, new { });
                    return;
                case "purge":
                    RemoveNode(node);
                    Send(ctx, new { });
                    return;
            }
            throw new Refusal(404, "no such call");
        }
    }
}
