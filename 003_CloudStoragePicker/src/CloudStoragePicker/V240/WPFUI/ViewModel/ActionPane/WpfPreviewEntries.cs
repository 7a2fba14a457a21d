/*
 * Declares internal image-format and font-style enums and two delegates; CheckPreviewChanges
 * handlers return a bool, IsExpandedChanges handlers return nothing.
 */
using System;
using System.CodeDom.Compiler;
using System.IO.Compression;
using CloudStoragePicker.WPFUI;

namespace CloudStoragePicker.V240.WPFUI.ViewModel.ActionPane
{
    internal enum ImageType
    {
        BMP,
        GIF,
        JPG,
        JP2,
        PNG,
        PSD,
        TIF,
        WEBP,
        SVG
    };

    /// <summary>
    /// No member is 0, so default(WzFontStyle) names no style.
    /// </summary>
    internal enum WzFontStyle
    {
        Regular = 1,
        Bold = 2,
        Italic = 3,
        All = 4
    };
    public delegate bool CheckPreviewChanges(Object sender, PreviewChangesEventArgs e);

    public delegate void IsExpandedChanges(Object sender, ExpandChangesEventArgs e);
}
