/*
 * Checks the metadata removal service on JPEG, DOCX, PDF and plain-text files built in a
 * per-instance temporary folder. Each test writes a file with identifying metadata and loads it
 * with SetSourceFile. It then chooses option codes with SetRemoveOption and runs Transform to an
 * output path, which is sometimes the source path itself. Finally it reopens the result to check
 * which values are gone and which remain. After a false return, the failure tests read
 * GetErrorCode.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Xml.Linq;
using ImageMagick;
using SYRITRO;
using Xunit;

namespace SYRITRO.Tests
{
    public class RemovePersonalDataTests : IDisposable
    {
        /// <summary>
        /// A GUID in "N" format makes the folder name unique per instance. xUnit builds one
        /// instance per test, so tests never share files.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "syritro-" + Guid.NewGuid().ToString("N"));

        public RemovePersonalDataTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            // The recursive delete also removes the outputs that Transform wrote.
            Directory.Delete(dir, true);
        }

        private static SYRITROInterface Create()
        {
            // The service is loaded by type name so the tests depend only on SYRITROInterface.
            // With throwOnError true, a missing type raises an exception instead of returning null
            // for the cast.
            return (SYRITROInterface)Activator.CreateInstance(Type.GetType("SYRITRO.SYRITROService, SYRITRO", true));
        }

        /// <summary>
        /// One XMP packet carrying a creator, a rights entry under the x-default language, and a
        /// city, shared by the JPEG and PDF tests.
        /// </summary>
        private const string Xmp = "<x:xmpmeta xmlns:x='adobe:ns:meta/'><rdf:RDF xmlns:rdf='http://www.w3.org/1999/02/22-rdf-syntax-ns#'>"
            + "<rdf:Description rdf:about='' xmlns:dc='http://purl.org/dc/elements/1.1/' xmlns:photoshop='http://ns.adobe.com/photoshop/1.0/'>"
            + "<dc:creator><rdf:Seq><rdf:li>Jane Roe</rdf:li></rdf:Seq></dc:creator>"
            + "<dc:rights><rdf:Alt><rdf:li xml:lang='x-default'>All rights kept</rdf:li></rdf:Alt></dc:rights>"
            + "<photoshop:City>Springfield</photoshop:City></rdf:Description></rdf:RDF></x:xmpmeta>";

        [Fact]
        public void JpegKeepsOnlyCopyrightAndRights()
        {
            string jpg = Path.Combine(dir, "photo.jpg"), output = Path.Combine(dir, "clean.jpg");
            // A small solid image is enough, because only the metadata and the width are checked
            // afterwards.
            using (var image = new MagickImage(MagickColors.Yellow, 16, 16))
            {
                var exif = new ExifProfile();
                exif.SetValue(ExifTag.Artist, "Jane Roe");
                exif.SetValue(ExifTag.Make, "CameraCo");
                exif.SetValue(ExifTag.Copyright, "(c) Jane");
                exif.SetValue(ExifTag.GPSLatitudeRef, "N");
                image.SetProfile(exif);
                image.SetProfile(new XmpProfile(Encoding.UTF8.GetBytes(Xmp)));
                image.Write(jpg, MagickFormat.Jpeg);
            }

            var t = Create();
            Assert.True(t.SetSourceFile(jpg));
            t.SetRemoveOption(new[] { 1000, 1003, 1008, 2001, 4002 });
            Assert.True(t.Transform(output));

            using (var result = new MagickImage(output))
            {
                var exif = result.GetExifProfile();
                Assert.Null(exif.GetValue(ExifTag.Artist));
                Assert.Null(exif.GetValue(ExifTag.Make));
                Assert.Null(exif.GetValue(ExifTag.GPSLatitudeRef));
                Assert.Equal("(c) Jane", exif.GetValue(ExifTag.Copyright).Value);
                // The XMP profile is read back as UTF-8 text and checked by substring.
                string xmp = Encoding.UTF8.GetString(result.GetXmpProfile().ToByteArray());
                Assert.DoesNotContain("Jane Roe", xmp);
                Assert.DoesNotContain("Springfield", xmp);
                Assert.Contains("All rights kept", xmp);
                // Width is an unsigned value in this Magick API, hence 16u. An unchanged width
                // shows the pixels were rewritten at full size.
                Assert.Equal(16u, result.Width);
            }
        }

        /// <summary>
        /// Disposing the writer closes the entry. In Create mode a ZipArchive allows only one open
        /// entry at a time, so each entry must be closed before the next is added.
        /// </summary>
        private static void AddEntry(ZipArchive zip, string name, string content)
        {
            using (var writer = new StreamWriter(zip.CreateEntry(name).Open()))
                writer.Write(content);
        }

        [Fact]
        public void DocxLosesOnlyTheChosenProperties()
        {
            string docx = Path.Combine(dir, "report.docx");
            // A minimal package: content types, an empty document body, core properties and app
            // properties.
            using (var zip = ZipFile.Open(docx, ZipArchiveMode.Create))
            {
                AddEntry(zip, "[Content_Types].xml", "<Types xmlns='http://schemas.openxmlformats.org/package/2006/content-types'/>");
                AddEntry(zip, "word/document.xml", "<w:document xmlns:w='http://schemas.openxmlformats.org/wordprocessingml/2006/main'><w:body/></w:document>");
                AddEntry(zip, "docProps/core.xml", "<cp:coreProperties xmlns:cp='http://schemas.openxmlformats.org/package/2006/metadata/core-properties' xmlns:dc='http://purl.org/dc/elements/1.1/' xmlns:dcterms='http://purl.org/dc/terms/'>"
                    + "<dc:creator>Jane Roe</dc:creator><dc:title>Quarterly</dc:title><cp:lastModifiedBy>John Doe</cp:lastModifiedBy><dcterms:created>2024-01-02T03:04:05Z</dcterms:created></cp:coreProperties>");
                AddEntry(zip, "docProps/app.xml", "<Properties xmlns='http://schemas.openxmlformats.org/officeDocument/2006/extended-properties'><Company>Acme</Company><Manager>Boss</Manager></Properties>");
            }

            var t = Create();
            Assert.True(t.SetSourceFile(docx));
            t.SetRemoveOption(new[] { 6000, 6003, 6004, 6011 });
            // The output path is the source itself, so this also shows that in-place rewriting is
            // accepted.
            Assert.True(t.Transform(docx));

            using (var zip = ZipFile.OpenRead(docx))
            {
                // Each part is parsed as XML before the text checks, so a part that was rewritten
                // into invalid XML fails here.
                string core = XDocument.Load(zip.GetEntry("docProps/core.xml").Open()).ToString();
                string app = XDocument.Load(zip.GetEntry("docProps/app.xml").Open()).ToString();
                Assert.DoesNotContain("Jane Roe", core);
                Assert.DoesNotContain("John Doe", core);
                Assert.DoesNotContain("2024-01-02", core);
                Assert.DoesNotContain("Acme", app);
                // The title and the manager are not covered by the chosen codes and must stay.
                Assert.Contains("Quarterly", core);
                Assert.Contains("Boss", app);
                // The document body entry must survive the rewrite of the package.
                Assert.NotNull(zip.GetEntry("word/document.xml"));
            }
        }

        [Fact]
        public void PdfLosesAuthorInInfoAndXmp()
        {
            string pdf = Path.Combine(dir, "paper.pdf");
            using (var doc = new PdfSharp.Pdf.PdfDocument())
            {
                doc.AddPage();
                doc.Info.Author = "Jane Roe";
                doc.Info.Title = "Paper";
                doc.Info.Elements.SetString("/Company", "Acme");
                // The metadata dictionary is registered as its own object so the catalog's
                // /Metadata entry can refer to it.
                var meta = new PdfSharp.Pdf.PdfDictionary(doc);
                meta.CreateStream(Encoding.UTF8.GetBytes(Xmp));
                doc.Internals.AddObject(meta);
                doc.Internals.Catalog.Elements.SetReference("/Metadata", meta);
                doc.Save(pdf);
            }

            var t = Create();
            Assert.True(t.SetSourceFile(pdf));
            // The expected result is that author and company are gone from Info and the XMP
            // creator is gone, while the title stays.
            t.SetRemoveOption(new[] { 2001, 6000, 6004 });
            Assert.True(t.Transform(pdf));

            // Import mode is enough to read Info and follow the catalog's /Metadata reference.
            using (var doc = PdfSharp.Pdf.IO.PdfReader.Open(pdf, PdfSharp.Pdf.IO.PdfDocumentOpenMode.Import))
            {
                Assert.Equal("", doc.Info.Author);
                Assert.Equal("Paper", doc.Info.Title);
                Assert.False(doc.Info.Elements.ContainsKey("/Company"));
                var meta = (PdfSharp.Pdf.PdfDictionary)doc.Internals.Catalog.Elements.GetObject("/Metadata");
                // UnfilteredValue undoes any stream filter before the bytes are decoded as text.
                string xmp = Encoding.UTF8.GetString(meta.Stream.UnfilteredValue);
                Assert.DoesNotContain("Jane Roe", xmp);
            }
        }

        [Fact]
        public void UnknownFileIsCopiedUnchangedAndMissingFileIsAnError()
        {
            string txt = Path.Combine(dir, "notes.txt"), output = Path.Combine(dir, "out.txt");
            File.WriteAllText(txt, "author: Jane Roe");
            var t = Create();
            Assert.True(t.SetSourceFile(txt));
            t.SetRemoveOption(new[] { 6000 });
            // A plain-text file is not rejected: Transform returns true and writes the content
            // unchanged.
            Assert.True(t.Transform(output));
            Assert.Equal("author: Jane Roe", File.ReadAllText(output));

            // The same instance is reused after a successful run, and a missing source makes
            // SetSourceFile return false with code 2.
            Assert.False(t.SetSourceFile(Path.Combine(dir, "gone.docx")));
            Assert.Equal(2, t.GetErrorCode());
        }

        [Fact]
        public void DamagedDocumentIsAConversionError()
        {
            string pdf = Path.Combine(dir, "broken.pdf");
            // Only a PDF header followed by junk. SetSourceFile accepts the file, but Transform
            // fails with code 3.
            File.WriteAllText(pdf, "%PDF-1.4 broken");
            var t = Create();
            Assert.True(t.SetSourceFile(pdf));
            Assert.False(t.Transform(pdf));
            Assert.Equal(3, t.GetErrorCode());
        }

        [Fact]
        public void LicenceIsRefusedWithoutAKey()
        {
            var t = Create();
            // In this test setup InitLicense returns false and sets code 1.
            Assert.False(t.InitLicense());
            Assert.Equal(1, t.GetErrorCode());
        }
    }
}
