namespace IMService.Proxy
{
    /// <summary>
    /// This is a mutable value type, so a copy doesn't share changes with the original. The
    /// Password is plain text, as the user typed it.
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
