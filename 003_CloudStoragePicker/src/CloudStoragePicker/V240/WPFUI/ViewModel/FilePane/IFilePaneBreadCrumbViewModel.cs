using CloudStoragePicker.V240.WPFUI.Commands.FilePane;
using CloudStoragePicker.V240.WPFUI.Model;
using CloudStoragePicker.WPFUI;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

namespace CloudStoragePicker.V240.WPFUI.ViewModel.FilePane
{
    /// <summary>
    /// Tells folder-list code why a list is being loaded: a new folder, a reload or a step back in
    /// history.
    /// </summary>
    public enum FolderListActionEnum
    {
        GotoFolder = 0,
        Refresh = 1,
        BacktoHistory = 2
    }
    //定义IFilePaneBreadcrumbViewModel接口
    public interface IFilePaneBreadcrumbViewModel
    {
        // WpfCloudNavigator instance
        WpfCloudNavigator WpfNavigator { get; set; }

        // NavigateListBox for FilePane's breadcrumb
        ListBox NavigateListBox { get; set; }

        // Breadcrumb tooltip definition
        string BreadcrumbBarToolTip { get; set; }

        /// <summary>
        /// Command bindings for the breadcrumb view; read-only, so the set of commands is fixed by
        /// the implementation.
        /// </summary>
        FilePaneBreadcrumbCommandModel ViewModelCommands { get; }

        // Breadcrumb list item
        WpfNavigateEntries NavigateEntries { get; set; }

        /// <summary>
        /// Shared with the list view model so both act on the same selection and menu state.
        /// </summary>
        IFilePaneCloudContextMenuViewModel ContextMenuViewModel { get; set; }


        /// <summary>
        /// Invoke this when an NavigateList item(row) is clicked.
        /// </summary>
        /// <param name="entry"></param>
        void ClickNavigateItemExecuteAction(WpfNavigateEntry entry);

        /// <summary>
        /// Navigate to a specific path and  select items contained in that path
        /// </summary>
        /// <param name="wpfFolder"></param>
        /// <param name="selectItems"></param>
        void NavigateToPath(Model.WpfCloudFolder wpfFolder, string[] selectItems);

        /// <summary>
        /// Create the breadcrumb given an array of folders
        /// </summary>
        /// <param name="history"></param>
        void CreateBreadcrumbByWpfCloudFolderArray(Model.WpfCloudFolder[] history);

        /// <summary>
        /// Create the breadcrumb given the wpf folder
        /// </summary>
        /// <param name="wpfFolder"></param>
        void CreateBreadcrumbByWpfCloudFolder(Model.WpfCloudFolder wpfFolder);

        /// <summary>
        /// Refresh the breadcrumb navigation list
        /// </summary>
        void RefreshNavigateItems();

        /// <summary>
        /// Update the breadcrumb navigation bar tooltip
        /// </summary>
        void UpdateBreadcrumbBarToolTip();

        /// <summary>
        /// Get breadcrumb navigation "..." entry
        /// </summary>
        /// <returns>"..." entry</returns>
        WpfNavigateEntry GetEllipseEntry();

        /// <summary>
        /// Add breadcrumb navigation "..." entry
        /// </summary>
        /// <param name="content">NavigateExpander instance as the content</param>
        void AddEllipseEntry(object content);

        /// <summary>
        /// Invoke this when an NavigateList item(row) is pressed (Enter Key).
        /// </summary>
        void NavigateListBoxEnterExecuteAction();

        /// <summary>
        /// Invoke this when an NavigateList item(row) is pressed (<- Key).
        /// </summary>
        void NavigateListBoxLeftExecuteAction();

        /// <summary>
        /// Invoke this when an NavigateList item(row) is pressed (-> Key).
        /// </summary>
        void NavigateListBoxRightExecuteAction();
    }
}
