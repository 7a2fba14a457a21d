/*
 * Converts a PSD file to one of the ConvertImageFormat targets using Aspose.PSD, and hands off to
 * Aspose.Imaging for WebP and SVG. The constructor loads the image. SetImageOption stores the
 * target as an enum, and Output picks a save path from it. SetImageOption must therefore come
 * before Output, or the default BMP (0) is used. Output never throws: any failure, including an
 * unknown format, deletes the output file and returns false.
 */
using System;
using System.IO;

namespace IXVOTIA.ConvertUtil
{
    internal class PSDConvert : AbstractConvert
    {
        /// <summary>
        /// Loaded once in the constructor and not disposed by Output, so each Output call saves
        /// from this same image.
        /// </summary>
        private Aspose.PSD.Image psdImage;

        /// <summary>
        /// Defaults to BMP, because an unset enum field is 0.
        /// </summary>
        private ConvertImageFormat destFormat;

        public PSDConvert(string filePath) : base(string.Empty)
        {
            try
            {
                try
                {
                    // Loads by path first. If that is refused with UnauthorizedAccessException, it
                    // retries through a read-only stream that lets other readers share the file.
                    this.psdImage = Aspose.PSD.Image.Load(filePath);
                }
                catch (UnauthorizedAccessException)
                {
                    using (FileStream fileStream = System.IO.File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                    {
                        // The using block closes the stream as soon as Load returns.
                        this.psdImage = Aspose.PSD.Image.Load(fileStream);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any other load error, or a failure of the stream fallback, propagates out of the
                // constructor to its caller.
                throw ex;
            }
        }

        public override bool Output(TransParam param)
        {
            try
            {
                switch (this.destFormat)
                {
                    case ConvertImageFormat.BMP:
                    {
                        var bmpOptions = new Aspose.PSD.ImageOptions.BmpOptions();
                        // A 32-bit default is lowered to 24 bits, so the BMP is written as plain
                        // RGB without an alpha channel.
                        if (bmpOptions.BitsPerPixel == 32)
                        {
                            bmpOptions.BitsPerPixel = 24;
                        }

                        this.psdImage.Save(param.OutputFile, bmpOptions);
                        break;
                    }

                    case ConvertImageFormat.GIF:
                    {
                        var gifOptions = new Aspose.PSD.ImageOptions.GifOptions();
                        this.psdImage.Save(param.OutputFile, gifOptions);
                        break;
                    }

                    case ConvertImageFormat.JPEG:
                    {
                        var jpegOptions = new Aspose.PSD.ImageOptions.JpegOptions();
                        this.psdImage.Save(param.OutputFile, jpegOptions);
                        break;
                    }

                    case ConvertImageFormat.JPEG2000:
                    {
                        var jpeg2000Options = new Aspose.PSD.ImageOptions.Jpeg2000Options();
                        this.psdImage.Save(param.OutputFile, jpeg2000Options);
                        break;
                    }

                    case ConvertImageFormat.PNG:
                    {
                        var pngOptions = new Aspose.PSD.ImageOptions.PngOptions();
                        this.psdImage.Save(param.OutputFile, pngOptions);
                        break;
                    }

                    case ConvertImageFormat.PSD:
                    {
                        // Saved without options, so the loaded image keeps its own format.
                        this.psdImage.Save(param.OutputFile);
                        break;
                    }

                    case ConvertImageFormat.TIFF:
                    {
                        // TiffJpegRgb requests JPEG-compressed RGB pixel data inside the TIFF
                        // container.
                        var tiffOptions = new Aspose.PSD.ImageOptions.TiffOptions(
                            Aspose.PSD.FileFormats.Tiff.Enums.TiffExpectedFormat.TiffJpegRgb);
                        this.psdImage.Save(param.OutputFile, tiffOptions);
                        break;
                    }

                    case ConvertImageFormat.WEBP:
                    {
                        // WebP goes through two libraries. The PSD is rendered to PNG in memory,
                        // and the stream is rewound so Aspose.Imaging reads from its first byte.
                        // That reloaded image is then saved with WebPOptions.
                        using (var memory = new MemoryStream())
                        {
                            var pngOptions = new Aspose.PSD.ImageOptions.PngOptions();
                            this.psdImage.Save(memory, pngOptions);
                            memory.Position = 0;
                            var image = Aspose.Imaging.Image.Load(memory);

                            Aspose.Imaging.ImageOptions.WebPOptions webpOption = new Aspose.Imaging.ImageOptions.WebPOptions();
                            image.Save(param.OutputFile, webpOption);
                        }

                        break;
                    }

                    case ConvertImageFormat.SVG:
                    {
                        using (var memory = new MemoryStream())
                        {
                            var pngOptions = new Aspose.PSD.ImageOptions.PngOptions();
                            this.psdImage.Save(memory, pngOptions);
                            memory.Position = 0;
                            var image = Aspose.Imaging.Image.Load(memory);

                            // Uses the same PNG round trip as WebP. The SVG page is sized to the
                            // PSD's pixel dimensions, so an 800x600 PSD gives an 800x600 page.
                            image.Save(param.OutputFile, new Aspose.Imaging.ImageOptions.SvgOptions()
                            {
                                VectorRasterizationOptions =
                                    new Aspose.Imaging.ImageOptions.SvgRasterizationOptions()
                                    {
                                        PageHeight = this.psdImage.Height,
                                        PageWidth = this.psdImage.Width
                                    }
                            });
                        }

                        break;
                    }

                    default:
                        // Reached for any code outside 0–8 given to SetImageOption. The throw is
                        // caught below and becomes a false return.
                        throw new Exception("Not support file!");
                }
            }
            catch (Exception)
            {
                try
                {
                    // Removes any partly written output. A failed delete is ignored, so the method
                    // still returns false instead of throwing.
                    System.IO.File.Delete(param.OutputFile);
                }
                catch
                {
                }

                return false;
            }

            return true;
        }

        public override void SetImageOption(int imageFormat)
        {
            // There is no range check: any int is accepted, and an unknown value only surfaces
            // later in Output's default branch.
            this.destFormat = (ConvertImageFormat)imageFormat;
        }
    }
}
