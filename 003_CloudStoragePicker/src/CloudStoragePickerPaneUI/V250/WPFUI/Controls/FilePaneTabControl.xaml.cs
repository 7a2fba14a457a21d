/*
 * Code-behind for a tab control that holds the file pane's tabs and their scrollable header strip.
 * Header scrolling moves the strip by one average tab width, from the arrow buttons or from timers
 * started while a drag hovers over them. Dragging over a tab header selects that tab after a short
 * delay. Drops on a header are forwarded to a drag-drop helper built for the folder shown in that
 * tab's frame. Selection changes go to the FilePaneTabControlViewModel set by InitDataContext,
 * which must run before any member that reads DataContext.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Automation.Peers;
using System.Collections.Generic;
using Path = System.IO.Path;
using System.Windows.Threading;
using System.Linq;
using CloudStoragePickerPaneUI.V250.WPFUI.ViewModel.FilePane;
using CloudStoragePickerPaneUI.V250.WPFUI.Model;
using CloudStoragePickerPaneUI.V250.WPFUI.View.FilePane;
using CloudStoragePickerPaneUI.V250.WPFUI.Controls.FilePaneCloudControls;

namespace CloudStoragePickerPaneUI.V250.WPFUI.Controls
{
    public partial class AutomationPeerTabControl : TabControl
    {
        #region Statement.

        private const double _minWidth = 76.0;
        private const double _tabControlButtonWidth = 24.0;//button width + margin: 20+2*2=24

        /// <summary>
        /// Milliseconds a drag must hover over a tab before that tab is selected.
        /// </summary>
        private const double _dragOverTimeForSelect = 300.0;
        /// <summary>
        /// Interval in milliseconds between scroll steps while a drag hovers over an arrow button.
        /// </summary>
        private const double _dragOverTimeForMove = 600.0;
        /// <summary>
        /// Shared by all drag handlers; each DragEnter replaces it, and DragLeave stops whichever
        /// timer is current.
        /// </summary>
        private DispatcherTimer _dragOverDt;
        /// <summary>
        /// Names of the template buttons handed to the automation peer.
        /// </summary>
        private readonly string[] CustomButtonNames = new string[] { "moveLeftTabButton", "addNewTabButton", "moveRightTabButton", "addNewTabInternalButton" };

        #endregion Statement.

        #region Constructor.

        public AutomationPeerTabControl()
        {
            InitializeComponent();
        }

        public void InitDataContext(FilePaneViewModel filePaneViewModel)
        {
            this.DataContext = new FilePaneTabControlViewModel(this, filePaneViewModel);
        }

        #endregion Constructor.

        #region Properties

        public double TabItemMinWidth { get { return _minWidth; } }
        public double TabControlButtonWidth { get { return _tabControlButtonWidth; } }
        /// <summary>
        /// Throws if called before InitDataContext, because DataContext would not be the expected
        /// view model.
        /// </summary>
        public Frame FilePaneFrame { get { return (DataContext as FilePaneTabControlViewModel).CurrentFrame; } }

        //for unit test
        public int SelectedTabIndex
        {
            get
            {
                return filePaneTab.SelectedIndex;
            }
            set
            {
                // Out-of-range or negative values are ignored rather than raising an error.
                if (filePaneTab.HasItems && value >= 0 && value < filePaneTab.Items.Count)
                {
                    filePaneTab.SelectedIndex = value;
                }
            }
        }

        #endregion Properties

        #region Util function.

        public void SelectLastTab()
        {
            if (filePaneTab.HasItems)
            {
                filePaneTab.SelectedIndex = filePaneTab.Items.Count - 1;
            }
        }

        public void ScrollViewerMoveLeft()
        {
            if (filePaneTab.HasItems)
            {
                // Both scroll methods depend on the template names TabControlScrollViewer and
                // filePaneTabTabPanel; if either is missing they do nothing.
                ScrollViewer tabControlScrollViewer = VisualTreeHelperUtils.FindVisualChild<ScrollViewer>(filePaneTab, (o) =>
                {
                    return o.Name == "TabControlScrollViewer";
                });
                if (tabControlScrollViewer != null)
                {
                    TabPanel tabPanel = tabControlScrollViewer.Content as TabPanel;
                    if (tabPanel != null && tabPanel.Name == "filePaneTabTabPanel")
                    {
                        // One step is the average tab width, e.g. a 400-pixel panel with 5 tabs
                        // scrolls by 80 pixels.
                        var delta = tabPanel.ActualWidth / tabPanel.Children.Count;
                        tabControlScrollViewer.ScrollToHorizontalOffset(tabControlScrollViewer.HorizontalOffset - delta);
                    }
                }
            }
        }

        public void ScrollViewerMoveRight()
        {
            if (filePaneTab.HasItems)
            {
                ScrollViewer tabControlScrollViewer = VisualTreeHelperUtils.FindVisualChild<ScrollViewer>(filePaneTab, (o) =>
                {
                    return o.Name == "TabControlScrollViewer";
                });
                if (tabControlScrollViewer != null)
                {
                    TabPanel tabPanel = tabControlScrollViewer.Content as TabPanel;
                    if (tabPanel != null && tabPanel.Name == "filePaneTabTabPanel")
                    {
                        var delta = tabPanel.ActualWidth / tabPanel.Children.Count;
                        tabControlScrollViewer.ScrollToHorizontalOffset(tabControlScrollViewer.HorizontalOffset + delta);
                    }
                }
            }
        }

        private void MoveLeftTabButton_Click(object sender, RoutedEventArgs e)
        {
            ScrollViewerMoveLeft();
        }

        private void MoveRightTabButton_Click(object sender, RoutedEventArgs e)
        {
            ScrollViewerMoveRight();
        }

        #endregion Util function.

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            List<string> buttonList = new List<string>(CustomButtonNames);
            // The peer gets its own list copy of the button names.
            return new PaneTabControlAutomationPeer(this, buttonList);
        }

        #region Field

        /// <summary>
        /// Drop helper and target folder for the tab under the drag; set on DragEnter and read by
        /// DragOver and Drop.
        /// </summary>
        private CloudDragDropListBoxHelper _cloudDragDropListBoxHelper = null;
        private WpfCloudEntry _targetEntry = null;

        #endregion Field

        #region CallBack function for drag and drop evevt.

        private void FilePaneTabItem_DragEnter(object sender, DragEventArgs e)
        {
            // Cleared first so state from a previously hovered tab never applies to this one.
            _cloudDragDropListBoxHelper = null;
            _targetEntry = null;
            Grid grid = sender as Grid;
            if (grid == null)
            {
                return;
            }
            WpfTabItem tabItem = grid.DataContext as WpfTabItem;
            if (tabItem == null)
            {
                return;
            }
            Frame frame = (DataContext as FilePaneTabControlViewModel).GetFrameFromTabItem(tabItem) as Frame;
            if (frame != null)
            {
                FilePaneCloudView view = frame.NavigationService.Content as FilePaneCloudView;
                if (view != null)
                {
                    IFilePaneCloudViewModel viewModel = view.DataContext as IFilePaneCloudViewModel;
                    if (viewModel != null)
                    {
                        _cloudDragDropListBoxHelper = new CloudDragDropListBoxHelper(viewModel, view);
                        // The drop target is the folder bound to the tab's file list; if that is
                        // not a WpfCloudFolder it stays null and drops are refused.
                        _targetEntry = view.filesSortListBox.DataContext as WpfCloudFolder;
                    }
                }
            }
            // Tab selection is delayed even when no drop helper could be built, so hovering still
            // switches tabs.
            _dragOverDt = new DispatcherTimer();
            _dragOverDt.Interval = TimeSpan.FromMilliseconds(_dragOverTimeForSelect);
            _dragOverDt.Tick += new EventHandler(delegate (object sender1, EventArgs e1)
            {
                filePaneTab.SelectedItem = tabItem;
                ((DispatcherTimer)sender1).Stop();
            });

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
            if (_cloudDragDropListBoxHelper != null && _targetEntry != null)
            {
                _cloudDragDropListBoxHelper.SetDragOverEffects(_targetEntry, e);
            }
            else
            {
                // Without a helper and target folder the header reports that it accepts no drop.
                e.Effects = DragDropEffects.None;
            }
            e.Handled = true;
        }

        private void All_DragLeave(object sender, DragEventArgs e)
        {
            if (_dragOverDt != null)
            {
                // Cancels a pending tab selection or repeating scroll when the drag leaves.
                _dragOverDt.Stop();
            }
            e.Handled = true;
        }

        private void LeftButton_DragEnter(object sender, DragEventArgs e)
        {
            // Arrow buttons only scroll; they never accept a drop.
            e.Effects = DragDropEffects.None;
            _dragOverDt = new DispatcherTimer();
            _dragOverDt.Interval = TimeSpan.FromMilliseconds(_dragOverTimeForMove);
            // Not stopped in its tick, so the strip keeps scrolling every interval until
            // DragLeave.
            _dragOverDt.Tick += new EventHandler(delegate (object sender1, EventArgs e1)
            {
                ScrollViewerMoveLeft();
            });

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
            _dragOverDt.Tick += new EventHandler(delegate (object sender1, EventArgs e1)
            {
                ScrollViewerMoveRight();
            });

            _dragOverDt.Start();
            e.Handled = true;
        }

        #endregion CallBack function for drag and drop evevt.

        #region CallBack function for update tabcontrol.

        private void FilePaneTab_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged bubbles, so selection changes from nested selectors inside tab
            // content are filtered out here.
            if (e.OriginalSource == sender)
            {
                (DataContext as FilePaneTabControlViewModel).SelectedTabItemChanged(e.AddedItems == null || e.AddedItems.Count == 0 ? null : e.AddedItems[0] as WpfTabItem,
                    e.RemovedItems == null || e.RemovedItems.Count == 0 ? null : e.RemovedItems[0] as WpfTabItem);
                e.Handled = true;
            }
        }

        private void FilePaneTab_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Re-measures the header panel with the new size, then scrolls so the selected header
            // stays visible.
            MeasureTabPanel(sender, e);
            BringSelectedItemIntoView();
        }

        private void MeasureTabPanel(object sender, SizeChangedEventArgs e)
        {
            TabControl tabControl = sender as TabControl;

            if (tabControl != null)
            {
                TabPanel tabPanel = VisualTreeHelperUtils.FindVisualChild<TabPanel>(tabControl, null);
                if (tabPanel != null)
                {
                    tabPanel.Measure(e.NewSize);
                }
            }
            BringSelectedItemIntoView();
        }

        private void BringSelectedItemIntoView()
        {
            if (filePaneTab.HasItems && filePaneTab.SelectedItem != null)
            {
                var index = filePaneTab.SelectedIndex;

                var tabPanel = VisualTreeHelperUtils.FindVisualChild<TabPanel>(filePaneTab, o => o.Name == "filePaneTabTabPanel");
                if (tabPanel != null)
                {
                    (tabPanel.Children[index] as TabItem).BringIntoView();
                }
            }
        }

        #endregion CallBack function for update tabcontrol.
    }
}
