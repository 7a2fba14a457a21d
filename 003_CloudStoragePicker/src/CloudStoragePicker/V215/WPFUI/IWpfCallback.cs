/*
 * A callback contract through which the WPF file pane and action pane report user actions to their
 * host and ask it for data. It extends IActionPaneCallback and mixes three kinds of member: void
 * notifications, queries that return strings, ints or bools, and one try-style lookup through an
 * out parameter. No member has a body, so an implementer must supply every one.
 */
using CloudStoragePicker.PickerEntry;
using CloudStoragePicker.V215.WPFUI.Model;
using System;

namespace CloudStoragePicker.V215.WPFUI
{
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
        /// <summary>
        /// The add, remove and missing recent-folder callbacks all take the same six arguments: a
        /// folder ID, a display name, a pidl pointer, an spId integer, an auth ID string and a
        /// nickname string.
        /// </summary>
        void FilePaneAddRecentFolder(string folderId, string displayName, IntPtr pidl, int spId, string authId, string nickName);
        void FilePaneRemoveRecentFolder(string folderId, string displayName, IntPtr pidl, int spId, string authId, string nickName);
        void FilePaneMissingRecentFolder(string folderId, string displayName, IntPtr pidl, int spId, string authId, string nickName);


        /// <summary>
        /// Several button callbacks take an ActionPaneButtonID, and of those only
        /// OnOptionButtonClick returns a bool. So its caller gets a result back, while the others
        /// only notify.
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
        /// <summary>
        /// Sort and view choices arrive as plain ints rather than enum values, so no enum type
        /// limits their range. Ascending and descending order are separate calls that take no
        /// parameters.
        /// </summary>
        void OnFilePaneSortColumnExecute(int sortColumn);
        void OnFilePaneSortAscendingExecute();
        void OnFilePaneSortyDescendingExecute();
        void OnFilePaneSetViewExecute(int viewProperty);
        /// <summary>
        /// A try-style lookup: the bool says whether the index produced a folder. Any
        /// implementation must assign the out parameter before it returns, even when it returns
        /// false.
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
    }
}
