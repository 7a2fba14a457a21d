/*
 * Tab strip of file panes, whose DataContext is a FilePaneTabControlViewModel. InitDataContext
 * must run before FilePaneFrame or any handler, since they cast that DataContext without checking.
 * Selection changes go to the view model. During a drag, hovering a tab builds a drop helper for
 * that tab's cloud view and selects the tab after 300 ms. Hovering a scroll button steps the strip
 * every 600 ms. Resizing remeasures the tab panel and scrolls the selected tab into view.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using CloudStoragePicker.V225.WPFUI.ViewModel;
using System.Windows.Threading;
using CloudStoragePicker.V225.WPFUI.Model;
using CloudStoragePicker.V225.WPFUI.View;
using CloudStoragePicker.V225.WPFUI.Controls.FilePaneCloudControls;

namespace CloudStoragePicker.V225.WPFUI.Controls
{
    public partial class FilePaneTabControl : TabControl
    {
        private const double _minWidth = 76.0;
        private const double _tabControlButtonWidth = 24;
        /// <summary>
        /// Hover delay in ms before a dragged-over tab is selected; this timer fires once.
        /// </summary>
        private const double _dragOverTimeForSelect = 300.0;
        /// <summary>
        /// Interval in ms between repeated scroll steps while dragging over a scroll button.
        /// </summary>
        private const double _dragOverTimeForMove = 600.0;
        /// <summary>
        /// Holds only the most recently started drag timer, which is the one All_DragLeave stops.
        /// </summary>
        private DispatcherTimer _dragOverDt = null;
        /// <summary>
        /// Set on each tab DragEnter. When the tab has no cloud view, both this and _targetEntry
        /// stay null, so DragOver shows no effect and Drop does nothing.
        /// </summary>
        private CloudDragDropListBoxHelper _cloudDragDropListBoxHelper = null;
        private WpfCloudEntry _targetEntry = null;

        public FilePaneTabControl()
        {
            InitializeComponent();
        }

        #region DataContext Init
        public void InitDataContext(FilePaneViewModel filePaneViewModel)
        {
            this.DataContext = new FilePaneTabControlViewModel(this, filePaneViewModel);
        }
        #endregion

        #region properties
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

        /// <summary>
        /// An empty tab list or an out-of-range index is ignored, and the selection stays as it
        /// was.
        /// </summary>
        public int SelectedTabIndex
        {
            get { return this.filePaneTab.SelectedIndex; }
            set
            {
                if (this.filePaneTab.HasItems && value >= 0 && value < this.filePaneTab.Items.Count)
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
        #endregion

        #region another functions
        /// <summary>
        /// Steps the strip by one average tab width, which is the panel width divided by its tab
        /// count; 5 tabs across 400 px step 80 px. It acts only when the named template scroll
        /// viewer and panel are found.
        /// </summary>
        public void ScrollViewerMoveLeft()
        {
            if (this.filePaneTab.HasItems)
            {
                ScrollViewer scr = this.filePaneTab.FindVisualChild<ScrollViewer>((ScrollViewer o) => { return o.Name == "TabControlScrollViewer"; });
                if (scr != null)
                {
                    TabPanel tabPanel = scr.Content as TabPanel;
                    if (tabPanel != null && tabPanel.Name == "filePaneTabTabPanel")
                    {
                        double itemsWidth = tabPanel.ActualWidth / tabPanel.Children.Count;
                        scr.ScrollToHorizontalOffset(scr.HorizontalOffset - itemsWidth);
                    }
                }
            }
        }
        /// <summary>
        /// Same as ScrollViewerMoveLeft, but steps one average tab width to the right.
        /// </summary>
        public void ScrollViewerMoveRight()
        {
            if (this.filePaneTab.HasItems)
            {
                ScrollViewer scr = this.filePaneTab.FindVisualChild<ScrollViewer>((ScrollViewer o) => { return o.Name == "TabControlScrollViewer"; });
                if (scr != null)
                {
                    TabPanel tabPanel = scr.Content as TabPanel;
                    if (tabPanel != null && tabPanel.Name == "filePaneTabTabPanel")
                    {
                        double itemsWidth = tabPanel.ActualWidth / tabPanel.Children.Count;
                        scr.ScrollToHorizontalOffset(scr.HorizontalOffset + itemsWidth);
                    }
                }
            }
        }

        #endregion

        #region events
        /// <summary>
        /// Clears the previous target first so a stale helper cannot receive this drop. The
        /// destination folder is the data context of the tab's file list. The timer starts even
        /// without a helper, so the tab is still selected after 300 ms.
        /// </summary>
        private void FilePaneTabItem_DragEnter(object sender, DragEventArgs e)
        {
            _cloudDragDropListBoxHelper = null;
            _targetEntry = null;
            Grid grid = sender as Grid;
            if (grid == null)
            {
                return;
            }
            var tabItem = grid.DataContext as WpfTabItem;
            if (tabItem == null)
            {
                return;
            }
            var frame = ((FilePaneTabControlViewModel)this.DataContext).GetFrameFromTabItem(tabItem);
            if (frame != null)
            {
                FilePaneCloudView co = frame.NavigationService.Content as FilePaneCloudView;
                if (co != null)
                {
                    FilePaneCloudViewModel viewModel = co.DataContext as FilePaneCloudViewModel;
                    if (viewModel != null)
                    {
                        _cloudDragDropListBoxHelper = new CloudDragDropListBoxHelper(viewModel, co);
                        _targetEntry = co.filesSortListBox.DataContext as WpfCloudFolder;
                    }
                }
            }
            _dragOverDt = new DispatcherTimer();
            _dragOverDt.Interval = TimeSpan.FromMilliseconds(_dragOverTimeForSelect);
            _dragOverDt.Tick += delegate (Object sender1, EventArgs e1)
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

        /// <summary>
        /// The scroll buttons never accept a drop. While one is hovered, the strip scrolls left on
        /// every tick until All_DragLeave stops the timer.
        /// </summary>
        private void LeftButton_DragEnter(object sender, DragEventArgs e)
        {
            e.Effects = DragDropEffects.None;
            _dragOverDt = new DispatcherTimer();
            _dragOverDt.Interval = TimeSpan.FromMilliseconds(_dragOverTimeForMove);
            _dragOverDt.Tick += delegate (Object sender1, EventArgs e1)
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
            _dragOverDt.Tick += delegate (Object sender1, EventArgs e1)
            {
                ScrollViewerMoveRight();
            };
            _dragOverDt.Start();
            e.Handled = true;
        }

        /// <summary>
        /// The OriginalSource check skips SelectionChanged events bubbling from selectors inside
        /// the tab content. Only the first added and first removed items are passed; each is null
        /// if its list is empty or the item is not a WpfTabItem.
        /// </summary>
        private void FilePaneTab_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.OriginalSource == sender)
            {
                ((FilePaneTabControlViewModel)this.DataContext).SelectedTabItemChanged(e.AddedItems == null || e.AddedItems.Count == 0 ? null : e.AddedItems[0] as WpfTabItem, e.RemovedItems == null || e.RemovedItems.Count == 0 ? null : e.RemovedItems[0] as WpfTabItem);
                e.Handled = true;
            }
        }

        /// <summary>
        /// MeasureTabPanel already calls BringSelectedItemIntoView, so it runs twice per resize.
        /// </summary>
        private void FilePaneTab_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            MeasureTabPanel(sender, e);
            BringSelectedItemIntoView();
        }
        #endregion

        #region function
        /// <summary>
        /// Measures the first TabPanel found against the new size before scrolling the selection
        /// into view.
        /// </summary>
        private void MeasureTabPanel(object sender, SizeChangedEventArgs e)
        {
            var tabControl = sender as TabControl;
            if (tabControl != null)
            {
                TabPanel tabPanel = tabControl.FindVisualChild<TabPanel>(null);
                if (tabPanel != null)
                {
                    tabPanel.Measure(e.NewSize);
                }
            }
            BringSelectedItemIntoView();
        }
        /// <summary>
        /// Uses SelectedIndex as an index into the panel's children, which assumes the tab
        /// containers are in the same order as the items.
        /// </summary>
        private void BringSelectedItemIntoView()
        {
            if (this.filePaneTab.HasItems && this.filePaneTab.SelectedItem != null)
            {
                int index = this.filePaneTab.SelectedIndex;
                TabPanel tabPanel = this.filePaneTab.FindVisualChild<TabPanel>(delegate (TabPanel o) { return o.Name == "filePaneTabTabPanel"; });
                if (tabPanel != null)
                {
                    TabItem tabItem = tabPanel.Children[index] as TabItem;
                    tabItem.BringIntoView();
                }
            }
        }

        #endregion
    }
}
