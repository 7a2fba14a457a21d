/*
 * Exposes the SslProtocols Tls12 and Tls11 values as constants in the
 * System.Security.Authentication namespace.
 */
namespace System.Security.Authentication
{
    public static class SslProtocolsExtensions
    {
        public const SslProtocols Tls12 = SslProtocols.Tls12;
        public const SslProtocols Tls11 = SslProtocols.Tls11;

    }
}
