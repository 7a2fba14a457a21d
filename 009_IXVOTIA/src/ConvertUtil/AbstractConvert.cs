/*
 * Image conversion rests on this base class: the constructor fills im, SetImageOption fills
 * option, and the subclass's Output later uses both. The two protected fields are the only state
 * shared between these steps, so SetImageOption has to run before Output for option to hold
 * anything but null.
 */
namespace IXVOTIA.ConvertUtil
{
    /// <summary>
    /// Base of the converters: the constructor loads the source (an empty path loads nothing), and
    /// SetImageOption turns the ConvertImageFormat position into the matching save options.
    /// </summary>
    internal abstract class AbstractConvert : IConvert
    {
        /// <summary>
        /// Stays null when the path was null or empty, so im may still be null when Output runs.
        /// </summary>
        protected Aspose.Imaging.Image im;

        /// <summary>
        /// Null until SetImageOption runs, and set back to null by it when the format number
        /// matches no case.
        /// </summary>
        protected Aspose.Imaging.ImageOptionsBase option;

        protected AbstractConvert(string filePath)
        {
            // IsNullOrEmpty also covers null, but a path made only of spaces is not skipped and
            // goes to Image.Load.
            if (!string.IsNullOrEmpty(filePath))
            {
                // Any exception from Load leaves this constructor; when the converter is built
                // through ConvertFactory, SetSourceFile catches it and records an error code.
                this.im = Aspose.Imaging.Image.Load(filePath);
            }
        }

        public virtual void SetImageOption(int imageFormat)
        {
            // Casting an int to the enum never fails, so any number with no case below, such as a
            // negative one, reaches default.
            switch ((ConvertImageFormat)imageFormat)
            {
                case ConvertImageFormat.BMP:
                    this.option = new Aspose.Imaging.ImageOptions.BmpOptions();
                    break;
                case ConvertImageFormat.GIF:
                    this.option = new Aspose.Imaging.ImageOptions.GifOptions();
                    break;
                case ConvertImageFormat.JPEG:
                    this.option = new Aspose.Imaging.ImageOptions.JpegOptions();
                    break;
                case ConvertImageFormat.JPEG2000:
                    this.option = new Aspose.Imaging.ImageOptions.Jpeg2000Options();
                    break;
                case ConvertImageFormat.PNG:
                    this.option = new Aspose.Imaging.ImageOptions.PngOptions();
                    break;
                case ConvertImageFormat.PSD:
                    this.option = new Aspose.Imaging.ImageOptions.PsdOptions();
                    break;
                case ConvertImageFormat.TIFF:
                    // TiffOptions needs an expected format in its constructor, and Default is the
                    // one given here.
                    this.option = new Aspose.Imaging.ImageOptions.TiffOptions(Aspose.Imaging.FileFormats.Tiff.Enums.TiffExpectedFormat.Default);
                    break;
                case ConvertImageFormat.WEBP:
                    this.option = new Aspose.Imaging.ImageOptions.WebPOptions();
                    break;
                case ConvertImageFormat.SVG:
                    // The SVG options get a SvgRasterizationOptions object in
                    // VectorRasterizationOptions, so the save has rasterization settings to use.
                    this.option = new Aspose.Imaging.ImageOptions.SvgOptions()
                    {
                        VectorRasterizationOptions = new Aspose.Imaging.ImageOptions.SvgRasterizationOptions()
                    };
                    break;
                default:
                    // Left null: the save in Output then fails and reports a failed conversion.
                    this.option = null;
                    break;
            }
        }

        /// <summary>
        /// IXVOTIAService.Transform records CONVERTERROR whenever this returns false.
        /// </summary>
        public abstract bool Output(TransParam param);
    }
}
