/*
 * Saves an already loaded SVG image, held by the base class as im, to the output file using the
 * base class's option. The image is disposed when Output ends. Any error, including im not being
 * an SvgImage, deletes the output and returns false.
 */
using System;
using System.IO;

namespace IXVOTIA.ConvertUtil
{
    internal class SVGConvert : AbstractConvert
    {
        public SVGConvert(string filePath)
            : base(filePath)
        {
        }

        public override bool Output(TransParam param)
        {
            try
            {
                using (Aspose.Imaging.FileFormats.Svg.SvgImage image =
                    (Aspose.Imaging.FileFormats.Svg.SvgImage)this.im)
                {
                    // When the target is SVG too, the options are skipped and the image is saved
                    // in its own format.
                    if (this.option is Aspose.Imaging.ImageOptions.SvgOptions)
                    {
                        image.Save(param.OutputFile);
                    }
                    else
                    {
                        image.Save(param.OutputFile, this.option);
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
