using CloudStoragePicker.V240.WPFUI.Model;
using CloudStoragePicker.WPFUI;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Interop;
using CloudStoragePicker.V240.WPFUI.Controls.FilePaneCloudControls;
using CloudStoragePicker.V240.WPFUI.Commands.ActionPane;

namespace CloudStoragePicker.V240.WPFUI.ViewModel.FilePane
{
    /// <summary>
    /// View model for the cloud file list; shares the context-menu view model with the breadcrumb.
    /// </summary>
    public interface IFilePaneCloudListViewModel
    {
        /// <summary>
        /// WpfNavigator instance
        /// </summary>
        WpfCloudNavigator WpfNavigator { get; }

        /// <summary>
        /// List control instance
        /// </summary>
        CloudListViewControl FilesSortListBox { get; set; }

        /// <summary>
        /// root context instance
        /// </summary>
        WpfFileRootContext RootContext { get; }

        /// <summary>
        /// Edit manager for item In-place editing
        /// </summary>
        FilePaneEditManager EditManager { get; set; }

        // Flag to indicate single selected state
        bool IsSingleSelected { get; set; }

        // Flag to indicate single zip file is selected
        bool IsSingleZipSelected { get; set; }

        /// <summary>
        /// Same instance as the breadcrumb's ContextMenuViewModel, so selection and menu state stay
        /// consistent.
        /// </summary>
        IFilePaneCloudContextMenuViewModel ContextMenuViewModel { get; set; }

        /// <summary>
        /// Invoke this method when add a folder.
        /// </summary>
        /// <param name="fakeFolder"></param>
        /// <param name="element"></param>
        void CreateFolder(object fakeFolder, TextBox element);

        /// <summary>
        /// Invoke this method when add a file.
        /// </summary>
        /// <param name="fakeFile"></param>
        /// <param name="element"></param>
        void CreateFile(object fakeFile, TextBox element);

        /// <summary>
        /// Invoke this method when rename a Cloud Entry.
        /// </summary>
        /// <param name="entry"></param>
        /// <param name="element"></param>
        void RenameEntry(WpfCloudEntry entry, TextBox element);

        /// <summary>
        /// Invoke when the list selection changes
        /// </summary>
        void FilesSortListBoxSelectionChanged();

        /// <summary>
        /// Invoke when mouse double click an item
        /// </summary>
        /// <param name="entry"></param>
        void DoubleClickCloudItem(WpfCloudEntry entry);

        /// <summary>
        /// Host-driven preview steps: prepare the full data first, then save changes through
        /// SavePreviewChanges.
        /// </summary>
        void PreparePreviewFullData();

        /// <summary>
        /// Applies preview edits that the user accepted.
        /// </summary>
        void SavePreviewChanges(PreviewSaveData data);

        /// <summary>
        /// Updates the manage-files panel for the current selection.
        /// </summary>
        void SetManageFilePanel();

        /// <summary>
        /// Passes the current manage-files options on to the host.
        /// </summary>
        void SetManageFilesOptions();
    }
}
