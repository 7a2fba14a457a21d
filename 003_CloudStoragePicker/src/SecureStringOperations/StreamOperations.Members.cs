using System;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;

namespace SecureStringOperations
{
    /// <summary>
    /// The members of StreamOperations that its callers use and that the class itself lacks.
    /// </summary>
    public partial class StreamOperations
    {
        /// <summary>
        /// Sets the MelveRix field or property of obj whose data-member name is dataMemberName.
        /// </summary>
        private static void AssignToVal<TPrivateData>(string dataMemberName, MelveRix value, ref TPrivateData obj)
        {
            object boxed = obj;
            foreach (var member in typeof(TPrivateData).GetMembers(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                var field = member as FieldInfo;
                var property = member as PropertyInfo;
                Type type = field != null ? field.FieldType : property != null ? property.PropertyType : null;
                if (type != typeof(MelveRix) || DataMemberName(member) != dataMemberName)
                    continue;
                if (field != null)
                    field.SetValue(boxed, value);
                else
                    property.SetValue(boxed, value);
                break;
            }
            obj = (TPrivateData)boxed;
        }

        static string DataMemberName(MemberInfo member)
        {
            var attribute = (DataMemberAttribute)Attribute.GetCustomAttribute(member, typeof(DataMemberAttribute));
            if (attribute == null)
                return string.Empty;
            return attribute.Name ?? member.Name;
        }

        /// <summary>
        /// Like ParseStream, for secret types that hold their MelveRix values in fields or in
        /// properties: each secret is cut out of the JSON before TData is read from it.
        /// </summary>
        public static Tuple<TData, TPrivateData> ParseSecretStream<TData, TPrivateData>(Stream stream)
        {
            TPrivateData privateData = (TPrivateData)Activator.CreateInstance(typeof(TPrivateData), true);

            MemoryStream mem = ToMemoryStream(stream);
            byte[] buffer = mem.ToArray();
            ZeroStream(mem);

            foreach (var member in typeof(TPrivateData).GetMembers(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                var field = member as FieldInfo;
                var property = member as PropertyInfo;
                Type type = field != null ? field.FieldType : property != null ? property.PropertyType : null;
                if (type != typeof(MelveRix))
                    continue;
                string name = DataMemberName(member);
                if (name == string.Empty)
                    continue;
                MelveRix value = FindFieldInBuff(buffer, name);
                if (!value.IsEmpty)
                    AssignToVal(name, value, ref privateData);
            }

            var rest = new MemoryStream(buffer, false);
            TData publicData = (TData)new DataContractJsonSerializer(typeof(TData)).ReadObject(rest);
            Array.Clear(buffer, 0, buffer.Length);
            return new Tuple<TData, TPrivateData>(publicData, privateData);
        }

        /// <summary>
        /// The form that takes the secrets one by one.
        /// </summary>
        public static MemoryStream CreateStreamWithSecretData(string pattern, MelveRix secretData, params MelveRix[] moreSecretData)
        {
            var all = new MelveRix[moreSecretData.Length + 1];
            all[0] = secretData;
            moreSecretData.CopyTo(all, 1);
            return CreateStreamWithSecretData(pattern, all);
        }
    }

    /// <summary>
    /// Extension forms of the MelveRix and StreamOperations helpers.
    /// </summary>
    public static class SecureStringExtension
    {
        public static MemoryStream CreateStreamWithSecretData(this string pattern, params MelveRix[] secretData)
        {
            return StreamOperations.CreateStreamWithSecretData(pattern, secretData);
        }

        public static void ZeroStream(this Stream stream)
        {
            StreamOperations.ZeroStream(stream);
        }

        public static MelveRix ToMelveRix(this string regularString)
        {
            return MelveRix.ToMelveRix(regularString);
        }
    }
}
