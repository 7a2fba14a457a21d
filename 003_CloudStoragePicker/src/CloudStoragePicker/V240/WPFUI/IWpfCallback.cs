using System;
using CloudStoragePicker.WPFUI;
namespace CloudStoragePicker.V240.WPFUI
{
    /// <summary>
    /// WPFPane use this interface to call the host(controller)'s method.
    /// </summary>
    public interface IWpfCallback
    {
        /// <summary>
        /// validate QuavoTor version
        /// </summary>
        /// <returns></returns>
        bool ValidateQuavoTorVersionForPreview();
        #region Action Pane delegates
        /// <summary>
        /// Call back method to Update Ribbon Cloud states
        /// </summary>
        void OnPaneUpdateRibbonCloudStates();
        /// <summary>
        /// Call back method to Update Ribbon sm states
        /// </summary>
        void OnPaneUpdateRibbonSMStates();
        /// <summary>
        /// Call back method to Update Ribbon im states
        /// </summary>
        void OnPaneUpdateRibbonIMStates();
        /// <summary>
        /// Call back method to check notification restricitons
        /// </summary>
        /// <param name="serviceID"></param>
        bool OnPaneCheckNotificationRestrictions(int serviceID);
        /// <summary>
        /// Call back method to get the current orientation.
        /// </summary>
        void OnPaneGetOrientation();
        /// <summary>
        /// Call back method when adding a new button in Files Pane
        /// </summary>
        /// <param name="operation"></param>
        /// <param name="list"></param>
        void OnFilePaneAddButton(MenuItemOperation operation, DownloadList list);
        /// <summary>
        /// Called to open QuavoTor in Quick Access mode
        /// </summary>
        /// <param name="operation">submenu item clicked</param>
        /// <param name="list">list of selected items</param>
        /// <returns>false is quik access not opened</returns>
        bool OnFilePaneOpenByQuickAccess(MenuItemOperation operation, DownloadList list);
        /// <summary>
        /// Called to open normal mai path when clicking icons in panes
        /// </summary>
        /// <param name="filePath"></param>
        void OnFilePaneOpenPathByQuickAccess(string filePath, bool isFile);
        /// <summary>
        /// Call back method when click Open with in Filepane
        /// </summary>
        /// <param name="list"></param>
        void OnFilePaneOpenWith(DownloadList list, string command);
        /// <summary>
        /// Call back method when maximizeing or minimizing the Files Pane.
        /// </summary>
        /// <param name="expand"></param>
        void OnFilePaneMaximizeButton(bool expand);
        /// <summary>
        /// Call back method when hiding the Files Pane.
        /// </summary>
        void OnFilePaneHideButton();
        // Call back method when Scrollbar mode is changed in Context View.
        void OnSetContextView(bool isExpand, bool disableManageFilePanel);
        /// <summary>
        /// Call back method passing a width to the div that contains podcast image and text.
        /// </summary>
        /// <param name="divide"></param>
        void OnFilePaneDivideWidth(bool divide);
        /// <summary>
        /// Call back method whe a context menu item is used on a item in the RecentFiles UI.
        /// </summary>
        /// <param name="operation"></param>
        /// <param name="mruItemName"></param>
        void OnFilePaneRecentFilesAction(MenuItemOperation operation, string mruItemName);
        /// <summary>
        /// Call Back Method when a PickerCopyLink is invoked
        /// </summary>
        void OnPickerCopyLink(string url);
        /// <summary>
        /// Call back method when WPFFilesPane query for "Open with" app name of the focused file.
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        string OnFilePaneQueryOpenWith(string fileName);
        /// <summary>
        /// Call back when WpfFilePane selection change
        /// </summary>
        /// <param name="selectedItemsCount"></param>
        void OnFilePaneSelectionChanged(int selectedItemsCount);
        /// <summary>
        /// Call back method to get the original archive path
        /// </summary>
        string OnFileGetOriginalArchivePath();
        /// <summary>
        /// Call back method to add recentFolder
        /// </summary>
        /// <param name="folderId"></param>
        void FilePaneAddRecentFolder(string folderId, string displayName, IntPtr pidl, int spId, string authId, string nickName);
        /// <summary>
        /// Call back method to remove recentFolder
        /// </summary>
        /// <param name="folderId"></param>
        void FilePaneRemoveRecentFolder(string folderId, string displayName, IntPtr pidl, int spId, string authId, string nickName);
        /// <summary>
        /// Call back method to remove missing recentFolder
        /// </summary>
        /// <param name="folderId"></param>
        void FilePaneMissingRecentFolder(string folderId, string displayName, IntPtr pidl, int spId, string authId, string nickName);
        /// <summary>
        /// Observer method used to notify states change.
        /// </summary>
        /// <param name="state"></param>
        void OnActionButtonStateChange(ActionPaneButtonID id, bool state);
        /// <summary>
        /// Call back method to get the file path of preview handler.
        /// </summary>
        /// <param name="previewData"></param>
        void PreviewHandlerPath(PreviewData previewData);
        /// <summary>
        /// Call back method which is fired when TAB or shift + TAB key is pressed.
        /// </summary>
        /// <param name="wparam"></param>
        /// <param name="lparam"></param>
        void OnPaneTabStops(int wparam, int lparam);
        /// <summary>
        /// Call back method which is fired when an action button is pressed.
        /// </summary>
        /// <param name="id"></param>
        void OnActionButtonClick(ActionPaneButtonID id);
        /// <summary>
        /// Call back method when Options button is pressed on an action button.
        /// </summary>
        /// <param name="id"></param>
        bool OnOptionButtonClick(ActionPaneButtonID id);
        /// <summary>
        /// Call back method to report our WPFUserControl encryption method has changed.
        /// </summary>
        /// <param name="method"></param>
        void OnActionEncryptionMethodChange(ActionPaneButtonID id, int method);
        /// <summary>
        /// Call back method to determine which encryption methods are enabled.
        /// </summary>
        /// <returns></returns>
        int OnActionEncryptionMethodEnable();
        /// <summary>
        /// Call back method to convert DownloadList to AerodownloadList.
        /// </summary>
        /// <param name="list"></param>
        /// <param name="lparam"></param>
        void OnActionConvertFilePaneDownloadList(DownloadList list, IntPtr lparam);
        /// <summary>
        /// Call back method to notifify that the "Lock QuavoTor while Encryption" setting
        /// is changed.
        /// </summary>
        void OnActionLockQuavoTor(bool isLock);
        /// <summary>
        /// Call back method is called when "Notification" button is clicked.
        /// </summary>
        void OnActionGetNoftification();
        /// <summary>
        /// Call back method is called when "Close" button is clicked.
        /// </summary>
        void OnActionPaneHideButton();
        /// <summary>
        /// Call back method is called when "Preview" button is clicked.
        /// </summary>
        void OnActionPreviewButton(bool expand);
        /// <summary>
        /// Counterpart to OnActionPreviewButton for the expand control; expand carries the
        /// requested state rather than a toggle, so the host can apply it idempotently.
        /// </summary>
        void OnExpandPreviewButton(bool expand);
        /// <summary>
        /// Call back method is called to prepare the full data for preview.
        /// </summary>
        void OnPreparePreviewFullData();
        /// <summary>
        /// Call back method is called when ignoring changes for the preview.
        /// </summary>
        void OnIgnorePreviewChanges();
        /// <summary>
        /// Call back method is called when the preview changes need to be applied. 
        /// </summary>
        /// <param name="data"></param>
        void OnSavePreviewChanges(PreviewSaveData data);
        /// <summary>
        /// Call back method is called when to open Action Pane.
        /// </summary>
        void OnActionPaneOpen();
        /// <summary>
        /// Call back method is called to open the selected files in the FilesPane.
        /// </summary>
        void OnActionPaneOpenInFilePane(string path);
        /// <summary>
        /// Call back method to create a download list by selected cloud items
        /// </summary>
        /// <returns></returns>
        bool OnCreateDownloadList();
        /// <summary>
        /// Call back method to update undo states
        /// </summary>
        void OnUndoExecute(bool canUndo);
        /// <summary>
        /// Call back method to sort column
        /// </summary>
        /// <param name="sortColumn"></param>
        void OnFilePaneSortColumnExecute(int sortColumn);
        /// <summary>
        /// Call back method to set Ascending
        /// </summary>
        void OnFilePaneSortAscendingExecute();
        /// <summary>
        /// Call back method to set Descending
        /// </summary>
        void OnFilePaneSortyDescendingExecute();
        /// <summary>
        /// Call back method to set view property
        /// </summary>
        /// <param name="viewProperty"></param>
        void OnFilePaneSetViewExecute(int viewProperty);
        /// <summary>
        /// Call back method to set columns
        /// </summary>
        void OnFilePaneSetColumnsExecute();
        /// <summary>
        /// Call back method to get a frequent folder
        /// </summary>
        /// <returns></returns>
        bool OnFilePaneGetFrequentFolder(int index, out PickerEntry.FrequentFolder folder);
        // Cal back method to transform the root folder
        void OnFilePaneTransform(int spid);
        /// <summary>
        /// Call back method to set scrollbar to show or hide.
        /// </summary>
        /// <param name="isShow"></param>
        void SetScrollbarShowOrHidden(bool isShow);
        /// <summary>
        /// Call back method to next or previous action pane file can be previewed.
        /// </summary>
        void OnActionPanePreviewSelectChange(int next);
        /// <summary>
        /// Call back method to open next or previous action pane file.
        /// </summary>
        void SetActionPanePreviewFileVisible();
        /// <summary>
        /// Call back method to On File Option Executed
        /// </summary>
        void OnFilePaneMoreFMOptions();
        /// <summary>
        /// Call back method to execute zip and share
        /// </summary>
        void OnZipAndShareExecute();
        /// <summary>
        /// Call back method to execute create a quavotor job
        /// </summary>
        void OnCreateAQuavoTorJobExecute();
        /// <summary>
        /// Call back method to check share functions
        /// </summary>
        int CheckShareCloudLinkMethods();
        /// <summary>
        /// Call back method to check tilewindows supported
        /// </summary>
        /// <returns></returns>
        bool CheckShareWindowsCharmsSupport();
        /// <summary>
        /// Call back method to share cloud link to email
        /// </summary>
        void ShareCloudLinkToEmail();
        /// <summary>
        /// Call back method to share cloud link to IM
        /// </summary>
        void ShareCloudLinkToIM();
        /// <summary>
        /// Call back method to share cloud link to SM
        /// </summary>
        void ShareCloudLinkToSM();
        /// <summary>
        /// Call back method to share cloud link to Windows Charm
        /// </summary>
        void ShareCloudLinkToWC();
        /// <summary>
        /// Call back method to share cloud link to clipboard
        /// </summary>
        void ShareCloudLinkToClipboard();
        /// <summary>
        /// Call back method to execute add/change schedule deletion
        /// isAdd: true add, false change
        /// </summary>
        void OnAddChangeScheduleDeletionExecute(DownloadList list, bool isAdd);
        /// <summary>
        /// Call back method to is schedule deletion supported
        /// </summary>
        bool IsScheduleDeletionSupport();
        /// <summary>
        /// Call back method to enable save and refresh the view
        /// </summary>
        void OnAccountChanges();
        /// <summary>
        /// Call back method to replace files with zipped files or 
        /// replace zip file with zip file content
        /// </summary>
        void ReplaceFilesWithZippedFiles(bool isReplaceZipsWithFileContent);
        /// <summary>
        /// Call back method to check show QuavoTor shared files Dialog
        /// </summary>
        /// <returns></returns>
        bool ShowSharedFilesDialog();
        /// <summary>
        /// Call back method to SetZipPanelUnZipToFolder
        /// </summary>
        void SetZipPaneUnzipToFolder(bool isShowUnZipToFolder);
        /// <summary>
        /// Call back method when WPF pane loads up complete
        /// </summary>
        void FilePaneLoadComplete();
        /// <summary>
        /// Call back method when ActionPane loads up complete
        /// </summary>
        void ActionPaneLoadComplete();
        /// <summary>
        /// Call back method when ACtionPaneLoad completed
        /// </summary>
        /// <param name="isLoadAlready"></param>
        void ActionPaneLoadAlready(bool isLoadAlready);
        /// <summary>
        /// Call back method to check if a entry is a Schedule Delection Entry
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        bool IsDeletionScheduleEntry(DownloadList list);
        /// <summary>
        /// Call back method to remove a Schedule Delection Entry
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        bool RemoveDeletionScheduleEntry(DownloadList list);
        /// <summary>
        /// Call back method to update a Schedule Delection Entry
        /// </summary>
        /// <param name="list"></param>
        /// <returns></returns>
        bool UpdateDeletionScheduleEntry(DownloadList list);
        /// <summary>
        /// Call back method to set Deletion Schedule Flag
        /// </summary>
        /// <param name="flag"></param>
        void SetDeletionScheduleFlag(int flag);
        /// <summary>
        /// Call back method to set the file manage's options
        /// </summary>
        /// <param name="opts"></param>
        void SetManageFilesOptions(int opts);
        /// <summary>
        /// /// Call back method to check Is move copy to zip file canceled
        /// </summary>
        /// <returns></returns>
        bool IsMoveCopyToZipFileCanceled();
        /// <summary>
        /// Slideshow button
        /// </summary>
        void OnSlideshowButtonPressed();
        /// <summary>
        /// Rename button
        /// </summary>

        bool OnFilePaneGroupRename(RenameList list);
        /// <summary>
        /// Launch share with windows charm
        /// </summary>
        void OnFilePaneShareWithWindowsCharm(DownloadList list);
        /// <summary>
        /// Call back method to get search options
        /// </summary>
        /// <param name="searchMsgData"></param>
        void SetSearhOptions(SearchMsgData searchMsgData);
        /// <summary>
        /// Call back method to on current folder selected
        /// </summary>
        /// <param name="fEnabled"></param>
        void SetCurrentFolderStatus(bool fEnabled);
        /// <summary>
        /// Call back method to on all subfolders selected
        /// </summary>
        /// <param name="fEnabled"></param>
        void SetAllSubfoldersStatus(bool fEnabled);
            #endregion Action Pane delegates

    }
}
