/*
 * Base for each stage of connection setup. A stage wraps the previous stage's stream as its own
 * IXmppStream, so the stages form a chain that shares one underlying Stream. A stage's Negotiation
 * starts only after the previous task completes. Negotiation writes the stage's opening data, and
 * ReadCircle then reads, decodes and feeds text to a fresh XmppParser, whose callback is the
 * stage's OnParseElement, until a handler completes _tcs.
 */
using System.IO;
using System.Text;
using System.Threading;
using IMService.XML;
using System.Threading.Tasks;

namespace IMService.XMPP
{
    internal abstract class XmppNegotiation : IXmppStream
    {
        /// <summary>
        /// About 1 MB per read; the char buffer is sized for the worst-case decode of that many
        /// bytes.
        /// </summary>
        protected static readonly int READ_BUFFERSIZE = 1024000;
        protected IXmppStream _xmppStream;
        protected readonly CancellationToken _cancellationToken;
        protected readonly TaskCompletionSource<VoidTaskResult> _tcs;
        protected readonly ElementParser _parser;

        public XmppNegotiation(IXmppStream xmppStream, CancellationToken cancellationToken)
        {
            _xmppStream = xmppStream;
            _cancellationToken = cancellationToken;
            // Each stage has its own parser, so text left in one stage's buffer is not carried
            // over to the next stage.
            _parser = new XmppParser(OnParseElement);
            _tcs = new TaskCompletionSource<VoidTaskResult>();

            // Start is deferred until the previous stage's task completes.
            xmppStream.ConnectTask.ContinueWithTCS(_tcs, Negotiation);
        }

        public XmppConfig XmppConfig
        {
            get
            {
                return _xmppStream.XmppConfig;
            }
        }

        public Stream Stream 
        {
            get
            {
                return _xmppStream.Stream;
            }
            // The setter passes the new stream down the chain to the root XmppStream, which is how
            // StartTLS swaps in TLS for every stage.
            set
            {
                _xmppStream.Stream = value;
            }
        }

        public Task ConnectTask
        {
            get
            {
                return _tcs.Task;
            }
        }

        public void Close()
        {
            _xmppStream.Close();
        }

        protected virtual void Negotiation()
        {
            DoNegotiation().ContinueWithTCS(_tcs, () => ReadCircle());
        }

        protected virtual Task DoNegotiation()
        {
            return _xmppStream.Stream.WriteAsync(XmppAPI.StreamHeader(_xmppStream.XmppConfig), _cancellationToken);
        }

        protected abstract void OnParseElement(Element element);

        protected void ReadCircle()
        {
            byte[] receiveData = new byte[READ_BUFFERSIZE];
            // A stateful Decoder keeps a multi-byte UTF-8 char that is split between two reads
            // intact.
            Decoder decoder = Encoding.UTF8.GetDecoder();
            char[] receiveChars = new char[Encoding.UTF8.GetMaxCharCount(READ_BUFFERSIZE)];
            // The loop ends once a handler completes _tcs; an exception thrown by a handler
            // propagates out of Parse and ends it too.
            while (!_tcs.Task.IsCompleted)
            {
                if (_cancellationToken.IsCancellationRequested)
                {
                    _tcs.TrySetCanceled();
                    break;
                }
                int readLength = _xmppStream.Stream.Read(receiveData, 0, receiveData.Length);
                // Zero bytes means the peer closed the connection.
                if (readLength == 0)
                {
                    throw new XMPPConnectionException();
                }
                int charLength = decoder.GetChars(receiveData, 0, readLength, receiveChars, 0);
                string readStr = new string(receiveChars, 0, charLength);
                _parser.Parse(readStr);
            }
        }
    }
}
