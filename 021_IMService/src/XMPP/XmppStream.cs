/*
 * Root of the stage chain that owns the TCP connection and the Stream every stage shares. The
 * constructor starts a long-running task that resolves the server if needed and connects, either
 * directly or through a proxy. That task is the ConnectTask the first stage waits on. Later stages
 * replace Stream, as StartTLS does with TLS, and Close shuts both the current stream and the
 * socket.
 */
using System;
using System.IO;
using System.Threading;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Net;
using IMService.Proxy;
namespace IMService.XMPP
{
    internal class XmppStream : IXmppStream
    {
        XmppConfig _xmppConfig;
        CancellationToken _cancellationToken;
        TcpClient _tcpClient;
        Stream _stream;
        Task _task;

        public XmppStream(XmppConfig xmppConfig, CancellationToken cancellationToken)
        {
            _xmppConfig = xmppConfig;
            _cancellationToken = cancellationToken;

            // Passing the token means a token cancelled before the task starts leaves it cancelled
            // without connecting.
            _task = Task.Factory.StartNew(delegate
            {
                XMPPServerLookup();
                Connect();
            }, _cancellationToken, TaskCreationOptions.LongRunning, TaskScheduler.Default);
        }
        public XmppConfig XmppConfig
        {
            get
            {
                return _xmppConfig;
            }
        }

        public Stream Stream
        {
            get
            {
                return _stream;
            }
            set
            {
                _stream = value;
            }
        }

        public Task ConnectTask
        {
            get
            {
                return _task;
            }
        }

        public void Close()
        {
            if (_stream != null)
            {
                _stream.Close();
            }
            if (_tcpClient != null)
            {
                _tcpClient.Close();
            }
        }

        void XMPPServerLookup()
        {
            // A configured server skips the lookup; otherwise the domain is resolved to a server
            // and port written back into the shared config.
            if (_xmppConfig.Server != string.Empty)
            {
                return;
            }
            XmppAPI.XMPPServerLookup(_xmppConfig.Domain, out _xmppConfig.Server, out _xmppConfig.Port);
        }

        void Connect()
        {
            // With a proxy, the socket goes to the proxy, which is then asked to reach the XMPP
            // server and port.
            if (_xmppConfig.ProxyConfig.ProxyType != ProxyType.NONE)
            {
                ProxyConnection();
                return;
            }
            TcpConnenction(_xmppConfig.Server, _xmppConfig.Port);
        }

        void ProxyConnection()
        {
            try
            {
                TcpConnenction(_xmppConfig.ProxyConfig.Hostname, _xmppConfig.ProxyConfig.Port);
                // The proxy handshake runs over the raw network stream before any XMPP data. Any
                // failure, including the connection to the proxy itself, becomes a
                // TcpProxyException wrapping the cause.
                ITcpProxy tp = new TcpProxy(_stream, _xmppConfig.ProxyConfig, _xmppConfig.Server, _xmppConfig.Port);
                tp.ConnectProxy();
            }
            catch (Exception e)
            {
                throw new TcpProxyException(e);
            }
        }

        void TcpConnenction(string hostname,int port)
        {
            try
            {
                IPAddress address;
                IPAddress[] ipAddresses = null;
                // A literal address is used as given; a host name is resolved by DNS, and
                // TcpClient tries the returned addresses.
                if (!IPAddress.TryParse(hostname, out address))
                {
                    ipAddresses = Dns.GetHostEntry(hostname).AddressList;
                }

                _tcpClient = new TcpClient();
                if (address != null)
                {
                    _tcpClient.Connect(address, port);
                }
                else
                {
                    _tcpClient.Connect(ipAddresses, port);
                }
               
                _stream = _tcpClient.GetStream();
            }
            catch (Exception e)
            {
                // DNS and socket errors both surface as XMPPConnectionException.
                throw new XMPPConnectionException(e);
            }
        }
    }    
}
