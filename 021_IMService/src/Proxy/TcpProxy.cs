/*
 * Chooses the handshake for the configured proxy type and runs it on the given stream, so the
 * caller can then use the stream as if connected to the target directly.
 */
using System.IO;

namespace IMService.Proxy
{
    internal class TcpProxy : ITcpProxy
    {
        private readonly Stream _stream;
        private readonly TcpProxyConfig _proxyConfig;
        private readonly string _targetServer;
        private readonly int _targetPort;

        public TcpProxy(Stream stream, TcpProxyConfig proxyConfig, string targetServer, int targetPort)
        {
            _stream = stream;
            _proxyConfig = proxyConfig;
            _targetServer = targetServer;
            _targetPort = targetPort;
        }

        public void ConnectProxy()
        {
            switch (_proxyConfig.ProxyType)
            {
                // With no proxy, the stream is left untouched.
                case ProxyType.None:
                    {
                        break;
                    }
                case ProxyType.Socks4:
                    {
                        ConnectSocks4Proxy();
                        break;
                    }
                case ProxyType.Socks5:
                    {
                        ConnectSocks5Proxy();
                        break;
                    }
                // Any proxy type other than None, Socks4 or Socks5 throws TcpProxyException.
                default:
                    {
                        throw new TcpProxyException();
                    }
            }
        }

        private void ConnectSocks4Proxy()
        {
            new Socks4(_stream, _proxyConfig, _targetServer, _targetPort).ConnectProxy();
        }

        private void ConnectSocks5Proxy()
        {
            new Socks5(_stream, _proxyConfig, _targetServer, _targetPort).ConnectProxy();
        }
    }
}
