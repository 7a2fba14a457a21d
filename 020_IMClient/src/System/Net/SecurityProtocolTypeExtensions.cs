/*
 * Exposes TLS protocol values as named constants, with SystemDefault written as the zero value of
 * SecurityProtocolType.
 */
namespace System.Net
{
    public static class SecurityProtocolTypeExtensions
    {
        public const SecurityProtocolType Tls12 = SecurityProtocolType.Tls12;
        public const SecurityProtocolType Tls11 = SecurityProtocolType.Tls11;
        public const SecurityProtocolType SystemDefault = 0;
    }
}
