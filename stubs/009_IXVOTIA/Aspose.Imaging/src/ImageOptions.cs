// Stand-in for Aspose.Imaging.ImageOptions: each options class names the Magick.NET format it writes.
using Aspose.Imaging.FileFormats.Tiff.Enums;
using ImageMagick;

namespace Aspose.Imaging.ImageOptions
{
    public class BmpOptions : ImageOptionsBase
    {
        internal override MagickFormat Format => MagickFormat.Bmp;
    }

    public class GifOptions : ImageOptionsBase
    {
        internal override MagickFormat Format => MagickFormat.Gif;
    }

    public class JpegOptions : ImageOptionsBase
    {
        internal override MagickFormat Format => MagickFormat.Jpeg;
    }

    public class Jpeg2000Options : ImageOptionsBase
    {
        internal override MagickFormat Format => MagickFormat.Jp2;
    }

    public class PngOptions : ImageOptionsBase
    {
        internal override MagickFormat Format => MagickFormat.Png;
    }

    public class PsdOptions : ImageOptionsBase
    {
        internal override MagickFormat Format => MagickFormat.Psd;
    }

    public class WebPOptions : ImageOptionsBase
    {
        internal override MagickFormat Format => MagickFormat.WebP;
    }

    public class TiffOptions : ImageOptionsBase
    {
        private readonly TiffExpectedFormat expected;

        public TiffOptions(TiffExpectedFormat expectedFormat)
        {
            expected = expectedFormat;
        }

        internal override MagickFormat Format => MagickFormat.Tiff;

        internal override void Adjust(MagickImage image)
        {
            // Only the compression follows the expected format here, and the colour layout stays
            // as Magick.NET picks it from the image, while Aspose.Imaging's TiffOptions for these
            // formats also fix RGB photometric and 8 bits per sample.
            if (expected == TiffExpectedFormat.TiffJpegRgb)
                image.Settings.Compression = CompressionMethod.JPEG;
            else if (expected == TiffExpectedFormat.TiffLzwRgb)
                image.Settings.Compression = CompressionMethod.LZW;
            else if (expected == TiffExpectedFormat.TiffNoCompressionRgb)
                image.Settings.Compression = CompressionMethod.NoCompression;
        }
    }

    public class SvgRasterizationOptions
    {
        public float PageWidth { get; set; }

        public float PageHeight { get; set; }
    }

    public class SvgOptions : ImageOptionsBase
    {
        public SvgRasterizationOptions VectorRasterizationOptions { get; set; }

        internal override MagickFormat Format => MagickFormat.Svg;
    }
}
