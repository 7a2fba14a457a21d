/*
 * Declares the contract a file pane context menu view model must fulfil: many settable flags and
 * headers describing menu item state, column visibilities, observable collections for the Open
 * With and New submenus, and one method per menu, sort, view, column or keyboard action. It also
 * exposes the WPF controls, dispatcher and edit manager it works with as settable properties, so
 * the view side can hand them over. Every implementing class must supply every member, so adding
 * one here requires changing each implementation.
 */
using CloudStorageService;
using CloudStoragePicker;
using CloudStoragePicker.WPFUI;
using CloudStoragePickerPaneUI.WPFUI;
using CloudStoragePickerPaneUI.WPFUI.Commands.FilePane;
using CloudStoragePickerPaneUI.WPFUI.Controls;
using CloudStoragePickerPaneUI.WPFUI.Controls.FilePaneCloudControls;
using CloudStoragePickerPaneUI.WPFUI.Model;
using CloudStoragePickerPaneUI.WPFUI.View.FilePane;

using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using FilePaneEditManager = CloudStoragePicker.V240.WPFUI.FilePaneEditManager;

namespace CloudStoragePickerPaneUI.WPFUI.ViewModel.FilePane
{
    public interface IFilePaneCloudContextMenuViewModel
    {
        /// <summary>
        /// Get-only here, unlike most members, so consumers read the navigator but cannot replace
        /// it through this interface.
        /// </summary>
        WpfCloudNavigator WpfNavigator { get; }
        System.Windows.Controls.ListBox NavigateListBox { get; set; }

        CloudListViewControl FilesSortListBox { get; set; }
        FilePaneEditManager EditManager { get; set; }

        bool DelayPreviewChangeRefresh { get; set; }

        /// <summary>
        /// Get-only, so the command model instance comes from the implementation rather than from
        /// callers.
        /// </summary>
        FilePaneContextMenuCommandModel ViewModelCommands { get; }

        /// <summary>
        /// WPF objects such as the list boxes above may only be touched on the thread that owns
        /// them; a Dispatcher queues work onto that thread.
        /// </summary>
        System.Windows.Threading.Dispatcher Dispatcher { get; set; }
        int SelectedItemsCount { get; set; }
        bool IsShowUndoMenuItem { get; set; }
        bool IsShowOpenWithMenuItem { get; set; }
        bool IsOpenWithSubMenuItemOpen { get; set; }
        bool IsShowMapAsDriveMenuItem { get; set; }
        bool IsShowUnmapAsDriveMenuItem { get; set; }
        bool IsShowShareMenuItem { get; set; }
        bool IsShowZipAndShareMenuItem { get; set; }
        bool IsShowCombinePDFFilesMenuItem { get; set; }
        bool IsShowCreateAQuavoTorJobMenuItem { get; set; }
        bool IsShowShareCloudLinkMenuItem { get; set; }
        bool IsShowDeleteMenuItem { get; set; }
        bool IsShowScheduleDeletionMenuItem { get; set; }
        bool IsShowOpenMenuItem { get; set; }
        bool IsShowOpenZipMenuItem { get; set; }
        bool IsShowAddToZipInsideZipFileMenuItem { get; set; }
        bool IsShowPrintMenuItem { get; set; }
        bool IsShowEditMenuItem { get; set; }
        bool IsShowRenameMenuItem { get; set; }
        bool IsShowRemoveFromFrequentFoldersMenuItem { get; set; }
        bool IsShowCopyMoveToMenuItem { get; set; }
        bool IsShowOpenAsZipFileMenuItem { get; set; }
        bool IsShowAddToZipMenuItem { get; set; }
        bool IsShowOpenFileLocationMenuItem { get; set; }
        bool IsShowReplaceZipsWithFileContentMenuItem { get; set; }
        bool IsShowReplaceFilesWithZippedFilesMenuItem { get; set; }
        bool IsShowAddTargetToZipMenuItem { get; set; }
        bool IsDefaultOpenItem { get; set; }
        bool IsShowPinMenuItem { get; set; }
        /// <summary>
        /// Get-only, like IsAllCloudServiceSelected below, so its value is produced by the
        /// implementation rather than assigned by callers.
        /// </summary>
        bool IShowStopSharingMenuItem { get; }
            
        bool IsShowPropertiesMenuItem { get; set; }
        bool EnableAddToZipButton { get; set; }

        bool IsAllInsideFilesInSameZip { get; set; }

        bool IsShowShareCloudLinkToEmailMenuItem { get; set; }
        bool IsShowShareCloudLinkToIMMenuItem { get; set; }
        bool IsShowShareCloudLinkToSMMenuItem { get; set; }
        bool IsShowShareCloudLinkToWCMenuItem { get; set; }
        bool IsShowCopyCloudLinkToClipboardMenuItem { get; set; }
        bool IsShowNewFolderMenuItem { get; set; }
        bool IsShowSignPDFFilesMenuItem { get; set; }

        bool HasItemSelected { get; set; }
        bool IsContextMenuOpen { get; set; }

        string UndoHeader { get; set; }
        string DeleteHeader { get; set; }
        string ScheduleDeletionHeader { get; set; }

        /// <summary>
        /// Visibility is the WPF enum Visible, Hidden or Collapsed; Collapsed frees the layout
        /// space while Hidden keeps it.
        /// </summary>
        Visibility TypeColumnVisibility { get; set; }
        Visibility DateColumnVisibility { get; set; }
        Visibility SizeColumnVisibility { get; set; }
        Visibility AttributesColumnVisibility { get; set; }
        Visibility CloudServiceColumnVisibility { get; set; }
        bool IsAllCloudServiceSelected { get; }
        bool IsNewSubMenuItemOpen { get; set; }
        bool IsExplorerSubMenuItemOpen { get; set; }
        bool IsShowOpenFolderInExplorerMenuItem { get; set; }

        /// <summary>
        /// ObservableCollection raises CollectionChanged on add and remove, so an ItemsSource bound
        /// to it updates as submenu items change; the properties are get-only, so the collection
        /// instance stays fixed and only its contents vary.
        /// </summary>
        ObservableCollection<FrameworkElement> OpenWithMenuItems {get;}
        ObservableCollection<FrameworkElement> NewMenuItems {get;}

        void InitNewSubMenuItems();
        void SortByNameExecuteAction();
        void SortByDateExecuteAction();
        void SortByTypeExecuteAction();
        void SortBySizeExecuteAction();
        void SortByAttributesExecuteAction();
        void SortByCloudServiceExecuteAction();
        void SortByAscendingExecuteAction();
        void SortByDescendingExecuteAction();
        /// <summary>
        /// The six parameterless sort actions above sit beside this general form; isCloudPageLoad
        /// is false when omitted.
        /// </summary>
        void SortByExecuteAction(SortPropertyName sortProperty, bool isCloudPageLoad = false);
        void ViewByTallRowsExcuteAction();
        void ViewByTableExcuteAction();
        void ViewByIconExcuteAction();
        /// <summary>
        /// Passing Tall_Rows is the same as passing TallRows, since both are 0.
        /// </summary>
        void ViewByExcuteAction(ViewPropertyName viewProperty);
        /// <summary>
        /// These eight parameterless column actions cover every TableViewColumnsPropertyName member
        /// except Column_CheckBox and Column_Name.
        /// </summary>
        void ColumnsTypeExecuteAction();
        void ColumnsSizeExecuteAction();
        void ColumnsDateNoneExecuteAction();
        void ColumnsDateModifiedExecuteAction();
        void ColumnsDateCreatedExecuteAction();
        void ColumnsDateTakenExecuteAction();
        void ColumnsAttributesExecuteAction();
        void ColumnsCloudServiceExecuteAction();
        void ColumnsByExecuteAction(TableViewColumnsPropertyName name, bool isFromRibbon = false);
        /// <summary>
        /// Defaults are isShow true and isFromRibbon false; C# bakes default values into each call
        /// site, so changing a default here only reaches callers once they are recompiled.
        /// </summary>
        void ColumnsDateExecuteAction(TableViewColumnsPropertyName date, bool isShow = true, bool isFromRibbon = false);
        void ColumnsExecuteAction(TableViewColumnsPropertyName column, bool isShow, bool isFromRibbon = false);
        void EditTextBoxReturnExecuteAction(object entry);
        void EditTextBoxEscapeExecuteAction(System.Windows.Controls.TextBox editNameTextBox);
        /// <summary>
        /// Overloaded: this form takes no arguments, while the one below takes an explicit list of
        /// entries.
        /// </summary>
        void OpenExecuteAction();
        void OpenWithAppletExecuteAction();
        void InsideZipFileExecuteAction(SearchInsideZipFileOperation operation);
        void OpenExecuteAction(List<WpfCloudEntry> entries);
        void StopShareExecuteAction(List<WpfCloudEntry> entries);
        void OpenAsZipExecuteAction();
        void AddToZipExecuteAction();
        void ReplaceFilesWithZippedFilesExecuteAction(bool isReplaceZipsWithFileContent);
        void AddTargetToZipExecuteAction();
        void PinToQuickAccessExecuteAction();
        void PinLocationToQuickAccessExecuteAction();
        /// <summary>
        /// Each Can... method here returns bool and is declared next to the Execute method for the
        /// same action, pairing a check with its action.
        /// </summary>
        bool CanExecuteRenameActionWithListView();
        void RenameExecuteActionWithListView();
        void PermanentlyDeleteExecuteActionWithListView();
        bool CanExecuteDeleteActionWithListView();
        void DeleteExecuteActionWithListView();
        void PreviewDeleteExecuteAction();
        void RemoveFromFrequentFoldersExecuteAction();
        bool FilesListBoxEnterCanExecuteAction();
        void FilesListBoxEnterExecuteAction();
        void FilesListBoxTabExecuteAction();
        void SelectAllExecuteAction();
        void InvertSelectExecuteAction();
        void BackExecuteAction();
        void MapAsDriveExecuteAction();
        void ContextMenuUnmapAsDriveExecuteAction();
        /// <summary>
        /// The folder argument defaults to null, so callers may omit it.
        /// </summary>
        void PropertiesExecuteAction(WpfCloudFolder wpfCloudFolder = null);
        void ScheduleDeletionExecuteAction();
        /// <summary>
        /// refreshSearchPage is true when omitted.
        /// </summary>
        void RefreshExecuteAction(bool refreshSearchPage = true);
        void RefreshShared2MeExecuteAction();
        void RefreshAfterReplaceExecuteAction();
        void SelectByNameExecuteAction();
        void NewFolderExecuteAction();
        void NewExecuteAction(string itemInfo);
        void OpenWithExecuteAction(string command);
        void ExplorerExecuteAction(string command);
        void EditExecuteAction(WpfCloudEntry entry);
        void PrintExecuteAction(WpfCloudEntry entry);
        void ShareExecuteAction();
        void ZipAndShareExecuteAction();
        void CreateAQuavoTorJobExecuteAction();
        bool CanExecuteMoveCopyAction();
        void MoveCopyToExecuteAction(SavePickerAction action);
        bool CanExecuteUndoAction();
        void UndoExecuteAction();
        bool CanExecuteRedoAction();
        void RedoExecuteAction();
        void CombinePDFFilesExecuteAction();
        void SignPDFFilesExecuteAction();
        void ShareCloudLinkToEmailExecuteAction();
        void ShareCloudLinkToIMExecuteAction();
        void ShareCloudLinkToSMExecuteAction();
        void ShareCloudLinkToWCExecuteAction();
        void ShareCloudLinkToClipboardExecuteAction();
        void OpenFileLocationExecuteAction();
        void OpenFolderInExplorerExecuteAction();
        bool IsDeletionScheduleMenuSupport(IPickerEntry entry);
        bool CheckIsAuthorized();
        ListBoxItem ChoseOpenContextMenuItem();
        void ShowOrHideCloudViewMenuItem(CloudPaneListView filesSortListBox, WpfCloudEntry entry);
        void ShowOrHideTreeViewMenuItem(WpfCloudEntry entry);
        void SetSelectedStatusforEntries(bool status);
        /// <summary>
        /// A Task-returning method with a similar name follows; a Task can be awaited so the caller
        /// does not block while it runs.
        /// </summary>
        bool CheckFolderExistWithinFrequentFolder(bool isNeedCancel, bool isShowPromptDialog);
        Task CheckFolderExistWithinFrequentFolderTask();
        void RemoveDeletionScheduleEntry(IPickerEntry entry);
        void IgnorePreviewChanges();
        bool IsAllSelectedItemsSupportDelete();
        bool IsAllSelectedItemsSupportRename();
        bool IsSelectedIncludeShared2MeFolder();
        bool IsSelectedIncludeSharedWithMeFile();
        bool IsPDFFileSufficient(TransformType transformType);
        void SetListBoxCustomSort();
        void UpdateDeletionSchedule(IPickerEntry oldEntry, IPickerEntry newEntry);
        DownloadList CreateSingleDownloadList(WpfCloudEntry entry);

        bool IsShowProperties(WpfCloudEntry entry);
        bool SelectItems(string[] selectedItemIds);
        void ShowColumn(TableViewColumnsPropertyName column, bool isShow);
        /// <summary>
        /// Has the sender and RoutedEventArgs shape of RoutedEventHandler, so it can be attached
        /// directly to a routed event.
        /// </summary>
        void OnClosed(object sender, RoutedEventArgs e);
    }
}
