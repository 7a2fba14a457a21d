using System;
using System.Windows.Controls;
using CloudStoragePickerPaneUI;

namespace CloudStoragePicker.V230.WPFUI.View
{
    /// <summary>
    /// The file pane as the host embeds it (V230's and V225's FilePaneView): the tab strip, each
    /// tab showing the pane's pages (root, add-cloud, a folder of a place) in its own frame as the
    /// pane asks; it tells the pane's scroll viewers whether their bars hide while unused.
    /// </summary>
    public abstract class FilePaneViewBase : UserControl, ISlideScrollBarNotifier
    {
        protected FilePaneViewBase()
        {
            IsScrollBarAutoHide = PickerRegeditOperationForWPF.IsSlideScroll();
        }

        public event ModeChanged ModeChanged;

        public bool IsScrollBarAutoHide { get; private set; }

        public void SetMode(bool autoHide)
        {
            IsScrollBarAutoHide = autoHide;
            ModeChanged?.Invoke(autoHide);
        }

        /// <summary>
        /// The selected tab's frame (null before the tabs are made).
        /// </summary>
        protected abstract Frame CurrentFrame { get; }

        /// <summary>
        /// The page to show (ViewPage's numbers: 0 root, 1 add-cloud, 2 a folder of a place).
        /// </summary>
        protected abstract Page CreatePage(int page);

        /// <summary>
        /// Starts the pane: its requests show their page in the selected tab from now on, the
        /// tabs' frames are made, and the tabs are stored as the host's UI thread ends.
        /// </summary>
        protected void Start<TContext>(FilePaneViewModelCore<TContext> pane, Action makeFrames, Func<bool> hasTabs, Action storeTabs)
            where TContext : WpfFileRootContextBase
        {
            pane.NavigationRequested += (sender, e) => CurrentFrame?.Navigate(CreatePage((int)pane.CurrentPage));
            makeFrames();
            Dispatcher.ShutdownStarted += (sender, e) =>
            {
                if (hasTabs())
                    storeTabs();
            };
        }
    }
}
