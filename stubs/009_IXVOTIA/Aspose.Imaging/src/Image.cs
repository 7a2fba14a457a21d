// Stand-in for Aspose.Imaging's Image family (Image, SvgImage, TiffImage, WebPImage): loads by content and saves through Magick.NET.
using System;
using System.IO;
using System.Text;
using Aspose.Imaging.ImageOptions;
using AsposeStandIn;
using ImageMagick;

namespace Aspose.Imaging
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
        internal MagickImage Pixels;
        internal byte[] Source;
        internal MagickFormat SourceFormat;

        public int Width => (int)Pixels.Width;

        public int Height => (int)Pixels.Height;

        public static Image Load(string filePath)
        {
            using (var stream = File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                return Load(stream);
        }

        /// <summary>Picks the image class from the data's signature, as the library does.</summary>
        public static Image Load(Stream stream)
        {
            // The whole stream holds the image, even when it was just written and is positioned at its end.
            if (stream.CanSeek)
                stream.Position = 0;
            var memory = new MemoryStream();
            stream.CopyTo(memory);
            byte[] data = memory.ToArray();
            Image image;
            // Only SVG, TIFF and WebP data get their own class here, and every other format, such
            // as PNG or JPEG, gives a plain RasterImage, unlike Aspose.Imaging, whose Load returns
            // the format's own class such as PngImage or JpegImage.
            if (IsSvg(data))
                image = new FileFormats.Svg.SvgImage();
            else if (data.Length > 4 && ((data[0] == 'I' && data[1] == 'I' && data[2] == 42) || (data[0] == 'M' && data[1] == 'M' && data[3] == 42)))
                image = new FileFormats.Tiff.TiffImage();
            else if (data.Length > 12 && Encoding.ASCII.GetString(data, 0, 4) == "RIFF" && Encoding.ASCII.GetString(data, 8, 4) == "WEBP")
                image = new FileFormats.Webp.WebPImage();
            else
                image = new RasterImage();
            image.Source = data;
            // Only the first frame is kept, so a multi-page TIFF has one page here and saves as
            // one page, while Aspose.Imaging's TiffImage keeps every frame.
            image.Pixels = MagickIO.Read(new MemoryStream(data));
            image.SourceFormat = image.Pixels.Format;
            return image;
        }

        private static bool IsSvg(byte[] data)
        {
            string head = Encoding.UTF8.GetString(data, 0, Math.Min(data.Length, 1024));
            return head.IndexOf("<svg", StringComparison.OrdinalIgnoreCase) >= 0;
        }

        /// <summary>Saves in the image's own format.</summary>
        public void Save(string filePath)
        {
            if (this is FileFormats.Svg.SvgImage)
                File.WriteAllBytes(filePath, Source);
            else
                MagickIO.Write(Pixels, filePath, SourceFormat);
        }

        public void Save(string filePath, ImageOptionsBase options)
        {
            if (options == null)
                throw new ArgumentNullException(nameof(options));
            var svg = options as SvgOptions;
            MagickIO.Write(Pixels, filePath, options.Format, options.Adjust,
                svg?.VectorRasterizationOptions?.PageWidth ?? 0, svg?.VectorRasterizationOptions?.PageHeight ?? 0);
        }

        public void Dispose()
        {
            Pixels?.Dispose();
            Pixels = null;
        }
    }

    public class RasterImage : Image
    {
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

namespace Aspose.Imaging.FileFormats.Svg
{
    public class SvgImage : Image
    {
    }
}

namespace Aspose.Imaging.FileFormats.Tiff
{
    public class TiffImage : RasterImage
    {
    }
}

namespace Aspose.Imaging.FileFormats.Tiff.Enums
{
    public enum TiffExpectedFormat
    {
        Default,
        TiffJpegRgb,
        TiffLzwRgb,
        TiffNoCompressionRgb,
    }
}

namespace Aspose.Imaging.FileFormats.Webp
{
    public class WebPImage : RasterImage
    {
    }
}
