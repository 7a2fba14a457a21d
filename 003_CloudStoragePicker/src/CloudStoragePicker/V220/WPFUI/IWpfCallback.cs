/*
 * The callback contract from the WPF panes to their host in this namespace. It has the same
 * members as the V215 version plus two more at the end: one for the unzip-to-folder option and one
 * for a load-completed signal.
 */
using CloudStoragePicker.PickerEntry;
using System;

namespace CloudStoragePicker.V220.WPFUI
{
    /// <summary>
    /// This interface does not derive from the V215 IWpfCallback. Methods that use local types need
    /// separate implementations, because this namespace's MenuItemOperation is a distinct type from
    /// the V215 one.
    /// </summary>
    public interface IWpfCallback : CloudStoragePickerPaneUI.IActionPaneCallback
    {
        void OnPaneUpdateRibbonCloudStates();
        void OnPaneUpdateRibbonSMStates();
        void OnPaneUpdateRibbonIMStates();
        bool OnPaneCheckNotificationRestrictions(int serviceID);
        void OnPaneGetOrientation();

        void OnFilePaneAddButton(MenuItemOperation operation, DownloadList list);
        void OnFilePaneOpenWith(DownloadList list, string command);
        void OnFilePaneMaximizeButton(bool expand);
        void OnSetContextView(bool isExpand, bool disableManageFilePanel);
        void OnFilePaneDivideWidth(bool divide);
        void OnFilePaneRecentFilesAction(MenuItemOperation operation, string mruItemName);
        string OnFilePaneQueryOpenWith(string fileName);
        void OnFilePaneSelectionChanged(int selectedItemsCount);
        string OnFileGetOriginalArchivePath();
        void FilePaneAddRecentFolder(string folderId, string displayName, IntPtr pidl, int spId, string authId, string nickName);
        void FilePaneRemoveRecentFolder(string folderId, string displayName, IntPtr pidl, int spId, string authId, string nickName);
        void FilePaneMissingRecentFolder(string folderId, string displayName, IntPtr pidl, int spId, string authId, string nickName);

        /// <summary>
        /// Inside this namespace, ActionPaneButtonID resolves to the local enum, so IDs fall in
        /// 9980 to 9998 or are 9903 or 9904.
        /// </summary>
        void OnActionButtonStateChange(ActionPaneButtonID id, bool state);
        void PreviewHandlerPath(PreviewData previewData);
        void OnPaneTabStops(int wparam, int lparam);
        void OnActionButtonClick(ActionPaneButtonID id);
        bool OnOptionButtonClick(ActionPaneButtonID id);
        void OnActionEncryptionMethodChange(ActionPaneButtonID id, int method);
        int OnActionEncryptionMethodEnable();
        void OnActionConvertFilePaneDownloadList(DownloadList list, IntPtr lparam);
        void OnActionLockQuavoTor(bool isLock);
        void OnActionGetNoftification();
        void OnActionPreviewButton(bool expand);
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
        /// <summary>
        /// The bool result says whether the index matched a folder. The out parameter must be
        /// assigned on every return path.
        /// </summary>
        bool OnFilePaneGetFrequentFolder(int index, out FrequentFolder folder);
        void OnFilePaneTransform(int spid);
        bool ValidateQuavoTorVersionForPreview();
        void SetScrollbarShowOrHidden(bool isShow);
        void OnActionPanePreviewSelectChange(bool next);
        void OnFilePaneMoreFMOptions();
        void OnZipAndShareExecute();
        int CheckShareCloudLinkMethods();
        void ShareCloudLinkToEmail();
        void ShareCloudLinkToIM();
        void ShareCloudLinkToSM();
        void ShareCloudLinkToClipboard();
        void OnAccountChanges();
        void ReplaceFilesWithZippedFiles(bool isReplaceZipsWithFileContent);
        bool ShowSharedFilesDialog();
        /// <summary>
        /// These two members are missing from the V215 contract, so a class that moves to this
        /// interface has to add them.
        /// </summary>
        void SetZipPaneUnzipToFolder(bool isShowUnZipToFolder);
        void ActionLoadComplete();
    }
}
