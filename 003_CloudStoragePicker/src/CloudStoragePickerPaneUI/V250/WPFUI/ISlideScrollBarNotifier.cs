namespace CloudStoragePickerPaneUI.V250.WPFUI
{
    /// <summary>
    /// Class Slide (Move) Scrollbar Visibility Notifier
    /// </summary>
    public interface ISlideScrollBarNotifier
    {
        /// <summary>
        /// Slide Scroll Bar Changed Event
        /// </summary>
        event ModeChanged ModeChanged;

        /// <summary>
        /// Set Scroll Bar Visibility
        /// </summary>
        /// <param name="autoHide"></param>
        void SetMode(bool autoHide);
    }
}
