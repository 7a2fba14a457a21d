/*
 * Maps a source path to the converter for its format, so IXVOTIAService only ever holds an
 * IConvert.
 */
using System;
using System.IO;

namespace IXVOTIA.ConvertUtil
{
    /// <summary>
    /// Picks the converter by the source file's extension.
    /// </summary>
    internal static class ConvertFactory
    {
        public static IConvert CreateConvertion(string filePath)
        {
            // Case is ignored: for example photo.TIF yields .tif and a TIFFConvert. A path with no
            // extension yields an empty string and reaches default.
            switch (Path.GetExtension(filePath).ToLowerInvariant())
            {
                case ".webp":
                    return new WEBPConvert(filePath);
                case ".svg":
                    return new SVGConvert(filePath);
                case ".tif":
                case ".tiff":
                    return new TIFFConvert(filePath);
                case ".psd":
                    return new PSDConvert(filePath);
                default:
                    // SetSourceFile catches this exception type on its own and turns it into
                    // FILEVERSIONERROR.
                    throw new NotSupportedException(filePath);
            }
        }
    }
}
