using IMService.Proxy;

namespace IMService.XMPP
{
    /// <summary>
    /// Where and how an XMPP stream connects. Server and Port are fields, so the SRV lookup can
    /// fill them in place; an empty Server asks for the lookup of Domain.
    /// </summary>
    public class XmppConfig
    {
        public string Server;
        public int Port;
        public string Domain;
        public string Resource;
        public bool UseSSL;
        public TcpProxyConfig ProxyConfig;

        public XmppConfig(string server, string domain, int port, string resource, bool useSSL, TcpProxyConfig proxyConfig)
        {
            Server = server;
            Domain = domain;
            Port = port;
            Resource = resource;
            UseSSL = useSSL;
            ProxyConfig = proxyConfig;
        }
    }
}
