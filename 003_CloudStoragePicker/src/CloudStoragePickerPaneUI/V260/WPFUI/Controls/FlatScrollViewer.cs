namespace CloudStoragePickerPaneUI.V260.WPFUI.Controls
{
    /// <summary>
    /// The pane's flat scroll viewer, holding the slide-mode notifier its viewers subscribe to.
    /// </summary>
    public class FlatScrollViewer : FlatScrollViewerBase
    {
        protected ISlideScrollBarNotifier _notifier;
    }
}
