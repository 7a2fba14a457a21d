namespace CloudStoragePicker.V225.WPFUI
{
    /// <summary>
    /// Raises ModeChanged with the auto-hide state; SetMode sets that state from outside.
    /// </summary>
    public interface ISlideScrollBarNotifier
    {
        event ModeChanged ModeChanged;
        void SetMode(bool autoHide);
    }

    /// <summary>
    /// The handler of ISlideScrollBarNotifier.ModeChanged.
    /// </summary>
    public delegate void ModeChanged(bool autoHide);
}
