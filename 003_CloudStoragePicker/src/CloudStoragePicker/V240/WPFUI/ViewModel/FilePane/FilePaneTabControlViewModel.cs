using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Navigation;
using CloudStorageService;
using CloudStoragePicker.PickerEntry;
using CloudStoragePicker.V240.WPFUI.Commands.FilePane;
using CloudStoragePicker.V240.WPFUI.Controls;
using CloudStoragePicker.V240.WPFUI.Model;
using CloudStoragePicker.V240.WPFUI.View.FilePane;

namespace CloudStoragePicker.V240.WPFUI.ViewModel.FilePane
{
    /// <summary>
    /// The file pane's tabs (WpfDataManager's TabItems), each showing its pages in a frame of its
    /// own. New tabs start at the root page; a pinned tab is kept when the pane closes
    /// (StoreFilePaneTabsDataHelper) and comes back unloaded, going to its page when first chosen.
    /// The last tab can't be closed, and a pinned tab is unpinned before it closes.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class FilePaneTabControlViewModel : ViewModelBase
    {
        private readonly AutomationPeerTabControl _tabControl;
        private readonly FilePaneViewModel _filePaneViewModel;
        private readonly Dictionary<WpfTabItem, Frame> _frames = new Dictionary<WpfTabItem, Frame>();
        private FilePaneTabControlViewCommandModel _viewModelCommands;
        private Frame _currentFrame;

        public FilePaneTabControlViewModel(AutomationPeerTabControl tabControl, FilePaneViewModel filePaneViewModel)
        {
            _tabControl = tabControl;
            _filePaneViewModel = filePaneViewModel;
            filePaneViewModel.TabControl = this;
        }

        public WpfTabItems Tabs
        {
            get { return WpfDataManager.Instance.TabItems; }
        }

        public FilePaneTabControlViewCommandModel ViewModelCommands
        {
            get { return _viewModelCommands ?? (_viewModelCommands = new FilePaneTabControlViewCommandModel(this)); }
        }

        /// <summary>
        /// The frame of the tab chosen (null when none is).
        /// </summary>
        public Frame CurrentFrame
        {
            get { return _currentFrame; }
            set
            {
                if (_currentFrame == value)
                    return;
                _currentFrame = value;
                Notify("CurrentFrame");
            }
        }

        public Frame GetFrameFromTabItem(WpfTabItem item)
        {
            Frame frame;
            return item != null && _frames.TryGetValue(item, out frame) ? frame : null;
        }

        public WpfTabItem GetCurrentTabItem()
        {
            return _frames.FirstOrDefault(pair => pair.Value == CurrentFrame).Key;
        }

        /// <summary>
        /// The tab whose page has the view model as its data.
        /// </summary>
        public WpfTabItem GetTabItemOf(object pageViewModel)
        {
            return _frames.FirstOrDefault(pair => pair.Value.Content is Page && ((Page)pair.Value.Content).DataContext == pageViewModel).Key;
        }

        /// <summary>
        /// Puts back the pinned tabs kept when the pane last closed (after the Files tab when none
        /// of them was chosen), and chooses the tab that was.
        /// </summary>
        public void InitStoredTabs(QuavoTorFilePaneTabs stored)
        {
            foreach (TabData tabData in stored.tabDatas)
                AddTab(new WpfTabItem(tabData));
            if (Tabs.Count == 0)
                AddTab(new WpfTabItem());
            _tabControl.SelectedTabIndex = Math.Max(0, Math.Min(stored.selectedIndex, Tabs.Count - 1));
        }

        /// <summary>
        /// A new tab at the root page, chosen.
        /// </summary>
        public void AddTabExecuteAction()
        {
            AddTab(new WpfTabItem());
            _tabControl.SelectLastTab();
        }

        public void LeftMoveExecuteAction()
        {
            _tabControl.ScrollViewerMoveLeft();
        }

        public void RightMoveExecuteAction()
        {
            _tabControl.ScrollViewerMoveRight();
        }

        public void CloseTabExecuteAction(WpfTabItem item)
        {
            if (Tabs.Count <= 1 || !Tabs.Contains(item))
                return;
            int index = Tabs.IndexOf(item);
            bool wasPinned = item.IsPinned;
            item.UnInit();
            _frames.Remove(item);
            Tabs.Remove(item);
            if (CurrentFrame != null && GetCurrentTabItem() == null)
                _tabControl.SelectedTabIndex = Math.Min(index, Tabs.Count - 1);
            if (wasPinned)
                SavePinnedTabs();
        }

        public void PinTabExecuteAction(WpfTabItem item)
        {
            item.IsPinned = true;
            SavePinnedTabs();
        }

        public void UnpinTabExecuteAction(WpfTabItem item)
        {
            item.IsPinned = false;
            SavePinnedTabs();
        }

        /// <summary>
        /// Another tab was chosen: its frame shows, and a tab put back from the kept tabs goes to
        /// its page; the host's manage-files panel is off unless the tab shows a folder.
        /// </summary>
        public void SelectedTabItemChanged(WpfTabItem newTabItem, WpfTabItem oldTabItem)
        {
            CurrentFrame = GetFrameFromTabItem(newTabItem);
            if (newTabItem == null)
                return;
            if (!newTabItem.IsLoaded)
            {
                newTabItem.IsLoaded = true;
                Restore(newTabItem.StoredTabData);
            }
            else if (CurrentFrame.Content == null)
            {
                _filePaneViewModel.NavigateToFilePaneRootView();
            }
            _filePaneViewModel.SetManageFilePanel(!(CurrentFrame.Content is FilePaneCloudView));
        }

        private void AddTab(WpfTabItem item)
        {
            _frames[item] = new Frame { NavigationUIVisibility = NavigationUIVisibility.Hidden };
            Tabs.Add(item);
        }

        /// <summary>
        /// Goes to the page a kept tab showed: a folder of an account (the root page when the
        /// account or the folder is gone), the add-cloud page or the root page.
        /// </summary>
        private void Restore(TabData tabData)
        {
            if ((ViewPage)tabData.viewPage == ViewPage.FilePaneAddCloudViewPage)
            {
                _filePaneViewModel.NavigateToFilePaneAddView();
                return;
            }
            Picker picker = (ViewPage)tabData.viewPage == ViewPage.FilepaneCloudViewpage ? PickerManager.Instance.GetPicker(tabData.pickerAuthId ?? string.Empty) : null;
            string[] selected = string.IsNullOrEmpty(tabData.selectedItems) ? null : tabData.selectedItems.Split('|');
            IPickerFolder folder = picker == null ? null : SpecialFolder((VirtualSpecialFolder)tabData.virtualSpecialFolder);
            if (folder != null)
                _filePaneViewModel.NavigateToFilePaneCloudView(folder.Picker, folder, selected);
            else if (picker == null || !_filePaneViewModel.NavigateToFolderByFolderId(picker, tabData.folderId, tabData.tabName))
                _filePaneViewModel.NavigateToFilePaneRootView();
        }

        private static IPickerFolder SpecialFolder(VirtualSpecialFolder special)
        {
            switch (special)
            {
                case VirtualSpecialFolder.VirtualFrequentFolder:
                    return WpfDataManager.Instance.GetFrequentFoldersEntry().PickerEntry as IPickerFolder;
                case VirtualSpecialFolder.VirtualSharedFolder:
                    return WpfDataManager.Instance.GetSharedFilesEntry().PickerEntry as IPickerFolder;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Keeps the pinned tabs (what each shows) and which of them is chosen.
        /// </summary>
        private void SavePinnedTabs()
        {
            var stored = new QuavoTorFilePaneTabs();
            WpfTabItem current = GetCurrentTabItem();
            foreach (WpfTabItem tab in Tabs.Where(tab => tab.IsPinned))
            {
                if (tab == current)
                    stored.selectedIndex = stored.tabDatas.Count;
                stored.tabDatas.Add(tab.IsLoaded ? TabDataOf(tab) : tab.StoredTabData);
            }
            StoreFilePaneTabsDataHelper.SaveFilePaneTabsData(stored);
        }

        private TabData TabDataOf(WpfTabItem tab)
        {
            Frame frame = GetFrameFromTabItem(tab);
            var data = new TabData { tabName = tab.Header, tabFullPath = tab.ReadableHeader };
            var cloudView = frame == null ? null : frame.Content as FilePaneCloudView;
            var cloudViewModel = cloudView == null ? null : cloudView.DataContext as IFilePaneCloudViewModel;
            WpfCloudFolder folder = cloudViewModel == null ? null : cloudViewModel.CurrentFolder;
            if (folder == null)
            {
                data.viewPage = (int)(frame != null && frame.Content is FilePaneAddCloudView ? ViewPage.FilePaneAddCloudViewPage : ViewPage.FilepaneRootViewPage);
                return data;
            }
            data.viewPage = (int)ViewPage.FilepaneCloudViewpage;
            data.pickerAuthId = folder.Picker.PickerAuthId;
            data.folderId = folder.Entry.Entry == null ? folder.ID : folder.Entry.Entry.Id;
            data.virtualSpecialFolder = (int)(folder.Entry is VirtualFrequentPickerFolder ? VirtualSpecialFolder.VirtualFrequentFolder
                : folder.Entry is VirtualSharedFilesFolder ? VirtualSpecialFolder.VirtualSharedFolder : VirtualSpecialFolder.NormalFolder);
            return data;
        }
    }
}
