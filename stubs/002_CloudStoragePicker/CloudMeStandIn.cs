// Stands in for the CloudMe web API (v1) that 002's CloudMeAPI calls: one account signed in by
// basic authentication with its user name and password, its user and user-entry records, and a
// folder tree (root, documents, trash can) whose files it keeps in memory. Answers are envelopes
// with a "body". The service code reaches it through the CLOUDME_BASE_URL setting.
using System;
using System.Linq;
using System.Net;
using System.Text;

namespace StandIns.CloudMe
{
    public class CloudMeStandIn : LoopbackFileServer
    {
        public const string RootId = "f000root";
        public string Username = "cloudme.user";
        public string Password = "cm-pass-1";
        public string Email = "cloudme.user@example.test";
        public string DisplayName = "CloudMe User";
        public readonly string UserId = "u1001";
        public long MaxFileSize = 150L * 1024 * 1024;

        public CloudMeStandIn()
        {
            Nodes[RootId] = new Node { id = RootId, name = "Cloud Drive", isFolder = true, kind = "root" };
            Nodes["f000docs"] = new Node { id = "f000docs", name = "Documents", parentId = RootId, isFolder = true, kind = "documents" };
            Nodes["f000trash"] = new Node { id = "f000trash", name = "Trash", parentId = RootId, isFolder = true, kind = "trashcan" };
        }

        object Entry(Node n)
        {
            return new { id = n.id, name = n.name, type = n.isFolder ? "folder" : "file", folderType = n.isFolder ? n.kind ?? "normal" : null, parentId = n.parentId, size = n.content.Length, created = Time(n.created), modified = Time(n.modified) };
        }

        void Send(HttpListenerContext ctx, object body)
        {
            SendJson(ctx, new { body });
        }

        protected override void Handle(HttpListenerContext ctx)
        {
            string auth = ctx.Request.Headers["Authorization"] ?? string.Empty;
            string credential = auth.StartsWith("Basic ") ? Encoding.UTF8.GetString(Convert.FromBase64String(auth.Substring(6))) : null;
            if (credential != Username + ":" + Password)
                throw new Refusal(401, "unauthorized");

            string method = ctx.Request.HttpMethod;
            var path = ctx.Request.Url.AbsolutePath.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries).Skip(1).Select(Uri.UnescapeDataString).ToArray();
            if (path.Length == 1 && path[0] == "user")
            {
                Send(ctx, new { user = new { userId = UserId, username = Username, rootId = RootId, drives = new[] { new { quotaLimit = QuotaLimit, currentSize = UsedBytes(), maxFileSize = MaxFileSize } } } });
                return;
            }
            if (path.Length == 3 && path[0] == "users" && path[2] == "entry")
            {
                if (path[1] != UserId)
                    throw new Refusal(404, "no user " + path[1]);
                Send(ctx, new { getUserEntryResponse = new { entry = new { userId = UserId, email = Email, groupId = "personal", author = new { name = DisplayName } } } });
                return;
            }
            if (path.Length < 2 || (path[0] != "folders" && path[0] != "files"))
                throw new Refusal(404, "no such call");
            var node = Get(path[1]);
            if (node.isFolder != (path[0] == "folders"))
                throw new Refusal(404, "not a " + path[0]);
            string action = path.Length > 2 ? method + " " + path[2] : method;
            switch (action)
            {
                case "GET":
                    Send(ctx, new { entry = Entry(node) });
                    return;
                case "GET entries":
                    Send(ctx, new { entries = Children(node.id).Select(Entry).ToArray() });
                    return;
                case "POST folders":
                    Send(ctx, new { entry = Entry(Add("f", node.id, Query(ctx, "name"), true)) });
                    return;
                case "PUT files":
                {
                    var content = ReadBody(ctx);
                    if (content.Length > MaxFileSize)
                        throw new Refusal(413, "file too large");
                    var same = Children(node.id).FirstOrDefault(n => !n.isFolder && string.Equals(n.name, Query(ctx, "name"), StringComparison.OrdinalIgnoreCase));
                    if (same != null)
                        RemoveNode(same);
                    Send(ctx, new { entry = Entry(Add("d", node.id, Query(ctx, "name"), false, content)) });
                    return;
                }
                case "PUT content":
                {
                    var content = ReadBody(ctx);
                    if (UsedBytes() - node.content.Length + content.Length > QuotaLimit)
                        throw new Refusal(507, "quota exceeded");
                    node.content = content;
                    node.modified = DateTime.UtcNow;
                    Send(ctx, new { entry = Entry(node) });
                    return;
                }
                case "GET content":
                    SendContent(ctx, node.content);
                    return;
            }
            if (node.kind != null && node.kind != "normal")
                throw new Refusal(403, "the account's own folders stay");
            switch (action)
            {
                case "POST rename":
                    Send(ctx, new { entry = Entry(MoveNode(node, node.parentId, Query(ctx, "name"))) });
                    return;
                case "POST move":
                    Send(ctx, new { entry = Entry(MoveNode(node, Query(ctx, "to"), Query(ctx, "name"))) });
                    return;
                case "POST copy":
                    Send(ctx, new { entry = Entry(CopyNode(node.isFolder ? "f" : "d", node, Query(ctx, "to"), Query(ctx, "name"))) });
                    return;
                case "DELETE":
                    RemoveNode(node);
                    Send(ctx, new { });
                    return;
            }
            throw new Refusal(404, "no such call");
        }
    }
}
