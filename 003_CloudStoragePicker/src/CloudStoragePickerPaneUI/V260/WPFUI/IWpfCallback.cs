/*
 * Declares the callback surface the pane UI uses to reach its host, extending IActionPaneCallback
 * with notices from the file pane, the action pane, preview, sharing, deletion scheduling, search
 * and focus tracking. Most members are void notices; some return a Boolean, a string or an out
 * value so the host can answer a query, such as the open-with command for a file name or whether a
 * move into a zip was canceled. Many pass a DownloadList to hand the host a set of items.
 */
using CloudStoragePicker;
using CloudStoragePicker.WPFUI;
using PickerEntry = CloudStoragePicker.PickerEntry;
using CloudStoragePickerPaneUI.V260.WPFUI.Model;
using System;
using System.Linq;

namespace CloudStoragePickerPaneUI.V260.WPFUI
{
    public interface IWpfCallback : IActionPaneCallback
    {
        void OnPaneUpdateRibbonCloudStates();
        void OnPaneGetOrientation();

        /// <summary>
        /// The operation value and the item list arrive together, so one method serves every
        /// operation.
        /// </summary>
        void OnFilePaneAddButton(MenuItemOperation operation, DownloadList list);

        Boolean OnFilePaneOpenByQuickAccess(MenuItemOperation operation, DownloadList list);

        void OnFilePaneOpenPathByQuickAccess(String filePath, Boolean isFile);

        void OnFilePaneOpenWith(DownloadList list, String command);
        void OnFilePaneMaximizeButton(bool expand);
        void OnFilePaneHideButton();
        void OnFilePaneCloseButton();
        void OnSetContextView(bool isExpand, ManageFilePanelStatus status);
        /// <summary>
        /// Shares its name with the overload above; a bool second argument picks this one, a
        /// ManageFilePanelStatus picks the other.
        /// </summary>
        void OnSetContextView(bool isExpand, bool disableManageFilePanel);

        /// <summary>
        /// Notify the developer view to disable the smart share and the share zip commend. used in the file pane top ribbon.
        /// </summary>
        /// <param name="disableSmartShare">if true, disable the smart share commend</param>
        /// <param name="disableZipAndShare">if true, disable the share zip commend</param>
        void OnSetRibbonShareTab(bool disableSmartShare, bool disableZipAndShare);
        void OnFilePaneDivideWidth(Boolean divide);
        void OnFilePaneRecentFilesAction(MenuItemOperation operation, String mruItemName);
        void OnPickerCopyLink(string url);
        string OnFilePaneQueryOpenWith(String fileName);
        void OnFilePaneSelectionChanged(int selectedItemsCount);
        string OnFileGetOriginalArchivePath();
        /// <summary>
        /// The three recent-folder calls share one parameter list: ids and names as strings, pidl
        /// as a raw IntPtr, and the provider and account fields.
        /// </summary>
        void FilePaneAddRecentFolder(string folderId, string displayName, IntPtr pidl, int spId, string authId, string nickName);
        void FilePaneRemoveRecentFolder(string folderId, string displayName, IntPtr pidl, int spId, string authId, string nickName);
        void FilePaneMissingRecentFolder(string folderId, string displayName, IntPtr pidl, int spId, string authId, string nickName);

        void PreviewHandlerPath(PreviewData previewData);

        void OnPaneTabStops(Int32 wparam, Int32 lparam);
        void OnActionButtonClick(ActionPaneButtonID id);
        /// <summary>
        /// Omitting shareFromFilePane passes false; the Boolean result goes back to the caller.
        /// </summary>
        Boolean OnOptionButtonClick(ActionPaneButtonID id, Boolean shareFromFilePane = false);
        void OnActionConvertFilePaneDownloadList(DownloadList list, IntPtr lparam);
        void OnActionGetNoftification();

        // The callbacks from action pane.
        void OnActionPaneHideButton();
        void OnActionPaneCloseButton();
        void OnActionPreviewButton(bool expand);
        void OnExpandPreviewButton(bool expand);
        void OnPreparePreviewFullData();
        void OnIgnorePreviewChanges();
        void OnSavePreviewChanges(PreviewSaveData data);
        void OnActionPaneOpen();
        void OnActionPaneOpenInFilePane(String path);
        bool OnCreateDownloadList();
        // The callbacks from file pane.
        void OnUndoExecute(bool canUndo);
        void OnFilePaneSortColumnExecute(Int32 sortColumn);
        void OnFilePaneSortAscendingExecute();
        void OnFilePaneSortyDescendingExecute();
        void OnFilePaneSetViewExecute(Int32 viewProperty);
        void OnFilePaneSetColumnsExecute();
        /// <summary>
        /// The Boolean result reports the outcome, and as an out parameter folder is always
        /// assigned by a C# implementation that returns normally, even when it returns false.
        /// </summary>
        bool OnFilePaneGetFrequentFolder(Int32 index, out PickerEntry.FrequentFolder folder);
        /// <summary>
        /// Takes a raw Int32, whereas IFilePaneCloudViewModel.FilePaneTransform takes a
        /// TransformType.
        /// </summary>
        void OnFilePaneTransform(Int32 spid);
        Boolean ValidateQuavoTorVersionForPreview();

        void SetScrollbarShowOrHidden(Boolean isShow);
        void OnActionPanePreviewSelectChange(Int32 next);
        void OnActionPanePreviewDelete();
        void SetActionPanePreviewFileVisible();

        #region File Pane More Options

        void OnFilePaneMoreFMOptions();

        #endregion

        // for Shareviacloudlink Actions
        void OnZipAndShareExecute();
        void OnCreateAQuavoTorJobExecute();
        Int32 CheckShareCloudLinkMethods();
        Boolean CheckShareWindowsCharmsSupport();
        void ShareCloudLinkToEmail();
        void ShareCloudLinkToIM();
        void ShareCloudLinkToSM();
        void ShareCloudLinkToWC();
        void ShareCloudLinkToClipboard();

        /// <summary>
        /// One method serves both adding and changing a schedule, chosen by isAdd.
        /// </summary>
        void OnAddChangeScheduleDeletionExecute(DownloadList list, Boolean isAdd);
        Boolean IsScheduleDeletionSupport();
        void OnAccountChanges();
        void ReplaceFilesWithZippedFiles(Boolean isReplaceZipsWithFileContent);
        Boolean ShowSharedFilesDialog();
        void SetZipPaneUnzipToFolder(Boolean isShowUnZipToFolder);
        void FilePaneLoadComplete();
        void ActionPaneLoadComplete();
        void ActionPaneLoadAlready(bool isLoadAlready);
        /// <summary>
        /// These three deletion-schedule calls each take a DownloadList and return a Boolean to the
        /// caller.
        /// </summary>
        Boolean IsDeletionScheduleEntry(DownloadList list);
        Boolean RemoveDeletionScheduleEntry(DownloadList list);
        Boolean UpdateDeletionScheduleEntry(DownloadList list);
        void SetDeletionScheduleFlag(Int32 flag);
        void SetManageFilesOptions(Int32 opts);
        Boolean IsMoveCopyToZipFileCanceled();

        // slideshow
        void OnSlideshowButtonPressed();

        // group rename
        Boolean OnFilePaneGroupRename(RenameList list);

        // share with windows charm
        void OnFilePaneShareWithWindowsCharm(DownloadList list);

        // track pane focus
        void SetZipPaneFocus(Boolean isFocus);
        /// <summary>
        /// Focus and active state arrive as plain Booleans, one call for each change.
        /// </summary>
        void SetFilePaneActive(Boolean isActive);

        void OnPreviewToolButtonUpdate();
        void SetZipPaneHighlight(Boolean isHighlight);

        void SetSearhOptions(SearchMsgData searchMsgData);
        void SetCurrentFolderStatus(Boolean fEnabled);
        void SetAllSubfoldersStatus(Boolean fEnabled);

        /// <summary>
        /// Both search calls take the DownloadList of items; the second also takes a destination
        /// path string.
        /// </summary>
        void OperationIndideFileForSearch(SearchInsideZipFileOperation operation, DownloadList list);
        void UnzipIndideFileForSearch(DownloadList list, String path);
    }

}
