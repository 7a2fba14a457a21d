// Stand-in for Aspose.Pdf's Document, page list and InvalidPasswordException, over PDFsharp.
using System;
using System.IO;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;

namespace Aspose.Pdf
{
    public class InvalidPasswordException : Exception
    {
        public InvalidPasswordException(string message, Exception inner = null) : base(message, inner)
        {
        }
    }

    public class Document : IDisposable
    {
        internal PdfDocument Pdf;

        public Document()
        {
            Pdf = new PdfDocument();
        }

        /// <summary>Opens a PDF for changing; an encrypted one throws InvalidPasswordException.</summary>
        public Document(string filename)
        {
            bool passwordAsked = false;
            try
            {
                Pdf = PdfReader.Open(filename, PdfDocumentOpenMode.Modify, args =>
                {
                    passwordAsked = true;
                    args.Abort = true;
                });
            }
            catch (Exception e) when (passwordAsked)
            {
                throw new InvalidPasswordException("The document is protected by a password.", e);
            }
        }

        /// <summary>
        /// Opens an encrypted PDF. With only the user password the pages are copied into a new
        /// document, as changing the file itself needs the owner password.
        /// </summary>
        public Document(string filename, string password)
        {
            try
            {
                Pdf = PdfReader.Open(filename, password, PdfDocumentOpenMode.Modify);
            }
            catch (PdfReaderException e) when (e.Message.IndexOf("owner password", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                Pdf = new PdfDocument();
                using (var source = PdfReader.Open(filename, password, PdfDocumentOpenMode.Import))
                {
                    foreach (PdfPage page in source.Pages)
                        Pdf.AddPage(page);
                }
            }
            catch (PdfReaderException e) when (e.Message.IndexOf("password", StringComparison.OrdinalIgnoreCase) >= 0)
            {
                throw new InvalidPasswordException("The password is incorrect.", e);
            }
        }

        /// <summary>Pages numbered from 1.</summary>
        public PageCollection Pages => new PageCollection(this);

        public void Save(string outputFileName)
        {
            Pdf.Save(outputFileName);
        }

        public void Dispose()
        {
            Pdf?.Dispose();
        }
    }

    public class PageCollection
    {
        private readonly Document document;

        internal PageCollection(Document document)
        {
            this.document = document;
        }

        public int Count => document.Pdf.PageCount;

        public Page this[int number] => new Page(document.Pdf.Pages[number - 1]);
    }

    public class Page
    {
        internal readonly PdfPage PdfPage;

        internal Page(PdfPage page)
        {
            PdfPage = page;
        }

        public PageInfo PageInfo => new PageInfo { Width = PdfPage.Width.Point, Height = PdfPage.Height.Point };
    }

    public class PageInfo
    {
        public double Width { get; set; }

        public double Height { get; set; }
    }

    /// <summary>Stand-in for the library's licence class: it cannot verify a vendor licence, so it refuses every one.</summary>
    public class License
    {
        public void SetLicense(Stream stream)
        {
            throw new InvalidOperationException("No licence can be verified by this stand-in.");
        }

        public void SetLicense(string licenseName)
        {
            throw new InvalidOperationException("No licence can be verified by this stand-in: " + licenseName);
        }
    }
}
