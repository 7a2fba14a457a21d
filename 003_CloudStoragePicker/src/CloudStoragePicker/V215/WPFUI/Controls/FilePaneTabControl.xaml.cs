/*
 * Code-behind for the file pane's tab strip. It creates the view model, forwards selection changes
 * to it, and scrolls the tab headers sideways by one average tab width. During drag and drop,
 * hovering over a tab selects it after a short delay, and a drop on that tab is handed to a helper
 * built from the tab's cloud view. Hovering over the left or right button keeps scrolling the
 * headers. When the control's size changes, it measures the tab panel again and brings the
 * selected tab into view.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using CloudStoragePicker.V215.WPFUI.View;
using CloudStoragePicker.V215.WPFUI.ViewModel;
using CloudStoragePicker.V215.WPFUI.Model;
using CloudStoragePicker.V215.WPFUI.Controls.FilePaneCloudControls;
using System.Windows.Threading;

namespace CloudStoragePicker.V215.WPFUI.Controls
{
    public partial class FilePaneTabControl : System.Windows.Controls.TabControl
    {
        /// <summary>
        /// FilePaneTabPanel keeps its own constants with these same values (76 and 24).
        /// </summary>
        const double _minWidth = 76;
        const double _tabControlButtonWidth = 24;
        /// <summary>
        /// The hover time, in milliseconds, before a tab under the drag is selected.
        /// </summary>
        const double _dragOverTimeForSelect = 300;
        /// <summary>
        /// The interval, in milliseconds, between scroll steps while dragging over the left or
        /// right button.
        /// </summary>
        const double _dragOverTimeForMove = 600;
        /// <summary>
        /// The tab and button handlers share this timer, so All_DragLeave stops whichever timer was
        /// created last.
        /// </summary>
        DispatcherTimer _dragOverDt;
        /// <summary>
        /// Set on each tab DragEnter and read by DragOver and Drop. Both stay null for a tab with
        /// no cloud view, which refuses the drop.
        /// </summary>
        CloudDragDropListBoxHelper _cloudDragDropListBoxHelper;
        WpfCloudEntry _targetEntry;

        public FilePaneTabControl()
        {
            InitializeComponent();
        }

		public void InitDataContext(FilePaneViewModel filePaneViewModel)
		{
			// The view model keeps a reference to this control.
			this.DataContext = new FilePaneTabControlViewModel(this, filePaneViewModel);
		}

		public double TabItemMinWidth
		{
			get
			{
				return _minWidth;
			}
		}

		public double TabControlButtonWidth
		{
			get
			{
				return _tabControlButtonWidth;
			}
		}

		public Frame FilePaneFrame
		{
			get
			{
				// This throws until InitDataContext has set the DataContext.
				return ((FilePaneTabControlViewModel)this.DataContext).CurrentFrame;
			}
		}

		public int SelectedTabIndex
		{
			get
			{
				return this.filePaneTab.SelectedIndex;
			}

			set
			{
				// Out-of-range values are ignored, so setting -1 leaves the current selection in
				// place.
				if (this.filePaneTab.HasItems &&
					value >= 0 &&
					value < this.filePaneTab.Items.Count)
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
				ScrollViewer scrollViewer = VisualTreeHelperUtils.FindVisualChild<ScrollViewer>(this.filePaneTab,
					(o => o.Name == "TabControlScrollViewer"));
				if (scrollViewer != null)
				{
					TabPanel tabPanel = scrollViewer.Content as TabPanel;
					if (tabPanel != null && tabPanel.Name == "filePaneTabTabPanel")
					{
						// Steps by the average tab width. For example, a 400-wide panel holding 5
						// tabs scrolls by 80.
						double offset = tabPanel.ActualWidth / tabPanel.Children.Count;
						scrollViewer.ScrollToHorizontalOffset(scrollViewer.HorizontalOffset - offset);
					}
				}
			}
		}

		public void ScrollViewerMoveRight()
		{
			if (this.filePaneTab.HasItems)
			{
				ScrollViewer scrollViewer = VisualTreeHelperUtils.FindVisualChild<ScrollViewer>(this.filePaneTab,
					(o => o.Name == "TabControlScrollViewer"));
				if (scrollViewer != null)
				{
					TabPanel tabPanel = scrollViewer.Content as TabPanel;
					if (tabPanel != null && tabPanel.Name == "filePaneTabTabPanel")
					{
						double offset = tabPanel.ActualWidth / tabPanel.Children.Count;
						scrollViewer.ScrollToHorizontalOffset(scrollViewer.HorizontalOffset + offset);
					}
				}
			}
		}

		#region drag/drop
        /// <summary>
        /// The sender is the tab header's Grid, whose DataContext is the WpfTabItem. That item
        /// leads to the tab's Frame and its FilePaneCloudView.
        /// </summary>
        void FilePaneTabItem_DragEnter(object sender, DragEventArgs e)
		{
            // The state is cleared first so that nothing from a previously entered tab carries
            // over to this one.
            _cloudDragDropListBoxHelper = null;
            _targetEntry = null;
            Grid targetGrid = sender as Grid;
			if (targetGrid == null)
			{
				return;
			}

			WpfTabItem tabItem = targetGrid.DataContext as WpfTabItem;
			if (tabItem == null)
			{
				return;
			}

			Frame frame = ((FilePaneTabControlViewModel)this.DataContext).GetFrameFromTabItem(tabItem);
			if (frame != null)
			{
				FilePaneCloudView view  = frame.NavigationService.Content as FilePaneCloudView;
				if (view != null)
				{
					FilePaneCloudViewModel viewModel = view.DataContext as FilePaneCloudViewModel;
                    if (viewModel != null)
                    {
                        _cloudDragDropListBoxHelper = new CloudDragDropListBoxHelper(viewModel, view);
                        // The drop target is the folder bound to the tab's file list, so dropped
                        // items go into that folder.
                        _targetEntry = view.filesSortListBox.DataContext as WpfCloudFolder;
                    }
				}
			}

			_dragOverDt = new DispatcherTimer();
			_dragOverDt.Interval = TimeSpan.FromMilliseconds(_dragOverTimeForSelect);
			// Stops itself after the first tick, so the tab is selected once for each enter.
			_dragOverDt.Tick += delegate(Object sender1, EventArgs e1)
			{
                this.filePaneTab.SelectedItem = tabItem;
				((DispatcherTimer)sender1).Stop();
			};
			_dragOverDt.Start();
			e.Handled = true;
		}

		void FilePaneTabItem_Drop(object sender, DragEventArgs e)
		{
            if (_cloudDragDropListBoxHelper != null && _targetEntry != null)
            {
                    _cloudDragDropListBoxHelper.HandleDrop(_targetEntry, e);
            }
			e.Handled = true;
		}

		void FilePaneTabItem_DragOver(object sender, DragEventArgs e)
		{
			if (_cloudDragDropListBoxHelper != null && _targetEntry != null)
			{
				_cloudDragDropListBoxHelper.SetDragOverEffects(_targetEntry, e);
			}
			else
			{
				// With no helper, the cursor shows that a drop is not allowed.
				e.Effects = DragDropEffects.None;
			}
			e.Handled = true;
		}

		void All_DragLeave(object sender, DragEventArgs e)
		{
			if (_dragOverDt != null)
			{
				_dragOverDt.Stop();
			}
			e.Handled = true;
		}

		void LeftButton_DragEnter(object sender, DragEventArgs e)
		{
			e.Effects = DragDropEffects.None;
			_dragOverDt = new DispatcherTimer();
			_dragOverDt.Interval = TimeSpan.FromMilliseconds(_dragOverTimeForMove);
			// This timer does not stop itself, so the headers keep scrolling every 600 ms until
			// the drag leaves.
			_dragOverDt.Tick += delegate(Object sender1, EventArgs e1)
			{
				ScrollViewerMoveLeft();
			};
			_dragOverDt.Start();
			e.Handled = true;
		}

		void LeftRightButton_DragOver(object sender, DragEventArgs e)
		{
			// The scroll buttons never accept a drop.
			e.Effects = DragDropEffects.None;
			e.Handled = true;
		}

		void RightButton_DragEnter(object sender, DragEventArgs e)
		{
			e.Effects = DragDropEffects.None;
			_dragOverDt = new DispatcherTimer();
			_dragOverDt.Interval = TimeSpan.FromMilliseconds(_dragOverTimeForMove);
			_dragOverDt.Tick += delegate(Object sender1, EventArgs e1)
			{
				ScrollViewerMoveRight();
			};
			_dragOverDt.Start();
			e.Handled = true;
		}
		#endregion

		void FilePaneTab_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// SelectionChanged is a routed event, so this check ignores events bubbling up from
			// other selectors inside the tab content. Only the first added and first removed items
			// are passed on, and null is passed when there are none.
			if (e.OriginalSource == sender)
			{
				((FilePaneTabControlViewModel)this.DataContext).SelectedTabItemChanged(
					(e.AddedItems == null || e.AddedItems.Count == 0)? null : e.AddedItems[0] as WpfTabItem,
					(e.RemovedItems == null || e.RemovedItems.Count == 0) ? null : e.RemovedItems[0] as WpfTabItem);
				e.Handled = true;
			}
		}

		void FilePaneTab_SizeChanged(object sender, SizeChangedEventArgs e)
		{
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
					// Measuring with the new size makes FilePaneTabPanel recompute the tab widths
					// for the new width.
					tabPanel.Measure(e.NewSize);
				}
			}

			BringSelectedItemIntoView();
		}

		private void BringSelectedItemIntoView()
		{
			if (filePaneTab.HasItems && filePaneTab.SelectedItem != null)
			{
				int index = filePaneTab.SelectedIndex;
				TabPanel panel = VisualTreeHelperUtils.FindVisualChild<TabPanel>(filePaneTab, 
					(o => o.Name == "filePaneTabTabPanel"));
				if (panel != null)
				{
					// Relies on the panel's children being in the same order as the tab items.
					TabItem item = panel.Children[index] as TabItem;
					item.BringIntoView();
				}
			}
		}
    }
}
