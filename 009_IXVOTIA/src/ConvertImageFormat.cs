/*
 * Target formats; SetImageOption casts an int here by position, so BMP is 0 and SVG is 8.
 */
namespace IXVOTIA
{
    internal enum ConvertImageFormat
    {
        BMP,
        GIF,
        JPEG,
        JPEG2000,
        PNG,
        PSD,
        TIFF,
        WEBP,
        SVG
    }
}
