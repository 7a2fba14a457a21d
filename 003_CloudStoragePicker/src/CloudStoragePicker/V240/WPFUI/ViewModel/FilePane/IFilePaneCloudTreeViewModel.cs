using System;
using System.Collections.Generic;
using System.Linq;
using CloudStoragePicker.V240.WPFUI.Controls.FilePaneCloudControls;
using CloudStoragePicker.V240.WPFUI.Commands.FilePane;
using CloudStoragePicker.V240.WPFUI.Model;
using System.Windows.Controls;
using UIObject = CloudStoragePickerPaneUI.UIObject;


namespace CloudStoragePicker.V240.WPFUI.ViewModel.FilePane
{
    /// <summary>
    /// Interface for FilePaneCoudTreeViewModel
    /// </summary>
    public interface IFilePaneCloudTreeViewModel
    {
        //treeListView control
        CloudTreeViewControl FilesTreeView { get; set; }
        //trewView item correspond to CloudFilePane
        TreeViewItem FilesTreeViewItem { get; set; }
        //Edit Manager
        FilePaneEditManager EditManager { get; set; }
        //Navigate
        WpfCloudNavigator WpfNavigator { get; set; }
        /// <summary>
        /// WPF view model about ContextMenu in CloudTreeView
        /// </summary>
        IFilePaneCloudContextMenuViewModel ContextMenuViewModel { get; set; }
        //Is my mouse pionter on my control?
        bool IsMouseOn { get; set; }
        //loses focus
        bool IsLoseFocus { get; set; }
        //commands in CloudTreeView
        FilePaneTreeViewCommandModel ViewModelCommands { get; }
        
        /// <summary>
        /// for IViewModel
        /// </summary>
        /// <param name="wpfNavigator"></param>
        /// <param name="filesTreeView"></param>
        /// <param name="editManager"></param>
        void InitCloudTreeViewModel(WpfCloudNavigator wpfNavigator, CloudTreeViewControl filesTreeView, FilePaneEditManager editManager);

         /// <summary>
        /// back actionPane
        /// </summary>
        /// <param name="treeviewItem"></param>
        void EnterExecuteActionWithTreeView(TreeViewItem treeviewItem);
        /// <summary>
        /// permanently delete folder in treeview
        /// </summary>
        /// <param name="treeviewItem"></param>
        void PermanentlyDeleteExecuteActionWithTreeView(TreeViewItem treeviewItem);
        /// <summary>
        /// CanExecute for delete folder in tresview
        /// </summary>
        /// <param name="treeviewItem"></param>
        bool CanExecuteDeleteActionWithTreeView(TreeViewItem treeviewItem);
        /// <summary>
        /// delete folder in treeview
        /// </summary>
        /// <param name="treeviewItem"></param>
        void DeleteExecuteActionWithTreeView(TreeViewItem treeviewItem);
        /// <summary>
        /// CanExcute for rename folder in treeview
        /// </summary>
        /// <param name="treeviewItem"></param>
        bool CanExecuteRenameActionWithTreeView(TreeViewItem treeviewItem);
        /// <summary>
        /// rename folder in treeview
        /// </summary>
        /// <param name="treeViewItem"></param>
        void RenameExecuteActionWithTreeView(TreeViewItem treeViewItem);
        /// <summary>
        /// Execute "PinToQuickAccess"
        /// </summary>
        /// <param name="treeViewItem"></param>
        void PinToQuickAccessExecuteActionWithTreeView(TreeViewItem treeViewItem);
        /// <summary>
        /// Execute "Expand"
        /// </summary>
        /// <param name="treeViewItem"></param>
        void ExpandExecuteActionWithTreeView(TreeViewItem treeViewItem);
        /// <summary>
        /// Execute NewFolder
        /// </summary>
        /// <param name="treeViewItem"></param>
        void ExecuteNewFolder(TreeViewItem treeViewItem);
        /// <summary>
        /// execute properties
        /// </summary>
        /// <param name="treeViewItem"></param>
        void ExecuteProperties(TreeViewItem treeViewItem);
        /// <summary>
        /// keep SelecteItem
        /// </summary>
        /// <param name="parents"></param>
        void SelectAllTreeItem(List<WpfCloudFolder> parents);
        /// <summary>
        /// create cloud folder from new folder
        /// </summary>
        /// <param name="fakeFolder"></param>
        /// <param name="filesSortListBox"></param>
        /// <param name="element"></param>
        void CreateFolder(object fakeFolder, ListBox filesSortListBox, TextBox element);

        /// <summary>
        /// Renames the entry inside the given folder using the text typed into the edit box; the
        /// folder is passed so the new name can be checked against its siblings.
        /// </summary>
        void RenameEntry(WpfCloudEntry entry, TextBox element, WpfCloudFolder folder);
        /// <summary>
        /// edit textbox Return
        /// </summary>
        /// <param name="entry"></param>
        void EditTextBoxReturnExecuteAction(object entry);
                /// <summary>
        /// edit textbox escape
        /// </summary>
        /// <param name="editNameTextBox"></param>
        void EditTextBoxEscapeExecuteAction(TextBox editNameTextBox);
        /// <summary>
        /// expand treeview
        /// </summary>
        /// <param name="folder"></param>
        /// <param name="preSetSelectedItem"></param>
        void ExpandTreeViewItemExecuteAction(UIObject folder, Action preSetSelectedItem);
        /// <summary>
        /// Execute TreeViewItem click
        /// add a delegate to asynchronously access
        /// </summary>
        /// <param name="folder"></param>
        /// <param name="reSetTreeViewFocusAction"></param>
        void ClickTreeViewItemExecuteAction(UIObject folder, Action reSetTreeViewFocusAction);

    }
}
