/*
 * Keeps one WPF Frame per file-pane tab, tracks which frame is shown, and restores, navigates and
 * saves tab state. InitTabItemFrameMap must run before the map is used. After that, the Tabs
 * collection-changed handler gives each added tab a frame and drops the frame of each removed tab.
 * On startup InitStoredTabs filters the stored tab list in the background, waiting for cloud
 * loading and loading saved folders, then adds the surviving tabs on the calling synchronization
 * context and selects one. Selecting a tab swaps CurrentFrame and sends a not-yet-loaded tab to
 * its stored page, and SaveTabDatas writes pinned tabs back to storage.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Navigation;
using CloudStoragePicker.PickerEntry;
using CloudStoragePicker.V220.WPFUI.Commands;
using CloudStoragePicker.V220.WPFUI.Controls;
using CloudStoragePicker.V220.WPFUI.Model;
using CloudStoragePicker.V220.WPFUI.View;
using CloudStorageService;
using VirtualSpecialFolder = CloudStoragePicker.V215.WPFUI.VirtualSpecialFolder;
using ViewPage = CloudStoragePicker.V215.WPFUI.ViewPage;

namespace CloudStoragePicker.V220.WPFUI.ViewModel
{
    public class FilePaneTabControlViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Tab control view, used to set the selected index and to scroll the tab strip.
        /// </summary>
        private FilePaneTabControl _filePaneTabControl;
        /// <summary>
        /// Holds each WpfTabItem as a key and its Frame as the value, in the order they were added;
        /// it stays null until InitTabItemFrameMap runs.
        /// </summary>
        private OrderedDictionary _tabItemFramMap;
        /// <summary>
        /// Frame of the selected tab, exposed through CurrentFrame so the view can bind to it.
        /// </summary>
        private Frame _currentFrame;
        private FilePaneTabControlViewCommandModel _viewModelCommands;
        /// <summary>
        /// Shared pane view model that carries out every navigation and switches divide-width mode.
        /// </summary>
        private FilePaneViewModel _filePaneViewModel;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Only stores its collaborators; the tab-to-frame map is built later by
        /// InitTabItemFrameMap.
        /// </summary>
        public FilePaneTabControlViewModel(FilePaneTabControl filePaneTabControl, FilePaneViewModel filePaneViewModel)
        {
            _filePaneTabControl = filePaneTabControl;
            _filePaneViewModel = filePaneViewModel;
        }

        #region Public API

        #region Binding Properties

        /// <summary>
        /// Shared collection from the WpfDataManager singleton, so tabs added through any path also
        /// reach Tabs_CollectionChanged.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public WpfTabItems Tabs => WpfDataManager.Instance.TabItems;

        /// <summary>
        /// The setter raises PropertyChanged only when the reference changes, so assigning the same
        /// frame again does not rebind the view.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public Frame CurrentFrame
        {
            get
            {
                return _currentFrame;
            }
            set
            {
                if (value != _currentFrame)
                {
                    _currentFrame = value;
                    Notify("CurrentFrame");
                }
            }
        }

        /// <summary>
        /// Scans the tabs in order and returns the first one whose mapped frame is the same
        /// reference as CurrentFrame, or null when none matches.
        /// </summary>
        public WpfTabItem GetCurrentTabItem()
        {
            foreach (WpfTabItem tabItem in Tabs)
            {
                if (_tabItemFramMap[tabItem] == CurrentFrame)
                {
                    return tabItem;
                }
            }

            return null;
        }

        /// <summary>
        /// The as-cast yields null when the item has no entry in the map.
        /// </summary>
        public Frame GetFrameFromTabItem(WpfTabItem item) => _tabItemFramMap[item] as Frame;

        /// <summary>
        /// Created on first access and reused afterwards; it receives this view model so its
        /// commands can call the Execute actions below.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public FilePaneTabControlViewCommandModel ViewModelCommands
        {
            get
            {
                if (_viewModelCommands == null)
                {
                    _viewModelCommands = new FilePaneTabControlViewCommandModel(this);
                }

                return _viewModelCommands;
            }
        }

        #endregion

        /// <summary>
        /// Runs in two steps: first it swaps the shown frame and sets the width mode from the
        /// frame's content, then it navigates the new tab if its state requires it.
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

                // An empty frame or the root view turns divide-width mode off, and any other
                // content turns it on; for example, a frame showing the add-cloud view gets
                // divide-width mode.
                if (CurrentFrame.Content == null || CurrentFrame.Content is FilePaneRootView)
                {
                    _filePaneViewModel.SetDivideWidthMode(false);
                }
                else
                {
                    _filePaneViewModel.SetDivideWidthMode(true);

                    // The manage panel is refreshed only for a cloud view whose view model already
                    // has a current folder.
                    if (CurrentFrame.Content is FilePaneCloudView)
                    {
                        FilePaneCloudViewModel filePaneCloudViewModel = ((CurrentFrame.Content) as FilePaneCloudView).DataContext as FilePaneCloudViewModel;

                        if (filePaneCloudViewModel != null && filePaneCloudViewModel.CurrentFolder != null)
                        {
                            filePaneCloudViewModel.SetManageFilePanel();
                        }
                    }
                }
            }
           
            // A loaded tab that is not yet at the pane root is sent to the root view. A tab that
            // has not been loaded yet is restored from its stored data instead.
            if (newTabItem != null)
            {
                if (newTabItem.IsLoaded)
                {
                    if (!newTabItem.IsNavigateToFilePaneRoot)
                    {
                        _filePaneViewModel.NavigateToFilePaneRootView("-2");
                    }
                }
                else if (!newTabItem.IsLoaded)
                {
                    this.NavigateToSortedTabByTabItem(newTabItem);
                }
            }
        }

        /// <summary>
        /// Sends the tab to the page named by its stored viewPage, and any value outside the three
        /// known pages falls back to the root view. IsLoaded is set afterwards, so later selections
        /// of the tab skip this restore. A tab without stored data is left untouched, and its
        /// IsLoaded stays false.
        /// </summary>
        private void NavigateToSortedTabByTabItem(WpfTabItem wpfTabItem)
        {
            if (wpfTabItem != null && wpfTabItem.StoredTabData != null)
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

                wpfTabItem.IsLoaded = true;
            }
        }

        /// <summary>
        /// A normal folder is reopened by its saved picker and folder id, falling back to the root
        /// view when NavigateToFolderByFolderId reports false. Virtual folders go through their
        /// special root entries instead.
        /// </summary>
        private void NavigateToFilePaneCloudViewTab(WpfTabItem wpfTabItem)
        {
            VirtualSpecialFolder virtualSpecialFolder = (VirtualSpecialFolder)wpfTabItem.StoredTabData.virtualSpecialFolder;
            if (virtualSpecialFolder == VirtualSpecialFolder.NormalFolder)
            {
                Picker picker = PickerManager.Instance.GetPicker(wpfTabItem.StoredTabData.pickerAuthId);

                if (_filePaneViewModel.NavigateToFolderByFolderId(picker, wpfTabItem.StoredTabData.folderId, null) == false)
                {
                    _filePaneViewModel.NavigateToFilePaneRootView("-2");
                }
            }
            else
            {
                NavigateToVirtualSpecialFolderTab(virtualSpecialFolder);
            }
        }

        /// <summary>
        /// Only the frequent and shared virtual folders have root entries. Any other value, or a
        /// manager call that returns null, ends at the root view.
        /// </summary>
        private void NavigateToVirtualSpecialFolderTab(VirtualSpecialFolder virtualSpecialFolder)
        {
            WpfRootPickerEntry rootPickerEntry = null;

            if (virtualSpecialFolder == VirtualSpecialFolder.VirtualFrequentFolder)
            {
                rootPickerEntry = WpfDataManager.Instance.GetFrequentFoldersEntry();
            }
            else if (virtualSpecialFolder == VirtualSpecialFolder.VirtualSharedFolder)
            {
                rootPickerEntry = WpfDataManager.Instance.GetSharedFilesEntry();
            }

            if (rootPickerEntry != null)
            {
                _filePaneViewModel.NavigateToFilePaneCloudView(rootPickerEntry.Picker, (IPickerFolder)rootPickerEntry.PickerEntry);
            }
            else
            {
                _filePaneViewModel.NavigateToFilePaneRootView("-2");
            }
        }

        /// <summary>
        /// The Execute actions are thin entry points for the command model and forward to the
        /// private helpers.
        /// </summary>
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

        /// <summary>
        /// Removing the tab fires Tabs_CollectionChanged, which drops its frame and calls UnInit.
        /// If no tabs remain, a blank tab is added and selected, so the pane always ends with at
        /// least one tab.
        /// </summary>
        public void CloseTabExecuteAction(WpfTabItem tab)
        {
            Tabs.Remove(tab);
            if (Tabs.Count == 0)
            {
                AddNewTabAndSelect();
            }
        }

        /// <summary>
        /// The pin flag decides whether SaveTabDatas persists the tab.
        /// </summary>
        public void PinTabExecuteAction(WpfTabItem tab)
        {
            tab.IsPinned = true;
        }

        public void UnpinTabExecuteAction(WpfTabItem tab)
        {
            tab.IsPinned = false;
        }

        /// <summary>
        /// Builds a new map with a frame for every existing tab, then subscribes to later
        /// collection changes so the map stays in step with Tabs.
        /// </summary>
        public void InitTabItemFrameMap()
        {
            this._tabItemFramMap = new OrderedDictionary();

            foreach (WpfTabItem item in Tabs)
            {
                Frame frame = new Frame();
                // Every frame is configured the same way: no tab stop, TabIndex 5, hidden
                // navigation UI and the back-entry cleanup handler.
                frame.IsTabStop = false;
                frame.TabIndex = 5;
                frame.Navigated += new NavigatedEventHandler(this.frame_Navigated);
                frame.NavigationUIVisibility = NavigationUIVisibility.Hidden;
                this._tabItemFramMap.Add(item, frame);
            }

            Tabs.CollectionChanged += new NotifyCollectionChangedEventHandler(this.Tabs_CollectionChanged);
        }

        /// <summary>
        /// Removed tabs lose their map entry and are uninitialized before added tabs get new frames
        /// appended to the end of the map.
        /// </summary>
        private void Tabs_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (object obj in e.OldItems)
                {
                    this._tabItemFramMap.Remove(obj as WpfTabItem);
                    (obj as WpfTabItem).UnInit();
                }
            }

            if (e.NewItems != null)
            {
                foreach (object obj in e.NewItems)
                {
                    Frame frame = new Frame();
                    frame.IsTabStop = false;
                    frame.TabIndex = 5;
                    frame.Navigated += new NavigatedEventHandler(this.frame_Navigated);
                    frame.NavigationUIVisibility = NavigationUIVisibility.Hidden;
                    this._tabItemFramMap.Add(obj as WpfTabItem, frame);
                }
            }
        }

        /// <summary>
        /// Removes the most recent back entry after each navigation, so a frame keeps no back
        /// history from one page to the next.
        /// </summary>
        private void frame_Navigated(object sender, NavigationEventArgs e)
        {
            (sender as Frame).NavigationService.RemoveBackEntry();
        }

        /// <summary>
        /// Selects the last tab in the control and shows its frame; Tabs must not be empty here.
        /// </summary>
        private void SelectLastTab()
        {
            _filePaneTabControl.SelectLastTab();
            CurrentFrame = (_tabItemFramMap[Tabs[Tabs.Count - 1]] as Frame);
        }

        /// <summary>
        /// The continuation runs on the synchronization context current at the call, so tab
        /// additions and selection happen on that thread. When filtering fails or leaves no tabs, a
        /// single root-page tab is added instead. A negative stored index selects tab 0; for
        /// example, if the selected tab was filtered out, its index becomes -1 and tab 0 is
        /// selected.
        /// </summary>
        public Task InitStoredTabs(QuavoTorFilePaneTabs filePaneTabsData)
        {
            return FilterInaccessibleTabs(filePaneTabsData).ContinueWith(task =>
            {
                if (task.Status == TaskStatus.RanToCompletion && task.Result.tabDatas.Count > 0)
                {
                    foreach (TabData tabData in task.Result.tabDatas)
                    {
                        Tabs.Add(new WpfTabItem(tabData));
                    }

                    SelectTab(filePaneTabsData.selectedIndex >= 0 ? filePaneTabsData.selectedIndex : 0);
                }
                else
                {
                    Tabs.Add(new WpfTabItem(new TabData { viewPage = Convert.ToInt32(ViewPage.FilepaneRootViewPage) }));
                    SelectLastTab();
                }
            }, CancellationToken.None, TaskContinuationOptions.None, TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// Checks every stored tab in parallel, drops the tabs that cannot be reopened, saves the
        /// reduced list and completes with it. Tabs that are not cloud pages get an
        /// already-completed task and pass this stage.
        /// </summary>
        private Task<QuavoTorFilePaneTabs> FilterInaccessibleTabs(QuavoTorFilePaneTabs filePaneTabsData)
        {
            return Task<QuavoTorFilePaneTabs>.Factory.StartNewTCS(tcs =>
            {
                // The selected TabData is captured before any removal so that its new position can
                // be found afterwards.
                var selectedIndex = filePaneTabsData.selectedIndex >= 0 ? filePaneTabsData.selectedIndex : 0;
                var selectedItem = filePaneTabsData.tabDatas[selectedIndex];

                // One wait task is shared by every cloud tab that needs loading to finish first.
                Task cloudloadCompleteTask = this.WaitForCloudLoadComplete();
                Dictionary<TabData, Task> map = new Dictionary<TabData, Task>();
                foreach (var tabData in filePaneTabsData.tabDatas)
                {
                    if (tabData.viewPage == Convert.ToInt32(ViewPage.FilepaneCloudViewpage))
                    {
                        var tabDataTask = Task.Factory.StartNewTCS(tcs1 =>
                        {
                            try
                            {
                                Picker picker = PickerManager.Instance.GetPicker(tabData.pickerAuthId);

                                Task<Picker> getPickerTask = null;
                                // When the picker is not known yet, or the tab is the shared
                                // virtual folder, the picker is looked up only after cloud loading
                                // ends; otherwise the picker found now is used directly.
                                if (picker == null || tabData.virtualSpecialFolder == Convert.ToInt32(VirtualSpecialFolder.VirtualSharedFolder))
                                {
                                    getPickerTask = cloudloadCompleteTask.ContinueWith(task1 =>
                                    {
                                        if (task1.Status == TaskStatus.RanToCompletion)
                                        {
                                            return PickerManager.Instance.GetPicker(tabData.pickerAuthId);
                                        }
                                        else if (task1.Status == TaskStatus.Faulted)
                                        {
                                            // A faulted or canceled loading wait faults or cancels
                                            // this tab's task, and the continuation returns null.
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
                                    getPickerTask = Task<Picker>.Factory.CompletedTask(picker);
                                }

                                getPickerTask.ContinueWithTCS(tcs1, (picker1) =>
                                {
                                    // For a normal folder, the folder is fetched by id and loaded
                                    // if needed, and the tab's task completes with that load.
                                    // Virtual folders complete at once.
                                    if( tabData.virtualSpecialFolder == Convert.ToInt32(VirtualSpecialFolder.NormalFolder) )
                                    {
                                        ICloudFolder folder = picker1.ServiceInternal.GetFolderById(tabData.folderId, string.Empty);
                                        if (!folder.Loaded)
                                        {
                                            folder.Load().IgnoreExceptions().CompleteWithTCS(tcs1);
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
                                // Exceptions thrown while starting the lookup fault only this
                                // tab's task and leave the other tabs unaffected.
                                tcs1.SetException(ex);
                            }
                        });
                        map.Add(tabData, tabDataTask.IgnoreExceptions());
                    }
                    else
                    {
                        map.Add(tabData, Task.Factory.CompletedTask());
                    }
                }

                // After all tab tasks end, a tab is dropped if its task did not run to completion,
                // if it is a shared folder with no matching pickers, or if it names a picker that
                // is missing or fails ValidatePicker for the root owner. Removal works on tabDatas
                // while the loop walks the separate map.
                Task.Factory.ContinueWhenAll(map.Values.ToArray(), _ =>
                {
                    foreach (var kv in map)
                    {
                        if (kv.Value.Status != TaskStatus.RanToCompletion || !ValidateShareFiles((VirtualSpecialFolder)kv.Key.virtualSpecialFolder))
                        {
                            filePaneTabsData.tabDatas.Remove(kv.Key);
                            continue;
                        }
                       
                        if (!string.IsNullOrEmpty(kv.Key.pickerAuthId))
                        {
                            Picker picker = PickerManager.Instance.GetPicker(kv.Key.pickerAuthId);
                            if (picker == null || !PickerManager.Instance.ValidatePicker(picker, _filePaneViewModel.RootContext.Owner, false))
                            {
                                filePaneTabsData.tabDatas.Remove(kv.Key);
                            }
                            
                        }
                    }

                    // IndexOf returns -1 when the selected tab was removed.
                    filePaneTabsData.selectedIndex = filePaneTabsData.tabDatas.IndexOf(selectedItem);

                    // The filtered list is saved back, so dropped tabs are not restored at the
                    // next startup.
                    StoreFilePaneTabsDataHelper.SaveFilePaneTabsData(filePaneTabsData);
                    tcs.SetResult(filePaneTabsData);
                });
            });
        }

        /// <summary>
        /// Returns false only for the shared virtual folder when GetPickers(21) returns no pickers;
        /// every other folder kind passes.
        /// </summary>
        private bool ValidateShareFiles(VirtualSpecialFolder virtualSpecialFolder)
        {
            return !(virtualSpecialFolder == VirtualSpecialFolder.VirtualSharedFolder && PickerManager.Instance.GetPickers(21).Length == 0);
        }

        /// <summary>
        /// Completes at once when the root context is not loading. Otherwise a one-shot handler
        /// completes the task and unsubscribes itself; the handler is declared before it is
        /// assigned so the lambda can refer to itself.
        /// </summary>
        private Task WaitForCloudLoadComplete()
        {
            return Task.Factory.StartNewTCS(tcs =>
            {
                if (_filePaneViewModel.RootContext.LoadingProgress == false)
                {
                    tcs.SetResult();
                }
                else
                {
                    Action action = null;
                    action = () =>
                    {
                        tcs.SetResult();
                        _filePaneViewModel.RootContext.OnLoadingComplete -= action;
                    };

                    _filePaneViewModel.RootContext.OnLoadingComplete += action;
                }
            });
        }

        /// <summary>
        /// Sets the control's selection and shows the matching frame; index must be within Tabs.
        /// </summary>
        private void SelectTab(int index)
        {
            _filePaneTabControl.SelectedTabIndex = index;
            CurrentFrame = (_tabItemFramMap[Tabs[index]] as Frame);
        }

        /// <summary>
        /// Saves only pinned tabs that have a frame, in map order. Each entry starts as the root
        /// page with a normal folder. A loaded tab takes its page from the frame's current content,
        /// and a tab that was never loaded keeps its stored data as-is.
        /// </summary>
        public void SaveTabDatas()
        {
            var selectedIndex = 0;
            var tempIndex = 0;
            var selectedTab = Tabs[_filePaneTabControl.SelectedTabIndex];
            TabDatas tabDatas = new TabDatas();

            foreach (WpfTabItem tabItem in _tabItemFramMap.Keys)
            {
                if (tabItem.IsPinned)
                {
                    Frame frame = _tabItemFramMap[tabItem] as Frame;

                    if (frame != null)
                    {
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

                        // A loaded tab whose frame has no navigation service is skipped entirely
                        // and is not counted toward the selected index.
                        if (tabItem.IsLoaded)
                        {
                            if (frame.NavigationService == null)
                            {
                                continue;
                            }

                            object content = frame.NavigationService.Content;
                            if (content is FilePaneRootView)
                            {
                                tabData.viewPage = Convert.ToInt32(ViewPage.FilepaneRootViewPage);
                            }
                            else if (content is FilePaneAddCloudView)
                            {
                                tabData.viewPage = Convert.ToInt32(ViewPage.FilePaneAddCloudViewPage);
                            }
                            else if (content is FilePaneCloudView)
                            {
                                FilePaneCloudViewModel filePaneCloudViewModel = ((content as FilePaneCloudView).DataContext as FilePaneCloudViewModel);
                                if (filePaneCloudViewModel != null && filePaneCloudViewModel.CurrentFolder != null)
                                {
                                    IPickerEntry entry = filePaneCloudViewModel.CurrentFolder.Entry;
                                    // When the entry wraps no inner entry, its own Id is saved and
                                    // its type marks it as the frequent or shared virtual folder.
                                    // Otherwise the inner entry's Id is saved as a normal folder.
                                    if (entry.Entry == null)
                                    {
                                        tabData.folderId = entry.Id;

                                        if (entry is VirtualFrequentPickerFolder)
                                        {
                                            tabData.virtualSpecialFolder = Convert.ToInt32(VirtualSpecialFolder.VirtualFrequentFolder);
                                        }
                                        else if (entry is VirtualSharedFilesFolder)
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
                                    tabData = tabItem.StoredTabData;
                                }

                                tabData.viewPage = Convert.ToInt32(ViewPage.FilepaneCloudViewpage);
                            }
                        }
                        else
                        {
                            tabData = tabItem.StoredTabData;
                        }

                        tabDatas.Add(tabData);
                        // tempIndex counts the saved tabs before the selected one, giving its
                        // position in the saved list. For example, with pinned tabs A, B
                        // (selected) and C, A raises tempIndex to 1 and B gets selectedIndex 1. If
                        // the selected tab is not saved, the index stays 0.
                        if (tabItem == selectedTab)
                        {
                            selectedIndex = tempIndex;
                        }
                        else
                        {
                            tempIndex ++;
                        }
                    }
                }
            }

            StoreFilePaneTabsDataHelper.SaveFilePaneTabsData(new QuavoTorFilePaneTabs { selectedIndex = selectedIndex, tabDatas = tabDatas });
        }
        #endregion

        /// <summary>
        /// Restores the stored page of the currently selected tab through the same path used on
        /// first selection, which also marks the tab as loaded.
        /// </summary>
        public void NavigateToSeletectedStoredTabViewPage()
        {
            var selectedIndex = _filePaneTabControl.SelectedTabIndex;
            WpfTabItem wpfTabItem = Tabs[selectedIndex];
            NavigateToSortedTabByTabItem(wpfTabItem);
        }

        /// <summary>
        /// Adding the blank tab makes the collection handler create its frame first, so
        /// SelectLastTab can find that frame.
        /// </summary>
        public void AddNewTabAndSelect()
        {
            Tabs.Add(new WpfTabItem());
            SelectLastTab();
        }

        /// <summary>
        /// The tab move actions only scroll the tab strip in the control; they do not reorder Tabs.
        /// </summary>
        private void TabMoveRight()
        {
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

        /// <summary>
        /// Raises PropertyChanged with the given name, and does nothing when there are no
        /// subscribers.
        /// </summary>
        private void Notify(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
            
    }
}
