namespace CloudStoragePickerPaneUI
{
    /// <summary>
    /// V250's first-commit flat scroll viewer (only the vertical bar wired up and animated, the
    /// horizontal bar hidden) holding the version's slide-mode notifier in place of V250's: V215's
    /// and V220's adorned scroll viewers derive from it over their own notifier.
    /// </summary>
    public class FlatHiddenHorizontalScrollBarScrollViewer<TNotifier> : V250.WPFUI.Controls.FlatHiddenHorizontalScrollBarScrollViewer
    {
        protected new TNotifier _notifier;
    }
}
