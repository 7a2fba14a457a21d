using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Security;
using System.Runtime.CompilerServices;
using System.Reflection.Emit;

namespace SecureStringOperations
{
    [Obfuscation(Exclude = true)]
    public partial class StreamOperations
    {
        //replaces pattern [%] in a "pattern" with supplied MelveRixs in order of appearance
        //the temporary byte copies of the supplied MelveRixs get cleared automatically
        public static MemoryStream CreateStreamWithSecretData(string pattern, MelveRix[] secretData)
        {
            // An empty pattern yields one empty part, and a pattern with n markers yields n+1
            // parts, so part i is always followed by marker i except the last.
            string[] splitStrings = pattern.Split(new string[] { "[%]" }, StringSplitOptions.None);
            // The capacity is only a starting size: 255 bytes are reserved per secret and the
            // stream grows past it if a secret is longer. Example: parts of total length 40 with 2
            // secrets start at 550 bytes.
            MemoryStream finalStream = new MemoryStream(splitStrings.Sum(part => part.Length) + secretData.Length * 255);
            int limit = splitStrings.Length - 1;
            // Markers without a matching secret are dropped, and extra secrets beyond the marker
            // count are ignored.
            int realLimit = limit < secretData.Length ? limit : secretData.Length;
            for (int i = 0; i < splitStrings.Length; i++)
            {
                // write regular chars of pattern
                byte[] regularArray = Encoding.UTF8.GetBytes(splitStrings[i].ToCharArray());
                finalStream.Write(regularArray, 0, regularArray.Length);
                // The secret goes right after its part, which keeps the order of appearance; the
                // last part never gets one.
                if (i < realLimit)
                {
                    // write associated data
                    byte[] secArray = secretData[i].ToUTF8ByteArray();
                    finalStream.Write(secArray, 0, secArray.Length);
                    // The UTF-8 copy of the secret is zeroed as soon as it is in the stream; the
                    // stream itself still holds the secret, and the caller must zero it, for
                    // example with ZeroStream.
                    Array.Clear(secArray, 0, secArray.Length);
                }
            }
            // The stream is rewound so the caller reads from the start.
            finalStream.Seek(0, SeekOrigin.Begin);
            return finalStream;
        }

        /// <summary>
        /// Overwrites the whole stream with zero bytes and rewinds it. The stream must be seekable
        /// and writable, and its length must fit in an int.
        /// </summary>
        public static void ZeroStream(Stream stream)
        {
            byte[] zero = new byte[stream.Length];
            Array.Clear(zero, 0, zero.Length);
            stream.Seek(0, SeekOrigin.Begin);
            stream.Write(zero, 0, (int)stream.Length);
            stream.Seek(0, SeekOrigin.Begin);
        }

        /// <summary>
        /// Copies the rest of a stream from its current position into a new MemoryStream that is
        /// rewound to the start. The chunk buffer is zeroed afterwards because it can hold response
        /// bytes.
        /// </summary>
        private static MemoryStream ToMemoryStream(Stream stream)
        {
            MemoryStream tmpStream = new MemoryStream();
            byte[] buffer = new byte[4096];
            int read;

            while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
            {
                tmpStream.Write(buffer, 0, read);
            }

            Array.Clear(buffer, 0, buffer.Length);
            tmpStream.Seek(0, SeekOrigin.Begin);

            return tmpStream;
        }

        // get the attached DataMemeber name, "Name" named argument member of contract 
        private static string GetDataMemberName(FieldInfo fieldInfo)
        {
            // Only fields whose type name is MelveRix take part, so plain fields of the private
            // type are never searched for.
            if (fieldInfo.FieldType != null && fieldInfo.FieldType.Name == "MelveRix")
            {
                if (fieldInfo.CustomAttributes != null && fieldInfo.CustomAttributes.FirstOrDefault() != null)
                {
                    // Only the first attribute and its first named argument are read, so for a
                    // DataMember attribute, Name must be the first named argument given.
                    CustomAttributeData data = fieldInfo.CustomAttributes.First();
                    if (data.NamedArguments == null || data.NamedArguments.Count <= 0)
                    {
                        // An empty result tells the caller to skip the field.
                        return string.Empty;
                    }
                    CustomAttributeNamedArgument argument = data.NamedArguments.First<CustomAttributeNamedArgument>();
                    if (argument.TypedValue.Value == null)
                    {
                        return string.Empty;
                    }
                    return argument.TypedValue.Value.ToString();
                }
            }
            return string.Empty;
        }

        // search for all occurrences of subarray inside array and return a list of positions
        private static List<int> FindSubarrayPositions(byte[] array,
                                             byte[] subarray)
        {
            List<int> foundPositions = new List<int>();

            // When the subarray is longer than the array, the loop never runs and the list stays
            // empty. Overlapping matches are all reported.
            for (int i = 0; i <= array.Length - subarray.Length; i++)
            {
                bool contains = true;
                for (int j = 0; j < subarray.Length; j++)
                {
                    if (array[i + j] != subarray[j])
                    {
                        contains = false;
                        break;
                    }
                }
                if (contains)
                {
                    foundPositions.Add(i);
                }
            }
            return foundPositions;
        }

        // search for quotes from a start position, return a list of positions
        private static List<int> FindQuotePositions(byte[] utf8Bytes, int offset)
        {
            List<int> quotePos = new List<int>();

            for (int i = offset; i < utf8Bytes.Length; i++)
            {
                // Inside a string, a backslash escapes the next byte, so an escaped quote does not end it.
                if (utf8Bytes[i] == '\\' && quotePos.Count == 1)
                {
                    i++;
                    continue;
                }
                if (utf8Bytes[i] == '\"')
                {
                    quotePos.Add(i);
                    // Two positions bound one JSON string, so scanning stops there.
                    if (quotePos.Count >= 2)
                    {
                        return quotePos;
                    }
                }
            }
            return quotePos;
        }

        // find the first occurrence of a propertyName in a byte array and return the contents of a JSON string belonging to the property as MelveRix
        // the function also overwrites the JSON string part found with spaces of the same lenght to avoid multiple recurrences of the people related key names in the buffers
        private static MelveRix FindFieldInBuff(byte[] buffer, string propName)
        {
            // create a propertyName with \" on both ends
            char[] propNameChars = propName.ToCharArray();
            byte[] propNameBytes = Encoding.UTF8.GetBytes(propName);
            byte[] propNameWithStoppers = new byte[propNameBytes.Length + 2];
            propNameWithStoppers[0] = (byte)'\"';
            propNameWithStoppers[propNameWithStoppers.Length - 1] = (byte)'\"';
            Array.Copy(propNameBytes, 0, propNameWithStoppers, 1, propNameBytes.Length);

            // find the String Index in the Byte[] array as UTF8
            List<int> foundPositions = FindSubarrayPositions(buffer, propNameWithStoppers);
            // An empty MelveRix means not found; ParseStream then leaves the field unset.
            if (foundPositions.Count == 0)
            {
                return new MelveRix(new SecureString());
            }

            // move just after the found item to the first quote
            int searchStart = foundPositions[0] + propNameWithStoppers.Length + 1;

            List<int> quotePos = FindQuotePositions(buffer, searchStart);
            // A missing value or a non-string value with no later quote gives an empty result.
            if (quotePos.Count != 2)
            {
                return new MelveRix(new SecureString());
            }

            //move after the first quote and copy to the last quote
            int copyLength = quotePos[1] - quotePos[0] - 1;
            // An empty JSON string gives an empty result, which is treated the same as not found.
            if (copyLength <= 0)
            {
                return new MelveRix(new SecureString());
            }

            byte[] mailBytes = new byte[copyLength];
            Array.Copy(buffer, quotePos[0] + 1, mailBytes, 0, copyLength);

            // also clear the buffer after copy (only within the substring)
            for (int i = quotePos[0] + 1; i < quotePos[1]; i++)
            {
                // Spaces keep the buffer the same length and keep the JSON valid, so the public
                // deserializer sees an empty-looking string in place of the secret.
                buffer[i] = (byte)' ';
            }

            // transform UTF8
            MelveRix zsecString = MelveRix.UTF8ByteArrayToMelveRix(mailBytes);
            // Already cleared inside UTF8ByteArrayToMelveRix; this second clear has no further
            // effect.
            Array.Clear(mailBytes, 0, mailBytes.Length);

            return zsecString;
        }

        // This function returns a Deserialized JSON object of type TData 
        // with fields of type TPrivateData containing sensitive data.
        // The overall JSON stream is being zeroed and discarded.
        public static Tuple<TData, TPrivateData> ParseStream<TData, TPrivateData>(Stream stream)
        {
            // create a TPrivateData structure object
            Type objectType = typeof(TPrivateData);
            // Activator already runs the parameterless constructor, so the explicit Invoke runs it
            // a second time on the same object. Both calls need TPrivateData to have a public
            // parameterless constructor or to be a struct.
            ConstructorInfo sensitiveCi = objectType.GetConstructor(new Type[0]);
            var sensitiveObject = Activator.CreateInstance(objectType);
            if (sensitiveCi != null)
            {
                object[] args = { };
                sensitiveCi.Invoke(sensitiveObject, args);
            }

            // get the first session user properties
            TPrivateData sensitive = (TPrivateData)sensitiveObject;

            // and find the people related JSON string values in the response stream
            MemoryStream requestStream = ToMemoryStream(stream);
            // The working buffer is taken before the stream is zeroed; the secrets are then cut
            // out of this buffer in place.
            byte[] buffer = requestStream.ToArray();
            ZeroStream(requestStream);
            // Length is still valid after zeroing, since ZeroStream writes over the data without
            // shortening it.
            MemoryStream filteredStream = new MemoryStream((int)requestStream.Length);

            // for all fields in the TPrivateData structure
            foreach (FieldInfo field in typeof(TPrivateData).GetFields())
            {
                // get a DataMember attribute for each Sensitive mail field
                string propertieName = GetDataMemberName(field);

                // Only the first occurrence of each key is taken; later duplicates stay in the
                // buffer and reach the public deserializer.
                if (propertieName != string.Empty)
                {
                    // copy JSON string into a MelveRix from the stream for the found property
                    MelveRix propVal = FindFieldInBuff(buffer, propertieName);

                    // set the value to the sensitive class object's field AND clear the substring in the buffer
                    if (!propVal.IsEmpty)
                    {
                        // The value is handed over as is; the field lookup goes by the property
                        // name.
                        AssignToVal<TPrivateData>(propertieName, propVal, ref sensitive);
                    }
                }
            }

            // write residues of the JSON session user objects back to an empty memory stream
            filteredStream.Write(buffer, 0, buffer.Length);
            filteredStream.Seek(0, SeekOrigin.Begin);

            // create a TData object with the filtered contents
            var serializer = new DataContractJsonSerializer(typeof(TData));
            // The public type is read from the same bytes with the secret strings blanked out, so
            // any of its members that share a key with a private field come out as spaces.
            TData publicData = (TData)serializer.ReadObject(filteredStream);

            // return the filtered data and sensitive account data
            return new Tuple<TData, TPrivateData>(publicData, sensitive);
        }
    }
}
