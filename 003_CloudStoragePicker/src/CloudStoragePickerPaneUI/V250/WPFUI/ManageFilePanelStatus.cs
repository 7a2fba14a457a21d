namespace CloudStoragePickerPaneUI.V250.WPFUI
{
    /// <summary>
    /// define manage file panel status
    /// </summary>
    public enum ManageFilePanelStatus
    {
        /// Disabled
        Disabled,
        /// Normal
        Normal,
        /// SharedWithMe
        SharedWithMe
    }
}
