/*
 * Hashes the text's UTF-8 bytes with SHA-256 and returns the digest as 64 lowercase hex
 * characters, two per byte through the 'x2' format.
 */
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace GalroVel.DAL
{
    public class HashUtils
    {
        public static string ComputeSha256Hash(string rawData)
        {
            using (SHA256 sha256Hash = SHA256.Create())
            {
                byte[] bytes = sha256Hash.ComputeHash(Encoding.UTF8.GetBytes(rawData));

                StringBuilder builder = new StringBuilder();
                for (int i = 0; i < bytes.Length; i++)
                {
                    builder.Append(bytes[i].ToString("x2"));
                }
                return builder.ToString();
            }
        }
    }
}
