using System.Security.Cryptography;

namespace CloudStorageService
{
    /// <summary>
    /// Hashes the services sign their requests with (MediaFire's SHA-1 signature, ZenlaRo's
    /// HMAC-MD5 auth key). The host may hand in the HMAC key it signs with; none by default.
    /// </summary>
    public static class ExternalCryptographic
    {
        public static byte[] HmacKey { get; set; } = new byte[0];

        public static byte[] SHA1(byte[] contentByte)
        {
            using (var sha1 = System.Security.Cryptography.SHA1.Create())
                return sha1.ComputeHash(contentByte);
        }

        public static byte[] HMAC_MD5(byte[] contentByte)
        {
            using (var hmac = new HMACMD5(HmacKey))
                return hmac.ComputeHash(contentByte);
        }
    }
}
