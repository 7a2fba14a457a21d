using System;
using CloudStoragePicker;
using CloudStoragePicker.WPFUI;

namespace CloudStoragePickerPaneUI
{
    /// <summary>
    /// The host's callbacks that the V250 and WPFUI cloud pages (FilePaneCloudViewModelCore) make:
    /// both versions' IWpfCallback extend it (the members are V250's, with its notes).
    /// </summary>
    public interface IFilePaneCloudPageCallback
    {
        //OnUpdateRibbonCloudStates
        void OnPaneUpdateRibbonCloudStates();

        /// <summary>
        /// TreeView on browse menu ExpandTreeViewItemExecuteAction  --- place holder: call Shell's AddButton with Zlist
        /// ListView on Add to Zip menu ClickAddtoZipMainButtonExecuteAction  --- place holder: call Shell's AddButton with Zlist
        /// HomeExpanded ClickAddtoZipMainButtonExecuteAction  --- place holder: call Shell's AddButton with Zlist
        /// SaveAsButtonChecked --- place holder: call Shell's AddButton with Zlist
        /// FilesButton OnClick(...) --- place holder: call Shell's AddButton with Zlist
        /// filePane.OperationInsideFile AppendFilesDropdownOptionOperationIndideFile --- place holder: call Shell's AddButton with Zlist
        /// FilesFilePane OnPopupMenuClick --- place holder: call Shell's AddButton with Zlist
        /// RibbonBuilder AppendFilesMenuItem --- place holder: call Shell's AddButton with Zlist
        /// RibbonBuilder AppendFilesGalleryItem --- place holder: call Shell's AddButton with Zlist
        /// TreeViewContextMenu CloudTreeViewContextMenuKeyDownAction --- place holder: call Shell's AddButton with Zlist
        /// </summary>
        void OnFilePaneAddButton(MenuItemOperation operation, DownloadList list);

        /// <summary>
        /// On the track of file recent/frequent in quick access
        /// </summary>
        /// <param name = "operation">Indicates the source of operation</param>
        /// <param name = "list">Wrapping up the information about items need to open, include cloudfiles/network files/local files</param>
        bool OnFilePaneOpenByQuickAccess(MenuItemOperation operation, DownloadList list);

        /// <summary>
        /// FilePane's action FilePaneMaximizeButton
        /// </summary>
        void OnFilePaneMaximizeButton(bool expand);

        /// <summary>
        /// FilePane's action OnFilePaneHideButton
        /// </summary>
        void OnFilePaneHideButton();

        /// <param name = "disableSmartShare"></param>
        /// <param name = "disableZipAndShare"></param>
        void OnSetRibbonShareTab(bool disableSmartShare, bool disableZipAndShare);

        /// <summary>
        /// FilePane Selection Changed
        /// </summary>
        /// <param name="selectedItemsCount">selected Items Count</param>
        void OnFilePaneSelectionChanged(int selectedItemsCount);

        /// <summary>
        /// Prepare full preview need quavotor data
        /// </summary>
        void OnPreparePreviewFullData();

        /// <summary>
        /// Preivew ignore changes.
        /// </summary>
        void OnIgnorePreviewChanges();

        /// <summary>
        ///  Wpf action pane undo
        /// </summary>
        void OnUndoExecute(bool canUndo);

        /// <summary>
        /// FilePane sort column event
        /// </summary>
        /// <param name="sortColumn"></param>
        void OnFilePaneSortColumnExecute(int sortColumn);

        /// <summary>
        /// FilePane sort ascending order event
        /// </summary>
        void OnFilePaneSortAscendingExecute();

        /// <summary>
        /// FilePane sort descending order event
        /// </summary>
        void OnFilePaneSortyDescendingExecute();

        /// <summary>
        /// FilePane set view event
        /// </summary>
        /// <param name="viewProperty"></param>
        void OnFilePaneSetViewExecute(int viewProperty);

        /// <summary>
        /// FilePane Set Columns
        /// </summary>
        void OnFilePaneSetColumnsExecute();

        /// <summary>
        /// Action pane transform event
        /// </summary>
        /// <param name="spid"></param>
        void OnFilePaneTransform(int spid);

        /// <summary>
        /// Wpf more options
        /// </summary>
        void OnFilePaneMoreFMOptions();

        /// <summary>
        /// Ribbon button clicked
        /// </summary>
        void OnZipAndShareExecute();

        /// <summary>
        /// OnCreateAQuavoTorJobExecute
        /// </summary>
        void OnCreateAQuavoTorJobExecute();

        /// <summary>
        /// Check share windows charm support
        /// </summary>
        /// <returns></returns>
        bool CheckShareWindowsCharmsSupport();

        /// <summary>
        /// Share cloudlink string from filepane to email client
        /// </summary>
        void ShareCloudLinkToEmail();

        /// <summary>
        /// Share cloudlink string from filepane to IM client
        /// </summary>
        void ShareCloudLinkToIM();

        /// <summary>
        /// Share cloudlink string from filepane to SM client
        /// </summary>
        void ShareCloudLinkToSM();

        /// <summary>
        /// Share cloudlink string from filepane to windows charms client
        /// </summary>
        void ShareCloudLinkToWC();

        /// <summary>
        /// Share cloudlink string from filepane to clipboard
        /// </summary>
        void ShareCloudLinkToClipboard();

        /// <summary>
        /// Wpf action pane schedule deletion  
        /// </summary>
        void OnAddChangeScheduleDeletionExecute(DownloadList list, bool isAdd);

        /// <summary>
        /// for IsEnabled screen floating schedule deletion button
        /// </summary>
        /// <returns></returns>
        bool IsScheduleDeletionSupport();

        /// <summary>
        /// Wpf Replace zipped files with the original files
        /// </summary>
        void ReplaceFilesWithZippedFiles(bool isReplaceZipsWithFileContent);

        /// <summary>
        /// Check whether ScheduleDeletion Entry Exist
        /// </summary>
        bool IsDeletionScheduleEntry(DownloadList list);

        /// <summary>
        /// Remove ScheduleDeletion Entry when delete item
        /// </summary>
        bool RemoveDeletionScheduleEntry(DownloadList list);

        /// <summary>
        /// Update ScheduleDeletion Entry when delete item
        /// </summary>
        bool UpdateDeletionScheduleEntry(DownloadList list);

        /// <summary>
        /// Set manage files button options
        /// </summary>
        /// <param name="opts"></param>
        void SetManageFilesOptions(int opts);

        /// <summary>
        /// Check whether move or copy to zip file canceled
        /// </summary>
        /// <returns></returns>
        bool IsMoveCopyToZipFileCanceled();

        /// <summary>
        /// Search Current Folder Status
        /// </summary>
        /// <param name="fEnabled"></param>
        void SetCurrentFolderStatus(bool fEnabled);

        /// <summary>
        /// For Context Menu
        /// </summary>
        /// <param name="operation"></param>
        /// <param name="list"></param>
        void OperationIndideFileForSearch(SearchInsideZipFileOperation operation, DownloadList list);
    }
}
