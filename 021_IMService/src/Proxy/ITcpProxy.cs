/*
 * Declares a single parameterless ConnectProxy operation for proxy types to implement.
 */
namespace IMService.Proxy
{
    interface ITcpProxy
    {
        void ConnectProxy();
    }
}
