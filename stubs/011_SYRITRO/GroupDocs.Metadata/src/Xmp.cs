// Stand-in for GroupDocs.Metadata's XMP types (IXmp, XmpPacketWrapper, XmpSchemes and the Dublin Core, PDF,
// Photoshop and XMP basic packages): the packet is read and written as RDF/XML; an emptied property is dropped.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using GroupDocs.Metadata.Standards.Xmp.Schemes;

namespace GroupDocs.Metadata.Standards.Xmp
{
    public interface IXmp
    {
        XmpPacketWrapper XmpPackage { get; set; }
    }

    /// <summary>The properties of one XMP namespace.</summary>
    public class XmpPackage
    {
        internal static readonly XNamespace Rdf = "http://www.w3.org/1999/02/22-rdf-syntax-ns#";
        internal readonly List<XElement> Properties = new List<XElement>();

        internal XmpPackage(string prefix, string namespaceUri)
        {
            Prefix = prefix;
            NamespaceUri = namespaceUri;
        }

        internal string Prefix { get; }

        internal string NamespaceUri { get; }

        private XElement Find(string name)
        {
            return Properties.FirstOrDefault(p => p.Name.LocalName == name);
        }

        /// <summary>Removes a property named "prefix:Name" or "Name".</summary>
        public bool Remove(string name)
        {
            var property = Find(name.Substring(name.IndexOf(':') + 1));
            return property != null && Properties.Remove(property);
        }

        internal string GetText(string name)
        {
            var property = Find(name);
            if (property == null)
                return null;
            var alt = property.Descendants(Rdf + "li").FirstOrDefault();
            return alt != null ? alt.Value : property.Value;
        }

        internal void SetText(string name, string value)
        {
            Remove(name);
            if (!string.IsNullOrEmpty(value))
                Properties.Add(new XElement(XName.Get(name, NamespaceUri), value));
        }

        internal string[] GetArray(string name)
        {
            var property = Find(name);
            return property?.Descendants(Rdf + "li").Select(li => li.Value).ToArray();
        }

        internal void SetArray(string name, string[] values, string kind)
        {
            Remove(name);
            if (values != null && values.Length > 0)
                Properties.Add(new XElement(XName.Get(name, NamespaceUri), new XElement(Rdf + kind, values.Select(v => new XElement(Rdf + "li", v)))));
        }

        internal DateTime? GetDate(string name)
        {
            DateTime value;
            string text = GetText(name);
            return text != null && DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out value) ? value : (DateTime?)null;
        }

        internal void SetDate(string name, DateTime? value)
        {
            SetText(name, value.HasValue && value.Value != DateTime.MinValue ? value.Value.ToString("yyyy-MM-ddTHH:mm:ss", CultureInfo.InvariantCulture) : null);
        }

        internal XElement GetRaw(string name)
        {
            var property = Find(name);
            return property == null ? null : new XElement(property);
        }

        internal void SetRaw(string name, XElement value)
        {
            Remove(name);
            if (value != null)
                Properties.Add(new XElement(XName.Get(name, NamespaceUri), value.Attributes(), value.Nodes()));
        }
    }

    /// <summary>An XMP packet: the packages it holds, by namespace.</summary>
    public class XmpPacketWrapper
    {
        private static readonly XNamespace X = "adobe:ns:meta/";
        internal readonly List<XmpPackage> Packages = new List<XmpPackage>();

        public XmpPacketWrapper()
        {
            Schemes = new XmpSchemes(this);
        }

        public XmpSchemes Schemes { get; }

        public bool ContainsPackage(string namespaceUri)
        {
            return Packages.Any(p => p.NamespaceUri == namespaceUri);
        }

        public XmpPackage GetPackage(string namespaceUri)
        {
            return Packages.FirstOrDefault(p => p.NamespaceUri == namespaceUri);
        }

        internal T Get<T>(string namespaceUri, Func<T> create) where T : XmpPackage
        {
            var found = GetPackage(namespaceUri);
            if (found == null)
                return null;
            if (found is T)
                return (T)found;
            var typed = create();
            typed.Properties.AddRange(found.Properties);
            Packages[Packages.IndexOf(found)] = typed;
            return typed;
        }

        internal void Set(string namespaceUri, XmpPackage package)
        {
            Packages.RemoveAll(p => p.NamespaceUri == namespaceUri);
            if (package != null)
                Packages.Add(package);
        }

        /// <summary>Reads the properties of every rdf:Description in an XMP packet.</summary>
        internal static XmpPacketWrapper Parse(string packet)
        {
            int start = packet.IndexOf('<', packet.StartsWith("<?xpacket", StringComparison.Ordinal) ? packet.IndexOf("?>", StringComparison.Ordinal) : 0);
            int end = packet.LastIndexOf("<?xpacket end", StringComparison.Ordinal);
            var doc = XDocument.Parse(end > start ? packet.Substring(start, end - start) : packet.Substring(start));
            var wrapper = new XmpPacketWrapper();
            foreach (var description in doc.Descendants(XmpPackage.Rdf + "Description"))
            {
                var properties = description.Attributes()
                    .Where(a => !a.IsNamespaceDeclaration && a.Name.Namespace != XmpPackage.Rdf && a.Name.Namespace != XNamespace.None)
                    .Select(a => new XElement(a.Name, a.Value))
                    .Concat(description.Elements().Select(e => new XElement(e)));
                foreach (var property in properties)
                {
                    string ns = property.Name.NamespaceName;
                    var package = wrapper.GetPackage(ns);
                    if (package == null)
                    {
                        string prefix = description.GetPrefixOfNamespace(ns) ?? doc.Root.GetPrefixOfNamespace(ns) ?? "ns" + wrapper.Packages.Count;
                        package = new XmpPackage(prefix, ns);
                        wrapper.Packages.Add(package);
                    }
                    package.Properties.Add(property);
                }
            }
            return wrapper;
        }

        /// <summary>Writes the packet, padded with spaces to at least <paramref name="minLength"/> bytes.</summary>
        internal byte[] ToBytes(int minLength = 0)
        {
            var description = new XElement(XmpPackage.Rdf + "Description", new XAttribute(XmpPackage.Rdf + "about", ""));
            foreach (var package in Packages.Where(p => p.Properties.Count > 0))
            {
                description.Add(new XAttribute(XNamespace.Xmlns + package.Prefix, package.NamespaceUri));
                description.Add(package.Properties.Select(p => new XElement(p)));
            }
            var meta = new XElement(X + "xmpmeta", new XAttribute(XNamespace.Xmlns + "x", X.NamespaceName),
                new XElement(XmpPackage.Rdf + "RDF", new XAttribute(XNamespace.Xmlns + "rdf", XmpPackage.Rdf.NamespaceName), description));
            string head = "<?xpacket begin=\"\uFEFF\" id=\"W5M0MpCehiHzreSzNTczkc9d\"?>\n" + meta.ToString(SaveOptions.DisableFormatting) + "\n";
            const string tail = "<?xpacket end=\"w\"?>";
            var encoding = new UTF8Encoding(false);
            int padding = Math.Max(0, minLength - encoding.GetByteCount(head + tail));
            return encoding.GetBytes(head + new string(' ', padding) + tail);
        }
    }

    public class XmpSchemes
    {
        private readonly XmpPacketWrapper wrapper;

        internal XmpSchemes(XmpPacketWrapper wrapper)
        {
            this.wrapper = wrapper;
        }

        public XmpDublinCorePackage DublinCore
        {
            get { return wrapper.Get(XmpDublinCorePackage.Uri, () => new XmpDublinCorePackage()); }
            set { wrapper.Set(XmpDublinCorePackage.Uri, value); }
        }

        public XmpPdfPackage Pdf
        {
            get { return wrapper.Get(XmpPdfPackage.Uri, () => new XmpPdfPackage()); }
            set { wrapper.Set(XmpPdfPackage.Uri, value); }
        }

        public XmpPhotoshopPackage Photoshop
        {
            get { return wrapper.Get(XmpPhotoshopPackage.Uri, () => new XmpPhotoshopPackage()); }
            set { wrapper.Set(XmpPhotoshopPackage.Uri, value); }
        }

        public XmpBasicPackage XmpBasic
        {
            get { return wrapper.Get(XmpBasicPackage.Uri, () => new XmpBasicPackage()); }
            set { wrapper.Set(XmpBasicPackage.Uri, value); }
        }
    }
}

namespace GroupDocs.Metadata.Standards.Xmp.Schemes
{
    public class XmpDublinCorePackage : XmpPackage
    {
        internal const string Uri = "http://purl.org/dc/elements/1.1/";

        public XmpDublinCorePackage() : base("dc", Uri)
        {
        }

        /// <summary>The rights statement, kept as written (a language alternative).</summary>
        public XElement Rights { get { return GetRaw("rights"); } set { SetRaw("rights", value); } }

        public string[] Contributors { get { return GetArray("contributor"); } set { SetArray("contributor", value, "Bag"); } }

        public string[] Creators { get { return GetArray("creator"); } set { SetArray("creator", value, "Seq"); } }

        public string Source { get { return GetText("source"); } set { SetText("source", value); } }

        public string[] Subjects { get { return GetArray("subject"); } set { SetArray("subject", value, "Bag"); } }
    }

    public class XmpPdfPackage : XmpPackage
    {
        internal const string Uri = "http://ns.adobe.com/pdf/1.3/";

        public XmpPdfPackage() : base("pdf", Uri)
        {
        }

        public string Keywords { get { return GetText("Keywords"); } set { SetText("Keywords", value); } }

        public string Producer { get { return GetText("Producer"); } set { SetText("Producer", value); } }
    }

    public class XmpPhotoshopPackage : XmpPackage
    {
        internal const string Uri = "http://ns.adobe.com/photoshop/1.0/";

        public XmpPhotoshopPackage() : base("photoshop", Uri)
        {
        }

        public string AuthorsPosition { get { return GetText("AuthorsPosition"); } set { SetText("AuthorsPosition", value); } }
        public string CaptionWriter { get { return GetText("CaptionWriter"); } set { SetText("CaptionWriter", value); } }
        public string City { get { return GetText("City"); } set { SetText("City", value); } }
        public string Country { get { return GetText("Country"); } set { SetText("Country", value); } }
        public string Credit { get { return GetText("Credit"); } set { SetText("Credit", value); } }
        public DateTime? DateCreated { get { return GetDate("DateCreated"); } set { SetDate("DateCreated", value); } }
        public string Headline { get { return GetText("Headline"); } set { SetText("Headline", value); } }
        public string History { get { return GetText("History"); } set { SetText("History", value); } }
        public string Instructions { get { return GetText("Instructions"); } set { SetText("Instructions", value); } }
        public string Source { get { return GetText("Source"); } set { SetText("Source", value); } }
        public string State { get { return GetText("State"); } set { SetText("State", value); } }
    }

    public class XmpBasicPackage : XmpPackage
    {
        internal const string Uri = "http://ns.adobe.com/xap/1.0/";

        public XmpBasicPackage() : base("xmp", Uri)
        {
        }

        public string BaseUrl { get { return GetText("BaseURL"); } set { SetText("BaseURL", value); } }
        public DateTime? CreateDate { get { return GetDate("CreateDate"); } set { SetDate("CreateDate", value); } }
        public string CreatorTool { get { return GetText("CreatorTool"); } set { SetText("CreatorTool", value); } }
        public string Label { get { return GetText("Label"); } set { SetText("Label", value); } }
        public DateTime? MetadataDate { get { return GetDate("MetadataDate"); } set { SetDate("MetadataDate", value); } }
        public DateTime? ModifyDate { get { return GetDate("ModifyDate"); } set { SetDate("ModifyDate", value); } }
        public string Nickname { get { return GetText("Nickname"); } set { SetText("Nickname", value); } }
    }
}
