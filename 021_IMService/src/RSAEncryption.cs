using System.Security.Cryptography;
using SecureStringOperations;

namespace IMService
{
    /// <summary>
    /// RSA keys held as secure strings.
    /// </summary>
    static class RSAEncryption
    {
        /// <summary>
        /// A provider holding the key given in the XML key form ("&lt;RSAKeyValue&gt;...");
        /// anything else throws.
        /// </summary>
        public static RSACryptoServiceProvider CreateRSA(MelveRix key)
        {
            var rsa = new RSACryptoServiceProvider();
            try
            {
                rsa.FromXmlString(key.ToString());
            }
            catch
            {
                rsa.Dispose();
                throw;
            }
            return rsa;
        }
    }
}

namespace IMService.Util
{
    /// <summary>
    /// Named by "using static" in the Office 365 files, which take nothing from it.
    /// </summary>
    static class Crypto { }
}
