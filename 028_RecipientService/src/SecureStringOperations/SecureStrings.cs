/*
 * Keeps secret text inside SecureString values wrapped in MelveRix and converts it between forms
 * such as tokens, Base64, UTF-8 bytes and char arrays. It copies characters through unmanaged
 * buffers that are zeroed and freed in finally blocks, and it clears many of the managed arrays it
 * creates. StreamOperations works on byte streams: CreateStreamWithSecretData fills "[%]"
 * placeholders in a pattern with the UTF-8 bytes of MelveRix values, and ParseStream splits a JSON
 * stream into two objects. In ParseStream, the MelveRix fields of the private type name the JSON
 * properties to look for. FindFieldInBuff locates each one with FindSubarrayPositions and
 * FindQuotePositions, copies its value into a MelveRix and blanks it in the buffer, and the
 * blanked bytes are then deserialized into the public type.
 */
using System.Runtime.InteropServices;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Json;
using System.Security;

namespace SecureStringOperations
{
    /// <summary>
    /// Wrapper around one SecureString whose conversions move its characters out through unmanaged
    /// copies, two bytes per UTF-16 character.
    /// </summary>
    [Obfuscation(Exclude = true)]
    public class MelveRix
    {
        private SecureString _secString = null;

        /// <summary>
        /// Keeps a reference rather than a copy, so Clear and ToSecureString act on the caller's
        /// SecureString; a null argument is not rejected here.
        /// </summary>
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

        public bool IsEmpty => _secString.Length <= 0;

        /// <summary>
        /// Walks the value one UTF-16 unit at a time, collecting characters until one equals the
        /// delimiter's first character, which closes the current token. For example, "a,b," with
        /// "," gives "a", "b" and a final empty token; ",a" gives "" and then "a"; an empty value
        /// gives an empty array.
        /// </summary>
        public MelveRix[] SplitToTokens(MelveRix delimiter)
        {
            System.Collections.ObjectModel.Collection<MelveRix> tokens = new System.Collections.ObjectModel.Collection<MelveRix>();
            int delimiterLen = delimiter._secString.Length;

            System.Collections.Generic.List<char> tokenChars = new System.Collections.Generic.List<char>();
            IntPtr valuePtr = IntPtr.Zero;
            IntPtr delimiterPtr = IntPtr.Zero;
            try
            {
                SecureString value = _secString;
                // Both values are copied into BSTRs so that single characters can be read by byte
                // offset; the finally block zeroes and frees these pointers even if reading fails.
                valuePtr = Marshal.SecureStringToBSTR(value);
                delimiterPtr = Marshal.SecureStringToBSTR(delimiter._secString);
                for (int i = 0; i < value.Length; i++)
                {
                    char iChar = (char)Marshal.ReadInt16(valuePtr, (i * 2));
                    char deliChar = (char)Marshal.ReadInt16(delimiterPtr, 0);
                    if (iChar != deliChar)
                    {
                        tokenChars.Add(iChar);
                    }
                    else
                    {
                        SecureString token = new SecureString();
                        tokenChars
                           .ForEach(c => token.AppendChar(c));

                        tokens.Add(new MelveRix(token));
                        tokenChars.Clear();

                        // With a one-character delimiter, a delimiter as the last character adds
                        // an empty trailing token here, because the leftover check below only
                        // fires for a non-empty remainder.
                        if (i == value.Length - delimiterLen)
                        {
                            tokens.Add(new MelveRix(new SecureString()));
                        }
                    }
                }

                if (tokenChars.Count > 0)
                {
                    SecureString lastToken = new SecureString();
                    tokenChars.ForEach(c => lastToken.AppendChar(c));
                    tokens.Add(new MelveRix(lastToken));
                }
            }
            finally
            {
                if (valuePtr != IntPtr.Zero)
                {
                    Marshal.ZeroFreeBSTR(valuePtr);
                }

                if (delimiterPtr != IntPtr.Zero)
                {
                    Marshal.ZeroFreeBSTR(delimiterPtr);
                }
            }

            return tokens.ToArray();
        }

        /// <summary>
        /// Joins the tokens, writing the delimiter between each pair. The result is built in
        /// unmanaged memory, which is zeroed and freed in the finally block.
        /// </summary>
        public static MelveRix MergeTokens(MelveRix[] tokens, MelveRix delimiter)
        {
            IntPtr delimiterPtr = IntPtr.Zero;
            IntPtr mergedPtr = IntPtr.Zero;
            int mergedBytes = 0;
            try
            {
                delimiterPtr = Marshal.SecureStringToBSTR(delimiter._secString);

                int mergedStrLen = 0;

                foreach (MelveRix token in tokens)
                {
                    mergedStrLen += token._secString.Length;
                }

                // For example, tokens of lengths 2 and 3 with a one-character delimiter give 2 + 3
                // + 1 = 6. An empty array adds no delimiter.
                mergedStrLen += (Math.Max(tokens.Length - 1, 0) * delimiter._secString.Length);

                // Allocate room for result Unicode string
                // Make room for everything + null termination.
                mergedPtr = Marshal.AllocHGlobal((mergedStrLen + 1) * 2);
                // mergedBytes keeps the allocation size, including the two-byte terminator, so the
                // finally block can overwrite the whole block; for the six-character example it is
                // 14 bytes.
                mergedBytes = (mergedStrLen + 1) * 2;
                int mergedCharIdx = 0;
                foreach (MelveRix token in tokens)
                {
                    // Each token is copied 16 bits at a time through its own BSTR, which is zeroed
                    // and freed right after the copy.
                    IntPtr tokenPtr = Marshal.SecureStringToBSTR(token._secString);
                    for (int i = 0; i < token._secString.Length; i++)
                    {
                        Marshal.WriteInt16(mergedPtr, mergedCharIdx * 2, Marshal.ReadInt16(tokenPtr, i * 2));
                        mergedCharIdx++;
                    }

                    Marshal.ZeroFreeBSTR(tokenPtr);

                    // Add delimiter unless this is the last token
                    if (mergedCharIdx < mergedStrLen && !delimiter.IsEmpty)
                    {
                        // The check against mergedStrLen is what stops a delimiter after the last
                        // token, even when trailing tokens are empty. Tokens "a" and "" with ","
                        // give mergedStrLen 2, a delimiter after "a" (1 < 2) but none after "" (2
                        // < 2 is false), so the result is "a,".
                        IntPtr delimiterCPtr = Marshal.SecureStringToBSTR(delimiter._secString);
                        for (int i = 0; i < delimiter._secString.Length; i++)
                        {
                            Marshal.WriteInt16(mergedPtr, mergedCharIdx * 2, Marshal.ReadInt16(delimiterCPtr, i * 2));
                            mergedCharIdx++;
                        }
                        Marshal.ZeroFreeBSTR(delimiterCPtr);
                    }
                }

                // Add null termination to the merged string.
                Marshal.WriteInt16(mergedPtr, mergedCharIdx * 2, 0);

                // Only mergedStrLen characters are moved into the SecureString, so the terminator
                // written above is not part of the value.
                SecureString merged = new SecureString();
                for (int i = 0; i < mergedStrLen; i++)
                {
                    char c = (char)Marshal.ReadInt16(mergedPtr, i * 2);
                    merged.AppendChar(c);
                }

                return new MelveRix(merged);
            }
            finally
            {
                if (delimiterPtr != IntPtr.Zero)
                {
                    Marshal.ZeroFreeBSTR(delimiterPtr);
                }

                if (mergedPtr != IntPtr.Zero)
                {
                    // FreeHGlobal releases memory without clearing it, so the block is first
                    // overwritten with a zero-filled array.
                    Marshal.Copy(new byte[mergedBytes], 0, mergedPtr, mergedBytes);
                    Marshal.FreeHGlobal(mergedPtr);
                }
            }
        }

        /// <summary>
        /// The result is an ordinary managed string holding the plaintext; only the intermediate
        /// BSTR is zeroed and freed.
        /// </summary>
        override public string ToString()
        {
            IntPtr ptr = Marshal.SecureStringToBSTR(_secString);
            try
            {
                return Marshal.PtrToStringBSTR(ptr);
            }
            finally
            {
                Marshal.ZeroFreeBSTR(ptr);
            }
        }

        /// <summary>
        /// Encodes the UTF-8 bytes of the value as Base64 and returns the result as a read-only
        /// MelveRix. Each managed copy is cleared before returning.
        /// </summary>
        public MelveRix ToBase64()
        {
            System.IntPtr copyPasteBuff = IntPtr.Zero;

            SecureString srcBuff = _secString;
            try
            {
                copyPasteBuff = Marshal.SecureStringToGlobalAllocUnicode(srcBuff);
                // UTF-16 uses two bytes per char, so a value of n chars becomes a copy of 2n
                // bytes.
                int byteBuffLen = srcBuff.Length * 2;
                byte[] tmpBuff = new byte[byteBuffLen];
                Marshal.Copy(copyPasteBuff, tmpBuff, 0, byteBuffLen);

                // To Convert the Buffer to Base64, we need to convert tmpBuff to UTF-8 bytes.
                byte[] utfBytes = System.Text.Encoding.Convert(System.Text.Encoding.Unicode, System.Text.Encoding.UTF8, tmpBuff);

                // Convert UTF-8 bytes to Base64 string, Get Base64 CharArry with max ouput length.
                char[] base64Buff = new char[System.Text.Encoding.UTF8.GetMaxCharCount(utfBytes.Length) * 2];
                // ToBase64CharArray returns how many characters it wrote, and only those are
                // appended, because the buffer is larger than needed. For example, 3 UTF-8 bytes
                // give 4 characters, and 4 bytes give 8 characters padded with "=".
                int base64CharsLen = Convert.ToBase64CharArray(utfBytes, 0, utfBytes.Length, base64Buff, 0);

                SecureString b64SecBuff = new SecureString();
                for (int i = 0; i < base64CharsLen; i++)
                {
                    b64SecBuff.AppendChar(base64Buff[i]);
                }

                // A read-only SecureString throws InvalidOperationException on Clear or
                // AppendChar, so the returned value cannot be cleared through this wrapper.
                b64SecBuff.MakeReadOnly();

                Array.Clear(tmpBuff, 0, tmpBuff.Length);
                Array.Clear(utfBytes, 0, utfBytes.Length);
                Array.Clear(base64Buff, 0, base64Buff.Length);

                return new MelveRix(b64SecBuff);
            }
            finally
            {
                if (copyPasteBuff != System.IntPtr.Zero)
                {
                    Marshal.ZeroFreeGlobalAllocUnicode(copyPasteBuff);
                }
            }
        }

        /// <summary>
        /// Reverses ToBase64. The wrapped Base64 text goes from UTF-16 bytes to UTF-8 bytes to
        /// chars, is decoded to raw bytes, and those bytes are read as UTF-8 into a new read-only
        /// MelveRix.
        /// </summary>
        public MelveRix FromBase64()
        {
            System.IntPtr copyPasteBuff = IntPtr.Zero;

            SecureString srcBuff = _secString;
            try
            {
                copyPasteBuff = Marshal.SecureStringToGlobalAllocUnicode(srcBuff); // CHAR[]
                byte[] tmpBuff = new byte[srcBuff.Length * 2];
                Marshal.Copy(copyPasteBuff, tmpBuff, 0, tmpBuff.Length);

                byte[] utfBytes = System.Text.Encoding.Convert(System.Text.Encoding.Unicode, System.Text.Encoding.UTF8, tmpBuff);
                
                // Get the Base64 buffer
                char[] utfChars = System.Text.Encoding.UTF8.GetChars(utfBytes);
                
                // The UTF-8 byte count is passed as the char count; Base64 text is ASCII, where
                // each character is one byte, so the two counts match. Text that is not valid
                // Base64 makes FromBase64CharArray throw FormatException.
                byte[] bufBytes = Convert.FromBase64CharArray(utfChars, 0, utfBytes.Length);

                // For example, the text "aGk=" decodes to the bytes 0x68 0x69, which are read here
                // as "hi".
                char[] base64Buff = System.Text.Encoding.UTF8.GetChars(bufBytes);

                SecureString b64SecBuff = new SecureString();

                for (int i = 0; i < base64Buff.Length; i++)
                {
                    b64SecBuff.AppendChar(base64Buff[i]);
                }

                b64SecBuff.MakeReadOnly();

                Array.Clear(tmpBuff, 0, tmpBuff.Length);
                Array.Clear(utfBytes, 0, utfBytes.Length);
                Array.Clear(utfChars, 0, utfChars.Length);
                Array.Clear(bufBytes, 0, bufBytes.Length);
                Array.Clear(base64Buff, 0, base64Buff.Length);

                return new MelveRix(b64SecBuff);
            }
            finally
            {
                if (copyPasteBuff != System.IntPtr.Zero)
                {
                    Marshal.ZeroFreeGlobalAllocUnicode(copyPasteBuff);
                }
            }
        }

        /// <summary>
        /// Uses the same decoding steps as FromBase64 but returns the decoded bytes themselves.
        /// That array holds the plaintext and is not cleared here, so clearing it is up to the
        /// caller.
        /// </summary>
        public byte[] FromBase64ByteArray()
        {
            System.IntPtr copyPasteBuff = IntPtr.Zero;

            SecureString srcBuff = _secString;
            try
            {
                copyPasteBuff = Marshal.SecureStringToGlobalAllocUnicode(srcBuff); // CHAR[]
                byte[] tmpBuff = new byte[srcBuff.Length * 2];
                Marshal.Copy(copyPasteBuff, tmpBuff, 0, tmpBuff.Length);

                byte[] utfBytes = System.Text.Encoding.Convert(System.Text.Encoding.Unicode, System.Text.Encoding.UTF8, tmpBuff);
                
                // Get the Base64 buffer
                char[] utfChars = System.Text.Encoding.UTF8.GetChars(utfBytes);
                
                byte[] base64AsBytes = Convert.FromBase64CharArray(utfChars, 0, utfBytes.Length);

                Array.Clear(tmpBuff, 0, tmpBuff.Length);
                Array.Clear(utfBytes, 0, utfBytes.Length);
                Array.Clear(utfChars, 0, utfChars.Length);

                return base64AsBytes; 
            }
            finally
            {
                if (copyPasteBuff != System.IntPtr.Zero)
                {
                    Marshal.ZeroFreeGlobalAllocUnicode(copyPasteBuff);
                }
            }
        }

        /// <summary>
        /// Rebuilds chars from UTF-16 bytes and encodes them as UTF-8. Null, empty or odd-length
        /// input gives an empty array, so a half character is never decoded.
        /// </summary>
        private static byte[] ConvertUnicodeToUtf8(byte[] byteArray)
        {
            if (byteArray == null || byteArray.Length == 0)
            {
                return new byte[0];
            }

            if ((byteArray.Length % 2) != 0)
            {
                return new byte[0];
            }

            int len = (byteArray.Length / 2);
            char[] interChars = new char[len];

            for (int i = 0; i < len; i++)
            {
                // The low byte comes first: the bytes 0xE9 0x00 give 'é', which UTF-8 then encodes
                // as 0xC3 0xA9.
                char theChar = (char)((byteArray[i * 2]) | (byteArray[(i * 2) + 1] << 8));
                interChars[i] = theChar;
            }

            byte[] utfBytes = new byte[System.Text.Encoding.UTF8.GetByteCount(interChars)];
            System.Text.Encoding.UTF8.GetBytes(interChars, 0, interChars.Length, utfBytes, 0);

            // The input array is wiped here, so callers cannot expect it intact afterwards;
            // ToUTF8ByteArray relies on this to clear its copy.
            System.Array.Clear(byteArray, 0, byteArray.Length);
            System.Array.Clear(interChars, 0, interChars.Length);
            return utfBytes;
        }

        /// <summary>
        /// The secret passes through CoTaskMem and a byte array, both of which are cleared. The
        /// UTF-8 result goes to the caller, who owns clearing it; CreateStreamWithSecretData does
        /// so after writing.
        /// </summary>
        public byte[] ToUTF8ByteArray()
        {
            System.IntPtr securePtr = IntPtr.Zero;
            SecureString secString = _secString;

            try
            {
                securePtr = Marshal.SecureStringToCoTaskMemUnicode(secString);
                byte[] byteArray = new byte[secString.Length * 2];
                Marshal.Copy(securePtr, byteArray, 0, byteArray.Length);

                byte[] utf8bytes = ConvertUnicodeToUtf8(byteArray);
                return utf8bytes;
            }
            finally
            {
                if (securePtr != System.IntPtr.Zero)
                {
                    Marshal.ZeroFreeCoTaskMemUnicode(securePtr);
                }
            }
        }

        /// <summary>
        /// Decodes UTF-8 and clears the input array, so the caller's buffer is zeroed on return.
        /// </summary>
        public static MelveRix UTF8ByteArrayToMelveRix(byte[] byteArray)
        {
            SecureString secString = new SecureString();
            char[] chars = System.Text.Encoding.UTF8.GetChars(byteArray);

            foreach (char c in chars)
            {
                secString.AppendChar(c);
            }

            Array.Clear(byteArray, 0, byteArray.Length);
            Array.Clear(chars, 0, chars.Length);
            return new MelveRix(secString);
        }

        /// <summary>
        /// Each byte becomes one char with the same code and no UTF-8 decoding, so the bytes 0xC3
        /// 0xA9 give two chars, not 'é'.
        /// </summary>
        public static MelveRix ByteArrayToMelveRix(byte[] byteArray)
        {
            SecureString secString = new SecureString();
            foreach (byte b in byteArray)
            {
                secString.AppendChar((char)b);
            }

            Array.Clear(byteArray, 0, byteArray.Length);
            return new MelveRix(secString);
        }

        /// <summary>
        /// Clears the input array after copying, which is why Replace can pass its working array
        /// directly.
        /// </summary>
        public static MelveRix CharArrayToMelveRix(char[] charArray)
        {
            SecureString secString = new SecureString();
            foreach (char c in charArray)
            {
                secString.AppendChar(c);
            }

            Array.Clear(charArray, 0, charArray.Length);
            return new MelveRix(secString);
        }

        /// <summary>
        /// A null input gives an empty MelveRix, because the resulting NullReferenceException is
        /// swallowed.
        /// </summary>
        public static MelveRix ToMelveRix(string regularString)
        {
            SecureString secString = new SecureString();
            try
            {
                foreach (char c in regularString)
                {
                    secString.AppendChar(c);
                }
            }
            catch (NullReferenceException)
            {
                // Intentionally left blank.
            }

            return new MelveRix(secString);
        }

        /// <summary>
        /// Produces a new MelveRix in which each non-overlapping match of subString, scanning left
        /// to right, is replaced; the wrapped value is unchanged. All working arrays start empty so
        /// that the finally block can clear whichever ones were filled, even after an exception.
        /// </summary>
        public MelveRix Replace(string subString, string replacement)
        {
            char[] originalBacking = new char[0];
            byte[] origUtf8Bytes = new byte[0];
            char[] newBacking = new char[0];
            char[] returnBacking = new char[0];

            try
            {
                origUtf8Bytes = this.ToUTF8ByteArray();
                char[] substringBacking = subString.ToCharArray();
                char[] replacementBacking = replacement.ToCharArray();
                originalBacking = new char[System.Text.Encoding.UTF8.GetCharCount(origUtf8Bytes)];
                System.Text.Encoding.UTF8.GetChars(origUtf8Bytes, 0, origUtf8Bytes.Length, originalBacking, 0);
                int delta = replacement.Length - substringBacking.Length;
                delta = delta < 0 ? 0 : delta;

                // delta is the growth per match, clamped to 0 when the replacement is shorter, and
                // at most length / subString.Length matches fit. For "aaaa" with "a" replaced by
                // "bcd", this gives 4 / 1 * 2 + 4 + 1 = 13 slots, of which 12 are used.
                int maxPossibleLen = ((originalBacking.Length / subString.Length) * delta) + originalBacking.Length + 1;
                newBacking = new char[maxPossibleLen];
                Array.Clear(newBacking, 0, maxPossibleLen);
                int origIdx = 0;
                int outIdx = 0;
                int newLen = 0;
                // At each position the inner loop tries to match subString. A full match copies
                // the replacement and jumps past the match; otherwise one character is copied. For
                // "abcab" with "ab" replaced by "x", there is a match at 0, then "c" is copied,
                // then a match at 3, giving "xcx".
                while (origIdx < originalBacking.Length)
                {
                    bool substituted = false;                    
                    for (int origSubIdx = 0; origSubIdx < subString.Length; origSubIdx++)
                    {
                        // A partial match that runs off the end stops the attempt, so the
                        // remaining characters are copied one at a time.
                        if (origIdx + origSubIdx >= originalBacking.Length)
                        {
                            break;
                        }

                        if (substringBacking[origSubIdx] != originalBacking[origSubIdx + origIdx])
                        {
                            break;
                        }

                        if (origSubIdx == subString.Length - 1)
                        {
                            substituted = true;
                            // Copy replacement!
                            Array.Copy(replacementBacking, 0, newBacking, outIdx, replacementBacking.Length);
                            origIdx = origIdx + subString.Length;
                            outIdx = outIdx + replacementBacking.Length;
                            newLen = newLen + replacementBacking.Length;
                        }
                    }

                    if (!substituted)
                    {
                        // Copy original byte!
                        newBacking[outIdx++] = originalBacking[origIdx++];
                        newLen = newLen + 1;
                    }
                }

                // Trims to the used length; CharArrayToMelveRix clears returnBacking, and the
                // finally block clears it again along with the other arrays.
                returnBacking = new char[newLen];
                Array.Copy(newBacking, returnBacking, newLen);
                return MelveRix.CharArrayToMelveRix(returnBacking);
            }
            finally
            {
                Array.Clear(originalBacking, 0, originalBacking.Length);
                Array.Clear(newBacking, 0, newBacking.Length);
                Array.Clear(origUtf8Bytes, 0, origUtf8Bytes.Length);
                Array.Clear(returnBacking, 0, returnBacking.Length);
            }
        }
    }

    [Obfuscation(Exclude = true)]
    public partial class StreamOperations
    {
        /// <summary>
        /// Splits pattern on "[%]" and writes each piece as UTF-8, following piece i with the UTF-8
        /// bytes of secretData[i]. The returned stream is rewound and holds plaintext secrets,
        /// which ZeroStream can overwrite once the caller is done.
        /// </summary>
        public static MemoryStream CreateStreamWithSecretData(string pattern, MelveRix[] secretData)
        {
            string[] splitPattern = pattern.Split(new string[] { "[%]" }, StringSplitOptions.None);

            // allocate enough memory for sum of all array lengths plus some space for the secret data, and plus some space just in case.
            MemoryStream outMem = new MemoryStream(splitPattern.Sum(part => part.Length) + (secretData.Length * 255));
            // boundedi is the smaller of the placeholder count and the secret count. "a[%]b[%]c"
            // with five secrets writes only secrets 0 and 1 and ignores the rest; with one secret,
            // the second placeholder is left empty.
            int maxIterations = splitPattern.Length - 1;
            int boundedi = (maxIterations < secretData.Length) ? maxIterations : secretData.Length;
            for (int i = 0; i < splitPattern.Length; i++)
            {
                byte[] patternAsBytes = System.Text.Encoding.UTF8.GetBytes(splitPattern[i].ToCharArray());
                outMem.Write(patternAsBytes, 0, patternAsBytes.Length);
                if (i < boundedi)
                {
                    byte[] secretDataAsBytes = secretData[i].ToUTF8ByteArray();
                    outMem.Write(secretDataAsBytes, 0, secretDataAsBytes.Length);
                    // Clears only the temporary byte copy; the bytes written to outMem remain.
                    Array.Clear(secretDataAsBytes, 0, secretDataAsBytes.Length);
                }
            }

            outMem.Seek(0, SeekOrigin.Begin);
            return outMem;
        }

        /// <summary>
        /// Overwrites the stream's current length with zeros from the start and then rewinds, so
        /// the stream must be both seekable and writable.
        /// </summary>
        public static void ZeroStream(Stream stream)
        {
            byte[] zeroBytes = new byte[stream.Length];
            System.Array.Clear(zeroBytes, 0, zeroBytes.Length);

            stream.Seek(0, SeekOrigin.Begin);
            stream.Write(zeroBytes, 0, (int)stream.Length);
            stream.Seek(0, SeekOrigin.Begin);
        }

        /// <summary>
        /// Copies from the source's current position to its end in 4096-byte chunks; the source is
        /// not rewound, but the returned copy is.
        /// </summary>
        private static MemoryStream ToMemoryStream(Stream stream)
        {
            MemoryStream outStream = new MemoryStream();
            byte[] buffer = new byte[4096];
            int bytesRead;
            while ((bytesRead = stream.Read(buffer, 0, buffer.Length)) > 0)
            {
                outStream.Write(buffer, 0, bytesRead);
            }

            Array.Clear(buffer, 0, buffer.Length);
            outStream.Seek(0, SeekOrigin.Begin);
            return outStream;
        }

        /// <summary>
        /// Returns the first named argument of the field's first custom attribute, and only for
        /// fields whose type is named MelveRix; any other field gives "". For a field marked like
        /// [DataMember(Name = "pwd")], the result is "pwd". The first named argument is used
        /// whatever its name, so the order of arguments in the attribute matters.
        /// </summary>
        private static string GetDataMemberName(FieldInfo fieldInfo)
        {
            if (fieldInfo.FieldType != null && fieldInfo.FieldType.Name == "MelveRix")
            {
                if (fieldInfo.CustomAttributes != null && fieldInfo.CustomAttributes.FirstOrDefault() != null)
                {
                    CustomAttributeData customAttributeData = fieldInfo.CustomAttributes.First() as CustomAttributeData;
                    if (customAttributeData.NamedArguments != null && customAttributeData.NamedArguments.Count > 0)
                    {
                        CustomAttributeNamedArgument argument = customAttributeData.NamedArguments.First();
                        if (argument.TypedValue != null && argument.TypedValue.Value != null)
                        {
                            return argument.TypedValue.Value.ToString();
                        }
                    }
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Brute-force search that returns every start index of subarray, overlapping matches
        /// included; if subarray is longer than array, the loop does not run and the list is empty.
        /// </summary>
        private static System.Collections.Generic.List<int> FindSubarrayPositions(byte[] array, byte[] subarray)
        {
            System.Collections.Generic.List<int> indexes = new System.Collections.Generic.List<int>();
            for (int i = 0; i <= array.Length - subarray.Length; i++)
            {
                bool found = true;
                for (int j = 0; j < subarray.Length; j++)
                {
                    if (array[i + j] != subarray[j])
                    {
                        found = false;
                        break;
                    }
                }
                if (found)
                {
                    indexes.Add(i);
                }
            }

            return indexes;
        }

        /// <summary>
        /// Returns at most the first two '"' positions at or after offset. Inside the string, a
        /// backslash escapes the next byte, so an escaped quote does not end it.
        /// </summary>
        private static System.Collections.Generic.List<int> FindQuotePositions(byte[] utf8Bytes, int offset)
        {
            System.Collections.Generic.List<int> indexes = new System.Collections.Generic.List<int>();
            for (int j = offset; j < utf8Bytes.Length; j++)
            {
                // Backslashes are skipped only after the opening quote has been found. For the six
                // bytes "a\"b", the quotes found are at 0 and 5, because the backslash at 2 makes
                // the loop jump over the quote at 3.
                if (utf8Bytes[j] == '\\' && indexes.Count == 1)
                {
                    j++;
                    continue;
                }
                if (utf8Bytes[j] == '"')
                {
                    indexes.Add(j);
                    if (indexes.Count >= 2)
                    {
                        break;
                    }
                }
            }

            return indexes;
        }

        /// <summary>
        /// Returns the first quoted string value after "propName", or an empty MelveRix if the
        /// name is missing, no closing quote is found, or the value is "". Only the first
        /// occurrence of the name is used, because the position in the JSON does not matter.
        /// </summary>
        private static MelveRix FindFieldInBuff(byte[] buffer, string propName)
        {
            // Find the subarray `"<propName>":`.
            // NOTE: PowerShell can rearange property names so you can not depend on ordering.
            char[] propNameArr = propName.ToCharArray();
            // The pattern is the name wrapped in quotes, so the name pwd becomes five bytes with
            // quotes at both ends and does not match a longer name such as pwd2.
            byte[] propNameArray = System.Text.Encoding.UTF8.GetBytes(propName);
            byte[] subArray = new byte[propNameArray.Length + 2];
            subArray[0] = (byte)'"';
            subArray[subArray.Length - 1] = (byte)'"';
            Array.Copy(propNameArray, 0, subArray, 1, propNameArray.Length);
            System.Collections.Generic.List<int> hits = FindSubarrayPositions(buffer, subArray);

            if (hits.Count == 0)
            {
                return new MelveRix(new SecureString());
            }

            // Found it! Opening quote is searched from <subarray hit> + len(subArray) + 1.
            int openQuote = hits[0] + subArray.Length + 1;

            // Close quote should be closest quote after openQuote
            System.Collections.Generic.List<int> quotes = FindQuotePositions(buffer, openQuote);

            // Data between open and close quote!
            if (quotes.Count != 2)
            {
                return new MelveRix(new SecureString());
            }
            else
            {
                // openQuote skipped the name and the colon. For "pwd":"ab" at offset 0, openQuote
                // is 6, the quotes are at 6 and 9, and propLen is 9 - 6 - 1 = 2. A space after the
                // colon also works, since the quote search moves forward from openQuote.
                int propLen = quotes[1] - quotes[0] - 1;

                if (propLen <= 0)
                {
                    return new MelveRix(new SecureString());
                }

                byte[] utf8Bytes = new byte[propLen];
                Array.Copy(buffer, quotes[0] + 1, utf8Bytes, 0, propLen);

                // DANGER!!! WILL CLOBBER DATA!!
                // The value is overwritten with spaces in the buffer as soon as it has been copied,
                // so that the cleartext does not remain there.
                for (int j = quotes[0] + 1; j < quotes[1]; j++)
                {
                    // Spaces rather than zeros keep the buffer valid JSON of the same length, so
                    // the later deserialization still parses and sees a string of spaces in that
                    // property.
                    buffer[j] = 0x20; // " "
                }

                // UTF8ByteArrayToMelveRix already clears utf8Bytes, so the clear below only
                // repeats it.
                MelveRix secString = MelveRix.UTF8ByteArrayToMelveRix(utf8Bytes);
                Array.Clear(utf8Bytes, 0, utf8Bytes.Length);
                return secString;
            }
        }

        /// <summary>
        /// Returns the deserialized public object paired with a private object whose MelveRix
        /// fields were filled straight from the raw bytes. TPrivateData needs a public
        /// parameterless constructor for Activator.CreateInstance to succeed.
        /// </summary>
        public static Tuple<TData, TPrivateData> ParseStream<TData, TPrivateData>(Stream stream)
        {
            // Handle the private data type first
            object privateDataObj = System.Activator.CreateInstance(typeof(TPrivateData));

            // Main Idea:
            // - Public and Private data have same property names. The data member names of the MelveRix fields of the
            //   PrivateData Type are used to find the Private Data values in the stream ourselves.
            // - The properties may come in any order, so the whole stream is scanned.
            // - Each secret value found is blanked in the buffer before the Public data is deserialized from it.

            ConstructorInfo c = typeof(TPrivateData).GetConstructor(new Type[0]);

            if (c != null)
            {
                object[] defaultParams = new object[0];
                c.Invoke(privateDataObj, defaultParams);
            }

            TPrivateData privateData = (TPrivateData)privateDataObj;

            // The whole stream is read from its current position. ToArray returns a separate
            // array, so zeroing emem afterwards leaves buffer intact.
            MemoryStream emem = ToMemoryStream(stream);
            byte[] buffer = emem.ToArray();
            ZeroStream(emem); // We don't need it anymore. Zero it first.

            // ZeroStream keeps the length, so emem.Length is still the byte count here.
            MemoryStream omem = new MemoryStream((int)emem.Length);

            // GetFields returns public fields only, so a secret held in a non-public field is not
            // looked up.
            foreach (FieldInfo info in typeof(TPrivateData).GetFields())
            {
                // Only MelveRix fields whose first attribute has a named argument yield a
                // member name. All other fields return an empty string and are skipped.
                string dataMem = GetDataMemberName(info);

                if (dataMem == string.Empty)
                {
                    continue;
                }

                MelveRix tmpStr = FindFieldInBuff(buffer, dataMem);
                // A missing or empty value leaves the field as the constructor set it.
                if (!tmpStr.IsEmpty)
                {
                    AssignToVal<TPrivateData>(dataMem, tmpStr, ref privateData);
                }
            }

            // By now every secret that was found has been overwritten with spaces in buffer, and
            // this copy is what the public type is read from.
            omem.Write(buffer, 0, buffer.Length);
            omem.Seek(0, SeekOrigin.Begin);

            DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(TData));
            TData publicData = (TData)serializer.ReadObject(omem);
            return new Tuple<TData, TPrivateData>(publicData, privateData);
        }
    }
}
