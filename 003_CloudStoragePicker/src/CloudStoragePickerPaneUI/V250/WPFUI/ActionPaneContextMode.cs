/*
 * Declares the action pane's context modes and the numeric IDs of its buttons, which IWpfCallback
 * methods such as OnActionButtonClick and OnActionButtonStateChange carry to the WinForms side.
 */
namespace CloudStoragePickerPaneUI.V250.WPFUI
{
    public enum ActionPaneContextMode
    {
        NoZip = 0,
        NewZip = 1,
        SavedZip = 2,
        /// <summary>
        /// Takes the implicit value 3, after SavedZip's 2, and the next two members become 4 and 5,
        /// so inserting a member here shifts them.
        /// </summary>
        FilePaneMax,
        FilePaneNormal, 
        FilePaneNormalPreview,
    }

    /// <summary>
    /// Wpf ativ tool bar id
    /// </summary>
    public enum ActionPaneButtonID
    {
        UnzipButton = 9980,
        EncryptButton = 9981,
        PDFButton = 9982,
        ResizeButton = 9983,
        WatermarkButton = 9984,
        ApplyToFilesButton = 9985,
        SaveAsButton = 9986,
        EmailButton = 9987,
        InstantMessageButton = 9988,
        SocialMediaButton = 9989,
        CopyMovetoButton = 9990,
        ConvertPhotosButton = 9991,
        RenameButton = 9992,
        DeleteButton = 9993,
        UnzipToCloudButton = 9994,
        OptionButton = 9995,
        ShareViaClipboardButton = 9996,
        EncryptionMethodSaveButton = 9997,
        UnzipToDropdownButton = 9998,
        // For QuickAccess
        RemovePeronalDataButton = 9903,
        OpenButton = 9904,
        WindowsCharmsButton = 9905,
        CombinePDFButton = 9906,
        SignPDFButton = 9907
    }
}
