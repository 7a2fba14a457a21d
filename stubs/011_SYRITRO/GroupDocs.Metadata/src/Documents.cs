// Stand-in for GroupDocs.Metadata's document root packages: Office Open XML properties are kept in the
// package's docProps/core.xml and docProps/app.xml parts, PDF properties in the Info dictionary and the
// /Metadata stream (through PDFsharp). An emptied property is removed.
using System;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using GroupDocs.Metadata.Common;
using GroupDocs.Metadata.Standards.Xmp;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;

namespace GroupDocs.Metadata.Formats.Document
{
    /// <summary>Properties that can also be set by name.</summary>
    public abstract class DocumentPropertiesBase
    {
        public void Set(string propertyName, object value)
        {
            var property = GetType().GetProperty(propertyName);
            if (property != null)
                property.SetValue(this, value);
            else
                SetOther(propertyName, value);
        }

        internal virtual void SetOther(string propertyName, object value)
        {
            throw new ArgumentException("Unknown property " + propertyName);
        }
    }

    public class OfficeDocumentProperties : DocumentPropertiesBase
    {
        private static readonly XNamespace Cp = "http://schemas.openxmlformats.org/package/2006/metadata/core-properties";
        private static readonly XNamespace Dc = "http://purl.org/dc/elements/1.1/";
        private static readonly XNamespace DcTerms = "http://purl.org/dc/terms/";
        private static readonly XNamespace Xsi = "http://www.w3.org/2001/XMLSchema-instance";
        private static readonly XNamespace Ep = "http://schemas.openxmlformats.org/officeDocument/2006/extended-properties";
        internal XDocument Core;
        internal XDocument App;

        private static string Get(XDocument doc, XName name)
        {
            return doc?.Root.Element(name)?.Value;
        }

        private static void Set(XDocument doc, XName name, string value)
        {
            if (doc == null)
                return;
            doc.Root.Element(name)?.Remove();
            if (!string.IsNullOrEmpty(value))
                doc.Root.Add(new XElement(name, value));
        }

        private DateTime GetDate(XName name)
        {
            DateTime value;
            return DateTime.TryParse(Get(Core, name), CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal, out value) ? value : DateTime.MinValue;
        }

        private void SetDate(XName name, DateTime value)
        {
            Set(Core, name, value == DateTime.MinValue ? null : value.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture));
            Core?.Root.Element(name)?.SetAttributeValue(Xsi + "type", "dcterms:W3CDTF");
        }

        public string Author { get { return Get(Core, Dc + "creator"); } set { Set(Core, Dc + "creator", value); } }
        public string Category { get { return Get(Core, Cp + "category"); } set { Set(Core, Cp + "category", value); } }
        public string Comments { get { return Get(Core, Dc + "description"); } set { Set(Core, Dc + "description", value); } }
        public string Keywords { get { return Get(Core, Cp + "keywords"); } set { Set(Core, Cp + "keywords", value); } }
        public string Subject { get { return Get(Core, Dc + "subject"); } set { Set(Core, Dc + "subject", value); } }
        public string Title { get { return Get(Core, Dc + "title"); } set { Set(Core, Dc + "title", value); } }
        public string LastSavedBy { get { return Get(Core, Cp + "lastModifiedBy"); } set { Set(Core, Cp + "lastModifiedBy", value); } }
        public string ContentStatus { get { return Get(Core, Cp + "contentStatus"); } set { Set(Core, Cp + "contentStatus", value); } }
        public DateTime CreatedTime { get { return GetDate(DcTerms + "created"); } set { SetDate(DcTerms + "created", value); } }
        public DateTime LastSavedTime { get { return GetDate(DcTerms + "modified"); } set { SetDate(DcTerms + "modified", value); } }
        public string Company { get { return Get(App, Ep + "Company"); } set { Set(App, Ep + "Company", value); } }
        public string Manager { get { return Get(App, Ep + "Manager"); } set { Set(App, Ep + "Manager", value); } }
        public string HyperlinkBase { get { return Get(App, Ep + "HyperlinkBase"); } set { Set(App, Ep + "HyperlinkBase", value); } }
    }

    /// <summary>An Office Open XML package; Save rewrites it with the changed property parts.</summary>
    public abstract class OfficeRootPackage : RootMetadataPackage
    {
        private const string CorePart = "docProps/core.xml";
        private const string AppPart = "docProps/app.xml";
        private readonly byte[] data;

        internal OfficeRootPackage(byte[] data)
        {
            this.data = data;
            DocumentProperties = new OfficeDocumentProperties();
            using (var zip = new ZipArchive(new MemoryStream(data), ZipArchiveMode.Read))
            {
                DocumentProperties.Core = Load(zip, CorePart);
                DocumentProperties.App = Load(zip, AppPart);
            }
        }

        private static XDocument Load(ZipArchive zip, string part)
        {
            var entry = zip.GetEntry(part);
            if (entry == null)
                return null;
            using (var stream = entry.Open())
                return XDocument.Load(stream);
        }

        public OfficeDocumentProperties DocumentProperties { get; }

        internal override byte[] Save()
        {
            var output = new MemoryStream();
            using (var source = new ZipArchive(new MemoryStream(data), ZipArchiveMode.Read))
            using (var target = new ZipArchive(output, ZipArchiveMode.Create, true))
            {
                foreach (var entry in source.Entries)
                {
                    var copy = target.CreateEntry(entry.FullName, CompressionLevel.Optimal);
                    using (var to = copy.Open())
                    {
                        XDocument changed = entry.FullName == CorePart ? DocumentProperties.Core : entry.FullName == AppPart ? DocumentProperties.App : null;
                        if (changed != null)
                            changed.Save(to);
                        else
                            using (var from = entry.Open())
                                from.CopyTo(to);
                    }
                }
            }
            return output.ToArray();
        }
    }

    public class WordProcessingRootPackage : OfficeRootPackage
    {
        internal WordProcessingRootPackage(byte[] data) : base(data)
        {
        }
    }

    public class SpreadsheetRootPackage : OfficeRootPackage
    {
        internal SpreadsheetRootPackage(byte[] data) : base(data)
        {
        }
    }

    public class PresentationRootPackage : OfficeRootPackage
    {
        internal PresentationRootPackage(byte[] data) : base(data)
        {
        }
    }

    public class PdfDocumentProperties : DocumentPropertiesBase
    {
        private readonly PdfDictionary info;

        internal PdfDocumentProperties(PdfDictionary info)
        {
            this.info = info;
        }

        private string Get(string key)
        {
            return info.Elements.ContainsKey(key) ? info.Elements.GetString(key) : null;
        }

        private void Put(string key, string value)
        {
            if (string.IsNullOrEmpty(value))
                info.Elements.Remove(key);
            else
                info.Elements.SetString(key, value);
        }

        private DateTime GetDate(string key)
        {
            return info.Elements.ContainsKey(key) ? info.Elements.GetDateTime(key, DateTime.MinValue) : DateTime.MinValue;
        }

        private void PutDate(string key, DateTime value)
        {
            if (value == DateTime.MinValue)
                info.Elements.Remove(key);
            else
                info.Elements.SetDateTime(key, value);
        }

        public string Author { get { return Get("/Author"); } set { Put("/Author", value); } }
        public string Keywords { get { return Get("/Keywords"); } set { Put("/Keywords", value); } }
        public string Title { get { return Get("/Title"); } set { Put("/Title", value); } }
        public string Subject { get { return Get("/Subject"); } set { Put("/Subject", value); } }
        public DateTime CreatedDate { get { return GetDate("/CreationDate"); } set { PutDate("/CreationDate", value); } }
        public DateTime ModifiedDate { get { return GetDate("/ModDate"); } set { PutDate("/ModDate", value); } }

        /// <summary>Other entries of the Info dictionary, such as Company or Manager, by name.</summary>
        internal override void SetOther(string propertyName, object value)
        {
            Put("/" + propertyName, value as string);
        }
    }

    public class PdfRootPackage : RootMetadataPackage, IXmp
    {
        private readonly PdfDocument document;

        internal PdfRootPackage(byte[] data)
        {
            document = PdfReader.Open(new MemoryStream(data), PdfDocumentOpenMode.Modify);
            DocumentProperties = new PdfDocumentProperties(document.Info);
            var stream = (document.Internals.Catalog.Elements.GetObject("/Metadata") as PdfDictionary)?.Stream;
            if (stream != null)
                XmpPackage = XmpPacketWrapper.Parse(Encoding.UTF8.GetString(stream.UnfilteredValue));
        }

        public PdfDocumentProperties DocumentProperties { get; }

        public XmpPacketWrapper XmpPackage { get; set; }

        internal override byte[] Save()
        {
            var metadata = document.Internals.Catalog.Elements.GetObject("/Metadata") as PdfDictionary;
            if (metadata != null && XmpPackage != null)
            {
                metadata.Elements.Remove("/Filter");
                metadata.Elements.Remove("/DecodeParms");
                metadata.Stream.Value = XmpPackage.ToBytes();
            }
            // PDFsharp writes its own XMP packet from the Info dictionary when it saves, so the
            // packet kept here only matters to a reader of this package before the save.
            var output = new MemoryStream();
            document.Save(output, false);
            return output.ToArray();
        }
    }
}
