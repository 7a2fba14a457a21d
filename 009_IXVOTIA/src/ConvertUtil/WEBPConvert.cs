/*
 * Writes a loaded WebP image, taken from the base class's im, in the format given by the base
 * class's option. WebP options mean a plain save in the source format, while SVG options first
 * take their page size from the image. The image is disposed when Output ends. Any failure,
 * including a cast error when im is not a WebPImage, deletes the output and returns false.
 */
using System;
using System.IO;

namespace IXVOTIA.ConvertUtil
{
    internal class WEBPConvert : AbstractConvert
    {
        public WEBPConvert(string filePath)
            : base(filePath)
        {
        }

        public override bool Output(TransParam param)
        {
            try
            {
                using (Aspose.Imaging.FileFormats.Webp.WebPImage webpImage =
                    (Aspose.Imaging.FileFormats.Webp.WebPImage)this.im)
                {
                    if (this.option is Aspose.Imaging.ImageOptions.WebPOptions)
                    {
                        webpImage.Save(param.OutputFile);
                    }
                    else
                    {
                        // Sizes the SVG page to the image, so a 640x480 WebP gives a 640x480 page.
                        // This changes the shared option object, and VectorRasterizationOptions
                        // must already be set or the exception ends in false.
                        if (this.option is Aspose.Imaging.ImageOptions.SvgOptions)
                        {
                            ((Aspose.Imaging.ImageOptions.SvgOptions)this.option).VectorRasterizationOptions.PageWidth = webpImage.Width;
                            ((Aspose.Imaging.ImageOptions.SvgOptions)this.option).VectorRasterizationOptions.PageHeight = webpImage.Height;
                        }

                        webpImage.Save(param.OutputFile, this.option);
                    }
                }
            }
            catch (Exception)
            {
                try
                {
                    System.IO.File.Delete(param.OutputFile);
                }
                catch
                {
                }

                return false;
            }

            return true;
        }
    }
}
