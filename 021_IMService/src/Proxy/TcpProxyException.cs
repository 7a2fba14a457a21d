/*
 * Exception thrown when a proxy handshake fails or the proxy type is unsupported; the protected
 * constructor lets the runtime deserialize it.
 */
using System;
using System.Runtime.Serialization;

namespace IMService.Proxy
{
    class TcpProxyException
        : Exception
    {
        public TcpProxyException()
        {
        }

        public TcpProxyException(Exception innerException)
            : base(null, innerException)
        {
        }

        protected TcpProxyException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
