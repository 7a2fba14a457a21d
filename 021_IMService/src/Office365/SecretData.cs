/*
 * Groups two SecureStringOperations.MelveRix values with an expiry date kept as a plain string.
 */
namespace IMService.Office365
{
    struct SecretData
    {
        public SecureStringOperations.MelveRix refreshToken;
        public SecureStringOperations.MelveRix secretKey;
        public string expiredDate;
    }
}
