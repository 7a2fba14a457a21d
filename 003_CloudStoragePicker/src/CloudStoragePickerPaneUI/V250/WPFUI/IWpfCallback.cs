using System;
using System.Linq;
using CloudStoragePicker;
using CloudStoragePicker.WPFUI;
using CloudStoragePicker.PickerEntry;

namespace CloudStoragePickerPaneUI.V250.WPFUI
{
    /// <summary>
    /// Callback procedure from WPF to WinForms
    /// </summary>
    public interface IWpfCallback : IActionPaneCallback, IFilePaneCloudPageCallback
    {
        // (the ribbon's SM/IM states and the notification check: IActionPaneCallback; the
        // cloud page's callbacks: IFilePaneCloudPageCallback)

        #region NM Release        
        //Get current location
        void OnPaneGetOrientation();
        #endregion

        /// <summary>
        /// On the track of path recent/frequent in quick access
        /// </summary>
        /// <param name = "filePath">Indicates the file/folder path need to open</param>
        /// <param name = "isFile">Indicates whether the filePath is a file and open it directly</param>
        void OnFilePaneOpenPathByQuickAccess(string filePath, bool isFile);

        /// <summary>
        /// FilePane's action OnFilePaneOpenWith, single file case
        /// </summary>
        /// <param name = "list">Refer to QuickAccessViewModular, OpenItemsByQuickAccessExecuteAction</param>
        /// <param name = "command">Refer to QuickAccessViewModular, OpenItemsByQuickAccessExecuteAction</param>
        void OnFilePaneOpenWith(DownloadList list, string command);

        /// <summary>
        /// Mainform's action OnSetContextView
        /// </summary>
        /// <param name = "isExpand">External status to control whether need Expand QuavoTor's mainform, true Expand window, false collapse window</param>
        /// <param name = "status">Indicates whether need to disable SaveRestorePanel when collapsing the window, only valid when Collapse a window</param>
        void OnSetContextView(bool isExpand, ManageFilePanelStatus status);

        /// <summary>
        /// Mainform's action OnSetContextView
        /// </summary>
        /// <param name = "isExpand">External status to control whether need Expand QuavoTor's mainform, true Expand window, false collapse window</param>
        /// <param name = "disableManageFilePanel">Indicates whether need to disable SaveRestorePanel when collapsing the window, only valid when Collapse a window</param>
        void OnSetContextView(bool isExpand, bool disableManageFilePanel);

        /// <summary>
        /// Divide width to 2 when file pane support smart share
        /// </summary>
        /// <param name = "divide"></param>
        void OnFilePaneDivideWidth(bool divide);

        /// <summary>
        /// Wpf recent file pane action about recent files
        /// </summary>
        /// <param name = "operation"></param>
        /// <param name = "mruItemName"></param>
        void OnFilePaneRecentFilesAction(MenuItemOperation operation, string mruItemName);

        /// <summary>
        /// Notify WinForm to copy the wpf control selected cloud file/folder link path to Clipboard
        /// </summary>
        /// <param name="url">The url string of cloud file/folder link</param>
        void OnPickerCopyLink(string url);

        /// <summary>
        /// Query the path of open with application.
        /// </summary>
        /// <param name="fileName">the path of file</param>
        /// <returns>The string of the path of open with application.</returns>
        string OnFilePaneQueryOpenWith(string fileName);

        /// <summary>
        /// primary from thumbnailview select one zip file and enter zip file pane,
        /// but this process is async method, 
        /// Quavotor now have single instance, 
        /// so the first action will not be executed. 
        /// This method will return primaryItemFilePath again.
        /// </summary>
        string OnFileGetOriginalArchivePath();

        /// <summary>
        /// PickerCallback add recent folders
        /// </summary>
        /// <param name = "folderId">folder id</param>
        /// <param name = "displayName">folder path</param>
        /// <param name = "pidl">unused</param>
        /// <param name = "spId">Provider Id</param>
        /// <param name = "authId">auth id</param>
        /// <param name = "nickName">nick name</param>
        void FilePaneAddRecentFolder(string folderId, string displayName, IntPtr pidl, int spId, string authId, string nickName);
        /// <summary>
        /// PickerCallback add recent folders
        /// </summary>
        /// <param name = "folderId">folder id</param>
        /// <param name = "displayName">folder path</param>
        /// <param name = "pidl">unused</param>
        /// <param name = "spId">Provider Id</param>
        /// <param name = "authId">auth id</param>
        /// <param name = "nickName">nick name</param>
        void FilePaneRemoveRecentFolder(string folderId, string displayName, IntPtr pidl, int spId, string authId, string nickName);
        /// <summary>
        /// FilePane folder missing save to Recent Folder
        /// </summary>
        /// <param name = "folderId">folder id</param>
        /// <param name = "displayName">folder path</param>
        /// <param name = "pidl">unused</param>
        /// <param name = "spId">Provider Id</param>
        /// <param name = "authId">auth id</param>
        /// <param name = "nickName">nick name</param>
        void FilePaneMissingRecentFolder(string folderId, string displayName, IntPtr pidl, int spId, string authId, string nickName);
        /// <summary>
        /// Wpf button state change
        /// </summary>
        /// <param name="id"></param>
        /// <param name="state"></param>
        void OnActionButtonStateChange(ActionPaneButtonID id, bool state);

        /// <summary>
        /// PreviewHandlerPath
        /// </summary>
        /// <param name="previewData"></param>
        void PreviewHandlerPath(V250.WPFUI.Model.PreviewData previewData);
       /// <summary>
        /// Put WM_TABSTOP message to Main form queue
        /// </summary>
        /// <param name="wparam"></param>
        /// <param name="lparam"></param>
        void OnPaneTabStops(int wparam,  int lparam);

        /// <summary>
        /// Wpf action button clicked
        /// </summary>
        /// <param name="id"></param>
        void OnActionButtonClick(ActionPaneButtonID id);

        /// <summary>
        /// Wpf button clicked
        /// </summary>
        /// <param name="id"></param>
        bool OnOptionButtonClick(ActionPaneButtonID id, bool shareFromFilePane = false);

        /// <summary>
        /// Wpf encryption method submit
        /// </summary>
        /// <param name="id"></param>
        /// <param name="method"></param>
        void OnActionEncryptionMethodChange(ActionPaneButtonID id, int method);

        /// <summary>
        /// Wpf encryption method combobox dropdown
        /// </summary>
        /// <returns></returns>
        int OnActionEncryptionMethodEnable();

        /// <summary>
        /// Wpf antion convert filepanedownload list
        /// </summary>
        /// <param name="list"></param>
        /// <param name="lparam"></param>
        void OnActionConvertFilePaneDownloadList(DownloadList list, IntPtr lparam);

        /// <summary>
        /// Wpf get notification via windows registry
        /// </summary>
        void OnActionGetNoftification();

        /// <summary>
        /// Wpf action pane close
        /// </summary>
        void OnActionPaneHideButton();

        /// <summary>
        /// Wpf action pane close
        /// </summary>
        void OnActionPreviewButton(bool expand);

        /// <summary>
        /// On expand button pressed
        /// </summary>
        /// <param name="expand"></param>.
        void OnExpandPreviewButton(bool expand);

        /// <summary>
        /// Wpf actin save preview changes
        /// </summary>
        void OnSavePreviewChanges(PreviewSaveData data);

        /// <summary>
        /// Wpf action pane open()
        /// </summary>
        void OnActionPaneOpen();

        /// <summary>
        /// Open ActionPane in FilePane Cloud Item
        /// </summary>
        /// <param name="path"></param>
        void OnActionPaneOpenInFilePane(string path);

        /// <summary>
        /// Wpf action pane error 
        /// </summary>
        bool OnCreateDownloadList();

        /// <summary>
        /// get frequent folder from window explorer
        /// </summary>
        /// <param name="index"></param>
        /// <param name="folder"></param>
        /// <returns></returns>
        bool OnFilePaneGetFrequentFolder(int index, out FrequentFolder folder);

        /// <summary>
        /// Validate whether or not QuavoTor version is OK for QuavoTor Smart Preview
        /// </summary>
        bool ValidateQuavoTorVersionForPreview();
         /// <summary>
        /// set WinForm call CS(Set scroll bar visibility) API
        /// </summary>
        /// <param name="isShow"></param>
        void SetScrollbarShowOrHidden(bool isShow);
        /// <summary>
        /// SelectionChanged from preivew pane
        /// </summary>
        /// <param name="next"></param>
        void OnActionPanePreviewSelectChange(int next);

        /// <summary>
        /// Deal with preview file where it is deleted in filepane.
        /// </summary>
        void OnActionPanePreviewDelete();

         /// <summary>
        /// Actionpane preview file visible from textbox
        /// </summary>
        void SetActionPanePreviewFileVisible();

        /// <summary>
        /// Check share cloudlink methods
        /// </summary>
        int CheckShareCloudLinkMethods();

        /// <summary>
        /// Wpf account change
        /// </summary>
        void OnAccountChanges();

        /// <summary>
        /// Wpf action display shared files dialog
        /// </summary>
        bool ShowSharedFilesDialog();

        /// <summary>
        ///  WPf ActionPane Show unzip to folder in shell extenssion
        /// </summary>
        ///  /// <param name="isShowUnzipToFolder"></param>
        void SetZipPaneUnzipToFolder(bool isShowUnZipToFolder);

        /// <summary>
        /// load fileform or FilePane form complete  
        /// </summary>
        void FilePaneLoadComplete();

        /// <summary>
        /// load fileform or ActionPane form complete  
        /// </summary>
        void ActionPaneLoadComplete();

        /// <summary>
        /// is actionpane loaded already
        /// </summary>
        /// <param name="isLoadAlready"></param>
        void ActionPaneLoadAlready(bool isLoadAlready);

        /// <summary>
        /// 0 - init , 1 - enabled , 2 - disabled
        /// </summary>
        /// <param name="flag"></param>
        void SetDeletionScheduleFlag(int flag);

        /// <summary>
        /// Wpf Slide Show button pressed in quick access tab header
        /// </summary>
        void OnSlideshowButtonPressed();
        /// <summary>
        /// FilePane Group Rename 
        /// </summary>
        bool OnFilePaneGroupRename(RenameList list);
        /// <summary>
        /// FilePane Share with Windows 10 Charm
        /// </summary>
        void OnFilePaneShareWithWindowsCharm(DownloadList list);
        /// <summary>
        /// Search current folder
        /// </summary>
        /// <param name="searchMsgData">Search Message Data</param>
        void SetSearhOptions(SearchMsgData searchMsgData);
        /// <summary>
        /// Search All SubFolders Status
        /// </summary>
        /// <param name="fEnabled"></param>
        void SetAllSubfoldersStatus(bool fEnabled);
        /// <summary>
        /// For OpenWith then unzip single file
        /// </summary>
        /// <param name="list"></param>
        void UnzipIndideFileForSearch(DownloadList list, string path);
    }
}
