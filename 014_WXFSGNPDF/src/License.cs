using System;
using System.IO;
using System.Text;

namespace WXFSGNPDF
{
    /// <summary>
    /// Applies the PDF library's licence held in StringManager.AsposeLic; false when it is missing
    /// or refused.
    /// </summary>
    internal static class License
    {
        public static bool Init()
        {
            try
            {
                using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(StringManager.AsposeLic)))
                {
                    new Aspose.Pdf.License().SetLicense(stream);
                }
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }
    }
}
