/*
 * Drives the IXVOTIA image converter through IXVOTIAInterface: set a source file, choose an output
 * option, then Transform to a path, with GetErrorCode and GetErrorDescription read after a
 * failure. Each test creates its instance by type name, works in a fresh temp folder that the
 * constructor makes and Dispose deletes, and checks the output with Magick.NET. The cases cover
 * SVG to PNG, PSD to SVG, an unreadable TIFF, an unknown source type, a failed save and a licence
 * call without a key.
 */
using System;
using System.IO;
using ImageMagick;
using IXVOTIA;
using Xunit;

namespace IXVOTIA.Tests
{
    public class ConvertPhotosTests : IDisposable
    {
        /// <summary>
        /// A GUID in the name keeps each test's folder apart.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "ixvotia-" + Guid.NewGuid().ToString("N"));

        public ConvertPhotosTests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        // Created as the transform host does: by the class name, used through the COM interface.
        private static IXVOTIAInterface Create()
        {
            // With true, Type.GetType throws when the class cannot be found instead of returning
            // null.
            return (IXVOTIAInterface)Activator.CreateInstance(Type.GetType("IXVOTIA.IXVOTIAService, IXVOTIA", true));
        }

        [Fact]
        public void SvgBecomesPng()
        {
            string svg = Path.Combine(dir, "a.svg"), png = Path.Combine(dir, "a.png");
            File.WriteAllText(svg, "<svg xmlns='http://www.w3.org/2000/svg' width='30' height='20'><rect width='30' height='20' fill='red'/></svg>");
            var t = Create();
            Assert.True(t.SetSourceFile(svg));
            t.SetImageOption(4);
            Assert.True(t.Transform(png));
            using (var result = new MagickImage(png))
            {
                Assert.Equal(MagickFormat.Png, result.Format);
                // The size is kept, so a 30 by 20 SVG gives a 30 by 20 PNG.
                Assert.Equal(30u, result.Width);
                Assert.Equal(20u, result.Height);
            }
        }

        [Fact]
        public void PsdBecomesSvgOfTheSameSize()
        {
            string psd = Path.Combine(dir, "a.psd"), svg = Path.Combine(dir, "a.svg");
            // A plain 12 by 8 image written as PSD gives a known size to compare the SVG with.
            using (var image = new MagickImage(MagickColors.Blue, 12, 8))
                image.Write(psd, MagickFormat.Psd);
            var t = Create();
            Assert.True(t.SetSourceFile(psd));
            t.SetImageOption(8);
            Assert.True(t.Transform(svg));
            using (var result = new MagickImage(svg))
            {
                Assert.Equal(12u, result.Width);
                Assert.Equal(8u, result.Height);
            }
        }

        [Fact]
        public void UnreadableFileIsAFileError()
        {
            string tif = Path.Combine(dir, "broken.tif");
            File.WriteAllText(tif, "not an image");
            var t = Create();
            Assert.False(t.SetSourceFile(tif));
            // A text file named .tif gives code 2, with a description saying it could not be read.
            Assert.Equal(2, t.GetErrorCode());
            Assert.Contains("could not be read", t.GetErrorDescription());
        }

        [Fact]
        public void UnknownTypeAndFailedSaveAreReported()
        {
            var t = Create();
            // A .txt source is refused with code 4, even though the file is never created.
            Assert.False(t.SetSourceFile(Path.Combine(dir, "a.txt")));
            Assert.Equal(4, t.GetErrorCode());

            string webp = Path.Combine(dir, "a.webp"), output = Path.Combine(dir, "out.bin");
            using (var image = new MagickImage(MagickColors.Green, 4, 4))
                image.Write(webp, MagickFormat.WebP);
            Assert.True(t.SetSourceFile(webp));
            // With option 42, Transform must fail with code 3 and leave no output file.
            t.SetImageOption(42);
            Assert.False(t.Transform(output));
            Assert.Equal(3, t.GetErrorCode());
            Assert.False(File.Exists(output));
        }

        [Fact]
        public void LicenceIsRefusedWithoutAKey()
        {
            var t = Create();
            // No key is set in this run, so InitLicense fails with code 1.
            Assert.False(t.InitLicense());
            Assert.Equal(1, t.GetErrorCode());
        }
    }
}
