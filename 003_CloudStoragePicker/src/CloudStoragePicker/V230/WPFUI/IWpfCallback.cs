/*
 * Extends the action pane callback contract with the calls an implementer must answer for the file
 * pane, action pane, preview, sharing and deletion scheduling. Most members are void
 * notifications; those returning bool, int or string let the implementer answer a query, and
 * OnFilePaneGetFrequentFolder hands its result back through an out parameter. Native handles and
 * message values travel as IntPtr or int, lists of files as DownloadList, and buttons as V230
 * ActionPaneButtonID values.
 */
using System;
using CloudStoragePicker.V230.WPFUI;
using CloudStoragePicker.PickerEntry;

namespace CloudStoragePicker.V230.WPFUI
{
    public interface IWpfCallback : CloudStoragePickerPaneUI.IActionPaneCallback
    {
        void OnPaneUpdateRibbonCloudStates();

        void OnPaneUpdateRibbonSMStates();

        void OnPaneUpdateRibbonIMStates();

        bool OnPaneCheckNotificationRestrictions(int serviceID);

        void OnPaneGetOrientation();

        /// <summary>
        /// MenuItemOperation skips 7, so ShareTo is 8 and an operation cast from 7 has no named
        /// member.
        /// </summary>
        void OnFilePaneAddButton(MenuItemOperation operation, DownloadList list);

        void OnFilePaneOpenWith(DownloadList list, string command);

        void OnFilePaneMaximizeButton(bool expand);

        void OnFilePaneHideButton();

        void OnSetContextView(bool isExpand, bool disableManageFilePanel);

        void OnFilePaneDivideWidth(bool divide);

        void OnFilePaneRecentFilesAction(MenuItemOperation operation, string mruItemName);

        void OnPickerCopyLink(string url);

        string OnFilePaneQueryOpenWith(string fileName);

        void OnFilePaneSelectionChanged(int selectedItemsCount);

        string OnFileGetOriginalArchivePath();

        /// <summary>
        /// The three recent-folder calls share one parameter list, so a folder is described the
        /// same way whether it is added, removed or missing; pidl is passed as a raw IntPtr.
        /// </summary>
        void FilePaneAddRecentFolder(string folderId, string displayName, IntPtr pidl, int spId, string authId, string nickName);

        void FilePaneRemoveRecentFolder(string folderId, string displayName, IntPtr pidl, int spId, string authId, string nickName);

        void FilePaneMissingRecentFolder(string folderId, string displayName, IntPtr pidl, int spId, string authId, string nickName);

        /// <summary>
        /// The V230 ActionPaneButtonID lacks CombinePDFButton, which only the V240 enum defines, at
        /// 9906.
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

        void OnActionPaneHideButton();

        void OnActionPreviewButton(bool expand);

        void OnExpandPreviewButton(bool expand);
        
        void OnPreparePreviewFullData();

        /// <summary>
        /// Ignoring and saving preview changes are separate calls, and only saving carries data, as
        /// a PreviewSaveData.
        /// </summary>
        void OnIgnorePreviewChanges();

        void OnSavePreviewChanges(PreviewSaveData data);

        void OnActionPaneOpen();

        void OnActionPaneOpenInFilePane(string path);

        bool OnCreateDownloadList();

        void OnUndoExecute(bool canUndo);

        void OnFilePaneSortColumnExecute(int sortColumn);

        void OnFilePaneSortAscendingExecute();

        void OnFilePaneSortyDescendingExecute();

        void OnFilePaneSetViewExecute(int viewProperty);

        void OnFilePaneSetColumnsExecute();

        /// <summary>
        /// By C# rules the implementer must assign folder on every return path, including when it
        /// returns false.
        /// </summary>
        bool OnFilePaneGetFrequentFolder(int index, out CloudStoragePicker.PickerEntry.FrequentFolder folder);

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

        /// <summary>
        /// One method covers two cases: isAdd true adds a schedule for list, and false changes it.
        /// </summary>
        void OnAddChangeScheduleDeletionExecute(DownloadList list, bool isAdd);

        bool IsScheduleDeletionSupport();

        void OnAccountChanges();

        void ReplaceFilesWithZippedFiles(bool isReplaceZipsWithFileContent);

        bool ShowSharedFilesDialog();

        void SetZipPaneUnzipToFolder(bool isShowUnZipToFolder);

        void FilePaneLoadComplete();

        void ActionPaneLoadComplete();

        /// <summary>
        /// The three deletion-schedule entry calls each take the same DownloadList and answer with
        /// a bool.
        /// </summary>
        bool IsDeletionScheduleEntry(DownloadList list);

        bool RemoveDeletionScheduleEntry(DownloadList list);

        bool UpdateDeletionScheduleEntry(DownloadList list);

        void SetDeletionScheduleFlag(int flag);

        void SetManageFilesOptions(int opts);

        bool IsMoveCopyToZipFileCanceled();

        void OnSlideshowButtonPressed();

        bool OnFilePaneGroupRename(RenameList list);
    }

}
