/*
 * A TabControl subclass for file-pane tabs. It forwards selection changes from the inner
 * filePaneTab to a FilePaneTabControlViewModel. Size changes re-measure the tab panel and scroll
 * the selected tab into view. During drag-and-drop, one shared DispatcherTimer either selects a
 * hovered tab after 300 ms or keeps scrolling the tab strip while the pointer rests on an arrow
 * button, and drag-leave stops it. InitDataContext must run before any member that casts
 * DataContext to the view model. While loaded, the control listens for system preference changes
 * and swaps between high-contrast and normal theme dictionaries.
 */
using System.Collections.Generic;
using CloudStoragePickerPaneUI.WPFUI.ViewModel.FilePane;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Microsoft.Win32;
using System;
using System.Windows.Threading;
using System.Windows.Automation.Peers;
using CloudStoragePickerPaneUI.WPFUI.Controls.FilePaneCloudControls;
using CloudStoragePickerPaneUI.WPFUI.Model;
using CloudStoragePickerPaneUI.WPFUI.ViewModel;
using CloudStoragePickerPaneUI.WPFUI.View.FilePane;
using CloudStoragePickerPaneUI.WPFUI.View;

namespace CloudStoragePickerPaneUI.WPFUI.Controls
{
    /// <summary>
    /// Interaction logic for FilePaneTabControl.xaml
    /// </summary>
    public partial class AutomationPeerTabControl : TabControl
    {
        private const double _minWidth = 76;
        private const double _tabControlButtonWidth = 24;
        /// <summary>
        /// The time to keep dragOver On a TabItem to select it.
        /// </summary>
        private const double _dragOverTimeForSelect = 300;
        /// <summary>
        /// The time to keep dragOver On a ScrollViewerMoveButton to move to select peviouse/next TabItem.
        /// </summary>
        private const double _dragOverTimeForMove = 600;

        /// <summary>
        /// These names are copied into a new list for the automation peer on each
        /// OnCreateAutomationPeer call.
        /// </summary>
        private readonly string[] CustomButtonNames = 
        {
            "moveLeftTabButton",
            "addNewTabButton",
            "moveRightTabButton",
            "addNewTabInternalButton"
        };

        /// <summary>
        /// Every DragEnter handler replaces this field with a fresh timer, and All_DragLeave stops
        /// whichever timer is current at that moment.
        /// </summary>
        private DispatcherTimer _dragOverDt;
        /// <summary>
        /// Set on a tab's DragEnter from that tab's view; DragOver and Drop act only when both this
        /// and _targetEntry are non-null.
        /// </summary>
        private CloudDragDropListBoxHelper _cloudDragDropListBoxHelper;
        private WpfCloudEntry _targetEntry;

        public AutomationPeerTabControl()
        {
			InitializeComponent();
        }

        /// <summary>
        /// FilePaneFrame, tab DragEnter and SelectionChanged all cast DataContext to
        /// FilePaneTabControlViewModel, so this must be called first.
        /// </summary>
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

        public Frame FilePaneFrame
        {
            get { return ((FilePaneTabControlViewModel)this.DataContext).CurrentFrame; }
        }

        public int SelectedTabIndex
        {
            get { return this.filePaneTab.SelectedIndex; }
            // Values outside 0..Count-1 are ignored, as is any value when there are no items,
            // leaving the selection unchanged.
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

        public void ScrollViewerMoveLeft()
        {
            if (this.filePaneTab.HasItems)
            {
                // Scrolls only when a ScrollViewer named TabControlScrollViewer holds a TabPanel
                // named filePaneTabTabPanel; otherwise it does nothing.
                ScrollViewer sv = VisualTreeHelperUtils.FindVisualChild<ScrollViewer>(this.filePaneTab, o => o.Name == "TabControlScrollViewer");
                if (sv != null)
                {
                    TabPanel tp = sv.Content as TabPanel;
                    if (tp != null && tp.Name == "filePaneTabTabPanel")
                    {
                        // The step is the average tab width; for example, a 400 px panel with 5
                        // tabs scrolls 80 px per call.
                        double w = tp.ActualWidth / tp.Children.Count;
                        sv.ScrollToHorizontalOffset(sv.HorizontalOffset - w);
                    }
                }
            }
        }

        /// <summary>
        /// Same lookup and step as ScrollViewerMoveLeft, but the step is added rather than
        /// subtracted.
        /// </summary>
        public void ScrollViewerMoveRight()
        {
            if (this.filePaneTab.HasItems)
            {
                ScrollViewer sv = VisualTreeHelperUtils.FindVisualChild<ScrollViewer>(this.filePaneTab, o => o.Name == "TabControlScrollViewer");
                if (sv != null)
                {
                    TabPanel tp = sv.Content as TabPanel;
                    if (tp != null && tp.Name == "filePaneTabTabPanel")
                    {
                        double w = tp.ActualWidth / tp.Children.Count;
                        sv.ScrollToHorizontalOffset(sv.HorizontalOffset + w);
                    }
                }
            }
        }

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            var lst = new List<string>(CustomButtonNames);
            return new PaneTabControlAutomationPeer(this, lst);
        }

        #region Drag-Drop Support

        private void FilePaneTabItem_DragEnter(object sender, DragEventArgs e)
        {
            // Cleared first so that a tab whose view cannot be resolved makes DragOver report None
            // and Drop do nothing, instead of reusing the previous tab's helper.
            _cloudDragDropListBoxHelper = null;
            _targetEntry = null;

            Grid g = sender as Grid;
            if (g == null)
            {
                return;
            }

            WpfTabItem tabItem = g.DataContext as WpfTabItem;
            if (tabItem == null)
            {
                return;
            }

            // The helper is built only when the frame's content is a FilePaneCloudView whose
            // DataContext is an IFilePaneCloudViewModel; the drop target is the list box's
            // DataContext as a WpfCloudFolder.
            Frame frame = ((FilePaneTabControlViewModel)this.DataContext).GetFrameFromTabItem(tabItem);

            if (frame != null)
            {
                FilePaneCloudView view = frame.NavigationService.Content as FilePaneCloudView;
                if (view != null)
                {
                    IFilePaneCloudViewModel viewModel = view.DataContext as IFilePaneCloudViewModel;

                    if (viewModel != null)
                    {
                        _cloudDragDropListBoxHelper = new CloudDragDropListBoxHelper(viewModel, view);
                        _targetEntry = view.filesSortListBox.DataContext as WpfCloudFolder;
                    }
                }
            }

            // This timer is created even when no helper was built, so hovering can still switch
            // tabs. The tick selects the tab and stops its own timer, so it fires once.
            _dragOverDt = new DispatcherTimer();
            _dragOverDt.Interval = TimeSpan.FromMilliseconds(_dragOverTimeForSelect);
            _dragOverDt.Tick += (sender1, e1) =>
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
                // The drop is handed to the helper together with the folder shown in the hovered
                // tab.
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

        /// <summary>
        /// This cancels a pending 300 ms tab selection if the pointer leaves first, and it ends
        /// repeated arrow-button scrolling.
        /// </summary>
        private void All_DragLeave(object sender, DragEventArgs e)
        {
            //Mouse Leave, stop dragOver event.
            if (_dragOverDt != null)
            {
                _dragOverDt.Stop();
            }
            e.Handled = true;
        }

        private void LeftButton_DragEnter(object sender, DragEventArgs e)
        {
            // Arrow buttons never accept a drop; they only scroll the tab strip.
            e.Effects = DragDropEffects.None;

            // The tick never stops its own timer, so the strip moves one tab step every 600 ms
            // until DragLeave stops it.
            _dragOverDt = new DispatcherTimer();
            _dragOverDt.Interval = TimeSpan.FromMilliseconds(_dragOverTimeForMove);
            _dragOverDt.Tick += (sender1, e1) =>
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
            _dragOverDt.Interval = TimeSpan.FromMilliseconds(_dragOverTimeForMove);
            _dragOverDt.Tick += (sender1, e1) =>
            {
                this.ScrollViewerMoveRight();
            };
            _dragOverDt.Start();

            e.Handled = true;
        }

        #endregion

        #region Events

        private void FilePaneTab_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Only events raised by the element this handler is attached to are forwarded, not
            // SelectionChanged events bubbled up from selectors inside tab content. The first
            // added and the first removed item are passed to the view model as WpfTabItem, or null
            // when none; after that, the pane is marked active.
            if (e.OriginalSource == sender)
            {
                ((FilePaneTabControlViewModel)this.DataContext).SelectedTabItemChanged(e.AddedItems == null || e.AddedItems.Count == 0 ? null:e.AddedItems[0] as WpfTabItem,
                                                                                        e.RemovedItems == null || e.RemovedItems.Count == 0 ? null : e.RemovedItems[0] as WpfTabItem);
                ((FilePaneTabControlViewModel)this.DataContext).SetFilePaneActive();

                e.Handled = true;
            }
        }

        private void FilePaneTab_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            MeasureTabPanel(sender, e);
        }

        /// <summary>
        /// Measures the first TabPanel in the visual tree against the new size, then scrolls the
        /// selected tab into view.
        /// </summary>
        private void MeasureTabPanel(object sender, SizeChangedEventArgs e)
        {
            TabControl tab = sender as TabControl;

            if (tab != null)
            {
                TabPanel panel = VisualTreeHelperUtils.FindVisualChild<TabPanel>(tab, null);
                if (panel != null)
                {
                    panel.Measure(e.NewSize);
                }
            }
            BringSelectedItemIntoView();
        }

        private void BringSelectedItemIntoView()
        {
            if (this.filePaneTab.HasItems && this.filePaneTab.SelectedItem != null)
            {
                // Assumes the panel's children are in the same order as the items, so
                // SelectedIndex picks the matching TabItem.
                int index = this.filePaneTab.SelectedIndex;
                TabPanel panel = VisualTreeHelperUtils.FindVisualChild<TabPanel>(this.filePaneTab,
                                                                    o => o.Name == "filePaneTabTabPanel");
                if (panel != null)
                {
                    (panel.Children[index] as TabItem).BringIntoView();
                }
            }
        }

        private void filePaneTab_Loaded(object sender, RoutedEventArgs e)
        {
            // Subscribes on each Loaded and unsubscribes on Unloaded. At load time, only an active
            // high-contrast mode triggers a theme swap; later Accessibility or General preference
            // changes can apply either theme.
            SystemEvents.UserPreferenceChanging += UserPreferenceChanging;

            if (SystemParameters.HighContrast)
            {
                SetHighContrastTheme(SystemParameters.HighContrast);
            }
        }

        private void filePaneTab_Unloaded(object sender, RoutedEventArgs e)
        {
            SystemEvents.UserPreferenceChanging -= UserPreferenceChanging;
        }

        private void UserPreferenceChanging(object sender, UserPreferenceChangingEventArgs e)
        {
            if (e.Category == UserPreferenceCategory.Accessibility || e.Category == UserPreferenceCategory.General)
            {
                SetHighContrastTheme(SystemParameters.HighContrast);
            }
        }

        #endregion

        /// <summary>
        /// Clearing first keeps exactly one theme dictionary merged, but it also removes any other
        /// dictionaries merged into this control.
        /// </summary>
        private void SetHighContrastTheme(bool isHighContrastMode)
        {
            //First clear all Resources.
            this.Resources.MergedDictionaries.Clear();

            //Then add High-Contrast or normal theme.
            if (isHighContrastMode)
            {
                this.Resources.MergedDictionaries.Add(new ResourceDictionary()
                {
                    Source = new Uri("/CloudStoragePickerPaneUI;component/WPFUI/Themes/HighContrastTheme.xaml", UriKind.RelativeOrAbsolute)
                });
            }
            else
            {
                this.Resources.MergedDictionaries.Add(new ResourceDictionary()
                {
                    Source = new Uri("/CloudStoragePickerPaneUI;component/WPFUI/Themes/QuavoTorColorTheme.xaml", UriKind.RelativeOrAbsolute)
                });
            }
        }
    }
}
