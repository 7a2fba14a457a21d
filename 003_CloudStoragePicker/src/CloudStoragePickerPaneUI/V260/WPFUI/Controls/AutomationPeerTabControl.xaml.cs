/*
 * Runs the file pane's tab strip and stores the selected tab index through its
 * FilePaneTabControlViewModel. InitDataContext must run first, because the properties and event
 * handlers cast DataContext to that type. Drag-and-drop uses one shared DispatcherTimer. Hovering
 * over a tab selects it after 300 ms, and drops on it go to a CloudDragDropListBoxHelper aimed at
 * the folder shown in that tab. Hovering over the left or right button scrolls the strip every 600
 * ms until the drag leaves. A custom automation peer is built with the names of the strip's
 * buttons.
 */
using WpfTabItem = CloudStoragePickerPaneUI.V250.WPFUI.Model.WpfTabItem;
using VisualTreeHelperUtils = CloudStoragePicker.VisualTreeHelperUtils;
using CloudStoragePickerPaneUI.V260.WPFUI.ViewModel.FilePane;
using CloudStoragePickerPaneUI.V260.WPFUI.Model;
using CloudStoragePickerPaneUI.V260.WPFUI.Controls.FilePaneCloudControls;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using System.Collections.Generic;


namespace CloudStoragePickerPaneUI.V260.WPFUI.Controls
{
    /// <summary>
    /// FilePaneTabControl.xaml 的交互逻辑
    /// </summary>
    public partial class AutomationPeerTabControl : TabControl
    {
        /// <summary>
        /// Exposed through TabItemMinWidth, presumably for bindings in the XAML.
        /// </summary>
        private const double _minWidth = 76D;
        private const double _tabControlButtonWidth = 24D;

        /// <summary>
        /// Shared by tab hover selection and button hover scrolling; each DragEnter replaces it,
        /// and All_DragLeave stops the current one.
        /// </summary>
        DispatcherTimer _dragOverDt;

        private const double _dragOverTimeForSelect = 300D;
        private const double _dragOverTimeForMove = 600D;

        private CloudDragDropListBoxHelper _cloudDragDropListBoxHelper;
        private WpfCloudEntry _targetEntry;

        public AutomationPeerTabControl()
        {
            InitializeComponent();
        }

        public void InitDataContext(FilePaneViewModel filePaneViewModel)
        {
            this.DataContext = new FilePaneTabControlViewModel(this, filePaneViewModel);
        }

        public double TabItemMinWidth
        {
            get { return _minWidth; }
        }

        public double TabControlButtonWidth
        {
            get { return _tabControlButtonWidth; }
        }

        public Frame FilePaneFrame
        {
            get { return ((FilePaneTabControlViewModel)this.DataContext).CurrentFrame; }
        }

        public int SelectedTabIndex
        {
            get { return filePaneTab.SelectedIndex; }
            // Values outside 0..Count−1, or any value when there are no tabs, are ignored.
            set
            {
                if (filePaneTab.HasItems)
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
            if (filePaneTab.HasItems)
            {
                filePaneTab.SelectedIndex = filePaneTab.Items.Count - 1;
            }
        }

        /// <summary>
        /// Scrolls left by the average tab width, the panel width divided by the tab count. For
        /// example, a 400 px panel holding 5 tabs moves 80 px per call.
        /// </summary>
        public void ScrollViewerMoveLeft()
        {
            if (filePaneTab.HasItems)
            {
                // Scrolling only happens when both the named scroll viewer and the named tab panel
                // are found in the template.
                var scrollViewer = VisualTreeHelperUtils.FindVisualChild<ScrollViewer>(filePaneTab, o => o.Name == "TabControlScrollViewer");
                if (scrollViewer != null)
                {
                    var tabPanel = scrollViewer.Content as TabPanel;
                    if (tabPanel != null && tabPanel.Name == "filePaneTabTabPanel")
                    {
                        var width = tabPanel.ActualWidth / tabPanel.Children.Count;
                        scrollViewer.ScrollToHorizontalOffset(scrollViewer.HorizontalOffset - width);
                    }
                }
            }
        }

        public void ScrollViewerMoveRight()
        {
            if (filePaneTab.HasItems)
            {
                var scrollViewer = VisualTreeHelperUtils.FindVisualChild<ScrollViewer>(filePaneTab, o => o.Name == "TabControlScrollViewer");
                if (scrollViewer != null)
                {
                    var tabPanel = scrollViewer.Content as TabPanel;
                    if (tabPanel != null && tabPanel.Name == "filePaneTabTabPanel")
                    {
                        var width = tabPanel.ActualWidth / tabPanel.Children.Count;
                        scrollViewer.ScrollToHorizontalOffset(scrollViewer.HorizontalOffset + width);
                    }
                }
            }
        }

        /// <summary>
        /// Template button names passed to PaneTabControlAutomationPeer; a new list is built each
        /// time a peer is created.
        /// </summary>
        private readonly string[] CustomButtonNames = { "moveLeftTabButton", "addNewTabButton", "moveRightTabButton", "addNewTabInternalButton" };

        protected override System.Windows.Automation.Peers.AutomationPeer OnCreateAutomationPeer()
        {
            List<string> customButtonNames = new List<string>(CustomButtonNames);
            
            // 在这里重写OnCreateAutomationPeer方法
            return new PaneTabControlAutomationPeer(this, customButtonNames);
        }

        #region event

        private void FilePaneTabItem_DragEnter(object sender, DragEventArgs e)
        {
            // Reset on every entry, so Drop and DragOver work only with the tab most recently
            // entered.
            _cloudDragDropListBoxHelper = null;
            _targetEntry = null;
            var gridOwner = sender as Grid;
            if (gridOwner == null)
                return;
            var tabItem = gridOwner.DataContext as WpfTabItem;
            if (tabItem == null)
                return;
            // The drop target is the folder bound to the list box in the tab's FilePaneCloudView.
            // If the tab's frame holds another page, none is set and drops are refused.
            Frame frame = ((FilePaneTabControlViewModel)this.DataContext).GetFrameFromTabItem(tabItem);
            if (frame != null)
            {
                var filePaneCloudView = frame.NavigationService.Content as CloudStoragePickerPaneUI.V260.WPFUI.View.FilePane.FilePaneCloudView;
                if (filePaneCloudView != null)
                {
                    var filePaneCloudViewModel = filePaneCloudView.DataContext as IFilePaneCloudViewModel;
                    if (filePaneCloudViewModel != null)
                    {
                        var controller = new CloudDragDropListBoxHelper(filePaneCloudViewModel, filePaneCloudView);
                        _cloudDragDropListBoxHelper = controller;
                        _targetEntry = filePaneCloudView.filesSortListBox.DataContext as WpfCloudFolder;
                    }
                }
            }
            // The tab is selected after 300 ms of hovering; the tick handler stops the timer, so
            // it fires only once.
            _dragOverDt = new DispatcherTimer() { Interval = System.TimeSpan.FromMilliseconds(_dragOverTimeForSelect) };
            _dragOverDt.Tick += (sender1, e1) =>
            {
                filePaneTab.SelectedItem = tabItem;
                ((DispatcherTimer)sender1).Stop();
            };
            _dragOverDt.Start();
            e.Handled = true;
        }

        private void FilePaneTabItem_Drop(object sender, DragEventArgs e)
        {
            if (_cloudDragDropListBoxHelper != null && _targetEntry != null)
            {
                _cloudDragDropListBoxHelper.HandleDrop(_targetEntry, e);
            }
            e.Handled = true;
        }

        private void FilePaneTabItem_DragOver(object sender, DragEventArgs e)
        {
            if (this._cloudDragDropListBoxHelper != null && _targetEntry != null)
            {
                this._cloudDragDropListBoxHelper.SetDragOverEffects(_targetEntry, e);
            }
            else
            {
                // With no target folder the drop is refused.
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
            e.Effects = DragDropEffects.None;
            // The timer is not stopped in its tick handler, so it scrolls one tab width every 600
            // ms until DragLeave.
            _dragOverDt = new DispatcherTimer() { Interval = System.TimeSpan.FromMilliseconds(_dragOverTimeForMove) };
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
            _dragOverDt = new DispatcherTimer() { Interval = System.TimeSpan.FromMilliseconds(_dragOverTimeForMove) };
            _dragOverDt.Tick += (sender1, e1) =>
            {
                ScrollViewerMoveRight();
            };
            _dragOverDt.Start();
            e.Handled = true;
        }

        private void FilePaneTab_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged bubbles, so this check skips events raised by selectors nested
            // inside the tab content.
            if (e.OriginalSource == sender)
            {
                ((FilePaneTabControlViewModel)this.DataContext).SelectedTabItemChanged(e.AddedItems == null || e.AddedItems.Count == 0 ? null : e.AddedItems[0] as WpfTabItem,
                                     e.RemovedItems == null || e.RemovedItems.Count == 0 ? null : e.RemovedItems[0] as WpfTabItem);
                ((FilePaneTabControlViewModel)this.DataContext).SetFilePaneActive();
                e.Handled = true;
            }
        }

        private void FilePaneTab_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // MeasureTabPanel also calls BringSelectedItemIntoView, so that runs twice per size
            // change.
            MeasureTabPanel(sender, e);
            BringSelectedItemIntoView();
        }

        private void MeasureTabPanel(object sender, SizeChangedEventArgs e)
        {
            var tabControl = sender as TabControl;
            if (tabControl != null)
            {
                var tabPanel = VisualTreeHelperUtils.FindVisualChild<TabPanel>(tabControl, null);
                if (tabPanel != null)
                {
                    // Measures the panel against the control's new size before the selected tab is
                    // brought into view.
                    tabPanel.Measure(e.NewSize);
                }
            }
            BringSelectedItemIntoView();
        }

        /// <summary>
        /// Uses SelectedIndex as an index into the panel's children, relying on those children
        /// being in item order. The tab's BringIntoView lets the tab strip's scroll viewer reveal
        /// it.
        /// </summary>
        private void BringSelectedItemIntoView()
        {
            if (filePaneTab.HasItems)
            {
                if (filePaneTab.SelectedItem != null)
                {
                    var index = filePaneTab.SelectedIndex;
                    var tabPanel = VisualTreeHelperUtils.FindVisualChild<TabPanel>(filePaneTab, o => o.Name == "filePaneTabTabPanel");
                    if (tabPanel != null)
                    {
                        (tabPanel.Children[index] as TabItem).BringIntoView();
                    }
                }
            }
        }
        #endregion
    }
}
