/*
 * Runs a strip of file-pane tabs in which each tab in the shared Tabs collection gets its own WPF
 * Frame. The frames are kept in an insertion-ordered map, and CurrentFrame follows the selected
 * tab. InitTabItemFrameMap must run first: it builds frames for the existing tabs and then keeps
 * the map in step with later adds and removals. InitStoredTabs restores saved tabs after filtering
 * out those whose account or folder can no longer be reached, and each tab's stored page is opened
 * only when it is first selected. SaveTabDatas writes the pinned tabs back, and the alias makes
 * FilePaneAddCloudView refer to the V230 view type.
 */
using FilePaneAddCloudView = CloudStoragePicker.V230.WPFUI.View.FilePaneAddCloudView;
namespace CloudStoragePicker.V225.WPFUI.ViewModel
{
    #region using
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;
    using System.ComponentModel;
    using System.Windows.Controls;
    using System.Windows.Navigation;
    using CloudStorageService;
    using CloudStoragePicker.V225.WPFUI.Model;
    using CloudStoragePicker.V225.WPFUI.Controls;
    using CloudStoragePicker.V225.WPFUI.View;
    using CloudStoragePicker.V225.WPFUI.Commands;
    using System.Collections.Specialized;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Reflection;
    #endregion

    public class FilePaneTabControlViewModel : INotifyPropertyChanged
    {
        #region member
        /// <summary>
        /// The control that owns selection and scrolling; selection is pushed to it by index.
        /// </summary>
        private FilePaneTabControl _filePaneTabControl = null;
        /// <summary>
        /// Maps each WpfTabItem to its Frame, and OrderedDictionary keeps the order in which tabs
        /// were added, which is the order SaveTabDatas walks. It stays null until
        /// InitTabItemFrameMap runs, so every method that indexes it depends on that call.
        /// </summary>
        private OrderedDictionary _tabItemFramMap = null;
        private Frame _currentFrame = null;
        private FilePaneTabControlViewCommandModel _viewModelCommands = null;
        /// <summary>
        /// Does the actual navigation and divide-width switching; this class only decides which
        /// page to open.
        /// </summary>
        private FilePaneViewModel _filePaneViewModel = null;
        #endregion

        #region event
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region constructor
        public FilePaneTabControlViewModel(FilePaneTabControl filePaneTabControl, FilePaneViewModel filePaneViewModel)
        {
            this._filePaneTabControl = filePaneTabControl;
            this._filePaneViewModel = filePaneViewModel;
        }
        #endregion

        #region interface
        #region property
        [Obfuscation(Exclude = true)]
        public WpfTabItems Tabs
        {
            get 
            {
                return WpfDataManager.Instance.TabItems;
            }
        }

        [Obfuscation(Exclude = true)]
        public Frame CurrentFrame
        {
            get 
            {
                return _currentFrame;
            }

            // Assigning the frame already shown raises no notification.
            set 
            {
                if (value != _currentFrame)
                {
                    _currentFrame = value;
                    this.Notify("CurrentFrame");
                }
            }
        }

        /// <summary>
        /// Scans the tabs in order and compares frames by reference. Returns null when no tab's
        /// frame is CurrentFrame.
        /// </summary>
        public WpfTabItem GetCurrentTabItem()
        {
            foreach (WpfTabItem wpfTabItem in this.Tabs)
            {
                if (this._tabItemFramMap[wpfTabItem] == this.CurrentFrame)
                {
                    return wpfTabItem;
                }
            }

            return null;
        }

        /// <summary>
        /// OrderedDictionary gives null for an unknown key, so a tab that is not in the map yields
        /// a null frame.
        /// </summary>
        public Frame GetFrameFromTabItem(WpfTabItem item)
        {
            return this._tabItemFramMap[item] as Frame;
        }

        [Obfuscation(Exclude = true)]
        public FilePaneTabControlViewCommandModel ViewModelCommands
        {
            // Built on first read and then reused, so the bound commands are created once and all
            // wrap this instance.
            get 
            {
                if (this._viewModelCommands == null)
                {
                    this._viewModelCommands = new FilePaneTabControlViewCommandModel(this);
                }

                return this._viewModelCommands;
            }
        }
        #endregion

        #region method
        /// <summary>
        /// Switches CurrentFrame to the new tab's frame and adjusts the panels for the page that
        /// frame shows, and only then navigates. A tab not yet opened has its stored page restored.
        /// An opened tab that is not flagged IsNavigateToFilePaneRoot is sent to the root view.
        /// </summary>
        public void SelectedTabItemChanged(WpfTabItem newTabItem, WpfTabItem oldTabItem)
        {
            if (newTabItem == null)
            {
                // With no tab selected, the pane shows no frame and no panel or navigation work
                // follows.
                this.CurrentFrame = null;
            }
            else
            {
                this.CurrentFrame = this._tabItemFramMap[newTabItem] as Frame;

                /// We are in root. Disable divide width mode
                if (this.CurrentFrame.Content == null || this.CurrentFrame.Content is FilePaneRootView)
                {
                    this._filePaneViewModel.SetDivideWidthMode(false);

                    /// After navigate from another page to root page. the ManagingPanmel still visible
                    /// Here is the code to handle that condition
                    if (this.CurrentFrame.Content is FilePaneRootView)
                    {
                        FilePaneRootViewModel frvm = (this.CurrentFrame.Content as FilePaneRootView).DataContext as FilePaneRootViewModel;
                        if (frvm != null)
                        {
                            frvm.SetManageFilePanel();
                        }
                    }
                }
                else
                {
                    // Any page other than root turns divide-width mode on, including the add-cloud
                    // page.
                    this._filePaneViewModel.SetDivideWidthMode(true);

                    /// After navigate from another page to cloud page. the ManagingPanmel maybe not visible
                    /// Here is the code to handle that condition
                    if (this.CurrentFrame.Content is FilePaneCloudView)
                    {
                        FilePaneCloudViewModel fcvm = (this.CurrentFrame.Content as FilePaneCloudView).DataContext as FilePaneCloudViewModel;
                        if (fcvm != null)
                        {
                            // Panels are reset only when the cloud view already has a folder open.
                            if(fcvm.CurrentFolder != null)
                            {
                                fcvm.SetManageFilePanel();
                                fcvm.SetManageFilesOptions();
                            }
                        }
                    }
                }
            }

            // IsLoaded separates tabs opened in this session from restored tabs whose page is not
            // open yet. NavigateToSortedTabByTabItem sets it, so a stored page is restored only
            // once.
            if (newTabItem != null)
            {
                if (newTabItem.IsLoaded)
                {
                    if (!newTabItem.IsNavigateToFilePaneRoot)
                    {
                        this._filePaneViewModel.NavigateToFilePaneRootView("-2");
                    }
                }
                else if (!newTabItem.IsLoaded)
                {
                    this.NavigateToSortedTabByTabItem(newTabItem);
                }
            }
        }

        /// <summary>
        /// Opens the page recorded in StoredTabData: root, add-cloud or a cloud folder. An
        /// unrecognised viewPage value falls back to the root view. A tab without stored data is
        /// left alone and is not marked loaded.
        /// </summary>
        private void NavigateToSortedTabByTabItem(WpfTabItem wpfTabItem)
        {
            if (wpfTabItem != null && wpfTabItem.StoredTabData != null)
            {
                switch ((ViewPage)wpfTabItem.StoredTabData.viewPage)
                {
                    case ViewPage.FilepaneRootViewPage:
                        {
                            this._filePaneViewModel.NavigateToFilePaneRootView("-2");
                            break;
                        }
                    case ViewPage.FilePaneAddCloudViewPage:
                        {
                            this._filePaneViewModel.NavigateToFilePaneAddView();
                            break;
                        }
                    case ViewPage.FilepaneCloudViewpage:
                        {
                            this.NavigateToFilePaneCloudViewTab(wpfTabItem);
                            break;
                        }
                    default:
                        {
                            this._filePaneViewModel.NavigateToFilePaneRootView("-2");
                            break;
                        }
                }

                /// Set WpfTabItem loaded
                wpfTabItem.IsLoaded = true;
            }
        }

        /// <summary>
        /// NormalFolder tabs reopen their folder from the stored picker auth id and folder id, and
        /// go to root when that navigation returns false. Virtual-folder tabs are passed to
        /// NavigateToVirtualSpecialFolderTab.
        /// </summary>
        private void NavigateToFilePaneCloudViewTab(WpfTabItem wpfTabItem) 
        {
            VirtualSpecialFolder virtualSpecialFolder = (VirtualSpecialFolder)wpfTabItem.StoredTabData.virtualSpecialFolder;
            switch (virtualSpecialFolder)
            {
                case VirtualSpecialFolder.NormalFolder:
                    {
                        Picker picker = PickerManager.Instance.GetPicker(wpfTabItem.StoredTabData.pickerAuthId);
                        if (!this._filePaneViewModel.NavigateToFolderByFolderId(picker, wpfTabItem.StoredTabData.folderId, null))
                        {
                            /// If no target folder to gut, then navigate to root
                            this._filePaneViewModel.NavigateToFilePaneRootView("-2");
                        }

                        break;
                    }
                default:
                    {
                        this.NavigateToVirtualSpecialFolderTab(virtualSpecialFolder);
                        break;
                    }
            }
        }

        /// <summary>
        /// Only the frequent and shared virtual kinds resolve to an entry. Any other value leaves
        /// it null, which opens root.
        /// </summary>
        private void NavigateToVirtualSpecialFolderTab(VirtualSpecialFolder virtualSpecialFolder)
        {
            WpfRootPickerEntry wpfRootPickerEntry = null;
            switch (virtualSpecialFolder)
            {
                case VirtualSpecialFolder.VirtualFrequentFolder:
                    {
                        wpfRootPickerEntry = WpfDataManager.Instance.GetFrequentFoldersEntry();
                        break;
                    }
                case VirtualSpecialFolder.VirtualSharedFolder:
                    {
                        wpfRootPickerEntry = WpfDataManager.Instance.GetSharedFilesEntry();
                        break;
                    }
            }

            if (wpfRootPickerEntry != null)
            {
                this._filePaneViewModel.NavigateToFilePaneCloudView(wpfRootPickerEntry.Picker, (IPickerFolder)wpfRootPickerEntry.PickerEntry);
            }
            else
            {
                /// can not find FrequentFoldersEntry or sharedFilesEntry Open root view instead
                this._filePaneViewModel.NavigateToFilePaneRootView("-2");
            }
        }

        #region operation core function
        public void AddTabExecuteAction()
        {
            this.AddNewTabAndSelect();
        }

        public void RightMoveExecuteAction()
        {
            this.TabMoveRight();
        }

        public void LeftMoveExecuteAction()
        {
            this.TabMoveLeft();
        }

        /// <summary>
        /// Removing the tab also drops its frame through Tabs_CollectionChanged. Closing the last
        /// tab adds a fresh one straight away, so this path never leaves the strip empty.
        /// </summary>
        public void CloseTabExecuteAction(WpfTabItem tab)
        {
            this.Tabs.Remove(tab);
            if (this.Tabs.Count == 0)
            {
                this.AddNewTabAndSelect();
            }
        }

        /// <summary>
        /// Pin state decides which tabs SaveTabDatas persists.
        /// </summary>
        public void PinTabExecuteAction(WpfTabItem tab)
        {
            tab.IsPinned = true;
        }

        public void UnpinTabExecuteAction(WpfTabItem tab)
        {
            tab.IsPinned = false;
        }
        #endregion

        /// <summary>
        /// Must be called before any selection, restore or save, since all of them index
        /// _tabItemFramMap. It creates one Frame with hidden navigation UI for each existing tab,
        /// then subscribes to the collection so that later tabs get frames too.
        /// </summary>
        public void InitTabItemFrameMap()
        {
            this._tabItemFramMap = new OrderedDictionary();
            foreach (WpfTabItem item in this.Tabs)
            {
                Frame frame = new Frame();
                frame.IsTabStop = false;
                frame.TabIndex = 5;
                // Each frame drops its back entry after every navigation; see frame_Navigated.
                frame.Navigated += new NavigatedEventHandler(this.frame_Navigated);
                frame.NavigationUIVisibility = System.Windows.Navigation.NavigationUIVisibility.Hidden;
                this._tabItemFramMap.Add(item, frame);
            }

            this.Tabs.CollectionChanged += new NotifyCollectionChangedEventHandler(this.Tabs_CollectionChanged);
        }

        /// <summary>
        /// Keeps the map aligned with Tabs: removed tabs lose their frame and are UnInit'ed, and
        /// added tabs get a new Frame set up like those in InitTabItemFrameMap. A Move or Replace
        /// notification carries both lists, so the tab concerned is removed and then re-added with
        /// a fresh frame.
        /// </summary>
        private void Tabs_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (var item in e.OldItems)
                {
                    this._tabItemFramMap.Remove((item as WpfTabItem));
                    (item as WpfTabItem).UnInit();
                }
            }

            if (e.NewItems != null)
            {
                foreach (var item in e.NewItems)
                {
                    Frame frame = new Frame();
                    frame.IsTabStop = false;
                    frame.TabIndex = 5;
                    frame.Navigated += new NavigatedEventHandler(this.frame_Navigated);
                    frame.NavigationUIVisibility = System.Windows.Navigation.NavigationUIVisibility.Hidden;                    
                    this._tabItemFramMap.Add((item as WpfTabItem), frame);
                }
            }
        }

        /// <summary>
        /// Removes the journal entry just created for the previous page, so a frame keeps no back
        /// history.
        /// </summary>
        private void frame_Navigated(object sender, NavigationEventArgs e)
        {
            (sender as Frame).NavigationService.RemoveBackEntry();
        }

        /// <summary>
        /// Asks the control to select the last tab and sets CurrentFrame directly. Tabs must not be
        /// empty, and the last tab must already have a frame in the map.
        /// </summary>
        private void SelectLastTab()
        {
            this._filePaneTabControl.SelectLastTab();
            this.CurrentFrame = this._tabItemFramMap[Tabs[Tabs.Count - 1]] as Frame;
        }

        /// <summary>
        /// Filters the saved tabs in a task, then adds them on the synchronization context captured
        /// at this call, so it must be called from the UI thread. If filtering does not run to
        /// completion or leaves no tabs, a single root-page tab is created and selected instead.
        /// </summary>
        public Task InitStoredTabs(QuavoTorFilePaneTabs filePaneTabsData)
        {
            return this.FilterInaccessibleTabs(filePaneTabsData).ContinueWith(task =>
            {
                // A negative selectedIndex selects the first tab. For example, with [A, B, C]
                // saved and B selected, filtering out B leaves B unfound in [A, C], so A is
                // selected.
                if (task.Status == TaskStatus.RanToCompletion && task.Result.tabDatas.Count > 0)
                {
                    foreach (var item in task.Result.tabDatas)
                    {
                        /// Restore cached file pane tabs
                        this.Tabs.Add(new WpfTabItem(item));
                    }

                    /// Select selected tab item
                    this.SelectTab(filePaneTabsData.selectedIndex >= 0 ? filePaneTabsData.selectedIndex : 0);
                }
                else
                {
                    /// Init with a root tab
                    this.Tabs.Add(new WpfTabItem(new TabData(){viewPage = Convert.ToInt32(ViewPage.FilepaneRootViewPage)}));
                    this.SelectLastTab();
                }
            }, CancellationToken.None, TaskContinuationOptions.None, TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// Delete Inaccessible Tabs
        /// </summary>
        private Task<QuavoTorFilePaneTabs> FilterInaccessibleTabs(QuavoTorFilePaneTabs filePaneTabsData)
        {
            // Completes with the same QuavoTorFilePaneTabs object after removing tabs that can no
            // longer be opened, and saves that revised list. Every cloud-view tab gets a check
            // task and other tabs get an already completed one. A non-cloud tab can therefore only
            // be dropped by the shared-files or picker checks.
            return Task<QuavoTorFilePaneTabs>.Factory.StartNewTCS(tcs =>
            {               
                /// Backup original selected item
                int index = filePaneTabsData.selectedIndex >= 0 ? filePaneTabsData.selectedIndex : 0;
                // The selected TabData is kept by reference because removals shift positions, and
                // its index is recomputed from it at the end. With a negative selectedIndex this
                // reads tabDatas[0], so the list must not be empty.
                TabData selectedItem = filePaneTabsData.tabDatas[index];
                /// Wait for cloud load complete
                Task cloudloadCompleteTask = WaitForCloudLoadComplete();
                /// Create cloud tab's task mapping
                Dictionary<TabData, Task> map = new Dictionary<TabData, Task>();
                // The single wait on cloud loading started above is shared by every tab that needs
                // it.
                foreach (var tabData in filePaneTabsData.tabDatas)
                {
                    if (tabData.viewPage == Convert.ToInt32(ViewPage.FilepaneCloudViewpage))
                    {
                        Task task = Task.Factory.StartNewTCS(tcs1 =>
                        {
                            try
                            {
                                Picker picker = PickerManager.Instance.GetPicker(tabData.pickerAuthId);

                                /// Check whether cloud load complete
                                Task<Picker> checkWhetherCloudLoadCompleteTask = null;
                                int shareFilesSpecialVirtualFolder = Convert.ToInt32(VirtualSpecialFolder.VirtualSharedFolder);
                                // A picker that is not found may simply not be loaded yet, and
                                // shared-files tabs depend on the account list. Both cases wait
                                // for cloud loading and then look the picker up again.
                                if (picker == null || tabData.virtualSpecialFolder == shareFilesSpecialVirtualFolder)
                                {
                                    checkWhetherCloudLoadCompleteTask = cloudloadCompleteTask.ContinueWith(task1 =>
                                    {
                                        if (task1.Status == TaskStatus.RanToCompletion)
                                        {
                                            return PickerManager.Instance.GetPicker(tabData.pickerAuthId);                                                
                                        }
                                        else if (task1.Status == TaskStatus.Faulted)
                                        {
                                            // A faulted or cancelled load ends this tab's check
                                            // the same way, and the tab is removed later.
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
                                    checkWhetherCloudLoadCompleteTask = Task<Picker>.Factory.CompletedTask(picker);
                                }
                                
                                /// Validate tab's cloud entries
                                checkWhetherCloudLoadCompleteTask.ContinueWithTCS(tcs1, (picker1) =>
                                {
                                    // Normal-folder tabs also fetch their folder by id. A folder
                                    // that is not loaded yet is loaded first, and the tab's task
                                    // completes through that load.
                                    if (tabData.virtualSpecialFolder == Convert.ToInt32(VirtualSpecialFolder.NormalFolder))
                                    {
                                        ICloudFolder folderEntry = picker1.ServiceInternal.GetFolderById(tabData.folderId, string.Empty);
                                        if (!folderEntry.Loaded)
                                        {
                                            /// If specific cloud folder is not loaded, then load folder.
                                            folderEntry.Load().IgnoreExceptions().CompleteWithTCS(tcs1);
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
                                // A synchronous throw fails only this tab's check instead of
                                // escaping the loop.
                                tcs1.SetException(ex);
                            }
                        });

                        // The task stored in map is the one the status test below reads.
                        map.Add(tabData, task.IgnoreExceptions());
                    }
                    else
                    {
                        map.Add(tabData, Task.Factory.CompletedTask());
                    }
                }

                /// Check tab's each cloud tab's entry validation
                Task.Factory.ContinueWhenAll( map.Values.ToArray(), _ =>
                {
                    foreach (var item in map)
                    {
                        // A tab is dropped when its check did not run to completion, when it is a
                        // shared-files tab and GetPickers(21) returns none, or when its picker is
                        // missing or fails ValidatePicker for the root context's owner. Removing
                        // from tabDatas here is fine because the loop walks map.
                        if (item.Value.Status != TaskStatus.RanToCompletion || !this.ValidateShareFiles((VirtualSpecialFolder) item.Key.virtualSpecialFolder))
                        {
                            filePaneTabsData.tabDatas.Remove(item.Key);
                        }
                        else if(!string.IsNullOrEmpty(item.Key.pickerAuthId))
                        {
                            Picker picker = PickerManager.Instance.GetPicker(item.Key.pickerAuthId);
                            if (picker == null || !PickerManager.Instance.ValidatePicker(picker, this._filePaneViewModel.RootContext.Owner, false))
                            {
                                filePaneTabsData.tabDatas.Remove(item.Key);
                            }
                        }
                    }

                    /// Update selectedIndex
                    filePaneTabsData.selectedIndex = filePaneTabsData.tabDatas.IndexOf(selectedItem);

                    /// Cache Revised TabDatas
                    StoreFilePaneTabsDataHelper.SaveFilePaneTabsData(filePaneTabsData);

                    // Completes the outer task with the object that was passed in, now trimmed and
                    // re-indexed.
                    tcs.SetResult(filePaneTabsData);
                });
            });
        }

        /// <summary>
        /// Returns false only for a shared-files tab when GetPickers(21) returns an empty array;
        /// every other kind passes.
        /// </summary>
        private bool ValidateShareFiles(VirtualSpecialFolder virtualSpecialFolder)
        {
            if (virtualSpecialFolder == VirtualSpecialFolder.VirtualSharedFolder)
            {
                if (PickerManager.Instance.GetPickers(21).Length == 0)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Completes at once when the root context is not loading; otherwise it completes on the
        /// next OnLoadingComplete.
        /// </summary>
        private Task WaitForCloudLoadComplete()
        {
            return Task.Factory.StartNewTCS(tcs =>
            {
                if (!this._filePaneViewModel.RootContext.LoadingProgress)
                {
                    tcs.SetResult();
                }
                else
                {
                    // Declared before it is assigned so the lambda can refer to itself and
                    // unsubscribe after its first call.
                    Action action = null;
                    action = () =>
                    {
                        tcs.SetResult();
                        this._filePaneViewModel.RootContext.OnLoadingComplete -= action;
                    };

                    this._filePaneViewModel.RootContext.OnLoadingComplete += action;
                }
            });
        }

        /// <summary>
        /// There is no bounds check: index must be a valid position in Tabs, and that tab must have
        /// a frame in the map.
        /// </summary>
        private void SelectTab(int index)
        {
            this._filePaneTabControl.SelectedTabIndex = index;
            this.CurrentFrame = this._tabItemFramMap[Tabs[index]] as Frame;
        }

        /// <summary>
        /// Persists only pinned tabs, in map insertion order. A tab not opened this session
        /// re-saves its StoredTabData as it is. An opened tab is described by the page its frame
        /// now shows, starting from root defaults. For pinned A, unpinned B and pinned C with C
        /// selected, the saved list is [A, C] and centerIndex is 1; if the selected tab is not
        /// pinned, centerIndex stays 0.
        /// </summary>
        public void SaveTabDatas()
        {
            int centerIndex = 0;
            int index = 0;
            // SelectedTabIndex is used unchecked, so a tab must be selected.
            WpfTabItem selectedItem = this.Tabs[this._filePaneTabControl.SelectedTabIndex];
            
            TabDatas tabDatas = new TabDatas();
            foreach (WpfTabItem tabItem in this._tabItemFramMap.Keys)
            {
                if (tabItem.IsPinned)
                {
                    Frame frame = this._tabItemFramMap[tabItem] as Frame;
                    if (frame != null)
                    {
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

                        if(tabItem.IsLoaded)
                        {
                            if (frame.NavigationService == null)
                            {
                                // An opened tab whose frame has no NavigationService is left out
                                // of both the saved list and the index count.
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
                                FilePaneCloudViewModel filePaneCloudViewModel = (content as FilePaneCloudView).DataContext as FilePaneCloudViewModel;
                                if (filePaneCloudViewModel != null && filePaneCloudViewModel.CurrentFolder != null)
                                {
                                    IPickerEntry pickerEntry = filePaneCloudViewModel.CurrentFolder.Entry;
                                    // Virtual folders have no inner Entry, so their own Id is
                                    // saved along with their virtual kind. Real folders save the
                                    // inner entry's Id instead.
                                    if (pickerEntry.Entry == null)
                                    {
                                        tabData.folderId = pickerEntry.Id;
                                        if (pickerEntry is PickerEntry.VirtualFrequentPickerFolder)
                                        {
                                            tabData.virtualSpecialFolder = Convert.ToInt32(VirtualSpecialFolder.VirtualFrequentFolder);
                                        }
                                        else if (pickerEntry is PickerEntry.VirtualSharedFilesFolder)
                                        {
                                            tabData.virtualSpecialFolder = Convert.ToInt32(VirtualSpecialFolder.VirtualSharedFolder);
                                        }
                                    }
                                    else
                                    {
                                        tabData.folderId = pickerEntry.Entry.Id;
                                    }

                                    tabData.pickerAuthId = filePaneCloudViewModel.CurrentFolder.Picker.PickerAuthId;
                                }
                                else if (tabItem.StoredTabData != null)
                                {
                                    // With no view model or open folder, the tab falls back to its
                                    // stored data, and viewPage is then set to cloud on that same
                                    // object.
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

                        // index counts the saved tabs before the selected one, so it ends as the
                        // selected tab's position in tabDatas.
                        if (tabItem == selectedItem)
                        {
                            centerIndex = index;
                        }
                        else
                        {
                            ++index;
                        }
                    }
                }
            }

            QuavoTorFilePaneTabs filePaneTabsData = new QuavoTorFilePaneTabs()
            {
                selectedIndex = centerIndex,
                tabDatas = tabDatas
            };

            StoreFilePaneTabsDataHelper.SaveFilePaneTabsData(filePaneTabsData);
        }

        /// <summary>
        /// Restores the stored page of the selected tab. That tab is marked loaded if it has stored
        /// data.
        /// </summary>
        public void NavigateToSeletectedStoredTabViewPage()
        {
            int index = this._filePaneTabControl.SelectedTabIndex;
            WpfTabItem wpfTabItem = this.Tabs[index];
            this.NavigateToSortedTabByTabItem(wpfTabItem);
        }

        public void AddNewTabAndSelect()
        {
            // Adding raises CollectionChanged, which creates the frame that SelectLastTab then
            // reads.
            this.Tabs.Add(new WpfTabItem());
            this.SelectLastTab();
        }

        /// <summary>
        /// The left and right moves only scroll the tab strip through the control; the order of
        /// Tabs does not change.
        /// </summary>
        private void TabMoveRight()
        {
            this.ScrollViewerMoveRight();
        }

        private void TabMoveLeft()
        {
            this.ScrollViewerMoveLeft();
        }

        private void ScrollViewerMoveRight()
        {
            this._filePaneTabControl.ScrollViewerMoveRight();
        }

        private void ScrollViewerMoveLeft()
        {
            this._filePaneTabControl.ScrollViewerMoveLeft();
        }
        #endregion


        #endregion

        #region private
        private void Notify(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}
