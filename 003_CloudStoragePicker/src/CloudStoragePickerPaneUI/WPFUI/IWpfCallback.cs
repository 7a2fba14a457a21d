using System;
using CloudStoragePicker;
using CloudStoragePicker.WPFUI;

namespace CloudStoragePickerPaneUI.WPFUI
{
    /// <summary>
    /// Callbacks from the WPF panes into the host application; the host's bridge implements it
    /// (each call becomes a command message to the host window). The members are the ones the
    /// bridge implements, and the three the pane's own root page and data manager call; the
    /// action pane's (IActionPaneCallback) and the cloud page's (IFilePaneCloudPageCallback) as
    /// the other versions declare them.
    /// </summary>
    public interface IWpfCallback : IFilePaneCloudPageCallback, IActionPaneCallback
    {
        void OnFilePaneCloseButton();
        void OnFilePaneDivideWidth(bool divide);
        void PreviewHandlerPath(PreviewData previewData);
        void OnSavePreviewChanges(PreviewSaveData saveData);
        void OnActionPaneOpen();
        void OnActionButtonClick(ActionPaneButtonID id);
        bool OnOptionButtonClick(ActionPaneButtonID id, bool shareFromFilePane);
        void OnPaneTabStops(int wparam, int lparam);
        void OnPaneGetOrientation();
        bool OnCreateDownloadList();
        void OnSetContextView(bool isExpand, ManageFilePanelStatus status);
        void OnActionConvertFilePaneDownloadList(DownloadList list, IntPtr lparam);
        void OnActionGetNoftification();
        void OnActionPaneHideButton();
        void OnActionPaneCloseButton();
        void OnActionPreviewButton(bool expand);
        void OnExpandPreviewButton(bool expand);
        bool ValidateQuavoTorVersionForPreview();
        void SetScrollbarShowOrHidden(bool isShow);
        void OnActionPanePreviewSelectChange(int next);
        void OnActionPanePreviewDelete();
        int CheckShareCloudLinkMethods();
        void OnAccountChanges();
        bool ShowSharedFilesDialog();
        void SetZipPaneUnzipToFolder(bool isShowUnzipToFolder);
        void FilePaneLoadComplete();
        void ActionPaneLoadComplete();
        void ActionPaneLoadAlready(bool isLoadAlready);
        void SetActionPanePreviewFileVisible();
        void OnSlideshowButtonPressed();
        void SetDeletionScheduleFlag(int flag);
        void OnFilePaneShareWithWindowsCharm(DownloadList list);
        void SetSearhOptions(SearchMsgData searchMsgData);
        void SetAllSubfoldersStatus(bool fEnabled);
        void SetZipPaneFocus(bool isFocus);
        void SetFilePaneActive(bool isActive);
        void OnPreviewToolButtonUpdate();
        void SetZipPaneHighlight(bool isHighlight);

        /// <summary>
        /// A recent-archive action of the root page (open, rename, remove, size update) on the
        /// host's MRU entry mruItemName.
        /// </summary>
        void OnFilePaneRecentFilesAction(MenuItemOperation operation, string mruItemName);

        /// <summary>
        /// The full path of the archive the host has open (null when none), so a recent entry of
        /// the open archive is not renamed or deleted.
        /// </summary>
        string OnFileGetOriginalArchivePath();

        /// <summary>
        /// The host's index-th frequent folder; false past the last one.
        /// </summary>
        bool OnFilePaneGetFrequentFolder(int index, out CloudStoragePicker.PickerEntry.FrequentFolder folder);
    }
}
