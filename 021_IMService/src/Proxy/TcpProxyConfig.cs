namespace IMService.Proxy
{
    /// <summary>
    /// This is a mutable value type, so a copy doesn't share changes with the original. The
    /// Password is either Base64 of UTF-8 text or plain text, as the SOCKS5 login shows.
    /// </summary>
    public struct TcpProxyConfig
    {
        public ProxyType ProxyType;
        public string Hostname;
        public int Port;
        public string Username;
        public string Password;

        public TcpProxyConfig(ProxyType proxyType, string hostname, int port, string username, string password)
        {
            ProxyType = proxyType;
            Hostname = hostname;
            Port = port;
            Username = username;
            Password = password;
        }
    }
}
