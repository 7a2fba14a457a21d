using CloudStoragePicker.V240.WPFUI.Commands.FilePane;
using CloudStoragePicker.V240.WPFUI.Controls.FilePaneCloudControls;
using CloudStoragePicker.V240.WPFUI.Model;
using CloudStoragePicker.WPFUI;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Security.Cryptography;

namespace CloudStoragePicker.V240.WPFUI.ViewModel.FilePane
{
    //定义IFilePaneCloudContextMenuViewModel接口
    public interface IFilePaneCloudContextMenuViewModel
    {
        // WpfCloudNavigator instance
        WpfCloudNavigator WpfNavigator { get; }

        // Breadcrumb Navigation List
        ListBox NavigateListBox { get; set; }

        // File Pane 's list item(entry) list in Thumbnail Mode
        CloudListViewControl FilesSortListBox { get; set; }

        // Edit Manager for item In-Place Editing
        FilePaneEditManager EditManager { get; set; }

        // flag to delay File Pane windows refresh for Add ZipJob and File Move/Copy/ZipTo tasks
        bool DelayPreviewChangeRefresh { get; set; }

        // SortingViewMode One context menu UI model
        FilePaneContextMenuCommandModel ViewModelCommands { get; }

        // UI thread's dispatcher for Thumbani thread to marshall call back to
        Dispatcher Dispatcher { get; set; }

        // File Pane multi-select items count
        int SelectedItemsCount { get; set; }

        /// <summary>
        /// Visibility flags for individual context-menu items; each one is bound to its own menu
        /// item.
        /// </summary>
        bool IsShowUndoMenuItem { get; set; }
        bool IsShowOpenWithMenuItem { get; set; }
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
        /// Read-only, unlike its neighbours, so the value is computed rather than set from outside.
        /// </summary>
        bool IShowStopSharingMenuItem { get; }
        bool IsShowPropertiesMenuItem { get; set; }
        /// <summary>
        /// Enables the Add to Zip button; this is separate from whether the menu item is shown.
        /// </summary>
        bool EnableAddToZipButton { get; set; }
        bool IsShowShareCloudLinkToEmailMenuItem { get; set; }
        bool IsShowShareCloudLinkToIMMenuItem { get; set; }
        bool IsShowShareCloudLinkToSMMenuItem { get; set; }
        bool IsShowShareCloudLinkToWCMenuItem { get; set; }
        bool IsShowCopyCloudLinkToClipboardMenuItem { get; set; }
        bool IsShowNewFolderMenuItem { get; set; }

        /// <summary>
        /// True when at least one item is selected; used to enable item-specific menu entries.
        /// </summary>
        bool HasItemSelected { get; set; }

        /// <summary>
        /// Tracks whether the menu is open, so updates can be deferred until it closes.
        /// </summary>
        bool IsContextMenuOpen { get; set; }

        /// <summary>
        /// Menu header texts change with the pending operation, so they are properties rather than
        /// fixed resources.
        /// </summary>
        string UndoHeader { get; set; }

        string DeleteHeader { get; set; }

        string ScheduleDeletionHeader { get; set; }

        /// <summary>
        /// Visibility of the table columns; changed together with the column bits of
        /// TableViewColumnsPropertyName.
        /// </summary>
        System.Windows.Visibility TypeColumnVisibility { get; set; }

        System.Windows.Visibility DateColumnVisibility { get; set; }

        System.Windows.Visibility SizeColumnVisibility { get; set; }

        /// <summary>
        /// Open state of the submenus, used to fill their items only when they are shown.
        /// </summary>
        bool IsNewSubMenuItemOpen { get; set; }
        bool IsExplorerSubMenuItemOpen { get; set; }

        /// <summary>
        /// Built at run time from the selected item; the collections are read-only and their
        /// contents change in place.
        /// </summary>
        ObservableCollection<FrameworkElement> OpenWithMenuItems { get; }
        ObservableCollection<FrameworkElement> NewMenuItems { get; }

        /// <summary>
        /// Fills NewMenuItems; call this before the New submenu is shown.
        /// </summary>
        void InitNewSubMenuItems();

        //Sort By Name Execute Action
        void SortByNameExecuteAction();

        //Sort By Date(Modified, Created, Taken) Execute Action
        void SortByDateExecuteAction();

        //Sort By Type Execute Action
        void SortByTypeExecuteAction();

        //Sort By Size Execute Action
        void SortBySizeExecuteAction();

        //Sort By Ascending Execute Action
        void SortByAscendingExecuteAction();

        //Sort By Descending Execute Action
        void SortByDescendingExecuteAction();

        // Sort By name, date(created, modified, accessed), type, size
        void SortByExecuteAction(SortPropertyName sortProperty, bool isCloudPageLoad = false);

        // TallRow mode Execute Action
        void ViewByTallRowsExcuteAction();

        // Table mode Execute Action
        void ViewByTableExcuteAction();

        // Icon mode Execute Action
        void ViewByIconExcuteAction();

        /// <summary>
        /// Shared worker behind the three ViewBy actions above.
        /// </summary>
        void ViewByExcuteAction(ViewPropertyName viewProperty);

        //Hide/Show columns by name Execute Action
        void ColumnsTypeExecuteAction();

        //Hide/Show columns by size Execute Action
        void ColumnsSizeExecuteAction();

        //Hide/Show columns by Date None Execute Action
        void ColumnsDateNoneExecuteAction();

        //Hide/Show columns by Date Modified Execute Action
        void ColumnsDateModifiedExecuteAction();

        //Hide/Show columns by Date Created Execute Action
        void ColumnsDateCreatedExecuteAction();

        //Hide/Show columns by Date Taken Execute Action
        void ColumnsDateTakenExecuteAction();

        //Hide/Show columns
        void ColumnsByExecuteAction(TableViewColumnsPropertyName name, bool isFromRibbon = false);

        //Hide/Show columns Date
        void ColumnsDateExecuteAction(TableViewColumnsPropertyName date, bool isShow = true, bool isFromRibbon = false);

        //Hide/Show columns
        void ColumnsExecuteAction(TableViewColumnsPropertyName column, bool isShow, bool isFromRibbon = false);

        /// <summary>
        ///  File/Folder Rename in-place edit processing
        /// </summary>
        void EditTextBoxReturnExecuteAction(object entry);

        /// <summary>
        ///  File/Folder Rename cancel processing
        /// </summary>
        void EditTextBoxEscapeExecuteAction(TextBox editNameTextBox);

        /// <summary>
        /// File Pane item open action handling for multi-selected items
        /// </summary>
        void OpenExecuteAction();

        /// <summary>
        /// File Pane item open action handling for selected items
        /// </summary>
        void OpenExecuteAction(List<WpfCloudEntry> entries);

        /// <summary>
        /// File Pane cloud item stop sharing action handling for selected items
        /// </summary>
        void StopShareExecuteAction(List<WpfCloudEntry> entries);

        /// <summary>
        /// File Pane item open as/close zip file action handling for multi-selected zip files
        /// </summary>
        void OpenAsZipExecuteAction();

        /// <summary>
        /// File Pane item add to zip action handling for all multi-selected items
        /// </summary>
        void AddToZipExecuteAction();

        /// <summary>
        /// File Pane Replace zip files with file content, and Replace files with zip file content action handling for all multi-selected items
        /// </summary>
        void ReplaceFilesWithZippedFilesExecuteAction(bool isReplaceZipsWithFileContent);

        /// <summary>
        /// File Pane item add target to zip action handling for all multi-selected link files
        /// </summary>
        void AddTargetToZipExecuteAction();

        /// <summary>
        /// File Pane item pin to quick access list action handling for multi-selected Quick Access folders & files
        /// </summary>
        void PinToQuickAccessExecuteAction();

        /// <summary>
        /// File Pane item pin selected cloud folder location to quick access list action handling for multi-selected folders & files in the opened zip file
        /// </summary>
        void PinLocationToQuickAccessExecuteAction();

        /// <summary>
        /// Guards the matching execute method; the execute method must be called only when this
        /// returns true.
        /// </summary>
        bool CanExecuteRenameActionWithListView();

        /// <summary>
        /// File Pane item rename action handling for multi-selected items
        /// </summary>
        void RenameExecuteActionWithListView();

        /// <summary>
        /// File Pane item permanent delete action handling for Shift+Delete Key pressed
        /// </summary>
        void PermanentlyDeleteExecuteActionWithListView();

        /// <summary>
        /// Guards the delete execute methods in the same way.
        /// </summary>
        bool CanExecuteDeleteActionWithListView();

        /// <summary>
        /// File Pane item delete action handling for multi-selected items
        /// </summary>
        void DeleteExecuteActionWithListView();

        /// <summary>
        /// Remove from frequent folders
        /// </summary>
        void RemoveFromFrequentFoldersExecuteAction();

        /// <summary>
        /// File Pane item Open action processing for Enter key pressed Action model
        /// </summary>
        /// <returns></returns>
        bool FilesListBoxEnterCanExecuteAction();

        /// <summary>
        /// File Pane item Open action processing for Enter key pressed Action
        /// </summary>
        void FilesListBoxEnterExecuteAction();

        /// <summary>
        /// File Pane item Open action processing for Tab key pressed Action
        /// </summary>
        void FilesListBoxTabExecuteAction();

        /// <summary>
        /// File Pane item select all action processing
        /// </summary>
        void SelectAllExecuteAction();

        /// <summary>
        /// File Pane item inversely select action processing
        /// </summary>
        void InvertSelectExecuteAction();

        /// <summary>
        /// Hanlde folder action when back navigation button is pressed.
        /// </summary>
        void BackExecuteAction();

        /// <summary>
        /// Show Map Drive dialog
        /// </summary>
        void MapAsDriveExecuteAction();

        /// <summary>
        /// Remove the selected mapped drive
        /// </summary>
        void ContextMenuUnmapAsDriveExecuteAction();

        /// <summary>
        /// File Pane properties for multi-selected folder item
        /// </summary>
        void PropertiesExecuteAction(Model.WpfCloudFolder wpfCloudFolder = null);

        /// <summary>
        /// Schedule Deletion for Quick Access Items
        /// </summary>
        void ScheduleDeletionExecuteAction();

        /// <summary>
        /// File Pane item refresh handling
        /// </summary>
        void RefreshExecuteAction(bool refreshSearchPage = true);

        /// <summary>
        /// File Pane item select by name
        /// </summary>
        void SelectByNameExecuteAction();

        /// <summary>
        /// File Pane new folder action handling for multi-selected folder item
        /// </summary>
        void NewFolderExecuteAction();

        /// <summary>
        /// File Pane new target action handling for multi-selected File|Target item
        /// </summary>
        void NewExecuteAction(string itemInfo);

        /// <summary>
        /// File Pane item open with action handling for selected item
        /// </summary>
        void OpenWithExecuteAction(string command);

        /// <summary>
        /// File Pane item start Explorer with multi selected items
        /// </summary>
        void ExplorerExecuteAction(string command);

        /// <summary>
        /// File Pane item launch edit action handling for selected item
        /// </summary>
        void EditExecuteAction(WpfCloudEntry entry);

        /// <summary>
        /// File Pane item launch print action handling for selected item
        /// </summary>
        void PrintExecuteAction(WpfCloudEntry entry);

        /// <summary>
        /// File Pane item share action handling for multi-selected item
        /// </summary>
        void ShareExecuteAction();

        /// <summary>
        /// File Pane item Zip and Share action handling for multi-selected item
        /// </summary>
        void ZipAndShareExecuteAction();

        /// <summary>
        /// File Pane/QuavoTor zip item to Create/Add to a new/existing QuavoTor job action handling for multi-selected item
        /// </summary>
        void CreateAQuavoTorJobExecuteAction();

        /// <summary>
        /// Guards MoveCopyToExecuteAction.
        /// </summary>
        bool CanExecuteMoveCopyAction();

        /// <summary>
        /// File Pane item do Move/Copy action
        /// </summary>
        void MoveCopyToExecuteAction(SavePickerAction action);

        /// <summary>
        /// Check if Undo action available, if it's true then bind execute function for Undo command
        /// </summary>
        bool CanExecuteUndoAction();

        /// <summary>
        /// File Pane item Undo action
        /// </summary>
        void UndoExecuteAction();

        /// <summary>
        /// Check if Redo action available, if it's true then bind execute function for Redo command
        /// </summary>
        bool CanExecuteRedoAction();

        //  Redo action
        void RedoExecuteAction();

        /// <summary>
        /// File Pane Combine selected PDF files action handling for multi-selected PDF items
        /// </summary>
        void CombinePDFFilesExecuteAction();

        /// <summary>
        /// Send cloud link to email account
        /// </summary>
        void ShareCloudLinkToEmailExecuteAction();

        /// <summary>
        /// Send cloud link to IM
        /// </summary>
        void ShareCloudLinkToIMExecuteAction();

        /// <summary>
        /// Send cloud link to SM
        /// </summary>
        void ShareCloudLinkToSMExecuteAction();

        /// <summary>
        /// Send cloud link to Windows Charm
        /// </summary>
        void ShareCloudLinkToWCExecuteAction();

        /// <summary>
        /// Send cloud link to clipboard
        /// </summary>
        void ShareCloudLinkToClipboardExecuteAction();

        /// <summary>
        /// File Pane item open file location action handling for multi-selected item
        /// </summary>
        void OpenFileLocationExecuteAction();

        /// <summary>
        /// Check if the entry can shosw Deletion, Schedule, Deletion Menu
        /// </summary>
        /// <param name="entry"></param>
        /// <returns></returns>
        bool IsDeletionScheduleMenuSupport(IPickerEntry entry);

        /// <summary>
        /// True when the current cloud account is authorized; check this before any action that
        /// talks to the service.
        /// </summary>
        bool CheckIsAuthorized();

        /// <summary>
        /// Picks the list item that the context menu opens on.
        /// </summary>
        ListBoxItem ChoseOpenContextMenuItem();

        /// <summary>
        /// Shows or hides menu items according to the entry and the current list view.
        /// </summary>
        void ShowOrHideCloudViewMenuItem(CloudPaneListView filesSortListBox, WpfCloudEntry entry);

        /// <summary>
        /// Same as ShowOrHideCloudViewMenuItem, but for the tree view.
        /// </summary>
        void ShowOrHideTreeViewMenuItem(WpfCloudEntry entry);

        /// <summary>
        /// Sets the selected state of every entry to the given status.
        /// </summary>
        void SetSelectedStatusforEntries(bool status);

        /// <summary>
        /// isNeedCancel and isShowPromptDialog control whether a missing frequent folder cancels
        /// the action and whether the user is prompted.
        /// </summary>
        bool CheckFolderExistWithinFrequentFolder(bool isNeedCancel, bool isShowPromptDialog);

        /// <summary>
        /// Asynchronous form of the frequent-folder check.
        /// </summary>
        System.Threading.Tasks.Task CheckFolderExistWithinFrequentFolderTask();

        /// <summary>
        /// Removal half of a schedule update; UpdateDeletionSchedule adds the new entry.
        /// </summary>
        void RemoveDeletionScheduleEntry(IPickerEntry entry);

        /// <summary>
        /// Throws away pending preview edits without saving them.
        /// </summary>
        void IgnorePreviewChanges();

        /// <summary>
        /// True only when every selected item supports delete.
        /// </summary>
        bool IsAllSelectedItemsSupportDelete();

        /// <summary>
        /// True when at least two PDF files are selected; this is the precondition for combining
        /// them.
        /// </summary>
        bool IsSelectTwoOrMorePDFFiles();

        /// <summary>
        /// Applies the current sort to the list view.
        /// </summary>
        void SetListBoxCustomSort();

        /// <summary>
        /// When a scheduled deletion is changed, in addtion to removing the old item, a new item need be added, antoher method does the removal part.
        /// This method does the addition part.
        /// </summary>
        /// <param name="oldEntry"></param>
        /// <param name="newEntry"></param>
        void UpdateDeletionSchedule(IPickerEntry oldEntry, IPickerEntry newEntry);

        /// <summary>
        /// Wraps a single entry as a DownloadList for the host callbacks that expect a list.
        /// </summary>
        DownloadList CreateSingleDownloadList(WpfCloudEntry entry);

        /// <summary>
        /// Decides whether the properties item applies to this entry.
        /// </summary>
        bool IsShowProperties(WpfCloudEntry entry);

        /// <summary>
        /// Selects the items with these ids; the result tells whether the selection was made.
        /// </summary>
        bool SelectItems(string[] selectedItemIds);

        /// <summary>
        /// Shows or hides one table column.
        /// </summary>
        void ShowColumn(TableViewColumnsPropertyName column, bool isShow);
    }
}
