using System;
using System.Runtime.InteropServices;
using System.Security;

namespace CloudStorageService.ZenlaRo
{
    /// <summary>
    /// Conversions between plain strings and SecureString that the ZenlaRo service reads its kept
    /// token with. (A class of the ZenlaRo namespace: the namespace SecureStringOperations holds
    /// MelveRix.)
    /// </summary>
    static class SecureStringOperations
    {
        public static SecureString ConvertToSecureString(string value)
        {
            var secure = new SecureString();
            foreach (char c in value ?? string.Empty)
                secure.AppendChar(c);
            secure.MakeReadOnly();
            return secure;
        }

        public static string ConvertSecureStringToString(SecureString value)
        {
            if (value == null)
                return null;
            IntPtr unmanaged = Marshal.SecureStringToGlobalAllocUnicode(value);
            try
            {
                return Marshal.PtrToStringUni(unmanaged, value.Length);
            }
            finally
            {
                Marshal.ZeroFreeGlobalAllocUnicode(unmanaged);
            }
        }
    }
}
