/*
 * Code-behind for the file-pane tab strip. InitDataContext must run first, because the frame
 * lookup, selection handling and drag handlers all cast DataContext to the tab view model. The
 * arrow buttons scroll the strip by one average tab width. During drag and drop, hovering on a tab
 * for 300 ms selects it, and a drop is passed to a helper built for that tab's cloud view.
 * Hovering on an arrow button scrolls the strip every 600 ms until the drag leaves. DragEnter
 * builds the shared timer, helper and target fields, and the later DragOver, Drop and DragLeave
 * events read them.
 */
namespace CloudStoragePicker.V220.WPFUI.Controls
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Threading;
    using CloudStoragePicker.V220.WPFUI.Controls.FilePaneCloudControls;
    using CloudStoragePicker.V220.WPFUI.Model;
    using CloudStoragePicker.V220.WPFUI.View;
    using CloudStoragePicker.V220.WPFUI.ViewModel;
    using Microsoft.Win32;

    /// <summary>
    /// Interaction logic for FilePaneTabControl.xaml
    /// </summary>
    public partial class FilePaneTabControl : TabControl
    {
        /// <summary>
        /// Same 76 px minimum and 24 px button width that FilePaneTabPanel uses for its layout,
        /// exposed through the properties below.
        /// </summary>
        private const double _minWidth = 76;
        private const double _tabControlButtonWidth = 24;

        /// <summary>
        /// Delay before a tab under the drag is selected. The arrow-button timer fires every 600 ms
        /// instead.
        /// </summary>
        private const double _dragOverTimeForSelect = 300.0; //ms
        private const double _dragOverTimeForMove = 600.0; // ms

        /// <summary>
        /// One timer shared by tab hover and arrow-button hover, so All_DragLeave stops whichever
        /// was started last.
        /// </summary>
        private DispatcherTimer _dragOverDt = null;

        /// <summary>
        /// Stays null when the tab under the drag does not show a FilePaneCloudView; DragOver then
        /// refuses the drop and Drop ignores it.
        /// </summary>
        private CloudDragDropListBoxHelper _cloudDragDropListBoxHelper = null;

        private WpfCloudEntry _targetEntry = null;

        public FilePaneTabControl()
        {
            this.InitializeComponent();
        }

        public void InitDataContext(FilePaneViewModel filePaneViewModel)
        {
            this.DataContext = new FilePaneTabControlViewModel(this, filePaneViewModel);
        }

        public double TabItemMinWidth => _minWidth;

        public double TabControlButtonWidth => _tabControlButtonWidth;

        /// <summary>
        /// Requires InitDataContext to have run; otherwise the cast or the member access fails.
        /// </summary>
        public Frame FilePaneFrame => ((FilePaneTabControlViewModel)(this.DataContext)).CurrentFrame;

        public int SelectedTabIndex
        {
            get => this.filePaneTab.SelectedIndex;
            set
            {
                // Values out of range are ignored silently; for example, 3 with three tabs leaves
                // the selection unchanged.
                if (this.filePaneTab.HasItems && (0 <= value && value < this.filePaneTab.Items.Count))
                {
                    this.filePaneTab.SelectedIndex = value;
                }
            }
        }

        public void SelectLastTab()
        {
            if (this.filePaneTab.HasItems)
            {
                this.filePaneTab.SelectedIndex = this.filePaneTab.Items.Count - 1;
            }
        }

        public void ScrollViewerMoveLeft()
        {
            if (this.filePaneTab.HasItems)
            {
                // Both the template names of the ScrollViewer and the panel must match, or the
                // call does nothing.
                var scrollView = VisualTreeHelperUtils.FindVisualChild<ScrollViewer>(this.filePaneTab, (o) => o.Name == "TabControlScrollViewer");

                if (scrollView != null)
                {
                    var tabPanel = scrollView.Content as TabPanel;
                    if (tabPanel != null && tabPanel.Name == "filePaneTabTabPanel")
                    {
                        // The step is the average tab width; for example, a 400 px panel holding 5
                        // tabs scrolls 80 px.
                        double scrollTo = tabPanel.ActualWidth / tabPanel.Children.Count;
                        scrollView.ScrollToHorizontalOffset(scrollView.HorizontalOffset - scrollTo);
                    }
                }
            }
        }

        public void ScrollViewerMoveRight()
        {
            if (this.filePaneTab.HasItems)
            {
                var scrollView = VisualTreeHelperUtils.FindVisualChild<ScrollViewer>(this.filePaneTab, (o) => o.Name == "TabControlScrollViewer");

                if (scrollView != null)
                {
                    var tabPanel = scrollView.Content as TabPanel;
                    if (tabPanel != null && tabPanel.Name == "filePaneTabTabPanel")
                    {
                        double scrollTo = tabPanel.ActualWidth / tabPanel.Children.Count;
                        scrollView.ScrollToHorizontalOffset(scrollView.HorizontalOffset + scrollTo);
                    }
                }
            }
        }

        private void FilePaneTabItem_DragEnter(object sender, DragEventArgs e)
        {
            // Cleared first so that a helper from a previously hovered tab is never used for this
            // one.
            _cloudDragDropListBoxHelper = null;
            _targetEntry = null;

            // The sender is the header Grid, whose DataContext is the WpfTabItem it shows.
            var context = sender as Grid;
            if (context == null)
            {
                return;
            }

            var tabItem = context.DataContext as WpfTabItem;
            if (tabItem == null)
            {
                return;
            }

            Frame targetFrame = ((FilePaneTabControlViewModel)(this.DataContext)).GetFrameFromTabItem(tabItem);
            if (targetFrame != null)
            {
                // Only a frame currently showing FilePaneCloudView can accept drops; the target is
                // the folder bound to its list box.
                FilePaneCloudView targetView = targetFrame.NavigationService.Content as FilePaneCloudView;
                if (targetView != null)
                {
                    FilePaneCloudViewModel viewModel = targetView.DataContext as FilePaneCloudViewModel;
                    if (viewModel != null)
                    {
                        _cloudDragDropListBoxHelper = new CloudDragDropListBoxHelper(viewModel, targetView);
                        _targetEntry = targetView.filesSortListBox.DataContext as WpfCloudFolder;
                    }
                }
            }

            // The timer starts even for tabs that reject drops, so hovering still switches tabs.
            // Its Tick stops the timer, so the selection happens once.
            _dragOverDt = new DispatcherTimer();
            _dragOverDt.Interval = System.TimeSpan.FromMilliseconds(_dragOverTimeForSelect);

            _dragOverDt.Tick += (object sender1, System.EventArgs e1) =>
            {
                this.filePaneTab.SelectedItem = tabItem;
                ((DispatcherTimer)sender1).Stop();
            };

            _dragOverDt.Start();
            e.Handled = true;
        }

        private void FilePaneTabItem_Drop(object sender, DragEventArgs e)
        {
            if (_cloudDragDropListBoxHelper != null && _targetEntry != null)
            {
                // With no helper the drop is still marked handled, so it does not bubble to outer
                // drop targets.
                _cloudDragDropListBoxHelper.HandleDrop(_targetEntry, e);
            }

            e.Handled = true;
        }

        private void FilePaneTabItem_DragOver(object sender, DragEventArgs e)
        {
            if (_cloudDragDropListBoxHelper != null && _targetEntry != null)
            {
                _cloudDragDropListBoxHelper.SetDragOverEffects(_targetEntry, e);
            }
            else
            {
                // None gives the no-drop cursor over tabs that cannot take the data.
                e.Effects = DragDropEffects.None;
            }

            e.Handled = true;
        }

        private void All_DragLeave(object sender, DragEventArgs e)
        {
            if (_dragOverDt != null)
            {
                _dragOverDt.Stop();
            }

            e.Handled = true;
        }

        private void LeftButton_DragEnter(object sender, DragEventArgs e)
        {
            // Arrow buttons never accept data; they only scroll the strip while the drag stays
            // over them.
            e.Effects = DragDropEffects.None;

            _dragOverDt = new DispatcherTimer();
            _dragOverDt.Interval = System.TimeSpan.FromMilliseconds(_dragOverTimeForMove);

            // The Tick does not stop the timer, so the strip keeps scrolling one step every 600 ms
            // until All_DragLeave runs.
            _dragOverDt.Tick += (object sender1, System.EventArgs e1) =>
            {
                this.ScrollViewerMoveLeft();
            };

            _dragOverDt.Start();
            e.Handled = true;
        }

        private void LeftRightButton_DragOver(object sender, DragEventArgs e)
        {
            e.Effects = DragDropEffects.None;
            e.Handled = true;
        }

        private void RightButton_DragEnter(object sender, DragEventArgs e)
        {
            e.Effects = DragDropEffects.None;

            _dragOverDt = new DispatcherTimer();
            _dragOverDt.Interval = System.TimeSpan.FromMilliseconds(_dragOverTimeForMove);

            _dragOverDt.Tick += (object sender1, System.EventArgs e1) =>
            {
                this.ScrollViewerMoveRight();
            };

            _dragOverDt.Start();
            e.Handled = true;
        }

        private void FilePaneTab_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged bubbles up from selectors nested in the tab content, so only the
            // tab control's own changes are passed on. The first added and removed items are
            // passed, or null when there are none.
            if (e.OriginalSource == sender)
            {
                ((FilePaneTabControlViewModel)(this.DataContext)).SelectedTabItemChanged(
                    (e.AddedItems == null || e.AddedItems.Count == 0) ? null : e.AddedItems[0] as WpfTabItem,
                    (e.RemovedItems == null || e.RemovedItems.Count == 0) ? null : e.RemovedItems[0] as WpfTabItem);

                e.Handled = true;
            }
        }

        private void FilePaneTab_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Re-measuring the tab panel against the new size recomputes tab widths before the
            // selected tab is scrolled back into view.
            this.MeasureTabPanel(sender, e);
            this.BringSelectedItemIntoView();
        }

        private void MeasureTabPanel(object sender, SizeChangedEventArgs e)
        {
            TabControl tabControl = sender as TabControl;
            if (tabControl != null)
            {
                var tabPanel = VisualTreeHelperUtils.FindVisualChild<TabPanel>(tabControl, null);
                if (tabPanel != null)
                {
                    tabPanel.Measure(e.NewSize);
                }
            }

            this.BringSelectedItemIntoView();
        }

        private void BringSelectedItemIntoView()
        {
            if (this.filePaneTab.HasItems && this.filePaneTab.SelectedItem != null)
            {
                // Assumes the panel's children are in the same order as the items, so the selected
                // index also indexes the header.
                int selectedTabIndex = this.filePaneTab.SelectedIndex;
                var tabPanel = VisualTreeHelperUtils.FindVisualChild<TabPanel>(this.filePaneTab, (o) => o.Name == "filePaneTabTabPanel");

                if (tabPanel != null)
                {
                    (tabPanel.Children[selectedTabIndex] as TabItem).BringIntoView();
                }
            }
        }
    }
}
