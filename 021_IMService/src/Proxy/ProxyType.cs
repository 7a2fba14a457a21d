/*
 * Lists proxy kinds; NONE is an alias of None, so both share one value.
 */
namespace IMService.Proxy
{
    public enum ProxyType
    {
        None,
        NONE = None,
        Socks4,
        Socks5
    }
}
