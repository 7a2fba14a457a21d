/*
 * Declares hashing and keyed-hash operations over byte arrays, a string with a secret key, or a
 * stream.
 */
using System.IO;
namespace RecipientService
{
    public interface ICryptographicExternal
    {
        byte[] MD5(byte[] contentByte);
        byte[] HMAC_MD5(byte[] contentByte);
        byte[] HMAC_SHA1(string sign, string secretKey);
        byte[] SHA1(byte[] contentByte);
        byte[] SHA256(Stream fileStream);
    }
}
