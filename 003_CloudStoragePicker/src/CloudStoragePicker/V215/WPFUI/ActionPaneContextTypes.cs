/*
 * Two enums for the action pane. The first gives each button a fixed integer ID, from 9980 to
 * 9998. The second lists the context modes, from the zip states to the file pane sizes.
 */
namespace CloudStoragePicker.V215.WPFUI
{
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
        RenameButton = 9992,
        DeleteButton = 9993,
        UnzipToCloudButton = 9994,
        OptionButton = 9995,
        ShareViaClipboardButton = 9996,
        EncryptionMethodSaveButton = 9997,
        UnzipToDropdownButton = 9998,
    }

    /// <summary>
    /// These values are implicit and follow declaration order, so NoZip is 0 and
    /// FilePaneNormalPreview is 5; reordering the members changes their numbers.
    /// </summary>
    public enum ActionPaneContextMode
    {
        NoZip, NewZip, SavedZip, FilePaneMax, FilePaneNormal, FilePaneNormalPreview
    }
}
