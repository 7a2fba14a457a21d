/*
 * Keeps a WPF tab strip of file panes in step with one navigation Frame per tab, chooses which
 * page each tab shows, and saves and restores the tabs between sessions. InitTabItemFrameMap must
 * run before any method that reads the tab-to-frame map. After it runs, the collection-changed
 * handler creates or drops a Frame as tabs are added or removed. Selecting a tab makes its Frame
 * current, switches the pane's width mode by page type, and navigates from the tab's stored data
 * the first time it is shown. At startup InitStoredTabs filters stored tab data in the background,
 * waiting for cloud loading where needed, then adds the surviving tabs on the UI thread.
 * SaveTabDatas writes only pinned tabs back.
 */
using CloudStoragePicker;
using CloudStoragePicker.V230.WPFUI;
using CloudStoragePicker.V230.WPFUI.Commands;
using CloudStoragePicker.V230.WPFUI.Controls;
using CloudStoragePicker.V230.WPFUI.Model;
using CloudStoragePicker.V230.WPFUI.View;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Reflection;
using CloudStorageService;

namespace CloudStoragePicker.V230.WPFUI.ViewModel
{
    /// <summary>
    /// View model for the tab control; in this class PropertyChanged is raised only for
    /// CurrentFrame, while Tabs is served from the shared WpfDataManager instance.
    /// </summary>
    public class FilePaneTabControlViewModel : System.ComponentModel.INotifyPropertyChanged
    {
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        private FilePaneTabControl _filePaneTabControl;
        /// <summary>
        /// Maps each WpfTabItem to its own Frame in insertion order; it stays null until
        /// InitTabItemFrameMap runs, so any lookup before then throws a NullReferenceException.
        /// </summary>
        private OrderedDictionary _tabItemFramMap;
        /// <summary>
        /// Frame of the selected tab, or null when no tab is selected.
        /// </summary>
        private Frame _currentFrame;
        private FilePaneTabControlViewCommandModel _viewModelCommands;
        /// <summary>
        /// Owning pane view model; it does the actual navigation and width-mode changes requested
        /// from here.
        /// </summary>
        private FilePaneViewModel _filePaneViewModel;

        public FilePaneTabControlViewModel(
            FilePaneTabControl filePaneTabControl,
            FilePaneViewModel filePaneViewModel)
        {
            _filePaneTabControl = filePaneTabControl;
            _filePaneViewModel = filePaneViewModel;
        }

        [Obfuscation(Exclude = true)]
        public WpfTabItems Tabs
        {
            get
            {
                // Returns the shared collection, so tabs added or removed anywhere reach the Frame
                // map through Tabs_CollectionChanged once the map is initialized.
                return WpfDataManager.Instance.TabItems;
            }
        }
        
        [Obfuscation(Exclude = true)]
        public Frame CurrentFrame
        {
            set
            {
                // Assigning the same Frame again raises nothing, so bindings refresh only on a
                // real change.
                if (value != _currentFrame)
                {
                    _currentFrame = value;
                    Notify("CurrentFrame");
                }
            }
            get
            {
                return _currentFrame;
            }
        }

        /// <summary>
        /// Scans the tabs for the one whose mapped Frame is the same reference as CurrentFrame;
        /// returns null when none matches, for example while CurrentFrame is null and every tab has
        /// a Frame.
        /// </summary>
        public WpfTabItem GetCurrentTabItem()
        {
            foreach (WpfTabItem item in Tabs)
            {
                if (_tabItemFramMap[item] == CurrentFrame)
                {
                    return item;
                }
            }
            return null;
        }

        public Frame GetFrameFromTabItem(WpfTabItem item)
        {
            // OrderedDictionary's indexer yields null for a missing key, so an unmapped item gives
            // null rather than throwing.
            return _tabItemFramMap[item] as Frame;
        }

        [Obfuscation(Exclude = true)]
        public FilePaneTabControlViewCommandModel ViewModelCommands
        {
            get
            {
                // Created on first read and reused afterwards; the command model is given this
                // instance.
                if (_viewModelCommands == null)
                {
                    _viewModelCommands = new FilePaneTabControlViewCommandModel(this);
                }
                return _viewModelCommands;
            }
        }

        /// <summary>
        /// Runs when the selection moves. The first part sets CurrentFrame and the layout for the
        /// page already in the Frame, and the second part decides whether the new tab must be
        /// navigated.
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
                // A blank Frame or the root page uses full width; any other page, such as the add
                // page or a cloud folder, uses the divided width.
                if (CurrentFrame.Content == null || CurrentFrame.Content is FilePaneRootView)
                {
                    _filePaneViewModel.SetDivideWidthMode(false);
                    if (CurrentFrame.Content is FilePaneRootView)
                    {
                        FilePaneRootViewModel obj = (CurrentFrame.Content as FilePaneRootView).DataContext as FilePaneRootViewModel;
                        if (obj != null)
                        {
                            obj.SetManageFilePanel();
                        }
                    }
                }
                else
                {
                    _filePaneViewModel.SetDivideWidthMode(true);
                    if (CurrentFrame.Content is FilePaneCloudView)
                    {
                        FilePaneCloudViewModel obj = (CurrentFrame.Content as FilePaneCloudView).DataContext as FilePaneCloudViewModel;
                        if (obj != null)
                        {
                            // A cloud view with no current folder gets no panel or options
                            // refresh.
                            if (obj.CurrentFolder != null)
                            {
                                obj.SetManageFilePanel();
                                obj.SetManageFilesOptions();
                            }
                        }
                    }
                }
            }
            if (newTabItem != null)
            {
                // A loaded tab that is not flagged as on the root page is sent to the root view. A
                // tab not yet loaded is restored from its stored data, after which
                // NavigateToSortedTabByTabItem marks it loaded so later selections take the loaded
                // branch.
                if (newTabItem.IsLoaded)
                {
                    if (!newTabItem.IsNavigateToFilePaneRoot)
                    {
                        _filePaneViewModel.NavigateToFilePaneRootView("-2");
                        return;
                    }
                }
                // New clicked tab item is not loaded initially
                else
                {
                    NavigateToSortedTabByTabItem(newTabItem);
                }
            }
        }

        /// <summary>
        /// Restores a tab's page from its StoredTabData. A tab without stored data is left
        /// untouched and stays unloaded, and an unknown viewPage value falls back to the root view.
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
        /// Normal folders are reopened by picker and folder id, and the root view is used when that
        /// navigation returns false; virtual folders are reached through their shared entries
        /// instead.
        /// </summary>
        private void NavigateToFilePaneCloudViewTab(WpfTabItem wpfTabItem)
        {
            var virtualFolderType = (VirtualSpecialFolder)wpfTabItem.StoredTabData.virtualSpecialFolder;
            if (virtualFolderType == VirtualSpecialFolder.NormalFolder)
            {
                var picker = PickerManager.Instance.GetPicker(wpfTabItem.StoredTabData.pickerAuthId);
               
                // Normal Folder will be opened for sure, navigate to Normal Folder
                if (!_filePaneViewModel.NavigateToFolderByFolderId(picker, wpfTabItem.StoredTabData.folderId, null))
                {
                    // Normal folder could not be navigated, user will be redirected to landing page
                    _filePaneViewModel.NavigateToFilePaneRootView("-2");
                }
            }
            else
            {
                // Navigate to Virtual Frequent Folder/Provider or Shared Files
                NavigateToVirtualSpecialFolderTab(virtualFolderType);
            }
        }

        /// <summary>
        /// Only the frequent and shared virtual kinds have entries here; any other kind leaves
        /// entry null and lands on the root view, as does an entry the data manager does not
        /// return.
        /// </summary>
        private void NavigateToVirtualSpecialFolderTab(VirtualSpecialFolder virtualSpecialFolder)
        {
            WpfRootPickerEntry entry = null;
            if (virtualSpecialFolder == VirtualSpecialFolder.VirtualFrequentFolder)
            {
                entry = WpfDataManager.Instance.GetFrequentFoldersEntry();
            }
            else if (virtualSpecialFolder == VirtualSpecialFolder.VirtualSharedFolder)
            {
                entry = WpfDataManager.Instance.GetSharedFilesEntry();
            }
            if (entry != null)
            {
                _filePaneViewModel.NavigateToFilePaneCloudView(entry.Picker, (IPickerFolder)entry.PickerEntry);
            }
            else
            {
                _filePaneViewModel.NavigateToFilePaneRootView("-2");
            }
        }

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
        /// Removing the last tab immediately adds and selects a fresh one, so the strip is not left
        /// empty; the removed tab's Frame is dropped by Tabs_CollectionChanged.
        /// </summary>
        public void CloseTabExecuteAction(WpfTabItem tab)
        {
            Tabs.Remove(tab);
            if (Tabs.Count == 0)
            {
                AddNewTabAndSelect();
            }
        }

        public void PinTabExecuteAction(WpfTabItem tab)
        {
            // Only pinned tabs are written by SaveTabDatas.
            tab.IsPinned = true;
        }

        public void UnpinTabExecuteAction(WpfTabItem tab)
        {
            tab.IsPinned = false;
        }

        /// <summary>
        /// Must run before selection, save or lookup methods use the map. Builds a Frame for each
        /// existing tab, then subscribes so later additions and removals keep the map in step.
        /// </summary>
        public void InitTabItemFrameMap()
        {
            _tabItemFramMap = new OrderedDictionary();
            foreach (var item in Tabs)
            {
                Frame tabFrame = new Frame();
                // Frames stay out of keyboard tab order and hide their navigation bar, leaving
                // navigation to the view model.
                tabFrame.IsTabStop = false;
                tabFrame.TabIndex = 5;
                tabFrame.Navigated += frame_Navigated;
                tabFrame.NavigationUIVisibility = NavigationUIVisibility.Hidden;
                _tabItemFramMap.Add(item, tabFrame);
            }
            Tabs.CollectionChanged += Tabs_CollectionChanged;
        }

        private void Tabs_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Removed tabs lose their map entry and are uninitialized. An item listed in both
            // OldItems and NewItems of one event is first removed and then given a brand-new
            // Frame.
            if (e.OldItems != null)
            {
                foreach (var item in e.OldItems)
                {
                    _tabItemFramMap.Remove(item as WpfTabItem);
                    (item as WpfTabItem).UnInit();
                }

            }
            if (e.NewItems != null)
            {
                foreach (var item in e.NewItems)
                {
                    Frame tabFrame = new Frame();
                    tabFrame.IsTabStop = false;
                    tabFrame.TabIndex = 5;
                    tabFrame.Navigated += frame_Navigated;
                    tabFrame.NavigationUIVisibility = NavigationUIVisibility.Hidden;
                    _tabItemFramMap.Add(item as WpfTabItem, tabFrame);
                }
            }
        }

        /// <summary>
        /// Drops the back-stack entry after each navigation, so a tab's Frame keeps no history of
        /// earlier pages.
        /// </summary>
        void frame_Navigated(object sender, NavigationEventArgs e)
        {
            (sender as Frame).NavigationService.RemoveBackEntry();
        }

        /// <summary>
        /// Needs at least one tab. It sets CurrentFrame to the last tab's Frame directly instead of
        /// relying on the selection callback.
        /// </summary>
        private void SelectLastTab()
        {
            _filePaneTabControl.SelectLastTab();
            CurrentFrame = _tabItemFramMap[Tabs[Tabs.Count - 1]] as Frame;
        }

        /// <summary>
        /// Returns the continuation, which completes after tabs are added on the synchronization
        /// context captured at call time; FromCurrentSynchronizationContext throws when no context
        /// exists, so this must be called on the UI thread.
        /// </summary>
        public Task InitStoredTabs(QuavoTorFilePaneTabs filePaneTabsData)
        {
            return FilterInaccessibleTabs(filePaneTabsData)
            .ContinueWith(task =>
            {
                // When filtering faulted, was cancelled or left no tabs, one root-page tab is
                // created instead. Example: stored tabs root, cloud A and cloud B, with B
                // inaccessible and selectedIndex 2, become root and cloud A with selectedIndex -1,
                // so the first tab is selected.
                if (task.Status == TaskStatus.RanToCompletion && task.Result.tabDatas.Count > 0)
                {
                    foreach (var item in task.Result.tabDatas)
                    {
                        Tabs.Add(new WpfTabItem(item));
                    }
                    SelectTab(filePaneTabsData.selectedIndex >= 0 ? filePaneTabsData.selectedIndex : 0);
                }
                else
                {
                    Tabs.Add(new WpfTabItem(new TabData() { viewPage = Convert.ToInt32(ViewPage.FilepaneRootViewPage) }));
                    SelectLastTab();
                }
            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// Checks every stored tab in the background, removes those that cannot be restored, saves
        /// the result and completes with the same object, which has been changed in place.
        /// </summary>
        private Task<QuavoTorFilePaneTabs> FilterInaccessibleTabs(QuavoTorFilePaneTabs filePaneTabsData)
        {
            return Task<QuavoTorFilePaneTabs>.Factory.StartNewTCS<QuavoTorFilePaneTabs>(tcs =>
            {
                var selectedTabItemIndex = filePaneTabsData.selectedIndex >= 0 ? filePaneTabsData.selectedIndex : 0;
                // The selected TabData is kept by reference so its index can be found again after
                // removals.
                TabData selectedItem = filePaneTabsData.tabDatas[selectedTabItemIndex];
                // Started once and shared by every cloud tab that has to wait for providers to
                // finish loading.
                var cloudloadCompleteTask = WaitForCloudLoadComplete();

                var map = new Dictionary<TabData, Task>();

                foreach (TabData tabData in filePaneTabsData.tabDatas)
                {
                    // Only cloud-view tabs get a folder check; other tabs map to a completed task
                    // and face only the share and picker checks below.
                    if (tabData.viewPage == Convert.ToInt32(ViewPage.FilepaneCloudViewpage))
                    {
                        var folderValidateTask = Task.Factory.StartNewTCS(tcs1 =>
                        {
                            try
                            {
                                Task<Picker> pickerValidateTask;
                                var virtualShareFoldertype = (Int32)VirtualSpecialFolder.VirtualSharedFolder;
                                // if already loaded
                                if ((PickerManager.Instance.GetPicker(tabData.pickerAuthId) != null) && tabData.virtualSpecialFolder != virtualShareFoldertype)
                                {
                                    // A picker that is already registered is used at once, except
                                    // for shared-folder tabs, which always wait for cloud loading
                                    // to finish.
                                    pickerValidateTask = Task<Picker>.Factory.CompletedTask(PickerManager.Instance.GetPicker(tabData.pickerAuthId));
                                }
                                else
                                {
                                    pickerValidateTask = cloudloadCompleteTask.ContinueWith(task1 =>
                                    {
                                        // If cloud loading faulted or was cancelled, this tab's
                                        // task is failed or cancelled here and null is passed on.
                                        if (task1.Status == TaskStatus.RanToCompletion)
                                        {
                                            return PickerManager.Instance.GetPicker(tabData.pickerAuthId);
                                        }
                                        else
                                        {
                                            if (task1.Status == TaskStatus.Faulted)
                                            {
                                                tcs1.SetException(task1.Exception.InnerException);
                                            }
                                            else
                                            {
                                                tcs1.SetCanceled();
                                            }

                                            return null;
                                        }
                                    });
                                }
                                pickerValidateTask.ContinueWithTCS(tcs1, picker1 =>
                                {
                                    // A normal folder must load: an unloaded folder is loaded with
                                    // exceptions ignored and its completion finishes tcs1. Virtual
                                    // folders succeed without a folder check.
                                    if (tabData.virtualSpecialFolder == Convert.ToInt32(VirtualSpecialFolder.NormalFolder))
                                    {
                                        var cloudFolder = picker1.ServiceInternal.GetFolderById(tabData.folderId, String.Empty);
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
                            catch (Exception e)
                            {
                                tcs1.SetException(e);
                            }
                        });
                        map.Add(tabData, folderValidateTask.IgnoreExceptions());
                    }
                    else
                    {
                        map.Add(tabData, Task.Factory.CompletedTask());
                    }
                }

                // Runs once every tab's task has finished. A tab is removed when its task did not
                // run to completion, when it is a shared-folder tab that fails ValidateShareFiles,
                // or when it names a picker that is missing or fails ValidatePicker for the root
                // context's owner.
                Task.Factory.ContinueWhenAll(map.Values.ToArray(), _ =>
                {
                    foreach (var pair in map)
                    {
                        if (pair.Value.Status != TaskStatus.RanToCompletion || !ValidateShareFiles((VirtualSpecialFolder)pair.Key.virtualSpecialFolder))
                        {
                            filePaneTabsData.tabDatas.Remove(pair.Key);
                        }
                        else
                        {
                            if (!String.IsNullOrEmpty(pair.Key.pickerAuthId))
                            {
                                var picker = PickerManager.Instance.GetPicker(pair.Key.pickerAuthId);
                                if (picker == null || !PickerManager.Instance.ValidatePicker(picker, _filePaneViewModel.RootContext.Owner, false))
                                {
                                    filePaneTabsData.tabDatas.Remove(pair.Key);
                                }
                            }
                        }
                    }

                    filePaneTabsData.selectedIndex = filePaneTabsData.tabDatas.IndexOf(selectedItem);
                    // Saving the filtered list right away means removed tabs are not checked again
                    // on the next start.
                    StoreFilePaneTabsDataHelper.SaveFilePaneTabsData(filePaneTabsData);
                    tcs.SetResult(filePaneTabsData);
                });
            });
        }

        private bool ValidateShareFiles(VirtualSpecialFolder virtualSpecialFolder)
        {
            // Non-shared kinds always pass; shared-folder tabs pass only when GetPickers(21)
            // returns at least one picker.
            return (virtualSpecialFolder == VirtualSpecialFolder.VirtualSharedFolder) ? PickerManager.Instance.GetPickers(21).Length != 0 : true;

        }

        /// <summary>
        /// Completes immediately when loading is not in progress. Otherwise a one-time handler
        /// completes the task on OnLoadingComplete and unsubscribes itself; action is declared
        /// before assignment so the lambda can refer to itself.
        /// </summary>
        private Task WaitForCloudLoadComplete()
        {
            return Task.Factory.StartNewTCS(tcs =>
            {
                if (!_filePaneViewModel.RootContext.LoadingProgress)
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
        /// Sets both the control's selected index and CurrentFrame; index must be within Tabs.
        /// </summary>
        private void SelectTab(int index)
        {
            _filePaneTabControl.SelectedTabIndex = index;
            CurrentFrame = _tabItemFramMap[Tabs[index]] as Frame;
        }

        /// <summary>
        /// Writes pinned tabs in map order. A loaded tab is saved from the page its Frame shows,
        /// and an unloaded tab from its stored data. A tab without a Frame, or a loaded tab whose
        /// Frame has no NavigationService, is left out.
        /// </summary>
        public void SaveTabDatas()
        {
            int index = 0;
            int selectedIndex = 0;
            // Reads the tab at the control's current index, so a tab must be selected.
            var selectedItem = Tabs[_filePaneTabControl.SelectedTabIndex];
            TabDatas tabDatas = new TabDatas();
            foreach (WpfTabItem tabItem in _tabItemFramMap.Keys)
            {
                if (tabItem.IsPinned)
                {
                    Frame tabFrame = _tabItemFramMap[tabItem] as Frame;
                    if (tabFrame != null)
                    {
                        // Defaults describe a root page on a normal folder with empty ids; the
                        // branches below overwrite what applies.
                        TabData tabData = new TabData()
                        {
                            folderId = "",
                            pickerAuthId = "",
                            selectedItems = "",
                            tabName = tabItem.Header,
                            tabFullPath = tabItem.ReadableHeader,
                            viewPage = Convert.ToInt32(ViewPage.FilepaneRootViewPage),
                            virtualSpecialFolder = Convert.ToInt32(VirtualSpecialFolder.NormalFolder)
                        };
                        if (tabItem.IsLoaded)// Tab is accessed, so check the view page
                        {
                            if (tabFrame.NavigationService == null)
                            {
                                continue;
                            }
                            var content = tabFrame.NavigationService.Content;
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
                                var cloudViewModel = (content as FilePaneCloudView).DataContext as FilePaneCloudViewModel;
                                // cloudViewModel.CurrentFolder will be null only when cloud provider is waiting for Authentication
                                // In this case, no need to consider folderId and pickerAuthId to be stored
                                if (cloudViewModel != null && cloudViewModel.CurrentFolder != null)
                                {
                                    var entry = cloudViewModel.CurrentFolder.Entry;
                                    // in case of virtual special folder like VirtualFrequentFolder, VirtualSharedFolder
                                    // in this case, entry in sub class of PickerRootEntry
                                    if (entry.Entry == null)
                                    {
                                        tabData.folderId = entry.Id;
                                        if (entry is CloudStoragePicker.PickerEntry.VirtualFrequentPickerFolder)
                                        {
                                            tabData.virtualSpecialFolder = Convert.ToInt32(VirtualSpecialFolder.VirtualFrequentFolder);
                                        }
                                        else if (entry is CloudStoragePicker.PickerEntry.VirtualSharedFilesFolder)
                                        {
                                            tabData.virtualSpecialFolder = Convert.ToInt32(VirtualSpecialFolder.VirtualSharedFolder);
                                        }

                                    }
                                    else
                                    {
                                        tabData.folderId = entry.Entry.Id;
                                    }
                                    tabData.pickerAuthId = cloudViewModel.CurrentFolder.Picker.PickerAuthId;
                                }
                                else
                                {
                                    // With no current folder, the tab's earlier stored data is
                                    // reused when present, keeping its ids; viewPage is then set
                                    // to the cloud page on that same object.
                                    if (tabItem.StoredTabData != null)
                                    {
                                        tabData = tabItem.StoredTabData;
                                    }
                                }
                                tabData.viewPage = Convert.ToInt32(ViewPage.FilepaneCloudViewpage);
                            }
                        }
                        else// Tab is never accessed, so use saved stored tab data
                        {
                            // A tab never shown is saved from its StoredTabData as it is.
                            tabData = tabItem.StoredTabData;
                        }
                        tabDatas.Add(tabData);
                        if (tabItem == selectedItem)
                        {
                            selectedIndex = index;
                        }
                        else
                        {
                            ++index;
                        }
                    }
                }
            }
            QuavoTorFilePaneTabs tabInfo = new QuavoTorFilePaneTabs() { selectedIndex = selectedIndex, tabDatas = tabDatas };
            StoreFilePaneTabsDataHelper.SaveFilePaneTabsData(tabInfo);
        }

        /// <summary>
        /// Restores the selected tab's page from stored data; it uses the control's index, so a tab
        /// must be selected.
        /// </summary>
        public void NavigateToSeletectedStoredTabViewPage()
        {
            int selectedIndex = _filePaneTabControl.SelectedTabIndex;
            WpfTabItem item = Tabs[selectedIndex];
            NavigateToSortedTabByTabItem(item);
        }

        /// <summary>
        /// Tabs_CollectionChanged gives the new tab its Frame during Add, which is why
        /// SelectLastTab can read the map right after.
        /// </summary>
        public void AddNewTabAndSelect()
        {
            Tabs.Add(new WpfTabItem());
            SelectLastTab();
        }

        /// <summary>
        /// Both move actions only scroll the tab control; the tab collection and selection stay as
        /// they are.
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
        /// Raises PropertyChanged with the given name when there are subscribers.
        /// </summary>
        void Notify(string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }
} 
