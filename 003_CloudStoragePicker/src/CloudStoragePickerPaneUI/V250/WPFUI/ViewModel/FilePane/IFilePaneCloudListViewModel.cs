/*
 * Declares the cloud file list view-model contract. The navigator and root context are read-only,
 * while the list control, edit manager, selection flags and context-menu view model are settable.
 * Its methods handle creating, renaming, double-clicking, selection change and preview data.
 */
using FilePaneEditManager = CloudStoragePicker.V240.WPFUI.FilePaneEditManager;
using System.Windows.Controls;
using CloudStoragePicker;
using CloudStoragePicker.WPFUI;
using CloudStoragePickerPaneUI.V250.WPFUI.Controls.FilePaneCloudControls;
using CloudStoragePickerPaneUI.V250.WPFUI.Model;

namespace CloudStoragePickerPaneUI.V250.WPFUI.ViewModel.FilePane
{
    public interface IFilePaneCloudListViewModel
    {
        /// <summary>
        /// Navigator class
        /// </summary>
        WpfCloudNavigator WpfNavigator
        {
            get;
        }

        /// <summary>
        /// list view for all files
        /// </summary>
        CloudListViewControl FilesSortListBox
        {
            get;
            set;
        }

        /// <summary>
        /// Root context class
        /// </summary>
        WpfFileRootContext RootContext
        {
            get;
        }

        FilePaneEditManager EditManager
        {
            get;
            set;
        }

        /// <summary>
        /// IsSingleSelected and IsSingleZipSelected are set independently, so the contract allows a
        /// zip to be flagged while single selection is false.
        /// </summary>
        bool IsSingleSelected
        {
            get;
            set;
        }

        bool IsSingleZipSelected
        {
            get;
            set;
        }

        IFilePaneCloudContextMenuViewModel ContextMenuViewModel
        {
            get;
            set;
        }

        /// <summary>
        /// Creating a folder or a file takes the placeholder as object plus the editing TextBox,
        /// whereas RenameEntry takes a typed WpfCloudEntry.
        /// </summary>
        void CreateFolder(object fakeFolder, TextBox element);

        void CreateFile(object fakeFile, TextBox element);

        /// <summary>
        /// is the event function called while select item changed
        /// </summary>
        void FilesSortListBoxSelectionChanged();

        void RenameEntry(WpfCloudEntry entry, TextBox element);

        void DoubleClickCloudItem(WpfCloudEntry entry);

        void PreparePreviewFullData();

        void SavePreviewChanges(PreviewSaveData data);

        void SetManageFilePanel();

        void SetManageFilesOptions();

        void SetShareFilePanel();
    }
}
