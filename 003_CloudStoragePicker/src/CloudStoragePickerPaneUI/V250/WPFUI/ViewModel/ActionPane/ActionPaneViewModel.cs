/*
 * Declares two public delegates and several internal enums; none of it holds state or runs logic.
 * System.Reflection is imported for the attribute on the four certificate and admin-warning enums.
 */
using System.Reflection;

namespace CloudStoragePickerPaneUI.V250.WPFUI.ViewModel.ActionPane
{
    /// <summary>
    /// When several handlers are attached, invoking this bool-returning delegate yields only the
    /// last handler's result.
    /// </summary>
    public delegate bool CheckPreviewChanges(object sender, CloudStoragePickerPaneUI.V250.WPFUI.PreviewChangesEventArgs e);

    public delegate void IsExpandedChanges(object sender, CloudStoragePickerPaneUI.V250.WPFUI.ExpandChangesEventArgs e);

    /// <summary>
    /// UI Images types
    /// </summary>
    enum ImageType
    {
        BMP,//BMP
        GIF,//GIF
        JPG,//JPG
        JP2,//JP2
        PNG,//PNG
        PSD,//PSD
        TIF,//TIF
        WEBP,//WEBP
        SVG//SVG
    }

    /// <summary>
    /// Values run 1 to 4 in sequence rather than as bits, so the default 0 has no name and a
    /// bitwise OR of Bold and Italic gives 3, which is Italic.
    /// </summary>
    enum WzFontStyle
    {
        Regular = 1,
        Bold = 2,
        Italic = 3,
        All = 4
    }

    [Obfuscation(Exclude = true)]
    enum CertificateSources
    {
        LocalOrNetWorkDrive,
        WindowsCertificateStore,
        None
    }

    [Obfuscation(Exclude = true)]
    enum CertificateLocationOptions
    {
        SetAndSaveTheLocation,
        PromptForTheLocationEachSigning
    }

    [Obfuscation(Exclude = true)]
    enum CertificatePasswordOptions
    {
        SetAndSaveThePassword,
        PromptForThePasswordEachSigning
    }

    [Obfuscation(Exclude = true)]
    enum ContactAdminWarningTypes
    {
        None,
        InvalidMsiSpfLock,
        InvalidMsiSpfLocationOption,
        InvalidMsiSpfLocation,
        InvalidMsiSpfLocationCertificate,
        InvalidMsiCertValue
    }
}
