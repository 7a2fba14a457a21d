/*
 * Wraps one native sign-up call, chosen by pointer size, plus helpers that convert text to and
 * from Base64 over UTF-8 bytes.
 */
using System;
using System.Text;
using System.Windows.Forms;

namespace MiraTia.API
{
    public static class ZEC
    {
        public static ZECStatus ZenlaRoSignup(IntPtr owner, String regKey, ZenlaRoUrlParam param, ref ZECUserInfo info)
        {
            return IntPtr.Size == 4
                        ? NativeMethods.ZenlaRoSignup32(owner, regKey, ref param, ref info)
                        : NativeMethods.ZenlaRoSignup64(owner, regKey, ref param, ref info);
        }
        /// <summary>
        /// For "hi", the UTF-8 bytes 0x68 0x69 encode to "aGk=".
        /// </summary>
        public static string Base64Encode(string plainText)
        {
            var plainTextBytes = System.Text.Encoding.UTF8.GetBytes(plainText);
            return System.Convert.ToBase64String(plainTextBytes);
        }
        public static string Base64Decode(string base64EncodedData)
        {
            // Throws FormatException when the input is not valid Base64.
            var base64EncodedBytes = System.Convert.FromBase64String(base64EncodedData);
            return System.Text.Encoding.UTF8.GetString(base64EncodedBytes);
        }
    }
}
