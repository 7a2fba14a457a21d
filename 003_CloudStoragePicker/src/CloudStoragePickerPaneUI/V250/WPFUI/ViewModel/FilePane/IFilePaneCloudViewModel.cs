/*
 * Defines the central file-pane contract that ties the other pane view models together. It exposes
 * the breadcrumb, list, tree, context-menu and search view models next to the navigator, root
 * context, dispatcher, file-system watcher and the list, tree and navigate controls. Shared state
 * includes the current folder, the history index, selection flags and a row of menu-visibility
 * flags. Its operations cover navigation by auth and folder id, zip and PDF transforms, drops onto
 * folders, link files and zip files, building download lists from the current folder or the
 * selection, clipboard use, undo and ribbon adjustment.
 */
using FilePaneEditManager = CloudStoragePicker.V240.WPFUI.FilePaneEditManager;
using CloudStoragePicker;
using CloudStoragePicker.WPFUI;
using CloudStoragePickerPaneUI.V250.WPFUI.Commands.FilePane;
using CloudStoragePickerPaneUI.V250.WPFUI.Controls.FilePaneCloudControls;
using CloudStoragePickerPaneUI.V250.WPFUI.Model;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace CloudStoragePickerPaneUI.V250.WPFUI.ViewModel.FilePane
{
    public interface IFilePaneCloudViewModel
    {
        WpfCloudNavigator WpfNavigator { get; }
        WpfFileRootContext RootContext { get; }
        FilePaneViewModel RootViewModel { get; }
        /// <summary>
        /// Exposed as a raw IntPtr rather than as a WPF object.
        /// </summary>
        IntPtr Owner { get; }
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
        int HistoryIndex { get; }
        WpfCloudFolder CurrentFolder { get; }

        bool TreeViewVisible { get; set; }
        WpfTreeEntries TreeViewEntries { get; set; }
        bool IsShowConvertToPDFMenuItem { get; set; }
        bool IsShowCombinePDFMenuItem { get; set; }
        bool IsShowSignPDFMenuItem { get; set; }
        bool IsShowResizePhotosMenuItem { get; set; }
        bool IsShowConvertPhotosMenuItem { get; set; }
        bool IsShowWatermarkMenuItem { get; set; }
        bool IsShowRemovePersonalDataMenuItem { get; set; }

        /// <summary>
        /// Both arguments are strings, so the compiler cannot catch an auth id and a folder id
        /// passed in swapped order.
        /// </summary>
        void FolderList(String pickerAuthId, String folderId);
        void BackFilePaneRootViewAction();
        void SelectedBarCheckboxExecuteAction(bool isChecked);
        void ClickAddtoZipMainButtonExecuteAction();
        void ClickAddtoZipDropButtonExecuteAction();
        void ExpandPaneExecuteAction(Button collapsedButton, Button expandButton);
        void HideFilePaneExecuteAction();
        void MoreOptionsExecuteAction();
        void MoveToZipExecuteAction();
        void FilePaneTransform(TransformType spid);
        /// <summary>
        /// Returns a delegate instead of acting at once, so the caller decides when, or whether, to
        /// run it.
        /// </summary>
        Action RefreshAction();
        Action DeleteAction();
        void MoveDeleteAction(String[] includeFiles, String[] excludeFiles);
        bool CanUnzipToCurrentFolder();
        /// <summary>
        /// Each drop method returns the DragDropEffects value for the drop and also receives the
        /// DragEventArgs.
        /// </summary>
        DragDropEffects InternalDropToTargetFolder(WpfCloudFolder targetFolder, IDataObject dataObject, DragEventArgs dragArgs);
        DragDropEffects ExternalDropToTargetFolder(WpfCloudFolder targetFolder, IDataObject dataObject, DragEventArgs dragArgs);
        DragDropEffects DropToLinkFile(WpfCloudFile targetLinkFile, IDataObject dataObject, DragEventArgs e);
        DragDropEffects DropToZipFile(WpfCloudFile zipFile, IDataObject dataObject, DragEventArgs dragArgs);
        DownloadList GetCurrentFolderAsDownloadList();
        int GetCloudProviderId();
        /// <summary>
        /// canceled reports separately from the returned list, so check it together with the
        /// result; omitting the last argument passes false.
        /// </summary>
        DownloadList GetSelectedDownloadList(ExpandMode expandMode, out bool canceled, bool sharedFileLoadRealFullPath = false);
        void NewItemExecuteAction();
        bool CanExecuteNewFolderAction();
        bool CanExecuteWipeAction();
        bool CanExecutePropertiesAction();
        bool CanExecuteEditAction();
        bool CopyPathToClipboard();
        bool PasteShortcutFromClipboard();
        void RefreshFilePaneCloudViewSelectedStatus();
        void EnableSystemWatcher(bool enable);
        void UpdateHiddenItems();
        void SelectNextItemExecuteAction(Int32 next);
        bool CheckCurrentFolderAvailable();
        /// <summary>
        /// Returns a Task, so callers can await the preparation instead of blocking on it.
        /// </summary>
        System.Threading.Tasks.Task PrepareDragDrop();
        /// <summary>
        /// The destination list comes first and the item list second; both are DownloadList, so
        /// swapped arguments still compile.
        /// </summary>
        bool DoMoveCopyToZipFileExecuteAction(DownloadList destDownloadList, DownloadList downloadList);
        bool CanExecuteUndoAction();
        void UndoExecuteAction();
        void AdjustRibbonButton();
    }

}
