using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using CloudStoragePicker;
using WpfTabItem = CloudStoragePickerPaneUI.V250.WPFUI.Model.WpfTabItem;
using WpfTabItems = CloudStoragePickerPaneUI.V250.WPFUI.Model.WpfTabItems;

namespace CloudStoragePickerPaneUI
{
    /// <summary>
    /// The file pane's tabs in V250 and V260 (the data manager's tab items, V250's in both): each
    /// tab shows the pane's pages in a frame of its own, so the page the pane goes to is shown in
    /// the selected tab's frame (CurrentFrame). The tabs the user pinned last time come back
    /// (StoreFilePaneTabsDataHelper), each opening its folder when it is first selected.
    /// </summary>
    public class FilePaneTabsCore<TRootContext> where TRootContext : WpfFileRootContextBase
    {
        private readonly TabControl _tabControl;
        private readonly FilePaneViewModelCore<TRootContext> _filePane;
        private readonly Dictionary<WpfTabItem, Frame> _frames = new Dictionary<WpfTabItem, Frame>();

        protected FilePaneTabsCore(TabControl tabControl, FilePaneViewModelCore<TRootContext> filePane, WpfTabItems tabs)
        {
            _tabControl = tabControl;
            _filePane = filePane;
            Tabs = tabs;
            if (Tabs.Count == 0)
                RestoreTabs();
            var content = new FrameworkElementFactory(typeof(ContentPresenter));
            content.SetBinding(ContentPresenter.ContentProperty, new Binding { Converter = new TabFrameConverter(this) });
            tabControl.ContentTemplate = new DataTemplate { VisualTree = content };
        }

        public WpfTabItems Tabs { get; private set; }

        public WpfTabItem SelectedTab
        {
            get { return _tabControl.SelectedItem as WpfTabItem; }
        }

        public Frame CurrentFrame
        {
            get { return GetFrameFromTabItem(SelectedTab); }
        }

        public Frame GetFrameFromTabItem(WpfTabItem item)
        {
            if (item == null)
                return null;
            Frame frame;
            if (!_frames.TryGetValue(item, out frame))
                _frames[item] = frame = new Frame { NavigationUIVisibility = System.Windows.Navigation.NavigationUIVisibility.Hidden };
            return frame;
        }

        /// <summary>
        /// Puts the tabs in the control (once it holds this model) and selects the one the pane
        /// showed last (the first when none).
        /// </summary>
        public void Show()
        {
            int selectedIndex = RestoredIndex;
            _tabControl.ItemsSource = Tabs;
            _tabControl.SelectedIndex = selectedIndex >= 0 && selectedIndex < Tabs.Count ? selectedIndex : 0;
        }

        /// <summary>
        /// A tab shown for the first time opens its pinned folder, or the root page.
        /// </summary>
        public void SelectedTabItemChanged(WpfTabItem newTabItem, WpfTabItem oldTabItem)
        {
            var frame = GetFrameFromTabItem(newTabItem);
            if (frame == null || frame.Content != null)
                return;
            var stored = newTabItem.StoredTabData;
            newTabItem.IsLoaded = true;
            var picker = stored == null || string.IsNullOrEmpty(stored.folderId) ? null : PickerManager.Instance.GetPicker(stored.pickerAuthId);
            if (picker == null || !_filePane.NavigateToFolderByFolderId(picker, stored.folderId, stored.tabName))
                _filePane.NavigateToFilePaneRootView();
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

        private void RestoreTabs()
        {
            var stored = StoreFilePaneTabsDataHelper.LoadFilePaneTabsData();
            foreach (var data in stored.tabDatas)
                Tabs.Add(new WpfTabItem(data));
            if (Tabs.Count == 0)
                Tabs.Add(new WpfTabItem());
            RestoredIndex = stored.selectedIndex;
        }

        /// <summary>
        /// The tab selected when the pinned tabs were stored.
        /// </summary>
        public int RestoredIndex { get; private set; }

        /// <summary>
        /// A tab's content: its frame.
        /// </summary>
        private sealed class TabFrameConverter : IValueConverter
        {
            private readonly Func<WpfTabItem, Frame> _frameOf;

            public TabFrameConverter(FilePaneTabsCore<TRootContext> owner)
            {
                _frameOf = owner.GetFrameFromTabItem;
            }

            object IValueConverter.Convert(object value, Type targetType, object parameter, CultureInfo culture) => _frameOf(value as WpfTabItem);

            object IValueConverter.ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => Binding.DoNothing;
        }
    }
}
