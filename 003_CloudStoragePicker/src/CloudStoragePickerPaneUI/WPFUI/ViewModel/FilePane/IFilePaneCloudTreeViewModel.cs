/*
 * Declares what a cloud folder tree view model exposes to the pane: the tree control, its current
 * item, the edit manager, navigator and context menu view model, plus actions that each take the
 * TreeViewItem they act on. Delete and rename pair a bool-returning CanExecute check with an
 * Execute method, and name editing is split into create, rename, return and escape steps.
 */
using CloudStoragePicker;
using System;
using System.Windows.Controls;
using CloudStoragePickerPaneUI.WPFUI.Controls.FilePaneCloudControls;
using CloudStoragePickerPaneUI.WPFUI.Model;
using CloudStoragePickerPaneUI.WPFUI.Commands.FilePane;
using System.Collections.Generic;
using CloudStoragePickerPaneUI.WPFUI.ViewModel;
using CloudStoragePickerPaneUI.WPFUI.ViewModel.FilePane;
using FilePaneEditManager = CloudStoragePicker.V240.WPFUI.FilePaneEditManager;

namespace CloudStoragePickerPaneUI.WPFUI.ViewModel.FilePane
{
    public interface IFilePaneCloudTreeViewModel
    {
        CloudTreeViewControl FilesTreeView { get; set; }
        TreeViewItem FilesTreeViewItem { get; set; }
        FilePaneEditManager EditManager { get; set; }
        WpfCloudNavigator WpfNavigator { get; set; }
        IFilePaneCloudContextMenuViewModel ContextMenuViewModel { get; set; }
        bool IsMouseOn { get; set; }
        bool IsLoseFocus { get; set; }
        FilePaneTreeViewCommandModel ViewModelCommands { get; }
        /// <summary>
        /// Takes the same navigator, tree control and edit manager types that the WpfNavigator,
        /// FilesTreeView and EditManager properties carry.
        /// </summary>
        void InitCloudTreeViewModel( WpfCloudNavigator wpfNavigator, CloudTreeViewControl filesTreeView, FilePaneEditManager editManager );
        void EnterExecuteActionWithTreeView( TreeViewItem treeviewItem );
        void PermanentlyDeleteExecuteActionWithTreeView( TreeViewItem treeviewItem );
        bool CanExecuteDeleteActionWithTreeView( TreeViewItem treeviewItem );
        void DeleteExecuteActionWithTreeView( TreeViewItem treeviewItem );
        bool CanExecuteRenameActionWithTreeView( TreeViewItem treeviewItem );
        void RenameExecuteActionWithTreeView( TreeViewItem treeViewItem );
        void PinToQuickAccessExecuteActionWithTreeView( TreeViewItem treeViewItem );
        void ExpandExecuteActionWithTreeView( TreeViewItem treeViewItem );
        void ExecuteNewFolder( TreeViewItem treeViewItem );
        void ExecuteProperties( TreeViewItem treeViewItem );
        void SelectAllTreeItem( List<WpfCloudFolder> parents );
        void CreateFolder( object fakeFolder, ListBox filesSortListBox, TextBox element );
        void RenameEntry( WpfCloudEntry entry, TextBox element, WpfCloudFolder folder );
        void EditTextBoxReturnExecuteAction( object entry );
        void EditTextBoxEscapeExecuteAction( TextBox editNameTextBox );
        /// <summary>
        /// Both take an Action from the caller alongside the folder, so the caller supplies the
        /// selection or focus step that goes with the expand or click.
        /// </summary>
        void ExpandTreeViewItemExecuteAction( UIObject folder, Action preSetSelectedItem );
        void ClickTreeViewItemExecuteAction( UIObject folder, Action reSetTreeViewFocusAction );
    }
}
