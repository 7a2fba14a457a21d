/*
 * Turns the file pane's user actions into ModelCommand objects that WPF elements can bind to:
 * sorting, view modes, navigation, selection, delete and rename, zip, cloud-link sharing, photo
 * and PDF transforms, and tree-view folder operations. The constructor builds every command once,
 * pairing an Execute handler with a CanExecute predicate, and each public property only hands back
 * that instance. Every handler casts the base class's _viewModel to FilePaneCloudViewModel and
 * forwards the call, so the pane's state lives in that view model and not here. Several handlers
 * first unpack the binding parameter (a Button pair, CheckBox, DataResource, TreeViewItem, entry
 * or the view itself) and do nothing when it has another type. The alias names the navigate entry
 * closed over WpfCloudFolder, the type the breadcrumb click handler expects.
 */
using WpfNavigateEntry = CloudStoragePicker.WpfNavigateEntry<CloudStoragePicker.V220.WPFUI.Model.WpfCloudFolder>;
namespace CloudStoragePicker.V220.WPFUI.Commands
{
    using CloudStoragePicker.V220.WPFUI.Commands;
    using CloudStoragePicker.V220.WPFUI.Model;
    using CloudStoragePicker.V220.WPFUI.View;
    using CloudStoragePicker.V220.WPFUI.ViewModel;
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Thin command layer with no state of its own beyond the command instances. It assumes the
    /// view model passed to the base constructor is a FilePaneCloudViewModel: each handler uses an
    /// "as" cast and calls through the result without a null check, so any other view model type
    /// makes every Execute and most CanExecute calls throw NullReferenceException.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class FilePaneCloudViewCommandModel : CommandModelBase
    {
        /// <summary>
        /// One field per command, filled once in the constructor and never reassigned, so a binding
        /// that reads a property early or late always gets the same object.
        /// </summary>
        private ModelCommand _expandPaneCommand;
        private ModelCommand _clickNavigateItemCommand;
        private ModelCommand _navigateListBoxEnterCommand;
        private ModelCommand _navigateListBoxLeftCommand;
        private ModelCommand _navigateListBoxRightCommand;
        private ModelCommand _sortByNameCommand;
        private ModelCommand _sortByDateModifiedCommand;
        private ModelCommand _sortByTypeCommand;
        private ModelCommand _sortBySizeCommand;
        private ModelCommand _sortByAscendingCommand;
        private ModelCommand _sortByDescendingCommand;
        private ModelCommand _viewByTallRowsCommand;
        private ModelCommand _viewByTableCommand;
        private ModelCommand _viewByIconCommand;
        private ModelCommand _clickBackCommand;
        private ModelCommand _itemEditTextBoxReturnCommand;
        private ModelCommand _itemEditTextBoxEscapeCommand;
        private ModelCommand _openCommand;
        private ModelCommand _stopSharingCommand;
        private ModelCommand _openAsZipFile;
        private ModelCommand _addToZipCommand;
        private ModelCommand _replaceFilesWithZippedFilesCommand;
        private ModelCommand _addTargetToZipCommand;
        private ModelCommand _addPinToRootCommand;
        private ModelCommand _renameCommand;
        private ModelCommand _permanentlyDeleteCommand;
        private ModelCommand _deleteCommand;
        private ModelCommand _removeFromFrequentFoldersCommand;
        private ModelCommand _filesListBoxEnterCommand;
        private ModelCommand _filesListBoxTabCommand;
        private ModelCommand _selectAllCommand;
        private ModelCommand _invertSelectCommand;
        private ModelCommand _upOneLevelCommand;
        private ModelCommand _mapAsDriveCommand;
        private ModelCommand _unmapAsDriveCommand;
        private ModelCommand _propertiesCommand;
        private ModelCommand _refreshCommand;
        private ModelCommand _selectByNameCommand;
        private ModelCommand _newFolderCommand;
        private ModelCommand _openWithCommand;
        private ModelCommand _editCommand;
        private ModelCommand _printCommand;
        private ModelCommand _zipAndShareCommand;
        private ModelCommand _copyMoveToCommand;
        private ModelCommand _undoCommand;
        private ModelCommand _redoCommand;
        private ModelCommand _cancelListCommand;
        private ModelCommand _shareCloudLinkToEmailCommand;
        private ModelCommand _shareCloudLinkToIMCommand;
        private ModelCommand _shareCloudLinkToSMCommand;
        private ModelCommand _shareCloudLinkToClipboardCommand;
        private ModelCommand _selectedBarCheckboxCommand;
        private ModelCommand _clickAddtoZipMainButtonCommand;
        private ModelCommand _clickAddtoZipDropButtonCommand;
        private ModelCommand _convertToPDFCommand;
        private ModelCommand _resizePhotosCommand;
        private ModelCommand _removePersonalDataCommand;
        private ModelCommand _convertPhotosCommand;
        private ModelCommand _moreOptionsCommand;
        private ModelCommand _treeviewRenameCommand;
        private ModelCommand _treeviewDeleteCommand;
        private ModelCommand _treeviewPermanentlyDeleteCommand;
        private ModelCommand _treeviewEnterCommand;
        private ModelCommand _treeviewAddPinToRootCommand;

        /// <summary>
        /// Creates all commands before any property can be read. Each ModelCommand gets the method
        /// group to run and the predicate that decides whether it may run; the properties below
        /// expose them for XAML binding by property name.
        /// </summary>
        public FilePaneCloudViewCommandModel(ViewModelBase viewModel)
            : base(viewModel)
        {
            // Order of construction does not matter: none of these calls touch the view model,
            // they only capture delegates, so the view model is first used when a command is
            // queried or executed.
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
            // The three navigate list-box commands are paired with predicates whose names start
            // with CanExecuteClick; the pairing is by delegate, so renaming a predicate means
            // updating this line as well.
            _clickNavigateItemCommand = new ModelCommand(ExecuteClickNavigateItem, CanExecuteClickNavigateItem);
            _navigateListBoxEnterCommand = new ModelCommand(ExecuteNavigateListBoxEnter, CanExecuteClickNavigateListBoxEnter);
            _navigateListBoxLeftCommand = new ModelCommand(ExecuteNavigateListBoxLeft, CanExecuteNavigateListBoxLeft);
            _navigateListBoxRightCommand = new ModelCommand(ExecuteNavigateListBoxRight, CanExecuteClickNavigateListBoxRight);
            _selectedBarCheckboxCommand = new ModelCommand(ExecuteSelectedBarCheckbox, CanExecuteSelectedBarCheckbox);
            _clickAddtoZipMainButtonCommand = new ModelCommand(ExecuteClickAddtoZipMainButton, CanExecuteClickAddtoZipMainButton);
            _clickAddtoZipDropButtonCommand = new ModelCommand(ExecuteClickAddtoZipDropButton, CanExecuteClickAddtoZipDropButton);
            _refreshCommand = new ModelCommand(ExecuteRefresh, CanExecuteRefresh);
            _selectByNameCommand = new ModelCommand(ExecuteSelectByName, CanExecuteSelectByName);
            _newFolderCommand = new ModelCommand(ExecuteNewFolder, CanExecuteNewFolder);
            _openWithCommand = new ModelCommand(ExecuteOpenWith, CanExecuteOpenWith);
            _editCommand = new ModelCommand(ExecuteEdit, CanExecuteEdit);
            _printCommand = new ModelCommand(ExecutePrint, CanExecutePrint);
            _zipAndShareCommand = new ModelCommand(ExecuteZipAndShare, CanExecuteZipAndShare);
            _copyMoveToCommand = new ModelCommand(ExecuteCopyMoveTo, CanExecuteCopyMoveTo);
            _undoCommand = new ModelCommand(ExecuteUndo, CanExecuteUndo);
            _redoCommand = new ModelCommand(ExecuteRedo, CanExecuteRedo);
            _cancelListCommand = new ModelCommand(ExecuteCancelList, CanExecuteCancelList);
            _shareCloudLinkToEmailCommand = new ModelCommand(ExecuteShareCloudLinkToEmail, CanExecuteShareCloudLinkToEmail);
            _shareCloudLinkToIMCommand = new ModelCommand(ExecuteShareCloudLinkToIM, CanExecuteShareCloudLinkToIM);
            _shareCloudLinkToSMCommand = new ModelCommand(ExecuteShareCloudLinkToSM, CanExecuteShareCloudLinkToSM);
            _shareCloudLinkToClipboardCommand = new ModelCommand(ExecuteShareCloudLinkToClipboard, CanExecuteShareCloudLinkToClipboard);
            _convertToPDFCommand = new ModelCommand(ExecuteConvertToPDF, CanExecuteConvertToPDF);
            _convertPhotosCommand = new ModelCommand(ExecuteConvertPhotos, CanExecuteConvertPhotos);
            _resizePhotosCommand = new ModelCommand(ExecuteResizePhotos, CanExecuteResizePhotos);
            _removePersonalDataCommand = new ModelCommand(ExecuteRemovePersonalData, CanExecuteRemovePersonalData);
            _moreOptionsCommand = new ModelCommand(ExecuteMoreOptions, CanExecuteMoreOptions);
            _treeviewRenameCommand = new ModelCommand(ExecuteTreeViewRename, CanExecuteTreeViewRename);
            _treeviewDeleteCommand = new ModelCommand(ExecuteTreeViewDelete, CanExecuteTreeViewDelete);
            _treeviewPermanentlyDeleteCommand = new ModelCommand(ExecuteTreeViewPermanentlyDelete, CanExecuteTreeViewPermanentlyDelete);
            _treeviewEnterCommand = new ModelCommand(ExecuteTreeViewEnter, CanExecuteTreeViewEnter);
            _treeviewAddPinToRootCommand = new ModelCommand(ExecuteTreeViewPinToRoot, CanExecuteTreeViewPinToRoot);
        }

        /// <summary>
        /// Bound to the action that cancels the list; its predicate is constant, so the command
        /// stays enabled regardless of pane state.
        /// </summary>
        public ModelCommand CancelListCommand
        {
            get
            {
                return _cancelListCommand;
            }
        }

        private bool CanExecuteCancelList(object arg)
        {
            return true;
        }

        /// <summary>
        /// Forwards with no parameter; whatever list is being cancelled is decided entirely inside
        /// the view model.
        /// </summary>
        private void ExecuteCancelList(object obj)
        {
            (this._viewModel as FilePaneCloudViewModel).CancelListExecuteAction();
        }

        /// <summary>
        /// Switches the file list to tall rows. The tall-row, table and icon commands form a group
        /// of three mutually exclusive view-mode actions, each forwarding to its own view model
        /// method.
        /// </summary>
        public ModelCommand ViewByTallRowsCommand
        {
            get
            {
                return _viewByTallRowsCommand;
            }
        }

        /// <summary>
        /// Execute handler for ViewByIconCommand, which is exposed further down; the handlers for
        /// the view-mode commands are interleaved with other properties, so match them by the
        /// constructor, not by position.
        /// </summary>
        private void ExecuteViewByIcon(object obj)
        {
            (this._viewModel as FilePaneCloudViewModel).ViewByIconExcuteAction();
        }

        private bool CanExecuteViewByIcon(object arg)
        {
            return true;
        }

        /// <summary>
        /// Table layout for the file list; always enabled and takes no parameter.
        /// </summary>
        public ModelCommand ViewByTableCommand
        {
            get
            {
                return _viewByTableCommand;
            }
        }

        private void ExecuteViewByTable(object obj)
        {
            (this._viewModel as FilePaneCloudViewModel).ViewByTableExcuteAction();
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

        private bool CanExecuteViewByTallRows(object arg)
        {
            return true;
        }

        private void ExecuteViewByTallRows(object obj)
        {
            (this._viewModel as FilePaneCloudViewModel).ViewByTallRowsExcuteAction();
        }

        /// <summary>
        /// Expects a two-element parameter holding two Buttons; the binding must supply them in the
        /// order the view model's ExpandPaneExecuteAction takes them.
        /// </summary>
        public ModelCommand ExpandPaneCommand
        {
            get
            {
                return _expandPaneCommand;
            }
        }

        /// <summary>
        /// Always enabled; validity of the parameter is checked in the Execute handler instead.
        /// </summary>
        private bool CanExecuteExpandPane(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Unpacks the parameter and only forwards when it has exactly the expected shape; any
        /// mismatch is ignored silently rather than reported.
        /// </summary>
        private void ExecuteExpandPane(object parameter)
        {
            // Direct cast, not "as": the parameter must be an object array, and a null or
            // non-array parameter throws here before any check runs.
            object[] objectArrays = (object[])parameter;
            // Example: an array of 3 elements, or of 1, skips the call entirely; only a length of
            // 2 goes on to the type checks.
            if ((int)objectArrays.Length == 2)
            {
                Button item = objectArrays[0] as Button;
                Button button = objectArrays[1] as Button;
                // Both slots must be Buttons; if either is some other control or null, nothing is
                // forwarded.
                if (item != null && button != null)
                {
                    (this._viewModel as FilePaneCloudViewModel).ExpandPaneExecuteAction(item, button);
                }
            }
        }

        /// <summary>
        /// Main part of a split Add-to-Zip button. It shares its enable flag with the drop-down
        /// part, so both halves turn on and off together.
        /// </summary>
        public ModelCommand ClickAddtoZipMainButtonCommand
        {
            get
            {
                return _clickAddtoZipMainButtonCommand;
            }
        }

        /// <summary>
        /// Reads EnableAddToZipButton from the view model each time the command is queried, so the
        /// button's enabled state follows that property.
        /// </summary>
        private bool CanExecuteClickAddtoZipMainButton(object arg)
        {
            return (this._viewModel as FilePaneCloudViewModel).EnableAddToZipButton;
        }

        private void ExecuteClickAddtoZipMainButton(object obj)
        {
            (this._viewModel as FilePaneCloudViewModel).ClickAddtoZipMainButtonExecuteAction();
        }

        /// <summary>
        /// Drop-down half of the split Add-to-Zip button; runs a different view model action from
        /// the main half but has the same guard.
        /// </summary>
        public ModelCommand ClickAddtoZipDropButtonCommand
        {
            get
            {
                return _clickAddtoZipDropButtonCommand;
            }
        }

        /// <summary>
        /// Same guard as the main button: EnableAddToZipButton on the view model.
        /// </summary>
        private bool CanExecuteClickAddtoZipDropButton(object arg)
        {
            return (this._viewModel as FilePaneCloudViewModel).EnableAddToZipButton;
        }

        private void ExecuteClickAddtoZipDropButton(object obj)
        {
            (this._viewModel as FilePaneCloudViewModel).ClickAddtoZipDropButtonExecuteAction();
        }

        /// <summary>
        /// Handles the select-all checkbox in the selection bar; accepts either the CheckBox itself
        /// or a DataResource wrapping it, and the two forms pass different values.
        /// </summary>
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
        /// The two parameter forms compute the flag differently, so which form the XAML sends
        /// changes what the view model receives for the same checkbox state.
        /// </summary>
        private void ExecuteSelectedBarCheckbox(object obj)
        {
            CheckBox item;
            bool? isChecked;
            // CheckBox form: passes the checkbox's current state, with an indeterminate (null)
            // state treated as false. Checked gives true, unchecked gives false.
            if (obj is CheckBox)
            {
                item = obj as CheckBox;
                FilePaneCloudViewModel filePaneCloudViewModel = this._viewModel as FilePaneCloudViewModel;
                isChecked = item.IsChecked;
                // GetValueOrDefault turns null into false, so only a definite true selects.
                filePaneCloudViewModel.SelectedBarCheckboxExecuteAction(isChecked.GetValueOrDefault());
            }
            else if (obj is DataResource)
            {
                // DataResource form: the wrapped target must be a CheckBox, otherwise nothing
                // happens.
                CheckBox bindingTarget = (obj as DataResource).BindingTarget as CheckBox;
                if (bindingTarget != null)
                {
                    FilePaneCloudViewModel filePaneCloudViewModel1 = this._viewModel as FilePaneCloudViewModel;
                    isChecked = bindingTarget.IsChecked;
                    bool flag = false;
                    // Passes true only when IsChecked is exactly false. Traced: false gives (false
                    // == false) & true = true; true gives (true == false) & true = false; null
                    // gives (false == false) & false = false. The "&" is a plain boolean AND of
                    // the two parts.
                    filePaneCloudViewModel1.SelectedBarCheckboxExecuteAction(isChecked.GetValueOrDefault() == flag & isChecked.HasValue);
                }
            }
        }

        /// <summary>
        /// Left-arrow key in the navigation list box; always enabled and parameterless, with the
        /// movement logic in the view model.
        /// </summary>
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

        private void ExecuteNavigateListBoxLeft(object obj)
        {
            (this._viewModel as FilePaneCloudViewModel).NavigateListBoxLeftExecuteAction();
        }

        /// <summary>
        /// Right-arrow counterpart of NavigateListBoxLeftCommand, forwarding to the view model's
        /// right action.
        /// </summary>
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
            (this._viewModel as FilePaneCloudViewModel).NavigateListBoxRightExecuteAction();
        }

        /// <summary>
        /// Enter key in the navigation list box; the view model decides which entry is acted on.
        /// </summary>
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
            (this._viewModel as FilePaneCloudViewModel).NavigateListBoxEnterExecuteAction();
        }

        /// <summary>
        /// Click on a breadcrumb or navigation entry; the entry itself must be the command
        /// parameter.
        /// </summary>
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
        /// Only entries of the aliased navigate-entry type are forwarded; any other parameter,
        /// including null, is ignored.
        /// </summary>
        private void ExecuteClickNavigateItem(object obj)
        {
            WpfNavigateEntry item = obj as WpfNavigateEntry;
            if (item != null)
            {
                (this._viewModel as FilePaneCloudViewModel).ClickNavigateItemExecuteAction(item);
            }
        }

        /// <summary>
        /// Up-one-level and ClickBackCommand share the same view model action, BackExecuteAction,
        /// so changing that action changes both buttons.
        /// </summary>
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
        /// Goes through BackExecuteAction, the same call as ExecuteClickBack.
        /// </summary>
        private void ExecuteUpOneLevel(object obj)
        {
            (this._viewModel as FilePaneCloudViewModel).BackExecuteAction();
        }

        /// <summary>
        /// Maps the current cloud location as a drive; always enabled here, so any restriction must
        /// live in the view model action.
        /// </summary>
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

        private void ExecuteMapAsDrive(object obj)
        {
            (this._viewModel as FilePaneCloudViewModel).MapAsDriveExecuteAction();
        }

        /// <summary>
        /// Reverses MapAsDriveCommand; note it forwards to the context-menu variant of the unmap
        /// action in the view model.
        /// </summary>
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
        /// Calls ContextMenuUnmapAsDriveExecuteAction, the context-menu unmap action, not a
        /// separate toolbar one.
        /// </summary>
        private void ExecuteUnmapAsDrive(object obj)
        {
            (this._viewModel as FilePaneCloudViewModel).ContextMenuUnmapAsDriveExecuteAction();
        }

        /// <summary>
        /// Inverts the current selection in the file list; always enabled, including when the list
        /// is empty.
        /// </summary>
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

        private void ExecuteInvertSelect(object obj)
        {
            (this._viewModel as FilePaneCloudViewModel).InvertSelectExecuteAction();
        }

        /// <summary>
        /// Selects every item in the file list; no guard here, so an empty list is left to the view
        /// model.
        /// </summary>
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
            (this._viewModel as FilePaneCloudViewModel).SelectAllExecuteAction();
        }

        /// <summary>
        /// Tab key in the files list box; forwarded without a parameter.
        /// </summary>
        public ModelCommand FilesListBoxTabCommand
        {
            get
            {
                return _filesListBoxTabCommand;
            }
        }

        private bool CanExecuteFilesListBoxTab(object arg)
        {
            return true;
        }

        private void ExecuteFilesListBoxTab(object obj)
        {
            (this._viewModel as FilePaneCloudViewModel).FilesListBoxTabExecuteAction();
        }

        /// <summary>
        /// Enter key in the files list box; unlike most list commands it has a real guard supplied
        /// by the view model.
        /// </summary>
        public ModelCommand FilesListBoxEnterCommand
        {
            get
            {
                return _filesListBoxEnterCommand;
            }
        }

        /// <summary>
        /// Asks the view model whether Enter can act right now, so a bound key gesture is disabled
        /// while that returns false.
        /// </summary>
        private bool CanExecuteFilesListBoxEnter(object arg)
        {
            return (this._viewModel as FilePaneCloudViewModel).FilesListBoxEnterCanExecuteAction();
        }

        private void ExecuteFilesListBoxEnter(object obj)
        {
            (this._viewModel as FilePaneCloudViewModel).FilesListBoxEnterExecuteAction();
        }

        /// <summary>
        /// Deletes the list view's selection; guarded by the view model, unlike
        /// PermanentlyDeleteCommand.
        /// </summary>
        public ModelCommand DeleteCommand
        {
            get
            {
                return _deleteCommand;
            }
        }

        /// <summary>
        /// Uses the list-view variant of the delete check; the tree view has its own check taking a
        /// TreeViewItem.
        /// </summary>
        private bool CanExecuteDelete(object arg)
        {
            return (this._viewModel as FilePaneCloudViewModel).CanExecuteDeleteActionWithListView();
        }

        private void ExecuteDelete(object obj)
        {
            (this._viewModel as FilePaneCloudViewModel).DeleteExecuteActionWithListView();
        }

        /// <summary>
        /// Removes the selection from the frequent-folders list; always enabled, the view model
        /// decides what applies.
        /// </summary>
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

        private void ExecuteRemoveFromFrequentFolders(object obj)
        {
            (this._viewModel as FilePaneCloudViewModel).RemoveFromFrequentFoldersExecuteAction();
        }

        /// <summary>
        /// Permanent delete for the list view; forwards to the ListView variant, separate from the
        /// tree-view permanent delete below.
        /// </summary>
        public ModelCommand PermanentlyDeleteCommand
        {
            get
            {
                return _permanentlyDeleteCommand;
            }
        }

        /// <summary>
        /// Always true, so this command stays enabled even where DeleteCommand's guard would
        /// disable the ordinary delete.
        /// </summary>
        private bool CanExecutePermanentlyDelete(object arg)
        {
            return true;
        }

        private void ExecutePermanentlyDelete(object obj)
        {
            (this._viewModel as FilePaneCloudViewModel).PermanentlyDeleteExecuteActionWithListView();
        }

        /// <summary>
        /// Starts renaming the list view's selection; the edit itself is committed or cancelled
        /// through EditTextBoxReturnCommand and EditTextBoxEscapeCommand.
        /// </summary>
        public ModelCommand RenameCommand
        {
            get
            {
                return _renameCommand;
            }
        }

        /// <summary>
        /// Delegates to the list-view rename check; the tree view uses
        /// CanExecuteRenameActionWithTreeView instead.
        /// </summary>
        private bool CanExecuteRename(object arg)
        {
            return (this._viewModel as FilePaneCloudViewModel).CanExecuteRenameActionWithListView();
        }

        private void ExecuteRename(object obj)
        {
            (this._viewModel as FilePaneCloudViewModel).RenameExecuteActionWithListView();
        }

        /// <summary>
        /// Adds the selection to a zip; always enabled, unlike the split-button commands gated by
        /// EnableAddToZipButton.
        /// </summary>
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

        private void ExecuteAddToZip(object obj)
        {
            (this._viewModel as FilePaneCloudViewModel).AddToZipExecuteAction();
        }

        /// <summary>
        /// Takes a boolean-like parameter that is passed through to the view model after
        /// conversion.
        /// </summary>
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
        /// Convert.ToBoolean maps a null parameter to false, accepts a bool as is, and parses
        /// strings such as "True" or "false"; a string that is not a boolean name throws
        /// FormatException.
        /// </summary>
        private void ExecuteReplaceFilesWithZippedFiles(object obj)
        {
            (this._viewModel as FilePaneCloudViewModel).ReplaceFilesWithZippedFilesExecuteAction(Convert.ToBoolean(obj));
        }

        /// <summary>
        /// Adds the current target to a zip; parameterless and always enabled.
        /// </summary>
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

        private void ExecuteAddTargetToZip(object obj)
        {
            (this._viewModel as FilePaneCloudViewModel).AddTargetToZipExecuteAction();
        }

        /// <summary>
        /// Pins the list view's selection to the root; the property is named PinToRootCommand while
        /// its field is _addPinToRootCommand, and XAML binds by the property name.
        /// </summary>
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

        private void ExecutePinToRoot(object obj)
        {
            (this._viewModel as FilePaneCloudViewModel).PinToRootExecuteAction();
        }

        /// <summary>
        /// Opens the selected item; enabled only while the view model shows the Open menu item.
        /// </summary>
        public ModelCommand OpenCommand
        {
            get
            {
                return _openCommand;
            }
        }

        /// <summary>
        /// Reuses the menu-visibility flag IsShowOpenMenuItem as the enable condition, so the
        /// command and its menu item stay in step.
        /// </summary>
        private bool CanExecuteOpen(object arg)
        {
            return (this._viewModel as FilePaneCloudViewModel).IsShowOpenMenuItem;
        }

        private void ExecuteOpen(object obj)
        {
            (this._viewModel as FilePaneCloudViewModel).OpenExecuteAction();
        }

        /// <summary>
        /// Stops sharing the selected item; needs both a visible menu item and a selection.
        /// </summary>
        public ModelCommand StopSharingCommand
        {
            get
            {
                return _stopSharingCommand;
            }
        }

        private bool CanExecuteStopShare(object arg)
        {
            // Both conditions must hold: the stop-sharing menu item must be shown and at least one
            // item selected; if either is false the command is disabled.
            return (this._viewModel as FilePaneCloudViewModel).IShowStopSharingMenuItem && (this._viewModel as FilePaneCloudViewModel).HasItemSelected;
        }

        /// <summary>
        /// Passes null to StopShareExecuteAction, leaving the choice of item to the view model.
        /// </summary>
        private void ExecuteStopShare(object obj)
        {
            (this._viewModel as FilePaneCloudViewModel).StopShareExecuteAction(null);
        }

        /// <summary>
        /// Property name and field name differ (_openAsZipFile); bindings use the property name.
        /// </summary>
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

        private void ExecuteOpenAsZipFile(object obj)
        {
            (this._viewModel as FilePaneCloudViewModel).OpenAsZipExecuteAction();
        }

        /// <summary>
        /// Cancels an in-place rename; the parameter must be a DataResource whose target is the
        /// edit TextBox.
        /// </summary>
        public ModelCommand EditTextBoxEscapeCommand
        {
            get
            {
                return _itemEditTextBoxEscapeCommand;
            }
        }

        private bool CanExecuteEditTextBoxEscape(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Two levels of checking: the parameter must be a DataResource and its BindingTarget a
        /// TextBox; either failing means nothing happens.
        /// </summary>
        private void ExecuteEditTextBoxEscape(object parameter)
        {
            DataResource item = parameter as DataResource;
            if (item != null)
            {
                // The TextBox, not the entry, is passed so the view model can work with the edit
                // box directly.
                TextBox bindingTarget = item.BindingTarget as TextBox;
                if (bindingTarget != null)
                {
                    (this._viewModel as FilePaneCloudViewModel).EditTextBoxEscapeExecuteAction(bindingTarget);
                }
            }
        }

        /// <summary>
        /// Commits an in-place rename; works for both list entries and tree entries, picked by the
        /// type of the DataResource's target.
        /// </summary>
        public ModelCommand EditTextBoxReturnCommand
        {
            get
            {
                return _itemEditTextBoxReturnCommand;
            }
        }

        private bool CanExecuteEditTextBoxReturn(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Chooses the view model overload by the target's type: a WpfCloudEntry goes to the
        /// list-entry overload, anything else is tried as a WpfTreeEntry.
        /// </summary>
        private void ExecuteEditTextBoxReturn(object parameter)
        {
            DataResource item = parameter as DataResource;
            if (item != null)
            {
                // List-view case: the target is a file or folder entry from the file list.
                if (item.BindingTarget is WpfCloudEntry)
                {
                    WpfCloudEntry bindingTarget = item.BindingTarget as WpfCloudEntry;
                    if (bindingTarget != null)
                    {
                        (this._viewModel as FilePaneCloudViewModel).EditTextBoxReturnExecuteAction(bindingTarget);
                    }
                }
                else
                {
                    // Tree-view case; if the target is neither a WpfCloudEntry nor a WpfTreeEntry
                    // the Return key does nothing.
                    WpfTreeEntry bindingTarget1 = item.BindingTarget as WpfTreeEntry;
                    if (bindingTarget1 != null)
                    {
                        (this._viewModel as FilePaneCloudViewModel).EditTextBoxReturnExecuteAction(bindingTarget1);
                    }
                }
            }
        }

        /// <summary>
        /// Back button; shares BackExecuteAction with UpOneLevelCommand.
        /// </summary>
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

        private void ExecuteClickBack(object obj)
        {
            (this._viewModel as FilePaneCloudViewModel).BackExecuteAction();
        }

        /// <summary>
        /// Reloads the current folder; always enabled and parameterless.
        /// </summary>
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

        private void ExecuteRefresh(object obj)
        {
            (this._viewModel as FilePaneCloudViewModel).RefreshExecuteAction();
        }

        /// <summary>
        /// Undo for file operations; enabled state comes from the view model's undo check.
        /// </summary>
        public ModelCommand UndoCommand
        {
            get
            {
                return _undoCommand;
            }
        }

        /// <summary>
        /// Disabled whenever CanExecuteUndoAction returns false, for example when there is nothing
        /// to undo.
        /// </summary>
        private bool CanExecuteUndo(object arg)
        {
            return (this._viewModel as FilePaneCloudViewModel).CanExecuteUndoAction();
        }

        private void ExecuteUndo(object obj)
        {
            (this._viewModel as FilePaneCloudViewModel).UndoExecuteAction();
        }

        /// <summary>
        /// Redo counterpart of UndoCommand, guarded by CanExecuteRedoAction.
        /// </summary>
        public ModelCommand RedoCommand
        {
            get
            {
                return _redoCommand;
            }
        }

        private bool CanExecuteRedo(object arg)
        {
            return (this._viewModel as FilePaneCloudViewModel).CanExecuteRedoAction();
        }

        private void ExecuteRedo(object obj)
        {
            (this._viewModel as FilePaneCloudViewModel).RedoExecuteAction();
        }

        /// <summary>
        /// Zips and shares the selection; enabled only while its menu item is shown.
        /// </summary>
        public ModelCommand ZipAndShareCommand
        {
            get
            {
                return _zipAndShareCommand;
            }
        }

        /// <summary>
        /// Uses IsShowZipAndShareMenuItem as the enable condition, like the other share commands
        /// that have a visibility flag.
        /// </summary>
        private bool CanExecuteZipAndShare(object arg)
        {
            return (this._viewModel as FilePaneCloudViewModel).IsShowZipAndShareMenuItem;
        }

        private void ExecuteZipAndShare(object obj)
        {
            (this._viewModel as FilePaneCloudViewModel).ZipAndShareExecuteAction();
        }

        /// <summary>
        /// Shares a cloud link by email; gated by IsShowShareCloudLinkToEmailMenuItem.
        /// </summary>
        public ModelCommand ShareCloudLinkToEmailCommand
        {
            get
            {
                return _shareCloudLinkToEmailCommand;
            }
        }

        private bool CanExecuteShareCloudLinkToEmail(object arg)
        {
            return (this._viewModel as FilePaneCloudViewModel).IsShowShareCloudLinkToEmailMenuItem;
        }

        private void ExecuteShareCloudLinkToEmail(object obj)
        {
            (this._viewModel as FilePaneCloudViewModel).ShareCloudLinkToEmailExecuteAction();
        }

        /// <summary>
        /// Shares a cloud link through instant messaging; gated by
        /// IsShowShareCloudLinkToIMMenuItem.
        /// </summary>
        public ModelCommand ShareCloudLinkToIMCommand
        {
            get
            {
                return _shareCloudLinkToIMCommand;
            }
        }

        private bool CanExecuteShareCloudLinkToIM(object arg)
        {
            return (this._viewModel as FilePaneCloudViewModel).IsShowShareCloudLinkToIMMenuItem;
        }

        private void ExecuteShareCloudLinkToIM(object obj)
        {
            (this._viewModel as FilePaneCloudViewModel).ShareCloudLinkToIMExecuteAction();
        }

        /// <summary>
        /// Shares a cloud link through the SM route; gated by IsShowShareCloudLinkToSMMenuItem.
        /// </summary>
        public ModelCommand ShareCloudLinkToSMCommand
        {
            get
            {
                return _shareCloudLinkToSMCommand;
            }
        }

        private bool CanExecuteShareCloudLinkToSM(object arg)
        {
            return (this._viewModel as FilePaneCloudViewModel).IsShowShareCloudLinkToSMMenuItem;
        }

        private void ExecuteShareCloudLinkToSM(object obj)
        {
            (this._viewModel as FilePaneCloudViewModel).ShareCloudLinkToSMExecuteAction();
        }

        /// <summary>
        /// Copies a cloud link to the clipboard; of the four link-sharing commands it is the only
        /// one with no visibility guard.
        /// </summary>
        public ModelCommand ShareCloudLinkToClipboardCommand
        {
            get
            {
                return _shareCloudLinkToClipboardCommand;
            }
        }

        private bool CanExecuteShareCloudLinkToClipboard(object arg)
        {
            return true;
        }

        private void ExecuteShareCloudLinkToClipboard(object obj)
        {
            (this._viewModel as FilePaneCloudViewModel).ShareCloudLinkToClipboardExecuteAction();
        }

        /// <summary>
        /// Copy or move to another location; guarded by the view model's move/copy check.
        /// </summary>
        public ModelCommand CopyMoveToCommand
        {
            get
            {
                return _copyMoveToCommand;
            }
        }

        private bool CanExecuteCopyMoveTo(object arg)
        {
            // Disabled while CanExecuteMoveCopyAction returns false.
            return (this._viewModel as FilePaneCloudViewModel).CanExecuteMoveCopyAction();
        }

        /// <summary>
        /// Passes SavePickerAction.MoveCopyTo so the view model runs its shared move/copy routine
        /// in copy-or-move-to mode.
        /// </summary>
        private void ExecuteCopyMoveTo(object obj)
        {
            (this._viewModel as FilePaneCloudViewModel).MoveCopyToExecuteAction(SavePickerAction.MoveCopyTo);
        }

        /// <summary>
        /// Edits one file; the entry to edit must be the command parameter, and the property name
        /// EditFileCommand differs from the field name.
        /// </summary>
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
        /// Only a WpfCloudEntry parameter is forwarded; null or any other type is ignored.
        /// </summary>
        private void ExecuteEdit(object obj)
        {
            WpfCloudEntry item = obj as WpfCloudEntry;
            if (item != null)
            {
                (this._viewModel as FilePaneCloudViewModel).EditExecuteAction(item);
            }
        }

        /// <summary>
        /// Prints one file; like EditFileCommand it takes the entry as its parameter.
        /// </summary>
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
        /// Same rule as editing: the parameter must be a WpfCloudEntry or nothing happens.
        /// </summary>
        private void ExecutePrint(object obj)
        {
            WpfCloudEntry item = obj as WpfCloudEntry;
            if (item != null)
            {
                (this._viewModel as FilePaneCloudViewModel).PrintExecuteAction(item);
            }
        }

        /// <summary>
        /// Sort key by name. The four key commands choose the field and the ascending and
        /// descending commands choose the direction; each is a separate parameterless call into the
        /// view model.
        /// </summary>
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

        private void ExecuteSortByName(object obj)
        {
            (this._viewModel as FilePaneCloudViewModel).SortByNameExecuteAction();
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
            (this._viewModel as FilePaneCloudViewModel).SortByDateModifiedExecuteAction();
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
            (this._viewModel as FilePaneCloudViewModel).SortByTypeExecuteAction();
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
            (this._viewModel as FilePaneCloudViewModel).SortBySizeExecuteAction();
        }

        /// <summary>
        /// Sets the sort direction to ascending, independent of which key command was used.
        /// </summary>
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

        private void ExecuteSortByAscending(object obj)
        {
            (this._viewModel as FilePaneCloudViewModel).SortByAscendingExecuteAction();
        }

        /// <summary>
        /// Sets the sort direction to descending; always enabled.
        /// </summary>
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
            (this._viewModel as FilePaneCloudViewModel).SortByDescendingExecuteAction();
        }

        /// <summary>
        /// Selects items by name; the parameter must be the FilePaneCloudView itself so its list
        /// box can be reached.
        /// </summary>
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
        /// Passes the view's filesSortListBox, so the view model acts on that list box; a parameter
        /// that is not a FilePaneCloudView is ignored.
        /// </summary>
        private void ExecuteSelectByName(object obj)
        {
            FilePaneCloudView item = obj as FilePaneCloudView;
            if (item != null)
            {
                (this._viewModel as FilePaneCloudViewModel).SelectByNameExecuteAction(item.filesSortListBox);
            }
        }

        /// <summary>
        /// Creates a new folder from either the file list or the tree view, depending on what the
        /// parameter is.
        /// </summary>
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
        /// The parameter picks the target: the FilePaneCloudView sends its filesSortListBox to the
        /// list-view action, a TreeViewItem goes to the tree-view action, and anything else does
        /// nothing.
        /// </summary>
        private void ExecuteNewFolder(object obj)
        {
            // The view check comes first; the TreeViewItem path is reached only when the parameter
            // is not the view.
            FilePaneCloudView item = obj as FilePaneCloudView;
            if (item != null)
            {
                (this._viewModel as FilePaneCloudViewModel).NewFolderExecuteAction(item.filesSortListBox);
            }
            else if (obj is TreeViewItem)
            {
                (this._viewModel as FilePaneCloudViewModel).TreeViewNewFolderExecuteAction(obj);
            }
        }

        /// <summary>
        /// Opens the selection with a chosen program; the parameter is converted to text before
        /// forwarding.
        /// </summary>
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
        /// Calls ToString on the parameter, so the parameter must not be null; a null parameter
        /// throws NullReferenceException.
        /// </summary>
        private void ExecuteOpenWith(object obj)
        {
            (this._viewModel as FilePaneCloudViewModel).OpenWithExecuteAction(obj.ToString());
        }

        /// <summary>
        /// Shows properties for either the list selection or a tree-view folder.
        /// </summary>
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
        /// A TreeViewItem parameter means properties for that tree folder; any other parameter
        /// means the list-view case, signalled by passing null.
        /// </summary>
        private void ExecuteProperties(object obj)
        {
            // Non-tree parameters, including null, take this branch and pass null to
            // PropertiesExecuteAction.
            if (!(obj is TreeViewItem))
            {
                (this._viewModel as FilePaneCloudViewModel).PropertiesExecuteAction(null);
            }
            else
            {
                // The tree item's DataContext must be a WpfTreeEntry; if it is not, nothing is
                // forwarded at all.
                WpfTreeEntry dataContext = (obj as TreeViewItem).DataContext as WpfTreeEntry;
                if (dataContext != null)
                {
                    // If the tree entry's InnerUIObject is not a WpfCloudFolder this is null, and
                    // null is still forwarded, the same value the list-view branch sends.
                    WpfCloudFolder innerUIObject = dataContext.InnerUIObject as WpfCloudFolder;
                    (this._viewModel as FilePaneCloudViewModel).PropertiesExecuteAction(innerUIObject);
                }
            }
        }

        /// <summary>
        /// Converts the selection to PDF; enabled only while its menu item is shown.
        /// </summary>
        public ModelCommand ConvertToPDFCommand
        {
            get
            {
                return _convertToPDFCommand;
            }
        }

        private bool CanExecuteConvertToPDF(object arg)
        {
            return (this._viewModel as FilePaneCloudViewModel).IsShowConvertToPDFMenuItem;
        }

        /// <summary>
        /// All four transform commands go through FilePaneTransform, and only the
        /// ItemProcessorAction value differs; the PDF conversion uses ConvertChange.
        /// </summary>
        private void ExecuteConvertToPDF(object obj)
        {
            (this._viewModel as FilePaneCloudViewModel).FilePaneTransform(ItemProcessorAction.ConvertChange);
        }

        public ModelCommand ResizePhotosCommand
        {
            get
            {
                return _resizePhotosCommand;
            }
        }

        private bool CanExecuteResizePhotos(object arg)
        {
            return (this._viewModel as FilePaneCloudViewModel).IsShowResizePhotosMenuItem;
        }

        /// <summary>
        /// Resize uses ShowResizePhotos; enabled by IsShowResizePhotosMenuItem.
        /// </summary>
        private void ExecuteResizePhotos(object obj)
        {
            (this._viewModel as FilePaneCloudViewModel).FilePaneTransform(ItemProcessorAction.ShowResizePhotos);
        }

        public ModelCommand RemovePersonalDataCommand
        {
            get
            {
                return _removePersonalDataCommand;
            }
        }

        private bool CanExecuteRemovePersonalData(object arg)
        {
            return (this._viewModel as FilePaneCloudViewModel).IsShowRemovePersonalDataMenuItem;
        }

        /// <summary>
        /// Strips personal data via ShowRemovePersonalData; gated by
        /// IsShowRemovePersonalDataMenuItem.
        /// </summary>
        private void ExecuteRemovePersonalData(object obj)
        {
            (this._viewModel as FilePaneCloudViewModel).FilePaneTransform(ItemProcessorAction.ShowRemovePersonalData);
        }

        public ModelCommand ConvertPhotosCommand
        {
            get
            {
                return _convertPhotosCommand;
            }
        }

        private bool CanExecuteConvertPhotos(object arg)
        {
            return (this._viewModel as FilePaneCloudViewModel).IsShowConvertPhotosMenuItem;
        }

        /// <summary>
        /// Photo format conversion via ShowConvertPhotos; gated by IsShowConvertPhotosMenuItem.
        /// </summary>
        private void ExecuteConvertPhotos(object obj)
        {
            (this._viewModel as FilePaneCloudViewModel).FilePaneTransform(ItemProcessorAction.ShowConvertPhotos);
        }

        /// <summary>
        /// Opens further options; always enabled and parameterless.
        /// </summary>
        public ModelCommand MoreOptionsCommand
        {
            get
            {
                return _moreOptionsCommand;
            }
        }

        private bool CanExecuteMoreOptions(object arg)
        {
            return true;
        }

        private void ExecuteMoreOptions(object obj)
        {
            (this._viewModel as FilePaneCloudViewModel).MoreOptionsExecuteAction();
        }

        /// <summary>
        /// Tree-view permanent delete; the parameter should be the TreeViewItem to delete.
        /// </summary>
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
        /// The "as" cast passes null when the parameter is not a TreeViewItem, so the view model
        /// receives null rather than the command being skipped.
        /// </summary>
        private void ExecuteTreeViewPermanentlyDelete(object obj)
        {
            (this._viewModel as FilePaneCloudViewModel).PermanentlyDeleteExecuteActionWithTreeView(obj as TreeViewItem);
        }

        public ModelCommand TreeviewDeleteCommand
        {
            get
            {
                return _treeviewDeleteCommand;
            }
        }

        /// <summary>
        /// The tree-view delete guard gets the same TreeViewItem (or null) as the Execute handler,
        /// so enablement is decided per item.
        /// </summary>
        private bool CanExecuteTreeViewDelete(object arg)
        {
            return (this._viewModel as FilePaneCloudViewModel).CanExecuteDeleteActionWithTreeView(arg as TreeViewItem);
        }

        private void ExecuteTreeViewDelete(object obj)
        {
            (this._viewModel as FilePaneCloudViewModel).DeleteExecuteActionWithTreeView(obj as TreeViewItem);
        }

        public ModelCommand TreeviewRenameCommand
        {
            get
            {
                return _treeviewRenameCommand;
            }
        }

        /// <summary>
        /// Per-item rename guard for the tree view; a non-TreeViewItem argument reaches the view
        /// model as null.
        /// </summary>
        private bool CanExecuteTreeViewRename(object arg)
        {
            return (this._viewModel as FilePaneCloudViewModel).CanExecuteRenameActionWithTreeView(arg as TreeViewItem);
        }

        private void ExecuteTreeViewRename(object obj)
        {
            (this._viewModel as FilePaneCloudViewModel).RenameExecuteActionWithTreeView(obj as TreeViewItem);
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
        /// Enter key on a tree item; forwards the item, or null if the parameter is some other
        /// type.
        /// </summary>
        private void ExecuteTreeViewEnter(object obj)
        {
            (this._viewModel as FilePaneCloudViewModel).EnterExecuteActionWithTreeView(obj as TreeViewItem);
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
        /// Pins the tree item to the root; separate from PinToRootCommand, which works on the list
        /// view's selection.
        /// </summary>
        private void ExecuteTreeViewPinToRoot(object arg)
        {
            (this._viewModel as FilePaneCloudViewModel).PinToRootExecuteActionWithTreeView(arg as TreeViewItem);
        }
    }
}
