// Stand-in for GroupDocs.Metadata's image root packages (JPEG, PNG, GIF, PSD, TIFF): EXIF and XMP are read from
// and written back into the file's own segments, chunks or packet, leaving the pixels as they are (TIFF goes through Magick.NET).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using GroupDocs.Metadata.Common;
using GroupDocs.Metadata.Standards.Exif;
using GroupDocs.Metadata.Standards.Xmp;
using ImageMagick;

namespace GroupDocs.Metadata.Formats.Image
{
    public class JpegRootPackage : RootMetadataPackage, IExif, IXmp
    {
        private static readonly byte[] ExifHeader = Encoding.ASCII.GetBytes("Exif\0\0");
        private static readonly byte[] XmpHeader = Encoding.ASCII.GetBytes("http://ns.adobe.com/xap/1.0/\0");
        private readonly List<byte[]> segments = new List<byte[]>();
        private readonly byte[] rest;

        internal JpegRootPackage(byte[] data)
        {
            int pos = 2;
            while (pos + 4 <= data.Length && data[pos] == 0xFF && data[pos + 1] != 0xDA)
            {
                int length = (data[pos + 2] << 8) | data[pos + 3];
                var segment = new byte[length + 2];
                Array.Copy(data, pos, segment, 0, segment.Length);
                pos += segment.Length;
                if (segment[1] == 0xE1 && HasHeader(segment, ExifHeader))
                    ExifPackage = new ExifPackage(new ExifProfile(segment.Skip(4).ToArray()));
                else if (segment[1] == 0xE1 && HasHeader(segment, XmpHeader))
                    XmpPackage = XmpPacketWrapper.Parse(Encoding.UTF8.GetString(segment, 4 + XmpHeader.Length, segment.Length - 4 - XmpHeader.Length));
                else
                    segments.Add(segment);
            }
            rest = data.Skip(pos).ToArray();
        }

        private static bool HasHeader(byte[] segment, byte[] header)
        {
            return segment.Length >= 4 + header.Length && segment.Skip(4).Take(header.Length).SequenceEqual(header);
        }

        public ExifPackage ExifPackage { get; set; }

        public XmpPacketWrapper XmpPackage { get; set; }

        private static byte[] App1(byte[] header, byte[] payload)
        {
            int length = header.Length + payload.Length + 2;
            return new byte[] { 0xFF, 0xE1, (byte)(length >> 8), (byte)length }.Concat(header).Concat(payload).ToArray();
        }

        internal override byte[] Save()
        {
            var output = new MemoryStream();
            output.Write(new byte[] { 0xFF, 0xD8 }, 0, 2);
            // APP0 (JFIF) stays first; the EXIF and XMP segments follow it.
            var ordered = segments.Where(s => s[1] == 0xE0).ToList();
            if (ExifPackage != null && ExifPackage.Profile.Values.Count > 0)
            {
                byte[] exif = ExifPackage.Profile.ToByteArray();
                ordered.Add(App1(HasHeader(new byte[4].Concat(exif).ToArray(), ExifHeader) ? new byte[0] : ExifHeader, exif));
            }
            if (XmpPackage != null)
                ordered.Add(App1(XmpHeader, XmpPackage.ToBytes()));
            ordered.AddRange(segments.Where(s => s[1] != 0xE0));
            foreach (var segment in ordered)
                output.Write(segment, 0, segment.Length);
            output.Write(rest, 0, rest.Length);
            return output.ToArray();
        }
    }

    public class PngRootPackage : RootMetadataPackage, IXmp
    {
        private const string XmpKeyword = "XML:com.adobe.xmp";
        private readonly byte[] data;

        internal PngRootPackage(byte[] data)
        {
            this.data = data;
            foreach (var chunk in Chunks(data).Where(c => c.Item1 == "iTXt"))
            {
                string text = Encoding.UTF8.GetString(data, chunk.Item2, chunk.Item3);
                if (text.StartsWith(XmpKeyword + "\0", StringComparison.Ordinal))
                    XmpPackage = XmpPacketWrapper.Parse(text.Substring(XmpKeyword.Length + 5));
            }
        }

        public XmpPacketWrapper XmpPackage { get; set; }

        /// <summary>Type, data offset and data length of each chunk.</summary>
        private static IEnumerable<Tuple<string, int, int>> Chunks(byte[] data)
        {
            for (int pos = 8; pos + 12 <= data.Length;)
            {
                int length = (data[pos] << 24) | (data[pos + 1] << 16) | (data[pos + 2] << 8) | data[pos + 3];
                yield return Tuple.Create(Encoding.ASCII.GetString(data, pos + 4, 4), pos + 8, length);
                pos += length + 12;
            }
        }

        private static void WriteChunk(Stream output, string type, byte[] body)
        {
            byte[] typed = Encoding.ASCII.GetBytes(type).Concat(body).ToArray();
            output.Write(new[] { (byte)(body.Length >> 24), (byte)(body.Length >> 16), (byte)(body.Length >> 8), (byte)body.Length }, 0, 4);
            output.Write(typed, 0, typed.Length);
            uint crc = 0xFFFFFFFF;
            foreach (byte b in typed)
            {
                crc ^= b;
                for (int k = 0; k < 8; k++)
                    crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            crc ^= 0xFFFFFFFF;
            output.Write(new[] { (byte)(crc >> 24), (byte)(crc >> 16), (byte)(crc >> 8), (byte)crc }, 0, 4);
        }

        internal override byte[] Save()
        {
            var output = new MemoryStream();
            output.Write(data, 0, 8);
            foreach (var chunk in Chunks(data))
            {
                string text = chunk.Item1 == "iTXt" ? Encoding.UTF8.GetString(data, chunk.Item2, Math.Min(chunk.Item3, XmpKeyword.Length + 1)) : null;
                if (text == XmpKeyword + "\0")
                    continue;
                if (chunk.Item1 == "IEND" && XmpPackage != null)
                    WriteChunk(output, "iTXt", Encoding.UTF8.GetBytes(XmpKeyword + "\0\0\0\0\0").Concat(XmpPackage.ToBytes()).ToArray());
                output.Write(data, chunk.Item2 - 8, chunk.Item3 + 12);
            }
            return output.ToArray();
        }
    }

    /// <summary>An image whose XMP packet is rewritten in place, padded to its old length.</summary>
    public abstract class PacketRootPackage : RootMetadataPackage, IXmp
    {
        private readonly byte[] data;
        private readonly int start;
        private readonly int length;

        internal PacketRootPackage(byte[] data)
        {
            this.data = data;
            string text = Encoding.GetEncoding("ISO-8859-1").GetString(data);
            start = text.IndexOf("<?xpacket begin", StringComparison.Ordinal);
            int end = start < 0 ? -1 : text.IndexOf("?>", text.IndexOf("<?xpacket end", start, StringComparison.Ordinal) + 1, StringComparison.Ordinal);
            if (start >= 0 && end > start)
            {
                length = end + 2 - start;
                XmpPackage = XmpPacketWrapper.Parse(Encoding.UTF8.GetString(data, start, length));
            }
        }

        public XmpPacketWrapper XmpPackage { get; set; }

        internal override byte[] Save()
        {
            // A package set on an image that had no packet finds length 0, so this stub returns
            // the bytes unchanged and drops it, and a packet that outgrows the old one throws
            // below. The library instead writes a new or larger XMP packet into a PSD file.
            if (XmpPackage == null || length == 0)
                return data;
            byte[] packet = XmpPackage.ToBytes(length);
            if (packet.Length > length)
                throw new InvalidOperationException("The changed XMP packet does not fit in the space of the old one.");
            return data.Take(start).Concat(packet).Concat(data.Skip(start + length)).ToArray();
        }
    }

    public class GifRootPackage : PacketRootPackage
    {
        internal GifRootPackage(byte[] data) : base(data)
        {
        }

        /// <summary>True when the GIF carries an XMP packet that can be changed.</summary>
        public bool IsXmpSupported => XmpPackage != null;
    }

    public class PsdRootPackage : PacketRootPackage
    {
        internal PsdRootPackage(byte[] data) : base(data)
        {
        }
    }

    public class TiffRootPackage : RootMetadataPackage, IExif, IXmp
    {
        private readonly MagickImageCollection frames;

        internal TiffRootPackage(byte[] data)
        {
            frames = new MagickImageCollection(data);
            var first = (MagickImage)frames[0];
            var exif = first.GetExifProfile() as ExifProfile;
            ExifPackage = new ExifPackage(exif ?? new ExifProfile());
            var xmp = first.GetXmpProfile();
            if (xmp != null)
                XmpPackage = XmpPacketWrapper.Parse(Encoding.UTF8.GetString(xmp.ToByteArray()));
        }

        public ExifPackage ExifPackage { get; set; }

        public XmpPacketWrapper XmpPackage { get; set; }

        internal override byte[] Save()
        {
            var first = (MagickImage)frames[0];
            first.RemoveProfile("exif");
            if (ExifPackage != null && ExifPackage.Profile.Values.Count > 0)
                first.SetProfile(ExifPackage.Profile);
            // The baseline TIFF text tags are written from the image's attributes.
            foreach (var tag in new[] { "artist", "datetime", "imagedescription", "make", "model", "software", "copyright" })
            {
                var name = "tiff:" + tag;
                var value = ExifPackage?.Profile.Values.FirstOrDefault(v => v.Tag.ToString().Equals(tag, StringComparison.OrdinalIgnoreCase))?.GetValue() as string;
                if (string.IsNullOrEmpty(value))
                    first.RemoveAttribute(name);
                else
                    first.SetAttribute(name, value);
            }
            first.RemoveProfile("xmp");
            if (XmpPackage != null)
                first.SetProfile(new XmpProfile(XmpPackage.ToBytes()));
            return frames.ToByteArray(MagickFormat.Tiff);
        }
    }
}
