namespace SecureStringOperations
{
    /// <summary>
    /// Turns a shipped encrypted client secret into its characters. The product's scheme is not
    /// reproduced: the placeholders in the factories carry no secret, so the result is empty.
    /// </summary>
    internal static class SecretKeyUtils
    {
        public static char[] DecryptChars(byte[] encrypted)
        {
            return new char[0];
        }
    }
}
