// Shared by the loopback stand-ins of the CloudMe, MediaFire and ZenlaRo web APIs (stubs/002,
// stubs/023, stubs/041): an HTTP listener on 127.0.0.1 and the folder tree whose files each
// stand-in keeps in memory. Each stand-in speaks its own service's protocol on top of it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Web.Script.Serialization;

namespace StandIns
{
    public abstract class LoopbackFileServer : IDisposable
    {
        protected class Node
        {
            public string id, name, parentId, kind;
            public bool isFolder, trashed;
            public byte[] content = new byte[0];
            public DateTime created = DateTime.UtcNow, modified = DateTime.UtcNow;
        }

        /// <summary>An answer other than success: the status and a message.</summary>
        protected class Refusal : Exception
        {
            public readonly int Status;
            public Refusal(int status, string message) : base(message) { Status = status; }
        }

        readonly HttpListener _listener = new HttpListener();
        protected readonly Dictionary<string, Node> Nodes = new Dictionary<string, Node>();
        protected readonly JavaScriptSerializer Json = new JavaScriptSerializer();
        int _next;

        public string BaseAddress { get; private set; }
        public long QuotaLimit = 1L << 30;

        protected LoopbackFileServer()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            BaseAddress = "http://127.0.0.1:" + port;
            _listener.Prefixes.Add(BaseAddress + "/");
            _listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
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
                catch (Refusal refusal)
                {
                    SendError(ctx, refusal.Status, refusal.Message);
                }
                catch (Exception ex)
                {
                    SendError(ctx, 500, ex.Message);
                }
            }
        }

        protected abstract void Handle(HttpListenerContext ctx);

        protected virtual void SendError(HttpListenerContext ctx, int status, string message)
        {
            SendJson(ctx, new { error = status, message }, status);
        }

        protected void SendJson(HttpListenerContext ctx, object value, int status = 200)
        {
            var bytes = Encoding.UTF8.GetBytes(Json.Serialize(value));
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = "application/json";
            ctx.Response.ContentLength64 = bytes.Length;
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
            ctx.Response.Close();
        }

        /// <summary>The file's content, or the part a Range header asks for.</summary>
        protected void SendContent(HttpListenerContext ctx, byte[] content)
        {
            long from = 0, to = content.Length - 1;
            string range = ctx.Request.Headers["Range"];
            if (range != null && range.StartsWith("bytes="))
            {
                var parts = range.Substring(6).Split('-');
                from = long.Parse(parts[0]);
                if (parts[1].Length > 0)
                    to = Math.Min(to, long.Parse(parts[1]));
                ctx.Response.StatusCode = 206;
            }
            int length = (int)Math.Max(0, to - from + 1);
            ctx.Response.ContentType = "application/octet-stream";
            ctx.Response.ContentLength64 = length;
            ctx.Response.OutputStream.Write(content, (int)from, length);
            ctx.Response.Close();
        }

        protected static byte[] ReadBody(HttpListenerContext ctx)
        {
            var mem = new MemoryStream();
            ctx.Request.InputStream.CopyTo(mem);
            return mem.ToArray();
        }

        protected Dictionary<string, object> ReadJson(HttpListenerContext ctx)
        {
            return Json.Deserialize<Dictionary<string, object>>(Encoding.UTF8.GetString(ReadBody(ctx)));
        }

        protected static string Query(HttpListenerContext ctx, string name)
        {
            return ctx.Request.QueryString[name];
        }

        protected string NewId(string prefix)
        {
            return prefix + (++_next).ToString("x6");
        }

        protected Node Get(string id)
        {
            Node node;
            if (id == null || !Nodes.TryGetValue(id, out node) || node.trashed)
                throw new Refusal(404, "not found: " + id);
            return node;
        }

        protected Node Folder(string id)
        {
            var node = Get(id);
            if (!node.isFolder)
                throw new Refusal(404, "no folder: " + id);
            return node;
        }

        protected IEnumerable<Node> Children(string folderId)
        {
            return Nodes.Values.Where(n => n.parentId == folderId && !n.trashed).OrderBy(n => n.name).ToList();
        }

        /// <summary>Refuses a second entry of the same name in a folder.</summary>
        protected void CheckFree(string folderId, string name, Node except = null)
        {
            if (Children(folderId).Any(n => n != except && string.Equals(n.name, name, StringComparison.OrdinalIgnoreCase)))
                throw new Refusal(409, "exists: " + name);
        }

        protected Node Add(string prefix, string folderId, string name, bool isFolder, byte[] content = null)
        {
            Folder(folderId);
            CheckFree(folderId, name);
            if (content != null && UsedBytes() + content.Length > QuotaLimit)
                throw new Refusal(507, "quota exceeded");
            var node = new Node { id = NewId(prefix), name = name, parentId = folderId, isFolder = isFolder, content = content ?? new byte[0] };
            Nodes[node.id] = node;
            return node;
        }

        /// <summary>Moves (or renames) a node; a folder can't go into itself.</summary>
        protected Node MoveNode(Node node, string folderId, string name)
        {
            Folder(folderId);
            for (var up = folderId; up != null; up = Nodes[up].parentId)
                if (up == node.id)
                    throw new Refusal(400, "a folder can't go into itself");
            CheckFree(folderId, name ?? node.name, node);
            node.parentId = folderId;
            node.name = name ?? node.name;
            node.modified = DateTime.UtcNow;
            return node;
        }

        protected Node CopyNode(string prefix, Node node, string folderId, string name)
        {
            if (!node.isFolder && UsedBytes() + node.content.Length > QuotaLimit)
                throw new Refusal(507, "quota exceeded");
            var copy = Add(prefix, folderId, name ?? node.name, node.isFolder, (byte[])node.content.Clone());
            copy.kind = node.kind;
            foreach (var child in Children(node.id).ToList())
                CopyNode(prefix, child, copy.id, null);
            return copy;
        }

        protected void RemoveNode(Node node)
        {
            foreach (var child in Nodes.Values.Where(n => n.parentId == node.id).ToList())
                RemoveNode(child);
            Nodes.Remove(node.id);
        }

        /// <summary>Bytes of every file kept, the trashed ones too.</summary>
        public long UsedBytes()
        {
            lock (this) return Nodes.Values.Sum(n => (long)n.content.Length);
        }

        protected static string Time(DateTime time)
        {
            return time.ToString("yyyy-MM-ddTHH:mm:ssZ");
        }

        public void Dispose()
        {
            _listener.Close();
        }
    }
}
