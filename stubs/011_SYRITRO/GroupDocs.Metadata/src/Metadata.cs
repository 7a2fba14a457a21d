// Stand-in for GroupDocs.Metadata's Metadata entry class, FileFormat, document info and root package base:
// detects the format from the file's signature, hands out the root package and writes the changed file.
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using GroupDocs.Metadata.Common;
using GroupDocs.Metadata.Formats.Document;
using GroupDocs.Metadata.Formats.Image;

namespace GroupDocs.Metadata
{
    public class DocumentInfo
    {
        public FileFormat FileFormat { get; internal set; }

        public bool IsEncrypted { get; internal set; }
    }

    public class Metadata : IDisposable
    {
        private readonly string filePath;
        private readonly byte[] data;
        private RootMetadataPackage root;

        public Metadata(string filePath)
        {
            this.filePath = filePath;
            data = File.ReadAllBytes(filePath);
            FileFormat = Detect(data);
        }

        public FileFormat FileFormat { get; }

        private static bool StartsWith(byte[] data, string ascii)
        {
            return data.Length >= ascii.Length && Encoding.ASCII.GetString(data, 0, ascii.Length) == ascii;
        }

        private static FileFormat Detect(byte[] data)
        {
            if (data.Length > 3 && data[0] == 0xFF && data[1] == 0xD8)
                return FileFormat.Jpeg;
            if (StartsWith(data, "\x89PNG"))
                return FileFormat.Png;
            if (StartsWith(data, "GIF8"))
                return FileFormat.Gif;
            if (StartsWith(data, "II*\0") || StartsWith(data, "MM\0*"))
                return FileFormat.Tiff;
            if (StartsWith(data, "8BPS"))
                return FileFormat.Psd;
            if (StartsWith(data, "%PDF"))
                return FileFormat.Pdf;
            if (StartsWith(data, "PK"))
            {
                try
                {
                    using (var zip = new ZipArchive(new MemoryStream(data), ZipArchiveMode.Read))
                    {
                        if (zip.GetEntry("word/document.xml") != null)
                            return FileFormat.WordProcessing;
                        if (zip.GetEntry("xl/workbook.xml") != null)
                            return FileFormat.Spreadsheet;
                        if (zip.GetEntry("ppt/presentation.xml") != null)
                            return FileFormat.Presentation;
                    }
                }
                catch (InvalidDataException)
                {
                }
            }
            // Legacy binary Office files and anything else are not read by this stand-in.
            return FileFormat.Unknown;
        }

        public DocumentInfo GetDocumentInfo()
        {
            // Only a PDF is ever reported as encrypted in this stub, and it is judged by the text
            // /Encrypt appearing anywhere in the file. The library also reports encryption for
            // other formats, such as password-protected Office documents.
            bool encrypted = FileFormat == FileFormat.Pdf && Encoding.ASCII.GetString(data).Contains("/Encrypt");
            return new DocumentInfo { FileFormat = FileFormat, IsEncrypted = encrypted };
        }

        public RootMetadataPackage GetRootPackage()
        {
            if (root == null)
            {
                switch (FileFormat)
                {
                    case FileFormat.Jpeg: root = new JpegRootPackage(data); break;
                    case FileFormat.Png: root = new PngRootPackage(data); break;
                    case FileFormat.Gif: root = new GifRootPackage(data); break;
                    case FileFormat.Psd: root = new PsdRootPackage(data); break;
                    case FileFormat.Tiff: root = new TiffRootPackage(data); break;
                    case FileFormat.Pdf: root = new PdfRootPackage(data); break;
                    case FileFormat.WordProcessing: root = new WordProcessingRootPackage(data); break;
                    case FileFormat.Spreadsheet: root = new SpreadsheetRootPackage(data); break;
                    case FileFormat.Presentation: root = new PresentationRootPackage(data); break;
                }
            }
            return root;
        }

        public T GetRootPackage<T>() where T : RootMetadataPackage
        {
            return GetRootPackage() as T;
        }

        /// <summary>Writes the changes back to the file that was opened.</summary>
        public void Save()
        {
            Save(filePath);
        }

        public void Save(string filePath)
        {
            File.WriteAllBytes(filePath, root != null ? root.Save() : data);
        }

        /// <summary>
        /// Dispose does nothing in this stub because the constructor has already read the whole
        /// file into memory. The library's Metadata releases the file or stream it opened.
        /// </summary>
        public void Dispose()
        {
        }
    }
}

namespace GroupDocs.Metadata.Common
{
    public enum FileFormat
    {
        Unknown,
        Jpeg,
        Png,
        Gif,
        Tiff,
        Psd,
        Pdf,
        WordProcessing,
        Spreadsheet,
        Presentation,
    }

    /// <summary>The metadata of one file; Save returns the file's bytes with the changes made.</summary>
    public abstract class RootMetadataPackage
    {
        internal abstract byte[] Save();
    }
}

namespace GroupDocs.Metadata
{
    /// <summary>Stand-in for the library's licence class: it cannot verify a vendor licence, so it refuses every one.</summary>
    public class License
    {
        public void SetLicense(string licensePath)
        {
            throw new InvalidOperationException("No licence can be verified by this stand-in: " + licensePath);
        }

        public void SetLicense(Stream licenseStream)
        {
            throw new InvalidOperationException("No licence can be verified by this stand-in.");
        }
    }
}
