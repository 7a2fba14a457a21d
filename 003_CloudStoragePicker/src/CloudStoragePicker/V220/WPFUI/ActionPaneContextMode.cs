namespace CloudStoragePicker.V220.WPFUI
{
    /// <summary>
    /// NoZip is 0 and is the default mode; the values are passed as integers, so order matters.
    /// </summary>
    public enum ActionPaneContextMode
    {
        /// <summary>
        /// no zip in multi-selection
        /// </summary>
        NoZip = 0,

        /// <summary>
        /// only 1 most recent zip selected
        /// </summary>
        NewZip,

        /// <summary>
        /// only 1 saved zip file selected
        /// </summary>
        SavedZip,

        /// <summary>
        /// Maximize file pane
        /// </summary>
        FilePaneMax,
        
        /// <summary>
        /// Normal file pane
        /// </summary>
        FilePaneNormal,

        /// <summary>
        /// Preview when file pane is in Normal mode
        /// </summary>
        FilePaneNormalPreview
    }
}
