/*
 * Code-behind for a strip of file pane tabs whose view model, created in InitDataContext, owns
 * each tab's Frame and receives selection changes. Several members cast DataContext to that view
 * model, so InitDataContext has to run before they are used. Dragging over a tab starts a one-shot
 * timer that selects that tab after 300 ms. Drag-over effects and drops on that tab go to a helper
 * built for the folder shown in the tab's FilePaneCloudView. Hovering a scroll button starts a
 * repeating timer that scrolls by one average tab width every 600 ms. Size changes re-measure the
 * tab panel and bring the selected tab into view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;

using CloudStoragePicker.V240.WPFUI.Controls.FilePaneCloudControls;
using CloudStoragePicker.V240.WPFUI.Model;
using CloudStoragePicker.V240.WPFUI.View.FilePane;
using CloudStoragePicker.V240.WPFUI.ViewModel.FilePane;
using PaneTabControlAutomationPeer = CloudStoragePickerPaneUI.V250.WPFUI.Controls.PaneTabControlAutomationPeer;

namespace CloudStoragePicker.V240.WPFUI.Controls
{
	/// <summary>
	/// FilePaneTabControl.xaml 的交互逻辑
	/// </summary>
	public partial class AutomationPeerTabControl : TabControl
	{
	    /// <summary>
	    /// Handed to PaneTabControlAutomationPeer each time the peer is created.
	    /// </summary>
	    readonly string[] CustomButtonNames = new[]
	    {
	        "moveLeftTabButton", "addNewTabButton", "moveRightTabButton", "addNewTabInternalButton"
	    };

	    /// <summary>
	    /// One timer is shared by every drag-enter handler; each DragEnter replaces it, and
	    /// All_DragLeave stops whichever one is current.
	    /// </summary>
	    private DispatcherTimer _dragOverDt;
	    /// <summary>
	    /// These two fields are cleared on every tab DragEnter and set only when that tab shows a
	    /// cloud folder view; DragOver and Drop act only when both are non-null.
	    /// </summary>
	    private CloudDragDropListBoxHelper _cloudDragDropListBoxHelper = null;
	    private WpfCloudEntry _targetEntry = null;

	    /// <summary>
	    /// These values match the constants used by FilePaneTabPanel for its layout.
	    /// </summary>
	    private const double _minWidth = 76D;
	    private const double _tabControlButtonWidth = 24D;
		/// <summary>
		/// Hover delays in milliseconds: 300 before a hovered tab is selected, 600 between scroll
		/// steps over the arrow buttons.
		/// </summary>
		private const double _dragOverTimeForSelect = 300D;
        private const double _dragOverTimeForMove = 600D;
        #region Public Methods
        public AutomationPeerTabControl()
		{
			InitializeComponent();
		}

        public void InitDataContext(FilePaneViewModel filePaneViewModel)
        {
            DataContext = new FilePaneTabControlViewModel(this, filePaneViewModel);
        }

        public double TabItemMinWidth
        {
            get { return _minWidth; }
        }

        public double TabControlButtonWidth
        {
            get { return _tabControlButtonWidth; }
        }

        /// <summary>
        /// Requires InitDataContext to have run; otherwise the cast or the member access throws.
        /// </summary>
        public Frame FilePaneFrame
        {
            get
            {
                return ((FilePaneTabControlViewModel)DataContext).CurrentFrame;
            }
        }

        public int SelectedTabIndex
        {
            get { return this.filePaneTab.SelectedIndex; }
            // An empty tab list or an out-of-range index is ignored, and the current selection
            // stays as it is.
            set
            {
                if (this.filePaneTab.HasItems)
                {
                    if (value >= 0 && value < filePaneTab.Items.Count)
                    {
                        filePaneTab.SelectedIndex = value;
                    }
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
                // The scroll viewer and the panel are found by their template names; if either is
                // missing, nothing scrolls.
                var scrollViewer = VisualTreeHelperUtils.FindVisualChild<ScrollViewer>(this.filePaneTab, o =>
                {
                    return o.Name == "TabControlScrollViewer";
                });
                if (scrollViewer == null) return;

                var filePaneTabPanel = scrollViewer.Content as TabPanel;
                if (filePaneTabPanel == null || filePaneTabPanel.Name != "filePaneTabTabPanel") return;

                // The step is the average tab width: for example, 5 tabs in a 400-wide panel
                // scroll by 80.
                var offSet = filePaneTabPanel.ActualWidth / filePaneTabPanel.Children.Count;
                scrollViewer.ScrollToHorizontalOffset(scrollViewer.HorizontalOffset - offSet);
            }
        }

        public void ScrollViewerMoveRight()
        {
            if (this.filePaneTab.HasItems)
            {
                var scrollViewer = VisualTreeHelperUtils.FindVisualChild<ScrollViewer>(this.filePaneTab, o =>
                {
                    return o.Name == "TabControlScrollViewer";
                });
                if (scrollViewer == null) return;

                var filePaneTabPanel = scrollViewer.Content as TabPanel;
                if (filePaneTabPanel == null || filePaneTabPanel.Name != "filePaneTabTabPanel") return;
                var offSet = filePaneTabPanel.ActualWidth / filePaneTabPanel.Children.Count;
                scrollViewer.ScrollToHorizontalOffset(scrollViewer.HorizontalOffset + offSet);
            }
        }
        #endregion

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            var peers = new List<string>(CustomButtonNames);
            return new PaneTabControlAutomationPeer(this, peers);
        }

        private void FilePaneTabItem_DragEnter(object sender, DragEventArgs e)
        {
            #region Init
            // Stale state from the previously hovered tab is cleared first, so a tab without a
            // cloud view never reuses the previous tab's drop target.
            _cloudDragDropListBoxHelper = null;
            _targetEntry = null;
            var grid = sender as Grid;
            // On an early return the event is left unhandled.
            if (grid == null)
            {
                return;
            }

            var expectTabItem = grid.DataContext as WpfTabItem;
            if (expectTabItem == null)
            {
                return;
            }

            var frame = ((FilePaneTabControlViewModel)DataContext).GetFrameFromTabItem(expectTabItem);

            if (frame != null)
            {
                var filePaneCloudView = frame.NavigationService.Content as FilePaneCloudView;
                if (filePaneCloudView != null)
                {
                    var filePaneViewModel = filePaneCloudView.DataContext as IFilePaneCloudViewModel;
                    if (filePaneViewModel != null)
                    {
                        _cloudDragDropListBoxHelper = new CloudDragDropListBoxHelper(filePaneViewModel, filePaneCloudView);
                        // The target is the folder bound to the tab's file list, so dropping on
                        // the tab header drops into that tab's current folder.
                        _targetEntry = filePaneCloudView.filesSortListBox.DataContext as WpfCloudFolder;
                    }
                }
            }

            _dragOverDt = new DispatcherTimer();
            _dragOverDt.Interval = TimeSpan.FromMilliseconds(_dragOverTimeForSelect);
            // The tick stops its own timer, so the tab is selected once; leaving before 300 ms
            // stops the timer through All_DragLeave.
            _dragOverDt.Tick += (sender1, e1) =>
            {
                filePaneTab.SelectedItem = expectTabItem;
                ((DispatcherTimer)sender1).Stop();
            };
            _dragOverDt.Start();
            #endregion

            e.Handled = true;
        }

        private void FilePaneTabItem_Drop(object sender, DragEventArgs e)
        {
            #region Logic
            if (_cloudDragDropListBoxHelper != null && _targetEntry != null)
            {
                _cloudDragDropListBoxHelper.HandleDrop(_targetEntry, e);
            }
            #endregion

            // The event is marked handled even when there is no helper and nothing was dropped.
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
                // A tab whose content is not a cloud folder view shows no drop effect.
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
            // The arrow buttons are never drop targets, only hover areas for scrolling.
            e.Effects = DragDropEffects.None;

            _dragOverDt = new DispatcherTimer();
            _dragOverDt.Interval = TimeSpan.FromMilliseconds(_dragOverTimeForMove);
            // The tick does not stop the timer, so scrolling repeats every 600 ms until DragLeave
            // stops it.
            _dragOverDt.Tick += (sender1, e1) =>
            {
                ScrollViewerMoveLeft();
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
            _dragOverDt.Interval = TimeSpan.FromMilliseconds(_dragOverTimeForMove);
            _dragOverDt.Tick += (sender1, e1) =>
            {
                ScrollViewerMoveRight();
            };
            _dragOverDt.Start();

            e.Handled = true;
        }

        private void FilePaneTab_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // SelectionChanged also bubbles up from selectors nested inside the tab content; only
            // events raised by the control this handler is attached to are forwarded.
            if (e.OriginalSource == sender)
            {
                ((FilePaneTabControlViewModel)DataContext).SelectedTabItemChanged(
                    e.AddedItems == null || e.AddedItems.Count == 0 ? null : e.AddedItems[0] as WpfTabItem,
                    e.RemovedItems == null || e.RemovedItems.Count == 0 ? null : e.RemovedItems[0] as WpfTabItem);
                e.Handled = true;
            }
        }

	    private void FilePaneTab_SizeChanged(object sender, SizeChangedEventArgs e)
	    {
            //when tab control width changes, TabPanel needs to check if it is going to overflow
	        MeasureTabPanel(sender, e);
           BringSelectedItemIntoView();
	    }

	    private void MeasureTabPanel(object sender, SizeChangedEventArgs e)
	    {
            var tabControl = sender as TabControl;
            if (tabControl != null)
            {
                // The first TabPanel found is measured against the new control size, with no name
                // filter.
                var tabPanel = VisualTreeHelperUtils.FindVisualChild<TabPanel>(tabControl, null);
                if (tabPanel != null)
                {
                    tabPanel.Measure(e.NewSize);
                }
            }
            BringSelectedItemIntoView();
        }

        private void BringSelectedItemIntoView()
        {
            if (this.filePaneTab.HasItems && this.filePaneTab.SelectedItem != null)
            {
                var index = this.filePaneTab.SelectedIndex;
                var tabPanel = VisualTreeHelperUtils.FindVisualChild<TabPanel>(this.filePaneTab, o =>
                {
                    return o.Name == "filePaneTabTabPanel";
                });
                if (tabPanel != null)
                {
                    // This relies on the panel holding one child per item in item order, so
                    // SelectedIndex also indexes the children.
                    var tabItem = tabPanel.Children[index] as TabItem;
                    tabItem.BringIntoView();
                }
            }
        }
    }
}
