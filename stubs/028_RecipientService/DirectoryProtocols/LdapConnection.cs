// Stands in for System.DirectoryServices.Protocols' LdapConnection (Mono has none that works): an
// LDAPv3 client over TCP (BER-encoded bind, search and unbind) for the members the directory
// contacts source calls. Signing in with an account name rather than a DN stands in for Windows'
// Negotiate bind: the account is looked up by sAMAccountName under the server's naming contexts
// and bound with its DN and the password.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace System.DirectoryServices.Protocols
{
    public class LdapConnection : IDisposable
    {
        const int InvalidCredentials = 49, ServerDown = 81;
        readonly string _host;
        readonly int _port = 389;
        readonly object _sync = new object();
        TcpClient _client;
        Stream _stream;
        int _messageId;
        bool _bound;

        public LdapConnection(string server)
        {
            int colon = server.LastIndexOf(':');
            _host = colon > 0 && server.IndexOf(':') == colon ? server.Substring(0, colon) : server;
            if (_host != server)
                _port = int.Parse(server.Substring(colon + 1));
        }

        public NetworkCredential Credential { private get; set; }

        /// <summary>
        /// Binds with Credential (anonymously without one); a refused bind throws LdapException.
        /// </summary>
        public void Bind()
        {
            lock (_sync)
            {
                // With no Credential the bind here is anonymous, whereas the real class, whose
                // default AuthType is Negotiate, signs in as the current Windows user.
                string name = Credential == null ? string.Empty : Credential.UserName;
                if (name.Length > 0 && name.IndexOf('=') < 0)
                    name = FindAccount(name);
                Ber result = Exchange(Ber.Sequence(0x60, Ber.Integer(0x02, 3), Ber.OctetString(0x04, name),
                    Ber.OctetString(0x80, Credential == null ? string.Empty : Credential.Password))).Single();
                int code = result.Children[0].ToInteger();
                if (code != 0)
                    throw new LdapException(code, code == InvalidCredentials ? "The supplied credential is invalid." : result.Children[2].ToText());
                _bound = true;
            }
        }

        public DirectoryResponse SendRequest(DirectoryRequest request)
        {
            lock (_sync)
            {
                if (!_bound)
                    Bind();
                // Only a SearchRequest is handled: any other request type throws
                // InvalidCastException here, whereas the real class also sends add, modify, delete
                // and other operations.
                return Search((SearchRequest)request);
            }
        }

        /// <summary>
        /// partialMode is ignored, and the response arrives whole at EndSendRequest; the real
        /// class, given ReturnPartialResults, lets GetPartialResults read entries as they arrive.
        /// </summary>
        public IAsyncResult BeginSendRequest(DirectoryRequest request, PartialResultProcessing partialMode, AsyncCallback callback, object state)
        {
            var task = Task<DirectoryResponse>.Factory.StartNew(s => SendRequest(request), state);
            if (callback != null)
                task.ContinueWith(t => callback(t));
            return task;
        }

        public DirectoryResponse EndSendRequest(IAsyncResult asyncResult)
        {
            return ((Task<DirectoryResponse>)asyncResult).GetAwaiter().GetResult();
        }

        public void Dispose()
        {
            lock (_sync)
            {
                if (_client == null)
                    return;
                try
                {
                    Write(Ber.Sequence(0x30, Ber.Integer(0x02, ++_messageId), new Ber(0x42, new byte[0])));
                }
                catch (IOException)
                {
                }
                _client.Close();
                _client = null;
            }
        }

        string FindAccount(string accountName)
        {
            var rootDse = Search(new SearchRequest(string.Empty, "(objectClass=*)", SearchScope.Base, "namingContexts"));
            var contexts = rootDse.Entries.Count == 0 || rootDse.Entries[0].Attributes["namingContexts"] == null
                ? new object[0] : rootDse.Entries[0].Attributes["namingContexts"].GetValues(typeof(string));
            foreach (string context in contexts)
            {
                var found = Search(new SearchRequest(context, "(sAMAccountName=" + SearchRequest.Escape(accountName) + ")", SearchScope.Subtree, "1.1"));
                if (found.Entries.Count > 0)
                    return found.Entries[0].DistinguishedName;
            }
            throw new LdapException(InvalidCredentials, "The supplied credential is invalid.");
        }

        SearchResponse Search(SearchRequest request)
        {
            var response = new SearchResponse();
            foreach (Ber message in Exchange(request.ToBer()))
            {
                // Search result references (tag 0x73) are dropped here, whereas the real
                // SearchResponse lists them in References.
                if (message.Tag == 0x64)
                {
                    var entry = new SearchResultEntry(message.Children[0].ToText());
                    foreach (Ber attribute in message.Children[1].Children)
                        entry.Attributes.Add(new DirectoryAttribute(attribute.Children[0].ToText(), attribute.Children[1].Children.Select(v => v.Data)));
                    response.Entries.Add(entry);
                }
                else if (message.Tag == 0x65)
                {
                    int code = message.Children[0].ToInteger();
                    if (code != 0)
                        throw new DirectoryOperationException(response, message.Children[2].ToText(), code);
                }
            }
            return response;
        }

        /// <summary>
        /// Sends one operation and returns the responses to it, up to the one that ends it.
        /// </summary>
        List<Ber> Exchange(Ber operation)
        {
            try
            {
                if (_client == null)
                {
                    _client = new TcpClient(_host, _port);
                    _stream = _client.GetStream();
                }
                int id = ++_messageId;
                Write(Ber.Sequence(0x30, Ber.Integer(0x02, id), operation));
                var responses = new List<Ber>();
                while (true)
                {
                    Ber message = Ber.Read(_stream);
                    if (message.Children[0].ToInteger() != id)
                        continue;
                    Ber op = message.Children[1];
                    responses.Add(op);
                    if (op.Tag != 0x64 && op.Tag != 0x73)
                        return responses;
                }
            }
            catch (Exception exception) when (exception is SocketException || exception is IOException)
            {
                Dispose();
                throw new LdapException(ServerDown, "The LDAP server is unavailable.");
            }
        }

        void Write(Ber message)
        {
            byte[] data = message.Encode();
            _stream.Write(data, 0, data.Length);
        }
    }

    public class DirectoryException : Exception
    {
        public DirectoryException(string message) : base(message) { }
    }

    public class LdapException : DirectoryException
    {
        public LdapException(int errorCode, string message) : base(message) { ErrorCode = errorCode; }
        public int ErrorCode { get; private set; }
    }

    public class DirectoryOperationException : DirectoryException
    {
        public DirectoryOperationException(DirectoryResponse response, string message, int resultCode) : base(message)
        {
            Response = response;
            ResultCode = resultCode;
        }

        public DirectoryResponse Response { get; private set; }
        public int ResultCode { get; private set; }
    }

    /// <summary>
    /// One BER element: its tag and contents, and the elements inside a constructed one.
    /// </summary>
    class Ber
    {
        public Ber(byte tag, byte[] data)
        {
            Tag = tag;
            Data = data;
        }

        public byte Tag { get; private set; }
        public byte[] Data { get; private set; }

        public List<Ber> Children
        {
            get
            {
                var children = new List<Ber>();
                using (var stream = new MemoryStream(Data))
                    while (stream.Position < stream.Length)
                        children.Add(Read(stream));
                return children;
            }
        }

        public int ToInteger()
        {
            int value = (sbyte)Data[0];
            for (int i = 1; i < Data.Length; i++)
                value = (value << 8) | Data[i];
            return value;
        }

        public string ToText()
        {
            return Encoding.UTF8.GetString(Data);
        }

        public static Ber Integer(byte tag, int value)
        {
            var bytes = new List<byte>(BitConverter.GetBytes(value).Reverse());
            while (bytes.Count > 1 && ((bytes[0] == 0 && bytes[1] < 0x80) || (bytes[0] == 0xFF && bytes[1] >= 0x80)))
                bytes.RemoveAt(0);
            return new Ber(tag, bytes.ToArray());
        }

        public static Ber OctetString(byte tag, string value)
        {
            return new Ber(tag, Encoding.UTF8.GetBytes(value));
        }

        public static Ber Sequence(byte tag, params Ber[] children)
        {
            return new Ber(tag, children.SelectMany(child => child.Encode()).ToArray());
        }

        public byte[] Encode()
        {
            var bytes = new List<byte> { Tag };
            if (Data.Length < 0x80)
                bytes.Add((byte)Data.Length);
            else
            {
                byte[] length = BitConverter.GetBytes(Data.Length).Reverse().SkipWhile(b => b == 0).ToArray();
                bytes.Add((byte)(0x80 | length.Length));
                bytes.AddRange(length);
            }
            bytes.AddRange(Data);
            return bytes.ToArray();
        }

        public static Ber Read(Stream stream)
        {
            byte tag = ReadBytes(stream, 1)[0];
            int length = ReadBytes(stream, 1)[0];
            if (length >= 0x80)
                length = ReadBytes(stream, length & 0x7F).Aggregate(0, (value, b) => (value << 8) | b);
            return new Ber(tag, ReadBytes(stream, length));
        }

        static byte[] ReadBytes(Stream stream, int count)
        {
            var buffer = new byte[count];
            for (int read = 0; read < count;)
            {
                int n = stream.Read(buffer, read, count - read);
                if (n <= 0)
                    throw new IOException("The connection was closed.");
                read += n;
            }
            return buffer;
        }
    }
}
