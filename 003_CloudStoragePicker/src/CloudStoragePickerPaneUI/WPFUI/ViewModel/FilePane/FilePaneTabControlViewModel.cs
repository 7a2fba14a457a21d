/*
 * Gives each tab of the file pane its own Frame, made on first use and kept in a dictionary keyed
 * by tab item, and makes the tab control show that frame through a content template whose binding
 * converter looks it up. The tabs are the data manager's shared collection, and one tab is added
 * when that collection is empty. The constructor installs the template and subscribes to the
 * pane's NavigationRequested, and Show then hands the tabs to the control. On each navigation
 * request the handler builds the view and view model for the pane's current page, navigates the
 * selected tab's frame to it and updates that tab's header.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using CloudStoragePickerPaneUI.WPFUI.Controls;
using CloudStoragePickerPaneUI.WPFUI.Model;
using CloudStoragePickerPaneUI.WPFUI.View.FilePane;

namespace CloudStoragePickerPaneUI.WPFUI.ViewModel.FilePane
{
    /// <summary>
    /// The file pane's tabs (the data manager's tab items): each tab shows its pages in a frame of
    /// its own; the pane's navigation (FilePaneViewModel) goes to the selected tab's frame.
    /// </summary>
    public class FilePaneTabControlViewModel
    {
        private readonly AutomationPeerTabControl _tabControl;
        private readonly FilePaneViewModel _filePaneViewModel;
        /// <summary>
        /// Frames outlive selection changes, so switching back to a tab finds the page it last
        /// showed.
        /// </summary>
        private readonly Dictionary<WpfTabItem, Frame> _frames = new Dictionary<WpfTabItem, Frame>();

        public FilePaneTabControlViewModel(AutomationPeerTabControl tabControl, FilePaneViewModel filePaneViewModel)
        {
            _tabControl = tabControl;
            _filePaneViewModel = filePaneViewModel;
            Tabs = WpfDataManager.Instance.TabItems;
            // Guarantees at least one tab, so the control has an item to select once Show binds
            // the collection.
            if (Tabs.Count == 0)
                Tabs.Add(new WpfTabItem());
            var content = new FrameworkElementFactory(typeof(ContentPresenter));
            // A Binding with no Path binds to the presenter's whole data context, which is the tab
            // item, and the converter swaps it for that tab's frame.
            content.SetBinding(ContentPresenter.ContentProperty, new Binding { Converter = new TabFrameConverter(this) });
            tabControl.ContentTemplate = new DataTemplate { VisualTree = content };
            filePaneViewModel.NavigationRequested += FilePane_NavigationRequested;
        }

        /// <summary>
        /// Puts the tabs in the control (once it holds this model); the first is selected and
        /// opens on the root page.
        /// </summary>
        public void Show()
        {
            // Runs after the constructor has installed the content template, so each tab's content
            // already resolves to its frame.
            _tabControl.ItemsSource = Tabs;
        }

        public WpfTabItems Tabs { get; private set; }

        public Frame CurrentFrame
        {
            get { return GetFrameFromTabItem(_tabControl.SelectedItem as WpfTabItem); }
        }

        public Frame GetFrameFromTabItem(WpfTabItem item)
        {
            if (item == null)
                return null;
            Frame frame;
            // The frame is created on the first request with its own navigation bar hidden, and
            // later calls return the same frame.
            if (!_frames.TryGetValue(item, out frame))
                _frames[item] = frame = new Frame { NavigationUIVisibility = System.Windows.Navigation.NavigationUIVisibility.Hidden };
            return frame;
        }

        /// <summary>
        /// A tab shown for the first time opens on the root page.
        /// </summary>
        public void SelectedTabItemChanged(WpfTabItem newTabItem, WpfTabItem oldTabItem)
        {
            var frame = GetFrameFromTabItem(newTabItem);
            // A frame with no content has not yet been given a page, while one that has a page
            // keeps it.
            if (frame != null && frame.Content == null)
                _filePaneViewModel.NavigateToFilePaneRootView();
        }

        public void SetFilePaneActive()
        {
            _filePaneViewModel.RootContext.Callback.SetFilePaneActive(true);
        }

        /// <summary>
        /// A new tab after the others, selected (it opens on the root page).
        /// </summary>
        public void AddNewTab()
        {
            var tab = new WpfTabItem();
            Tabs.Add(tab);
            _tabControl.SelectedItem = tab;
        }

        /// <summary>
        /// Shows the page the pane went to in the selected tab.
        /// </summary>
        private void FilePane_NavigationRequested(object sender, EventArgs e)
        {
            // The tab comes from the same SelectedItem as the frame, so a non-null frame means the
            // tab is non-null too.
            var frame = CurrentFrame;
            var tab = _tabControl.SelectedItem as WpfTabItem;
            if (frame == null)
                return;
            var filePaneView = VisualTreeHelperUtils.FindAncestor<FilePaneView>(_tabControl);
            // This is passed to each page so that page can enable or disable only this tab's
            // frame.
            Action<bool> adjustCursor = enable => frame.IsEnabled = enable;
            switch (_filePaneViewModel.CurrentPage)
            {
                case V250.WPFUI.ViewPage.FilepaneRootViewPage:
                    tab.Header = CloudStoragePicker.Properties.Resources.ROOT_NODE_FILES;
                    tab.FormatReadableHeader(null);
                    frame.Navigate(new FilePaneRootView { DataContext = new FilePaneRootViewModel(_filePaneViewModel, adjustCursor) });
                    break;
                case V250.WPFUI.ViewPage.FilePaneAddCloudViewPage:
                    frame.Navigate(new FilePaneAddCloudView
                    {
                        DataContext = new FilePaneAddCloudViewModel(_filePaneViewModel, adjustCursor, (animated, done) => done(null, EventArgs.Empty))
                    });
                    break;
                default:
                    // Any page other than the root and add-cloud pages is a cloud folder page,
                    // built from the pane's current picker, folder and selected ids.
                    var viewModel = new FilePaneCloudViewModel(_filePaneViewModel, adjustCursor, _filePaneViewModel.CurrentPicker,
                        _filePaneViewModel.CurrentFolder, _filePaneViewModel.SelectedItemIds);
                    tab.UpdateTabItem(new WpfCloudFolder(_filePaneViewModel.CurrentFolder));
                    frame.Navigate(new FilePaneCloudView(filePaneView) { DataContext = viewModel });
                    break;
            }
        }

        /// <summary>
        /// A tab's content: its frame.
        /// </summary>
        private sealed class TabFrameConverter : IValueConverter
        {
            private readonly FilePaneTabControlViewModel _owner;

            public TabFrameConverter(FilePaneTabControlViewModel owner)
            {
                _owner = owner;
            }

            public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            {
                return _owner.GetFrameFromTabItem(value as WpfTabItem);
            }

            public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
            {
                // Content flows only from the tab to its frame.
                throw new NotSupportedException();
            }
        }
    }
}
