/*
 * Defines the contracts through which the cloud page's command models, breadcrumb, tabs and drop
 * helper reach it. The main interface hands out its list, context menu, breadcrumb and search
 * parts as four narrower interfaces, and exposes the shared root context, navigator and current
 * folder beside the host-facing actions. The alias at the top binds the breadcrumb's navigate
 * entries to this version's cloud folder type, so every crumb carries a WpfCloudFolder.
 */
using WpfNavigateEntry = CloudStoragePicker.WpfNavigateEntry<CloudStoragePickerPaneUI.V260.WPFUI.Model.WpfCloudFolder>;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using CloudStoragePickerPaneUI.V260.WPFUI.Model;

namespace CloudStoragePickerPaneUI.V260.WPFUI.ViewModel.FilePane
{
    /// <summary>
    /// The cloud page as its command models, list, breadcrumb, tabs and drop helper call it: one
    /// folder of a place, its buttons to the host, drops on its folders and files; its parts are
    /// the list, the context menu, the breadcrumb and the search.
    /// </summary>
    public interface IFilePaneCloudViewModel
    {
        IntPtr Owner { get; }
        WpfFileRootContext RootContext { get; }
        WpfCloudNavigator WpfNavigator { get; }
        WpfCloudFolder CurrentFolder { get; }
        IFilePaneCloudListViewModel ListViewModel { get; }
        IFilePaneCloudContextMenuViewModel ContextMenuViewModel { get; }
        IFilePaneBreadcrumbViewModel BreadcrumbViewModel { get; }
        IFilePaneCloudSearchViewModel SearchViewModel { get; }
        bool EnableManageFilesButton { get; }
        /// <summary>
        /// One flag per conversion kind; these eight line up one-to-one with the eight members of
        /// CloudServiceTransformWay.
        /// </summary>
        bool IsShowConvertToPDFMenuItem { get; }
        bool IsShowConvertFromPDFMenuItem { get; }
        bool IsShowCombinePDFMenuItem { get; }
        bool IsShowSignPDFMenuItem { get; }
        bool IsShowResizePhotosMenuItem { get; }
        bool IsShowConvertPhotosMenuItem { get; }
        bool IsShowWatermarkMenuItem { get; }
        bool IsShowRemovePersonalDataMenuItem { get; }
        void BackFilePaneRootViewAction();
        void ClickAddtoZipMainButtonExecuteAction();
        void ClickAddtoZipDropButtonExecuteAction();
        void MoveToZipExecuteAction();
        /// <summary>
        /// The order of the parameters matters: the collapsed-state button comes first and the
        /// expand button second.
        /// </summary>
        void ExpandPaneExecuteAction(Button collapsedButton, Button expandButton);
        void HideFilePaneExecuteAction();
        void MoreOptionsExecuteAction();
        void FilePaneTransform(int spid);
        void SelectedBarCheckboxExecuteAction(bool isChecked);
        /// <summary>
        /// Each drop returns the effect to report for it. WpfDragDropHelper.IsInprocessData and
        /// GetDragSource are the helpers that tell an in-process drag, and the list it came from,
        /// apart from an outside one.
        /// </summary>
        DragDropEffects InternalDropToTargetFolder(WpfCloudFolder targetFolder, IDataObject dataObject, DragEventArgs dragArgs);
        DragDropEffects ExternalDropToTargetFolder(WpfCloudFolder targetFolder, IDataObject dataObject, DragEventArgs dragArgs);
        DragDropEffects DropToLinkFile(WpfCloudFile targetLinkFile, IDataObject dataObject, DragEventArgs dragArgs);
        DragDropEffects DropToZipFile(WpfCloudFile zipFile, IDataObject dataObject, DragEventArgs dragArgs);
    }

    /// <summary>
    /// What the list's selection tells the host: the manage and share panels' states.
    /// </summary>
    public interface IFilePaneCloudListViewModel
    {
        void SetManageFilePanel();
        void SetManageFilesOptions();
        void SetShareFilePanel();
    }

    /// <summary>
    /// The context menu's back action, view switches (icon, table, tall rows) and stop-share, which
    /// is given the entries to act on as an explicit list.
    /// </summary>
    public interface IFilePaneCloudContextMenuViewModel
    {
        /// <summary>
        /// The context menu holds its own navigator reference; these interfaces alone do not
        /// require it to be the page's WpfNavigator instance.
        /// </summary>
        WpfCloudNavigator WpfNavigator { get; }
        bool EnableAddToZipButton { get; }
        void BackExecuteAction();
        void StopShareExecuteAction(List<WpfCloudEntry> entries);
        void ViewByIconExcuteAction();
        void ViewByTableExcuteAction();
        void ViewByTallRowsExcuteAction();
    }

    public interface IFilePaneCloudSearchViewModel
    {
        bool EnableOpenSearchButton { get; }
        bool IsShowSearchButton { get; }
        void OpenSearchExecuteAction();
        /// <summary>
        /// The navigator's Searched event does not pass on a search-again flag, so listeners to it
        /// cannot tell a repeated search from a new one.
        /// </summary>
        void ClickSearchExecuteAction(string searchText, bool isSearchAgainIn);
        void ClickSearchCloseExecuteAction();
        void ExitSearchExecuteAction(bool isFromRibbon);
    }

    /// <summary>
    /// The breadcrumb's click and keyboard actions, plus the ellipsis entry that stands in for
    /// hidden crumbs.
    /// </summary>
    public interface IFilePaneBreadcrumbViewModel
    {
        void ClickNavigateItemExecuteAction(WpfNavigateEntry entry);
        void NavigateListBoxEnterExecuteAction();
        /// <summary>
        /// The left and right actions are the keyboard moves; BreadcrumbBarStackPanel.DoLeftArrow
        /// and DoRightArrow shift focus by one crumb and do nothing at either end.
        /// </summary>
        void NavigateListBoxLeftExecuteAction();
        void NavigateListBoxRightExecuteAction();
        WpfNavigateEntry GetEllipseEntry();
        void AddEllipseEntry(object content);
    }
}
