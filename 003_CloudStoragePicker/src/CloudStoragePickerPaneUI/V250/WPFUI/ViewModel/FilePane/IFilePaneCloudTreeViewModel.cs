/*
 * Defines what the file pane's tree view model must offer: the cloud tree control and its current
 * item, an edit manager, a navigator and a context-menu view model, mouse and focus flags, and a
 * read-only command model. InitCloudTreeViewModel receives the navigator, tree control and edit
 * manager in one call, though the same three are also settable one by one. Most actions take the
 * TreeViewItem they act on, and delete and rename are split into a Can check and an Execute step.
 * Inline create and rename work against the TextBox being edited.
 */
using FilePaneEditManager = CloudStoragePicker.V240.WPFUI.FilePaneEditManager;
using CloudTreeViewControl = CloudStoragePicker.CloudTreeViewControl;
using CloudStoragePicker.WPFUI;
using CloudStoragePickerPaneUI.V250.WPFUI.Commands.FilePane;
using CloudStoragePickerPaneUI.V250.WPFUI.Controls.FilePaneCloudControls;
using CloudStoragePickerPaneUI.V250.WPFUI.Model;
using System;
using System.Collections.Generic;
using System.Windows.Controls;

namespace CloudStoragePickerPaneUI.V250.WPFUI.ViewModel.FilePane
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

        void InitCloudTreeViewModel(WpfCloudNavigator wpfNavigator, CloudTreeViewControl filesTreeView, FilePaneEditManager editManager);

        void EnterExecuteActionWithTreeView(TreeViewItem treeviewItem);
        void PermanentlyDeleteExecuteActionWithTreeView(TreeViewItem treeviewItem);
        bool CanExecuteDeleteActionWithTreeView(TreeViewItem treeviewItem);
        void DeleteExecuteActionWithTreeView(TreeViewItem treeviewItem);
        bool CanExecuteRenameActionWithTreeView(TreeViewItem treeviewItem);
        void RenameExecuteActionWithTreeView(TreeViewItem treeViewItem);
        void PinToQuickAccessExecuteActionWithTreeView(TreeViewItem treeViewItem);
        void ExpandExecuteActionWithTreeView(TreeViewItem treeViewItem);
        void ExecuteNewFolder(TreeViewItem treeViewItem);
        void ExecuteProperties(TreeViewItem treeViewItem);
        void SelectAllTreeItem(List<WpfCloudFolder> parents);
        /// <summary>
        /// fakeFolder is typed object, so the compiler checks nothing about what is passed; the
        /// sort ListBox and the TextBox come alongside it.
        /// </summary>
        void CreateFolder(object fakeFolder, ListBox filesSortListBox, TextBox element);
        void RenameEntry(WpfCloudEntry entry, TextBox element, WpfCloudFolder folder);
        void EditTextBoxReturnExecuteAction(object entry);
        void EditTextBoxEscapeExecuteAction(TextBox editNameTextBox);
        void ExpandTreeViewItemExecuteAction(UIObject folder, Action preSetSelectedItem);
        void ClickTreeViewItemExecuteAction(UIObject folder, Action reSetTreeViewFocusAction);
    }
}
