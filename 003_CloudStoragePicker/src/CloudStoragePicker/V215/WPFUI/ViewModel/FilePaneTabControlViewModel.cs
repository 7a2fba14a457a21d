/*
 * Keeps one WPF Frame per tab, keyed by tab item in an ordered map, and swaps the bound
 * CurrentFrame when the selection changes. On each change it tells the file pane view model
 * whether to split its width, and it navigates to a tab's remembered page the first time that tab
 * is selected. InitTabItemFrameMap must run before any selection, lookup or save, since they all
 * read the map; it also subscribes to the shared tab collection so frames are created and dropped
 * as tabs come and go. InitStoredTabs checks the persisted tabs off the UI thread, saves the
 * trimmed set, then builds the tabs on the captured UI context. SaveTabDatas writes back only
 * pinned tabs, with the selected tab's position among them.
 */
namespace CloudStoragePicker.V215.WPFUI.ViewModel
{
    using CloudStoragePicker;
    using CloudStoragePicker.V215.WPFUI.Commands;
    using CloudStoragePicker.V215.WPFUI.Controls;
    using CloudStoragePicker.V215.WPFUI.Model;
    using CloudStoragePicker.V215.WPFUI.View;
    using CloudStorageService;
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Linq;
    using System.Reflection;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows.Controls;

    /// <summary>
    /// Raises PropertyChanged so the view can rebind the displayed frame whenever CurrentFrame is
    /// replaced.
    /// </summary>
    public class FilePaneTabControlViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Used for the selected index, selecting the last tab and scrolling the tab strip.
        /// </summary>
        private FilePaneTabControl _filePaneTabControl;
        /// <summary>
        /// Maps WpfTabItem to its Frame; insertion order is what SaveTabDatas enumerates. It is
        /// null until InitTabItemFrameMap runs, and a lookup of a key that is not present yields
        /// null.
        /// </summary>
        private OrderedDictionary _tabItemFramMap;
        private Frame _currentFrame;
        private FilePaneTabControlViewCommandModel _viewModelCommands;
        /// <summary>
        /// Performs the actual page navigation and width mode changes that this class requests.
        /// </summary>
        private FilePaneViewModel _filePaneViewModel;

        public event PropertyChangedEventHandler PropertyChanged;

        public FilePaneTabControlViewModel(FilePaneTabControl filePaneTabControl, FilePaneViewModel filePaneViewModel)
        {
            this._filePaneTabControl = filePaneTabControl;
            this._filePaneViewModel = filePaneViewModel;
        }

        [Obfuscation(Exclude = true)]
        public WpfTabItems Tabs
        {
            get
            {
                // The collection lives on the shared data manager, so additions or removals made
                // anywhere also reach Tabs_CollectionChanged here.
                return WpfDataManager.Instance.TabItems;
            }
        }

        [Obfuscation(Exclude = true)]
        public Frame CurrentFrame
        {
            get
            {
                return this._currentFrame;
            }
            set
            {
                // Reassigning the same frame raises no notification.
                if (value != this._currentFrame)
                {
                    this._currentFrame = value;
                    Notify("CurrentFrame");
                }
            }
        }

        /// <summary>
        /// Scans tabs in collection order and returns the first whose mapped frame is the current
        /// one by reference, or null when none matches.
        /// </summary>
        public WpfTabItem GetCurrentTabItem()
        {
            foreach (WpfTabItem wpfTabItem in this.Tabs)
            {
                Frame frame = this._tabItemFramMap[wpfTabItem] as Frame;
                if (frame == this.CurrentFrame)
                {
                    return wpfTabItem;
                }
            }
            return null;
        }

        public Frame GetFrameFromTabItem(WpfTabItem item)
        {
            // Returns null when the item has no entry in the map.
            var frame = this._tabItemFramMap[item] as Frame;
            return frame;
        }

        [Obfuscation(Exclude = true)]
        public FilePaneTabControlViewCommandModel ViewModelCommands
        {
            get
            {
                // Created on first access and handed this instance, so the commands call back into
                // the actions below.
                if (this._viewModelCommands == null)
                {
                    this._viewModelCommands = new FilePaneTabControlViewCommandModel(this);
                }
                return this._viewModelCommands;
            }
        }

        /// <summary>
        /// Switches the shown frame, sets divide-width mode off for the root view and on for
        /// anything else, and then either resets a loaded tab to root or restores an unloaded tab's
        /// stored page.
        /// </summary>
        public void SelectedTabItemChanged(WpfTabItem newTabItem, WpfTabItem oldTabItem)
        {
            if (newTabItem == null)
            {
                CurrentFrame = null;
            }
            else
            {
                CurrentFrame = _tabItemFramMap[newTabItem] as Frame;

                // A frame that has not navigated yet has null Content, so a never-loaded tab takes
                // the else branch and gets divide-width mode on.
                if (CurrentFrame.Content is FilePaneRootView)
                {
                    this._filePaneViewModel.SetDivideWidthMode(false);
                }
                else
                {
                    this._filePaneViewModel.SetDivideWidthMode(true);
                    FilePaneCloudView filePaneCloudView = CurrentFrame.Content as FilePaneCloudView;
                    if (filePaneCloudView != null)
                    {
                        FilePaneCloudViewModel filePaneCloudViewModel = filePaneCloudView.DataContext as FilePaneCloudViewModel;
                        // Only a cloud view that already has a folder open gets its manage panel
                        // refreshed.
                        if (filePaneCloudViewModel != null && filePaneCloudViewModel.CurrentFolder != null)
                        {
                            filePaneCloudViewModel.SetManageFilePanel();
                        }
                    }
                }
            }
            
            if (newTabItem != null)
            {
                // A loaded tab is sent back to the root view only when it is not already marked as
                // navigated to root; an unloaded tab restores its stored page once.
                if (newTabItem.IsLoaded)
                {
                    if (!newTabItem.IsNavigateToFilePaneRoot)
                    {
                        _filePaneViewModel.NavigateToFilePaneRootView("-2");
                    }
                }
                else if (!newTabItem.IsLoaded)
                {
                    NavigateToSortedTabByTabItem(newTabItem);
                }
            }
        }

        /// <summary>
        /// Chooses the navigation from the stored page value, falling back to the root view for any
        /// unknown value.
        /// </summary>
        private void NavigateToSortedTabByTabItem(WpfTabItem wpfTabItem)
        {
            //获取tabsdate里的记忆数据
            if (wpfTabItem != null)
            {
                switch ((ViewPage)wpfTabItem.StoredTabData.viewPage)
                {
                    case ViewPage.FilepaneRootViewPage:
                        _filePaneViewModel.NavigateToFilePaneRootView("-2");
                        break;
                    case ViewPage.FilePaneAddCloudViewPage:
                        _filePaneViewModel.NavigateToFilePaneAddView();
                        break;
                    case ViewPage.FilepaneCloudViewpage:
                        NavigateToFilePaneCloudViewTab(wpfTabItem);
                        break;
                    default:
                        _filePaneViewModel.NavigateToFilePaneRootView("-2");
                        break;
                }
                // Marked loaded even when navigation fell back to root, so later selections take
                // the loaded path instead of restoring again.
                wpfTabItem.IsLoaded = true;
            }
        }

        private void NavigateToFilePaneCloudViewTab(WpfTabItem wpfTabItem)
        {
            var virtualSpecialFolder = (VirtualSpecialFolder)(wpfTabItem.StoredTabData.virtualSpecialFolder);
            // Ordinary folders are found through their picker and folder id; virtual folders go
            // through the data manager's special entries.
            if (virtualSpecialFolder == VirtualSpecialFolder.NormalFolder)
            {
                var picker = PickerManager.Instance.GetPicker(wpfTabItem.StoredTabData.pickerAuthId);
                // A false result, meaning the folder could not be reached, falls back to the root
                // view.
                if (!_filePaneViewModel.NavigateToFolderByFolderId(
                                        picker,
                                        wpfTabItem.StoredTabData.folderId,
                                        null)
                    )
                {
                    _filePaneViewModel.NavigateToFilePaneRootView("-2");
                }
            }
            else
            {
                NavigateToVirtualSpecialFolderTab(virtualSpecialFolder);
            }
        }

        private void NavigateToVirtualSpecialFolderTab(VirtualSpecialFolder virtualSpecialFolder)
        {
               WpfRootPickerEntry wpfRootPickerEntry = null;
            // Only the frequent and shared virtual folders map to an entry; any other value leaves
            // the entry null and falls back to root.
            if (virtualSpecialFolder == VirtualSpecialFolder.VirtualFrequentFolder)
            {
                wpfRootPickerEntry = WpfDataManager.Instance.GetFrequentFoldersEntry();
            }
            else if (virtualSpecialFolder == VirtualSpecialFolder.VirtualSharedFolder)
            {
                wpfRootPickerEntry = WpfDataManager.Instance.GetSharedFilesEntry();
            }
            if (wpfRootPickerEntry != null)
            {
                // The entry is cast to a folder before navigating into it.
                _filePaneViewModel.NavigateToFilePaneCloudView(
                                        wpfRootPickerEntry.Picker,
                                        (IPickerFolder)wpfRootPickerEntry.PickerEntry);
            }
            else
            {
                _filePaneViewModel.NavigateToFilePaneRootView("-2");
            }
        }

        #region DoCommand

        public void AddTabExecuteAction()
        {
            AddNewTabAndSelect();
        }
        public void RightMoveExecuteAction()
        {
            TabMoveRight();            
        }

        public void LeftMoveExecuteAction()
        {
            TabMoveLeft();
        }

        public void CloseTabExecuteAction(WpfTabItem tab)
        {
            // Removal fires CollectionChanged, which drops the tab's frame from the map and calls
            // UnInit on the tab.
            Tabs.Remove(tab);

            // At least one tab is kept: closing the last tab adds a fresh one and selects it.
            if (Tabs.Count == 0)
            {
                AddNewTabAndSelect();
            }
        }

        public void PinTabExecuteAction(WpfTabItem tab)
        {
            // Only pinned tabs are persisted by SaveTabDatas.
            tab.IsPinned = true;
        }

        public void UnpinTabExecuteAction(WpfTabItem tab)
        {
            tab.IsPinned = false;
        }

        #endregion

        /// <summary>
        /// Creates frames for tabs already present and only then subscribes, so later additions are
        /// handled by the collection handler rather than this loop.
        /// </summary>
        public void InitTabItemFrameMap()
        {
            this._tabItemFramMap = new OrderedDictionary();

            foreach (WpfTabItem item in this.Tabs)
            {
                Frame frame = new Frame();
                // These frame settings are repeated in Tabs_CollectionChanged, and the two copies
                // need to match so restored and new tabs behave alike.
                frame.IsTabStop = false;
                frame.TabIndex = 5;
                frame.Navigated += frame_Navigated;
                // Hides the frame's built-in back and forward navigation chrome.
                frame.NavigationUIVisibility = System.Windows.Navigation.NavigationUIVisibility.Hidden;
                this._tabItemFramMap.Add(item, frame);
            }

            this.Tabs.CollectionChanged += Tabs_CollectionChanged;            
        }

        /// <summary>
        /// Processes removals before additions, so a Replace event drops the old tab's frame and
        /// then creates the new one.
        /// </summary>
        void Tabs_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (var oldItem in e.OldItems)
                {
                    _tabItemFramMap.Remove(oldItem as WpfTabItem);
                    (oldItem as WpfTabItem).UnInit();
                }
            }

            if (e.NewItems != null)
            {
                foreach (var newItem in e.NewItems)
                {
                    // A fresh frame has no content until a navigation fills it.
                    Frame frame = new Frame();
                    frame.IsTabStop = false;
                    frame.TabIndex = 5;
                    frame.Navigated += frame_Navigated;
                    frame.NavigationUIVisibility = System.Windows.Navigation.NavigationUIVisibility.Hidden;
                    this._tabItemFramMap.Add(newItem as WpfTabItem, frame);
                }
            }
        }

        

        /// <summary>
        /// Removes the back entry after each navigation, so a frame's journal keeps no earlier
        /// pages.
        /// </summary>
        void frame_Navigated(object sender, System.Windows.Navigation.NavigationEventArgs e)
        {
            (sender as Frame).NavigationService.RemoveBackEntry();
        }

        /// <summary>
        /// Selects the last tab in the control and sets CurrentFrame directly; Tabs must not be
        /// empty.
        /// </summary>
        private void SelectLastTab()
        {
            this._filePaneTabControl.SelectLastTab();
            this.CurrentFrame = this._tabItemFramMap[this.Tabs[this.Tabs.Count - 1]] as Frame;
        }

        /// <summary>
        /// 初始化StoreTab
        /// </summary>
        /// <param name="filePaneTabsData"></param>
        public Task InitStoredTabs(QuavoTorFilePaneTabs filePaneTabsData)
        {
            // The continuation runs on the synchronization context captured at call time, so this
            // must be called from the UI thread; the Frames created by the collection handler then
            // get built there. A faulted or cancelled filter skips the first branch and ends with
            // one root tab.
            return FilterInaccessibleTabs(filePaneTabsData).ContinueWith(task =>
            {
                if (task.Status == TaskStatus.RanToCompletion && task.Result.tabDatas.Count > 0)
                {
                    foreach (var tabData in task.Result.tabDatas)
                    {                       
                        Tabs.Add(new WpfTabItem(tabData));
                    }
                    //选中最后一个选中的Tab
                    SelectTab(filePaneTabsData.selectedIndex >= 0 ? filePaneTabsData.selectedIndex : 0);                    
                    return;
                }
                //all tab data is invalid, no tab
                Tabs.Add(new WpfTabItem(new TabData() { viewPage = Convert.ToInt32(ViewPage.FilepaneRootViewPage) }));
                this.SelectLastTab();
                return;                
            }, CancellationToken.None, TaskContinuationOptions.None, TaskScheduler.FromCurrentSynchronizationContext());
        }

        private Task<QuavoTorFilePaneTabs> FilterInaccessibleTabs(QuavoTorFilePaneTabs filePaneTabsData)
        {
            return Task<QuavoTorFilePaneTabs>.Factory.StartNewTCS(tcs =>
            {
                // A negative stored index is treated as 0; the stored list must hold at least one
                // tab for this lookup.
                int selectedIndex = filePaneTabsData.selectedIndex >= 0 ? filePaneTabsData.selectedIndex : 0;
                // Held by reference so its new position can be found after invalid tabs are
                // removed.
                var selectedItem = filePaneTabsData.tabDatas[selectedIndex];

                // One wait task is started up front and shared by every tab that needs to wait for
                // cloud loading.
                var cloudloadCompleteTask = WaitForCloudLoadComplete();
                var map = new Dictionary<TabData, Task>();
                foreach (var tabData in filePaneTabsData.tabDatas)
                {
                    // Only cloud-view tabs get an asynchronous check; other pages get an
                    // already-completed task and face only the shared-files and picker checks
                    // below.
                    if (tabData.viewPage == Convert.ToInt32(ViewPage.FilepaneCloudViewpage))
                    {
                        var t = Task.Factory.StartNewTCS(tcs1 =>
                        {
                            try
                            {
                                //判断picker是否有效, 如果token来自server lock，token无法进行下一步操作，所以先等加载完成
                                var picker = PickerManager.Instance.GetPicker(tabData.pickerAuthId);

                                Task<Picker> waitTask = null;
                                // A tab waits for loading when its picker is not registered yet or
                                // it points at the shared folder; the picker is then looked up
                                // again after loading.
                                if (picker == null || tabData.virtualSpecialFolder == Convert.ToInt32(VirtualSpecialFolder.VirtualSharedFolder))
                                {
                                    waitTask = cloudloadCompleteTask.ContinueWith(task1 =>
                                    {
                                        if (task1.Status == TaskStatus.RanToCompletion)
                                        {
                                            return PickerManager.Instance.GetPicker(tabData.pickerAuthId);
                                        }
                                        else if (task1.Status == TaskStatus.Faulted)
                                        {
                                            // A failed or cancelled load settles this tab's check
                                            // the same way, and the continuation yields null.
                                            tcs1.SetException(task1.Exception.InnerException);
                                        }
                                        else
                                        {
                                            tcs1.SetCanceled();
                                        }
                                        return null;
                                    });
                                }
                                else
                                {
                                    waitTask = Task<Picker>.Factory.CompletedTask(picker);
                                }
                                waitTask.ContinueWithTCS(tcs1, picker1 =>
                                {
                                    // Ordinary folder tabs must resolve their folder by id and
                                    // load it if it is not loaded yet; virtual folder tabs
                                    // complete at once.
                                    if (tabData.virtualSpecialFolder == Convert.ToInt32(VirtualSpecialFolder.NormalFolder))
                                    {
                                        //如果是folder tab,尝试load folder
                                        var cloudFolder = picker1.ServiceInternal.GetFolderById(tabData.folderId, string.Empty);
                                        if (!cloudFolder.Loaded)
                                        {
                                            cloudFolder.Load().IgnoreExceptions().CompleteWithTCS(tcs1);
                                        }
                                        else
                                        {
                                            tcs1.SetResult();
                                        }
                                    }
                                    else
                                    {
                                        tcs1.SetResult();
                                    }
                                });                                
                            }
                            catch (Exception ex)
                            {
                                tcs1.SetException(ex);
                            }                            
                        });
                        map.Add(tabData, t.IgnoreExceptions());
                    }
                    else
                    {
                        map.Add(tabData, Task.Factory.CompletedTask());
                    }
                }
                // Runs once every tab's check has finished, whatever its outcome, and decides
                // which tabs to drop.
                Task.Factory.ContinueWhenAll(map.Values.ToArray(), tasks=>
                {
                    //处理每一个task状态
                    foreach (var item in map)
                    {
                        // A tab is dropped when its check did not run to completion, or when it is
                        // a shared-files tab and no matching pickers exist.
                        if (item.Value.Status != TaskStatus.RanToCompletion || //处理异常定位不到folder
                            !ValidateShareFiles((VirtualSpecialFolder)item.Key.virtualSpecialFolder))//处理share file验证失败
                        {
                            // The loop walks the map, not the list being trimmed, so removals do
                            // not disturb the iteration.
                            filePaneTabsData.tabDatas.Remove(item.Key);
                        }
                        else if (!string.IsNullOrEmpty(item.Key.pickerAuthId))
                        {
                            //checkpicker是否valid
                            var picker = PickerManager.Instance.GetPicker(item.Key.pickerAuthId);
                            // A tab with an auth id also needs a picker that still exists and
                            // passes validation against the root context owner.
                            if (picker == null || !PickerManager.Instance.ValidatePicker(picker, _filePaneViewModel.RootContext.Owner, false))
                            {
                                filePaneTabsData.tabDatas.Remove(item.Key);
                            }
                        }
                    }

                    // Becomes -1 when the selected tab was removed; InitStoredTabs then selects
                    // index 0.
                    filePaneTabsData.selectedIndex = filePaneTabsData.tabDatas.IndexOf(selectedItem);

                    // The trimmed set is saved right away, so dropped tabs are not checked again
                    // on the next start.
                    StoreFilePaneTabsDataHelper.SaveFilePaneTabsData(filePaneTabsData);

                    tcs.SetResult(filePaneTabsData);
                });
            });
        }

        private bool ValidateShareFiles(VirtualSpecialFolder virtualSpecialFolder)
        {
            // Non-shared tabs always pass; a shared-files tab passes only when GetPickers returns
            // at least one picker for that argument.
            return virtualSpecialFolder != VirtualSpecialFolder.VirtualSharedFolder || PickerManager.Instance.GetPickers(21).Length != 0;
        }

        private Task WaitForCloudLoadComplete()
        {
            // Completes once, either at once when loading is not in progress or when
            // OnLoadingComplete first fires.
            return Task.Factory.StartNewTCS(tcs =>
            {
                int done = 0;
                Action action = null;
                action = () =>
                {
                    // The handler unsubscribes itself, and the Interlocked exchange lets only the
                    // first caller set the result, even if the event and the direct call below
                    // race.
                    _filePaneViewModel.RootContext.OnLoadingComplete -= action;
                    if (Interlocked.Exchange(ref done, 1) == 0)
                    {
                        tcs.SetResult();
                    }
                };
                // Subscribing before checking LoadingProgress closes the gap where loading ends
                // between the check and the subscription.
                _filePaneViewModel.RootContext.OnLoadingComplete += action;
                if (!_filePaneViewModel.RootContext.LoadingProgress)
                {
                    action();
                }
            });
        }

        private void SelectTab(int index)
        {
            // Sets the control's index and CurrentFrame directly; the index must be within Tabs.
            this._filePaneTabControl.SelectedTabIndex = index;
            this.CurrentFrame = this._tabItemFramMap[this.Tabs[index]] as Frame;
        }

        /// <summary>
        /// Each pinned tab is saved in map order, starting from a root-page default. A loaded tab
        /// reads its page from the frame's current content, and an unloaded tab keeps its stored
        /// data. For example, with tabs A pinned, B unpinned and selected, and C pinned, A and C
        /// are saved and the selected index stays 0.
        /// </summary>
        public void SaveTabDatas()
        {
            int tabIndex = 0;
            int selectedStoredTabIndex = 0;
            // Requires the control's selected index to point into Tabs.
            var selectedTab = Tabs[_filePaneTabControl.SelectedTabIndex];
            TabDatas tabDatas = new TabDatas();
            foreach (var item in this._tabItemFramMap.Keys)
            {
                var tabItem = item as WpfTabItem;
                if (tabItem.IsPinned)
                {
                    Frame frame = this._tabItemFramMap[item] as Frame;
                    if (frame != null)
                    {
                        //默认init为rootFilePaneView
                        TabData tabData = new TabData
                        {
                            folderId = "",
                            pickerAuthId = "",
                            selectedItems = "",
                            tabName = tabItem.Header,
                            tabFullPath = tabItem.ReadableHeader,
                            viewPage = Convert.ToInt32(ViewPage.FilepaneRootViewPage),
                            virtualSpecialFolder = Convert.ToInt32(VirtualSpecialFolder.NormalFolder)
                        };

                        //如果已经loaded, 从已经加载的时候获取数据
                        if (tabItem.IsLoaded)
                        {
                            // A loaded tab whose frame has no navigation service is skipped
                            // entirely: it is not saved and does not advance the index.
                            if (frame.NavigationService == null)
                            {
                                continue;
                            }

                            if (frame.NavigationService.Content is FilePaneRootView)
                            {
                                tabData.viewPage = Convert.ToInt32(ViewPage.FilepaneRootViewPage);
                            }
                            else if (frame.NavigationService.Content is FilePaneAddCloudView)
                            {
                                tabData.viewPage = Convert.ToInt32(ViewPage.FilePaneAddCloudViewPage);
                            }
                            else if (frame.NavigationService.Content is FilePaneCloudView)
                            {
                                FilePaneCloudViewModel filePaneCloudViewModel = (frame.NavigationService.Content as FilePaneCloudView).DataContext as FilePaneCloudViewModel;
                                if (filePaneCloudViewModel != null && filePaneCloudViewModel.CurrentFolder != null)
                                {
                                    var entry = filePaneCloudViewModel.CurrentFolder.Entry;
                                    // A null inner entry marks a virtual folder, so its own id and
                                    // virtual kind are recorded; otherwise the id of the wrapped
                                    // entry is used.
                                    if (entry.Entry == null)
                                    {
                                        tabData.folderId = entry.Id;
                                        if (entry is PickerEntry.VirtualFrequentPickerFolder)
                                        {
                                            tabData.virtualSpecialFolder = Convert.ToInt32(VirtualSpecialFolder.VirtualFrequentFolder);
                                        }
                                        else if (entry is PickerEntry.VirtualSharedFilesFolder)
                                        {
                                            tabData.virtualSpecialFolder = Convert.ToInt32(VirtualSpecialFolder.VirtualSharedFolder);
                                        }
                                    }
                                    else
                                    {
                                        tabData.folderId = entry.Entry.Id;
                                    }

                                    tabData.pickerAuthId = filePaneCloudViewModel.CurrentFolder.Picker.PickerAuthId;
                                }
                                else if (tabItem.StoredTabData != null)
                                {
                                    // A cloud view with no open folder reuses the stored data, and
                                    // the next line then sets that same object's page to the cloud
                                    // view.
                                    tabData = tabItem.StoredTabData;
                                }
                                tabData.viewPage = Convert.ToInt32(ViewPage.FilepaneCloudViewpage);
                            }
                        }
                        else
                        {
                            // A tab never selected since restore is saved exactly as it was
                            // restored.
                            tabData = tabItem.StoredTabData;
                        }
                        tabDatas.Add(tabData);

                        // The saved selected index counts only tabs written out, not every tab in
                        // the control.
                        if (tabItem == selectedTab)
                        {
                            selectedStoredTabIndex = tabIndex;
                        }
                        tabIndex++;

                    }
                }
            }

            QuavoTorFilePaneTabs quavoTorFilePaneTabs = new QuavoTorFilePaneTabs
            {
                selectedIndex = selectedStoredTabIndex,
                tabDatas = tabDatas,
            };
            StoreFilePaneTabsDataHelper.SaveFilePaneTabsData(quavoTorFilePaneTabs);
        }

        /// <summary>
        /// 从已经记住过的Tab中进行跳转
        /// </summary>
        public void NavigateToSeletectedStoredTabViewPage()
        {
            // Restores the currently selected tab's stored page and marks that tab loaded.
            int selectedStoredTabIndex = _filePaneTabControl.SelectedTabIndex;
            var wpfTab = Tabs[selectedStoredTabIndex];
            NavigateToSortedTabByTabItem(wpfTab);
        }

        public void AddNewTabAndSelect()
        {
            // The add fires CollectionChanged, which puts the tab's frame into the map before
            // SelectLastTab reads it, so the order of these two calls matters.
            Tabs.Add(new WpfTabItem());
            this.SelectLastTab();
        }

        private void TabMoveRight()
        {
            // Only scrolls the tab strip; neither the selection nor the tab order changes.
            ScrollViewerMoveRight();
        }

        private void TabMoveLeft()
        {
            ScrollViewerMoveLeft();
        }

        private void ScrollViewerMoveRight()
        {
            _filePaneTabControl.ScrollViewerMoveRight();
        }

        private void ScrollViewerMoveLeft()
        {
            _filePaneTabControl.ScrollViewerMoveLeft();
        }

        private void Notify(string propertyName)
        {
            // The handler is copied to a local, so an unsubscribe between the null check and the
            // call cannot leave a null delegate to invoke.
            PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if (propertyChanged != null)
            {
                propertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
