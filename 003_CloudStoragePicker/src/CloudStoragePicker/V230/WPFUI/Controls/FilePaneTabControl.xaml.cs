using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using CloudStoragePicker.V230.WPFUI.Model;
using CloudStoragePicker.V230.WPFUI.ViewModel;

namespace CloudStoragePicker.V230.WPFUI.Controls
{
    /// <summary>
    /// The file pane's tab strip: one tab per WpfTabItem of the pane, the selected tab's frame
    /// below it; the strip scrolls left and right by a tab.
    /// </summary>
    public partial class FilePaneTabControl : TabControl
    {
        public FilePaneTabControl()
        {
            InitializeComponent();
        }

        public void InitDataContext(FilePaneViewModel filePaneViewModel)
        {
            DataContext = new FilePaneTabControlViewModel(this, filePaneViewModel);
        }

        /// <summary>
        /// The selected tab's frame, where the pane's pages are shown.
        /// </summary>
        public Frame FilePaneFrame
        {
            get { return ((FilePaneTabControlViewModel)DataContext).CurrentFrame; }
        }

        public int SelectedTabIndex
        {
            get { return SelectedIndex; }
            set
            {
                // Out-of-range values are ignored.
                if (value >= 0 && value < Items.Count)
                    SelectedIndex = value;
            }
        }

        public void SelectLastTab()
        {
            if (HasItems)
                SelectedIndex = Items.Count - 1;
        }

        public void ScrollViewerMoveLeft()
        {
            ScrollTabs(-1);
        }

        public void ScrollViewerMoveRight()
        {
            ScrollTabs(1);
        }

        /// <summary>
        /// Scrolls the strip by the average tab width.
        /// </summary>
        private void ScrollTabs(int direction)
        {
            var scrollViewer = this.FindVisualChild<ScrollViewer>(o => o.Name == "TabControlScrollViewer");
            var tabPanel = scrollViewer == null ? null : scrollViewer.Content as TabPanel;
            if (tabPanel != null && tabPanel.Children.Count > 0)
                scrollViewer.ScrollToHorizontalOffset(scrollViewer.HorizontalOffset + direction * tabPanel.ActualWidth / tabPanel.Children.Count);
        }

        private void FilePaneTab_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selection changes of lists inside the pages bubble up here; only the strip's count.
            if (e.OriginalSource != this)
                return;
            ((FilePaneTabControlViewModel)DataContext).SelectedTabItemChanged(
                e.AddedItems.Count == 0 ? null : e.AddedItems[0] as WpfTabItem,
                e.RemovedItems.Count == 0 ? null : e.RemovedItems[0] as WpfTabItem);
            e.Handled = true;
        }
    }
}
