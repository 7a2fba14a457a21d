// Stand-in for Aspose.Pdf.Facades.PdfFileSignature: lists, removes and adds signature fields through PDFsharp.
using System;
using System.Collections.Generic;
using PdfSharp.Drawing;
using PdfSharp.Pdf;
using PdfSharp.Pdf.AcroForms;
using PdfSharp.Pdf.Annotations;
using PdfSharp.Pdf.Signatures;

namespace Aspose.Pdf.Facades
{
    public class PdfFileSignature : IDisposable
    {
        private readonly Document document;

        public PdfFileSignature(Document document)
        {
            this.document = document;
        }

        private IEnumerable<PdfDictionary> SignatureFields()
        {
            var form = document.Pdf.Internals.Catalog.Elements.GetDictionary("/AcroForm");
            var fields = form?.Elements.GetArray("/Fields");
            if (fields == null)
                yield break;
            foreach (var item in fields.Elements)
            {
                var field = (item as PdfSharp.Pdf.Advanced.PdfReference)?.Value as PdfDictionary ?? item as PdfDictionary;
                if (field != null && field.Elements.GetName("/FT") == "/Sig")
                    yield return field;
            }
        }

        /// <summary>Names of the signature fields; with <paramref name="onlyActive"/> only those holding a signature.</summary>
        public IList<string> GetSignNames(bool onlyActive)
        {
            var names = new List<string>();
            foreach (var field in SignatureFields())
            {
                if (!onlyActive || field.Elements.ContainsKey("/V"))
                    names.Add(field.Elements.GetString("/T"));
            }
            return names;
        }

        public bool ContainsSignature()
        {
            foreach (var field in SignatureFields())
            {
                if (field.Elements.ContainsKey("/V"))
                    return true;
            }
            return false;
        }

        /// <summary>Removes the named signature field and its widget from the pages.</summary>
        public void RemoveSignature(string signName)
        {
            var fields = document.Pdf.Internals.Catalog.Elements.GetDictionary("/AcroForm")?.Elements.GetArray("/Fields");
            if (fields == null)
                return;
            for (int i = fields.Elements.Count - 1; i >= 0; i--)
            {
                var field = (fields.Elements[i] as PdfSharp.Pdf.Advanced.PdfReference)?.Value as PdfDictionary;
                if (field == null || field.Elements.GetName("/FT") != "/Sig" || field.Elements.GetString("/T") != signName)
                    continue;
                fields.Elements.RemoveAt(i);
                foreach (PdfPage page in document.Pdf.Pages)
                {
                    var annots = page.Elements.GetArray("/Annots");
                    if (annots == null)
                        continue;
                    for (int j = annots.Elements.Count - 1; j >= 0; j--)
                    {
                        if ((annots.Elements[j] as PdfSharp.Pdf.Advanced.PdfReference)?.Value == field)
                            annots.Elements.RemoveAt(j);
                    }
                }
            }
        }

        /// <summary>
        /// Signs the document when it is saved: page numbers count from 1, and the rectangle is in
        /// points from the page's lower left corner.
        /// </summary>
        public void Sign(int page, string SigReason, string SigContact, string SigLocation, bool visible, System.Drawing.Rectangle annotRect, Aspose.Pdf.Forms.Signature sig)
        {
            var pdfPage = document.Pdf.Pages[page - 1];
            var options = new DigitalSignatureOptions
            {
                Reason = SigReason,
                ContactInfo = SigContact,
                Location = SigLocation,
                PageIndex = page - 1,
                Rectangle = visible
                    ? new XRect(annotRect.X, pdfPage.Height.Point - annotRect.Y - annotRect.Height, annotRect.Width, annotRect.Height)
                    : new XRect(0, 0, 0, 0),
                AppearanceHandler = new FrameAppearance()
            };
            DigitalSignatureHandler.ForDocument(document.Pdf, sig.CreateSigner(), options);
        }

        public void Save(string outputFile)
        {
            document.Pdf.Save(outputFile);
        }

        public void Dispose()
        {
        }

        /// <summary>The visible signature is drawn as a frame; text would need fonts this stand-in does not carry.</summary>
        private class FrameAppearance : IAnnotationAppearanceHandler
        {
            public void DrawAppearance(XGraphics gfx, XRect rect)
            {
                if (rect.Width > 2 && rect.Height > 2)
                    gfx.DrawRectangle(XPens.Black, 1, 1, rect.Width - 2, rect.Height - 2);
            }
        }
    }
}
