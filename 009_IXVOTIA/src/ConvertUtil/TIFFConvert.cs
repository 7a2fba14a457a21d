/*
 * Writes a loaded TIFF image, taken from the base class's im, in the format given by the base
 * class's option. TIFF options mean a plain save in the source format, while SVG options first
 * take their page size from the image. The image is disposed when Output ends. Any failure,
 * including a cast error when im is not a TiffImage, deletes the output and returns false.
 */
using System;
using System.IO;

namespace IXVOTIA.ConvertUtil
{
    internal class TIFFConvert : AbstractConvert
    {
        public TIFFConvert(string filePath)
            : base(filePath)
        {
        }

        public override bool Output(TransParam param)
        {
            try
            {
                using (Aspose.Imaging.FileFormats.Tiff.TiffImage tiffImage =
                    (Aspose.Imaging.FileFormats.Tiff.TiffImage)this.im)
                {
                    if (this.option is Aspose.Imaging.ImageOptions.TiffOptions)
                    {
                        tiffImage.Save(param.OutputFile);
                    }
                    else
                    {
                        // Sizes the SVG page to the image, so a 1024x768 TIFF gives a 1024x768
                        // page. This changes the shared option object, and
                        // VectorRasterizationOptions must already be set or the exception ends in
                        // false.
                        if (this.option is Aspose.Imaging.ImageOptions.SvgOptions)
                        {
                            ((Aspose.Imaging.ImageOptions.SvgOptions)this.option).VectorRasterizationOptions.PageWidth = tiffImage.Width;
                            ((Aspose.Imaging.ImageOptions.SvgOptions)this.option).VectorRasterizationOptions.PageHeight = tiffImage.Height;
                        }

                        tiffImage.Save(param.OutputFile, this.option);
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
