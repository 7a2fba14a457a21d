/*
 * Drives one file-pane tab that browses a cloud, local or network location through a
 * WpfCloudNavigator, and exposes the bound state and actions for its toolbar, search box, drag and
 * drop, zip, delete and shortcut features. The constructor wires the navigator with this pane's
 * owner, executors and file watcher, and subscribes to navigator, notifier, undo and watcher
 * events. InitCloudViewModels must run after the list, tree and breadcrumb controls are assigned,
 * because it passes them to the child view models. UninitCloudViewModel removes every subscription
 * and also runs when the navigator returns to the root page. The current folder belongs to the
 * navigator and is read from it on every access, so each handler sees the folder that is current
 * at that moment.
 */
namespace CloudStoragePicker.V240.WPFUI.ViewModel.FilePane
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Timers;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Interop;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using CloudStorageService;
    using CloudStoragePicker.V240.WPFUI.Commands.FilePane;
    using CloudStoragePicker.V240.WPFUI.Controls.FilePaneCloudControls;
    using CloudStoragePicker.V240.WPFUI.Model;
    using CloudStoragePicker.PickerEntry;
    using CloudStoragePicker.WPFUI;
    using CloudStoragePickerPaneUI.Properties;
    using ShellAPI;

    using CloudStoragePicker.V240.WPFUI.Controls;

    /// <summary>
    /// CloudStorageViewModel class.
    /// Using  the following namespace, because the type of viewCommands property is used as datacontext,
    /// We should avoid  type inherit and genric type be obfuscated. So we give [Reflection.Obfuscation(Exclude = true)] 
    /// to This Class, properties and methods.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
#pragma warning disable 0618
    public class FilePaneCloudViewModel : FilePaneViewModelBase,
#pragma warning restore 0618
        IFilePaneCloudViewModel,
        IWpfCloudPreNavigateEventHandler,
        IWpfCloudNavigateEventHandler,
        IWpfCloudUpdateEventHandler,
        IWpfCloudSearchEventHandler
    {
        #region fields
        /// <summary>
        /// Represents the IsFolderSelected Property.
        /// </summary>
        private bool _isFolderSelected;

        /// <summary>
        /// Represents the EnableManageFilesButton Property.
        /// </summary>
        private bool _enableManageFilesButton;

        /// <summary>
        /// Represents the IsShowConvertToPDFMenuItem Property
        /// </summary>
        private bool _isShowConvertToPDFMenuItem;

        /// <summary>
        /// Represents the IsShowCombinePDFMenuItem Property
        /// </summary>
        private bool _isShowCombinePDFMenuItem;

        /// <summary>
        /// Represents the IsShowResizePhotosMenuItem Property
        /// </summary>
        private bool _isShowResizePhotosMenuItem;

        /// <summary>
        /// Represents the IsShowConvertPhotosMenuItem Property
        /// </summary>
        private bool _isShowConvertPhotosMenuItem;

        /// <summary>
        /// Represents the IsShowWatermarkMenuItem Property
        /// </summary>
        private bool _isShowWatermarkMenuItem;

        /// <summary>
        /// Represents the IsShowRemovePersonalDataMenuItem Property
        /// </summary>
        private bool _isShowRemovePersonalDataMenuItem;

        /// <summary>
        /// Represents the WpfTreeEntries Property.
        /// </summary>
        private WpfTreeEntries _treeViewEntries;

        /// <summary>
        /// Represents the BackButtonToolTip Property.
        /// </summary>
        private string _backButtonToolTip;

        /// <summary>
        /// Represents the EnableSearchTextBox Property.
        /// </summary>
        private bool _enableSearchTextBox;

        /// <summary>
        /// Represents the EnableOpenSearchButton Property.
        /// </summary>
        private bool _enableOpenSearchButton;

        /// <summary>
        /// Represents the IsShowOpenSearchButton Property.
        /// </summary>
        private bool _isShowOpenSearchButton;

        /// <summary>
        /// Represents the IsShowSearchCloseButton Property.
        /// </summary>
        private bool _isShowSearchCloseButton;

        /// <summary>
        /// Represents the IsShowProgressBar Property.
        /// </summary>
        private bool _isShowProgressBar;

        /// <summary>
        /// Represents the IsShowSearchText Property.
        /// </summary>
        private bool _isShowSearchText;

        /// <summary>
        /// Represents the IsShowSearching Property.
        /// </summary>
        private bool _isShowSearching;

        /// <summary>
        /// Represents the IsShowSearchCancel Property.
        /// </summary>
        private bool _isShowSearchCancel;

        /// <summary>
        /// Represents the IsShowSearchComplete Property.
        /// </summary>
        private bool _isShowSearchComplete;

        /// <summary>
        /// Represents the IsShowSearchFaulted Property.
        /// </summary>
        private bool _isShowSearchFaulted;

        /// <summary>
        /// Represents the IsShowSearchTools Property.
        /// </summary>
        private bool _isShowSearchTools;

        /// <summary>
        /// Represents the IsShowSearchTooltip Property.
        /// </summary>
        private bool _isShowSearchTooltip;

        /// <summary>
        /// Represents the SearchTooltip Property.
        /// </summary>
        private string _searchTooltip;

        /// <summary>
        /// Represents the IsShowSearchButton Property.
        /// </summary>
        private bool _isShowSearchButton = true;

        /// <summary>
        /// Represents the FolderTask Property
        /// </summary>
        private Task<WpfCloudFolder> _folderTask;

        /// <summary>
        /// Represents the FilesSortListBoxComparer Property.
        /// </summary>
        private FilesSortListBoxComparer _filesSortListBoxComparer;
        
        /// <summary>
        /// Represents the InitSelectItems Property.
        /// </summary>
        private string[] _initSelectItems;

        /// <summary>
        /// Represents the EnterFolderAnimation Property
        /// </summary>
        private Action _enterFolderAnimation;

        /// <summary>
        /// Represents the AdjustAddtoZipDropdownMenu Property
        /// </summary>
        private Action _adjustAddtoZipDropdownMenu;

        /// <summary>
        /// Represents the ViewModelCommands Property 
        /// </summary>
        private FilePaneCloudViewCommandModel _viewModelCommands;

        /// <summary>
        /// Represents the file system watcher.
        /// </summary>
        public SystemWatcherManager _fileSystemWatcher;



        /// <summary>
        /// Represents the search option.
        /// </summary>
        private SearchFileDateModified _searchFileDateModified = SearchFileDateModified.SearchFileDateModifiedOff;
        /// <summary>
        /// Search filters start in their Off state; ParserSearchCondition adds nothing for a filter
        /// that is Off, and ExitSearchExecuteAction puts all three back to Off.
        /// </summary>
        private SearchFileKind _searchFileKind = SearchFileKind.SearchFileKindOff;
        private SearchFileSize _searchFileSize = SearchFileSize.SearchFileSizeOff;

        /// <summary>
        /// Represents the wpf navigator instance.
        /// </summary>
        private WpfCloudNavigator _wpfNavigator;

        

        /// <summary>
        /// Indicates whether the FilePane need show the treeview
        /// When change the CrumbFolder, need update the property.
        /// </summary>
        private bool _treeViewVisible = true;

        /// <summary>
        /// Represents the search option whether search all subfolders
        /// </summary>
        private bool _isSearchAllSubfolders = true;

        /// <summary>
        /// Represents the search option.
        /// </summary>
        private bool _isSearchFileContents;
        /// <summary>
        /// These two flags are forced to false for cloud pickers and copied from the stored
        /// advanced search options for other pickers, both in UpdateSearchToolsOptions.
        /// </summary>
        private bool _isSearchSystemFiles;
        private bool _isSearchZippedFolders;

        /// <summary>
        /// Record the currnt Search Text
        /// </summary>
        private string _currentSearchingText = string.Empty;

        /// <summary>
        /// Debounce timer for re-sorting by date taken; FilePane_OnLoadDataTakenEventHandler
        /// creates it on the first load event and the tick handler disposes it and sets it back to
        /// null.
        /// </summary>
        private System.Timers.Timer _sortByDateTakenTimer;
        /// <summary>
        /// Guards creating and restarting the debounce timer, because load notifications can arrive
        /// from more than one thread.
        /// </summary>
        private readonly object _lockSortByDateTakenTimer = new object();
        #endregion

        #region constructor/destructor
        /// <summary>
        /// Initializes a new instance of the FilePaneCloudViewModel class.
        /// </summary>
        /// <param name="rootContext">
        /// The root context information.
        /// </param>
        /// <param name="backButtonAnimation">
        /// Back animation action.
        /// </param>
        /// <param name="enterFolderAnimation">
        /// enter folder animation
        /// </param>
        /// <param name="adjustAddtoZipDropdownMenu">
        /// adjust AddtoZip dropdown menu position animation
        /// </param>
        public FilePaneCloudViewModel(WpfCloudNavigator wpfNavigator, FilePaneViewModel filePaneViewModel, Task<WpfCloudFolder> folderTask,
            Picker picker, Action<bool> adjustPaneCursor, string[] initSelectItems, Action<bool, EventHandler, bool> backButtonAnimation,
            Action enterFolderAnimation, Action adjustAddtoZipDropdownMenu)
#pragma warning disable 0618
            : base(filePaneViewModel, adjustPaneCursor)
#pragma warning restore 0618
        {
            // The tree is hidden for external pickers; UpdateStatus recomputes this on each
            // navigation from the folder's own picker.
            this.TreeViewVisible = picker.Type != PickerType.External; //update the property
            this._folderTask = folderTask;
            this._initSelectItems = initSelectItems;
            // The comparer takes the sort column, date column and direction from the root context
            // as they are when the pane is built.
            this._filesSortListBoxComparer = new FilesSortListBoxComparer(RootContext.SortPropertyName,
                RootContext.DefaultColumnsDatePropertyName, RootContext.IsAscendingSort);
            this._enterFolderAnimation = enterFolderAnimation;
            this._adjustAddtoZipDropdownMenu = adjustAddtoZipDropdownMenu;
            this.BackButtonToolTip = string.Empty;          
            // FinishEdit is called back by the edit manager when an in-place rename ends, and it
            // forwards the selected entry to the context menu view model.
            this.EditManager = new FilePaneEditManager(this.FinishEdit);

            // These handlers are attached to a process-wide singleton, which keeps this instance
            // reachable until UninitCloudViewModel detaches them.
            FilePaneNotifier.Instance.OnDeletedHandler += FilePane_OnDeletedHandler;
            FilePaneNotifier.Instance.OnRenamedHandler += FilePane_OnRenamedHandler;
            FilePaneNotifier.Instance.OnLoadDataTakenEventHandler += FilePane_OnLoadDataTakenEventHandler;

            // The watcher starts disabled; NotifyCurrentFolder points it at each new current
            // folder's system path.
            this._fileSystemWatcher = new SystemWatcherManager();
            this._fileSystemWatcher.Changed += FileSystemWatcher_EventHandle;
            UndoContext.OnChange += UndoOnChange;

            // Tree data is shared through the WpfDataManager singleton, so every pane reads the
            // same tree entries.
            _treeViewEntries = WpfDataManager.Instance.TreeViewEntires;

            // The navigator does the loading and listing work, so it needs this pane's window
            // owner, executors, root view model and watcher before any navigation starts.
            _wpfNavigator = wpfNavigator;
            _wpfNavigator.WinOwner = Owner;
            _wpfNavigator.Executor = _executor;
            _wpfNavigator.ExternalExecutor = _externalExecutor;
            _wpfNavigator.RootViewModel = filePaneViewModel;
            _wpfNavigator.FileSystemWatcher = _fileSystemWatcher;
            _wpfNavigator.BackRootPageAnimation = backButtonAnimation;
            // Pre-navigate builds the breadcrumb, navigate and update refresh the toolbar state,
            // and pre-update can veto a refresh of a folder that has vanished.
            _wpfNavigator.WpfCloudPreNavigateEvent += WpfCloudPreNavigateEventHandlHandler;
            _wpfNavigator.WpfCloudNavigateEvent += WpfCloudNavigateEventHandlHandler;
            _wpfNavigator.WpfCloudUpdateEvent += WpfCloudUpdateEventHandlHandler;
            _wpfNavigator.PreUpdateEvent += WpfCloudPreUpdateEventHandleHandler;
            // Returning to the root page tears this view model down through UninitCloudViewModel,
            // which also detaches this same handler.
            _wpfNavigator.NavigateRootPageEvent += UninitCloudViewModel;
            _wpfNavigator.NotifyPropertyEvent += NotifyPropertyEvent;

            #region Event WpfCloudSearchEvent
            // Search progress, exit and refresh requests come from the navigator and drive the
            // search button and status flags below.
            _wpfNavigator.WpfCloudSearchEvent += WpfCloudSearchEventHandlHandler;
            _wpfNavigator.ExitSearchEvent += ExitSearchExecuteAction;
            _wpfNavigator.RefreshSearchEvent += RefreshSearchAction;
            #endregion
        }

        /// <summary>
        /// Initialize cloud view models
        /// </summary>
        public void InitCloudViewModels()
        {
            // The context menu view model is created first because the breadcrumb, tree and list
            // view models each receive a reference to it; the control properties must already be
            // set because they are handed over here.
            this.ContextMenuViewModel = new FilePaneCloudContextMenuViewModel(_wpfNavigator, this._filePaneViewModel, _adjustPaneCursor);
            this.ContextMenuViewModel.NavigateListBox = NavigateListBox;
            this.ContextMenuViewModel.FilesSortListBox = FilesSortListBox;
            this.ContextMenuViewModel.EditManager = EditManager;

            // The breadcrumb shares the navigator and the navigate list box so that clicks on a
            // crumb navigate this same pane.
            this.BreadcrumbViewModel = new FilePaneBreadcrumbViewModel();
            this.BreadcrumbViewModel.WpfNavigator = _wpfNavigator;
            this.BreadcrumbViewModel.NavigateListBox = NavigateListBox;
            this.BreadcrumbViewModel.ContextMenuViewModel = this.ContextMenuViewModel;

            // The tree view model is initialised with the navigator, the tree control and the
            // shared edit manager before its other references are assigned.
            this.TreeViewModel = new FilePaneCloudTreeViewModel(this._filePaneViewModel, _adjustPaneCursor);
            this.TreeViewModel.InitCloudTreeViewModel(this._wpfNavigator, FilesTreeView, EditManager);
            this.TreeViewModel.WpfNavigator = _wpfNavigator;
            this.TreeViewModel.ContextMenuViewModel = ContextMenuViewModel;

            // The list view model uses the same list control and edit manager as the context menu,
            // so renames started from either place end in FinishEdit.
            this.ListViewModel = new FilePaneCloudListViewModel(this._wpfNavigator, this._filePaneViewModel, _adjustPaneCursor);
            this.ListViewModel.FilesSortListBox = FilesSortListBox;
            this.ListViewModel.EditManager = EditManager;
            this.ListViewModel.ContextMenuViewModel = ContextMenuViewModel;
        }
        

        /// <summary>
        /// Uninitialize cloud view models
        /// </summary>
        public void UninitCloudViewModel()
        {
            // Clearing the crumbs first leaves the breadcrumb bar empty after the pane leaves this
            // location.
            BreadcrumbViewModel.NavigateEntries.Clear();

            // Each removal mirrors a subscription made in the constructor; a handler left attached
            // would keep running against this retired instance.
            FilePaneNotifier.Instance.OnDeletedHandler -= FilePane_OnDeletedHandler;
            FilePaneNotifier.Instance.OnRenamedHandler -= FilePane_OnRenamedHandler;
            FilePaneNotifier.Instance.OnLoadDataTakenEventHandler -= FilePane_OnLoadDataTakenEventHandler;

            UndoContext.OnChange -= UndoOnChange;
            _wpfNavigator.WpfCloudPreNavigateEvent -= WpfCloudPreNavigateEventHandlHandler;
            _wpfNavigator.WpfCloudNavigateEvent -= WpfCloudNavigateEventHandlHandler;
            _wpfNavigator.WpfCloudUpdateEvent -= WpfCloudUpdateEventHandlHandler;
            _wpfNavigator.PreUpdateEvent -= WpfCloudPreUpdateEventHandleHandler;
            _wpfNavigator.NavigateRootPageEvent -= UninitCloudViewModel;
            _wpfNavigator.NotifyPropertyEvent -= NotifyPropertyEvent;

            #region Event remove: WpfCloudSearchEvent 
            _wpfNavigator.WpfCloudSearchEvent -= WpfCloudSearchEventHandlHandler;
            _wpfNavigator.ExitSearchEvent -= ExitSearchExecuteAction;
            _wpfNavigator.RefreshSearchEvent -= RefreshSearchAction;
            #endregion

            // Enable(false, null) stops watching any path; the file pane is then switched back to
            // its manage-files panel state.
            this._fileSystemWatcher.Changed -= FileSystemWatcher_EventHandle;
            this._fileSystemWatcher.Enable(false, null);
            this._filePaneViewModel.SetManageFilePanel(true);
        }
        #endregion

        #region properties
        /// <summary>
        /// Gets or sets FilePaneEditManager
        /// </summary>
        public FilePaneEditManager EditManager
        {
            // Assigned only in the constructor, so every child view model receives the same
            // manager instance.
            get;
            private set;
        }
        /// <summary>
        /// Gets or sets FilesSortListBox
        /// </summary>
        public CloudListViewControl FilesSortListBox { get; set; }

        /// <summary>
        /// Gets or sets navigate ListBox
        /// </summary>
        public System.Windows.Controls.ListBox NavigateListBox { get; set; }

        /// <summary>
        /// Gets or sets FilesTreeView
        /// </summary>
        public CloudTreeViewControl FilesTreeView { get; set; }

        /// <summary>
        /// Gets wpf navigator.
        /// </summary>
        public WpfCloudNavigator WpfNavigator
        {
            get
            {
                return this._wpfNavigator;
            }
        }

        /// <summary>
        /// Gets file system watcher.
        /// </summary>
        public SystemWatcherManager FileSystemWatcher
        {
            get
            {
                return this._fileSystemWatcher;
            }
        }

        /// <summary>
        /// Gets or sets IsSearchAllSubFolders 
        /// </summary>
        public bool IsSearchAllSubFolders
        {
            // The four search-scope flags are plain fields with no change notification;
            // UpdateSearchToolsOptions and AdjustRibbonButton set them, and
            // ClickSearchExecuteAction reads them into a SearchOptions snapshot.
            get { return _isSearchAllSubfolders; }
            set { _isSearchAllSubfolders = value; }
        }

        public bool IsSearchFileContents
        {
            get { return _isSearchFileContents; }
            set { _isSearchFileContents = value; }
        }

        public bool IsSearchSystemFiles
        {
            get { return _isSearchSystemFiles; }
            set { _isSearchSystemFiles = value; }
        }

        public bool IsSearchZippedFolders
        {
            get { return _isSearchZippedFolders; }
            set { _isSearchZippedFolders = value; }
        }

        /// <summary>
        /// Gets or sets CurrentSearchingText 
        /// </summary>
        public string CurrentSearchingText
        {
            // Holds the query of the search now running or last started; ClickSearchExecuteAction
            // ignores a request whose parsed text equals it, and it is reset to empty when a
            // search ends, is closed or is exited so the same text can run again.
            get { return _currentSearchingText; }
            set { _currentSearchingText = value; }
        }

        /// <summary>
        /// Gets or sets SearchBox 
        /// </summary>
        public System.Windows.Controls.TextBox SearchBox 
        { get; set; }
        #endregion

        #region Implement IFilePaneViewModel
        /// <summary>
        /// Gets or sets BreadcrumbViewModel
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = true)]
        public IFilePaneBreadcrumbViewModel BreadcrumbViewModel { get; private set; }

        /// <summary>
        /// Gets or sets ListViewModel
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = true)]
        public IFilePaneCloudListViewModel ListViewModel { get; private set; }

        /// <summary>
        /// Gets or sets TreeViewModel
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = true)]
        public IFilePaneCloudTreeViewModel TreeViewModel { get; private set; }

        /// <summary>
        /// Gets or sets ContextMenuViewModel
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = true)]
        public IFilePaneCloudContextMenuViewModel ContextMenuViewModel { get; private set; }

        /// <summary>
        /// Gets or sets EnableSearchTextBox
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = true)]
        public bool EnableSearchTextBox
        {
            // Each bindable flag below raises Notify only when the value actually changes, so
            // setting the same value again does not refresh bindings.
            get
            {
                return this._enableSearchTextBox;
            }

            private set
            {
                if (this._enableSearchTextBox != value)
                {
                    this._enableSearchTextBox = value;
                    this.Notify("EnableSearchTextBox");
                }
            }
        }

        /// <summary>
        /// Gets or sets EnableOpenSearchButton
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = true)]
        public bool EnableOpenSearchButton
        {
            get
            {
                return this._enableOpenSearchButton;
            }

            private set
            {
                if (this._enableOpenSearchButton != value)
                {
                    this._enableOpenSearchButton = value;
                    this.Notify("EnableOpenSearchButton");
                }
            }
        }

        /// <summary>
        /// Gets or sets IsShowOpenSearchButton
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = true)]
        public bool IsShowOpenSearchButton
        {
            get
            {
                return this._isShowOpenSearchButton;
            }

            private set
            {
                if (this._isShowOpenSearchButton != value)
                {
                    this._isShowOpenSearchButton = value;
                    this.Notify("IsShowOpenSearchButton");
                }
            }
        }

        /// <summary>
        /// Gets or sets search button tooltip 
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = true)]
        public string SearchButtonToolTip
        {
            get
            {
                // Computed on every read and not notified itself. Enabled button gives the support
                // text; disabled gives the not-supported text, unless the current entry reports
                // the SearchAll capability, in which case the text says only the current folder is
                // unsupported.
                string defaultToolTip = Resources.SUPPORT_SEARCH_BUTTON_TOOLTIP;
                if (!EnableOpenSearchButton)
                {
                    defaultToolTip = Resources.NOT_SUPPORT_SEARCH_BUTTON_TOOLTIP;
                    IPickerEntry entry = this.CurrentFolder.Entry;
                    if (entry != null && entry.Entry != null && entry.Entry.GetSearchCapability(SearchCapability.SearchAll))
                    {
                        defaultToolTip = Resources.CURRENT_FOLDER_NOT_SUPPORT_SEARCH_BUTTON_TOOLTIP;
                    }
                }

                return defaultToolTip;
            }
        }


        /// <summary>
        /// Gets or sets IsShowSearchButton
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = true)]
        public bool IsShowSearchButton
        {
            // Starts true; it is hidden while a search runs (ClickSearchExecuteAction) and shown
            // again when the search finishes, is closed or is exited.
            get
            {
                return this._isShowSearchButton;
            }

            private set
            {
                if (this._isShowSearchButton != value)
                {
                    this._isShowSearchButton = value;
                    this.Notify("IsShowSearchButton");
                }
            }
        }

        /// <summary>
        /// Gets or sets IsShowSearchCloseButton
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = true)]
        public bool IsShowSearchCloseButton
        {
            get
            {
                return this._isShowSearchCloseButton;
            }

            private set
            {
                if (this._isShowSearchCloseButton != value)
                {
                    this._isShowSearchCloseButton = value;
                    this.Notify("IsShowSearchCloseButton");
                }
            }
        }

        /// <summary>
        /// Gets or sets IsShowProgressBar
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = true)]
        public bool IsShowProgressBar
        {
            // The progress bar, searching, cancel, complete and faulted flags form the search
            // status display; ClickSearchExecuteAction, ClickSearchCloseExecuteAction,
            // ExitSearchExecuteAction and WpfCloudSearchEventHandlHandler each set the whole group
            // together.
            get
            {
                return this._isShowProgressBar;
            }

            private set
            {
                if (this._isShowProgressBar != value)
                {
                    this._isShowProgressBar = value;
                    this.Notify("IsShowProgressBar");
                }
            }
        }

        [System.Reflection.Obfuscation(Exclude = true)]
        public bool IsShowSearchText
        {
            get
            {
                return this._isShowSearchText;
            }

            private set
            {
                if (this._isShowSearchText != value)
                {
                    this._isShowSearchText = value;
                    this.Notify("IsShowSearchText");
                }
            }
        }

        [System.Reflection.Obfuscation(Exclude = true)]
        public bool IsShowSearching
        {
            get
            {
                return this._isShowSearching;
            }

            private set
            {
                if (this._isShowSearching != value)
                {
                    this._isShowSearching = value;
                    this.Notify("IsShowSearching");
                }
            }
        }

        [System.Reflection.Obfuscation(Exclude = true)]
        public bool IsShowSearchCancel
        {
            get
            {
                return this._isShowSearchCancel;
            }

            private set
            {
                if (this._isShowSearchCancel != value)
                {
                    this._isShowSearchCancel = value;
                    this.Notify("IsShowSearchCancel");
                }
            }
        }

        [System.Reflection.Obfuscation(Exclude = true)]
        public bool IsShowSearchComplete
        {
            get
            {
                return this._isShowSearchComplete;
            }

            private set
            {
                if (this._isShowSearchComplete != value)
                {
                    this._isShowSearchComplete = value;
                    this.Notify("IsShowSearchComplete");
                }
            }
        }

        [System.Reflection.Obfuscation(Exclude = true)]
        public bool IsShowSearchFaulted
        {
            get
            {
                return this._isShowSearchFaulted;
            }

            private set
            {
                if (this._isShowSearchFaulted != value)
                {
                    this._isShowSearchFaulted = value;
                    this.Notify("IsShowSearchFaulted");
                }
            }
        }

        [System.Reflection.Obfuscation(Exclude = true)]
        public bool IsShowSearchTooltip
        {
            get
            {
                return this._isShowSearchTooltip;
            }

            private set
            {
                if (this._isShowSearchTooltip != value)
                {
                    this._isShowSearchTooltip = value;
                    this.Notify("IsShowSearchTooltip");
                }
            }
        }

        /// <summary>
        /// Filled only by ShowSearchTooltip, for one specific picker id, together with
        /// IsShowSearchTooltip.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = true)]
        public string SearchTooltip
        {
            get
            {
                return this._searchTooltip;
            }

            private set
            {
                if (this._searchTooltip != value)
                {
                    this._searchTooltip = value;
                    this.Notify("SearchTooltip");
                }
            }
        }

        [System.Reflection.Obfuscation(Exclude = true)]
        public FilePaneCloudViewCommandModel ViewModelCommands
        {
            // Created lazily on first binding access and then reused, so every binding sees the
            // same command set for this pane.
            get
            {
                if (this._viewModelCommands == null)
                {
                    this._viewModelCommands = new FilePaneCloudViewCommandModel(this);
                }

                return this._viewModelCommands;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether it is selecting any folder.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = true)]
        public bool FolderSelected
        {
            get
            {
                return this._isFolderSelected;
            }

            // Unlike most flags here this setter is public, so other components can report folder
            // selection directly.
            set
            {
                if (this._isFolderSelected != value)
                {
                    this._isFolderSelected = value;
                    this.Notify("FolderSelected");
                } 
            }
        }

        /// <summary>
        /// property to determine whather a Manage Files button is enable or diable.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = true)]
        public bool EnableManageFilesButton
        {
            get
            {
                return this._enableManageFilesButton;
            }

            // UpdateStatus sets this to true after every completed navigation or update, and
            // ClickAddtoZipDropButtonExecuteAction will not open its menu while it is false.
            set
            {
                if (this._enableManageFilesButton != value)
                {
                    this._enableManageFilesButton = value;
                    this.Notify("EnableManageFilesButton");
                }
            }
        }

        /// <summary>
        /// Gets the index of history.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = true)]
        public int HistoryIndex
        {
            get
            {
                // Delegates to the navigator; bindings are refreshed when the navigator raises its
                // "HistoryIndex" notification through NotifyPropertyEvent.
                return _wpfNavigator.HistoryIndex;
            }
        }

        /// <summary>
        /// Gets the current displayed folder.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = true)]
        public WpfCloudFolder CurrentFolder
        {
            get
            {
                // Not cached: each read returns the navigator's current folder, and
                // NotifyPropertyEvent raises the change when the navigator reports one.
                return _wpfNavigator.CurrentFolder;
            }
        }

        /// <summary>
        /// Gets/sets tree view visible.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = true)]
        public bool TreeViewVisible
        {
            get
            {
                return _treeViewVisible;
            }
            set
            {
                if (_treeViewVisible != value)
                {
                    _treeViewVisible = value;
                    Notify("TreeViewVisible");
                }
            }
        }

        /// <summary>
        /// Gets/sets tree data.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = true)]
        public WpfTreeEntries TreeViewEntries
        {
            get
            {
                return this._treeViewEntries;
            }

            set
            {
                if (_treeViewEntries != value)
                {
                    _treeViewEntries = value;
                    Notify("TreeViewEntries");
                }
            }
        }

        [System.Reflection.Obfuscation(Exclude = true)]
        public string BackButtonToolTip
        {
            get
            {
                return _backButtonToolTip;
            }
            set
            {
                if (_backButtonToolTip != value)
                {
                    _backButtonToolTip = value;
                    Notify("BackButtonToolTip");
                }
            }
        }

        [System.Reflection.Obfuscation(Exclude = true)]
        public bool IsShowConvertToPDFMenuItem
        {
            get
            {
                // The stored disable-transform value is a bit mask; if the convert-to-PDF bit is
                // set the item is hidden no matter what the backing field holds. With the mask
                // holding that bit plus others, the AND is non-zero and the getter returns false.
                if ((PickerRegeditOperationForWPF.GetDisableTransform() & (int)PickerDisableTransformation.DIS_SPID_CONVERTTOPDF) > 0)
                    return false;

                return _isShowConvertToPDFMenuItem;
            }
            set
            {
                if (_isShowConvertToPDFMenuItem != value)
                {
                    _isShowConvertToPDFMenuItem = value;
                    Notify("IsShowConvertToPDFMenuItem");
                }
            }
        }

        [System.Reflection.Obfuscation(Exclude = true)]
        public bool IsShowCombinePDFMenuItem
        {
            get
            {
                // Same rule as above for the combine-PDF bit: a set bit overrides the stored
                // value, and the registry value is read again on every get.
                if ((PickerRegeditOperationForWPF.GetDisableTransform() & (int)PickerDisableTransformation.DIS_SPID_COMBINEPDF) > 0)
                    return false;

                return _isShowCombinePDFMenuItem;
            }
            set
            {
                if (_isShowCombinePDFMenuItem != value)
                {
                    _isShowCombinePDFMenuItem = value;
                    Notify("IsShowCombinePDFMenuItem");
                }
            }
        }

        [System.Reflection.Obfuscation(Exclude = true)]
        public bool IsShowResizePhotosMenuItem
        {
            get
            {
                // Same mask check, for the resize-photos bit.
                if ((PickerRegeditOperationForWPF.GetDisableTransform() & (int)PickerDisableTransformation.DIS_SPID_RESIZEPHOTOS) > 0)
                    return false;

                return _isShowResizePhotosMenuItem;
            }
            set
            {
                if (_isShowResizePhotosMenuItem != value)
                {
                    _isShowResizePhotosMenuItem = value;
                    Notify("IsShowResizePhotosMenuItem");
                }
            }
        }

        [System.Reflection.Obfuscation(Exclude = true)]
        public bool IsShowConvertPhotosMenuItem
        {
            get
            {
                // Same mask check, for the bit that covers converting photos to JPEG.
                if ((PickerRegeditOperationForWPF.GetDisableTransform() & (int)PickerDisableTransformation.DIS_SPID_CONVERTPHOTOSTOJPEG) > 0)
                    return false;

                return _isShowConvertPhotosMenuItem;
            }
            set
            {
                if (_isShowConvertPhotosMenuItem != value)
                {
                    _isShowConvertPhotosMenuItem = value;
                    Notify("IsShowConvertPhotosMenuItem");
                }
            }
        }

        [System.Reflection.Obfuscation(Exclude = true)]
        public bool IsShowWatermarkMenuItem
        {
            get
            {
                // Same mask check, for the watermark bit.
                if ((PickerRegeditOperationForWPF.GetDisableTransform() & (int)PickerDisableTransformation.DIS_SPID_WATERMARKPHOTOS) > 0)
                    return false;

                return _isShowWatermarkMenuItem;
            }
            set
            {
                if (_isShowWatermarkMenuItem != value)
                {
                    _isShowWatermarkMenuItem = value;
                    Notify("IsShowWatermarkMenuItem");
                }
            }
        }

        [System.Reflection.Obfuscation(Exclude = true)]
        public bool IsShowRemovePersonalDataMenuItem
        {
            get
            {
                // Same mask check, for the remove-personal-information bit.
                if ((PickerRegeditOperationForWPF.GetDisableTransform() & (int)PickerDisableTransformation.DIS_SPID_REMOVEPERSONALINFO) > 0)
                    return false;

                return _isShowRemovePersonalDataMenuItem;
            }
            set
            {
                if (_isShowRemovePersonalDataMenuItem != value)
                {
                    _isShowRemovePersonalDataMenuItem = value;
                    Notify("IsShowRemovePersonalDataMenuItem");
                }
            }
        }

		
		/// <summary>
		/// Shows the advanced search tools; it gates ClickSearchExecuteAction, decides whether exit
		/// sends the close message, and is cleared at the end of ExitSearchExecuteAction.
		/// </summary>
		[System.Reflection.Obfuscation(Exclude = true)]
        public bool IsShowSearchTools
        {
            get
            {
                return _isShowSearchTools;
            }
            set
            {
                if (_isShowSearchTools != value)
                {
                    _isShowSearchTools = value;
                    Notify("IsShowSearchTools");
                }
            }
        }

        /// <summary>
        /// The three filter properties store the value without notifying; they reach the UI only
        /// through the SearchMsgData sent by UpdateSearchToolsOptions.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = true)]
        public SearchFileSize SearchFileSize
        {
            get
            {
                return _searchFileSize;
            }
            set
            {
                if (_searchFileSize != value)
                {
                    _searchFileSize = value;
                }
            }
        }

        [System.Reflection.Obfuscation(Exclude = true)]
        public SearchFileKind SearchFileKind
        {
            get
            {
                return _searchFileKind;
            }
            set
            {
                if (_searchFileKind != value)
                {
                    _searchFileKind = value;
                }
            }
        }

        [System.Reflection.Obfuscation(Exclude = true)]
        public SearchFileDateModified SearchFileDateModified
        {
            get
            {
                return _searchFileDateModified;
            }
            set
            {
                if (_searchFileDateModified != value)
                {
                    _searchFileDateModified = value;
                }
            }
        }
        #endregion

        #region methods
        /// <summary>
        /// user file list event triggered.
        /// on change folder list.
        /// </summary>
        /// <param name="pickerAuthId">
        /// The authorized user id.
        /// </param>
        /// <param name="folderId">
        /// the folder identifier
        /// </param>
        public void FolderList(string pickerAuthId, string folderId)
        {
            // Refreshes only when both the account id and the folder id match the folder now
            // shown; a notification for any other folder is ignored.
            if (_wpfNavigator.Picker.PickerAuthId == pickerAuthId && this.CurrentFolder.Entry.Entry.Id == folderId)
            {
                _wpfNavigator.RefreshFolder(this.CurrentFolder);
            }
        }

        /// <summary>
        /// Go to the cloud storage provider root page
        /// </summary>
        public void BackFilePaneRootViewAction()
        {
            // The two false arguments are passed through unchanged; HandleException calls the same
            // method with true for an unauthorized account.
            _wpfNavigator.NavigateToFilePaneRootPage(false, false);
        }

        public void SelectedBarCheckboxExecuteAction(bool isChecked)
        {
            // Delegates to the context menu view model so that every select-all path goes through
            // one place.
            ContextMenuViewModel.SetSelectedStatusforEntries(isChecked);
        }

        /// <summary>
        /// Click AddtoZip button execute action
        /// </summary>
        public void ClickAddtoZipMainButtonExecuteAction()
        {
            // Authorization is checked on the calling thread first; the task is then run once
            // (retry count 0) and any failure is swallowed by IgnoreExceptions.
            if (!ContextMenuViewModel.CheckIsAuthorized())
                return;
            _executor.Invoke(() => { return ClickAddtoZipMainButtonTask(); },
                RetryStrategy.Create(false, retryCount: 0, retryInterval: 500)).IgnoreExceptions();
        }

        /// <summary>
        /// Add-to-zip flow: check the folder still exists, stop with a message for an empty folder,
        /// use the selection or, after confirmation, all entries, then hand the list to
        /// AddOpenToZip. Every branch completes the task source.
        /// </summary>
        private Task ClickAddtoZipMainButtonTask()
        {
            return Task.Factory.StartNewTCS(tcs =>
            {
                ContextMenuViewModel.CheckFolderExistWithinFrequentFolderTask().ContinueWithTCSInContext(tcs, () =>
                {
                    // An empty folder only shows the information message; the task still completes
                    // as success, not as cancelled.
                    if (this.FilesSortListBox.isEmptyFolder())
                    {
                        DisplayMessageForNoneItemSelected();
                        tcs.TrySetResult();
                        return;
                    }
                    else
                    {
                        // When nothing is selected the user is asked whether to take all entries;
                        // if the dialog returns false the list stays empty and the task ends with
                        // no action.
                        DownloadList downloadList = FilesSortListBox.CreateDownloadListForSelectedEntries();
                        if (downloadList.Count == 0)
                        {
                            if (DisplayMessageForDefaultAllItemSelected())
                            {
                                downloadList = FilesSortListBox.CreateDownloadListForAllEntries();
                            }
                        }

                        if (downloadList.Count != 0)
                        {
                            // For a single selected zip the first entry is loaded before the
                            // callback so it receives loaded entry data.
                            if (ListViewModel.IsSingleZipSelected)
                            {
                                downloadList[0].entry.Load().ContinueWithTCSInContext(tcs, () =>
                                {
                                    AddOpenToZip(downloadList);
                                    tcs.TrySetResult();
                                });
                            }
                            else
                            {
                                AddOpenToZip(downloadList);
                                tcs.TrySetResult();
                            }
                        }
                        else
                        {
                            // Reached when neither the selection nor the confirmed all-entries
                            // list holds any item.
                            tcs.TrySetResult();
                            return;
                        }
                    }
                });
            });
        }
        
        /// <summary>
        /// Click AddtoZip dropd button execute action
        /// </summary>
        public void ClickAddtoZipDropButtonExecuteAction()
        {
            // Same authorization gate as the main button; the menu also stays closed while the
            // manage-files button is disabled.
            if (!ContextMenuViewModel.CheckIsAuthorized())
                return;

            if (!this.EnableManageFilesButton)
            {
                return;
            }

            // The delegate was supplied to the constructor and positions the dropdown menu in the
            // view.
            _adjustAddtoZipDropdownMenu();
        }

        /// <summary>
        /// Expand filepane
        /// </summary>
        public void ExpandPaneExecuteAction(Button collapsedButton, Button expandButton)
        {
            // Toggles expansion, then focuses collapsedButton when the pane is now expanded and
            // expandButton when it is now collapsed.
            RootContext.IsExpand = !RootContext.IsExpand;
            if (RootContext.IsExpand)
            {
                collapsedButton.Focus();
            }
            else
            {
                expandButton.Focus();
            }

            // The crumbs are rebuilt and the list box is rebound to the new collection, because
            // the breadcrumb items depend on the expanded state.
            this.BreadcrumbViewModel.RefreshNavigateItems();

            this.BreadcrumbViewModel.NavigateListBox.ItemsSource = this.BreadcrumbViewModel.NavigateEntries;


            // The host is told the new expanded state before the list view model updates the
            // manage-files panel and options.
            RootContext.Callback.OnFilePaneMaximizeButton(RootContext.IsExpand);

            this.ListViewModel.SetManageFilePanel();
            this.ListViewModel.SetManageFilesOptions();
        }

        /// <summary>
        /// Hide filepane
        /// </summary>
        public void HideFilePaneExecuteAction()
        {
            // Keyboard focus is handed back to the hosting window's next tab stop before the host
            // hides the pane.
            RootContext.KeyboardInputSite.OnNoMoreTabStops(new TraversalRequest(FocusNavigationDirection.Next));
            RootContext.Callback.OnFilePaneHideButton();
        }

        /// <summary>
        /// click more options execute action
        /// </summary>
        public void MoreOptionsExecuteAction()
        {
            // Always expands rather than toggles, then asks the host to show the extra
            // file-management options.
            RootContext.IsExpand = true;
            this.BreadcrumbViewModel.RefreshNavigateItems();

            this.BreadcrumbViewModel.NavigateListBox.ItemsSource = this.BreadcrumbViewModel.NavigateEntries;


            RootContext.Callback.OnFilePaneMoreFMOptions();
            this.ListViewModel.SetManageFilePanel();
        }

        /// <summary>
        /// after convert file, open file pane. display convert file
        /// </summary>
        /// <param name="spid">
        /// Transformation spid
        /// </param>
        public void FilePaneTransform(int spid)
        {
            // The transformation id is passed through unchanged to the host callback.
            RootContext.Callback.OnFilePaneTransform(spid);
        }

        #region Add Items to Zip Execute Action
        /// <summary>
        /// The current folder is recorded as recent before the host runs the zip operation; a
        /// single selected zip is opened, anything else is added to a zip.
        /// </summary>
        private void AddOpenToZip(DownloadList downloadList)
        {
            FilesSortListBox.AddCurrentFolderToRecent();
            if (ListViewModel.IsSingleZipSelected)
            {
                RootContext.Callback.OnFilePaneAddButton(MenuItemOperation.OpenZipFile, downloadList);
            }
            else
            {
                RootContext.Callback.OnFilePaneAddButton(MenuItemOperation.AddToZipFile, downloadList);
            }
        }
        #endregion

        #region Context menu delegate ExecuteAction
        /// <summary>
        /// Context menu refresh folder delegate.
        /// </summary>
        /// <returns>
        /// The refresh execute action.
        /// </returns>
        public Action RefreshAction()
        {
            // The lambda reads CurrentFolder when it runs, not when it is created, so it always
            // refreshes the folder shown at that moment.
            return () => { _wpfNavigator.RefreshFolder(this.CurrentFolder).IgnoreExceptions(); };
        }

        /// <summary>
        /// Context menu delete files delegate.
        /// </summary>
        /// <returns>
        /// The delete execute action.
        /// </returns>
        public Action DeleteAction()
        {
            // Errors from deleting are swallowed; the returned action can be bound directly to a
            // menu item.
            return () => { DeleteFiles().IgnoreExceptions(); };
        }

        public void MoveDeleteAction(string[] includeFiles, string[] excludeFiles)
        {
            // The include and exclude patterns select which items under the selection are removed.
            DeleteMoveFiles(includeFiles, excludeFiles).IgnoreExceptions();
        }

        /// <summary>
        /// Delete selected files.
        /// </summary>
        private Task DeleteFiles()
        {
            // ConvertAll with "as" turns any selected item that is not a WpfCloudEntry into null;
            // the array keeps one slot per selected item.
            WpfCloudEntry[] deleteCloudEntries = Array.ConvertAll(FilesSortListBox.GetSelectedEntries(), item => item as WpfCloudEntry);

            if (Enumerable.Count(deleteCloudEntries) != 0)
            {
                // The selection is cleared after the move to the recycle bin, whether it succeeded
                // or not, on the synchronization context captured here, so this must be called
                // from the UI thread.
                return _wpfNavigator.MoveToRecycleBin(deleteCloudEntries, this.CurrentFolder, false)
                    .IgnoreExceptions()
                    .ContinueWith(_ => { ContextMenuViewModel.SetSelectedStatusforEntries(false); },
                                    CancellationToken.None, TaskContinuationOptions.ExecuteSynchronously,
                                    TaskScheduler.FromCurrentSynchronizationContext());
            }

            // With nothing selected an already completed task is returned, so callers can still
            // chain on it.
            return Task.Factory.CompletedTask();
        }

        /// <summary>
        /// The selection is expanded and filtered by the patterns, rebuilt as WpfCloudEntry
        /// objects, moved to the recycle bin, and then unselected; an empty filtered list completes
        /// at once.
        /// </summary>
        private Task DeleteMoveFiles(string[] includeFiles, string[] excludeFiles)
        {
            return Task.Factory.StartNewTCS((tcs) =>
            {
                DownloadList downloadList = FilesSortListBox.CreateDownloadListForSelectedEntries();
                FilterDeleteEntry(downloadList, includeFiles, excludeFiles).ContinueWithTCSInContext(tcs, (list) =>
                {
                    WpfCloudEntry[] deleteCloudEntries = GenerateFilteredWpfEntry(list);

                    if (Enumerable.Count(deleteCloudEntries) != 0)
                    {
                        _wpfNavigator.MoveToRecycleBin(deleteCloudEntries, this.CurrentFolder, false)
                        .IgnoreExceptions().ContinueWithTCS(tcs, () =>
                        {
                            ContextMenuViewModel.SetSelectedStatusforEntries(false);
                            tcs.TrySetResult();
                        }); // Unselect all items.
                    }
                    else
                    {
                        tcs.TrySetResult();
                    }
                });
            });
        }

        /// <summary>
        /// Each item is wrapped as a WpfCloudFolder or WpfCloudFile using the current folder's
        /// short description and icon images with the item's own picker; any entry that is not an
        /// ICloudFolder is treated as a file.
        /// </summary>
        private WpfCloudEntry[] GenerateFilteredWpfEntry(DownloadList downloadList)
        {
            List<WpfCloudEntry> wpfEntries = new List<WpfCloudEntry>();
            for (int i = 0; i < downloadList.Count; ++i)
            {
                DownloadItem item = downloadList[i];
                ICloudEntry entry = item.entry;
                if (entry is ICloudFolder)
                {
                    CloudPickerFolder pickerFolder = new CloudPickerFolder(this.CurrentFolder.Picker.ShortDesc, item.Picker, entry as ICloudFolder, null, this.CurrentFolder.Entry.IconImages);
                    wpfEntries.Add(new WpfCloudFolder(pickerFolder));
                }
                else
                {
                    CloudPickerFile pickerFile = new CloudPickerFile(this.CurrentFolder.Picker.ShortDesc, item.Picker, entry as ICloudFile, null, this.CurrentFolder.Entry.IconImages);
                    wpfEntries.Add(new WpfCloudFile(pickerFile));
                }
            }

            return wpfEntries.ToArray();
        }

        /// <summary>
        /// The first item decides the mode: a folder whose content is wanted is reloaded by id, its
        /// content expanded under the item's path and filtered with the last argument true;
        /// otherwise every item is filtered with it false. An empty list is returned unchanged.
        /// </summary>
        private Task<DownloadList> FilterDeleteEntry(DownloadList list, string[] includes, string[] excludes)
        {
            return Task<DownloadList>.Factory.StartNewTCS((tcs) =>
            {
                if (list.Count > 0)
                {
                    DownloadItem item = list[0];
                    ICloudEntry entry = item.entry;
                    if (item.folderContent && entry is ICloudFolder)
                    {
                        // The folder is fetched again by id and name from the service and loaded
                        // before its contents are expanded.
                        ICloudFolder realEntry = item.Picker.ServiceInternal.GetFolderById(entry.Id, entry.Name);
                        realEntry.Load().ContinueWithTCSInContext(tcs, () =>
                        {
                            // A null item path becomes an empty string before expansion.
                            FolderExpand.ExpandContent(new CloudPickerFolder(null, item.Picker, realEntry, null, null), item.path ?? string.Empty)
                            .IgnoreExceptions().ContinueWithTCSInContext(tcs, (array) =>
                            {
                                var downloadList = PickerManager.Filter(new DownloadList(array), includes, excludes, true);
                                tcs.TrySetResult(downloadList);
                            });
                        });
                    }
                    else
                    {
                        // The output array has one slot per input item and keeps the input order.
                        DownloadItem[] itemArray = new DownloadItem[list.Count];

                        for (int i = 0; i < list.Count; i++)
                        {
                            DownloadItem downloadItem = list[i];
                            ICloudEntry downloadEntry;
                            // User-level file and folder entries are looked up again by id and
                            // name through the first item's picker service; other entries are
                            // passed through as they are.
                            if (downloadItem.entry is UserCloudFile)
                            {
                                downloadEntry = item.Picker.ServiceInternal.GetFileById(downloadItem.entry.Id, downloadItem.entry.Name);
                            }
                            else if (downloadItem.entry is UserCloudFolder)
                            {
                                downloadEntry = item.Picker.ServiceInternal.GetFolderById(downloadItem.entry.Id, downloadItem.entry.Name);
                            }
                            else 
                            {
                                downloadEntry = downloadItem.entry;
                            }

                            // Picker, path and folder-content flag are copied from the original
                            // item; only the entry may be replaced.
                            itemArray[i] = new DownloadItem(downloadItem.Picker,
                                downloadEntry,
                                downloadItem.path,
                                downloadItem.folderContent);
                        }
                        var downloadList = PickerManager.Filter(new DownloadList(itemArray), includes, excludes, false);
                        tcs.TrySetResult(downloadList);
                    }
                }
                else
                {
                    tcs.TrySetResult(list);
                }
            });
        }
        #endregion

        #region private methods
        /// <summary>
        /// Called after every navigation and every completed update to bring the tree, zip,
        /// manage-files and search controls in line with the folder now shown.
        /// </summary>
        private void UpdateStatus(WpfCloudFolder folder)
        {            
            this.TreeViewVisible = folder.Picker.Type != PickerType.External;

            // Add-to-zip stays enabled unless the picker is a network drive and the current folder
            // has an empty system path, as it does at the network root.
            this.ContextMenuViewModel.EnableAddToZipButton = _wpfNavigator.Picker.Type != PickerType.NetworkDrive
                || this.CurrentFolder.SystemPath != string.Empty;

            this.EnableManageFilesButton = true;

            // On Vista the open-search button is always hidden; the other search checks below are
            // skipped entirely.
            if (UIFeature.IsVista)
            {
                this.IsShowOpenSearchButton = false;
            }
            else
            {
                IPickerEntry entry = this.CurrentFolder.Entry;
                // Search is unavailable in the virtual frequent and shared-files folders, in an
                // empty folder, and where the entry does not allow content search.
                if (entry is VirtualFrequentPickerFolder
                    || entry is VirtualSharedFilesFolder
                    || folder.Entries.Count == 0
                    || !entry.Entry.GetCapability(EntryCapability.AllowContentSearch))
                {
                    this.IsShowOpenSearchButton = false;
                    this.EnableOpenSearchButton = false;
                }
                else
                {
                    // While the search box is open the open-search button is hidden. It is also
                    // disabled when the entry supports SearchAll: for example, box closed and
                    // SearchAll true gives shown but disabled.
                    this.IsShowOpenSearchButton = !this.EnableSearchTextBox;
                    this.EnableOpenSearchButton = !this.EnableSearchTextBox
                                                      && !entry.Entry.GetSearchCapability(SearchCapability.SearchAll);
                }

                // An open search box is closed when the folder has no entries, and the host is
                // told through the close-search message.
                if (this.EnableSearchTextBox && folder.Entries.Count == 0)
                {
                    var searchMsgData = new SearchMsgData { msgType = SearchMsgType.OpenOrCloseSearch, isOpenSearch = false };
                    this.SendSearchMsg(searchMsgData);
                    this.IsShowOpenSearchButton = false;
                    this.EnableSearchTextBox = false;
                    this.IsShowSearchTools = false;
                }
            }

            this.ContextMenuViewModel.SetListBoxCustomSort();
            this.ListViewModel.SetManageFilePanel();
            this.ListViewModel.SetManageFilesOptions();
            // false is passed for includeUnExpaded, so only tree nodes already expanded are
            // searched for the current folder.
            this.SelectItemInTreeView(false);

            // The unzip-to-folder button follows CanUnzipToCurrentFolder for the folder just
            // shown.
            this.RootViewModel.IsShowUnzipToFolderButton = CanUnzipToCurrentFolder();
        }

        /// <summary>
        /// Check whether the current cloud storage folder can be unzipped.
        /// </summary>
        /// <returns></returns>
        public bool CanUnzipToCurrentFolder()
        {
            // No folder, or one of the virtual frequent and shared-files folders, gives false
            // before any picker checks.
            if (this.CurrentFolder == null)
            {
                return false;
            }

            IPickerEntry entry = this.CurrentFolder.Entry;

            if (entry is VirtualFrequentPickerFolder || entry is VirtualSharedFilesFolder)
            {
                return false;
            }

            if (this.CurrentFolder.Picker != null)
            {
                // The picker's creator id is cast to PickerId to compare it with the listed
                // providers.
                PickerId pickerId = (PickerId)this.CurrentFolder.Picker.PickerCreatorId;

                // The "Unzip To Folder" feature doesn't support the "Root" folder of these cloud storages,
                // nor the first level below the root of the Google drives.
                if ((pickerId == PickerId.pidCloudApp
                        || pickerId == PickerId.pidDropbox
                        || pickerId == PickerId.pidBox
                        || pickerId == PickerId.pidDrive
                        || pickerId == PickerId.pidCloudMeCN
                        || pickerId == PickerId.pidCandy
                        || pickerId == PickerId.pidCloudMeJP
                        || pickerId == PickerId.pidNemo
                        || pickerId == PickerId.pidOneDrive
                        || pickerId == PickerId.pidOneDriveBusiness
                        || pickerId == PickerId.pidSharePoint
                        || pickerId == PickerId.pidEgnyte)
                    && entry.Parent == null
                    || (entry.Parent != null
                        && (pickerId == PickerId.pidGoogleDrive || pickerId == PickerId.pidGSuiteDrive)
                        && entry.Parent.Parent == null))
                {
                    // Because && binds tighter than ||, this is reached for a root folder (no
                    // parent) of any of the first listed ids, or for a folder whose parent has no
                    // parent under either of the two drive ids in the second group.
                    return false;
                }
            }

            // Otherwise unzipping is allowed exactly where a new folder can be created.
            return this.CurrentFolder.SupportNewFolder;
        }

        /// <summary>
        /// Internal Drop To Target Folder
        /// </summary>
        /// <param name="targetFolder">
        /// the taget folder
        /// </param>
        /// <param name="dataObject">
        /// the data to drop
        /// </param>
        /// <param name="dragArgs">
        /// DragDrop event argument
        /// </param>
        /// <returns>
        /// The internal drop to target folder.
        /// </returns>
        public DragDropEffects InternalDropToTargetFolder(WpfCloudFolder targetFolder, IDataObject dataObject, DragEventArgs dragArgs)
        {
            // Only data that carries an in-process drag source can be handled here; anything else
            // gives None.
            IWPFDragSource dragSource = WpfDragDropHelper.GetDragSource(dataObject as System.Runtime.InteropServices.ComTypes.IDataObject);

            if (dragSource == null)
            {
                return DragDropEffects.None;
            }

            DownloadList dragList = dragSource.DragItems;
            WpfCloudFolder dragItemsParent = dragSource.DragItemsParent;

            // A target that refuses these items ends the drop with no effect;
            // CanDropToTargetFolder has already shown the message.
            if (!CanDropToTargetFolder(dragList, targetFolder))
            {
                return DragDropEffects.None;
            }

            string[] successfulFileIds = null;

            // Ctrl held always means copy.
            bool isControlDown = (dragArgs.KeyStates & DragDropKeyStates.ControlKey) == DragDropKeyStates.ControlKey;

            // Hold SHIFT key and allow DropEffects.Move, set IsMove flag to TRUE
            bool isShiftDown = (dragArgs.KeyStates & DragDropKeyStates.ShiftKey) == DragDropKeyStates.ShiftKey
                               && (dragArgs.AllowedEffects & DragDropEffects.Move) == DragDropEffects.Move;

            // Move needs no Ctrl, the same account as the first dragged item or Shift with Move
            // allowed, and a known source parent. Example: same account, no keys, parent known
            // gives move; a different account with no keys gives copy.
            bool isMove = !isControlDown
                          && (dragList[0].pickerAuthId == targetFolder.Picker.PickerAuthId || isShiftDown)
                          && dragItemsParent != null;

            // The copy or move runs later on the dispatcher, so the drop handler returns at once;
            // with no dispatcher nothing is transferred.
            this.Dispatcher?.BeginInvoke(new Action(() =>
                {
                    bool isCancel = true;
                    try
                    {
                        if (dragList.Count > 0)
                        {
                            // MoveCopyFile returns false when the user cancels; isCancel stays
                            // true if it throws or the list is empty.
                            isCancel = !WPFPickerManager.Instance.MoveCopyFile(
                                this.Owner,
                                dragList,
                                targetFolder.Entry,
                                isMove,
                                MoveCopyOptions.OverwriteNoDialog,
                                out successfulFileIds,
                                RootContext,
                                targetFolder.Entry,
                                false);
                        }
                    }
                    catch (Exception exception)
                    {
                        // Loss of network and connection failures, seen as the inner exception,
                        // are not reported here; any other exception is shown to the user.
                        if (!(exception.InnerException is CloudNoNetworkConnnectionException)
                    && !(exception.InnerException is CloudConnectFailureException))
                        {
                            FlatMessageWindows.DipsplayExceptionMessage(this.RootContext.Owner, exception);
                        }
                    }

                    // The move succeeded, clear the moved entries from the drag source folder.
                    if (isMove && !isCancel && dragItemsParent != null)
                    {
                        // After a successful move the moved entries are removed from the source
                        // folder's list so it does not keep showing them.
                        dragItemsParent.ClearDeletedEntry(dragList);
                    }

                    // Runs even after a failure or a cancel, so the view is always refreshed or
                    // navigated.
                    this.GoDropTargetFolder(targetFolder, isCancel, successfulFileIds);
                }));

            // The intended effect is written into the data object for the shell, while the value
            // returned to WPF is None for a move and Copy otherwise.
            WpfDragDropHelper.SetShellRelatedProtocolData(dataObject as System.Runtime.InteropServices.ComTypes.IDataObject, isMove ? DragDropEffects.Move : DragDropEffects.Copy);

            // Bug fix: remote drive->local folder with control button, the source file should not be deleted and returns
            // DragDropEffects.None.
            return isMove ? DragDropEffects.None : DragDropEffects.Copy;
        }

        /// <summary>
        /// After a drop: refresh when the target is the current folder, refresh on cancel,
        /// otherwise go to the target and select the transferred items. A sub-library target is
        /// first replaced by its default folder.
        /// </summary>
        private void GoDropTargetFolder(WpfCloudFolder targetFolder, bool isCancel, string[] successfulFileIds)
        {
            ISubLibrary subLibrary = targetFolder.Entry.Entry as ISubLibrary;
            bool isSubLibrarySpecial = false;

            if (subLibrary != null)
            {
                ICloudFolder subLibraryFolder = subLibrary.DefaultFolder;
                // Wait blocks the calling thread, normally the UI thread, until the default folder
                // and all of its parents are loaded.
                CloudFileExtension.LoadWithAllParent(subLibraryFolder).Wait();
                targetFolder = new WpfCloudFolder(
                    new FakePickerFolder(
                        targetFolder.Entry.Picker.ShortDesc,
                        targetFolder.Entry.Picker,
                        subLibraryFolder,
                        targetFolder.Entry.IconImages));

                isSubLibrarySpecial = true;
            }

            // The current folder is refreshed in place and the transferred ids are selected; no
            // navigation takes place.
            if (this.CurrentFolder == targetFolder)
            {
                // Copy/move entries to current folder refresh
                _wpfNavigator.FolderListAndFocus(this.CurrentFolder, successfulFileIds, false, true, null, FolderListActionEnum.Refresh);
                return;
            }

            // Selection is cleared before any refresh or navigation away from the current folder.
            ContextMenuViewModel.SetSelectedStatusforEntries(false);

            if (isCancel)
            {
                _wpfNavigator.FolderListAndFocus(this.CurrentFolder, null, false, true, null, FolderListActionEnum.Refresh);
                return;
            }

            // localresult and external result is not the same.
            if (successfulFileIds != null && successfulFileIds.Length > 0)
            {
                // With no successful ids nothing further happens, so the pane stays on the folder
                // it already showed.
                if (isSubLibrarySpecial == false)
                {
                    _wpfNavigator.NavigateToFolder(targetFolder, targetFolder.Entry.Id, successfulFileIds,
                        FolderListActionEnum.GotoFolder);
                }
                else
                {
                    // Sub libraries is not directly under cloud storage root page(because its parent is fake folder).
                    // FolderListAndFocus will not build the crumb path when the parent folder is not the real CloudPickerFolder.
                    // So, we create the path folder descending order and update all crumb by the second parameter
                    // by using NavigateToPath. 
                    BreadcrumbViewModel.NavigateToPath(targetFolder, successfulFileIds);
                }
            }
        }

        // It's no need to check the correctness of the folder any more, they already done in callback functions.
        /// <summary>
        /// External Drop To Target Folder
        /// </summary>
        /// <param name="targetFolder">
        /// the target folder
        /// </param>
        /// <param name="dataObject">
        /// The dataObject.
        /// </param>
        /// <param name="dragArgs">
        /// The drag arguments.
        /// </param>
        /// <returns>
        /// The external drop to target folder.
        /// </returns>
        public DragDropEffects ExternalDropToTargetFolder(WpfCloudFolder targetFolder, IDataObject dataObject, DragEventArgs dragArgs)
        {
            // Public entry point for file drops from outside; it completes by calling
            // GoDropTargetFolder with the result.
            return ExternalDropToTargetFolder(targetFolder, dataObject, dragArgs,
                (isCancel, successfulFileIDs) => 
                {
                    GoDropTargetFolder(targetFolder, isCancel, successfulFileIDs);
                });
        }

        /// <summary>
        /// Turns dropped file-system paths into download items, decides move or copy the way the
        /// shell does, runs the transfer on the dispatcher, then calls navigateToFolder with the
        /// cancel flag and the successful ids.
        /// </summary>
        private DragDropEffects ExternalDropToTargetFolder(WpfCloudFolder targetFolder, IDataObject dataObject, DragEventArgs dragArgs, Action<bool, string[]> navigateToFolder)
        {
            // Only the file-drop format is read; other data gives None.
            string[] filePaths = dataObject.GetData(DataFormats.FileDrop) as string[];
            if (filePaths == null)
            {
                return DragDropEffects.None;
            }
            // Any temporary download folder named by the data object is deleted after the
            // transfer, whether it succeeded or failed.
            string downloadFolder = WpfDragDropHelper.GetDownloadFolder(dataObject as System.Runtime.InteropServices.ComTypes.IDataObject);

            // filePath and dropTargetFolder.PickerFolder.SystemPath are all real system path, and we also can get the drive info from them.
            string dragDiskName = this.GetDiskOrRemoteMachineName(filePaths[0]);
            bool isMove = false;
            // For a non-cloud target a drop on the same drive or remote machine defaults to move.
            // Example: "C:\a.txt" onto a folder under "C:\b" compares "C:" with "C:" and moves; a
            // target with no drive name never moves.
            if (targetFolder.Entry.Picker.Type != PickerType.Cloud)
            {
                string targetFolderPath = targetFolder.SystemPath;
                string targetFolderDiskName = this.GetDiskOrRemoteMachineName(targetFolderPath);
                isMove = targetFolderDiskName.Length > 0 && targetFolderDiskName == dragDiskName;
            }

            bool isControlDown = (dragArgs.KeyStates & DragDropKeyStates.ControlKey) == DragDropKeyStates.ControlKey;

            // Hold SHIFT key and allow DropEffects.Move, set IsMove flag to TRUE
            bool isShiftDown = (dragArgs.KeyStates & DragDropKeyStates.ShiftKey) == DragDropKeyStates.ShiftKey
                               && (dragArgs.AllowedEffects & DragDropEffects.Move) == DragDropEffects.Move;

            // Shift can turn a copy into a move, and Ctrl turns either into a copy.
            isMove = (isMove || isShiftDown) && !isControlDown;

            List<DownloadItem> dowloadItems = new List<DownloadItem>();
            Picker localPicker = PickerManager.Instance.GetLocalPicker(PickerType.LocalDrive);
            Picker uncPicker = PickerManager.Instance.GetLocalPicker(PickerType.NetworkDrive);

            // The picker for every path is chosen from the first path's disk name: a UNC prefix
            // selects the network-drive picker, anything else the local-drive picker.
            foreach (string path in filePaths)
            {
                Picker pickerForDir = dragDiskName.StartsWith(@"\\") ? uncPicker : localPicker;

                ICloudEntry cloudEntry = null;

                // Paths that are neither an existing file nor an existing directory are skipped,
                // so the list can be shorter than filePaths.
                if (File.Exists(path))
                {
                    cloudEntry = pickerForDir.ServiceInternal.GetFileById(path);
                }
                else if (Directory.Exists(path))
                {
                    cloudEntry = pickerForDir.ServiceInternal.GetFolderById(path);
                }

                if (cloudEntry != null)
                {
                    var downloadItem = new DownloadItem(pickerForDir, cloudEntry, string.Empty, false);
                    dowloadItems.Add(downloadItem);
                }
            }
            DownloadList dragItems = new DownloadList(dowloadItems.ToArray());

            // Same target check as the internal drop, made after the items are resolved.
            if (!CanDropToTargetFolder(dragItems, targetFolder))
            {
                return DragDropEffects.None;
            }

            string[] successfulFileIDs = null;

            this.Dispatcher?.BeginInvoke(new Action(() =>
                {
                    bool isCancel = true;

                    Exception actualException = null;
                    try
                    {
                        // The final false is passed straight to PickerManager.MoveCopyFile.
                        isCancel = !PickerManager.Instance
                            .MoveCopyFile(
                                this.Owner,
                                dragItems,
                                targetFolder.Entry,
                                isMove,
                                MoveCopyOptions.OverwriteNoDialog,
                                out successfulFileIDs,
                                false);
                    }
                    catch (Exception exception)
                    {
                        // exception(CloudStorage Exceptions) may be in taskexception wrapper
                        actualException = exception;
                        // Peels wrappers that each hold exactly one inner exception. Example: an
                        // AggregateException holding one AggregateException that holds a timeout
                        // gives the timeout; a wrapper with two inner exceptions is kept and shown
                        // as it is.
                        while (actualException is AggregateException)
                        {
                            var ae = (AggregateException)actualException;
                            if (ae.InnerExceptions.Count == 1)
                            {
                                actualException = ae.InnerExceptions[0];
                            }
                            else
                            {
                                break;
                            }
                        }

                        // Network, connection and unauthorized errors are not reported in a
                        // dialog; every other exception is shown.
                        if (!(actualException is CloudNoNetworkConnnectionException)
                            && !(actualException is CloudConnectFailureException)
                            && !(actualException is CloudUnauthorizedAccessException))
                        {
                            FlatMessageWindows.DipsplayExceptionMessage(this.RootContext.Owner, actualException);
                        }
                    }
                    finally
                    {
                        // The temporary folder is deleted recursively, including everything under
                        // it.
                        if (!string.IsNullOrEmpty(downloadFolder) && Directory.Exists(downloadFolder))
                        {
                            Directory.Delete(downloadFolder, true);
                        }
                    }

                    // The pane's root window is brought to the foreground after a drop that came
                    // from another application.
                    NativeMethods.SetForegroundWindow(NativeMethods.GetAncestor(this.Owner, 2 /* GA_ROOT */));
                    navigateToFolder(isCancel, successfulFileIDs);
                }));

            WpfDragDropHelper.SetShellRelatedProtocolData(dataObject as System.Runtime.InteropServices.ComTypes.IDataObject, isMove ? DragDropEffects.Move : DragDropEffects.Copy);
            // Same effect rules as the internal drop: the shell is told Move or Copy, and WPF is
            // told None for a move.
            return isMove ? DragDropEffects.None : DragDropEffects.Copy;
        }

        /// <summary>
        /// For a target whose picker id is pidCloudApp every item must have a .zip or .zipx
        /// extension, compared case-insensitively. Example: "a.ZIP" passes, while "docs" with no
        /// extension shows the not-supported message and returns false at once.
        /// </summary>
        private bool CanDropToTargetFolder(DownloadList downloadList, WpfCloudFolder targetFolder)
        {
            // not supporting adding non-zipped folder to CloudApp's zipped folder
            if (targetFolder.Picker.PickerCreatorId == (int)PickerId.pidCloudApp)
            {
                for (int i = 0; i < downloadList.Count; i++)
                {
                    string extension = Path.GetExtension(downloadList[i].entry.Name);
                    if (string.IsNullOrEmpty(extension) || (!extension.ToLower().Equals(".zip") && !extension.ToLower().Equals(".zipx")))
                    {
                        FlatMessageWindows.DipsplayExceptionMessage(this.RootContext.Owner, new CloudArchiveFileNotSupportedException(string.Empty, null), false);
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Drop the dragged items into the folder a link file points to.
        /// </summary>
        /// <param name="targetLinkFile">
        /// The link file dropped on.
        /// </param>
        /// <returns>
        /// The drop effect.
        /// </returns>
        public DragDropEffects DropToLinkFile(WpfCloudFile targetLinkFile, IDataObject dataObject, DragEventArgs e)
        {
            IPickerFolder targetFolder = null;
            try
            {
                // Result blocks until the link is parsed; a link to something other than a folder
                // leaves targetFolder null.
                targetFolder = PickerEntryParser.WpfParser.ParseLink(this.RootContext.Owner, targetLinkFile.Entry as IPickerFile).Result as IPickerFolder;
            }
            catch (Exception exception)
            {
                // A parse error is shown later on the dispatcher, and the method then returns
                // None.
                this.Dispatcher?.BeginInvoke(
                    new Action(() =>
                        {
                            FlatMessageWindows.DipsplayExceptionMessage(this.RootContext.Owner, exception);
                        }));
            }

            if (targetFolder != null)
            {
                WpfCloudFolder targetWpfFolder = new WpfCloudFolder(targetFolder);
                // An in-process drag is handled exactly like a drop on a folder; only outside
                // files take the external path with the custom completion below.
                if (WpfDragDropHelper.IsInprocessData(dataObject as System.Runtime.InteropServices.ComTypes.IDataObject)
                    && WpfDragDropHelper.GetDragSource(dataObject as System.Runtime.InteropServices.ComTypes.IDataObject) != null)
                {
                    return InternalDropToTargetFolder(targetWpfFolder, dataObject, e);
                }

                // The completion differs from GoDropTargetFolder: it navigates with the link
                // file's id rather than the target folder's id and has no current-folder or
                // sub-library special cases.
                return ExternalDropToTargetFolder(targetWpfFolder, dataObject, e,
                    (isCancel, successfulFileIDs) =>
                    {
                        ContextMenuViewModel.SetSelectedStatusforEntries(false);
                        if (isCancel)
                        {
                            _wpfNavigator.FolderListAndFocus(this.CurrentFolder, null, false, true, null, FolderListActionEnum.Refresh);
                            return;
                        }

                        // localresult and external result is not the same.
                        if (successfulFileIDs != null && successfulFileIDs.Length > 0)
                        {
                            _wpfNavigator.NavigateToFolder(targetWpfFolder, targetLinkFile.Entry.Id, successfulFileIDs, FolderListActionEnum.GotoFolder);
                        }
                    });
            }

            return DragDropEffects.None;
        }

        /// <summary>
        /// Drop the dragged items into a zip file.
        /// </summary>
        /// <param name="zipFile">
        /// The zip file dropped on.
        /// </param>
        /// <returns>
        /// The drop effect.
        /// </returns>
        public DragDropEffects DropToZipFile(WpfCloudFile zipFile, IDataObject dataObject, DragEventArgs dragArgs)
        {
            // Builds the drag list either from an in-process drag source or from dropped file
            // paths, then adds the items to the zip on the dispatcher; any other data gives None.
            DownloadList dragList = null;

            bool isControlDown = (dragArgs.KeyStates & DragDropKeyStates.ControlKey) == DragDropKeyStates.ControlKey;

            // Hold SHIFT key and allow DropEffects.Move, set IsMove flag to TRUE
            bool isShiftDown = (dragArgs.KeyStates & DragDropKeyStates.ShiftKey) == DragDropKeyStates.ShiftKey
                               && (dragArgs.AllowedEffects & DragDropEffects.Move) == DragDropEffects.Move;

            bool isMove = false;

            WpfCloudFolder sourceFolder = null;
            WpfCloudEntry[] dragEntries = null;
            if (WpfDragDropHelper.IsInprocessData(dataObject as System.Runtime.InteropServices.ComTypes.IDataObject)
                    && WpfDragDropHelper.GetDragSource(dataObject as System.Runtime.InteropServices.ComTypes.IDataObject) != null)
            {
                IWPFDragSource dragSource = WpfDragDropHelper.GetDragSource(dataObject as System.Runtime.InteropServices.ComTypes.IDataObject);

                if (dragSource == null)
                {
                    return DragDropEffects.None;
                }

                dragList = dragSource.DragItems;
                sourceFolder = dragSource.DragItemsParent;
                dragEntries = new WpfCloudEntry[dragList.Count];
                dragEntries = dragSource.DragEntries;
                if (dragEntries == null || dragEntries.Length == 0)
                {
                    return DragDropEffects.None;
                }

                // In this method move requires Shift: no Ctrl, Shift with Move allowed, and a
                // known source folder. Dropping with no keys always copies.
                isMove = (isControlDown == false) && (isShiftDown) && (sourceFolder != null);
            }
            else if (dataObject.GetData(DataFormats.FileDrop) is string[] filePaths)
            {
                // The entries array is sized to the number of paths, so a path that no longer
                // exists leaves a null slot.
                dragEntries = new WpfCloudEntry[filePaths.Length];
                string downloadFolder = WpfDragDropHelper.GetDownloadFolder(dataObject as System.Runtime.InteropServices.ComTypes.IDataObject);

                // filePath and dropTargetFolder.PickerFolder.SystemPath are all real system path, and we also can get the drive info from them.
                string dragDiskName = this.GetDiskOrRemoteMachineName(filePaths[0]);
                List<DownloadItem> dowloadItems = new List<DownloadItem>();
                Picker localPicker = PickerManager.Instance.GetLocalPicker(PickerType.LocalDrive);
                Picker uncPicker = PickerManager.Instance.GetLocalPicker(PickerType.NetworkDrive);

                int index = 0;

                foreach (string path in filePaths)
                {
                    // As in the external folder drop, the first path's disk name picks the local
                    // or UNC picker for every path.
                    Picker pickerForDir = dragDiskName.StartsWith(@"\\") ? uncPicker : localPicker;
                    ICloudEntry cloudEntry = null;

                    if (File.Exists(path))
                    {
                        cloudEntry = pickerForDir.ServiceInternal.GetFileById(path);
                    }
                    else if (Directory.Exists(path))
                    {
                        cloudEntry = pickerForDir.ServiceInternal.GetFolderById(path);
                    }

                    if (cloudEntry != null)
                    {
                        if (cloudEntry is ICloudFile)
                        {
                            // Each file is loaded synchronously while messages keep pumping, so
                            // the UI stays responsive during the load.
                            cloudEntry.Load().WaitWithMsgPump();
                            CloudPickerFile file = new CloudPickerFile((this.CurrentFolder.Picker as Picker).ShortDesc, pickerForDir, cloudEntry as ICloudFile, null, this.CurrentFolder.Entry.IconImages);
                            dragEntries[index++] = new WpfCloudFile(file);
                        }
                        else if (cloudEntry is ICloudFolder)
                        {
                            // Folders are loaded with all of their parents before they are
                            // wrapped.
                            cloudEntry.LoadWithAllParent().WaitWithMsgPump();
                            CloudPickerFolder folder = new CloudPickerFolder((this.CurrentFolder.Picker as Picker).ShortDesc, pickerForDir, cloudEntry as ICloudFolder, null, this.CurrentFolder.Entry.IconImages);
                            dragEntries[index++] = new WpfCloudFolder(folder);
                        }

                        // The source folder is taken only from the parent of the first path that
                        // resolves; later paths do not change it.
                        if (sourceFolder is null)
                        {
                            string parentFolder = Path.GetDirectoryName(path);
                            ICloudFolder folder = pickerForDir.ServiceInternal.GetFolderById(parentFolder);
                            sourceFolder = this.GetExternalSourceFolder(folder, pickerForDir);
                        }

                        var downloadItem = new DownloadItem(pickerForDir, cloudEntry, string.Empty, false);
                        dowloadItems.Add(downloadItem);
                    }
                }

                dragList = new DownloadList(dowloadItems.ToArray());

                isMove = (isControlDown == false) && (isShiftDown) && (sourceFolder != null);
            }
            else
            {
                return DragDropEffects.None;
            }

            // The transfer runs later on the dispatcher; isCancel stays true when the list is
            // empty or the call throws.
            this.Dispatcher?.BeginInvoke(new Action(() =>
                {
                    bool isCancel = true;
                    try
                    {
                        if (dragList.Count > 0)
                        {
                            isCancel = !WPFPickerManager.Instance
                                            .MoveCopyToZipFile(dragList, zipFile.Entry,
                                                isMove, dragEntries, sourceFolder, this);
                        }
                    }
                    catch (Exception exception)
                    {
                        // As in the internal drop, network and connection failures seen as the
                        // inner exception are not shown.
                        if (!(exception.InnerException is CloudNoNetworkConnnectionException)
                         && !(exception.InnerException is CloudConnectFailureException))
                        {
                            FlatMessageWindows.DipsplayExceptionMessage(this.RootContext.Owner, exception);
                        }
                    }

                    if (isMove && !isCancel && sourceFolder != null)
                    {
                        // After a successful move the moved entries are removed from the source
                        // folder's list.
                        sourceFolder.ClearDeletedEntry(dragList);
                    }
                }));

            WpfDragDropHelper.SetShellRelatedProtocolData(dataObject as System.Runtime.InteropServices.ComTypes.IDataObject, isMove ? DragDropEffects.Move : DragDropEffects.Copy);

            // Bug fix: remote drive->local folder with control button, the source file should not be deleted and returns
            // DragDropEffects.None.
            return isMove ? DragDropEffects.None : DragDropEffects.Copy;
        }

        /// <summary>
        /// Recursively copies srcFolder into a folder of the same name under destFolderParent,
        /// creating it when missing and overwriting files of the same name.
        /// </summary>
        private void CopyFolder(DirectoryInfo srcFolder, string destFolderParent)
        {
            var destFolder = Path.Combine(destFolderParent, srcFolder.Name);
            DirectoryInfo destDirInfo = new DirectoryInfo(destFolder);
            if (!destDirInfo.Exists)
            {
                destDirInfo.Create();
            }

            foreach (var item in srcFolder.GetFileSystemInfos())
            {
                if (item is FileInfo)
                {
                    var destFilePath = Path.Combine(destFolder, item.Name);
                    (item as FileInfo).CopyTo(destFilePath, true);
                }
                else if (item is DirectoryInfo)
                {
                    this.CopyFolder(item as DirectoryInfo, destFolder);
                }
            }
        }

        /// <summary>
        /// Returns the drive or machine prefix of a path. "C:\x\y" gives "C:", "\\server\share\f"
        /// gives "\\server", and "\\server" with no further backslash or a path with no colon gives
        /// an empty string.
        /// </summary>
        private string GetDiskOrRemoteMachineName(string path)
        {
            if (path.StartsWith(@"\\"))
            {
                int last = path.IndexOf(@"\", 2);
                if (last >= 0)
                {
                    return path.Substring(0, last);
                }
            }
            else
            {
                int last = path.IndexOf(":");
                if (last >= 0)
                {
                    return path.Substring(0, last + 1);
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Display Information message when zip to root folder or none item selected.
        /// </summary>
        private bool DisplayMessageForNoneItemSelected()
        {
            // Shows the add-to-zip warning with the standard information icon and a single OK
            // button, and returns the dialog result.
            BitmapSource bitmapSource = Imaging.CreateBitmapSourceFromHIcon(
                System.Drawing.SystemIcons.Information.Handle,
                Int32Rect.Empty,
                BitmapSizeOptions.FromEmptyOptions());

            return FlatMessageBox.ShowDialog(
                Owner,
                 CloudStoragePicker.Properties.Resources.WARNING_FILE_PANE_ADD_TO_ZIP,
                 bitmapSource,
                 CloudStoragePicker.Properties.Resources.IDENTIFYKEY_OK, null,
                 false);
        }

        /// <summary>
        /// Display Information message when none item selected.
        /// </summary>
        private bool DisplayMessageForDefaultAllItemSelected()
        {
            // Returns the dialog result; ClickAddtoZipMainButtonTask switches to all entries only
            // when it is true.
            BitmapSource bitmapSource = Imaging.CreateBitmapSourceFromHIcon(
                System.Drawing.SystemIcons.Information.Handle, 
                Int32Rect.Empty,
                BitmapSizeOptions.FromEmptyOptions());

            return FlatMessageBox.ShowDialog(
                Owner,
                 CloudStoragePickerPaneUI.Properties.Resources.WARNING_FILE_PANE_ADD_ALL_TO_ZIP,
                 bitmapSource,
                 CloudStoragePicker.Properties.Resources.IDENTIFYKEY_OK, null,
                 false);
        }
        #endregion
        #endregion
        public DownloadList GetCurrentFolderAsDownloadList()
        {
            // Wraps the current folder itself as a one-item download list.
            return ContextMenuViewModel.CreateSingleDownloadList(CurrentFolder);
        }

        public int GetCloudProviderId()
        {
            // Reads the creator id from the current folder's picker entry.
            return this.CurrentFolder.Entry.GetPickerCreatorId();
        }

        /// <summary>
        /// Returns the selected items, with folders expanded by RecurseListItems unless expandMode
        /// is None. Inside the virtual frequent folder it returns an empty list and canceled true.
        /// </summary>
        public DownloadList GetSelectedDownloadList(ExpandMode expandMode, out bool canceled, bool sharedFileLoadRealFullPath = false)
        {
            if (ContextMenuViewModel.CheckFolderExistWithinFrequentFolder())
            {
                DownloadList dl = new DownloadList();
                canceled = true;
                return dl;
            }

            bool isCanceled = false;
            DownloadList downloadList = FilesSortListBox.CreateDownloadListForSelectedEntries(sharedFileLoadRealFullPath);

            if (expandMode != ExpandMode.None)
            {
                // Only folder items are queued for expansion; files are already in the list.
                Queue<DownloadItem> pickerFolderQueue = new Queue<DownloadItem>();
                for (int i = 0; i < downloadList.Count; i++)
                {
                    if (downloadList[i].entry is ICloudFolder)
                    {
                        pickerFolderQueue.Enqueue(downloadList[i]);
                    }
                }

                // The progress window's cancel button is tied to the token; canceled is read after
                // Run returns.
                ProgressForm.Run(Owner == IntPtr.Zero ? null : new Win32Window(Owner),
                    ProgressForm.Options.CanCel | ProgressForm.Options.StopCloseImmediately,
                    Resources.LOADING_TITLE, string.Empty, CloudStoragePicker.Properties.Resources.DUPLICATE_FILE_CANCEL,
                    (windowOwner, cancellationToken, progress) =>
                    {
                        CancellationTokenRegistration ctr = new CancellationTokenRegistration();
                        Task recurseListItemsTask = Task.Factory.StartNewTCS((tcs) =>
                        {
                            if (cancellationToken.CanBeCanceled && !cancellationToken.IsCancellationRequested)
                            {
                                // Cancelling clears the list, cancels the task and sets the flag,
                                // so the caller gets an empty list with canceled true.
                                ctr = cancellationToken.Register(() =>
                                {
                                    downloadList.Clear();
                                    tcs.TrySetCanceled();
                                    isCanceled = true;
                                }, true);
                                // The registration is made before recursion starts, so a cancel at
                                // any point during it is seen.
                                PickerManager.RecurseListItems(expandMode, pickerFolderQueue, downloadList, tcs);
                            }
                            else
                            {
                                // A token that cannot be cancelled, or one already cancelled, ends
                                // the task as cancelled without expanding anything.
                                tcs.TrySetCanceled();
                            }

                        });
                        // The registration is disposed however the task ends.
                        recurseListItemsTask.ContinueWith(_ => { ctr.Dispose(); });

                        // The executor may retry the expansion up to three times, 500 ms apart.
                        return
                            _executor.Invoke(() => recurseListItemsTask, RetryStrategy.Create(false, retryCount: 3, retryInterval: 500));
                    }, null);
            }

            canceled = isCanceled;
            return downloadList;
        }

        /// <summary>
        /// Set back to root folder view when got an exception
        /// </summary>
        /// <param name="ex"></param>
        /// <returns></returns>
        protected override bool HandleException(Exception ex)
        {
            // An unauthorized account sends the pane back to the root page with true as the first
            // argument; a pin-limit error is shown. true means handled, and every other exception
            // is left to the caller.
            if (ex is CloudUnauthorizedAccessException)
            {
                _wpfNavigator.NavigateToFilePaneRootPage(true, false);
                return true;
            }
            if (ex is CloudPinExceedTheLimitNumberException)
            {
                FlatMessageWindows.DipsplayExceptionMessage(RootContext.Owner, ex, false);
                return true;
            }

            return false;
        }

        #region rename execute action
        /// <summary>
        /// Uses the selected list item as the entry being renamed; nothing happens when it is not a
        /// WpfCloudEntry.
        /// </summary>
        private void FinishEdit()
        {
            var actionEntry = this.FilesSortListBox.SelectedItem as WpfCloudEntry;
            if (actionEntry != null)
            {
                ContextMenuViewModel.EditTextBoxReturnExecuteAction(actionEntry);
            }
        }

        public bool CanExecuteNewFolderAction()
        {
            // Mirrors the folder's own SupportNewFolder flag.
            return this.CurrentFolder.SupportNewFolder;
        }

        public bool CanExecuteWipeAction()
        {
            // Cloud and external pickers never allow wipe, nor does an empty selection.
            if (_wpfNavigator.Picker.Type == PickerType.Cloud
                || _wpfNavigator.Picker.Type == PickerType.External
                || FilesSortListBox.SelectedItems.Count == 0)
            {
                return false;
            }

            // Also can't wipe item under first level of local drive node
            if (_wpfNavigator.Picker.Type == PickerType.Local)
            {
                // For a local picker, items directly in a drive root (no parent) or one level
                // below it (no grandparent) cannot be wiped.
                IPickerEntry entry = this.CurrentFolder.Entry;
                if (entry.Parent == null || entry.Parent.Parent == null)
                {
                    return false;
                }
            }

            return true;
        }

        public bool CanExecutePropertiesAction()
        {
            var actionEntry = this.FilesSortListBox.SelectedItem as WpfCloudEntry;
            // The decision is delegated to the context menu view model for the selected entry,
            // which may be null.
            return ContextMenuViewModel.IsShowProperties(actionEntry);
        }

        public bool CanExecuteEditAction()
        {
            var actionEntry = this.FilesSortListBox.SelectedItem as WpfCloudEntry;
            // Editing needs exactly one selected item that is a WpfCloudEntry with supportEdit
            // set.
            return FilesSortListBox.SelectedItems.Count == 1 && actionEntry != null && actionEntry.supportEdit;
        }
        #endregion

        #region clipboard actions
        public bool CopyPathToClipboard()
        {
            try
            {
                var actionEntry = this.FilesSortListBox.SelectedItem as WpfCloudEntry;
                // The second argument keeps the data on the clipboard after the application exits;
                // any exception, such as a busy clipboard, gives false.
                Clipboard.SetDataObject(new WPFCopyDataObject(actionEntry, CurrentFolder), true);

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public bool PasteShortcutFromClipboard()
        {
            // A null result means the clipboard has no shortcut data; the user is warned and
            // nothing is created.
            WZSHORTCUTCUSTOMFORMAT shortcutData = GetShortcutDataFromClipboard();
            string shortcutPath;

            if (shortcutData == null)
            {
                BitmapSource bitmapSource = Imaging.CreateBitmapSourceFromHIcon(
                    System.Drawing.SystemIcons.Warning.Handle,
                    Int32Rect.Empty,
                    BitmapSizeOptions.FromEmptyOptions());

                FlatMessageBox.ShowDialog(Owner, CloudStoragePicker.Properties.Resources.WARNING_FILE_PANE_SHORTCUT_INVALID_PATH, bitmapSource, CloudStoragePicker.Properties.Resources.IDENTIFYKEY_OK, null, false);
                return false;
            }

            //start paste
            shortcutPath = null;
            // When the current folder has no system path, or creating there fails, the user may
            // agree to use the desktop instead; refusing returns false.
            string destFolder = this.CurrentFolder.PickerFolder.SystemPath;
            if (string.IsNullOrEmpty(destFolder) || !CreateShortcut(destFolder, shortcutData, out shortcutPath))
            {
                BitmapSource bitmapSource = Imaging.CreateBitmapSourceFromHIcon(
                    System.Drawing.SystemIcons.Warning.Handle,
                    Int32Rect.Empty,
                    BitmapSizeOptions.FromEmptyOptions());

                if (!FlatMessageBox.ShowDialog(Owner,
                    CloudStoragePicker.Properties.Resources.WARNING_FILE_PANE_SHORTCUT_CREATE_FAIL, bitmapSource,
                    CloudStoragePicker.Properties.Resources.IDENTIFYKEY_OK,
                    CloudStoragePicker.Properties.Resources.DUPLICATE_FILE_CANCEL,
                    true))
                    return false;

                destFolder = Environment.GetFolderPath(Environment.SpecialFolder.Desktop); //default to desktop
            }

            // Failure at this point returns false without another message.
            if (!CreateShortcut(destFolder, shortcutData, out shortcutPath))
            {
                return false;   //silently fail
            }

            // Only a folder with a system path is refreshed with the new shortcut selected; a
            // desktop fallback from a folder without a path leaves the view as it was.
            if (!string.IsNullOrEmpty(this.CurrentFolder.PickerFolder.SystemPath))
            {
                // Local machine
                string[] successfulFileIds = { shortcutPath };
                _wpfNavigator.FolderListAndFocus(this.CurrentFolder, successfulFileIds, true, true, null, FolderListActionEnum.Refresh);
            }

            return true;
        }

        //used public for self host to refresh dependency multi binding
        public void RefreshFilePaneCloudViewSelectedStatus()
        {
            //list holding copies of selection - used to set new selection state           
            var tempSelection = new List<object>();

            // The current selection is copied first so it can be applied again through
            // SetSelectedItems.
            foreach (object item in FilesSortListBox.SelectedItems)
            {
                tempSelection.Add(item);
            }

            // unselects all selections, used to trgger the SelectionChanged event
            FilesSortListBox.SetSelectedItems(tempSelection); 

            //inform vm that selection has changed/cleared
            if (tempSelection.Count == 0)
            {
                // With nothing selected the list view model is told of the change explicitly and
                // the preview is reset.
                ListViewModel.FilesSortListBoxSelectionChanged();
                RootViewModel.ResetPreviewItem();
            }           
        }
        #region copy/paste shortcut implementation
        private WZSHORTCUTCUSTOMFORMAT GetShortcutDataFromClipboard()
        {
            // The custom clipboard format arrives as a MemoryStream; any other form gives null.
            using (MemoryStream ms = Clipboard.GetData("WZSHORTCUTCUSTOMFORMAT") as System.IO.MemoryStream)
            {
                if (ms != null)
                {
                    WZSHORTCUTCUSTOMFORMAT shortcutStruct = new WZSHORTCUTCUSTOMFORMAT();
                    // The stream must hold at least the structure's marshalled size; exactly that
                    // many bytes are copied into unmanaged memory and read back as the structure.
                    int size = System.Runtime.InteropServices.Marshal.SizeOf(shortcutStruct);
                    IntPtr ptr = System.Runtime.InteropServices.Marshal.AllocHGlobal(size);
                    System.Runtime.InteropServices.Marshal.Copy(ms.ToArray(), 0, ptr, size);
                    shortcutStruct = (WZSHORTCUTCUSTOMFORMAT)System.Runtime.InteropServices.Marshal.PtrToStructure(ptr, shortcutStruct.GetType());
                    // The unmanaged buffer is freed right after the structure is read.
                    System.Runtime.InteropServices.Marshal.FreeHGlobal(ptr);

                    return shortcutStruct;
                }
                else return null;
            }
        }

        /// <summary>
        /// Creates a .lnk that starts the current executable with /navigatetopath and one quoted
        /// argument made of five clipboard fields joined by a fixed separator string.
        /// </summary>
        private bool CreateShortcut(string destFolder, WZSHORTCUTCUSTOMFORMAT shortcutData, out string shortcutPath)
        {
            const string separator = "{35ec3dcb-22e0-4fad-b941-06e0f37873fe}";
            string filepath = Process.GetCurrentProcess().MainModule.FileName;

            shortcutPath = Path.Combine(destFolder, shortcutData.shortcutName + CloudStoragePicker.Properties.Resources.SHORTCUT_EXTENSION + ".lnk");
            StringBuilder sb = new StringBuilder();
            sb.Append(shortcutData.pickerCreatorId);
            sb.Append(separator);
            sb.Append(shortcutData.pickerAuthId);
            sb.Append(separator);
            sb.Append(shortcutData.authNickName);
            sb.Append(separator);
            sb.Append(shortcutData.navigateFolderId);
            sb.Append(separator);
            sb.Append(shortcutData.selectedEntryId);
            // Values come from the clipboard, keep them from breaking out of the quoted argument.
            string arguments = "/navigatetopath \"" + sb.ToString().Replace("\"", string.Empty) + "\"";
            ShellAPI.IShellLinkW sh = (ShellAPI.IShellLinkW)new ShellAPI.ShellLink();
            ShellAPI.IPersistFile pPf;
            // Each COM step must return S_OK; the first one that does not makes the method return
            // false, and no file is saved in that case.
            if (sh.SetPath(filepath)!=ShellAPI.WinError.S_OK) return false;
            if (sh.SetArguments(arguments)!=ShellAPI.WinError.S_OK) return false;
            pPf = (ShellAPI.IPersistFile)sh;
            if (pPf.Save(shortcutPath, true)!=ShellAPI.WinError.S_OK) return false;
            return true;
        }
        #endregion

        #endregion clipboard actions
        
        #region Monitoring file change
        public void EnableSystemWatcher(bool enable)
        {
            // The watcher follows the current folder's system path.
            this._fileSystemWatcher.Enable(enable, this.CurrentFolder.SystemPath);
        }

        /// <summary>
        /// Monior file change event.
        /// </summary>
        /// <param name="sender">
        /// the sender.
        /// </param>
        /// <param name="e">
        /// The event object.
        /// </param>
        private void FileSystemWatcher_EventHandle(object sender, FileSystemEventArgs e)
        {
            // Watcher events and UpdateHiddenItems both go through DoFileSystemEventHandle.
            this.DoFileSystemEventHandle(sender, e);
        }

        /// <summary>
        /// Refresh the current folder so that hidden items are shown or hidden.
        /// </summary>
        public void UpdateHiddenItems()
        {
            // Null arguments give no delay, so the refresh is scheduled at once.
            this.DoFileSystemEventHandle(null, null);
        }

        /// <summary>
        /// monitors the change in file system and re-navigate to the folder in order to keep
        /// UI be updated.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// Event arguments.
        /// </param>
        private void DoFileSystemEventHandle(object sender = null, FileSystemEventArgs e = null)
        {
                // special handling for delete event, the long delay allow the ui icon update
                // to be done on delete action( Icon clean up won't work if refresh occur too early)
                Utils.DelayExecute(e != null && e.ChangeType == WatcherChangeTypes.Deleted ? 300 : 0, CancellationToken.None, () =>
                {
                    // The refresh runs synchronously on the UI thread; with no dispatcher nothing
                    // happens.
                    this.Dispatcher?.Invoke(new Action(() =>
                {
                    string[] strs = null;
                    // The ids of the selected items are collected first so the refresh can select
                    // the same items again.
                    if (this.FilesSortListBox.SelectedItems != null && this.FilesSortListBox.SelectedItems.Count > 0)
                    {
                        int count = this.FilesSortListBox.SelectedItems.Count;
                        strs = new string[count];
                        for (int i = 0; i < count; i++)
                        {
                            strs[i] = (this.FilesSortListBox.SelectedItems[i] as WpfCloudEntry).Entry.Id;
                        }
                    }

                    // Refresh of the current folder, reselecting the collected ids, or none when
                    // nothing was selected.
                    _wpfNavigator.FolderListAndFocus(this.CurrentFolder, strs,
                        false, false, null, FolderListActionEnum.Refresh);
                }));
                });
        }

        /// <summary>
        /// Update Treeview and ListView when undo or redo occurs.
        /// </summary>
        /// <param name="oldEntry">
        /// The old IPickerEntry.
        /// </param>
        /// <param name="newEntry">
        /// The new IPickerEntry.
        /// </param>
        /// <param name="oldPickerAuthId">
        /// The old PickerAuthId in cloud storage.
        /// </param>
        /// <param name="newPickerAuthId">
        /// The new PickerAuthId in cloud storage.
        /// </param>
        private void UndoOnChange(ICloudEntry oldEntry, ICloudEntry newEntry,
            string oldPickerAuthId, string newPickerAuthId)
        {
            //This event may happened in other external UI thread(such as For Network Drive picker).
            //Network drive picker can be on any other thread. If this is happened, we need invoke it in UI thread.
            if (Dispatcher != null)
            {
                // Applies an undo or redo to the current folder's list: removes the old entry,
                // inserts a freshly created entry for the new one, and moves or drops its deletion
                // schedule.
                Action undoOnChangeAction = new Action(() =>
                    {
                        WpfCloudEntry deleteEntry = null;
                        // The old entry is removed only when its parent is the current folder and
                        // it belongs to the same account; only the first entry with a matching id
                        // is removed.
                        if (oldEntry != null
                        && oldEntry.Parent != null
                        && CurrentFolder.Entry != null
                        && CurrentFolder.Entry.Entry != null
                        && oldEntry.Parent.Id == CurrentFolder.Entry.Entry.Id
                        && CurrentFolder.Entry.Picker.PickerAuthId == oldPickerAuthId)
                        {
                            foreach (var item in CurrentFolder.Entries)
                            {
                                WpfCloudEntry cloudEntry = item as WpfCloudEntry;
                                if (cloudEntry.Entry != null && cloudEntry.Entry.Entry != null && cloudEntry.Entry.Entry.Id == oldEntry.Id)
                                {
                                    CurrentFolder.Entries.Remove(cloudEntry);
                                    deleteEntry = cloudEntry;
                                    break;
                                }
                            }
                        }

                        // The new entry is added only when its parent is the current folder under
                        // the new account; any existing entry with its id is removed first so it
                        // is not listed twice.
                        if (newEntry != null
                        && newEntry.Parent != null
                        && CurrentFolder.Entry != null
                        && CurrentFolder.Entry.Entry != null
                        && newEntry.Parent.Id == CurrentFolder.Entry.Entry.Id
                        && CurrentFolder.Entry.Picker.PickerAuthId == newPickerAuthId)
                        {
                            foreach (var item in CurrentFolder.Entries)
                            {
                                WpfCloudEntry cloudEntry = item as WpfCloudEntry;
                                if (cloudEntry.Entry != null && cloudEntry.Entry.Entry != null && cloudEntry.Entry.Entry.Id == newEntry.Id)
                                {
                                    CurrentFolder.Entries.Remove(cloudEntry);
                                    break;
                                }
                            }

                            if (newEntry is ICloudFile)
                            {
                                CloudStoragePicker.PickerEntry.BasePickerFile basePickerFile = CurrentFolder.Entry.Picker
                                    .CreatePickerFile(newEntry as ICloudFile, CurrentFolder.Entry as IPickerFolder, CurrentFolder.Entry.IconImages);
                                CurrentFolder.Entries.Add(new WpfCloudFile(basePickerFile));
                                // The shared data manager is updated so other views of this folder
                                // pick up the change.
                                WpfDataManager.Instance.UpdateEntry(CurrentFolder);

                                // When an old entry was also removed, its deletion schedule is
                                // moved to the new entry.
                                if (deleteEntry != null)
                                {
                                    ContextMenuViewModel.UpdateDeletionSchedule(deleteEntry.Entry, basePickerFile);
                                }
                            }
                            else
                            {
                                CloudStoragePicker.PickerEntry.BasePickerFolder basePickerFolder = CurrentFolder.Entry.Picker
                                    .CreatePickerFolder(newEntry as ICloudFolder, CurrentFolder.Entry as IPickerFolder, CurrentFolder.Entry.IconImages);
                                CurrentFolder.Entries.Add(new WpfCloudFolder(basePickerFolder));
                                WpfDataManager.Instance.UpdateEntry(CurrentFolder);

                                if (deleteEntry != null)
                                {
                                    ContextMenuViewModel.UpdateDeletionSchedule(deleteEntry.Entry, basePickerFolder);
                                }
                            }
                        }
                        else if (deleteEntry != null)
                        {
                            // An entry removed with no replacement in this folder loses its
                            // deletion schedule.
                            ContextMenuViewModel.RemoveDeletionScheduleEntry(deleteEntry.Entry);
                        }
                    });

                // Runs directly on the UI thread, otherwise synchronously through the dispatcher;
                // with no dispatcher the change is not applied.
                if (Dispatcher.CheckAccess())
                {
                    undoOnChangeAction.Invoke();
                }
                else
                {
                    Dispatcher.Invoke(undoOnChangeAction);
                }
            }
        }
        #endregion

        #region ribbon command actions
        /// <summary>
        /// Moves the single selection by next and wraps once. With 5 items, index 4 and +1 gives 0,
        /// and index 0 and -1 gives 4; index 0 and -3 also gives 4, since any value below zero goes
        /// to the last item.
        /// </summary>
        public void SelectNextItemExecuteAction(int next)
        {
            // With no selection or no items the call does nothing.
            if (FilesSortListBox.SelectedIndex == -1 
                || FilesSortListBox.Items.Count == 0)
            {
                return;
            }

            int newIndex = FilesSortListBox.SelectedIndex + next;
            if (newIndex < 0)
            {
                newIndex = FilesSortListBox.Items.Count - 1;
            }
            else if (newIndex >= FilesSortListBox.Items.Count)
            {
                newIndex = 0;
            }

            if (newIndex >= 0 && newIndex < FilesSortListBox.Items.Count)
            {
                // Clearing first leaves exactly one item selected, and it is scrolled into view.
                FilesSortListBox.SelectedItems.Clear();
                FilesSortListBox.SelectedItems.Add(FilesSortListBox.Items[newIndex]);
                FilesSortListBox.ScrollIntoView(FilesSortListBox.SelectedItem);
                FilesSortListBox.UpdateLayout();
            }
        }       

        /// <summary>
        /// Returns false and may go back to the root page when the current folder can no longer be
        /// shown; true means navigation or refresh may go on.
        /// </summary>
        public bool CheckCurrentFolderAvailable()
        {
            if (this.CurrentFolder != null)
            {
                ////Virtual Shared Files Folder, navigate to root page if none items can be shown.  
                if (this.CurrentFolder.Entry is VirtualSharedFilesFolder)
                {
                    // With no account for that picker id the shared-files dialog decides:
                    // declining goes back to the root page and returns false.
                    bool sharedFileExist = PickerManager.Instance.GetPickers((int)PickerId.pidCloudApp).Length > 0;
                    if (!sharedFileExist)
                    {
                         bool continueLoad = (this.CurrentFolder.Entry as VirtualSharedFilesFolder).ShowSharedFilesDlg();

                         if (!continueLoad)
                         {
                             _wpfNavigator.NavigateToFilePaneRootPage(false, false);
                             return false;
                         }
                         else
                             return true;
                    }
                    return true;
                }
                else
                {
                    // An unauthorized account stops the check with false.
                    if (!ContextMenuViewModel.CheckIsAuthorized())
                        return false;

                    WpfTabItem tabItem = this._filePaneViewModel.GetRelatedTabItem(this);
                    if (tabItem != null)
                    {
                        // The tab's own folder is checked when it has one; otherwise the current
                        // folder is used.
                        WpfCloudEntry realEntry = tabItem.TabItemFolder ?? this.CurrentFolder;
                        bool cloudFolderIsNotExist = false;
                        if (_wpfNavigator.Picker.Type != PickerType.Cloud && !String.IsNullOrEmpty(realEntry.SystemPath))
                        {
                            // Network-drive folders are checked by looking them up through the
                            // network picker's service; the folder counts as missing only when the
                            // lookup throws.
                            if (_wpfNavigator.Picker.Type == PickerType.NetworkDrive)
                            {
                                ICloudFolder getFolder = null;
                                try
                                {
                                    getFolder = PickerManager.Instance.GetLocalPicker(PickerType.NetworkDrive).ServiceInternal.GetFolderById(realEntry.SystemPath);
                                }
                                catch
                                {
                                    if (getFolder == null)
                                        cloudFolderIsNotExist = true;
                                }
                            }
                            else
                            {
                                // Other non-cloud folders are checked directly on the file system.
                                cloudFolderIsNotExist = !NativeMethods.PathFileExists(realEntry.SystemPath);
                            }
                        }
                        // For this one provider the folder is loaded again by id; success returns
                        // true at once and skips the tree-data check.
                        if (_wpfNavigator.Picker.Type == PickerType.Cloud && _wpfNavigator.Picker.PickerCreatorId == (int)PickerId.pidAmazonCloudDrive)
                        {
                            try
                            {
                                PickerManager.Instance.GetPicker(realEntry.Picker.PickerCreatorId.ToString()).ServiceInternal.GetFolderById(realEntry.Entry.Id).Load().WaitWithMsgPump();
                            }
                            catch
                            {
                                cloudFolderIsNotExist = true;
                            }

                            if (!cloudFolderIsNotExist)
                                return true;
                        }

                        // A cloud folder counts as gone when it is not in the shared tree data; a
                        // non-cloud folder when the checks above found it missing.
                        if (
                            (_wpfNavigator.Picker.Type == PickerType.Cloud && !WpfDataManager.Instance.CheckIfInTreeData(realEntry))
                            || (_wpfNavigator.Picker.Type != PickerType.Cloud && cloudFolderIsNotExist)
                            )
                        {
                            // A tab that is not in front returns false without a warning.
                            if (RootViewModel.GetCurrentTabItem() != tabItem)
                            {
                                return false;
                            }
                            BitmapSource bitmapSource = Imaging.CreateBitmapSourceFromHIcon(
                                System.Drawing.SystemIcons.Warning.Handle,
                                Int32Rect.Empty,
                                BitmapSizeOptions.FromEmptyOptions());

                            string location = realEntry.Entry.FullPath;
                            // For cloud pickers the location in the warning is prefixed with the
                            // account display text and a directory separator.
                            if (_wpfNavigator.Picker.Type == PickerType.Cloud)
                            {
                                string pickerDisplayInfo = PickerManager.Instance
                                                       .GetPickerDisplayInfo(_wpfNavigator.Picker.PickerCreatorId,
                                                       _wpfNavigator.Picker.PickerAuthId,
                                                       _wpfNavigator.Picker.AuthNickName);

                                location = pickerDisplayInfo + Path.DirectorySeparatorChar + location;
                            }

                            FlatMessageBox.ShowDialog(
                                  Owner,
                                  string.Format(Resources.WARNING_FOLDER_NOT_EXIST, location),
                                  bitmapSource,
                                  CloudStoragePicker.Properties.Resources.IDENTIFYKEY_OK,
                                  null,
                                  false);

                            // After the warning the pane returns to the root page.
                            _wpfNavigator.NavigateToFilePaneRootPage(false, false);
                            return false;
                        }
                    }

                    return true;
                }
            }

            return false;
        }

        private void SelectItemInTreeView(bool includeUnExpaded)
        {
            // false limits the search to tree nodes already expanded.
            FilesTreeView.SelectCurrentFolderInTreeView(includeUnExpaded);
        }
        #endregion

        #region Cloud internal event hanlder
        private void FilePane_OnDeletedHandler(WpfDeletedEventArgs wpfDeletedEventArgs)
        {
            // Runs synchronously on the UI thread; removes the deleted entries from the current
            // folder only when their parent is the folder now shown.
            Dispatcher?.Invoke(new Action(() =>
                {
                    WpfCloudEntry parentEntry = wpfDeletedEventArgs.ParentEntry;
                    WpfCloudEntry[] deletedEntries = wpfDeletedEventArgs.DeletedEntries;

                    if (CurrentFolder.ID == parentEntry.ID)
                    {
                        var items = CurrentFolder.Entries.Where(entry => deletedEntries.Any(entry1 => entry1.ID == entry.ID)).ToList();

                        if (items != null && items.Count > 0)
                        {
                            foreach (var item in items)
                            {
                                CurrentFolder.Entries.Remove(item);
                            }
                        }
                    }

                    // Any crumb whose target folder was deleted causes the breadcrumb to be
                    // rebuilt from the current folder.
                    var itemsNavigate = BreadcrumbViewModel.NavigateEntries.Where(entry => deletedEntries.Any(entry1 => entry1.ID == entry.NavigateTargetFolder.ID)).ToList();

                    if (itemsNavigate.Count > 0)
                    {
                        BreadcrumbViewModel.CreateBreadcrumbByWpfCloudFolder(CurrentFolder);
                    }
                    // The list is re-sorted after removal.
                    ContextMenuViewModel.SetListBoxCustomSort();
                }));
        }

        private void FilePane_OnRenamedHandler(WpfRenamedEventArgs wpfRenamedEventArgs)
        {
            // Replaces every entry with the old id by the new entry, only when the current folder
            // is the renamed entry's parent; the new entry is added only if an old one was found.
            Dispatcher?.Invoke(new Action(() =>
                   {
                       WpfCloudEntry parentEntry = wpfRenamedEventArgs.ParentEntry;
                       string oldEntryId = wpfRenamedEventArgs.OldEntryId;
                       WpfCloudEntry newEntry = wpfRenamedEventArgs.NewEntry;

                       if (CurrentFolder.ID == parentEntry.ID)
                       {
                           var items = CurrentFolder.Entries.Where(entry => entry.ID == oldEntryId).ToList();

                           if (items != null && items.Count > 0)
                           {
                               foreach (var item in items)
                               {
                                   CurrentFolder.Entries.Remove(item);
                               }
                               CurrentFolder.Entries.Add(newEntry);
                           }
                       }

                       // A renamed folder on the crumb path rebuilds the breadcrumb.
                       var itemsNavigate = BreadcrumbViewModel.NavigateEntries.Where(entry => entry.NavigateTargetFolder.ID == oldEntryId).ToList();

                       if (itemsNavigate.Count > 0)
                       {
                           BreadcrumbViewModel.CreateBreadcrumbByWpfCloudFolder(CurrentFolder);
                       }

                   }));
        }

        /// <summary>
        /// This handlerr will response to the event that uisdk pass load file data done
        /// </summary>
        private void FilePane_OnLoadDataTakenEventHandler()
        {
            // Date-taken values load in batches, so re-sorting is delayed until load events stop
            // for 5 seconds, and only when the list is sorted by date taken. Example: events at 0
            // s, 2 s and 4 s give one re-sort at about 9 s.
            if (RootContext.SortPropertyName == SortPropertyName.Time &&
                RootContext.DefaultColumnsDatePropertyName == TableViewColumnsPropertyName.Column_Date_Taken)
            {
                lock (_lockSortByDateTakenTimer)
                {
                    if (_sortByDateTakenTimer == null)
                    {
                        _sortByDateTakenTimer = new System.Timers.Timer(5000);
                        _sortByDateTakenTimer.Elapsed += _sortByDateTakenTimer_Tick;
                        _sortByDateTakenTimer.Start();
                    }
                    else
                    {
                        // Stop then Start restarts the 5-second interval from now.
                        _sortByDateTakenTimer.Stop();
                        _sortByDateTakenTimer.Start();
                    }
                }
            }

        }

        private void _sortByDateTakenTimer_Tick(object sender, EventArgs e)
        {
                // The timer fires on a pool thread, so the re-sort is posted to the UI thread.
                Dispatcher?.BeginInvoke(new Action(() =>
                {

                    var actionEntry = this.FilesSortListBox.SelectedItem as WpfCloudEntry;
                    //if the actionEntry is in edit mode ,current selected Item should not change.
                    if (actionEntry != null && actionEntry.IsEditingNameMode)
                    {
                        // While a name is being edited the timer is left running, so the re-sort
                        // is tried again on the next tick.
                        return;
                    }
                    // The timer is stopped and disposed before sorting, so the next load event
                    // creates a new one.
                    if (_sortByDateTakenTimer != null)
                    {
                        _sortByDateTakenTimer.Stop();
                        _sortByDateTakenTimer.Close();
                        _sortByDateTakenTimer = null;
                    }
                    ContextMenuViewModel.SetListBoxCustomSort();
                }));

        }
        #endregion

        #region NewSearch

        public void OpenSearchExecuteAction()
        {
            // Opens the search box and hides the open-search button; UpdateStatus reads
            // EnableSearchTextBox to keep that button hidden.
            this.EnableSearchTextBox = true;
            this.IsShowSearchButton = true;
            this.IsShowOpenSearchButton = false;
        }

        public void ClickSearchExecuteAction(string searchText, bool isSearchAgainIn = false)
        {
            // The unparsed text is kept for the recent-search list and the host message, while the
            // parsed text is what is searched.
            string beforeParseSearchText = searchText;

            // Focus is put on the inner text box of the search control.
            TextBox textBox = VisualTreeHelperUtils.FindVisualChild<TextBox>(SearchBox, o => o.Name == "textSource");
            if(textBox != null)
                textBox.Focus();

            //bug fix for if user select empty text to search,set search scope to all subfolders and go to sub-directory,
            //will result in second search not successful.
            if (((string.IsNullOrEmpty(searchText) || string.IsNullOrWhiteSpace(searchText)) &&
                (SearchFileDateModified == SearchFileDateModified.SearchFileDateModifiedOff &&
                 SearchFileKind == SearchFileKind.SearchFileKindOff &&
                 SearchFileSize == SearchFileSize.SearchFileSizeOff)) || !IsShowSearchTools)

            {
                // Does nothing when the tools are hidden, or when the text is blank and every
                // filter is Off.
                return;  
            }
            // Non-cloud pickers get the filters appended as System.* property terms; cloud pickers
            // get the filters only through SearchOptions.
            if (CurrentFolder.Picker.Type != PickerType.Cloud)
                searchText = ParserSearchCondition(searchText);

            // A repeat of the running or last search, compared after parsing, is ignored.
            if (CurrentSearchingText == searchText)
            {
                return;
            }

            // Switches the status display to the searching state: close button and progress bar
            // shown, result indicators hidden.
            this.IsShowSearchButton = false;
            this.IsShowSearchCloseButton = true;
            this.IsShowProgressBar = true;
            this.IsShowSearchText = true;
            this.IsShowSearching = true;
            this.IsShowSearchCancel = false;
            this.IsShowSearchComplete = false;
            this.IsShowSearchFaulted = false;
            this.IsShowSearchTooltip = false;
            CurrentSearchingText = searchText;

            WpfTabItem tabItem = this._filePaneViewModel.GetRelatedTabItem(this);
            if (tabItem != null)
            {
                // The tab header shows the default search label followed by the folder name.
                tabItem.Header = Resources.FILE_PANE_SEARCH_DEFAULT_TEXT + " " + CurrentFolder.Name;
            }
            // Marks the folder as showing search results; ExitSearchExecuteAction relies on this
            // flag to restore the plain listing.
            CurrentFolder.IsSearchFolder = true;
            FilesSortListBox.ChangeView(RootContext.ViewPropertyName);

            this.BackButtonToolTip = string.Format(CloudStoragePicker.Properties.Resources.TOOLTIP_BACKTO, CurrentFolder.Name);

            //Update searchtools
            UpdateSearchToolsOptions();

            // The options are captured after UpdateSearchToolsOptions has cleared any filters the
            // entry does not support.
            SearchOptions searchOptions = new SearchOptions()
            {
                IsAllSubfolders = IsSearchAllSubFolders,
                IsSearchContent = IsSearchFileContents,
                IsSearchSystemFiles = IsSearchSystemFiles,
                IsSearchZippedFolders = IsSearchZippedFolders,
                SearchFileDateModified = SearchFileDateModified,
                SearchFileKind = SearchFileKind,
                SearchFileSize = SearchFileSize
            };

            CurrentFolder.SearchName = searchText;
            CurrentFolder.BeforeParseSearchText = beforeParseSearchText;
            CurrentFolder.SearchOptions = searchOptions;

            //update search text,launch location list
            SearchManager.UpdateSearchTextList(beforeParseSearchText, searchOptions, true);
            SearchManager.UpdateSearchLocationList(CurrentFolder.Entry, CurrentFolder.Picker, true);

            var searchMsgData = new SearchMsgData { msgType = SearchMsgType.SearchText, data = beforeParseSearchText, searchFolderName = CurrentFolder.Entry.DisplayName,isSearchAgainIn=isSearchAgainIn };
            this.SendSearchMsg(searchMsgData);
            // The navigator runs the search; progress comes back through
            // WpfCloudSearchEventHandlHandler.
            _wpfNavigator.SearchFolder(CurrentFolder, searchText, searchOptions);
        }

        public void ClickSearchCloseExecuteAction()
        {
            // Shows the cancelled state and stops the running listing; the current text is cleared
            // so the same query can be started again.
            this.IsShowSearchButton = true;
            this.IsShowSearchCloseButton = false;
            this.IsShowProgressBar = false;
            this.IsShowSearchText = true;
            this.IsShowSearchCancel = true;
            this.IsShowSearching = false;
            this.IsShowSearchComplete = false;
            this.IsShowSearchFaulted = false;
            this.IsShowSearchTooltip = false;

            TextBox textBox = VisualTreeHelperUtils.FindVisualChild<TextBox>(SearchBox, o => o.Name == "textSource");
            if (textBox != null)
                textBox.Focus();

            _wpfNavigator.CancelListExecuteAction();
            CurrentSearchingText = string.Empty;
        }

        /// <summary>
        /// Execute close search button action, disable Search Text Box
        /// </summary>
        public void ExitSearchExecuteAction(bool isFromRibbon = false)
        {
            // Closes the search box, resets every filter to Off and, when the tools were shown,
            // turns the open-search button back on.
            EnableSearchTextBox = false;
            this.IsShowSearchButton = true;
            CurrentSearchingText = string.Empty;
            this.IsShowSearchCloseButton = false;
            SearchFileDateModified = SearchFileDateModified.SearchFileDateModifiedOff;
            SearchFileKind = SearchFileKind.SearchFileKindOff;
            SearchFileSize = SearchFileSize.SearchFileSizeOff;

            if (IsShowSearchTools)
            {
                IsShowOpenSearchButton = true;
                EnableOpenSearchButton = true;
            }

            // If results are shown, the plain listing is restored, the tab header goes back to the
            // folder name and any running search is cancelled.
            if (CurrentFolder.IsSearchFolder)
            {
                this.IsShowProgressBar = false;
                this.IsShowSearchText = false;
                this.IsShowSearching = false;
                this.IsShowSearchCancel = true;
                this.IsShowSearchComplete = false;
                this.IsShowSearchFaulted = false;
                this.IsShowSearchTooltip = false;
                CurrentFolder.IsSearchFolder = false;
                FilesSortListBox.ChangeView(RootContext.ViewPropertyName);                
                CurrentFolder.UpdateEntries(CurrentFolder.ListEntries);

                WpfTabItem tabItem = this._filePaneViewModel.GetRelatedTabItem(this);
                if (tabItem != null)
                {
                    tabItem.Header = CurrentFolder.Name;
                }

                _wpfNavigator.CancelListExecuteAction();

                // Fake picker folders are not listed again.
                if (_wpfNavigator.CurrentFolder.PickerFolder is FakePickerFolder)
                {
                    return; //dont fire folder list for fake picker folder
                }

                // The current folder is refreshed after leaving search mode.
                _wpfNavigator.FolderListAndFocus(_wpfNavigator.CurrentFolder, null,
                true, true, null, FolderListActionEnum.Refresh);                            
            }

            // A close coming from the ribbon does not send the close message back to the host.
            if (!isFromRibbon && IsShowSearchTools)
            {
                SearchMsgData searchMsgData = new SearchMsgData { msgType = SearchMsgType.OpenOrCloseSearch, isOpenSearch = false };
                SendSearchMsg(searchMsgData);
            }
            IsShowSearchTools = false;

            if (SearchBox != null)
            {
                // The text box is emptied last.
                SearchBox.Text = string.Empty;
            }
        }
        #endregion

        /// <summary>
        /// Prepare for drag drop
        /// </summary>
        public Task PrepareDragDrop()
        {
            // Runs the frequent-folder existence check once, with no retries.
            return _executor.Invoke(() => { return PrepareDragDropTask(); }, RetryStrategy.Create(false, retryCount: 0, retryInterval: 500));
        }

        private Task PrepareDragDropTask()
        {
            return ContextMenuViewModel.CheckFolderExistWithinFrequentFolderTask();
        }

        /// <summary>
        /// Do MoveCopy ToZip File excute action
        /// </summary>
        public bool DoMoveCopyToZipFileExecuteAction(DownloadList destDownloadList, DownloadList downloadList)
        {
            // Blocks while pumping messages; true only when the task ran to completion, so a
            // cancel or fault gives false.
            Task taskResult = MoveCopyToZipFileTask(destDownloadList, downloadList);

            taskResult.WaitWithMsgPump();

            if (taskResult.Status == TaskStatus.RanToCompletion)
            {
                return true;
            }

            return false;
        }

        private Task MoveCopyToZipFileTask(DownloadList destDownloadList, DownloadList downloadList)
        {
            return Task.Factory.StartNewTCS((tcs) =>
                {
                    // An empty source list shows the warning and cancels.
                    if (downloadList.Count == 0)
                    {
                        DisplayMessageForNoneItemSelected();
                        tcs.TrySetCanceled();
                        return;
                    }

                    // Only the first item of each list is loaded; the destination list must hold
                    // at least one item.
                    DownloadItem item = downloadList[0];
                    DownloadItem destitem = destDownloadList[0];

                    item.entry.Load().ContinueWithTCSInContext(tcs, () =>
                    {
                        destitem.entry.Load().ContinueWithTCSInContext(tcs, () =>
                        {
                           FilesSortListBox.AddCurrentFolderToRecent();
                           // The host first opens the destination zip, then adds the source items;
                           // a cancel after either step cancels the task.
                           RootContext.Callback.OnFilePaneAddButton(MenuItemOperation.ManageZipFiles, destDownloadList);
                           if (IsMoveCopyToZipFileCanceled())
                           {
                               tcs.TrySetCanceled();
                               return;
                           }

                           RootContext.Callback.OnFilePaneAddButton(MenuItemOperation.AddToZipFile, downloadList);
                           if (IsMoveCopyToZipFileCanceled())
                           {
                               tcs.TrySetCanceled();
                               return;
                           }
                           tcs.TrySetResult();
                            return;
                        });
                    });
                });
        }

        private WpfCloudFolder GetExternalSourceFolder(ICloudFolder folder, Picker picker)
        {
            // The folder and all of its parents are loaded synchronously while messages pump.
            CloudFileExtension.LoadWithAllParent(folder).WaitWithMsgPump();
            IPickerFolder tempPickerFolder = null;
            // A folder with a parent is wrapped as a fake picker folder; a root folder is created
            // through the picker's root factory.
            if (folder.Parent != null)
            {
                tempPickerFolder = new FakePickerFolder(picker.ShortDesc, picker, folder, RootContext.IconImages);
            }
            else
            {
                tempPickerFolder = picker.CreateRootFolder(folder, null, string.Empty, RootContext.IconImages);
            }

            WpfCloudFolder dragItemsParent = new WpfCloudFolder(tempPickerFolder);

            // The instance already registered with the data manager is preferred when found, so
            // later changes such as ClearDeletedEntry reach the folder already known to the UI.
            var parent = WpfDataManager.Instance.FindEntry(dragItemsParent);

            if (parent != null)
            {
                dragItemsParent = parent.InnerUIObject as WpfCloudFolder;
            }

            return dragItemsParent;
        }

        private bool IsMoveCopyToZipFileCanceled()
        {
            return RootContext.Callback.IsMoveCopyToZipFileCanceled();
        }
        #region event handler implementation

        public void WpfCloudPreNavigateEventHandlHandler(object sender, WpfCloudNavigateEventArgs arg)
        {
            var folder = arg.Folder;
            var parentPickerFolder = folder.Entry as IPickerFolder;
            // With no history the breadcrumb is built from the folder, or reset to the root entry
            // when the entry is not a folder; with history it is rebuilt from the history array.
            if (arg.History == null)
            {
                if (parentPickerFolder != null)
                {
                    BreadcrumbViewModel.CreateBreadcrumbByWpfCloudFolder(folder);
                }
                else
                {
                    BreadcrumbViewModel.NavigateEntries.Clear();
                    BreadcrumbViewModel.NavigateEntries.Add(WpfNavigateEntry.FilePaneRootEntry);
                    BreadcrumbViewModel.UpdateBreadcrumbBarToolTip();
                }

                // The back tooltip names the history entry at the current index.
                BackButtonToolTip = string.Format(CloudStoragePicker.Properties.Resources.TOOLTIP_BACKTO, _wpfNavigator.HistoryEntries[_wpfNavigator.HistoryIndex].Name);
            }
            else
            {
                BreadcrumbViewModel.CreateBreadcrumbByWpfCloudFolderArray(arg.History);
            }
        }

        public void WpfCloudNavigateEventHandlHandler(object sender, WpfCloudNavigateEventArgs arg)
        {
            // Tree nodes for every parent are expanded before the toolbar state is updated.
            WpfCloudFolder folder = arg.Folder;
            //update version in onNavigateComplete
            FilesTreeView.SetAllExpandItems(arg.ParentsList);

            this.UpdateStatus(folder);
            this.FilesSortListBox.UpdateLayout();

            if (RootContext.IsAnimation)
            {
                // The enter animation runs only when animation is turned on for the root context.
                _enterFolderAnimation();
            }

            // The initial selection ids from the constructor are applied on each navigation; when
            // none match, focus moves to the first list item.
            if (!ContextMenuViewModel.SelectItems(_initSelectItems))
            {
                (this.FilesSortListBox.ItemContainerGenerator.ContainerFromIndex(0) as ListBoxItem)?.Focus();
            }
        }

        /// <summary>
        /// Returns false when the folder being updated is the current one and it is no longer
        /// available; otherwise it suppresses SelectionChanged until the update handler turns it
        /// back on.
        /// </summary>
        private bool WpfCloudPreUpdateEventHandleHandler(WpfCloudFolder folder)
        {
            if (this.CurrentFolder.ID == folder.ID && !CheckCurrentFolderAvailable())
            {
                return false;
            }

            FilesSortListBox.NeedFireSelectedChangedEvent = false;
            return true;
        }

        public void WpfCloudUpdateEventHandlHandler(object sender, WpfCloudUpdateEventArgs arg)
        {
            // Updates the toolbar, breadcrumb, tooltip, animation and selection only on the
            // completed event.
            if (arg.IsCompleted)   //Update Completed Event
            {
                UpdateStatus(arg.Folder);
                // The breadcrumb is rebuilt when the update ended on a different folder from the
                // one requested.
                if (arg.OriginalFolder != arg.Folder)
                {
                    BreadcrumbViewModel.CreateBreadcrumbByWpfCloudFolder(arg.Folder);
                }

                // A negative history index gives an empty name in the back tooltip.
                BackButtonToolTip = string.Format(CloudStoragePicker.Properties.Resources.TOOLTIP_BACKTO, _wpfNavigator.HistoryIndex < 0 ?
                    string.Empty : _wpfNavigator.HistoryEntries[_wpfNavigator.HistoryIndex].Name);

                this.FilesSortListBox.UpdateLayout();
                if (RootContext.IsAnimation && arg.IsAnimated)
                {
                    this._enterFolderAnimation();
                }

                // Requested ids are selected when present; otherwise, if asked to, the list
                // scrolls to the first item and focuses it.
                if (FilesSortListBox.Items.Count != 0)  //For Folders or Files
                {
                    bool selectedItem = false;
                    if (arg.SelectedItemIds != null)
                    {
                        selectedItem = ContextMenuViewModel.SelectItems(arg.SelectedItemIds);
                    }

                    if (!selectedItem && arg.ScrollToFirstIfNonSelected)
                    {
                        this.FilesSortListBox.ScrollIntoView(this.FilesSortListBox.Items[0]);
                        this.FilesSortListBox.UpdateLayout();
                        (this.FilesSortListBox.ItemContainerGenerator.ContainerFromIndex(0) as ListBoxItem)?.Focus();
                    }
                }
                else if (NavigateListBox.Items.Count > 0)  //For 0 item folders
                {
                    (NavigateListBox.ItemContainerGenerator.ContainerFromIndex(NavigateListBox.Items.Count - 1) as ListBoxItem)?.Focus();
                }
            }
            // Runs on every update event, so selection notifications are turned back on even when
            // the update did not complete.
            FilesSortListBox.NeedFireSelectedChangedEvent = true;
            ListViewModel.FilesSortListBoxSelectionChanged();
        }        

        public void WpfCloudSearchEventHandlHandler(object sender, WpfCloudSearchEventArgs arg)
        {
            // A successful search-again is re-run from the ribbon with refreshed tool options, and
            // no status flags are changed here.
            if (arg.IsSearchAgainAction && arg.SearchResult == SearchResult.Success)
            {
                this.UpdateSearchToolsOptions();
                SearchActionFromRibbon(null, true);
                return;
            }

            ShowSearchTooltip();

            SearchResult wpfSearchResult = arg.SearchResult;
            // Success and Falid end the search: the status shows complete or faulted and the
            // current text is cleared.
            if (wpfSearchResult == SearchResult.Success || wpfSearchResult == SearchResult.Falid)
            {
                this.IsShowSearchButton = true;
                this.IsShowSearchCloseButton = false;
                this.IsShowProgressBar = false;
                this.IsShowSearching = false;
                if (wpfSearchResult == SearchResult.Success)
                {
                    this.IsShowSearchComplete = true;
                }
                else
                {
                    this.IsShowSearchFaulted = true;
                }

                CurrentSearchingText = string.Empty;
            }
            else
            {
                // For any other result, cancel is shown only when the searching indicator is no
                // longer on, and only then is the text cleared.
                this.IsShowSearchCancel = !this.IsShowSearching;
                if (IsShowSearchCancel)
                {
                    CurrentSearchingText = string.Empty;
                }
            }
        }

        public void ShowSearchTooltip()
        {
            // Only for this one picker id, a two-line tooltip joins the no-items text and the
            // provider-specific hint.
            if (CurrentFolder.Picker.PickerCreatorId == (int)PickerId.pidCloudMe)
            {
                SearchTooltip = CloudStoragePicker.Properties.Resources.FILEPANE_NO_SEARCH_ITEM
                    + "\n" 
                    + CloudStoragePicker.Properties.Resources.CLOUDME_SEARCH_TOOLTIP;
                IsShowSearchTooltip = true;
            }
        }
        #endregion

        #region navigator notify propertychange
        private void NotifyPropertyEvent(string propertyName)
        {
            // Only the two property names listed are forwarded; any other name is ignored.
            switch (propertyName)
            {
                case "CurrentFolder":

                    this.NotifyCurrentFolder();
                    break;

                case "HistoryIndex":

                    Notify("HistoryIndex");
                    break;
            }
        }

        private void NotifyCurrentFolder()
        {
            // Besides raising the change, the watcher is moved to the new folder, the tab is
            // updated and the new-item submenu and ribbon state are rebuilt.
            Notify("CurrentFolder");
            _fileSystemWatcher.Enable(true, CurrentFolder.SystemPath);

            WpfTabItem tabItem = this._filePaneViewModel.GetRelatedTabItem(this);
            if (tabItem != null)
            {
                tabItem.UpdateTabItem(CurrentFolder);
            }
            this.ContextMenuViewModel.InitNewSubMenuItems();
            this.AdjustRibbonButton();
        }
        #endregion

        public void AdjustRibbonButton()
        {
            // Sets the ribbon scope buttons from the folder: shell special folders force all
            // subfolders, the network folder forces current-folder only, local items follow their
            // capabilities, and everything else allows both.
            if ((this.CurrentFolder.Entry != null) && (this.CurrentFolder.Entry.Entry != null))
            {
                if ((this.CurrentFolder.Entry.Entry.Id == Utils.CLSID_MY_COMPUTER)
                    || (this.CurrentFolder.Entry.Entry.Id == Utils.CLSID_HOMEGROUP)
                    || (this.CurrentFolder.Entry.Entry.Id == Utils.CLSID_FAVORITES))
                {
                    // For these special folders searching only the current folder is turned off
                    // and subfolder search is turned on.
                    this.RootContext.Callback.SetAllSubfoldersStatus(true);
                    this.RootContext.Callback.SetCurrentFolderStatus(false);
                    this.IsSearchAllSubFolders = true;
                }
                else if (this.CurrentFolder.Entry.Entry.Id == Utils.CLSID_NETWORK)
                {
                    this.RootContext.Callback.SetCurrentFolderStatus(true);
                    this.RootContext.Callback.SetAllSubfoldersStatus(false);
                    this.IsSearchAllSubFolders = false;
                }
                else if (this.CurrentFolder.Entry.Entry is ILocalItem)
                {
                    // Local items report their own current-folder and subfolder capabilities,
                    // while the subfolder flag itself is set to true.
                    this.RootContext.Callback.SetCurrentFolderStatus(
                        this.CurrentFolder.Entry.Entry.GetSearchCapability(SearchCapability.SearchCurrentFolder));
                    this.RootContext.Callback.SetAllSubfoldersStatus(
                        this.CurrentFolder.Entry.Entry.GetSearchCapability(SearchCapability.SearchAllSubfolders));                    
                    this.IsSearchAllSubFolders = true;
                }
                else
                {
                    this.RootContext.Callback.SetCurrentFolderStatus(true);
                    this.RootContext.Callback.SetAllSubfoldersStatus(true);
                }
            }            
        }
        
        /// <summary>
        /// Appends Windows Search property terms for the chosen kind, date and size to the text.
        /// Example: "report" with Size Small and the others Off gives "report System.Size:16KB..1MB
        /// ".
        /// </summary>
        private string ParserSearchCondition(string searchName)
        {
            const string sevenZip = "(7Z OR B64 OR BHX OR BZ OR BZ2 OR CAB OR GZ OR HQX OR LHA OR LZH OR MIN OR RAR OR TAR OR TAZ OR TBZ OR TBZ2 OR TGZ OR TXZ OR TZ OR UU OR UUE OR VMDK OR XXE OR XZ OR Z OR ZIP OR ZIPX)";
            const string diskImage = "(BIN OR CUE OR CSO OR DAA OR IMG OR CCD OR SUB OR ISO OR ISZ OR MDF OR MDS OR MDX OR NRG OR UIF OR DMG OR FVD OR NDIF OR QCOW OR UDIF OR VDI OR VHD OR VMDK OR WIM OR ADF OR ADZ OR DC42 OR DART OR DCF OR DMS OR IMA OR IMZ OR VFD)";

            // A trailing space separates the user's text from the first appended term.
            string searchText = searchName + " ";

            if (SearchFileKind != SearchFileKind.SearchFileKindOff)
            {
                if (SearchFileKind == SearchFileKind.Archived)
                {
                    searchText += "System.FileExtension:Zip ";
                }
                else if (SearchFileKind == SearchFileKind.LHA)
                {
                    searchText += "System.FileExtension:LHA ";
                }
                else if (SearchFileKind == SearchFileKind.Compressed)
                {
                    // The compressed and disk-image kinds match any extension in the OR groups
                    // above.
                    searchText += "System.FileExtension:" + sevenZip + " ";
                }
                else if (SearchFileKind == SearchFileKind.DiskImage)
                {
                    searchText += "System.FileExtension:" + diskImage + " ";
                }
                else
                {
                    // Other kinds use the enum name as the System.Kind value.
                    searchText += "System.Kind:" + SearchFileKind.ToString() + " ";
                }
            }

            if (SearchFileDateModified != SearchFileDateModified.SearchFileDateModifiedOff)
            {
                // The date filter also uses its enum name as the value.
                searchText += "System.DateModified:" + SearchFileDateModified.ToString() + " ";
            }

            // Each size band maps to one range term; SearchFileSizeOff matches no case and adds
            // nothing.
            switch (SearchFileSize)
            {
                case SearchFileSize.Empty:
                    searchText += "System.Size:0 ";
                    break;

                case SearchFileSize.Tiny:
                    searchText += "System.Size:<16KB ";
                    break;

                case SearchFileSize.Small:
                    searchText += "System.Size:16KB..1MB ";
                    break;

                case SearchFileSize.Medium:
                    searchText += "System.Size:1MB..128MB ";
                    break;

                case SearchFileSize.Large:
                    searchText += "System.Size:128MB..1GB ";
                    break;

                case SearchFileSize.Huge:
                    searchText += "System.Size:1GB..4GB ";
                    break;

                case SearchFileSize.Gigantic:
                    searchText += "System.Size:>4GB ";
                    break;
            }

            // Outside the network folder, a current-folder-only search adds a folder-name term
            // built from the last part of the current folder's full path.
            if (CurrentFolder.Entry.Entry.Id != Utils.CLSID_NETWORK)
            {
                if ((!String.IsNullOrEmpty(searchText))
                    && (!IsSearchAllSubFolders))
                {
                    searchText += "System.ItemFolderNameDisplay:" + new DirectoryInfo(CurrentFolder.FullPath).Name + " ";
                }
            }

            return searchText;
        }

       
            
        public void SendSearchMsg(SearchMsgData searchMsgData)
        {
            // Every search message to the host goes through this one callback.
            this.RootContext.Callback.SetSearhOptions(searchMsgData);
        }

        /// <summary>
        /// Open or close advanced search tools while filepane opened or closed by cluking ribbon search button
        /// </summary>
        /// <param name="isHideFilePane">Flag to identify open or close advanced search tools</param>
        public void OpenOrCloseSearchTools(bool isHideFilePane)
        {
            // Nothing is sent while the search tools are hidden; the message carries the scope,
            // the open flag and whether the open-file-location option applies.
            if (IsShowSearchTools)
            {
                var searchMsgData = new SearchMsgData
                {
                    msgType = SearchMsgType.OpenOrCloseSearch, 
                    isAllSubfolders = IsSearchAllSubFolders, 
                    isOpenSearch = isHideFilePane, 
                    showOpenFileLocation= CurrentFolder.IsSearchFolder && ListViewModel.IsSingleSelected
                };

                if ((CurrentFolder.Entry != null) && (CurrentFolder.Entry.Entry != null))
                {
                    searchMsgData.searchFolderEntryId = CurrentFolder.Entry.Entry.Id;
                }

                this.SendSearchMsg(searchMsgData);

                // When showing the tools on a folder that holds results, the original search text
                // is sent again so the host shows it.
                if (!isHideFilePane && CurrentFolder.IsSearchFolder)
                {
                    searchMsgData = new SearchMsgData { msgType = SearchMsgType.SearchText, data = CurrentFolder.BeforeParseSearchText, searchFolderName = CurrentFolder.Entry.DisplayName };
                    this.SendSearchMsg(searchMsgData);
                }
            }
        }

        /// <summary>
        /// Do Search while advanced search tools open by clukcing ribbon Search comboBox or by clicking recent searchs
        /// </summary>
        public void SearchActionFromRibbon(string recentSearchText = null, bool isSearchAgainIn = false)
        {
            // A running search is closed first so the new one is not rejected as a repeat.
            if (IsShowSearching)
            {
                ClickSearchCloseExecuteAction();
            }

            if (SearchBox != null)
            {
                if (!string.IsNullOrEmpty(recentSearchText))
                {
                    SearchBox.Text = recentSearchText;
                }

                // The text in the search box is used, replaced first by the recent text when one
                // is given.
                ClickSearchExecuteAction(SearchBox.Text,isSearchAgainIn);
            }
        }

        /// <summary>
        /// Receiving Search again in action.
        /// </summary>
        /// <param name="searchLocation">
        /// The searchLocation of the Search again in folders.
        /// </param>
        public void SearchAgainAction(SearchLocation searchLocation)
        {
            // A non-empty search text is saved to the recent list together with the current
            // filters before the new location is recorded.
            if (SearchBox != null && !string.IsNullOrEmpty(SearchBox.Text))
            {
                //update history in uisdk
                SearchOptions options = new SearchOptions
                {
                    SearchFileDateModified = this.SearchFileDateModified,
                    SearchFileKind = this.SearchFileKind ,
                    SearchFileSize = this.SearchFileSize
                };

                SearchManager.UpdateSearchTextList(this.SearchBox.Text, options, true);
            }

            SearchManager.UpdateSearchLocationList(searchLocation);

            this.SendSearchMsg(new SearchMsgData { msgType = SearchMsgType.UpdateSearchAgainInAndRecentSeatchs });
            //trigger uisdk to do search in new location
            _wpfNavigator.SearchAgainInFolder(searchLocation);
        }

        /// <summary>
        /// update Search advanced tool options
        /// </summary>
        public void UpdateSearchToolsOptions(bool firstUpdate = false)
        {
            // Reads the stored advanced options; index 0 is the content-search option and, for
            // non-cloud pickers, indexes 1 and 2 are system files and zipped folders.
            List<bool> searchOptions = PickerRegeditOperationForWPF.GetSearchAdvancedOptions();
            if (_wpfNavigator.Picker.Type == PickerType.Cloud)
            {
                IPickerEntry entry = this.CurrentFolder.Entry;

                if (entry != null && entry.Entry != null)
                {
                    this.IsSearchSystemFiles = false;
                    this.IsSearchZippedFolders = false;
                    // Content search is on only where the entry supports it, and also requires the
                    // stored option unless the entry reports LocalItemWillSearchContent as false.
                    this.IsSearchFileContents = (entry.Entry.GetSearchCapability(SearchCapability.SearchContent) && 
                                                (searchOptions[0] || !entry.Entry.GetSearchCapability(SearchCapability.LocalItemWillSearchContent)));

                    if (firstUpdate == true)
                    {
                        // The first update takes subfolder scope straight from the entry's
                        // capability.
                        IsSearchAllSubFolders = entry.Entry.GetSearchCapability(SearchCapability.SearchAllSubfolders);
                    }
                    else
                    {
                        // Later updates keep each current choice only where the entry supports it;
                        // an unsupported filter is reset to Off.
                        IsSearchAllSubFolders = entry.Entry.GetSearchCapability(SearchCapability.SearchAllSubfolders) && IsSearchAllSubFolders;
                        SearchFileDateModified = entry.Entry.GetSearchCapability(SearchCapability.SearchByDateModified) ? this.SearchFileDateModified : SearchFileDateModified.SearchFileDateModifiedOff;
                        SearchFileKind = entry.Entry.GetSearchCapability(SearchCapability.SearchByFileKind) ? this.SearchFileKind : SearchFileKind.SearchFileKindOff;
                        SearchFileSize = entry.Entry.GetSearchCapability(SearchCapability.SearchBySize) ? this.SearchFileSize : SearchFileSize.SearchFileSizeOff;                        
                    }
                }
            }
            else
            {
                // The three flags are copied only when the list holds exactly three values;
                // otherwise they keep their earlier values.
                if (searchOptions.Count == 3)
                {
                    this.IsSearchFileContents = searchOptions[0];
                    this.IsSearchSystemFiles = searchOptions[1];
                    this.IsSearchZippedFolders = searchOptions[2];
                }
            }

            // The host always receives the resulting options, whichever branch ran.
            var searchMsgData = new SearchMsgData
            {
                msgType = SearchMsgType.AdvancedOptions, 
                isAllSubfolders = IsSearchAllSubFolders, 
                searchFileDateModified = SearchFileDateModified,
                searchFileKind = SearchFileKind , 
                searchFileSize = SearchFileSize, 
                isSearchFileContents = IsSearchFileContents, 
                isSearchSystemFiles = IsSearchSystemFiles, 
                isSearchZippedFolders = IsSearchZippedFolders
            };

            SendSearchMsg(searchMsgData);
        }

        /// <summary>
        /// Refresh searchs after its settings changed
        /// </summary>
        /// <param name="searchText"></param>
        public void RefreshSearchAction(string searchText)
        {
            // A running search is closed first so the request is not ignored as a repeat of it.
            if (IsShowSearching)
            {
                ClickSearchCloseExecuteAction();
            }

            // With no text given, the search box text is used.
            if (string.IsNullOrEmpty(searchText) && SearchBox != null)
            {
                searchText = SearchBox.Text;
            }

            ClickSearchExecuteAction(searchText);
        }
    }
}
