using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Security;
using System.Runtime.InteropServices;
using System.Reflection;

namespace SecureStringOperations
{
    // summary:
    //   MelveRix is a wrapper for the SecureString object with additional methods for Serializing and Deserializing in 
	//   specific UTF8 or Base64 formats.
    [Obfuscation(Exclude = true)]
    public class MelveRix
    {
        /// <summary>
        /// Wrapped instance, not copied; every MelveRix built on the same SecureString sees
        /// Clear on it.
        /// </summary>
        private SecureString _secString;

        public MelveRix(SecureString secString)
        {
            _secString = secString;
        }

        public SecureString ToSecureString()
        {
            return _secString;
        }

        public void Clear()
        {
            _secString.Clear();
        }

        /// <summary>
        /// True for a zero-length string. A null SecureString throws here.
        /// </summary>
        public bool IsEmpty { get { return _secString.Length > 0 ? false : true; } }

        // summary:
        //   Splits a Secure String object to an array of objects of this type using 
        //   parameter delimiter as the separator. 
        //
        // returns:
        //   An array whose elements contain this type.
        public MelveRix[] SplitToTokens(MelveRix delimiter)
        {
            List<MelveRix> splits = new List<MelveRix>();
            int dLength = delimiter._secString.Length;
            List<char> clist = new List<char>();
            IntPtr ptr = IntPtr.Zero;
            IntPtr pdel = IntPtr.Zero;
            SecureString localCopy = this._secString;
            try
            {
                ptr = Marshal.SecureStringToBSTR(localCopy);
                pdel = Marshal.SecureStringToBSTR(delimiter._secString);
                for (int i = 0; i < localCopy.Length; i++)
                {
                    char b = (char)Marshal.ReadInt16(ptr, i * 2);
                    // Only the first delimiter char is compared; the rest of a longer delimiter
                    // stays in the tokens.
                    char d = (char)Marshal.ReadInt16(pdel, 0);
                    if (b != d)
                    {
                        clist.Add(b);
                        continue;
                    }
                    SecureString str = new SecureString();
                    foreach (char c in clist)
                    {
                        str.AppendChar(c);
                    }
                    splits.Add(new MelveRix(str));
                    clist.Clear();
                    // A delimiter at the very end adds a trailing empty token; this only matches
                    // when the delimiter is one char long.
                    if (i == localCopy.Length - dLength)
                    {
                        splits.Add(new MelveRix(new SecureString()));
                    }

                }
                // Text after the last delimiter becomes the final token; an empty source gives an
                // empty array.
                if (clist.Count > 0)
                {
                    SecureString str = new SecureString();
                    foreach (char c in clist)
                    {
                        str.AppendChar(c);
                    }
                    splits.Add(new MelveRix(str));
                }
            }
            finally
            {
                // free
                if (ptr != IntPtr.Zero)
                {
                    Marshal.ZeroFreeBSTR(ptr);
                }
                // free
                if (pdel != IntPtr.Zero)
                {
                    Marshal.ZeroFreeBSTR(pdel);
                }
            }

            return splits.ToArray();
        }

        // summary:
        //   Merges an array of objects of this type using 
        //   parameter delimiter as the separator. 
        //
        // returns:
        //   An object of this type whose elements are separated by a given delimiter.
        public static MelveRix MergeTokens(MelveRix[] tokens, MelveRix delimiter)
        {
            IntPtr pdel = IntPtr.Zero;
            IntPtr pstr = IntPtr.Zero;
            int pstrBytes = 0;
            try
            {
                pdel = Marshal.SecureStringToBSTR(delimiter._secString);
                int totalSize = 0;
                foreach (MelveRix token in tokens)
                {
                    totalSize += token._secString.Length;
                }
                // An empty array adds no delimiter.
                totalSize += Math.Max(tokens.Length - 1, 0) * delimiter._secString.Length;
                // One extra UTF-16 slot holds the terminating zero written after the loop.
                pstr = Marshal.AllocHGlobal((totalSize + 1) * 2);
                pstrBytes = (totalSize + 1) * 2;

                int counter = 0;
                foreach (MelveRix token in tokens)
                {
                    IntPtr ptr = Marshal.SecureStringToBSTR(token._secString);

                    for (int p = 0; p < token._secString.Length; p++)
                    {
                        Marshal.WriteInt16(pstr, counter * 2, Marshal.ReadInt16(ptr, p * 2));
                        counter++;
                    }
                    Marshal.ZeroFreeBSTR(ptr);
                    // if not end of token array insert delimiter
                    if (counter < totalSize && !delimiter.IsEmpty)
                    {
                        IntPtr pdelegate = Marshal.SecureStringToBSTR(delimiter._secString);
                        for (int d = 0; d < delimiter._secString.Length; d++)
                        {
                            Marshal.WriteInt16(pstr, counter * 2, Marshal.ReadInt16(pdelegate, d * 2));
                            counter++;
                        }
                        Marshal.ZeroFreeBSTR(pdelegate);
                    }
                }
                Marshal.WriteInt16(pstr, counter * 2, 0);

                SecureString sstr = new SecureString();
                // Copies exactly totalSize chars, so the terminating zero is never added to the
                // result.
                for (int i = 0; i < totalSize; i++)
                {
                    char b = (char)Marshal.ReadInt16(pstr, i * 2);
                    sstr.AppendChar(b);
                }
                return new MelveRix(sstr);
            }
            finally
            {
                // free
                if (pdel != IntPtr.Zero)
                {
                    Marshal.ZeroFreeBSTR(pdel);
                }

                // free
                if (pstr != IntPtr.Zero)
                {
                    Marshal.Copy(new byte[pstrBytes], 0, pstr, pstrBytes);
                    Marshal.FreeHGlobal(pstr);
                }
            }
        }

        // summary:
        //   Returns a System.String created from the secured string. 
        //   Try to avoid this function call as much as possible.
        // returns:
        //   A String version of the secure string. 
        public override string ToString()
        {
            IntPtr valuePtr = IntPtr.Zero;
            try
            {
                valuePtr = Marshal.SecureStringToBSTR(_secString);
                return Marshal.PtrToStringBSTR(valuePtr);
            }
            finally
            {
                // Runs even when the conversion throws; valuePtr is then zero.
                Marshal.ZeroFreeBSTR(valuePtr);
            }
        }

        // summary:
        //   Returns a MelveRix of a base64 encoded version of the secure string. 
        //
        // returns:
        //   A Base64 encoded version of the secure string.
        public MelveRix ToBase64()
        {
            IntPtr valuePtr = IntPtr.Zero;
            SecureString localCopy = this._secString;
            try
            {
                valuePtr = Marshal.SecureStringToGlobalAllocUnicode(localCopy);

                // Two bytes per UTF-16 unit; SecureString.Length counts units, not code points.
                byte[] rawBuffer = new byte[localCopy.Length * 2];
                Marshal.Copy(valuePtr, rawBuffer, 0, localCopy.Length * 2);
                byte[] utf8Buffer = Encoding.Convert(Encoding.Unicode, Encoding.UTF8, rawBuffer);
                // Much bigger than needed; base64 needs 4 chars per 3 bytes, rounded up. Only
                // charsLen chars are used.
                char[] chars = new char[Encoding.UTF8.GetMaxCharCount(utf8Buffer.Length) * 2];
                int charsLen = Convert.ToBase64CharArray(utf8Buffer, 0, utf8Buffer.Length, chars, 0);
                SecureString secureResult = new SecureString();
                for (int i = 0; i < charsLen; i++)
                {
                    secureResult.AppendChar(chars[i]);
                }
                // The result is read-only, so Clear on it throws.
                secureResult.MakeReadOnly();

                // clear arrays
                Array.Clear(rawBuffer, 0, rawBuffer.Length);
                Array.Clear(utf8Buffer, 0, utf8Buffer.Length);
                Array.Clear(chars, 0, chars.Length);

                return new MelveRix(secureResult);
            }
            finally
            {
                if (valuePtr != IntPtr.Zero)
                {
                    Marshal.ZeroFreeGlobalAllocUnicode(valuePtr);
                }
            }
        }

        // summary:
        //   Returns a MelveRix from a base64 encoded version of the secure string. 
        //
        // returns:
        //   A MelveRix cpntaining the plain value of the Base64 encoded secure string.
        public MelveRix FromBase64()
        {
            IntPtr valuePtr = IntPtr.Zero;
            SecureString localCopy = this._secString;
            try
            {
                valuePtr = Marshal.SecureStringToGlobalAllocUnicode(localCopy);

                byte[] rawStringArray = new byte[localCopy.Length * 2];
                Marshal.Copy(valuePtr, rawStringArray, 0, rawStringArray.Length);
                byte[] utf8Buffer = Encoding.Convert(Encoding.Unicode, Encoding.UTF8, rawStringArray);
                char[] chars = Encoding.UTF8.GetChars(utf8Buffer);
                // Passes the byte count as the char count; this only holds while the input is
                // ASCII, which base64 always is.
                byte[] plainData = Convert.FromBase64CharArray(chars, 0, utf8Buffer.Length);
                char[] charsUni = Encoding.UTF8.GetChars(plainData);
                SecureString secureResult = new SecureString();
                for (int i = 0; i < charsUni.Length; i++)
                {
                    secureResult.AppendChar(charsUni[i]);
                }
                secureResult.MakeReadOnly();

                // clear arrays
                Array.Clear(rawStringArray, 0, rawStringArray.Length);
                Array.Clear(utf8Buffer, 0, utf8Buffer.Length);
                Array.Clear(chars, 0, chars.Length);
                Array.Clear(plainData, 0, plainData.Length);
                Array.Clear(charsUni, 0, charsUni.Length);

                return new MelveRix(secureResult);
            }
            finally
            {
                if (valuePtr != IntPtr.Zero)
                {
                    Marshal.ZeroFreeGlobalAllocUnicode(valuePtr);
                }
            }
        }

        // summary:
        //   Decodes the base64 encoded secure string. 
        //
        // returns:
        //   A byte array containing the plain value of the Base64 encoded secure string.
        public byte[] FromBase64ByteArray()
        {
            IntPtr valuePtr = IntPtr.Zero;
            SecureString localCopy = this._secString;
            try
            {
                valuePtr = Marshal.SecureStringToGlobalAllocUnicode(localCopy);

                byte[] rawStringArray = new byte[localCopy.Length * 2];
                Marshal.Copy(valuePtr, rawStringArray, 0, rawStringArray.Length);
                byte[] utf8Buffer = Encoding.Convert(Encoding.Unicode, Encoding.UTF8, rawStringArray);
                char[] chars = Encoding.UTF8.GetChars(utf8Buffer);
                byte[] plainData = Convert.FromBase64CharArray(chars, 0, utf8Buffer.Length);

                // clear arrays
                Array.Clear(rawStringArray, 0, rawStringArray.Length);
                Array.Clear(utf8Buffer, 0, utf8Buffer.Length);
                Array.Clear(chars, 0, chars.Length);

                return plainData;
            }
            finally
            {
                if (valuePtr != IntPtr.Zero)
                {
                    Marshal.ZeroFreeGlobalAllocUnicode(valuePtr);
                }
            }
        }

        // .NET code to reads the Unicode string but transliterates it into UTF-8 characters
        // The indicated byte array length may seem odd, but it is accurate - surrogate pairs are 1 char and makes readonly
        private static byte[] ConvertUnicodeToUtf8(byte[] byteArray)
        {
            // Null, empty and odd-length input all return an empty array and leave the input
            // uncleared.
            if (byteArray == null || byteArray.Length == 0)
            {
                return (new byte[] { });
            }

            if (byteArray.Length % 2 != 0)
            {
                return (new byte[] { });
            }

            // two bytes per character
            int numChars = byteArray.Length / 2;
            char[] chars = new char[numChars];

            for (int i = 0; i < numChars; i++)
            {
                // combine two bytes into a char
                char c = (char)(byteArray[i * 2] | (byteArray[(i * 2) + 1] << 8));
                chars[i] = c;
            }
            var buffer = new byte[Encoding.UTF8.GetByteCount(chars)];
            Encoding.UTF8.GetBytes(chars, 0, chars.Length, buffer, 0);
            // The input array is zeroed, so callers must not reuse it.
            Array.Clear(byteArray, 0, byteArray.Length);
            Array.Clear(chars, 0, chars.Length);
            return buffer;
        }

        // Retrieves the UTF8 byte representation of the SecureString
        // since char and char* depend on .NET platform, we can count bytes
        // by the Unicode char length (2 bytes) and make a read-only array
        // The responsibility of clearing the array on caller!
        public byte[] ToUTF8ByteArray()
        {
            IntPtr ptrToStr = IntPtr.Zero;
            try
            {
                ptrToStr = Marshal.SecureStringToCoTaskMemUnicode(this._secString);
                byte[] tmpBuffer = new byte[this._secString.Length * 2];
                Marshal.Copy(ptrToStr, tmpBuffer, 0, tmpBuffer.Length);
                return ConvertUnicodeToUtf8(tmpBuffer);
            }
            finally
            {
                if (ptrToStr != IntPtr.Zero)
                {
                    Marshal.ZeroFreeCoTaskMemUnicode(ptrToStr);
                }
            }

        }

        /// <summary>
        /// Decodes UTF-8 and zeroes the input array, so callers must not reuse it.
        /// </summary>
        public static MelveRix UTF8ByteArrayToMelveRix(byte[] byteArray)
        {
            SecureString sstr = new SecureString();
            char[] chars = System.Text.Encoding.UTF8.GetChars(byteArray);
            foreach (char c in chars)
            {
                sstr.AppendChar(c);
            }
            Array.Clear(byteArray, 0, byteArray.Length);
            Array.Clear(chars, 0, chars.Length);
            return new MelveRix(sstr);
        }
    

        // Creates a SecureString from byteArray containing the raw bytes of a password. 
        // The original array is zeroed before exit. 
        public static MelveRix ByteArrayToMelveRix(byte[] byteArray)
        {
            SecureString sstr = new SecureString();
            foreach (byte b in byteArray)
            {
                sstr.AppendChar((char)b);
            }
            Array.Clear(byteArray, 0, byteArray.Length);
            return new MelveRix(sstr);
        }

        // Creates a SecureString from charArray containing the characters of a password. 
        // The original array is zeroed before exit. 
        public static MelveRix CharArrayToMelveRix(char[] charArray)
        {
            SecureString sstr = new SecureString();
            foreach (char c in charArray)
            {
                sstr.AppendChar(c);
            }
            Array.Clear(charArray, 0, charArray.Length);
            return new MelveRix(sstr);
        }

        // Convert a string to SecureString 
        //   Try to avoid this function call as much as possible.
        public static MelveRix ToMelveRix(string regularString)
        {
            SecureString sstr = new SecureString();
            try
            {
                // A null string throws NullReferenceException here; it is caught, and the result
                // is empty.
                foreach (char c in regularString)
                {
                    sstr.AppendChar(c);
                }
            }
            catch (NullReferenceException)
            {
                //... Passed a null or empty string. Return a new string so the caller doesn't throw an exception
            }
            return new MelveRix(sstr);

        }

        // summary:
        //   Replaces all occurrences of a specified string in the secure string with another specified string.
        //   Unicode / UTF8 support is included, any byte is replaceable including surrogate pairs.
        //
        // returns:
        //   A new secure string that is equivalent to the current string except that all instances of 
        //   the subString variable are replaced with the value of the replacement variable.
        public MelveRix Replace(string subString, string replacement)
        {
            char[] schars = new char[0];
            byte[] baseArray = new byte[0];
            char[] tmpBuffer = new char[0];
            char[] realBuffer = new char[0];
            try
            {
                baseArray = this.ToUTF8ByteArray();
                char[] rep = subString.ToCharArray();
                char[] wrep = replacement.ToCharArray();
                schars = new char[Encoding.UTF8.GetCharCount(baseArray)];
                Encoding.UTF8.GetChars(baseArray, 0, baseArray.Length, schars, 0);
                int extra = replacement.Length - rep.Length;
                extra = extra < 0 ? 0 : extra;
                // Worst-case size when every position starts a match; an empty subString divides
                // by zero here.
                int initLength = (schars.Length / rep.Length) * extra + schars.Length + 1;
                tmpBuffer = new char[initLength];
                Array.Clear(tmpBuffer, 0, initLength);
                int i = 0;
                int j = 0;
                int maxJ = 0;
                while (i < schars.Length)
                {
                    bool found = false;
                    int k;
                    // Partial matches at the end of the text fail and fall back to copying one
                    // char.
                    for (k = 0; k < rep.Length && k + i < schars.Length; k++)
                    {
                        if (rep[k] != schars[k + i])
                        {
                            break;
                        }
                        if (k == rep.Length - 1)
                        {
                            found = true;
                            Array.Copy(wrep, 0, tmpBuffer, j, wrep.Length);
                            i += rep.Length;
                            j += wrep.Length;
                            maxJ += wrep.Length;
                        }
                    }
                    if (!found)
                    {
                        // On no match one char is copied and the scan moves by one, so matches
                        // never overlap.
                        tmpBuffer[j++] = schars[i++];
                        maxJ++;
                    }
                }
                realBuffer = new char[maxJ];
                Array.Copy(tmpBuffer, realBuffer, maxJ);
                // CharArrayToMelveRix zeroes realBuffer too; the finally block clears it again.
                return CharArrayToMelveRix(realBuffer);
            }
            finally
            {
                Array.Clear(schars, 0, schars.Length);
                Array.Clear(tmpBuffer, 0, tmpBuffer.Length);
                Array.Clear(baseArray, 0, baseArray.Length);
                Array.Clear(realBuffer, 0, realBuffer.Length);

            }
        }
    }
}
