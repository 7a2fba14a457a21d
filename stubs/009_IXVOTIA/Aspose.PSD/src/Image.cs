// Stand-in for Aspose.PSD's Image and image options: reads PSD (and other) files and writes them through Magick.NET.
using System;
using System.IO;
using AsposeStandIn;
using ImageMagick;

namespace Aspose.PSD
{
    public abstract class ImageOptionsBase
    {
        internal abstract MagickFormat Format { get; }

        internal virtual void Adjust(MagickImage image)
        {
        }
    }

    public class Image : IDisposable
    {
        private MagickImage pixels;
        private MagickFormat sourceFormat;

        public int Width => (int)pixels.Width;

        public int Height => (int)pixels.Height;

        public static Image Load(string filePath)
        {
            using (var stream = File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                return Load(stream);
        }

        public static Image Load(Stream stream)
        {
            // Every file, PSD included, loads as a plain Image holding one Magick.NET frame with
            // no layers, unlike Aspose.PSD, whose Load returns a PsdImage with its layers for PSD
            // data.
            var image = new Image { pixels = MagickIO.Read(stream) };
            image.sourceFormat = image.pixels.Format;
            return image;
        }

        /// <summary>Saves in the document's own format.</summary>
        public void Save(string filePath)
        {
            MagickIO.Write(pixels, filePath, sourceFormat);
        }

        public void Save(string filePath, ImageOptionsBase options)
        {
            MagickIO.Write(pixels, filePath, options.Format, options.Adjust);
        }

        public void Save(Stream stream, ImageOptionsBase options)
        {
            MagickIO.Write(pixels, stream, options.Format, options.Adjust);
        }

        public void Dispose()
        {
            pixels?.Dispose();
            pixels = null;
        }
    }

    /// <summary>Stand-in for the library's licence class: it cannot verify a vendor licence, so it refuses every one.</summary>
    public class License
    {
        public void SetLicense(string licenseName)
        {
            throw new InvalidOperationException("No licence can be verified by this stand-in: " + licenseName);
        }

        public void SetLicense(Stream stream)
        {
            throw new InvalidOperationException("No licence can be verified by this stand-in.");
        }
    }
}

namespace Aspose.PSD.FileFormats.Tiff.Enums
{
    public enum TiffExpectedFormat
    {
        Default,
        TiffJpegRgb,
    }
}

namespace Aspose.PSD.ImageOptions
{
    using Aspose.PSD.FileFormats.Tiff.Enums;

    public class BmpOptions : ImageOptionsBase
    {
        /// <summary>The library's default is 32 bits; 24 drops the alpha channel.</summary>
        public int BitsPerPixel { get; set; } = 32;

        internal override MagickFormat Format => MagickFormat.Bmp;

        internal override void Adjust(MagickImage image)
        {
            if (BitsPerPixel <= 24)
                image.Alpha(AlphaAction.Remove);
        }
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
            // Only the compression is set for TiffJpegRgb here, and the colour layout stays as
            // Magick.NET picks it, while the library's TiffOptions for this format also fix RGB
            // photometric and 8 bits per sample.
            if (expected == TiffExpectedFormat.TiffJpegRgb)
                image.Settings.Compression = CompressionMethod.JPEG;
        }
    }
}
