/*
 * Declares the contract for the file pane's breadcrumb view model, extending ICloudPageBreadcrumb
 * over WpfCloudFolder. The two using aliases close the generic navigate entry types over
 * WpfCloudFolder, so NavigateEntries and GetEllipseEntry work with entries of that folder type.
 * Implementations hold a WpfCloudNavigator and a context menu view model through settable
 * properties, and expose separate handlers for Enter, Left and Right on the navigate list box.
 */
using CloudStoragePickerPaneUI.WPFUI;
using CloudStoragePickerPaneUI.WPFUI.Commands.FilePane;
using CloudStoragePickerPaneUI.WPFUI.Controls;
using CloudStoragePickerPaneUI.WPFUI.Model;
using WpfNavigateEntry = CloudStoragePicker.WpfNavigateEntry<CloudStoragePickerPaneUI.WPFUI.Model.WpfCloudFolder>;
using WpfNavigateEntries = CloudStoragePicker.WpfNavigateEntries<CloudStoragePickerPaneUI.WPFUI.Model.WpfCloudFolder>;


namespace CloudStoragePickerPaneUI.WPFUI.ViewModel.FilePane
{
    public interface IFilePaneBreadcrumbViewModel : ICloudPageBreadcrumb<WpfCloudFolder>
    {   
        WpfCloudNavigator WpfNavigator { get; set; }
        string BreadcrumbBarToolTip { get; set; }

        FilePaneBreadcrumbCommandModel ViewModelCommands { get; }

        WpfNavigateEntries NavigateEntries { get; set; }

        IFilePaneCloudContextMenuViewModel ContextMenuViewModel { get; set; }

        void NavigateToPath(WpfCloudFolder wpfFolder, string[] selectItems);
        WpfCloudFolder ConvertFakePickerFolder(WpfCloudFolder wpfFolder);
        void RefreshNavigateItems();
        WpfNavigateEntry GetEllipseEntry();
        void AddEllipseEntry(object content);
        void NavigateListBoxEnterExecuteAction();
        void NavigateListBoxLeftExecuteAction();
        void NavigateListBoxRightExecuteAction();
    }
}
