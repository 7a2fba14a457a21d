// Stands in for System.DirectoryServices.Protocols' search request and response types (Mono has
// none that works): the request as LDAPv3 BER, its string filter (RFC 4515: and, or, not,
// equality and presence) included, and the entries the server answers with.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace System.DirectoryServices.Protocols
{
    public enum SearchScope { Base = 0, OneLevel = 1, Subtree = 2 }

    public enum PartialResultProcessing { NoPartialResultSupport, ReturnPartialResults, ReturnPartialResultsAndNotifyCallback }

    public abstract class DirectoryRequest
    {
    }

    public abstract class DirectoryResponse
    {
    }

    public class SearchRequest : DirectoryRequest
    {
        const int FilterError = 87;

        public SearchRequest(string distinguishedName, string ldapFilter, SearchScope searchScope, params string[] attributeList)
        {
            DistinguishedName = distinguishedName;
            Filter = ldapFilter;
            Scope = searchScope;
            Attributes = attributeList ?? new string[0];
        }

        public string DistinguishedName { get; set; }
        public object Filter { get; set; }
        public SearchScope Scope { get; set; }
        public string[] Attributes { get; private set; }

        internal Ber ToBer()
        {
            // Filter must be a string here (an XmlDocument throws InvalidCastException). The
            // request has no SizeLimit, TimeLimit, TypesOnly or Aliases, so it always asks with no
            // limits and never dereferences aliases; the real class takes DSML filters and those
            // settings.
            string filter = (string)Filter ?? "(objectClass=*)";
            int position = 0;
            Ber encoded = ParseFilter(filter, ref position);
            if (position != filter.Length)
                throw new LdapException(FilterError, "The search filter is invalid.");
            return Ber.Sequence(0x63, Ber.OctetString(0x04, DistinguishedName ?? string.Empty), Ber.Integer(0x0A, (int)Scope),
                Ber.Integer(0x0A, 0), Ber.Integer(0x02, 0), Ber.Integer(0x02, 0), new Ber(0x01, new byte[] { 0 }), encoded,
                Ber.Sequence(0x30, Attributes.Select(name => Ber.OctetString(0x04, name)).ToArray()));
        }

        static Ber ParseFilter(string filter, ref int position)
        {
            if (position >= filter.Length || filter[position] != '(')
                throw new LdapException(FilterError, "The search filter is invalid.");
            position++;
            Ber result;
            char kind = position < filter.Length ? filter[position] : ')';
            if (kind == '&' || kind == '|' || kind == '!')
            {
                position++;
                var parts = new List<Ber>();
                while (position < filter.Length && filter[position] == '(')
                    parts.Add(ParseFilter(filter, ref position));
                if (parts.Count == 0 || (kind == '!' && parts.Count != 1))
                    throw new LdapException(FilterError, "The search filter is invalid.");
                result = Ber.Sequence(kind == '&' ? (byte)0xA0 : kind == '|' ? (byte)0xA1 : (byte)0xA2, parts.ToArray());
            }
            else
            {
                int end = filter.IndexOf(')', position);
                int equals = end < 0 ? -1 : filter.IndexOf('=', position, end - position);
                if (equals <= position || "~<>".IndexOf(filter[equals - 1]) >= 0)
                    throw new LdapException(FilterError, "The search filter is invalid.");
                string attribute = filter.Substring(position, equals - position);
                string value = filter.Substring(equals + 1, end - equals - 1);
                if (value == "*")
                    result = Ber.OctetString(0x87, attribute);
                else if (value.IndexOf('*') < 0)
                    result = Ber.Sequence(0xA3, Ber.OctetString(0x04, attribute), new Ber(0x04, Unescape(value)));
                else
                    throw new LdapException(FilterError, "The search filter is invalid.");
                position = end;
            }
            if (position >= filter.Length || filter[position] != ')')
                throw new LdapException(FilterError, "The search filter is invalid.");
            position++;
            return result;
        }

        static byte[] Unescape(string value)
        {
            var bytes = new List<byte>();
            for (int i = 0; i < value.Length; i++)
            {
                if (value[i] == '\\' && i + 2 < value.Length)
                {
                    bytes.Add(Convert.ToByte(value.Substring(i + 1, 2), 16));
                    i += 2;
                }
                else
                    bytes.AddRange(Encoding.UTF8.GetBytes(value[i].ToString()));
            }
            return bytes.ToArray();
        }

        /// <summary>
        /// A value as it may stand in a filter (RFC 4515 escapes).
        /// </summary>
        internal static string Escape(string value)
        {
            var text = new StringBuilder();
            foreach (char ch in value)
                text.Append("*()\\\0".IndexOf(ch) >= 0 ? "\\" + ((int)ch).ToString("x2") : ch.ToString());
            return text.ToString();
        }
    }

    /// <summary>
    /// Holds only Entries; the real SearchResponse also has References, Controls and the result
    /// code.
    /// </summary>
    public class SearchResponse : DirectoryResponse
    {
        internal SearchResponse()
        {
            Entries = new SearchResultEntryCollection();
        }

        public SearchResultEntryCollection Entries { get; private set; }
    }

    public class SearchResultEntryCollection : ReadOnlyCollectionBase
    {
        public SearchResultEntry this[int index]
        {
            get { return (SearchResultEntry)InnerList[index]; }
        }

        internal void Add(SearchResultEntry entry)
        {
            InnerList.Add(entry);
        }
    }

    public class SearchResultEntry
    {
        internal SearchResultEntry(string distinguishedName)
        {
            DistinguishedName = distinguishedName;
            Attributes = new SearchResultAttributeCollection();
        }

        public string DistinguishedName { get; private set; }
        public SearchResultAttributeCollection Attributes { get; private set; }
    }

    /// <summary>
    /// An entry's attributes by name (any case); a name the entry lacks gives null.
    /// </summary>
    public class SearchResultAttributeCollection : DictionaryBase
    {
        public DirectoryAttribute this[string attributeName]
        {
            get { return (DirectoryAttribute)InnerHashtable[attributeName.ToLowerInvariant()]; }
        }

        internal void Add(DirectoryAttribute attribute)
        {
            InnerHashtable[attribute.Name.ToLowerInvariant()] = attribute;
        }
    }

    /// <summary>
    /// One attribute's values: a value reads as a string where it is UTF-8 text, else as bytes.
    /// </summary>
    public class DirectoryAttribute : CollectionBase
    {
        static readonly Encoding StrictUtf8 = new UTF8Encoding(false, true);

        internal DirectoryAttribute(string name, IEnumerable<byte[]> values)
        {
            Name = name;
            foreach (byte[] value in values)
                InnerList.Add(value);
        }

        public string Name { get; private set; }

        public object this[int index]
        {
            get
            {
                var value = (byte[])InnerList[index];
                try
                {
                    return StrictUtf8.GetString(value);
                }
                catch (DecoderFallbackException)
                {
                    return value;
                }
            }
        }

        /// <summary>
        /// Any type other than string gives byte arrays here, whereas the real method accepts only
        /// string or byte[] and throws ArgumentException for other types.
        /// </summary>
        public object[] GetValues(Type valuesType)
        {
            return InnerList.Cast<byte[]>().Select(value => valuesType == typeof(string) ? (object)Encoding.UTF8.GetString(value) : value).ToArray();
        }
    }
}
