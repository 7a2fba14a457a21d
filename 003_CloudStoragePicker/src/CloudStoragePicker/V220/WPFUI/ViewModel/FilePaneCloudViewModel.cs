/*
 * Serves as the view model for one cloud-storage file pane. It holds the current folder, the
 * navigation and history lists, the selection summary and the visibility flag of each context-menu
 * item, and it calls Notify with the property's name whenever one of these values actually
 * changes. The constructor subscribes the instance to the FilePaneNotifier singleton's delete and
 * rename events, to a SystemWatcherManager's Changed event and to UndoContext changes. The
 * CurrentFolder setter then points the watcher at each new folder and refreshes the related tab.
 * View, column and sort actions update the shared RootContext first, then the list control, then
 * persist the choice or report it through RootContext.Callback. Select-by-name and new-folder
 * actions work directly on CurrentFolder.Entries and the list box selection.
 */
using FilePaneEditManager = CloudStoragePicker.V240.WPFUI.FilePaneEditManager;
using WpfNavigateEntries = CloudStoragePicker.WpfNavigateEntries<CloudStoragePicker.V220.WPFUI.Model.WpfCloudFolder>;
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using CloudStoragePicker;
using CloudStoragePicker.PickerEntry;
using CloudStoragePicker.V220.WPFUI.Commands;
using CloudStoragePicker.V220.WPFUI.Controls;
using CloudStoragePicker.V220.WPFUI.Controls.FilePaneCloudControls;
using CloudStoragePicker.V220.WPFUI.Model;
using Res = CloudStoragePicker.Properties.Resources;
using SortPropertyName = CloudStoragePicker.V215.WPFUI.SortPropertyName;
using ViewPropertyName = CloudStoragePicker.V215.WPFUI.ViewPropertyName;
using TableViewColumnsPropertyName = CloudStoragePicker.V215.WPFUI.TableViewColumnsPropertyName;

namespace CloudStoragePicker.V220.WPFUI.ViewModel
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public partial class FilePaneCloudViewModel : FilePaneViewModelBase
    {
        /// <summary>
        /// Starts true; the constructor turns it off for upload pickers through the property, so
        /// that change also reaches Notify.
        /// </summary>
        private bool _treeViewVisible = true;

        /// <summary>
        /// Selection summary for the file list. Each field is read and written only through its
        /// property, whose setter compares before storing so that Notify runs once per real change.
        /// </summary>
        private bool _hasItemSelected;
        private bool _isSingleSelected;
        private bool _isSingleZipSelected;
        private bool _isFolderSelected;
        private int _selectedItemsCount;
        private bool _isNarrow;
        private bool _enableAddToZipButton;
        /// <summary>
        /// Backing values for the context-menu visibility properties. Four of them (ConvertToPDF,
        /// ResizePhotos, ConvertPhotos, RemovePersonalData) can be overridden to false by their
        /// getters whatever is stored here.
        /// </summary>
        private bool _isShowOpenMenuItem;
        private bool _isShowOpenAsZipFileMenuItem;
        private bool _isShowAddToZipMenuItem;
        private bool _isShowReplaceZipsWithFileContentMenuItem;
        private bool _isShowReplaceFilesWithZippedFilesMenuItem;
        private bool _isShowAddTargetToZipMenuItem;
        private bool _isShowPinToRootMenuItem;
        private bool _isShowEditMenuItem;
        private bool _isShowPrintMenuItem;
        private bool _isShowOpenWithMenuItem;
        private bool _isShowZipAndShareMenuItem;
        private bool _isShowShareCloudLinkMenuItem;
        private bool _isShowShareCloudLinkToEmailMenuItem;
        private bool _isShowShareCloudLinkToIMMenuItem;
        private bool _isShowShareCloudLinkToSMMenuItem;
        private bool _isShowCopyCloudLinkToClipboardMenuItem;
        private bool _isShowCopyMoveToMenuItem;
        private bool _isShowRenameMenuItem;
        private bool _isShowDeleteMenuItem;
        private bool _isShowRemoveFromFrequentFoldersMenuItem;
        private bool _isShowMapAsDriveMenuItem;
        private bool _isShowUnmapAsDriveMenuItem;
        private bool _isShowNewFolderMenuItem;
        private bool _isShowPropertiesMenuItem;
        private bool _isDefaultOpenItem;
        private bool _isShowUndoMenuItem;
        private bool _isShowConvertToPDFMenuItem;
        private bool _isShowResizePhotosMenuItem;
        private bool _isShowConvertPhotosMenuItem;
        private bool _isShowRemovePersonalDataMenuItem;
        /// <summary>
        /// Dereferenced without a null check by the CurrentFolder setter, IShowStopSharingMenuItem
        /// and SelectByNameExecuteAction, so those need a folder to have been assigned first.
        /// </summary>
        private WpfCloudFolder _currentFolder;
        /// <summary>
        /// NavigateEntries is exposed with a private, notifying setter; HistoryEntries has a public
        /// setter that stores the value without calling Notify.
        /// </summary>
        private WpfNavigateEntries _navigateEntries;
        private WpfNavigateEntries _historyEntries;
        private WpfTreeEntries _treeViewEntries;
        private string _breadcrumbBarToolTip;
        private string _backButtonToolTip;

        private string _undoHeader;
        private string _deleteHeader;

        /// <summary>
        /// _cancellationToken is taken from this source once in the constructor, and _linkedCts is
        /// linked to it. Cancelling _cts therefore also cancels _linkedCts, while cancelling
        /// _linkedCts alone leaves _cts and its token untouched.
        /// </summary>
        private readonly CancellationTokenSource _cts;
        private readonly CancellationToken _cancellationToken;
        private CancellationTokenSource _linkedCts;
        /// <summary>
        /// The folder task passed in by the caller; the constructor only stores it.
        /// </summary>
        private System.Threading.Tasks.Task<WpfCloudFolder> _folderTask;
        private Picker _picker;
        private FilesSortListBoxComparer _filesSortListBoxComparer;
        /// <summary>
        /// Item names passed in by the caller for initial selection, kept as given.
        /// </summary>
        private string[] _initSelectItems;
        /// <summary>
        /// Callbacks supplied by the view, stored by the constructor for later use; the first takes
        /// two flags and an EventHandler.
        /// </summary>
        private Action<bool, EventHandler, bool> _backButtonAnimation;
        private Action _enterFolderAnimation;
        private Action _adjustAddtoZipDropdownMenu;
        /// <summary>
        /// Index into HistoryEntries; the constructor starts it at -1.
        /// </summary>
        private int _historyIndex;

        /// <summary>
        /// Created on the first read of ViewModelCommands and reused after that.
        /// </summary>
        private FilePaneCloudViewCommandModel _viewModelCommands;

        /// <summary>
        /// Set by NewFolderExecuteAction just before the preview handler is given a null path;
        /// _previewChangeRefreshDelayed sits beside it as its companion flag.
        /// </summary>
        private bool _delayPreviewChangeRefresh;
        private bool _previewChangeRefreshDelayed;
        /// <summary>
        /// One watcher per view model, created in the constructor with Changed wired to
        /// FileSystemWatcher_EventHandle. The CurrentFolder setter enables it on each new folder's
        /// SystemPath, and NewFolderExecuteAction pauses it.
        /// </summary>
        public SystemWatcherManager _fileSystemWatcher;

        #region Constructor.
        /// <summary>
        /// filePaneViewModel and adjustPaneCursor go straight to the base constructor. The task,
        /// picker, initial selection and the three view callbacks are only stored here, and
        /// picker.Type is read once to decide whether the tree view shows.
        /// </summary>
        public FilePaneCloudViewModel(FilePaneViewModel filePaneViewModel,
                                      System.Threading.Tasks.Task<WpfCloudFolder> folderTask,
                                      Picker picker,
                                      Action<bool> adjustPaneCursor,
                                      string[] initSelectItems,
                                      Action<bool, EventHandler, bool> backButtonAnimation,
                                      Action enterFolderAnimation,
                      Action adjustAddtoZipDropdownMenu)
            : base(filePaneViewModel, adjustPaneCursor)
        {
            // Assigned through the property rather than the field, so a change from the default
            // true to false calls Notify.
            this.TreeViewVisible = (picker.Type != PickerType.Upload);

            // A new token source per view model; its token is read once into a readonly field, and
            // the linked source below is derived from that token.
            this._cts = new CancellationTokenSource();
            this._cancellationToken = this._cts.Token;
            //Create the linked CancellationTokenSource.
            _linkedCts = CancellationTokenSource.CreateLinkedTokenSource(this._cancellationToken);

            _folderTask = folderTask;
            _picker = picker;
            _initSelectItems = initSelectItems;

            // Each list is created here only when none is set yet, so a list already assigned is
            // kept rather than replaced.
            if (NavigateEntries == null)
                NavigateEntries = new WpfNavigateEntries();

            if (HistoryEntries == null)
                HistoryEntries = new WpfNavigateEntries();

            // -1 is one below the first valid index, so no history entry counts as current until
            // the index is set again.
            this.HistoryIndex = -1;

            // The comparer is built from RootContext's sort column and direction as they stand at
            // construction time.
            _filesSortListBoxComparer = new FilesSortListBoxComparer(RootContext.SortPropertyName, 
                                                                     RootContext.IsAscendingSort);
            this._backButtonAnimation = backButtonAnimation;
            this._enterFolderAnimation = enterFolderAnimation;
            this._adjustAddtoZipDropdownMenu = adjustAddtoZipDropdownMenu;

            // Both tooltips start as empty strings rather than null, and they go through their
            // setters.
            this.BreadcrumbBarToolTip = string.Empty;
            this.BackButtonToolTip = string.Empty;

            // Created once here; because the setter is private, every reader gets this same
            // collection instance for the life of the view model.
            this.OpenWithMenuItems = new ObservableCollection<FrameworkElement>();

            // FinishEdit of this instance is handed to the edit manager as a delegate.
            this.EditManager = new FilePaneEditManager(this.FinishEdit);

            // FilePaneNotifier.Instance is a singleton, so through these delegates it holds a
            // reference to this view model for as long as they stay subscribed; the same holds for
            // UndoContext.OnChange below.
            FilePaneNotifier.Instance.OnDeletedHandler += new FilePaneNotifier.DeletedEventHandler(FilePane_OnDeletedHandler);
            FilePaneNotifier.Instance.OnRenamedHandler += new FilePaneNotifier.RenamedEventHander(FilePane_OnRenamedHandler);
            // The watcher is subscribed before any folder is set; the CurrentFolder setter is the
            // place that calls Enable with a path.
            _fileSystemWatcher = new SystemWatcherManager();
            _fileSystemWatcher.Changed += new FileSystemEventHandler(FileSystemWatcher_EventHandle);

            UndoContext.OnChange += new UndoContext.OnChangeEventHandler(UndoOnChange);

            // Assigned to the field directly, so no TreeViewEntries notification is raised during
            // construction; the value comes from the WpfDataManager singleton.
            _treeViewEntries = WpfDataManager.Instance.TreeViewEntires;
        }
        #endregion

        #region Properties.
        /// <summary>
        /// Set once in the constructor; the private setter keeps it that way from outside.
        /// </summary>
        public FilePaneEditManager EditManager { get; private set; }
        /// <summary>
        /// Set by the view. The view, column and new-folder actions call it without a null check,
        /// so it must be assigned before they run.
        /// </summary>
        public CloudListViewControl FilesSortListBox { get; set; }

        public ListBox NavigateListBox { get; set; }
        public CloudTreeViewControl FilesTreeView { get; set; }

        public TreeViewItem FilesTreeViewItem { get; set; }

        public WpfNavigateEntries HistoryEntries
        {
            get { return this._historyEntries; }
            set
            {
                // Stores a different instance but never calls Notify, unlike NavigateEntries.
                if (this._historyEntries != value)
                {
                    this._historyEntries = value;
                }
            }
        }

        // Commands.
        [Obfuscation(Exclude = true)]
        public FilePaneCloudViewCommandModel ViewModelCommands
        {
            get
            {
                // Lazily created on first access with this instance as its argument; every later
                // read returns the same object.
                if (_viewModelCommands == null)
                {
                    _viewModelCommands = new FilePaneCloudViewCommandModel(this);
                }

                return _viewModelCommands;
            }
        }

        /// <summary>
        /// Gets or sets if a file on list box is selected.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public bool HasItemSelected
        {
            // As in every notifying property here, the setter compares before storing, so
            // assigning the current value again does not call Notify.
            get { return this._hasItemSelected; }
            set
            {
                if (this._hasItemSelected != value)
                {
                    this._hasItemSelected = value;
                    this.Notify("HasItemSelected");
                }
            }
        }

        /// <summary>
        /// Gets or sets if a file on list box is selected.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public bool IsSingleSelected
        {
            // Tracked separately from HasItemSelected and SelectedItemsCount; nothing in this
            // class derives one of them from another.
            get { return this._isSingleSelected; }
            set
            {
                if (this._isSingleSelected != value)
                {
                    this._isSingleSelected = value;
                    this.Notify("IsSingleSelected");
                }
            }
        }

        /// <summary>
        /// Single-zip selection flag, kept apart from IsSingleSelected and set independently of it.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public bool IsSingleZipSelected
        {
            get { return this._isSingleZipSelected; }
            set
            {
                if (this._isSingleZipSelected != value)
                {
                    this._isSingleZipSelected = value;
                    this.Notify("IsSingleZipSelected");
                }
            }
        }

        /// <summary>
        /// Gets or sets if a folder on list box is selected.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public bool FolderSelected
        {
            // Exposed as FolderSelected, and that is the name passed to Notify as well.
            get { return this._isFolderSelected; }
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
        /// Gets or sets if the count of selected items on list box.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public int SelectedItemsCount
        {
            // The stored count of selected list items; a change from 2 to 2 calls no Notify, while
            // a change from 2 to 3 does.
            get { return this._selectedItemsCount; }
            set
            {
                if (this._selectedItemsCount != value)
                {
                    this._selectedItemsCount = value;
                    this.Notify("SelectedItemsCount");
                }
            }
        }

        /// <summary>
        /// Gets or sets if the pane is narrow.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public bool IsNarrow
        {
            // Pane width flag; the setter stores it and notifies, and nothing in this class reads
            // it back.
            get { return this._isNarrow; }
            set
            {
                if (this._isNarrow != value)
                {
                    this._isNarrow = value;
                    this.Notify("IsNarrow");
                }
            }
        }

        // State of the “Zip” toolbar button.
        [Obfuscation(Exclude = true)]
        public bool EnableAddToZipButton
        {
            // Stored toolbar state for the Zip button, separate from the context-menu flag
            // IsShowAddToZipMenuItem.
            get { return this._enableAddToZipButton; }
            set
            {
                if (this._enableAddToZipButton != value)
                {
                    this._enableAddToZipButton = value;
                    this.Notify("EnableAddToZipButton");
                }
            }
        }

        [Obfuscation(Exclude = true)]
        public WpfNavigateEntries NavigateEntries
        {
            // The private setter means only this class replaces the list; each replacement calls
            // Notify.
            get { return this._navigateEntries; }
            private set
            {
                if (this._navigateEntries != value)
                {
                    this._navigateEntries = value;
                    this.Notify("NavigateEntries");
                }
            }
        }

        [Obfuscation(Exclude = true)]
        public int HistoryIndex
        {
            // Stored as given, with no range check against HistoryEntries, so -1 or any other
            // integer is accepted.
            get { return this._historyIndex; }
            set
            {
                if (this._historyIndex != value)
                {
                    this._historyIndex = value;
                    this.Notify("HistoryIndex");
                }
            }
        }

        [Obfuscation(Exclude = true)]
        public WpfCloudFolder CurrentFolder
        {
            get { return this._currentFolder; }
            set
            {
                // The order is: store the value, call Notify, point the watcher at the new
                // folder's SystemPath, then update the tab. All of this happens only when the
                // reference differs, so assigning the same folder again neither notifies nor
                // re-enables the watcher.
                if (this._currentFolder != value)
                {
                    this._currentFolder = value;
                    this.Notify("CurrentFolder");
                    this._fileSystemWatcher.Enable(true, _currentFolder.SystemPath);

                    // The tab is looked up through the FilePaneViewModel passed to the base
                    // constructor. When no tab is related to this view model, the tab update is
                    // skipped.
                    var tab = base._filePaneViewModel.GetRelatedTabItem(this);
                    if(tab != null)
                    {
                        tab.UpdateTabItem(CurrentFolder);
                    }
                }
            }
        }

        [Obfuscation(Exclude = true)]
        public bool TreeViewVisible
        {
            get { return this._treeViewVisible; }
            set
            {
                if (this._treeViewVisible != value)
                {
                    this._treeViewVisible = value;
                    this.Notify("TreeViewVisible");
                }
            }
        }

        [Obfuscation(Exclude = true)]
        public WpfTreeEntries TreeViewEntries
        {
            get { return this._treeViewEntries; }
            set
            {
                if (this._treeViewEntries != value)
                {
                    this._treeViewEntries = value;
                    this.Notify("TreeViewEntries");
                }
            }
        }

        [Obfuscation(Exclude = true)]
        public string BreadcrumbBarToolTip
        {
            get { return this._breadcrumbBarToolTip; }
            set
            {
                if (this._breadcrumbBarToolTip != value)
                {
                    this._breadcrumbBarToolTip = value;
                    this.Notify("BreadcrumbBarToolTip");
                }
            }
        }

        [Obfuscation(Exclude = true)]
        public string BackButtonToolTip
        {
            get { return this._backButtonToolTip; }
            set
            {
                if (this._backButtonToolTip != value)
                {
                    this._backButtonToolTip = value;
                    this.Notify("BackButtonToolTip");
                }
            }
        }

        /// <summary>
        /// Plain stored visibility flags for the menu entries. None of them depends on another or
        /// on the current folder.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public bool IsShowOpenMenuItem
        {
            get { return this._isShowOpenMenuItem; }
            set
            {
                if (this._isShowOpenMenuItem != value)
                {
                    this._isShowOpenMenuItem = value;
                    this.Notify("IsShowOpenMenuItem");
                }
            }
        }
        [Obfuscation(Exclude = true)]
        public bool IsShowOpenAsZipFileMenuItem
        {
            get { return this._isShowOpenAsZipFileMenuItem; }
            set
            {
                if (this._isShowOpenAsZipFileMenuItem != value)
                {
                    this._isShowOpenAsZipFileMenuItem = value;
                    this.Notify("IsShowOpenAsZipFileMenuItem");
                }
            }
        }
        [Obfuscation(Exclude = true)]
        public bool IsShowAddToZipMenuItem
        {
            get { return this._isShowAddToZipMenuItem; }
            set
            {
                if (this._isShowAddToZipMenuItem != value)
                {
                    this._isShowAddToZipMenuItem = value;
                    this.Notify("IsShowAddToZipMenuItem");
                }
            }
        }
        [Obfuscation(Exclude = true)]
        public bool IsShowReplaceZipsWithFileContentMenuItem
        {
            get { return this._isShowReplaceZipsWithFileContentMenuItem; }
            set
            {
                if (this._isShowReplaceZipsWithFileContentMenuItem != value)
                {
                    this._isShowReplaceZipsWithFileContentMenuItem = value;
                    this.Notify("IsShowReplaceZipsWithFileContentMenuItem");
                }
            }
        }
        [Obfuscation(Exclude = true)]
        public bool IsShowReplaceFilesWithZippedFilesMenuItem
        {
            get { return this._isShowReplaceFilesWithZippedFilesMenuItem; }
            set
            {
                if (this._isShowReplaceFilesWithZippedFilesMenuItem != value)
                {
                    this._isShowReplaceFilesWithZippedFilesMenuItem = value;
                    this.Notify("IsShowReplaceFilesWithZippedFilesMenuItem");

                }
            }
        }
        [Obfuscation(Exclude = true)]
        public bool IsShowAddTargetToZipMenuItem
        {
            get { return this._isShowAddTargetToZipMenuItem; }
            set
            {
                if (this._isShowAddTargetToZipMenuItem != value)
                {
                    this._isShowAddTargetToZipMenuItem = value;
                    this.Notify("IsShowAddTargetToZipMenuItem");

                }
            }
        }
        [Obfuscation(Exclude = true)]
        public bool IsShowPinToRootMenuItem
        {
            get { return this._isShowPinToRootMenuItem; }
            set
            {
                if (this._isShowPinToRootMenuItem != value)
                {
                    this._isShowPinToRootMenuItem = value;
                    this.Notify("IsShowPinToRootMenuItem");

                }
            }
        }

        [Obfuscation(Exclude = true)]
        public bool IsShowEditMenuItem
        {
            get { return this._isShowEditMenuItem; }
            set
            {
                if (this._isShowEditMenuItem != value)
                {
                    this._isShowEditMenuItem = value;
                    this.Notify("IsShowEditMenuItem");
                }
            }
        }

        [Obfuscation(Exclude = true)]
        public bool IsShowPrintMenuItem
        {
            get { return this._isShowPrintMenuItem; }
            set
            {
                if (this._isShowPrintMenuItem != value)
                {
                    this._isShowPrintMenuItem = value;
                    this.Notify("IsShowPrintMenuItem");
                }
            }
        }

        [Obfuscation(Exclude = true)]
        public bool IShowStopSharingMenuItem
        {
            get 
            {
                // Computed on every read from the type of the current folder's entry. There is no
                // setter or backing field, so this property never reaches Notify on its own and a
                // reader only sees the new value when it reads again.
                return this._currentFolder.Entry is VirtualSharedFilesFolder;
            }
        }

        [Obfuscation(Exclude = true)]
        public bool IsShowOpenWithMenuItem
        {
            get { return this._isShowOpenWithMenuItem; }
            set
            {
                if (this._isShowOpenWithMenuItem != value)
                {
                    this._isShowOpenWithMenuItem = value;
                    this.Notify("IsShowOpenWithMenuItem");
                }
            }
        }

        [Obfuscation(Exclude = true)]
        public bool IsShowZipAndShareMenuItem
        {
            get { return this._isShowZipAndShareMenuItem; }
            set
            {
                if (this._isShowZipAndShareMenuItem != value)
                {
                    this._isShowZipAndShareMenuItem = value;
                    this.Notify("IsShowZipAndShareMenuItem");
                }
            }
        }

        [Obfuscation(Exclude = true)]
        public bool IsShowShareCloudLinkMenuItem
        {
            get { return this._isShowShareCloudLinkMenuItem; }
            set
            {
                if (this._isShowShareCloudLinkMenuItem != value)
                {
                    this._isShowShareCloudLinkMenuItem = value;
                    this.Notify("IsShowShareCloudLinkMenuItem");
                }
            }
        }

        [Obfuscation(Exclude = true)]
        public bool IsShowShareCloudLinkToEmailMenuItem
        {
            get { return this._isShowShareCloudLinkToEmailMenuItem; }
            set
            {
                if (this._isShowShareCloudLinkToEmailMenuItem != value)
                {
                    this._isShowShareCloudLinkToEmailMenuItem = value;
                    this.Notify("IsShowShareCloudLinkToEmailMenuItem");
                }
            }
        }

        [Obfuscation(Exclude = true)]
        public bool IsShowShareCloudLinkToIMMenuItem
        {
            get { return this._isShowShareCloudLinkToIMMenuItem; }
            set
            {
                if (this._isShowShareCloudLinkToIMMenuItem != value)
                {
                    this._isShowShareCloudLinkToIMMenuItem = value;
                    this.Notify("IsShowShareCloudLinkToIMMenuItem");
                }
            }
        }
        [Obfuscation(Exclude = true)]
        public bool IsShowShareCloudLinkToSMMenuItem
        {
            get { return this._isShowShareCloudLinkToSMMenuItem; }
            set
            {
                if (this._isShowShareCloudLinkToSMMenuItem != value)
                {
                    this._isShowShareCloudLinkToSMMenuItem = value;
                    this.Notify("IsShowShareCloudLinkToSMMenuItem");
                }
            }
        }
        [Obfuscation(Exclude = true)]
        public bool IsShowCopyCloudLinkToClipboardMenuItem
        {
            get { return this._isShowCopyCloudLinkToClipboardMenuItem; }
            set
            {
                if (this._isShowCopyCloudLinkToClipboardMenuItem != value)
                {
                    this._isShowCopyCloudLinkToClipboardMenuItem = value;
                    this.Notify("IsShowCopyCloudLinkToClipboardMenuItem");
                }
            }
        }
        [Obfuscation(Exclude = true)]
        public bool IsShowCopyMoveToMenuItem
        {
            get { return this._isShowCopyMoveToMenuItem; }
            set
            {
                if (this._isShowCopyMoveToMenuItem != value)
                {
                    this._isShowCopyMoveToMenuItem = value;
                    this.Notify("IsShowCopyMoveToMenuItem");
                }
            }
        }
        [Obfuscation(Exclude = true)]
        public bool IsShowRenameMenuItem
        {
            get { return this._isShowRenameMenuItem; }
            set
            {
                if (this._isShowRenameMenuItem != value)
                {
                    this._isShowRenameMenuItem = value;
                    this.Notify("IsShowRenameMenuItem");
                }
            }
        }
        [Obfuscation(Exclude = true)]
        public bool IsShowDeleteMenuItem
        {
            get { return this._isShowDeleteMenuItem; }
            set
            {
                if (this._isShowDeleteMenuItem != value)
                {
                    this._isShowDeleteMenuItem = value;
                    this.Notify("IsShowDeleteMenuItem");
                }
            }
        }
        [Obfuscation(Exclude = true)]
        public bool IsShowRemoveFromFrequentFoldersMenuItem
        {
            get { return this._isShowRemoveFromFrequentFoldersMenuItem; }
            set
            {
                if (this._isShowRemoveFromFrequentFoldersMenuItem != value)
                {
                    this._isShowRemoveFromFrequentFoldersMenuItem = value;
                    this.Notify("IsShowRemoveFromFrequentFoldersMenuItem");
                }
            }
        }

        [Obfuscation(Exclude = true)]
        public bool IsShowMapAsDriveMenuItem
        {
            get { return this._isShowMapAsDriveMenuItem; }
            set
            {
                if (this._isShowMapAsDriveMenuItem != value)
                {
                    this._isShowMapAsDriveMenuItem = value;
                    this.Notify("IsShowMapAsDriveMenuItem");
                }
            }
        }

        [Obfuscation(Exclude = true)]
        public bool IsShowUnmapAsDriveMenuItem
        {
            get { return this._isShowUnmapAsDriveMenuItem; }
            set
            {
                if (this._isShowUnmapAsDriveMenuItem != value)
                {
                    this._isShowUnmapAsDriveMenuItem = value;
                    this.Notify("IsShowUnmapAsDriveMenuItem");
                }
            }
        }

        [Obfuscation(Exclude = true)]
        public bool IsShowUndoMenuItem
        {
            get { return this._isShowUndoMenuItem; }
            set
            {
                if (this._isShowUndoMenuItem != value)
                {
                    this._isShowUndoMenuItem = value;
                    this.Notify("IsShowUndoMenuItem");
                }
            }
        }

        [Obfuscation(Exclude = true)]
        public bool IsShowConvertToPDFMenuItem
        {
            get
            {
                // The disable mask is fetched from PickerRegeditOperationForWPF on every read. If
                // the ConvertToPDF bit is set in it, the getter returns false even when the stored
                // value is true; a mask holding only the ResizePhotos bit leaves this item
                // governed by the stored value.
                if ((PickerRegeditOperationForWPF.GetDisableTransform() & (int)TransformControlMenuItem.ConvertToPDF) > 0)
                    return false;

                return this._isShowConvertToPDFMenuItem;
            }
            set
            {
                if (this._isShowConvertToPDFMenuItem != value)
                {
                    // The setter still stores and notifies while the item is disabled, so the
                    // stored value shows through once the bit is clear in a later read.
                    this._isShowConvertToPDFMenuItem = value;
                    this.Notify("IsShowConvertToPDFMenuItem");
                }
            }
        }

        [Obfuscation(Exclude = true)]
        public bool IsShowResizePhotosMenuItem
        {
            get
            {
                // Same rule as Convert to PDF, keyed on the ResizePhotos bit of the mask read on
                // each get.
                if ((PickerRegeditOperationForWPF.GetDisableTransform() & (int)TransformControlMenuItem.ResizePhotos) > 0)
                    return false;

                return this._isShowResizePhotosMenuItem;
            }
            set
            {
                if (this._isShowResizePhotosMenuItem != value)
                {
                    this._isShowResizePhotosMenuItem = value;
                    this.Notify("IsShowResizePhotosMenuItem");
                }
            }
        }

        [Obfuscation(Exclude = true)]
        public bool IsShowConvertPhotosMenuItem
        {
            get
            {
                // Same rule, keyed on the ConvertPhotos bit; a set bit forces false without
                // changing the stored value.
                if ((PickerRegeditOperationForWPF.GetDisableTransform() & (int)TransformControlMenuItem.ConvertPhotos) > 0)
                    return false;

                return this._isShowConvertPhotosMenuItem;
            }
            set
            {
                if (this._isShowConvertPhotosMenuItem != value)
                {
                    this._isShowConvertPhotosMenuItem = value;
                    this.Notify("IsShowConvertPhotosMenuItem");
                }
            }
        }

        [Obfuscation(Exclude = true)]
        public bool IsShowRemovePersonalDataMenuItem
        {
            get
            {
                // Same rule, keyed on the RemovePersonalData bit of the disable mask.
                if ((PickerRegeditOperationForWPF.GetDisableTransform() & (int)TransformControlMenuItem.RemovePersonalData) > 0)
                    return false;

                return this._isShowRemovePersonalDataMenuItem;
            }
            set
            {
                if (this._isShowRemovePersonalDataMenuItem != value)
                {
                    this._isShowRemovePersonalDataMenuItem = value;
                    this.Notify("IsShowRemovePersonalDataMenuItem");
                }
            }
        }

        /// <summary>
        /// Header text for the undo menu entry; like DeleteHeader below, it is a plain notifying
        /// string with no default set in the constructor, so it reads null until assigned.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public string UndoHeader
        {
            get { return this._undoHeader; }
            set
            {
                if (this._undoHeader != value)
                {
                    this._undoHeader = value;
                    this.Notify("UndoHeader");
                }
            }
        }

        [Obfuscation(Exclude = true)]
        public string DeleteHeader
        {
            get { return this._deleteHeader; }
            set
            {
                if (this._deleteHeader != value)
                {
                    this._deleteHeader = value;
                    this.Notify("DeleteHeader");
                }
            }
        }

        [Obfuscation(Exclude = true)]
        public bool IsShowNewFolderMenuItem
        {
            get { return this._isShowNewFolderMenuItem; }
            set
            {
                if(this._isShowNewFolderMenuItem != value)
                {
                    this._isShowNewFolderMenuItem = value;
                    this.Notify("IsShowNewFolderMenuItem");
                }
            }
        }

        [Obfuscation(Exclude = true)]
        public bool IsShowPropertiesMenuItem
        {
            get { return this._isShowPropertiesMenuItem; }
            set
            {
                if(this._isShowPropertiesMenuItem != value)
                {
                    this._isShowPropertiesMenuItem = value;
                    this.Notify("IsShowPropertiesMenuItem");
                }
            }
        }

        /// <summary>
        /// Stored flag with the same compare-then-notify setter; nothing in this class reads it.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public bool IsDefaultOpenItem
        {
            get { return this._isDefaultOpenItem; }
            set
            {
                if(this._isDefaultOpenItem != value)
                {
                    this._isDefaultOpenItem = value;
                    this.Notify("IsDefaultOpenItem");
                }
            }
        }

        [Obfuscation(Exclude = true)]
        public ObservableCollection<FrameworkElement> OpenWithMenuItems { get; private set; }
        #endregion

        #region ChangeView Excute Functions.
        /// <summary>
        /// Each of these three passes a fixed ViewPropertyName to ViewByExcuteAction, so every view
        /// change takes the same path: RootContext, then the list control, then storage, then the
        /// callback.
        /// </summary>
        public void ViewByTallRowsExcuteAction()
        {
            this.ViewByExcuteAction(ViewPropertyName.TallRows);            
        }

        public void ViewByTableExcuteAction()
        {
            this.ViewByExcuteAction(ViewPropertyName.Table);            
        }

        public void ViewByIconExcuteAction()
        {
            this.ViewByExcuteAction(ViewPropertyName.Icon);            
        }

        public void ViewByExcuteAction(ViewPropertyName viewProperty)
        {            
            // RootContext is updated first, so the value stored and reported below matches the
            // view the list control switches to.
            RootContext.ViewPropertyName = viewProperty;
            FilesSortListBox.ChangeView(viewProperty);
            // The stored value is read back from RootContext rather than from the argument; after
            // the assignment above the two are equal.
            PickerRegeditOperation.SetWpfDefaultViewProperty((int)RootContext.ViewPropertyName, HostApp.GlobalKey);

            // The callback receives the view as the enum's integer value.
            RootContext.Callback.OnFilePaneSetViewExecute((int)viewProperty);
        }

        /// <summary>
        /// Acts only when the column's current visibility differs from isShow, so a repeated show
        /// or hide request leaves the control, RootContext and storage untouched.
        /// </summary>
        public void ColumnsByExecuteAction(TableViewColumnsPropertyName column, bool isShow)
        {
            // Example: with Name|Size visible, hiding Size gives (Size bit set) true != false, so
            // the block runs. Hiding an already hidden Type gives false != false and the block is
            // skipped.
            if (((RootContext.ColumnsPropertyName & column) != 0) != isShow)
            {
                FilesSortListBox.ShowColumn(column, isShow);
                TableViewColumnsPropertyName tmpdata = RootContext.ColumnsPropertyName;
                if (isShow)
                {
                    tmpdata |= column;
                }
                else
                {
                    // XOR clears the bit here because the guard only lets isShow false through
                    // when the bit is set; applied to an unset bit, XOR would set it instead.
                    tmpdata ^= column;
                }

                // The new mask is written to RootContext before storing, and the stored value is
                // read from RootContext.
                RootContext.ColumnsPropertyName = tmpdata;
                PickerRegeditOperation.SetWpfDefaultColumnsProperty((int)RootContext.ColumnsPropertyName, HostApp.GlobalKey);
          }
        }

        /// <summary>
        /// Picking the column already sorted on flips the direction; picking another column
        /// switches the column and keeps the direction. Example: Name ascending, then Name again
        /// gives Name descending, then Size gives Size descending.
        /// </summary>
        public void SortByExecuteAction(SortPropertyName sortProperty, bool isCloudPageLoad = false)
        {
            // With isCloudPageLoad true, the column is assigned even when it equals the current
            // one, so reapplying the sort on page load never flips the direction.
            if (isCloudPageLoad == false && RootContext.SortPropertyName == sortProperty)
            {
                RootContext.IsAscendingSort = !RootContext.IsAscendingSort;
            }
            else
            {
                RootContext.SortPropertyName = sortProperty;
            }

            // Sorting runs after RootContext is updated, so SortListBoxFilesItem works with the
            // new column and direction.
            this.SortListBoxFilesItem();

            // Both the direction and the column are reported on every call, whichever of the two
            // changed.
            if (RootContext.IsAscendingSort)
                RootContext.Callback.OnFilePaneSortAscendingExecute();
            else
                RootContext.Callback.OnFilePaneSortyDescendingExecute();

            RootContext.Callback.OnFilePaneSortColumnExecute((int)RootContext.SortPropertyName);
        }

        public void SortByNameExecuteAction()
        {
            this.SortByExecuteAction(SortPropertyName.Name);
        }

        public void SortByDateModifiedExecuteAction()
        {
            this.SortByExecuteAction(SortPropertyName.Time);
        }

        public void SortByTypeExecuteAction()
        {
            this.SortByExecuteAction(SortPropertyName.Type);
        }

        public void SortBySizeExecuteAction()
        {
            this.SortByExecuteAction(SortPropertyName.Size);
        }

        /// <summary>
        /// Sets the direction outright instead of toggling it and leaves the column alone; unlike
        /// SortByExecuteAction, no column callback follows.
        /// </summary>
        public void SortByAscendingExecuteAction()
        {
            RootContext.IsAscendingSort = true;
            this.SortListBoxFilesItem();

            RootContext.Callback.OnFilePaneSortAscendingExecute();
        }

        public void SortByDescendingExecuteAction()
        {
            RootContext.IsAscendingSort = false;
            this.SortListBoxFilesItem();

            RootContext.Callback.OnFilePaneSortyDescendingExecute();
        }
        #endregion       

        public void SelectByNameExecuteAction(ListBox listBox)
        {
            // The dialog's owner is set through WindowInteropHelper from this pane's Owner handle,
            // so it is owned by the host window while shown.
            SelectedByNameDialog dlg = new SelectedByNameDialog();
            new WindowInteropHelper(dlg).Owner = this.Owner;
            // ShowDialog returns a nullable bool; comparing to true treats both false and null as
            // a cancel, which leaves the selection unchanged.
            if (dlg.ShowDialog() == true)
            {
                string fileName = dlg.FileNameTextBox.Text;

                // The typed pattern is turned into a regular expression by WildcardToRegex before
                // matching, and IgnoreCase makes names that differ only in letter case match
                // alike.
                fileName = WildcardToRegex(fileName);

                // Clearing first makes the result exactly the matching entries, not the matches
                // added to whatever was selected before.
                listBox.SelectedItems.Clear();
                foreach (WpfCloudEntry entry in CurrentFolder.Entries)
                {
                    if (Regex.IsMatch(entry.Name, fileName, RegexOptions.IgnoreCase))
                        listBox.SelectedItems.Add(entry);
                }

                // When nothing matched, including when the folder has no entries, the selection
                // stays empty and a warning with the system error icon is shown, owned by the same
                // window.
                if (listBox.SelectedItems.Count == 0)
                {
                    ImageSource imageSource = Imaging.CreateBitmapSourceFromHIcon(SystemIcons.Error.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                    FlatMessageBox.ShowDialog(this.Owner, Res.WARNING_NO_MATCHES_FOUND, imageSource, Res.IDENTIFYKEY_OK, null, false);
                }
            }
        }

        public void NewFolderExecuteAction(ListBox filesSortListBox)
        {
            // The flag is raised before the preview handler is given a null path, and both happen
            // before the new folder is added.
            _delayPreviewChangeRefresh = true;
            RootContext.Callback.PreviewHandlerPath(null);

            // The name comes from GenerateNewFolderName(null), and the folder is built with the
            // current icon set and view setting.
            var newFolder = new WpfCloudFolder(GenerateNewFolderName(null), RootContext.IconImages, RootContext.ViewPropertyName);

            // Added to the current folder's entries and then selected in the list control, not in
            // the passed-in list box.
            CurrentFolder.Entries.Add(newFolder);
            FilesSortListBox.SelectedItem = newFolder;
            FilesSortListBox.ScrollIntoView(FilesSortListBox.SelectedItem);
            // ScrollIntoView followed by UpdateLayout makes the list generate a container for the
            // selected item. Otherwise ContainerFromIndex can return null for an item outside the
            // visible area, and the as-cast would leave nothing to focus.
            FilesSortListBox.UpdateLayout();
            (FilesSortListBox.ItemContainerGenerator.ContainerFromIndex(FilesSortListBox.SelectedIndex) as ListBoxItem).Focus();

            // The watcher is paused after the item is focused and before the name goes into edit
            // mode.
            this._fileSystemWatcher.Pause();

            // Edit mode is switched on last, once the new folder is in the entries, selected,
            // scrolled into view and focused.
            newFolder.IsEditingNameMode = true;

        }
    }
}
