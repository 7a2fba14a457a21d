namespace CloudStoragePickerPaneUI.V260.WPFUI
{
    /// <summary>
    /// The argument is the new auto-hide state that follows a mode change.
    /// </summary>
    public delegate void ModeChanged(bool autoHide);
}
