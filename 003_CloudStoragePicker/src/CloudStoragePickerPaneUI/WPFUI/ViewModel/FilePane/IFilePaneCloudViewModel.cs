using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using CloudStoragePickerPaneUI.Properties;
using CloudStoragePicker;
using CloudStoragePickerPaneUI.WPFUI.Controls;
using CloudStoragePickerPaneUI.WPFUI.Controls.FilePaneCloudControls;
using CloudStoragePickerPaneUI.WPFUI.Commands.FilePane;
using CloudStoragePickerPaneUI.WPFUI.Model;
using CloudStoragePickerPaneUI.WPFUI.View.FilePane;
using Microsoft.Win32;
using CloudStoragePickerPaneUI.WPFUI.ViewModel.FilePane;
using FilePaneEditManager = CloudStoragePicker.V240.WPFUI.FilePaneEditManager;
using SystemWatcherManager = CloudStoragePicker.V230.WPFUI.SystemWatcherManager;

namespace CloudStoragePickerPaneUI.WPFUI.ViewModel.FilePane
{
    /// <summary>
    /// Central contract for the cloud file pane. It exposes the navigator, the list, tree,
    /// breadcrumb, search and context menu view models, and the pane-wide actions.
    /// </summary>
    public interface IFilePaneCloudViewModel
    {
        WpfCloudNavigator WpfNavigator { get; }
        WpfFileRootContext RootContext { get; }
        FilePaneViewModel RootViewModel { get; }
        IntPtr Owner { get; }
        /// <summary>
        /// Settable so the owner can supply the dispatcher that UI updates are marshalled through.
        /// </summary>
        Dispatcher Dispatcher { get; set; }

        SystemWatcherManager FileSystemWatcher { get; }
        CloudListViewControl FilesSortListBox { get; set; }
        CloudTreeViewControl FilesTreeView { get; set; }
        ListBox NavigateListBox { get; set; }
        FilePaneEditManager EditManager { get; }
        IFilePaneBreadcrumbViewModel BreadcrumbViewModel { get; }
        IFilePaneCloudListViewModel ListViewModel { get; }
        IFilePaneCloudTreeViewModel TreeViewModel { get; }
        IFilePaneCloudContextMenuViewModel ContextMenuViewModel { get; }
        IFilePaneCloudSearchViewModel SearchViewModel { get; }

        FilePaneCloudViewCommandModel ViewModelCommands { get; }
        bool FolderSelected { get; set; }
        bool EnableManageFilesButton { get; set; }
        /// <summary>
        /// Position in the navigation history, read-only here because it moves only through
        /// navigation.
        /// </summary>
        int HistoryIndex { get; }
        WpfCloudFolder CurrentFolder { get; }
        bool TreeViewVisible { get; set; }
        WpfTreeEntries TreeViewEntries { get; set; }

        bool IsShowConvertFromPDFMenuItem { get; set; }
        bool IsShowConvertToPDFMenuItem { get; set; }
        bool IsShowCombinePDFMenuItem { get; set; }
        bool IsShowSignPDFMenuItem { get; set; }
        bool IsShowResizePhotosMenuItem { get; set; }
        bool IsShowConvertPhotosMenuItem { get; set; }
        bool IsShowWatermarkMenuItem { get; set; }
        bool IsShowRemovePersonalDataMenuItem { get; set; }
        /// <summary>
        /// The cloud service currently picked in the service selector.
        /// </summary>
        Shared2MeCloudServiceItem SelectedCloudServiceItem { get; }

        /// <summary>
        /// Lists the given folder for the given picker account; both are passed as ids rather than
        /// objects.
        /// </summary>
        void FolderList( string pickerAuthId, string folderId );
        void BackFilePaneRootViewAction();
        void SelectedBarCheckboxExecuteAction( bool isChecked );
        void ClickAddtoZipMainButtonExecuteAction();
        void ClickAddtoZipDropButtonExecuteAction();
        void ClickUnzipToButtonExecuteAction();
        void ExpandPaneExecuteAction( Button collapsedButton, Button expandButton );
        void HideFilePaneExecuteAction();
        void MoreOptionsExecuteAction();
        void MoveToZipExecuteAction();
        void FilePaneTransform( int spid );
        /// <summary>
        /// Returns an action rather than running it, so the caller decides when the refresh or
        /// delete happens.
        /// </summary>
        Action RefreshAction();
        Action DeleteAction();
        /// <summary>
        /// Takes explicit include and exclude file lists so the delete can cover only part of a
        /// move.
        /// </summary>
        void MoveDeleteAction( string[] includeFiles, string[] excludeFiles );
        bool CanUnzipToCurrentFolder();
        /// <summary>
        /// Internal drops come from this pane; external drops come from outside it. The returned
        /// effect tells the drag source whether the data was copied, moved or refused.
        /// </summary>
        DragDropEffects InternalDropToTargetFolder( WpfCloudFolder targetFolder, IDataObject dataObject, DragEventArgs dragArgs );
        DragDropEffects ExternalDropToTargetFolder( WpfCloudFolder targetFolder, IDataObject dataObject, DragEventArgs dragArgs );
        DragDropEffects DropToLinkFile( WpfCloudFile targetLinkFile, IDataObject dataObject, DragEventArgs e );
        DragDropEffects DropToZipFile( WpfCloudFile zipFile, IDataObject dataObject, DragEventArgs dragArgs );
        DownloadList GetCurrentFolderAsDownloadList();
        int GetCloudProviderId();
        /// <summary>
        /// canceled is set when the user stops the expansion, and a caller should then ignore the
        /// returned list. sharedFileLoadRealFullPath is off by default, so shared files keep their
        /// default path unless the caller asks for the full one.
        /// </summary>
        DownloadList GetSelectedDownloadList( ExpandMode expandMode, out bool canceled, bool sharedFileLoadRealFullPath = false );

        void NewItemExecuteAction();
        bool CanExecuteNewFolderAction();
        bool CanExecuteWipeAction();
        bool CanExecutePropertiesAction();
        bool CanExecuteEditAction();
        bool CopyPathToClipboard();
        bool PasteShortcutFromClipboard();

        void RefreshFilePaneCloudViewSelectedStatus();
        /// <summary>
        /// Turns the file system watcher on or off, so pane operations can pause change
        /// notifications while they run.
        /// </summary>
        void EnableSystemWatcher( bool enable );
        void UpdateHiddenItems();
        void SelectNextItemExecuteAction( int next );
        bool CheckCurrentFolderAvailable();
        /// <summary>
        /// Returns a Task so callers can await the preparation before the drag starts.
        /// </summary>
        Task PrepareDragDrop();
        bool DoMoveCopyToZipFileExecuteAction( DownloadList destDownloadList, DownloadList downloadList );
        bool CanExecuteUndoAction();
        void UndoExecuteAction();
        void AdjustRibbonButton();
        void InitCloudServiceComboBoxItems();
        void RefreshShared2MeRootFolder();
    }
}
