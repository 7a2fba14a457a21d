/*
 * Declares the contract for the file pane's cloud list view model: the navigator and root context
 * as get-only properties, the edit manager and context menu view model as settable ones, flags
 * describing the current selection, and actions for creating, renaming, opening and previewing
 * entries. FolderListActionEnum sits beside it with implicit values GotoFolder 0, Refresh 1,
 * BacktoHistory 2 and ExplicitRefresh 3, so reordering its members changes those numbers.
 */
using CloudStorageService;
using CloudStoragePicker.WPFUI;
using CloudStoragePickerPaneUI.WPFUI;
using CloudStoragePickerPaneUI.WPFUI.Commands.FilePane;
using CloudStoragePickerPaneUI.WPFUI.Controls;
using CloudStoragePickerPaneUI.WPFUI.Controls.FilePaneCloudControls;
using CloudStoragePickerPaneUI.WPFUI.Model;
using CloudStoragePickerPaneUI.WPFUI.View.FilePane;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using FilePaneEditManager = CloudStoragePicker.V240.WPFUI.FilePaneEditManager;

namespace CloudStoragePickerPaneUI.WPFUI.ViewModel.FilePane
{
    public interface IFilePaneCloudListViewModel
    {        
        WpfCloudNavigator WpfNavigator { get; }
        CloudListViewControl FilesSortListBox { get; set; }
        WpfFileRootContext RootContext { get; }
        FilePaneEditManager EditManager { get; set; }
        bool IsSingleSelected { get; set; }
        bool IsSingleZipSelected { get; set; }
        bool IsSelectedAllArchives { get; set; }
        bool IsSelectedAllSupportUnzipArchives { get; set; }
        IFilePaneCloudContextMenuViewModel ContextMenuViewModel { get; set; }

        /// <summary>
        /// The placeholder folder or file is typed object, so any check of its real type happens
        /// inside the implementation.
        /// </summary>
        void CreateFolder(object fakeFolder, TextBox element);
        void CreateFile(object fakeFile, TextBox element);
        void RenameEntry(WpfCloudEntry entry, System.Windows.Controls.TextBox element);
        void FilesSortListBoxSelectionChanged();
        void DoubleClickCloudItem(WpfCloudEntry entry);
        void PreparePreviewFullData();
        void SavePreviewChanges(PreviewSaveData data);
        void SetManageFilePanel();
        void SetManageFilesOptions();
        void SetShareFilePanel();
    }
    
    public enum FolderListActionEnum
    {
        GotoFolder,
        Refresh,
        BacktoHistory,
        ExplicitRefresh,
    }
}
