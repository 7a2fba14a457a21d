/*
 * Integer identifiers for the action pane's buttons, given in two runs of consecutive values.
 */
namespace CloudStoragePicker.V225.WPFUI
{
    public enum ActionPaneButtonID
    {
        /// <summary>
        /// Each following member counts up by one, so EncryptButton is 9981 and
        /// UnzipToDropdownButton is 9998.
        /// </summary>
        UnzipButton = 9980,
        EncryptButton,
        PDFButton,
        ResizeButton,
        WatermarkButton,
        ApplyToFilesButton,
        SaveAsButton,
        EmailButton,
        InstantMessageButton,
        SocialMediaButton,
        CopyMovetoButton,
        ConvertPhotosButton,
        RenameButton,
        DeleteButton,
        UnzipToCloudButton,
        OptionButton,
        ShareViaClipboardButton,
        EncryptionMethodSaveButton,
        UnzipToDropdownButton,

        /// <summary>
        /// Restarts lower, so OpenButton is 9904 and WindowsCharmsButton 9905, with no value shared
        /// with the first run.
        /// </summary>
        RemovePeronalDataButton = 9903,
        OpenButton,
        WindowsCharmsButton,
    }
}
