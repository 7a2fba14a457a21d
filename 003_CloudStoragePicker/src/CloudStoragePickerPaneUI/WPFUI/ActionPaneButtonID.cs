namespace CloudStoragePickerPaneUI.WPFUI
{
    /// <summary>
    /// Ids shared with the host through click callbacks; the numbers must match on both sides.
    /// These are the V260 ids, the last known; no WPFUI pane code names a member yet.
    /// </summary>
    public enum ActionPaneButtonID
    {
        UnzipButton = 9980,
        SaveAsButton = 9986,
        EmailButton = 9987,
        InstantMessageButton = 9988,
        SocialMediaButton = 9989,
        CopyMovetoButton = 9990,
        RenameButton = 9992,
        DeleteButton = 9993,
        UnzipToCloudButton = 9994,
        ShareViaClipboardButton = 9996,
        EncryptionMethodSaveButton = 9997,
        UnzipToDropdownButton = 9998, 




        /// <summary>
        /// These sit outside the 9980 to 9998 range of the other action buttons.
        /// </summary>
        OpenButton = 9904,
        WindowsCharmsButton = 9905,

        /// <summary>
        /// Values 13200 to 13209 are consecutive; add new ones at the end.
        /// </summary>
        NewZipButton = 13200,
        NewZipXButton = 13201,
        NewLHAButton = 13202,
        NewBackupButton = 13203,
        NewPdfButton = 13204,
        OpenQuavotorFileButton = 13205,
        OpenFavorites = 13206,
        OpenBackupButton = 13207,
        OpenPdfExpressButton = 13208,
        OpenImageManagerButton = 13209
    }
}
