/*
 * Declares the calls that V225's file and action panes make on the host program, on top of those
 * inherited from IActionPaneCallback. PaneHost wraps the host's implementation in a
 * WpfFileRootContext with the owner window, and both panes get it from that context: the file pane
 * through Init, and the action pane's root page through InitDataContext. Several members take the
 * pane's own types, such as MenuItemOperation, DownloadList, PreviewData, PreviewSaveData and
 * ActionPaneButtonID, so a change to those types is a change to what the host receives.
 */
using System;

namespace CloudStoragePicker.V225.WPFUI
{
    /// <summary>
    /// What the V225 panes ask of the host program: each call becomes a command to the host
    /// window. The members are the ones the V225 panes call and the host implements.
    /// </summary>
    public interface IWpfCallback : CloudStoragePickerPaneUI.IActionPaneCallback
    {
        void OnPaneUpdateRibbonCloudStates();
        void OnPaneGetOrientation();
        void OnFilePaneAddButton(MenuItemOperation operation, DownloadList list);
        void OnFilePaneMaximizeButton(bool expand);
        void OnFilePaneHideButton();
        void OnSetContextView(bool isExpand, bool disableManageFilePanel);
        void OnFilePaneDivideWidth(bool divide);
        void OnFilePaneRecentFilesAction(MenuItemOperation operation, string mruItemName);
        void OnFilePaneSelectionChanged(int selectedItemsCount);
        string OnFileGetOriginalArchivePath();
        /// <summary>
        /// Each transform switch on the action pane's root page calls this through its state
        /// handler, passing the row's button id and the state the switch reports.
        /// </summary>
        void OnActionButtonStateChange(ActionPaneButtonID id, bool state);
        void PreviewHandlerPath(PreviewData previewData);
        void OnPaneTabStops(int wparam, int lparam);
        void OnActionButtonClick(ActionPaneButtonID id);
        bool OnOptionButtonClick(ActionPaneButtonID id);
        /// <summary>
        /// The encryption settings view model calls this to store a chosen method, always with
        /// EncryptionMethodSaveButton as the id.
        /// </summary>
        void OnActionEncryptionMethodChange(ActionPaneButtonID id, int method);
        /// <summary>
        /// Its result is the method the encryption settings page starts from, read once when that
        /// page's view model is built.
        /// </summary>
        int OnActionEncryptionMethodEnable();
        void OnActionConvertFilePaneDownloadList(DownloadList list, IntPtr lparam);
        void OnActionGetNoftification();
        void OnActionPaneHideButton();
        void OnActionPreviewButton(bool expand);
        void OnExpandPreviewButton(bool expand);
        void OnPreparePreviewFullData();
        void OnIgnorePreviewChanges();
        void OnSavePreviewChanges(PreviewSaveData data);
        void OnActionPaneOpen();
        bool OnCreateDownloadList();
        void OnUndoExecute(bool canUndo);
        void OnFilePaneSortColumnExecute(int sortColumn);
        void OnFilePaneSortAscendingExecute();
        void OnFilePaneSortyDescendingExecute();
        void OnFilePaneSetViewExecute(int viewProperty);
        void OnFilePaneTransform(int spid);
        bool ValidateQuavoTorVersionForPreview();
        void SetScrollbarShowOrHidden(bool isShow);
        void OnActionPanePreviewSelectChange(bool next);
        void OnFilePaneMoreFMOptions();
        void OnZipAndShareExecute();
        int CheckShareCloudLinkMethods();
        bool CheckShareWindowsCharmsSupport();
        void ShareCloudLinkToEmail();
        void ShareCloudLinkToIM();
        void ShareCloudLinkToSM();
        void ShareCloudLinkToWC();
        void ShareCloudLinkToClipboard();
        void OnAddChangeScheduleDeletionExecute(DownloadList list, bool isAdd);
        bool IsScheduleDeletionSupport();
        void OnAccountChanges();
        void ReplaceFilesWithZippedFiles(bool isReplaceZipsWithFileContent);
        bool ShowSharedFilesDialog();
        void SetZipPaneUnzipToFolder(bool isShowUnZipToFolder);
        bool IsDeletionScheduleEntry(DownloadList list);
        bool RemoveDeletionScheduleEntry(DownloadList list);
        bool UpdateDeletionScheduleEntry(DownloadList list);
        void SetManageFilesOptions(int opts);
        void ActionLoadComplete();
    }
}
