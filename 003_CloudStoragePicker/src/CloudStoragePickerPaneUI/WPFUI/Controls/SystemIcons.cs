namespace CloudStoragePickerPaneUI.WPFUI.Controls
{
    /// <summary>
    /// The standard Windows stock icons.
    /// </summary>
    public enum SystemIcons : int
    {
        Application = 0,
        Asterisk,
        Error,
        Exclamation,
        Hand,
        Information,
        Question,
        Warning,
        WinLogo,
        Shield,
    }
}
