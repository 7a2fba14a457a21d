/*
 * Declares the context-menu view-model contract for the cloud file list. It exposes many
 * read-write flags and header strings that decide which menu items appear and how they read, plus
 * column visibilities. It also has one action method per menu, sort, view, column, keyboard and
 * sharing command. The read-only members are the navigator, the command model, the stop-sharing
 * flag and the two menu item collections. Callers may overwrite everything else, so the contract
 * itself keeps no flag consistent with another.
 */
using FilePaneEditManager = CloudStoragePicker.V240.WPFUI.FilePaneEditManager;
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using CloudStoragePicker;
using CloudStoragePicker.WPFUI;
using CloudStoragePickerPaneUI.V250.WPFUI.Commands.FilePane;
using CloudStoragePickerPaneUI.V250.WPFUI.Controls;
using CloudStoragePickerPaneUI.V250.WPFUI.Controls.FilePaneCloudControls;
using CloudStoragePickerPaneUI.V250.WPFUI.Model;
using System.Windows.Threading;
using System.Collections.ObjectModel;
using System.Windows;
using System.Threading.Tasks;
using MessageBox = System.Windows.MessageBox;

namespace CloudStoragePickerPaneUI.V250.WPFUI.ViewModel.FilePane
{
    public interface IFilePaneCloudContextMenuViewModel
    {
        /// <summary>
        /// Navigator class
        /// </summary>
        WpfCloudNavigator WpfNavigator
        {
            // Unlike the list boxes and edit manager, this is read-only here, so a caller cannot
            // point the menu at a different navigator through this contract.
            get;
        }

        ListBox NavigateListBox
        {
            get;
            set;
        }

        /// <summary>
        /// The files list box
        /// </summary>
        CloudListViewControl FilesSortListBox
        {
            get;
            set;
        }

        /// <summary>
        /// The alias resolves this to the type in the V240 namespace, so this V250 contract depends
        /// on that namespace's edit manager.
        /// </summary>
        FilePaneEditManager EditManager
        {
            get;
            set;
        }

        bool DelayPreviewChangeRefresh
        {
            get;
            set;
        }

        /// <summary>
        /// Commands for context menu
        /// </summary>
        FilePaneContextMenuCommandModel ViewModelCommands
        {
            get;
        }

        /// <summary>
        /// WPF objects may only be touched from the thread of the Dispatcher that owns them, and
        /// this settable property is the contract's one handle to that thread.
        /// </summary>
        Dispatcher Dispatcher
        {
            get;
            set;
        }

        /// <summary>
        /// Nothing in the contract ties this count to HasItemSelected, because both are
        /// independently settable; a count of 0 alongside HasItemSelected true is representable.
        /// </summary>
        int SelectedItemsCount
        {
            get;
            set;
        }

        bool IsShowUndoMenuItem
        {
            get;
            set;
        }

        #region File and Folder menu

        bool IsShowOpenWithMenuItem
        {
            get;
            set;
        }

        bool IsOpenWithSubMenuItemOpen
        {
            get;
            set;
        }

        bool IsShowMapAsDriveMenuItem
        {
            get;
            set;
        }

        bool IsShowUnmapAsDriveMenuItem
        {
            get;
            set;
        }

        bool IsShowShareMenuItem
        {
            get;
            set;
        }

        bool IsShowZipAndShareMenuItem
        {
            get;
            set;
        }

        bool IsShowCombinePDFFilesMenuItem
        {
            get;
            set;
        }

        bool IsShowCreateAQuavoTorJobMenuItem
        {
            get;
            set;
        }

        bool IsShowShareCloudLinkMenuItem
        {
            get;
            set;
        }

        bool IsShowDeleteMenuItem
        {
            get;
            set;
        }

        bool IsShowScheduleDeletionMenuItem
        {
            get;
            set;
        }

        #endregion

        #region File menu

        bool IsShowOpenMenuItem
        {
            get;
            set;
        }

        bool IsShowOpenZipMenuItem
        {
            get;
            set;
        }

        bool IsShowAddToZipInsideZipFileMenuItem
        {
            get;
            set;
        }

        bool IsShowPrintMenuItem
        {
            get;
            set;
        }

        bool IsShowEditMenuItem
        {
            get;
            set;
        }

        bool IsShowRenameMenuItem
        {
            get;
            set;
        }

        bool IsShowRemoveFromFrequentFoldersMenuItem
        {
            get;
            set;
        }

        bool IsShowCopyMoveToMenuItem
        {
            get;
            set;
        }

        bool IsShowOpenAsZipFileMenuItem
        {
            get;
            set;
        }

        bool IsShowAddToZipMenuItem
        {
            get;
            set;
        }

        bool IsShowOpenFileLocationMenuItem
        {
            get;
            set;
        }

        bool IsShowReplaceZipsWithFileContentMenuItem
        {
            get;
            set;
        }

        bool IsShowReplaceFilesWithZippedFilesMenuItem
        {
            get;
            set;
        }

        bool IsShowAddTargetToZipMenuItem
        {
            get;
            set;
        }

        bool IsDefaultOpenItem
        {
            get;
            set;
        }

        bool IsShowPinMenuItem
        {
            get;
            set;
        }

        /// <summary>
        /// This is the only menu flag that is read-only, so its value comes from the implementer
        /// alone; the name is spelled IShow, not IsShow.
        /// </summary>
        bool IShowStopSharingMenuItem
        {
            get;
        }

        bool IsShowPropertiesMenuItem
        {
            get;
            set;
        }

        bool EnableAddToZipButton
        {
            get;
            set;
        }

        bool IsAllInsideFilesInSameZip
        {
            get;
            set;
        }

        bool IsShowShareCloudLinkToEmailMenuItem
        {
            get;
            set;
        }

        bool IsShowShareCloudLinkToIMMenuItem
        {
            get;
            set;
        }

        bool IsShowShareCloudLinkToSMMenuItem
        {
            get;
            set;
        }

        bool IsShowShareCloudLinkToWCMenuItem
        {
            get;
            set;
        }

        bool IsShowCopyCloudLinkToClipboardMenuItem
        {
            get;
            set;
        }

        #endregion

        #region Folder menu

        bool IsShowNewFolderMenuItem
        {
            get;
            set;
        }

        bool IsShowSignPDFFilesMenuItem
        {
            get;
            set;
        }

        #endregion

        bool HasItemSelected
        {
            get;
            set;
        }

        bool IsContextMenuOpen
        {
            get;
            set;
        }

        /// <summary>
        /// Menu header text is settable per instance, so the Undo, Delete and Schedule Deletion
        /// captions can change while the menu exists.
        /// </summary>
        string UndoHeader
        {
            get;
            set;
        }

        string DeleteHeader
        {
            get;
            set;
        }

        string ScheduleDeletionHeader
        {
            get;
            set;
        }

        /// <summary>
        /// A WPF Visibility can be Visible, Hidden or Collapsed; only Collapsed also gives up the
        /// column's layout space.
        /// </summary>
        Visibility TypeColumnVisibility
        {
            get;
            set;
        }

        Visibility DateColumnVisibility
        {
            get;
            set;
        }

        Visibility SizeColumnVisibility
        {
            get;
            set;
        }

        Visibility AttributesColumnVisibility
        {
            get;
            set;
        }

        bool IsNewSubMenuItemOpen
        {
            get;
            set;
        }

        bool IsExplorerSubMenuItemOpen
        {
            get;
            set;
        }

        bool IsShowOpenFolderInExplorerMenuItem
        {
            get;
            set;
        }

        /// <summary>
        /// This collection is get-only, so the menu changes by adding or removing elements, not by
        /// replacing the collection. An ObservableCollection reports each add or remove through
        /// CollectionChanged to any bound menu.
        /// </summary>
        ObservableCollection<FrameworkElement> OpenWithMenuItems
        {
            get;
        }

        ObservableCollection<FrameworkElement> NewMenuItems
        {
            get;
        }

        #region Integrated Manage
        /// <summary>
        /// Initialize Context Menu NewMenuItems
        /// </summary>
        void InitNewSubMenuItems();
        #endregion

        #region Sort and View

        #region Sort by

        /// <summary>
        /// The five parameterless sort actions sit beside SortByExecuteAction, which takes a
        /// SortPropertyName. That enum has Time and no Date member, so how the date action maps
        /// onto it is left to the implementer.
        /// </summary>
        void SortByNameExecuteAction();

        void SortByDateExecuteAction();

        void SortByTypeExecuteAction();

        void SortBySizeExecuteAction();

        void SortByAttributesExecuteAction();

        #endregion

        #region Sort by

        void SortByAscendingExecuteAction();

        void SortByDescendingExecuteAction();

        /// <summary>
        /// isCloudPageLoad defaults to false. Interface defaults are applied at the call site from
        /// the static type, so a call through this interface gets false even if an implementation
        /// declares another default.
        /// </summary>
        void SortByExecuteAction(SortPropertyName sortProperty, bool isCloudPageLoad = false);

        #endregion

        #region View by

        /// <summary>
        /// ViewPropertyName values are TallRows 0, Table 1 and Icon 2, so a default value means
        /// tall rows; these method names are spelled Excute.
        /// </summary>
        void ViewByTallRowsExcuteAction();

        void ViewByTableExcuteAction();

        void ViewByIconExcuteAction();

        void ViewByExcuteAction(ViewPropertyName viewProperty);

        /// <summary>
        /// Table column header click show type
        /// </summary>
        void ColumnsTypeExecuteAction();

        /// <summary>
        /// Table column header click show size
        /// </summary>
        void ColumnsSizeExecuteAction();

        /// <summary>
        /// Table column header click show none
        /// </summary>
        void ColumnsDateNoneExecuteAction();

        /// <summary>
        /// Table column header click show date modified
        /// </summary>
        void ColumnsDateModifiedExecuteAction();

        /// <summary>
        /// Table column header click show date created
        /// </summary>
        void ColumnsDateCreatedExecuteAction();

        /// <summary>
        /// Table column header click show date taken
        /// </summary>
        void ColumnsDateTakenExecuteAction();

        /// <summary>
        /// Table column header click show attributes
        /// </summary>
        void ColumnsAttributesExecuteAction();

        /// <summary>
        /// Each column value is a single bit (Name 2, Size 8, Date Modified 32), so a set of shown
        /// columns fits in one int; for example, the bitwise OR of 2, 8 and 32 is 42.
        /// </summary>
        void ColumnsByExecuteAction(TableViewColumnsPropertyName name, bool isFromRibbon = false);

        /// <summary>
        /// isShow defaults to true and isFromRibbon to false; the date columns are valued 16, 32,
        /// 64 and 128.
        /// </summary>
        void ColumnsDateExecuteAction(TableViewColumnsPropertyName date, bool isShow = true, bool isFromRibbon = false);

        /// <summary>
        /// Unlike the date method above, isShow has no default here, so every caller must state
        /// whether the column is shown.
        /// </summary>
        void ColumnsExecuteAction(TableViewColumnsPropertyName column, bool isShow, bool isFromRibbon = false);

        #endregion

        #endregion

        #region File menu

        /// <summary>
        /// The entry is taken as object, so the argument's type is not checked at compile time; the
        /// Escape handler below takes the editing TextBox instead.
        /// </summary>
        void EditTextBoxReturnExecuteAction(object entry);

        void EditTextBoxEscapeExecuteAction(TextBox editNameTextBox);

        /// <summary>
        /// This is the parameterless overload. The list overload below receives its entries
        /// explicitly, so which items this one opens comes from the implementer's own state.
        /// </summary>
        void OpenExecuteAction();

        void InsideZipFileExecuteAction(SearchInsideZipFileOperation operation);
        void OpenExecuteAction(List<WpfCloudEntry> entries);

        void StopShareExecuteAction(List<WpfCloudEntry> entries);

        void OpenAsZipExecuteAction();

        void AddToZipExecuteAction();

        /// <summary>
        /// This is a single method whose one input is a bool; the two replace menu flags above have
        /// no separate methods of their own in this contract.
        /// </summary>
        void ReplaceFilesWithZippedFilesExecuteAction(bool isReplaceZipsWithFileContent);

        void AddTargetToZipExecuteAction();


        /// <summary>
        /// Pin to Quick access execute action
        /// </summary>
        void PinToQuickAccessExecuteAction();

        void PinLocationToQuickAccessExecuteAction();

        /// <summary>
        /// It takes no arguments, so its answer can rest only on state the implementer already
        /// holds. It is declared apart from RenameExecuteActionWithListView, and nothing here
        /// forces a caller to check it first.
        /// </summary>
        bool CanExecuteRenameActionWithListView();

        /// <summary>
        /// Rename the selected item
        /// </summary>
        void RenameExecuteActionWithListView();

        /// <summary>
        /// Delete the selected item
        /// </summary>
        void PermanentlyDeleteExecuteActionWithListView();

        /// <summary>
        /// This is the companion query for DeleteExecuteActionWithListView; as with rename, the
        /// contract does not enforce calling it before the action.
        /// </summary>
        bool CanExecuteDeleteActionWithListView();

        /// <summary>
        /// Delete the selected item
        /// </summary>
        void DeleteExecuteActionWithListView();

        void PreviewDeleteExecuteAction();

        /// <summary>
        /// Remove from Frequent Folders execute action
        /// </summary>
        void RemoveFromFrequentFoldersExecuteAction();

        bool FilesListBoxEnterCanExecuteAction();

        void FilesListBoxEnterExecuteAction();

        void FilesListBoxTabExecuteAction();

        void SelectAllExecuteAction();

        void InvertSelectExecuteAction();

        void BackExecuteAction();

        /// <summary>
        /// Category action to be Map as Drive
        /// </summary>
        void MapAsDriveExecuteAction();

        void ContextMenuUnmapAsDriveExecuteAction();

        /// <summary>
        /// wpfCloudFolder defaults to null, and on calls through the interface that null comes from
        /// this declaration.
        /// </summary>
        void PropertiesExecuteAction(WpfCloudFolder wpfCloudFolder = null);

        /// <summary>
        /// Set Schedule deletion
        /// </summary>
        void ScheduleDeletionExecuteAction();
        #endregion

        #region Folder menu

        /// <summary>
        /// A bare call passes true for refreshSearchPage.
        /// </summary>
        void RefreshExecuteAction(bool refreshSearchPage = true);

        /// <summary>
        /// Refresh after replace files/zip
        /// </summary>
        void RefreshAfterReplaceExecuteAction();

        void SelectByNameExecuteAction();

        void NewFolderExecuteAction();

        /// <summary>
        /// New, OpenWith and Explorer actions each take a plain string, not a menu element, so the
        /// implementer alone fixes what the string means.
        /// </summary>
        void NewExecuteAction(String itemInfo);

        void OpenWithExecuteAction(string command);

        void ExplorerExecuteAction(string command);
        #endregion

        void EditExecuteAction(WpfCloudEntry entry);

        void PrintExecuteAction(WpfCloudEntry entry);

        /// <summary>
        /// Action to be share
        /// </summary>
        void ShareExecuteAction();

        /// <summary>
        /// Action to be zip and Share
        /// </summary>
        void ZipAndShareExecuteAction();

        void CreateAQuavoTorJobExecuteAction();

        /// <summary>
        /// Copy and move share MoveCopyToExecuteAction, but this check takes no argument, so it
        /// gives the same answer whatever SavePickerAction the action later receives.
        /// </summary>
        bool CanExecuteMoveCopyAction();
        /// <summary>
        /// Category action to be Move to
        /// </summary>
        /// <param name="action">Command parameter passed in</param>
        void MoveCopyToExecuteAction(SavePickerAction action);

        bool CanExecuteUndoAction();

        /// <summary>
        /// Execute Undo command.
        /// </summary>
        void UndoExecuteAction();

        bool CanExecuteRedoAction();

        void RedoExecuteAction();

        void CombinePDFFilesExecuteAction();

        void SignPDFFilesExecuteAction();

        void ShareCloudLinkToEmailExecuteAction();
        /// <summary>
        /// Action to be Share Cloud Link To IM
        /// </summary>
        void ShareCloudLinkToIMExecuteAction();

        /// <summary>
        /// Action to be Share Cloud Link To SM
        /// </summary>
        void ShareCloudLinkToSMExecuteAction();

        /// <summary>
        /// Action to be Share Cloud Link To WC
        /// </summary>
        void ShareCloudLinkToWCExecuteAction();

        void ShareCloudLinkToClipboardExecuteAction();

        void OpenFileLocationExecuteAction();

        /// <summary>
        /// Open folder in explorer
        /// </summary>
        void OpenFolderInExplorerExecuteAction();

        /// <summary>
        /// This judges one IPickerEntry. RemoveDeletionScheduleEntry and UpdateDeletionSchedule
        /// below also work per entry, and UpdateDeletionSchedule takes both the old and the new
        /// entry.
        /// </summary>
        bool IsDeletionScheduleMenuSupport(IPickerEntry entry);

        /// <summary>
        /// Check if user has authorize
        /// </summary>
        /// <returns></returns>
        bool CheckIsAuthorized();

        ListBoxItem ChoseOpenContextMenuItem();

        /// <summary>
        /// This takes a CloudPaneListView, a different type from the CloudListViewControl held in
        /// FilesSortListBox, so the caller passes the view explicitly.
        /// </summary>
        void ShowOrHideCloudViewMenuItem(CloudPaneListView filesSortListBox, WpfCloudEntry entry);

        void ShowOrHideTreeViewMenuItem(WpfCloudEntry entry);

        /// <summary>
        /// Used to finish drop file to listview process
        /// </summary>
        void SetSelectedStatusforEntries(bool status);

        /// <summary>
        /// Used to Check Folder Exit Within FrequentFolder
        /// </summary>
        /// <param name="isNeedCancel">is need to cancel current action</param>
        /// <param name="isShowPromptDialog">is need to show the prompt dialog</param>
        /// <returns>if the folder exist with in FrequentFolder or not</returns>
        bool CheckFolderExistWithinFrequentFolder(bool isNeedCancel, bool isShowPromptDialog);

        /// <summary>
        /// Used to Check Folder Exit Within FrequentFolder
        /// </summary>
        /// <returns>The object of task</returns>
        Task CheckFolderExistWithinFrequentFolderTask();

        /// <summary>
        /// Remove From Deletion Schedule
        /// </summary>
        /// <param name="entry">IPickerEntry</param>
        void RemoveDeletionScheduleEntry(IPickerEntry entry);

        /// <summary>
        /// Cancel Preview changes
        /// </summary>
        void IgnorePreviewChanges();

        /// <summary>
        /// These queries take no arguments and return a bool, so each answers only from state the
        /// implementer already holds.
        /// </summary>
        bool IsAllSelectedItemsSupportDelete();

        bool IsAllSelectedItemsSupportRename();

        bool IsSelectedIncludeShared2MeFolder();

        bool IsSelectedIncludeSharedWithMeFile();

        bool IsPDFFileSufficient(TransformType transformType);

        /// <summary>
        /// Bind GridViewCustom.
        /// </summary>
        void SetListBoxCustomSort();

        void UpdateDeletionSchedule(IPickerEntry oldEntry, IPickerEntry newEntry);

        DownloadList CreateSingleDownloadList(WpfCloudEntry entry);

        bool IsShowProperties(WpfCloudEntry entry);

        /// <summary>
        /// Items are identified by string id and success is reported as a bool; how an unknown id
        /// is treated is left to the implementer.
        /// </summary>
        bool SelectItems(string[] selectedItemIds);

        /// <summary>
        /// Like ColumnsExecuteAction, this takes the column and a required isShow, but it has no
        /// isFromRibbon flag.
        /// </summary>
        void ShowColumn(TableViewColumnsPropertyName column, bool isShow);
    }
}
