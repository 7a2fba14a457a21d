/*
 * Exposes the file pane's user actions as bindable command properties and forwards each one to a
 * FilePaneCloudViewModel. The constructor wraps every private Execute and CanExecute pair in a
 * ModelCommand once, and each public property returns that same instance, so the view binds to
 * objects that never change. The only shared state is the view model inherited from
 * CommandModelBase in _viewModel. Every handler casts it with "as" to FilePaneCloudViewModel, so
 * the model given to the constructor must be of that type, or the first call on the null cast
 * result throws. Handlers that take a parameter first unwrap it to the control or data item the
 * view model expects, and the comments below say what happens when it has another type.
 */
using ViewModelBase = CloudStoragePickerPaneUI.ViewModelBase;
using WpfNavigateEntry = CloudStoragePicker.WpfNavigateEntry<CloudStoragePicker.V225.WPFUI.Model.WpfCloudFolder>;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using CloudStoragePicker.V225.WPFUI.Commands;
using CloudStoragePicker.V225.WPFUI.ViewModel;
using CloudStoragePicker.V225.WPFUI.Model;
using CloudStoragePicker.V225.WPFUI.View;
using System.Windows.Input;

namespace CloudStoragePicker.V225.WPFUI.Commands
{
    /// <summary>
    /// Holds one ModelCommand per pane action, for the list view, the breadcrumb bar, the tree view
    /// and the toolbar. The fields are assigned only in the constructor and are never reassigned in
    /// this class, so each property always returns the instance created there.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class FilePaneCloudViewCommandModel : CommandModelBase
    {
        #region members
        // Declarations of Commands
        ModelCommand _expandPaneCommand;
        /// <summary>
        /// The three navigate list box fields sit beside the item click field because they share
        /// the same always-enabled guard style and all drive the breadcrumb list rather than the
        /// file list.
        /// </summary>
        ModelCommand _clickNavigateItemCommand;
        ModelCommand _navigateListBoxEnterCommand;
        ModelCommand _navigateListBoxLeftCommand;
        ModelCommand _navigateListBoxRightCommand;

        ModelCommand _sortByNameCommand;
        ModelCommand _sortByDateModifiedCommand;
        ModelCommand _sortByTypeCommand;
        ModelCommand _sortBySizeCommand;

        ModelCommand _sortByAscendingCommand;
        ModelCommand _sortByDescendingCommand;

        ModelCommand _viewByTallRowsCommand;
        ModelCommand _viewByTableCommand;
        ModelCommand _viewByIconCommand;

        /// <summary>
        /// The back button and the up-one-level command are separate fields, but both of their
        /// Execute methods end in the same BackExecuteAction call on the view model.
        /// </summary>
        ModelCommand _clickBackCommand;
        ModelCommand _backFilePaneRootViewCommand;

        ModelCommand _itemEditTextBoxReturnCommand;
        ModelCommand _itemEditTextBoxEscapeCommand;

        /// <summary>
        /// Open and stop sharing are the two commands here whose guards read menu item flags from
        /// the view model instead of returning true.
        /// </summary>
        ModelCommand _openCommand;
        ModelCommand _stopSharingCommand;

        /// <summary>
        /// This field has no Command suffix, but it is still exposed through the
        /// OpenAsZipFileCommand property.
        /// </summary>
        ModelCommand _openAsZipFile;
        ModelCommand _addToZipCommand;
        ModelCommand _replaceFilesWithZippedFilesCommand;
        ModelCommand _addTargetToZipCommand;
        /// <summary>
        /// Exposed as PinToRootCommand, not as AddPinToRootCommand, so bindings must use the
        /// property name.
        /// </summary>
        ModelCommand _addPinToRootCommand;
        ModelCommand _renameCommand;
        ModelCommand _permanentlyDeleteCommand;
        ModelCommand _deleteCommand;
        ModelCommand _removeFromFrequentFoldersCommand;

        /// <summary>
        /// Enter on the file list has a view model guard; Tab on the file list is always enabled.
        /// </summary>
        ModelCommand _filesListBoxEnterCommand;
        ModelCommand _filesListBoxTabCommand;

        ModelCommand _selectAllCommand;
        ModelCommand _invertSelectCommand;

        /// <summary>
        /// Up one level and click back lead to the same view model action; map and unmap lead to
        /// differently named actions.
        /// </summary>
        ModelCommand _upOneLevelCommand;
        ModelCommand _mapAsDriveCommand;
        ModelCommand _unmapAsDriveCommand;
        ModelCommand _propertiesCommand;
        ModelCommand _scheduleDeleteCommand;
        ModelCommand _refreshCommand;
        ModelCommand _selectByNameCommand;
        ModelCommand _newFolderCommand;
        ModelCommand _openWithCommand;
        /// <summary>
        /// Exposed as EditFileCommand and PrintFileCommand; both need the clicked WpfCloudEntry as
        /// the command parameter.
        /// </summary>
        ModelCommand _editCommand;
        ModelCommand _printCommand;
        ModelCommand _zipAndShareCommand;
        ModelCommand _copyMoveToCommand;

        ModelCommand _undoCommand;
        ModelCommand _redoCommand;

        ModelCommand _cancelListCommand;

        /// <summary>
        /// The five share link commands differ only in target; four are guarded by their own view
        /// model flags and the clipboard one is always enabled.
        /// </summary>
        ModelCommand _shareCloudLinkToEmailCommand;
        ModelCommand _shareCloudLinkToIMCommand;
        ModelCommand _shareCloudLinkToSMCommand;
        ModelCommand _shareCloudLinkToWCCommand;
        ModelCommand _shareCloudLinkToClipboardCommand;

        ModelCommand _selectedBarCheckboxCommand;

        /// <summary>
        /// The main part and the drop part of the add-to-zip split button are gated by two
        /// different view model flags.
        /// </summary>
        ModelCommand _clickAddtoZipMainButtonCommand;
        ModelCommand _clickAddtoZipDropButtonCommand;

        /// <summary>
        /// The four file transformation commands all call the same FilePaneTransform method with a
        /// different FilePaneTransformAction value.
        /// </summary>
        ModelCommand _convertToPDFCommand;
        ModelCommand _resizePhotosCommand;
        ModelCommand _removePersonalDataCommand;
        ModelCommand _convertPhotosCommand;

        ModelCommand _moreOptionsCommand;

        /// <summary>
        /// Tree view counterparts of the list view rename, delete, permanent delete, enter and pin
        /// commands; their handlers take the TreeViewItem itself as the parameter.
        /// </summary>
        ModelCommand _treeviewRenameCommand;
        ModelCommand _treeviewDeleteCommand;
        ModelCommand _treeviewPermanentlyDeleteCommand;
        ModelCommand _treeviewEnterCommand;
        ModelCommand _treeviewAddPinToRootCommand;

        ModelCommand _hideFilePaneCommand;
        #endregion

        /// <summary>
        /// Hands the view model to the base class, from which the inherited _viewModel is read by
        /// every handler in this class.
        /// </summary>
        public FilePaneCloudViewCommandModel(ViewModelBase viewModel)
            : base(viewModel)
        {
            // Each command is created exactly once here and none of them reads another, so the
            // order of these assignments has no effect.
            _expandPaneCommand = new ModelCommand(ExecuteExpandPane, CanExecuteExpandPane);
            _sortByNameCommand = new ModelCommand(ExecuteSortByName, CanExecuteSortByName);
            _sortByDateModifiedCommand = new ModelCommand(ExecuteSortByDateModified, CanExecuteSortByDateModified);
            _sortByTypeCommand = new ModelCommand(ExecuteSortByType, CanExecuteSortByType);
            _sortBySizeCommand = new ModelCommand(ExecuteSortBySize, CanExecuteSortBySize);
            _sortByAscendingCommand = new ModelCommand(ExecuteSortByAscending, CanExecuteSortByAscending);
            _sortByDescendingCommand = new ModelCommand(ExecuteSortByDescending, CanExecuteSortByDescending);
            _viewByTallRowsCommand = new ModelCommand(ExecuteViewByTallRows, CanExecuteViewByTallRows);
            _viewByTableCommand = new ModelCommand(ExecuteViewByTable, CanExecuteViewByTable);
            _viewByIconCommand = new ModelCommand(ExecuteViewByIcon, CanExecuteViewByIcon);
            _clickBackCommand = new ModelCommand(ExecuteClickBack, CanExecuteClickBack);
            _backFilePaneRootViewCommand = new ModelCommand(ExecuteBackFilePaneRootView, CanExecuteBackFilePaneRootView);
            _itemEditTextBoxReturnCommand = new ModelCommand(ExecuteEditTextBoxReturn, CanExecuteEditTextBoxReturn);
            _itemEditTextBoxEscapeCommand = new ModelCommand(ExecuteEditTextBoxEscape, CanExecuteEditTextBoxEscape);
            _openCommand = new ModelCommand(ExecuteOpen, CanExecuteOpen);
            _stopSharingCommand = new ModelCommand(ExecuteStopShare, CanExecuteStopShare);
            _openAsZipFile = new ModelCommand(ExecuteOpenAsZipFile, CanExecuteOpenAsZipFile);
            _addToZipCommand = new ModelCommand(ExecuteAddToZip, CanExecuteAddToZip);
            _replaceFilesWithZippedFilesCommand = new ModelCommand(ExecuteReplaceFilesWithZippedFiles, CanExecuteReplaceFilesWithZippedFiles);
            _addTargetToZipCommand = new ModelCommand(ExecuteAddTargetToZip, CanExecuteAddTargetToZip);
            _addPinToRootCommand = new ModelCommand(ExecutePinToRoot, CanExecutePinToRoot);
            _renameCommand = new ModelCommand(ExecuteRename, CanExecuteRename);
            _permanentlyDeleteCommand = new ModelCommand(ExecutePermanentlyDelete, CanExecutePermanentlyDelete);
            _deleteCommand = new ModelCommand(ExecuteDelete, CanExecuteDelete);
            _removeFromFrequentFoldersCommand = new ModelCommand(ExecuteRemoveFromFrequentFolders, CanExecuteRemoveFromFrequentFolders);
            _filesListBoxEnterCommand = new ModelCommand(ExecuteFilesListBoxEnter, CanExecuteFilesListBoxEnter);
            _filesListBoxTabCommand = new ModelCommand(ExecuteFilesListBoxTab, CanExecuteFilesListBoxTab);
            _selectAllCommand = new ModelCommand(ExecuteSelectAll, CanExecuteSelectAll);
            _invertSelectCommand = new ModelCommand(ExecuteInvertSelect, CanExecuteInvertSelect);
            _upOneLevelCommand = new ModelCommand(ExecuteUpOneLevel, CanExecuteUpOneLevel);
            _mapAsDriveCommand = new ModelCommand(ExecuteMapAsDrive, CanExecuteMapAsDrive);
            _unmapAsDriveCommand = new ModelCommand(ExecuteUnmapAsDrive, CanExecuteUnmapAsDrive);
            _propertiesCommand = new ModelCommand(ExecuteProperties, CanExecuteProperties);
            _scheduleDeleteCommand = new ModelCommand(ExecuteScheduleDelete, CanExecuteScheduleDelete);

            // The Enter and Right commands use guards named CanExecuteClickNavigateListBox...;
            // like the Left guard they always return true.
            _clickNavigateItemCommand = new ModelCommand(ExecuteClickNavigateItem, CanExecuteClickNavigateItem);
            _navigateListBoxEnterCommand = new ModelCommand(ExecuteNavigateListBoxEnter, CanExecuteClickNavigateListBoxEnter);
            _navigateListBoxLeftCommand = new ModelCommand(ExecuteNavigateListBoxLeft, CanExecuteNavigateListBoxLeft);
            _navigateListBoxRightCommand = new ModelCommand(ExecuteNavigateListBoxRight, CanExecuteClickNavigateListBoxRight);

            _selectedBarCheckboxCommand = new ModelCommand(ExecuteSelectedBarCheckbox, CanExecuteSelectedBarCheckbox);

            // The main button checks EnableAddToZipButton and the drop arrow checks
            // EnableManageFilesButton, so either half can be disabled while the other stays
            // usable.
            _clickAddtoZipMainButtonCommand = new ModelCommand(ExecuteClickAddtoZipMainButton, CanExecuteClickAddtoZipMainButton);
            _clickAddtoZipDropButtonCommand = new ModelCommand(ExecuteClickAddtoZipDropButton, CanExecuteClickAddtoZipDropButton);

            _refreshCommand = new ModelCommand(ExecuteRefresh, CanExecuteRefresh);
            _selectByNameCommand = new ModelCommand(ExecuteSelectByName, CanExecuteSelectByName);

            _newFolderCommand = new ModelCommand(ExecuteNewFolder, CanExecuteNewFolder);
            _openWithCommand = new ModelCommand(ExecuteOpenWith, CanExecuteOpenWith);
            _editCommand = new ModelCommand(ExecuteEdit, CanExecuteEdit);
            _printCommand = new ModelCommand(ExecutePrint, CanExecutePrint);

            _zipAndShareCommand = new ModelCommand(ExecuteZipAndShare, CanExecuteZipAndShare);

            // Only one command is built for copy and move; its handler always asks the view model
            // for the CopyTo action.
            _copyMoveToCommand = new ModelCommand(ExecuteCopyMoveTo, CanExecuteCopyMoveTo);

            _undoCommand = new ModelCommand(ExecuteUndo, CanExecuteUndo);
            _redoCommand = new ModelCommand(ExecuteRedo, CanExecuteRedo);

            _cancelListCommand = new ModelCommand(ExecuteCancelList, CanExecuteCancelList);

            _shareCloudLinkToEmailCommand = new ModelCommand(ExecuteShareCloudLinkToEmail, CanExecuteShareCloudLinkToEmail);
            _shareCloudLinkToIMCommand = new ModelCommand(ExecuteShareCloudLinkToIM, CanExecuteShareCloudLinkToIM);
            _shareCloudLinkToSMCommand = new ModelCommand(ExecuteShareCloudLinkToSM, CanExecuteShareCloudLinkToSM);
            _shareCloudLinkToWCCommand = new ModelCommand(ExecuteShareCloudLinkToWC, CanExecuteShareCloudLinkToWC);
            _shareCloudLinkToClipboardCommand = new ModelCommand(ExecuteShareCloudLinkToClipboard, CanExecuteShareCloudLinkToClipboard);

            _convertToPDFCommand = new ModelCommand(ExecuteConvertToPDF, CanExecuteConvertToPDF);
            _convertPhotosCommand = new ModelCommand(ExecuteConvertPhotos, CanExecuteConvertPhotos);
            _resizePhotosCommand = new ModelCommand(ExecuteResizePhotos, CanExecuteResizePhotos);
            _removePersonalDataCommand = new ModelCommand(ExecuteRemovePersonalData, CanExecuteRemovePersonalData);
            _moreOptionsCommand = new ModelCommand(ExecuteMoreOptions, CanExecuteMoreOptions);

            // Each tree view command pairs an Execute method that casts its parameter to
            // TreeViewItem with a guard that, for rename and delete, also receives that item.
            _treeviewRenameCommand = new ModelCommand(ExecuteTreeViewRename, CanExecuteTreeViewRename);
            _treeviewDeleteCommand = new ModelCommand(ExecuteTreeViewDelete, CanExecuteTreeViewDelete);
            _treeviewPermanentlyDeleteCommand = new ModelCommand(ExecuteTreeViewPermanentlyDelete, CanExecuteTreeViewPermanentlyDelete);
            _treeviewEnterCommand = new ModelCommand(ExecuteTreeViewEnter, CanExecuteTreeViewEnter);
            _treeviewAddPinToRootCommand = new ModelCommand(ExecuteTreeViewPinToRoot, CanExecuteTreeViewPinToRoot);

            _hideFilePaneCommand = new ModelCommand(ExecuteHideFilePane, CanExecuteHideFilePane);
        }

        #region ICommand Properties
        public ModelCommand CancelListCommand
        {
            get
            {
                return _cancelListCommand;
            }
        }
        /// <summary>
        /// Always enabled; cancelling is left entirely to the view model.
        /// </summary>
        private bool CanExecuteCancelList(object arg)
        {
            return true;
        }
        /// <summary>
        /// Forwards with no parameter, so anything bound as the command parameter is ignored.
        /// </summary>
        private void ExecuteCancelList(object obj)
        {
            (_viewModel as FilePaneCloudViewModel).CancelListExecuteAction();
        }

        /// <summary>
        /// The three view mode commands are declared in mixed order below, but each property
        /// returns the field built from its own matching Execute method.
        /// </summary>
        public ModelCommand ViewByTallRowsCommand
        {
            get
            {
                return _viewByTallRowsCommand;
            }
        }
        /// <summary>
        /// Backs ViewByIconCommand; like the other two view modes it takes no parameter and is
        /// never disabled.
        /// </summary>
        private void ExecuteViewByIcon(object obj)
        {
            (_viewModel as FilePaneCloudViewModel).ViewByIconExcuteAction();
        }
        private bool CanExecuteViewByIcon(object arg)
        {
            return true;
        }


        public ModelCommand ViewByTableCommand
        {
            get
            {
                return _viewByTableCommand;
            }
        }
        private void ExecuteViewByTable(object obj)
        {
            (_viewModel as FilePaneCloudViewModel).ViewByTableExcuteAction();
        }
        private bool CanExecuteViewByTable(object arg)
        {
            return true;
        }

        public ModelCommand ViewByIconCommand
        {
            get
            {
                return _viewByIconCommand;
            }
        }
        /// <summary>
        /// All three view mode guards return true, so none of the view buttons is ever greyed out
        /// by this class.
        /// </summary>
        private bool CanExecuteViewByTallRows(object arg)
        {
            return true;
        }

        private void ExecuteViewByTallRows(object obj)
        {
            (_viewModel as FilePaneCloudViewModel).ViewByTallRowsExcuteAction();
        }

         public ModelCommand ExpandPaneCommand
        {
            get
            {
                return _expandPaneCommand;
            }
        }

        private bool CanExecuteExpandPane(object parameter)
        {
            return true;
        }
        /// <summary>
        /// The parameter must be an object array: only a two-element array whose first entry is the
        /// expand button and second the restore button reaches the view model. Example: {expand,
        /// restore} is forwarded; {expand} or {expand, null} does nothing.
        /// </summary>
        private void ExecuteExpandPane(object parameter)
        {
            // The Parameter array should contain the two button references
            Object[] parameterArray = (Object[])parameter;
            if (parameterArray.Length == 2)
            {
                // The order matters: the first entry is passed as the expand button and the second
                // as the restore button; swapping them in the binding swaps their roles in the
                // view model.
                Button expandButton = parameterArray[0] as Button;
                Button restoreButton = parameterArray[1] as Button;
                // A non-Button entry makes "as" yield null, so the whole call is skipped rather
                // than forwarding half the pair.
                if (expandButton != null && restoreButton != null)
                {
                    (_viewModel as FilePaneCloudViewModel).ExpandPaneExecuteAction(expandButton, restoreButton);
                }
            }
        }

        public ModelCommand HideFilePaneCommand
        {
            get
            {
                return _hideFilePaneCommand;
            }
        }

        private bool CanExecuteHideFilePane(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Takes no parameter; hiding is decided entirely by the view model.
        /// </summary>
        private void ExecuteHideFilePane(object parameter)
        {
            (_viewModel as FilePaneCloudViewModel).HideFilePaneExecuteAction();
        }

        public ModelCommand ClickAddtoZipMainButtonCommand
        {
            get
            {
                return _clickAddtoZipMainButtonCommand;
            }
        }

        /// <summary>
        /// The main half of the split button is enabled exactly while the view model's
        /// EnableAddToZipButton is true.
        /// </summary>
        private bool CanExecuteClickAddtoZipMainButton(object arg)
        {
            return (_viewModel as FilePaneCloudViewModel).EnableAddToZipButton;
        }
        private void ExecuteClickAddtoZipMainButton(object obj)
        {
            (_viewModel as FilePaneCloudViewModel).ClickAddtoZipMainButtonExecuteAction();
        }
        public ModelCommand ClickAddtoZipDropButtonCommand
        {
            get
            {
                return _clickAddtoZipDropButtonCommand;
            }
        }

        /// <summary>
        /// The drop half is tied to EnableManageFilesButton instead, so its enabled state can
        /// differ from the main half.
        /// </summary>
        private bool CanExecuteClickAddtoZipDropButton(object arg)
        {
            return (_viewModel as FilePaneCloudViewModel).EnableManageFilesButton;
        }
        private void ExecuteClickAddtoZipDropButton(object obj)
        {
            (_viewModel as FilePaneCloudViewModel).ClickAddtoZipDropButtonExecuteAction();
        }

        public ModelCommand SelectedBarCheckboxCommand
        {
            get
            {
                return _selectedBarCheckboxCommand;
            }
        }

        private bool CanExecuteSelectedBarCheckbox(object arg)
        {
            return true;
        }

        /// <summary>
        /// Accepts either the check box itself or a DataResource wrapping it; any other parameter
        /// type does nothing.
        /// </summary>
        private void ExecuteSelectedBarCheckbox(object obj)
        {
            // When the box itself is clicked, WPF has already toggled IsChecked, so its current
            // value is the wanted state; an indeterminate (null) value is sent as false.
            if (obj is CheckBox)
            {
                // clicking on checkbox itself
                CheckBox cb = obj as CheckBox;
                (_viewModel as FilePaneCloudViewModel).SelectedBarCheckboxExecuteAction(cb.IsChecked.GetValueOrDefault());
            }
            else if(obj is DataResource)
            {
                // clicking on checkbox label
                CheckBox cb = (obj as DataResource).BindingTarget as CheckBox;
                // A click on the label leaves the box unchanged, so the opposite state is sent:
                // IsChecked false gives true, true gives false, and null gives false because null
                // == false is false.
                if (cb != null)
                {
                    (_viewModel as FilePaneCloudViewModel).SelectedBarCheckboxExecuteAction(cb.IsChecked == false);
                }
            }
        }

        //Navigate
        public ModelCommand NavigateListBoxLeftCommand
        {
            get
            {
                return _navigateListBoxLeftCommand;
            }
        }
        private bool CanExecuteNavigateListBoxLeft(object arg)
        {
            return true;
        }
        /// <summary>
        /// Left, Right and Enter on the breadcrumb list each forward without a parameter, so the
        /// view model must already know which entry has focus.
        /// </summary>
        private void ExecuteNavigateListBoxLeft(object obj)
        {
            (_viewModel as FilePaneCloudViewModel).NavigateListBoxLeftExecuteAction();
        }

        public ModelCommand NavigateListBoxRightCommand
        {
            get
            {
                return _navigateListBoxRightCommand;
            }
        }
        private bool CanExecuteClickNavigateListBoxRight(object arg)
        {
            return true;
        }
        private void ExecuteNavigateListBoxRight(object obj)
        {
            (_viewModel as FilePaneCloudViewModel).NavigateListBoxRightExecuteAction();
        }

        public ModelCommand NavigateListBoxEnterCommand
        {
            get
            {
                return _navigateListBoxEnterCommand;
            }
        }

        private bool CanExecuteClickNavigateListBoxEnter(object arg)
        {
            return true;

        }
        private void ExecuteNavigateListBoxEnter(object obj)
        {
            (_viewModel as FilePaneCloudViewModel).NavigateListBoxEnterExecuteAction();
        }


        public ModelCommand ClickNavigateItemCommand
        {
            get
            {
                return _clickNavigateItemCommand;
            }
        }

        private bool CanExecuteClickNavigateItem(object arg)
        {
            return true;
        }

        /// <summary>
        /// Only a WpfNavigateEntry over WpfCloudFolder is forwarded; null or any other parameter is
        /// silently ignored.
        /// </summary>
        private void ExecuteClickNavigateItem(object obj)
        {
            WpfNavigateEntry item = obj as WpfNavigateEntry;
            if (item != null)
            {
                (_viewModel as FilePaneCloudViewModel).ClickNavigateItemExecuteAction(item);
            }
        }

        public ModelCommand UpOneLevelCommand
        {
            get
            {
                return _upOneLevelCommand;
            }
        }

        private bool CanExecuteUpOneLevel(object arg)
        {
            return true;
        }

        /// <summary>
        /// Runs the same BackExecuteAction as ExecuteClickBack, so up-one-level and the back button
        /// behave identically.
        /// </summary>
        private void ExecuteUpOneLevel(object obj)
        {
            (_viewModel as FilePaneCloudViewModel).BackExecuteAction();
        }

        public ModelCommand MapAsDriveCommand
        {
            get
            {
                return _mapAsDriveCommand;
            }
        }

        private bool CanExecuteMapAsDrive(object arg)
        {
            return true;
        }

        /// <summary>
        /// Forwards with no parameter; which folder gets mapped is chosen in the view model.
        /// </summary>
        private void ExecuteMapAsDrive(object obj)
        {
            (_viewModel as FilePaneCloudViewModel).MapAsDriveExecuteAction();
        }

        public ModelCommand UnmapAsDriveCommand
        {
            get
            {
                return _unmapAsDriveCommand;
            }
        }

        private bool CanExecuteUnmapAsDrive(object arg)
        {
            return true;
        }

        /// <summary>
        /// Calls the context menu variant of the unmap action, not a name that mirrors
        /// MapAsDriveExecuteAction.
        /// </summary>
        private void ExecuteUnmapAsDrive(object obj)
        {
            (_viewModel as FilePaneCloudViewModel).ContextMenuUnmapAsDriveExecuteAction();
        }

        public ModelCommand InvertSelectCommand
        {
            get
            {
                return _invertSelectCommand;
            }
        }
        private bool CanExecuteInvertSelect(object arg)
        {
            return true;
        }
        /// <summary>
        /// Invert and select all take no parameter and are always enabled, even when the list is
        /// empty.
        /// </summary>
        private void ExecuteInvertSelect(object obj)
        {
            (_viewModel as FilePaneCloudViewModel).InvertSelectExecuteAction();
        }

        public ModelCommand SelectAllCommand
        {
            get
            {
                return _selectAllCommand;
            }
        }
        private bool CanExecuteSelectAll(object arg)
        {
            return true;
        }
        private void ExecuteSelectAll(object obj)
        {
            (_viewModel as FilePaneCloudViewModel).SelectAllExecuteAction();
        }

        public ModelCommand ScheduleDeleteCommand
        {
            get
            {
                return _scheduleDeleteCommand;
            }
        }
        private bool CanExecuteScheduleDelete(object arg)
        {
            return true;
        }
        /// <summary>
        /// Forwards to ScheduleDeletionExecuteAction; the guard here always allows it.
        /// </summary>
        private void ExecuteScheduleDelete(object obj)
        {
            (_viewModel as FilePaneCloudViewModel).ScheduleDeletionExecuteAction();
        }

        public ModelCommand FilesListBoxTabCommand
        {
            get
            {
                return _filesListBoxTabCommand;
            }
        }

        private bool CanExecuteFilesListBoxTab(Object arg)
        {
            return true;
        }

        /// <summary>
        /// Tab in the file list is always enabled and forwards with no parameter.
        /// </summary>
        private void ExecuteFilesListBoxTab(Object parameter)
        {
            (_viewModel as FilePaneCloudViewModel).FilesListBoxTabExecuteAction();
        }

        public ModelCommand FilesListBoxEnterCommand
        {
            get
            {
                return _filesListBoxEnterCommand;
            }
        }
        /// <summary>
        /// Unlike Tab, Enter is enabled only while the view model's
        /// FilesListBoxEnterCanExecuteAction returns true.
        /// </summary>
        private bool CanExecuteFilesListBoxEnter(Object arg)
        {
            return (_viewModel as FilePaneCloudViewModel).FilesListBoxEnterCanExecuteAction();
        }

        private void ExecuteFilesListBoxEnter(Object parameter)
        {
            (_viewModel as FilePaneCloudViewModel).FilesListBoxEnterExecuteAction();
        }

        public ModelCommand DeleteCommand
        {
            get
            {
                return _deleteCommand;
            }
        }
        /// <summary>
        /// Delete in the list view is enabled only while the view model's list view delete check
        /// returns true.
        /// </summary>
        private bool CanExecuteDelete(object arg)
        {
            return (_viewModel as FilePaneCloudViewModel).CanExecuteDeleteActionWithListView();
        }
        private void ExecuteDelete(object obj)
        {
            (_viewModel as FilePaneCloudViewModel).DeleteExecuteActionWithListView();
        }

        public ModelCommand RemoveFromFrequentFoldersCommand
        {
            get
            {
                return _removeFromFrequentFoldersCommand;
            }
        }
        private bool CanExecuteRemoveFromFrequentFolders(object arg)
        {
            return true;
        }
        /// <summary>
        /// Always enabled; which entry gets removed is left to the view model.
        /// </summary>
        private void ExecuteRemoveFromFrequentFolders(object obj)
        {
            (_viewModel as FilePaneCloudViewModel).RemoveFromFrequentFoldersExecuteAction();
        }

        public ModelCommand PermanentlyDeleteCommand
        {
            get
            {
                return _permanentlyDeleteCommand;
            }
        }
        /// <summary>
        /// Unlike DeleteCommand this guard always returns true, so the view model action is reached
        /// whatever the selection is.
        /// </summary>
        private bool CanExecutePermanentlyDelete(object arg)
        {
            return true;
        }
        private void ExecutePermanentlyDelete(object obj)
        {
            (_viewModel as FilePaneCloudViewModel).PermanentlyDeleteExecuteActionWithListView();
        }

        public ModelCommand RenameCommand
        {
            get
            {
                return _renameCommand;
            }
        }
        /// <summary>
        /// Rename in the list view is enabled only while the view model's list view rename check
        /// returns true.
        /// </summary>
        private bool CanExecuteRename(object arg)
        {
            return (_viewModel as FilePaneCloudViewModel).CanExecuteRenameActionWithListView();
        }
        private void ExecuteRename(object obj)
        {
            (_viewModel as FilePaneCloudViewModel).RenameExecuteActionWithListView();
        }

        public ModelCommand AddToZipCommand
        {
            get
            {
                return _addToZipCommand;
            }
        }
        private bool CanExecuteAddToZip(object arg)
        {
            return true;
        }
        /// <summary>
        /// Always enabled and forwards with no parameter.
        /// </summary>
        private void ExecuteAddToZip(object obj)
        {
            (_viewModel as FilePaneCloudViewModel).AddToZipExecuteAction();
        }

        public ModelCommand ReplaceFilesWithZippedFilesCommand
        {
            get
            {
                return _replaceFilesWithZippedFilesCommand;
            }
        }
        private bool CanExecuteReplaceFilesWithZippedFiles(object arg)
        {
            return true;
        }
        /// <summary>
        /// The parameter is converted with Convert.ToBoolean: null gives false, "True" or "false"
        /// text is parsed ignoring case, and a nonzero number gives true; other text throws a
        /// FormatException.
        /// </summary>
        private void ExecuteReplaceFilesWithZippedFiles(object obj)
        {
            (_viewModel as FilePaneCloudViewModel).ReplaceFilesWithZippedFilesExecuteAction(Convert.ToBoolean(obj));
        }

        // Add Target to Zip
        public ModelCommand AddTargetToZipCommand
        {
            get
            {
                return _addTargetToZipCommand;
            }
        }
        private bool CanExecuteAddTargetToZip(object arg)
        {
            return true;
        }
        /// <summary>
        /// Always enabled; forwards with no parameter, so the target to add is chosen in the view
        /// model.
        /// </summary>
        private void ExecuteAddTargetToZip(object obj)
        {
            (_viewModel as FilePaneCloudViewModel).AddTargetToZipExecuteAction();
        }

        public ModelCommand PinToRootCommand
        {
            get
            {
                return _addPinToRootCommand;
            }
        }
        private bool CanExecutePinToRoot(object arg)
        {
            return true;
        }
        /// <summary>
        /// List view pin; the tree view has its own pin command that passes the clicked
        /// TreeViewItem.
        /// </summary>
        private void ExecutePinToRoot(object obj)
        {
            (_viewModel as FilePaneCloudViewModel).PinToRootExecuteAction();
        }

        public ModelCommand OpenCommand
        {
            get
            {
                return _openCommand;
            }
        }
        /// <summary>
        /// Enabled only while the view model's IsShowOpenMenuItem flag is true.
        /// </summary>
        private bool CanExecuteOpen(object arg)
        {
            return (_viewModel as FilePaneCloudViewModel).IsShowOpenMenuItem;
        }
        private void ExecuteOpen(object obj)
        {
            (_viewModel as FilePaneCloudViewModel).OpenExecuteAction();
        }

        public ModelCommand StopSharingCommand
        {
            get
            {
                return _stopSharingCommand;
            }
        }
        /// <summary>
        /// Both conditions are needed: the stop-sharing flag must be set and at least one item must
        /// be selected according to HasItemSelected.
        /// </summary>
        private bool CanExecuteStopShare(object arg)
        {
            return (_viewModel as FilePaneCloudViewModel).IShowStopSharingMenuItem && (_viewModel as FilePaneCloudViewModel).HasItemSelected;
        }
        /// <summary>
        /// Always passes null to StopShareExecuteAction; the command parameter is never used.
        /// </summary>
        private void ExecuteStopShare(object obj)
        {
            (_viewModel as FilePaneCloudViewModel).StopShareExecuteAction(null);
        }

        public ModelCommand OpenAsZipFileCommand
        {
            get
            {
                return _openAsZipFile;
            }
        }

        private bool CanExecuteOpenAsZipFile(object arg)
        {
            return true;
        }
        /// <summary>
        /// Always enabled and forwards with no parameter.
        /// </summary>
        private void ExecuteOpenAsZipFile(object obj)
        {
            (_viewModel as FilePaneCloudViewModel).OpenAsZipExecuteAction();
        }

        public ModelCommand EditTextBoxEscapeCommand
        {
            get
            {
                return _itemEditTextBoxEscapeCommand;
            }
        }
        private bool CanExecuteEditTextBoxEscape(Object parameter)
        {
            return true;
        }
        /// <summary>
        /// Needs a DataResource whose BindingTarget is the editing TextBox; a missing wrapper or a
        /// non-TextBox target does nothing.
        /// </summary>
        private void ExecuteEditTextBoxEscape(Object parameter)
        {
            DataResource dataResource = parameter as DataResource;
            if (dataResource != null)
            {
                TextBox txtBox = dataResource.BindingTarget as TextBox;
                if (txtBox != null)
                {
                    (_viewModel as FilePaneCloudViewModel).EditTextBoxEscapeExecuteAction(txtBox);
                }
            }
        }

        public ModelCommand EditTextBoxReturnCommand
        {
            get
            {
                return _itemEditTextBoxReturnCommand;
            }
        }
        private bool CanExecuteEditTextBoxReturn(Object parameter)
        {
            return true;
        }
        /// <summary>
        /// Needs a DataResource; its BindingTarget decides which overload runs, a list entry or a
        /// tree entry.
        /// </summary>
        private void ExecuteEditTextBoxReturn(Object parameter)
        {
            DataResource dataResource = parameter as DataResource;
            if (dataResource != null)
            {
                // The type test chooses the overload at compile time: a WpfCloudEntry goes to the
                // list entry overload and everything else is tried as a WpfTreeEntry.
                if (dataResource.BindingTarget is WpfCloudEntry)
                {
                    WpfCloudEntry item = dataResource.BindingTarget as WpfCloudEntry;
                    if (item != null)
                    {
                        (_viewModel as FilePaneCloudViewModel).EditTextBoxReturnExecuteAction(item);
                    }
                }
                else
                {
                    // A target that is neither a WpfCloudEntry nor a WpfTreeEntry casts to null
                    // here, so nothing is forwarded.
                    WpfTreeEntry item = dataResource.BindingTarget as WpfTreeEntry;
                    if (item != null)
                    {
                        (_viewModel as FilePaneCloudViewModel).EditTextBoxReturnExecuteAction(item);
                    }
                }
            }
        }

        public ModelCommand ClickBackCommand
        {
            get
            {
                return _clickBackCommand;
            }
        }
        private bool CanExecuteClickBack(object arg)
        {
            return true;
        }
        /// <summary>
        /// Same view model action as ExecuteUpOneLevel.
        /// </summary>
        private void ExecuteClickBack(object obj)
        {
            (_viewModel as FilePaneCloudViewModel).BackExecuteAction();
        }

        public ModelCommand BackFilePaneRootViewCommand
        {
            get
            {
                return _backFilePaneRootViewCommand;
            }
        }
        private bool CanExecuteBackFilePaneRootView(object arg)
        {
            return true;
        }
        /// <summary>
        /// Always enabled; forwards without a parameter to BackFilePaneRootViewAction.
        /// </summary>
        private void ExecuteBackFilePaneRootView(object obj)
        {
            (_viewModel as FilePaneCloudViewModel).BackFilePaneRootViewAction();
        }

        public ModelCommand RefreshCommand
        {
            get
            {
                return _refreshCommand;
            }
        }
        private bool CanExecuteRefresh(object arg)
        {
            return true;
        }
        /// <summary>
        /// Always enabled and forwards with no parameter.
        /// </summary>
        private void ExecuteRefresh(object obj)
        {
            (_viewModel as FilePaneCloudViewModel).RefreshExecuteAction();
        }

        public ModelCommand UndoCommand
        {
            get
            {
                return _undoCommand;
            }
        }
        /// <summary>
        /// Undo and redo are each enabled only while the view model's matching check returns true.
        /// </summary>
        private bool CanExecuteUndo(object arg)
        {
            return (_viewModel as FilePaneCloudViewModel).CanExecuteUndoAction();
        }
        private void ExecuteUndo(object obj)
        {
            (_viewModel as FilePaneCloudViewModel).UndoExecuteAction();
        }

        public ModelCommand RedoCommand
        {
            get
            {
                return _redoCommand;
            }
        }
        private bool CanExecuteRedo(object arg)
        {
            return (_viewModel as FilePaneCloudViewModel).CanExecuteRedoAction();
        }
        private void ExecuteRedo(object obj)
        {
            (_viewModel as FilePaneCloudViewModel).RedoExecuteAction();
        }

        public ModelCommand ZipAndShareCommand
        {
            get
            {
                return _zipAndShareCommand;
            }
        }
        /// <summary>
        /// Enabled only while the view model's IsShowZipAndShareMenuItem flag is true.
        /// </summary>
        private bool CanExecuteZipAndShare(object arg)
        {
            return (_viewModel as FilePaneCloudViewModel).IsShowZipAndShareMenuItem;
        }
        private void ExecuteZipAndShare(object obj)
        {
            (_viewModel as FilePaneCloudViewModel).ZipAndShareExecuteAction();
        }

        public ModelCommand ShareCloudLinkToEmailCommand
        {
            get
            {
                return _shareCloudLinkToEmailCommand;
            }
        }
        /// <summary>
        /// Enabled only while IsShowShareCloudLinkToEmailMenuItem is true; the IM, SM and WC
        /// commands below follow the same pattern with their own flags.
        /// </summary>
        private bool CanExecuteShareCloudLinkToEmail(object arg)
        {
            return (_viewModel as FilePaneCloudViewModel).IsShowShareCloudLinkToEmailMenuItem;
        }
        private void ExecuteShareCloudLinkToEmail(object obj)
        {
            (_viewModel as FilePaneCloudViewModel).ShareCloudLinkToEmailExecuteAction();
        }

        public ModelCommand ShareCloudLinkToIMCommand
        {
            get
            {
                return _shareCloudLinkToIMCommand;
            }
        }
        private bool CanExecuteShareCloudLinkToIM(object arg)
        {
            return (_viewModel as FilePaneCloudViewModel).IsShowShareCloudLinkToIMMenuItem;
        }
        private void ExecuteShareCloudLinkToIM(object obj)
        {
            (_viewModel as FilePaneCloudViewModel).ShareCloudLinkToIMExecuteAction();
        }

        public ModelCommand ShareCloudLinkToSMCommand
        {
            get
            {
                return _shareCloudLinkToSMCommand;
            }
        }
        private bool CanExecuteShareCloudLinkToSM(object arg)
        {
            return (_viewModel as FilePaneCloudViewModel).IsShowShareCloudLinkToSMMenuItem;
        }
        private void ExecuteShareCloudLinkToSM(object obj)
        {
            (_viewModel as FilePaneCloudViewModel).ShareCloudLinkToSMExecuteAction();
        }

        public ModelCommand ShareCloudLinkToWCCommand
        {
            get
            {
                return _shareCloudLinkToWCCommand;
            }
        }
        private bool CanExecuteShareCloudLinkToWC(object arg)
        {
            return (_viewModel as FilePaneCloudViewModel).IsShowShareCloudLinkToWCMenuItem;
        }
        private void ExecuteShareCloudLinkToWC(object obj)
        {
            (_viewModel as FilePaneCloudViewModel).ShareCloudLinkToWCExecuteAction();
        }

        public ModelCommand ShareCloudLinkToClipboardCommand
        {
            get
            {
                return _shareCloudLinkToClipboardCommand;
            }
        }
        /// <summary>
        /// The one share link command whose guard always returns true, not a view model flag.
        /// </summary>
        private bool CanExecuteShareCloudLinkToClipboard(object arg)
        {
            return true;
        }
        private void ExecuteShareCloudLinkToClipboard(object obj)
        {
            (_viewModel as FilePaneCloudViewModel).ShareCloudLinkToClipboardExecuteAction();
        }

        public ModelCommand CopyMoveToCommand
        {
            get
            {
                return _copyMoveToCommand;
            }
        }
        /// <summary>
        /// Enabled only while the view model's CanExecuteMoveCopyAction returns true.
        /// </summary>
        private bool CanExecuteCopyMoveTo(object arg)
        {
            return (_viewModel as FilePaneCloudViewModel).CanExecuteMoveCopyAction();
        }
        /// <summary>
        /// Always passes SavePickerAction.CopyTo; the command parameter is ignored, so this command
        /// never asks for a move.
        /// </summary>
        private void ExecuteCopyMoveTo(object obj)
        {
            (_viewModel as FilePaneCloudViewModel).MoveCopyToExecuteAction(SavePickerAction.CopyTo);
        }

        public ModelCommand EditFileCommand
        {
            get
            {
                return _editCommand;
            }
        }
        private bool CanExecuteEdit(object arg)
        {
            return true;
        }
        /// <summary>
        /// Needs the clicked WpfCloudEntry as the parameter; null or any other type does nothing.
        /// </summary>
        private void ExecuteEdit(object obj)
        {
            WpfCloudEntry file = obj as WpfCloudEntry;
            if (file != null)
            {
                (_viewModel as FilePaneCloudViewModel).EditExecuteAction(file);
            }
        }

        public ModelCommand PrintFileCommand
        {
            get
            {
                return _printCommand;
            }
        }
        private bool CanExecutePrint(object arg)
        {
            return true;
        }
        /// <summary>
        /// Same rule as ExecuteEdit: only a WpfCloudEntry parameter is forwarded to
        /// PrintExecuteAction.
        /// </summary>
        private void ExecutePrint(object obj)
        {
            WpfCloudEntry file = obj as WpfCloudEntry;
            if (file != null)
            {
                (_viewModel as FilePaneCloudViewModel).PrintExecuteAction(file);
            }
        }

        // "Sort by"
        public ModelCommand SortByNameCommand
        {
            get
            {
                return _sortByNameCommand;
            }
        }
        private bool CanExecuteSortByName(object arg)
        {
            return true;
        }
        /// <summary>
        /// The four sort key commands each forward with no parameter and are always enabled.
        /// </summary>
        private void ExecuteSortByName(object obj)
        {
            (_viewModel as FilePaneCloudViewModel).SortByNameExecuteAction();
        }

        public ModelCommand SortByDateModifiedCommand
        {
            get
            {
                return _sortByDateModifiedCommand;
            }
        }
        private bool CanExecuteSortByDateModified(object arg)
        {
            return true;
        }
        private void ExecuteSortByDateModified(object obj)
        {
            (_viewModel as FilePaneCloudViewModel).SortByDateModifiedExecuteAction();
        }

        public ModelCommand SortByTypeCommand
        {
            get
            {
                return _sortByTypeCommand;
            }
        }
        private bool CanExecuteSortByType(object arg)
        {
            return true;
        }
        private void ExecuteSortByType(object obj)
        {
            (_viewModel as FilePaneCloudViewModel).SortByTypeExecuteAction();
        }

        public ModelCommand SortBySizeCommand
        {
            get
            {
                return _sortBySizeCommand;
            }
        }
        private bool CanExecuteSortBySize(object arg)
        {
            return true;
        }
        private void ExecuteSortBySize(object obj)
        {
            (_viewModel as FilePaneCloudViewModel).SortBySizeExecuteAction();
        }

        public ModelCommand SortByAscendingCommand
        {
            get
            {
                return _sortByAscendingCommand;
            }
        }
        private bool CanExecuteSortByAscending(object arg)
        {
            return true;
        }
        /// <summary>
        /// Ascending and descending are separate commands from the sort keys, so changing the
        /// direction does not change the key.
        /// </summary>
        private void ExecuteSortByAscending(object obj)
        {
            (_viewModel as FilePaneCloudViewModel).SortByAscendingExecuteAction();
        }

        public ModelCommand SortByDescendingCommand
        {
            get
            {
                return _sortByDescendingCommand;
            }
        }
        private bool CanExecuteSortByDescending(object arg)
        {
            return true;
        }
        private void ExecuteSortByDescending(object obj)
        {
            (_viewModel as FilePaneCloudViewModel).SortByDescendingExecuteAction();
        }

        public ModelCommand SelectByNameCommand
        {
            get
            {
                return _selectByNameCommand;
            }
        }
        private bool CanExecuteSelectByName(object arg)
        {
            return true;
        }
        /// <summary>
        /// Needs the FilePaneCloudView itself as the parameter so its filesSortListBox can be
        /// handed over; any other parameter does nothing.
        /// </summary>
        private void ExecuteSelectByName(object obj)
        {
            FilePaneCloudView fpcv = obj as FilePaneCloudView;
            if (fpcv != null)
            {
                (_viewModel as FilePaneCloudViewModel).SelectByNameExecuteAction(fpcv.filesSortListBox);
            }
        }

        #region Pane CTX Menu
        public ModelCommand NewFolderCommand
        {
            get
            {
                return _newFolderCommand;
            }
        }
        private bool CanExecuteNewFolder(object arg)
        {
            return true;
        }
        /// <summary>
        /// A FilePaneCloudView parameter creates the folder via its file list box; a TreeViewItem
        /// is passed on unchanged to the tree view action; anything else does nothing.
        /// </summary>
        private void ExecuteNewFolder(object obj)
        {
            FilePaneCloudView fpcv = obj as FilePaneCloudView;
            if (fpcv != null)
            {
                (_viewModel as FilePaneCloudViewModel).NewFolderExecuteAction(fpcv.filesSortListBox);
            }
            else if (obj is TreeViewItem)
            {
                (_viewModel as FilePaneCloudViewModel).TreeViewNewFolderExecuteAction(obj);
            }
        }

        public ModelCommand OpenWithCommand
        {
            get
            {
                return _openWithCommand;
            }
        }
        private bool CanExecuteOpenWith(object arg)
        {
            return true;
        }
        /// <summary>
        /// The parameter is turned into text with ToString before forwarding, so it must not be
        /// null.
        /// </summary>
        private void ExecuteOpenWith(object obj)
        {
            (_viewModel as FilePaneCloudViewModel).OpenWithExecuteAction(obj.ToString());
        }
        #endregion

        #region TreeView CTX Menu
        public ModelCommand PropertiesCommand
        {
            get
            {
                return _propertiesCommand;
            }
        }
        private bool CanExecuteProperties(object arg)
        {
            return true;
        }
        /// <summary>
        /// Three cases: a parameter that is not a TreeViewItem calls the action with a null folder;
        /// a TreeViewItem without a WpfTreeEntry DataContext returns without any call; otherwise
        /// the entry's inner folder is passed.
        /// </summary>
        private void ExecuteProperties(object obj)
        {
            WpfCloudFolder folder = null;
            if (!(obj is TreeViewItem))
            {
                (_viewModel as FilePaneCloudViewModel).PropertiesExecuteAction(folder);
                return;
            }
            WpfTreeEntry item = (obj as TreeViewItem).DataContext as WpfTreeEntry;
            if(item == null)
            {
                return;
            }
            // InnerUIObject that is not a WpfCloudFolder casts to null, and that null is still
            // forwarded. Example: a tree entry wrapping a non-folder object reaches
            // PropertiesExecuteAction with null.
            folder = item.InnerUIObject as WpfCloudFolder;
            (_viewModel as FilePaneCloudViewModel).PropertiesExecuteAction(folder);
        }

        #endregion

        #region File Transformation
        public ModelCommand ConvertToPDFCommand
        {
            get
            {
                return _convertToPDFCommand;
            }
        }
        /// <summary>
        /// Each transformation is enabled only while its own IsShow...MenuItem flag on the view
        /// model is true.
        /// </summary>
        private bool CanExecuteConvertToPDF(Object param)
        {
            return (_viewModel as FilePaneCloudViewModel).IsShowConvertToPDFMenuItem;
        }
        /// <summary>
        /// Passes ConvertToPDF; the next three handlers differ only in the FilePaneTransformAction
        /// value they pass.
        /// </summary>
        private void ExecuteConvertToPDF(Object param)
        {
            (_viewModel as FilePaneCloudViewModel).FilePaneTransform(FilePaneTransformAction.ConvertToPDF);
        }

        public ModelCommand ResizePhotosCommand
        {
            get
            {
                return _resizePhotosCommand;
            }
        }
        private bool CanExecuteResizePhotos(Object param)
        {
            return (_viewModel as FilePaneCloudViewModel).IsShowResizePhotosMenuItem;
        }
        private void ExecuteResizePhotos(Object param)
        {
            (_viewModel as FilePaneCloudViewModel).FilePaneTransform(FilePaneTransformAction.ResizePhotos);
        }

        public ModelCommand RemovePersonalDataCommand
        {
            get
            {
                return _removePersonalDataCommand;
            }
        }
        private bool CanExecuteRemovePersonalData(Object param)
        {
            return (_viewModel as FilePaneCloudViewModel).IsShowRemovePersonalDataMenuItem;
        }
        private void ExecuteRemovePersonalData(Object param)
        {
            (_viewModel as FilePaneCloudViewModel).FilePaneTransform(FilePaneTransformAction.RemovePersonalData);
        }

        public ModelCommand ConvertPhotosCommand
        {
            get
            {
                return _convertPhotosCommand;
            }
        }
        private bool CanExecuteConvertPhotos(Object param)
        {
            return (_viewModel as FilePaneCloudViewModel).IsShowConvertPhotosMenuItem;
        }
        private void ExecuteConvertPhotos(Object param)
        {
            (_viewModel as FilePaneCloudViewModel).FilePaneTransform(FilePaneTransformAction.ConvertPhotos);
        }
        #endregion

        public ModelCommand MoreOptionsCommand
        {
            get
            {
                return _moreOptionsCommand;
            }
        }

        private bool CanExecuteMoreOptions(Object param)
        {
            return true;
        }
        /// <summary>
        /// Always enabled and forwards with no parameter.
        /// </summary>
        private void ExecuteMoreOptions(Object param)
        {
            (_viewModel as FilePaneCloudViewModel).MoreOptionsExecuteAction();
        }
        public ModelCommand TreeviewPermanentlyDeleteCommand
        {
            get
            {
                return _treeviewPermanentlyDeleteCommand;
            }
        }
        private bool CanExecuteTreeViewPermanentlyDelete(object arg)
        {
            return true;
        }
        /// <summary>
        /// A parameter that is not a TreeViewItem becomes null and is still forwarded to the view
        /// model.
        /// </summary>
        private void ExecuteTreeViewPermanentlyDelete(object obj)
        {
            TreeViewItem item = obj as TreeViewItem;
            (_viewModel as FilePaneCloudViewModel).PermanentlyDeleteExecuteActionWithTreeView(item);
        }

        public ModelCommand TreeviewDeleteCommand
        {
            get
            {
                return _treeviewDeleteCommand;
            }
        }
        /// <summary>
        /// The guard receives the same TreeViewItem the handler will, or null when the parameter
        /// has another type.
        /// </summary>
        private bool CanExecuteTreeViewDelete(object arg)
        {
            return (_viewModel as FilePaneCloudViewModel).CanExecuteDeleteActionWithTreeView(arg as TreeViewItem);
        }
        private void ExecuteTreeViewDelete(object obj)
        {
            TreeViewItem item = obj as TreeViewItem;
            (_viewModel as FilePaneCloudViewModel).DeleteExecuteActionWithTreeView(item);
        }

        public ModelCommand TreeviewRenameCommand
        {
            get
            {
                return _treeviewRenameCommand;
            }
        }
        /// <summary>
        /// Rename in the tree is enabled only while the view model's tree view check accepts the
        /// given item.
        /// </summary>
        private bool CanExecuteTreeViewRename(object arg)
        {
            return (_viewModel as FilePaneCloudViewModel).CanExecuteRenameActionWithTreeView(arg as TreeViewItem);
        }
        private void ExecuteTreeViewRename(object obj)
        {
            TreeViewItem item = obj as TreeViewItem;
            (_viewModel as FilePaneCloudViewModel).RenameExecuteActionWithTreeView(item);
        }

        public ModelCommand TreeViewEnterCommand
        {
            get
            {
                return _treeviewEnterCommand;
            }
        }

        private bool CanExecuteTreeViewEnter(object arg)
        {
            return true;
        }
        /// <summary>
        /// Like the other tree handlers, a non-TreeViewItem parameter reaches the view model as
        /// null.
        /// </summary>
        private void ExecuteTreeViewEnter(object obj)
        {
            TreeViewItem item = obj as TreeViewItem;
            (_viewModel as FilePaneCloudViewModel).EnterExecuteActionWithTreeView(item);
        }

        public ModelCommand TreeViewPinToRootCommand
        {
            get
            {
                return _treeviewAddPinToRootCommand;
            }
        }
        private bool CanExecuteTreeViewPinToRoot(object arg)
        {
            return true;
        }
        /// <summary>
        /// Always enabled; the item is cast to TreeViewItem inline, so another type arrives as
        /// null.
        /// </summary>
        private void ExecuteTreeViewPinToRoot(object item)
        {
            (_viewModel as FilePaneCloudViewModel).PinToRootExecuteActionWithTreeView(item as TreeViewItem);
        }
        #endregion
    }
}
