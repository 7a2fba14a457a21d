/*
 * Declares the breadcrumb view-model contract for the cloud file pane, and the two aliases close
 * the generic navigate-entry types over WpfCloudFolder. Beyond the inherited ICloudPageBreadcrumb
 * members, an implementer supplies a navigator, a settable entries collection, a read-only command
 * model and a settable context-menu view model. It also provides path navigation, entry refresh,
 * ellipsis-entry handling and keyboard handlers.
 */
using WpfNavigateEntry = CloudStoragePicker.WpfNavigateEntry<CloudStoragePickerPaneUI.V250.WPFUI.Model.WpfCloudFolder>;
using WpfNavigateEntries = CloudStoragePicker.WpfNavigateEntries<CloudStoragePickerPaneUI.V250.WPFUI.Model.WpfCloudFolder>;
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using CloudStoragePicker;
using CloudStoragePicker.WPFUI;
using CloudStoragePickerPaneUI.V250.WPFUI.Commands.FilePane;
using CloudStoragePickerPaneUI.V250.WPFUI.Controls.FilePaneCloudControls;
using CloudStoragePickerPaneUI.V250.WPFUI.Model;
using System.Windows.Input;

namespace CloudStoragePickerPaneUI.V250.WPFUI.ViewModel.FilePane
{
    /// <summary>
    /// Action type for Folder List
    /// </summary>
    public enum FolderListActionEnum
    {
        /// <summary>
        /// GotoFolder is 0, so a default-initialised FolderListActionEnum means GotoFolder.
        /// </summary>
        GotoFolder,
        Refresh,
        BacktoHistory
    }

    public interface IFilePaneBreadcrumbViewModel : ICloudPageBreadcrumb<WpfCloudFolder>
    {
        /// <summary>
        /// Navigator class
        /// </summary>
        WpfCloudNavigator WpfNavigator
        {
            get;
            set;
        }

        /// <summary>
        /// ToolTips for breadcrumb bar auto details
        /// </summary>
        String BreadcrumbBarToolTip
        {
            get;
            set;
        }

        /// <summary>
        /// Command model which is accessed by xaml
        /// </summary>
        FilePaneBreadcrumbCommandModel ViewModelCommands
        {
            // This is read-only in the contract, so callers that bind to it cannot swap the
            // command model; only the implementer chooses it.
            get;
        }

        WpfNavigateEntries NavigateEntries
        {
            get;
            set;
        }

        IFilePaneCloudContextMenuViewModel ContextMenuViewModel
        {
            get;
            set;
        }

        void NavigateToPath(WpfCloudFolder wpfFolder, string[] selectItems);

        WpfCloudFolder ConvertFakePickerFolder(WpfCloudFolder wpfFolder);

        void RefreshNavigateItems();

        WpfNavigateEntry GetEllipseEntry();

        /// <summary>
        /// The content is untyped, while GetEllipseEntry returns a typed WpfNavigateEntry, so the
        /// contract does not check the content's type.
        /// </summary>
        void AddEllipseEntry(object content);

        #region Keyboard

        void NavigateListBoxEnterExecuteAction();

        void NavigateListBoxLeftExecuteAction();

        void NavigateListBoxRightExecuteAction();

        #endregion
    }
}
