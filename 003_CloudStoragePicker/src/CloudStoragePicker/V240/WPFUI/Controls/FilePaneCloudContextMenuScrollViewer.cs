/*
 * A scroll viewer that, after Init, follows the host's slide scroll-bar setting, draws top and
 * bottom fading masks through an adorner, and turns Ctrl+wheel into view switches. Init has to be
 * called for the masks and the mode tracking to start. The adorner is added once the template's
 * content presenter and its adorner layer exist, and the masks are recomputed on every scroll
 * change.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CloudStoragePicker.V240.WPFUI.ViewModel.FilePane;

namespace CloudStoragePicker.V240.WPFUI.Controls
{
    /// <summary>
    /// The scroll viewer of the folder page's list: its bars follow the host's scroll-bar mode,
    /// fading masks (FilePaneCloudScrollAdorner) cover the edges that have more content beyond
    /// them, and Ctrl+wheel steps the view (icons, table, tall rows) as the context menu does.
    /// </summary>
    public class FilePaneCloudContextMenuScrollViewer : CloudStoragePickerPaneUI.FlatScrollViewerBase
    {
        /// <summary>
        /// Height of each mask in device-independent units; an edge gets it only while more content
        /// lies beyond that edge.
        /// </summary>
        private const double MaskHeight = 48.0;
        /// <summary>
        /// Order the wheel moves through: wheel up steps one place right (Icon, then Table, then
        /// TallRows), and wheel down steps one place left.
        /// </summary>
        private static readonly ViewPropertyName[] WheelUpOrder = { ViewPropertyName.Icon, ViewPropertyName.Table, ViewPropertyName.TallRows };

        private Page _page;
        private ISlideScrollBarNotifier _notifier;
        private FilePaneCloudScrollAdorner _adorner;

        public IFilePaneCloudContextMenuViewModel ContextMenuViewModel { get; set; }

        public void Init(Page page, ISlideScrollBarNotifier notifier)
        {
            _page = page;
            _notifier = notifier;
            EnableSlide(PickerRegeditOperationForWPF.IsSlideScroll());
            // The handler is removed on Unloaded, so the notifier stops calling a viewer that has
            // left the tree. A later Loaded does not subscribe it again.
            _notifier.ModeChanged += ScrollBarModeChanged;
            Unloaded += (sender, e) => _notifier.ModeChanged -= ScrollBarModeChanged;
            // Template parts exist only once the control is loaded, so the masks are added now or
            // on Loaded.
            if (IsLoaded)
                AddMasks();
            else
                Loaded += (sender, e) => AddMasks();
        }

        private void AddMasks()
        {
            var presenter = GetTemplateChild("PART_ScrollContentPresenter") as ScrollContentPresenter;
            // Returns when the presenter or its layer is missing. The _adorner check keeps
            // repeated Loaded events from adding a second adorner.
            if (presenter == null || _adorner != null || presenter.AdornerLayer == null)
                return;
            _adorner = new FilePaneCloudScrollAdorner(_page, presenter);
            presenter.AdornerLayer.Add(_adorner);
            UpdateMasks();
        }

        private void UpdateMasks()
        {
            if (_adorner == null)
                return;
            // Example: with ScrollableHeight 300, offset 0 gives top 0 and bottom 48, and offset
            // 300 gives top 48 and bottom 0. Content that fits (ScrollableHeight 0) gets no masks.
            double top = VerticalOffset > 0 ? MaskHeight : 0;
            double bottom = VerticalOffset < ScrollableHeight ? MaskHeight : 0;
            _adorner.TopMaskRect = new Rect(0, 0, ViewportWidth, top);
            // The bottom mask starts MaskHeight above the viewport's lower edge; with a height of
            // 0 the rect is empty.
            _adorner.BottomMaskRect = new Rect(0, ViewportHeight - bottom, ViewportWidth, bottom);
            _adorner.InvalidateVisual();
        }

        protected override void OnScrollChanged(ScrollChangedEventArgs e)
        {
            base.OnScrollChanged(e);
            // Runs after every scroll change, including viewport resizes, so the masks stay in
            // step with the offset.
            UpdateMasks();
        }

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            // Without Ctrl, or before a view model is set, the wheel scrolls as usual.
            if ((Keyboard.Modifiers & ModifierKeys.Control) != ModifierKeys.Control || ContextMenuViewModel == null)
            {
                base.OnMouseWheel(e);
                return;
            }
            // Example: from Table (index 1), wheel up gives 2 (TallRows) and wheel down gives 0
            // (Icon). From TallRows, wheel up gives 3, which is out of range, so nothing changes.
            // A view not in the list gives -1, so wheel up picks Icon.
            int index = System.Array.IndexOf(WheelUpOrder, ContextMenuViewModel.WpfNavigator.RootViewModel.RootContext.ViewPropertyName);
            int next = index + (e.Delta > 0 ? 1 : e.Delta < 0 ? -1 : 0);
            if (next != index && next >= 0 && next < WheelUpOrder.Length)
                ContextMenuViewModel.ViewByExcuteAction(WheelUpOrder[next]);
            // Marked handled even when the view did not change, so Ctrl+wheel never scrolls the
            // list.
            e.Handled = true;
        }
    }
}
