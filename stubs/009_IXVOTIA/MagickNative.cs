// Stand-in helper shared by the Aspose.Imaging and Aspose.PSD stand-ins: reads and writes image files through Magick.NET.
using System;
using System.IO;
using ImageMagick;

namespace AsposeStandIn
{
    internal static class MagickIO
    {
        /// <summary>Reads the first frame of an image; throws when the data is no image Magick knows.</summary>
        public static MagickImage Read(Stream stream)
        {
            var memory = new MemoryStream();
            stream.CopyTo(memory);
            var data = memory.ToArray();
            if (data.Length == 0)
                throw new InvalidDataException("Empty image data.");
            var image = new MagickImage(data);
            return image;
        }

        public static MagickImage Read(string path)
        {
            using (var stream = File.Open(path, FileMode.Open, FileAccess.Read, FileShare.Read))
                return Read(stream);
        }

        /// <summary>Writes <paramref name="image"/> as <paramref name="format"/>; SVG embeds the pixels as PNG in an image element of the given page size.</summary>
        public static void Write(MagickImage image, Stream output, MagickFormat format, Action<MagickImage> adjust = null, double pageWidth = 0, double pageHeight = 0)
        {
            using (var copy = (MagickImage)image.Clone())
            {
                adjust?.Invoke(copy);
                if (format == MagickFormat.Svg)
                {
                    var png = copy.ToByteArray(MagickFormat.Png);
                    double w = pageWidth > 0 ? pageWidth : copy.Width, h = pageHeight > 0 ? pageHeight : copy.Height;
                    string svg = string.Format(System.Globalization.CultureInfo.InvariantCulture,
                        "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<svg xmlns=\"http://www.w3.org/2000/svg\" xmlns:xlink=\"http://www.w3.org/1999/xlink\" width=\"{0}\" height=\"{1}\" viewBox=\"0 0 {0} {1}\"><image width=\"{0}\" height=\"{1}\" preserveAspectRatio=\"none\" xlink:href=\"data:image/png;base64,{2}\"/></svg>",
                        w, h, Convert.ToBase64String(png));
                    var bytes = new System.Text.UTF8Encoding(false).GetBytes(svg);
                    output.Write(bytes, 0, bytes.Length);
                    return;
                }
                if (format == MagickFormat.Jpeg || format == MagickFormat.Bmp)
                    copy.Alpha(AlphaAction.Remove);
                copy.Write(output, format);
            }
        }

        public static void Write(MagickImage image, string path, MagickFormat format, Action<MagickImage> adjust = null, double pageWidth = 0, double pageHeight = 0)
        {
            using (var output = File.Create(path))
                Write(image, output, format, adjust, pageWidth, pageHeight);
        }
    }
}
