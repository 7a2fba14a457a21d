/*
 * Fixed numeric IDs for action pane buttons: one unbroken run from 9980 to 9998, plus two more at
 * 9903 and 9904. Every value is explicit, so reordering or inserting members changes no existing
 * number.
 */
namespace CloudStoragePicker.V220.WPFUI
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
        ConvertPhotosButton = 9991,
        RenameButton = 9992,
        DeleteButton = 9993,
        UnzipToCloudButton = 9994,
        OptionButton = 9995,
        ShareViaClipboardButton = 9996,
        EncryptionMethodSaveButton = 9997,
        UnzipToDropdownButton = 9998,

        RemovePeronalDataButton = 9903,
        OpenButton = 9904,
    };
}
