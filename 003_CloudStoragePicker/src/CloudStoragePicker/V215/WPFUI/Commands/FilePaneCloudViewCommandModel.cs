/*
 * Turns user actions in the cloud file pane into ModelCommand objects that XAML can bind to: menu
 * clicks, key presses in the list and tree, check box toggles, and Return or Escape in edit boxes.
 * Each command pairs an Execute method with a CanExecute predicate. The Execute method unpacks the
 * loosely typed command parameter into the type the view model expects. The predicate either
 * returns true or reads a flag or query on the view model. All real work goes to the
 * FilePaneCloudViewModel reached through the inherited _viewModel field. Commands are created once
 * in the constructor, and the public properties hand back those same instances, so no other state
 * lives here.
 */
using WpfNavigateEntry = CloudStoragePicker.WpfNavigateEntry<CloudStoragePicker.V215.WPFUI.Model.WpfCloudFolder>;
using System;
using System.Windows;
using System.Windows.Controls;
using CloudStoragePicker.V215.WPFUI.Model;
using CloudStoragePicker.V215.WPFUI.View;
using CloudStoragePicker.V215.WPFUI.ViewModel;

namespace CloudStoragePicker.V215.WPFUI.Commands
{
    /// <summary>
    /// Command model for the cloud file pane. Parameters arrive as plain objects from the view, and
    /// most Execute methods filter them with as-casts, doing nothing when the parameter has an
    /// unexpected type. Every Execute and CanExecute reaches the view model through "_viewModel as
    /// FilePaneCloudViewModel". That cast gives null, and so a NullReferenceException on the call,
    /// if any other ViewModelBase was passed to the constructor.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class FilePaneCloudViewCommandModel : CommandModelBase
    {
        #region Private fields
        /// <summary>
        /// One command per action. Each field is assigned exactly once, in the constructor, and
        /// read only by its property getter, so a binding always gets the same instance.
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
        /// <summary>
        /// Exposed through OpenAsZipFileCommand. Unlike its neighbours, this field name has no
        /// Command suffix.
        /// </summary>
        private ModelCommand _openAsZipFile;
        private ModelCommand _addToZipCommand;
        private ModelCommand _replaceFilesWithZippedFilesCommand;
        private ModelCommand _addTargetToZipCommand;
        /// <summary>
        /// Exposed through the PinToRootCommand property, not a property named after this field.
        /// </summary>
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
        /// <summary>
        /// Exposed through EditFileCommand. The print field below is likewise exposed through
        /// PrintFileCommand, not PrintCommand.
        /// </summary>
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
        private ModelCommand _moreOptionsCommand;
        private ModelCommand _treeviewRenameCommand;
        private ModelCommand _treeviewDeleteCommand;
        private ModelCommand _treeviewPermanentlyDeleteCommand;
        private ModelCommand _treeviewEnterCommand;
        private ModelCommand _treeviewAddPinToRootCommand;
        #endregion
        /// <summary>
        /// The view model is handed to the base constructor, and the methods here read it back as
        /// _viewModel. The order in which the commands are built has no effect. Each one only
        /// captures two method delegates of this instance, and none reads another field.
        /// </summary>
        public FilePaneCloudViewCommandModel(ViewModelBase viewModel)
            : base(viewModel)
        {
            // Each ModelCommand takes the execute method first and the can-execute predicate
            // second; swapping them would not compile, since one returns void and the other bool.
            _expandPaneCommand = new ModelCommand(
               ExecuteExpandPane, CanExecuteExpandPane);

            _sortByNameCommand = new ModelCommand(
                ExecuteSortByName, CanExecuteSortByName);

            _sortByDateModifiedCommand = new ModelCommand(
                ExecuteSortByDateModified, CanExecuteSortByDateModified);

            _sortByTypeCommand = new ModelCommand(
                ExecuteSortByType, CanExecuteSortByType);

            _sortBySizeCommand = new ModelCommand(
                ExecuteSortBySize, CanExecuteSortBySize);

            _sortByAscendingCommand = new ModelCommand(
                ExecuteSortByAscending, CanExecuteSortByAscending);

            _sortByDescendingCommand = new ModelCommand(
                ExecuteSortByDescending, CanExecuteSortByDescending);

            _viewByTallRowsCommand = new ModelCommand(
                      ExecuteViewByTallRows, CanExecuteViewByTallRows);

            _viewByTableCommand = new ModelCommand(
                ExecuteViewByTable, CanExecuteViewByTable);

            _viewByIconCommand = new ModelCommand(
                ExecuteViewByIcon, CanExecuteViewByIcon);

            _clickBackCommand = new ModelCommand(
                ExecuteClickBack, CanExecuteClickBack);

            _itemEditTextBoxReturnCommand = new ModelCommand(
                ExecuteEditTextBoxReturn, CanExecuteEditTextBoxReturn);

            _itemEditTextBoxEscapeCommand = new ModelCommand(
                ExecuteEditTextBoxEscape, CanExecuteEditTextBoxEscape);

            _openCommand = new ModelCommand(
                ExecuteOpen, CanExecuteOpen);

            _stopSharingCommand = new ModelCommand(
                ExecuteStopShare, CanExecuteStopShare);

            _openAsZipFile = new ModelCommand(
                ExecuteOpenAsZipFile, CanExecuteOpenAsZipFile);

            _addToZipCommand = new ModelCommand(
                ExecuteAddToZip, CanExecuteAddToZip);

            _replaceFilesWithZippedFilesCommand = new ModelCommand(
                ExecuteReplaceFilesWithZippedFiles, CanExecuteReplaceFilesWithZippedFiles);

            _addTargetToZipCommand = new ModelCommand(
                ExecuteAddTargetToZip, CanExecuteAddTargetToZip);

            _addPinToRootCommand = new ModelCommand(
                ExecutePinToRoot, CanExecutePinToRoot);

            _renameCommand = new ModelCommand(
                ExecuteRename, CanExecuteRename);

            _permanentlyDeleteCommand = new ModelCommand(
                ExecutePermanentlyDelete, CanExecutePermanentlyDelete);

            _deleteCommand = new ModelCommand(
                ExecuteDelete, CanExecuteDelete);

            _removeFromFrequentFoldersCommand = new ModelCommand(
                ExecuteRemoveFromFrequentFolders, CanExecuteRemoveFromFrequentFolders);

            _filesListBoxEnterCommand = new ModelCommand(
                ExecuteFilesListBoxEnter, CanExecuteFilesListBoxEnter);

            _filesListBoxTabCommand = new ModelCommand(
                ExecuteFilesListBoxTab, CanExecuteFilesListBoxTab);

            _selectAllCommand = new ModelCommand(
                ExecuteSelectAll, CanExecuteSelectAll);

            _invertSelectCommand = new ModelCommand(
                ExecuteInvertSelect, CanExecuteInvertSelect);

            _upOneLevelCommand = new ModelCommand(
                ExecuteUpOneLevel, CanExecuteUpOneLevel);

            _mapAsDriveCommand = new ModelCommand(
                ExecuteMapAsDrive, CanExecuteMapAsDrive);

            _unmapAsDriveCommand = new ModelCommand(
                ExecuteUnmapAsDrive, CanExecuteUnmapAsDrive);

            _propertiesCommand = new ModelCommand(
                ExecuteProperties, CanExecuteProperties);

            _clickNavigateItemCommand = new ModelCommand(
                ExecuteClickNavigateItem, CanExecuteClickNavigateItem);

            // The predicate for this command is named CanExecuteClickNavigateListBoxEnter, and the
            // right-arrow command below uses CanExecuteClickNavigateListBoxRight. Both simply
            // return true.
            _navigateListBoxEnterCommand = new ModelCommand(
                ExecuteNavigateListBoxEnter, CanExecuteClickNavigateListBoxEnter);

            _navigateListBoxLeftCommand = new ModelCommand(
                ExecuteNavigateListBoxLeft, CanExecuteNavigateListBoxLeft);

            _navigateListBoxRightCommand = new ModelCommand(ExecuteNavigateListBoxRight, CanExecuteClickNavigateListBoxRight);

            _selectedBarCheckboxCommand = new ModelCommand(
                ExecuteSelectedBarCheckbox, CanExecuteSelectedBarCheckbox);

            _clickAddtoZipMainButtonCommand = new ModelCommand(
                ExecuteClickAddtoZipMainButton, CanExecuteClickAddtoZipMainButton);

            _clickAddtoZipDropButtonCommand = new ModelCommand(
                ExecuteClickAddtoZipDropButton, CanExecuteClickAddtoZipDropButton);

            _refreshCommand = new ModelCommand(
                ExecuteRefresh, CanExecuteRefresh);

            _selectByNameCommand = new ModelCommand(
                ExecuteSelectByName, CanExecuteSelectByName);

            _newFolderCommand = new ModelCommand(
                ExecuteNewFolder, CanExecuteNewFolder);

            _openWithCommand = new ModelCommand(
                ExecuteOpenWith, CanExecuteOpenWith);

            _editCommand = new ModelCommand(
                ExecuteEdit, CanExecuteEdit);

            _printCommand = new ModelCommand(
                ExecutePrint, CanExecutePrint);

            _zipAndShareCommand = new ModelCommand(
                ExecuteZipAndShare, CanExecuteZipAndShare);

            _copyMoveToCommand = new ModelCommand(
                ExecuteCopyMoveTo, CanExecuteCopyMoveTo);

            _undoCommand = new ModelCommand(
                ExecuteUndo, CanExecuteUndo);

            _redoCommand = new ModelCommand(
                ExecuteRedo, CanExecuteRedo);

            _cancelListCommand = new ModelCommand(
                ExecuteCancelList, CanExecuteCancelList);

            _shareCloudLinkToEmailCommand = new ModelCommand(
                ExecuteShareCloudLinkToEmail, CanExecuteShareCloudLinkToEmail);

            _shareCloudLinkToIMCommand = new ModelCommand(
                ExecuteShareCloudLinkToIM, CanExecuteShareCloudLinkToIM);

            _shareCloudLinkToSMCommand = new ModelCommand(
                ExecuteShareCloudLinkToSM, CanExecuteShareCloudLinkToSM);

            _shareCloudLinkToClipboardCommand = new ModelCommand(
                ExecuteShareCloudLinkToClipboard, CanExecuteShareCloudLinkToClipboard);

            _convertToPDFCommand = new ModelCommand(
                ExecuteConvertToPDF, CanExecuteConvertToPDF);

            _resizePhotosCommand = new ModelCommand(
                ExecuteResizePhotos, CanExecuteResizePhotos);

            _moreOptionsCommand = new ModelCommand(
                ExecuteMoreOptions, CanExecuteMoreOptions);

            _treeviewRenameCommand = new ModelCommand(
                ExecuteTreeViewRename, CanExecuteTreeViewRename);

            _treeviewDeleteCommand = new ModelCommand(
                ExecuteTreeViewDelete, CanExecuteTreeViewDelete);

            _treeviewPermanentlyDeleteCommand = new ModelCommand(
               ExecuteTreeViewPermanentlyDelete, CanExecuteTreeViewPermanentlyDelete);

            _treeviewEnterCommand = new ModelCommand(
               ExecuteTreeViewEnter, CanExecuteTreeViewEnter);

            // The tree view commands receive the TreeViewItem the action was invoked on as their
            // parameter. Their list view counterparts pass nothing from the parameter to the view
            // model.
            _treeviewAddPinToRootCommand = new ModelCommand(
               ExecuteTreeViewPinToRoot, CanExecuteTreeViewPinToRoot);
        }

        public ModelCommand CancelListCommand
        {
            get { return _cancelListCommand; }
        }

        /// <summary>
        /// Always enabled, so the cancel request reaches CancelListExecuteAction even when there
        /// may be nothing to cancel. The parameter is ignored.
        /// </summary>
        private bool CanExecuteCancelList(object arg)
        {
            return true;
        }

        private void ExecuteCancelList(object obj)
        {
            (_viewModel as FilePaneCloudViewModel).CancelListExecuteAction();
        }

        public ModelCommand ViewByTallRowsCommand
        {
            get { return _viewByTallRowsCommand; }
        }

        /// <summary>
        /// The three view-mode commands (icon, table, tall rows) ignore their parameter and are
        /// always enabled. Choosing the mode already shown still calls the view model again.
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
            get { return _viewByTableCommand; }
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
            get { return _viewByIconCommand; }
        }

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
            get { return _expandPaneCommand; }
        }

        private bool CanExecuteExpandPane(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Expects an object array of exactly two elements, the collapsed-state button first and
        /// the expand button second. Any other length, or either element not being a Button, ends
        /// without calling the view model. A parameter that is not an object array throws
        /// InvalidCastException at the cast. A null parameter passes the cast but throws on Length.
        /// </summary>
        private void ExecuteExpandPane(object parameter)
        {
            object[] objs = (object[])parameter;
            if (objs.Length == 2)
            {
                Button collapsedButton = objs[0] as Button;
                Button expandButton = objs[1] as Button;
                if (collapsedButton != null && expandButton != null)
                {
                    (_viewModel as FilePaneCloudViewModel).ExpandPaneExecuteAction(collapsedButton, expandButton);
                }
            }
        }

        public ModelCommand ClickAddtoZipMainButtonCommand
        {
            get { return _clickAddtoZipMainButtonCommand; }
        }

        /// <summary>
        /// Both halves of the Add to Zip split button read the same EnableAddToZipButton flag, so
        /// they are enabled and disabled together. They still execute different view model actions.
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
            get { return _clickAddtoZipDropButtonCommand; }
        }

        private bool CanExecuteClickAddtoZipDropButton(object arg)
        {
            return (_viewModel as FilePaneCloudViewModel).EnableAddToZipButton;
        }

        private void ExecuteClickAddtoZipDropButton(object obj)
        {
            (_viewModel as FilePaneCloudViewModel).ClickAddtoZipDropButtonExecuteAction();
        }

        public ModelCommand SelectedBarCheckboxCommand
        {
            get { return _selectedBarCheckboxCommand; }
        }

        private bool CanExecuteSelectedBarCheckbox(object arg)
        {
            return true;
        }

        /// <summary>
        /// Two parameter shapes are accepted. Given the CheckBox itself, its current IsChecked is
        /// forwarded, with the indeterminate null state read as false. Given a DataResource
        /// wrapping a CheckBox, the opposite is sent: true only when IsChecked is exactly false.
        /// For example, unchecked gives true, while checked or null give false. Any other parameter
        /// does nothing, including a DataResource whose target is not a CheckBox.
        /// </summary>
        private void ExecuteSelectedBarCheckbox(object obj)
        {
            if (obj is CheckBox)
            {
                CheckBox checkbox = obj as CheckBox;
                (_viewModel as FilePaneCloudViewModel).SelectedBarCheckboxExecuteAction(checkbox.IsChecked.GetValueOrDefault());
            }
            else if (obj is DataResource)
            {
                CheckBox resource = (obj as DataResource).BindingTarget as CheckBox;
                if (resource != null)
                {
                    (_viewModel as FilePaneCloudViewModel).SelectedBarCheckboxExecuteAction(resource.IsChecked == false);
                }
            }
        }

        public ModelCommand NavigateListBoxLeftCommand
        {
            get { return _navigateListBoxLeftCommand; }
        }

        private bool CanExecuteNavigateListBoxLeft(object arg)
        {
            return true;
        }

        /// <summary>
        /// The left and right arrow commands for the navigation list ignore their parameter and are
        /// always enabled. What the move does is left to the view model.
        /// </summary>
        private void ExecuteNavigateListBoxLeft(object obj)
        {
            (_viewModel as FilePaneCloudViewModel).NavigateListBoxLeftExecuteAction();
        }

        public ModelCommand NavigateListBoxRightCommand
        {
            get { return _navigateListBoxRightCommand; }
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
            get { return _navigateListBoxEnterCommand; }
        }

        private bool CanExecuteClickNavigateListBoxEnter(object arg)
        {
            return true;
        }

        /// <summary>
        /// Enter in the navigation list passes no entry to the view model. ExecuteClickNavigateItem
        /// below instead receives the clicked WpfNavigateEntry and forwards it.
        /// </summary>
        private void ExecuteNavigateListBoxEnter(object obj)
        {
            (_viewModel as FilePaneCloudViewModel).NavigateListBoxEnterExecuteAction();
        }


        public ModelCommand ClickNavigateItemCommand
        {
            get { return _clickNavigateItemCommand; }
        }

        private bool CanExecuteClickNavigateItem(object arg)
        {
            return true;
        }

        /// <summary>
        /// Only navigation entries whose folder type is WpfCloudFolder are accepted, as fixed by
        /// the using alias at the top. Any other parameter, null included, is ignored.
        /// </summary>
        private void ExecuteClickNavigateItem(object obj)
        {
            WpfNavigateEntry navigateEntry = obj as WpfNavigateEntry;
            if (navigateEntry != null)
            {
                (_viewModel as FilePaneCloudViewModel).ClickNavigateItemExecuteAction(navigateEntry);
            }
        }

        public ModelCommand UpOneLevelCommand
        {
            get { return _upOneLevelCommand; }
        }

        private bool CanExecuteUpOneLevel(object arg)
        {
            return true;
        }

        /// <summary>
        /// Calls the same BackExecuteAction as ExecuteClickBack, so Up One Level and Back have the
        /// same effect here.
        /// </summary>
        private void ExecuteUpOneLevel(object obj)
        {
            (_viewModel as FilePaneCloudViewModel).BackExecuteAction();
        }

        public ModelCommand MapAsDriveCommand
        {
            get { return _mapAsDriveCommand; }
        }

        private bool CanExecuteMapAsDrive(object arg)
        {
            return true;
        }

        private void ExecuteMapAsDrive(object obj)
        {
            (_viewModel as FilePaneCloudViewModel).MapAsDriveExecuteAction();
        }

        public ModelCommand UnmapAsDriveCommand
        {
            get { return _unmapAsDriveCommand; }
        }

        private bool CanExecuteUnmapAsDrive(object arg)
        {
            return true;
        }

        /// <summary>
        /// Routes to the view model's context-menu variant of unmapping. ExecuteMapAsDrive above
        /// calls MapAsDriveExecuteAction, which has no such prefix.
        /// </summary>
        private void ExecuteUnmapAsDrive(object obj)
        {
            (_viewModel as FilePaneCloudViewModel).ContextMenuUnmapAsDriveExecuteAction();
        }

        public ModelCommand InvertSelectCommand
        {
            get { return _invertSelectCommand; }
        }

        private bool CanExecuteInvertSelect(object arg)
        {
            return true;
        }

        /// <summary>
        /// Select All and Invert Selection ignore the parameter and are always enabled.
        /// </summary>
        private void ExecuteInvertSelect(object obj)
        {
            (_viewModel as FilePaneCloudViewModel).InvertSelectExecuteAction();
        }

        public ModelCommand SelectAllCommand
        {
            get { return _selectAllCommand; }
        }

        private bool CanExecuteSelectAll(object arg)
        {
            return true;
        }

        private void ExecuteSelectAll(object obj)
        {
            (_viewModel as FilePaneCloudViewModel).SelectAllExecuteAction();
        }

        public ModelCommand FilesListBoxTabCommand
        {
            get { return _filesListBoxTabCommand; }
        }

        private bool CanExecuteFilesListBoxTab(object arg)
        {
            return true;
        }

        private void ExecuteFilesListBoxTab(object obj)
        {
            (_viewModel as FilePaneCloudViewModel).FilesListBoxTabExecuteAction();
        }

        public ModelCommand FilesListBoxEnterCommand
        {
            get { return _filesListBoxEnterCommand; }
        }

        /// <summary>
        /// Enter in the files list is enabled only when the view model's
        /// FilesListBoxEnterCanExecuteAction allows it. Tab above is always enabled.
        /// </summary>
        private bool CanExecuteFilesListBoxEnter(object arg)
        {
            return (_viewModel as FilePaneCloudViewModel).FilesListBoxEnterCanExecuteAction();
        }

        private void ExecuteFilesListBoxEnter(object obj)
        {
            (_viewModel as FilePaneCloudViewModel).FilesListBoxEnterExecuteAction();
        }

        public ModelCommand DeleteCommand
        {
            get { return _deleteCommand; }
        }

        /// <summary>
        /// Enabled according to the view model's list view delete check. The permanent delete
        /// command below has no such check and is always enabled, leaving any refusal to
        /// PermanentlyDeleteExecuteActionWithListView.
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
            get { return _removeFromFrequentFoldersCommand; }
        }

        private bool CanExecuteRemoveFromFrequentFolders(object arg)
        {
            return true;
        }

        private void ExecuteRemoveFromFrequentFolders(object obj)
        {
            (_viewModel as FilePaneCloudViewModel).RemoveFromFrequentFoldersExecuteAction();
        }

        public ModelCommand PermanentlyDeleteCommand
        {
            get { return _permanentlyDeleteCommand; }
        }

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
            get { return _renameCommand; }
        }

        /// <summary>
        /// Rename in the list is gated by the view model's list view check, the same way Delete is.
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
            get { return _addToZipCommand; }
        }

        private bool CanExecuteAddToZip(object arg)
        {
            return true;
        }

        /// <summary>
        /// The context-menu Add to Zip command is always enabled. The split-button commands above
        /// instead follow EnableAddToZipButton.
        /// </summary>
        private void ExecuteAddToZip(object obj)
        {
            (_viewModel as FilePaneCloudViewModel).AddToZipExecuteAction();
        }

        public ModelCommand ReplaceFilesWithZippedFilesCommand
        {
            get { return _replaceFilesWithZippedFilesCommand; }
        }

        private bool CanExecuteReplaceFilesWithZippedFiles(object arg)
        {
            return true;
        }

        /// <summary>
        /// Convert.ToBoolean turns the parameter into the flag. A Boolean passes through, and null
        /// gives false. A string must read "True" or "False" in any letter case, or a
        /// FormatException is thrown. A number gives true when nonzero. For example, a XAML
        /// CommandParameter of "True" passes true and "0" throws.
        /// </summary>
        private void ExecuteReplaceFilesWithZippedFiles(object obj)
        {
            (_viewModel as FilePaneCloudViewModel).ReplaceFilesWithZippedFilesExecuteAction(Convert.ToBoolean(obj));
        }

        public ModelCommand AddTargetToZipCommand
        {
            get { return _addTargetToZipCommand; }
        }

        private bool CanExecuteAddTargetToZip(object arg)
        {
            return true;
        }

        private void ExecuteAddTargetToZip(object obj)
        {
            (_viewModel as FilePaneCloudViewModel).AddTargetToZipExecuteAction();
        }

        public ModelCommand PinToRootCommand
        {
            get { return _addPinToRootCommand; }
        }

        private bool CanExecutePinToRoot(object arg)
        {
            return true;
        }

        /// <summary>
        /// Ignores its parameter. The tree view variant at the end of the class passes the clicked
        /// TreeViewItem instead.
        /// </summary>
        private void ExecutePinToRoot(object obj)
        {
            (_viewModel as FilePaneCloudViewModel).PinToRootExecuteAction();
        }

        public ModelCommand OpenCommand
        {
            get { return _openCommand; }
        }

        /// <summary>
        /// Enabled exactly when the view model's IsShowOpenMenuItem flag is set. The command and
        /// the menu item's visibility therefore follow one flag.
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
            get { return _stopSharingCommand; }
        }

        /// <summary>
        /// Needs both the stop-sharing menu flag and at least one selected item; if either is false
        /// the command is disabled.
        /// </summary>
        private bool CanExecuteStopShare(object arg)
        {
            return (_viewModel as FilePaneCloudViewModel).IShowStopSharingMenuItem && (_viewModel as FilePaneCloudViewModel).HasItemSelected;
        }

        /// <summary>
        /// Passes null to the view model and ignores the command parameter.
        /// </summary>
        private void ExecuteStopShare(object obj)
        {
            (_viewModel as FilePaneCloudViewModel).StopShareExecuteAction(null);
        }

        public ModelCommand OpenAsZipFileCommand
        {
            get { return _openAsZipFile; }
        }

        private bool CanExecuteOpenAsZipFile(object arg)
        {
            return true;
        }

        private void ExecuteOpenAsZipFile(object obj)
        {
            (_viewModel as FilePaneCloudViewModel).OpenAsZipExecuteAction();
        }



        public ModelCommand EditTextBoxEscapeCommand
        {
            get { return _itemEditTextBoxEscapeCommand; }
        }

        private bool CanExecuteEditTextBoxEscape(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Escape in an item's edit box arrives as a DataResource whose BindingTarget is the
        /// TextBox, and the TextBox itself is forwarded. A parameter that is not a DataResource, or
        /// whose target is not a TextBox, does nothing.
        /// </summary>
        private void ExecuteEditTextBoxEscape(object parameter)
        {
            DataResource resource = parameter as DataResource;
            if (resource != null)
            {
                TextBox textBox = resource.BindingTarget as TextBox;
                if (textBox != null)
                {
                    (_viewModel as FilePaneCloudViewModel).EditTextBoxEscapeExecuteAction(textBox);
                }
            }
        }

        public ModelCommand EditTextBoxReturnCommand
        {
            get { return _itemEditTextBoxReturnCommand; }
        }

        private bool CanExecuteEditTextBoxReturn(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Return in an edit box can carry two kinds of bound entry. A WpfCloudEntry target is sent
        /// to EditTextBoxReturnExecuteAction typed as WpfCloudEntry. Any other target is tried as a
        /// WpfTreeEntry and sent typed as WpfTreeEntry. A target of neither type, or a parameter
        /// that is not a DataResource, is ignored.
        /// </summary>
        private void ExecuteEditTextBoxReturn(object parameter)
        {
            DataResource resource = parameter as DataResource;
            if (resource != null)
            {
                if (resource.BindingTarget is WpfCloudEntry)
                {
                    WpfCloudEntry cloudEntry = resource.BindingTarget as WpfCloudEntry;
                    if (cloudEntry != null)
                    {
                        (_viewModel as FilePaneCloudViewModel).EditTextBoxReturnExecuteAction(cloudEntry);
                    }

                }
                else
                {
                    WpfTreeEntry treeEntry = resource.BindingTarget as WpfTreeEntry;
                    if (treeEntry != null)
                    {
                        (_viewModel as FilePaneCloudViewModel).EditTextBoxReturnExecuteAction(treeEntry);
                    }
                }
            }
        }

        public ModelCommand ClickBackCommand
        {
            get { return _clickBackCommand; }
        }

        /// <summary>
        /// Back is always enabled and ignores its parameter.
        /// </summary>
        private bool CanExecuteClickBack(object arg)
        {
            return true;
        }

        private void ExecuteClickBack(object obj)
        {
            (_viewModel as FilePaneCloudViewModel).BackExecuteAction();
        }

        public ModelCommand RefreshCommand
        {
            get { return _refreshCommand; }
        }

        private bool CanExecuteRefresh(object arg)
        {
            return true;
        }

        /// <summary>
        /// Refresh ignores the parameter and is always enabled, so it can be invoked repeatedly.
        /// </summary>
        private void ExecuteRefresh(object obj)
        {
            (_viewModel as FilePaneCloudViewModel).RefreshExecuteAction();
        }

        public ModelCommand UndoCommand
        {
            get { return _undoCommand; }
        }

        /// <summary>
        /// Undo and Redo are enabled only when the view model's CanExecuteUndoAction or
        /// CanExecuteRedoAction returns true. Neither passes the command parameter on.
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
            get { return _redoCommand; }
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
            get { return _zipAndShareCommand; }
        }

        /// <summary>
        /// Zip and Share, and the email, IM and SM share commands, are enabled by the same flags
        /// that show their menu items. The clipboard share below has no flag and is always enabled.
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
            get { return _shareCloudLinkToEmailCommand; }
        }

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
            get { return _shareCloudLinkToIMCommand; }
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
            get { return _shareCloudLinkToSMCommand; }
        }

        private bool CanExecuteShareCloudLinkToSM(object arg)
        {
            return (_viewModel as FilePaneCloudViewModel).IsShowShareCloudLinkToSMMenuItem;
        }

        private void ExecuteShareCloudLinkToSM(object obj)
        {
            (_viewModel as FilePaneCloudViewModel).ShareCloudLinkToSMExecuteAction();
        }

        public ModelCommand ShareCloudLinkToClipboardCommand
        {
            get { return _shareCloudLinkToClipboardCommand; }
        }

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
            get { return _copyMoveToCommand; }
        }

        /// <summary>
        /// Enabled according to CanExecuteMoveCopyAction. Execution, however, always passes
        /// SavePickerAction.Copy and ignores the parameter, so this command never requests any
        /// other SavePickerAction value.
        /// </summary>
        private bool CanExecuteCopyMoveTo(object arg)
        {
            return (_viewModel as FilePaneCloudViewModel).CanExecuteMoveCopyAction();
        }

        private void ExecuteCopyMoveTo(object obj)
        {
            (_viewModel as FilePaneCloudViewModel).MoveCopyToExecuteAction(SavePickerAction.Copy);
        }

        public ModelCommand EditFileCommand
        {
            get { return _editCommand; }
        }

        private bool CanExecuteEdit(object arg)
        {
            return true;
        }

        /// <summary>
        /// Only a WpfCloudEntry parameter is acted on. CanExecute returns true regardless, so the
        /// command stays enabled when the bound parameter is something else, and invoking it then
        /// does nothing. Print below follows the same rule.
        /// </summary>
        private void ExecuteEdit(object obj)
        {
            WpfCloudEntry cloudEntry = obj as WpfCloudEntry;
            if (cloudEntry != null)
            {
                (_viewModel as FilePaneCloudViewModel).EditExecuteAction(cloudEntry);
            }
        }

        public ModelCommand PrintFileCommand
        {
            get { return _printCommand; }
        }

        private bool CanExecutePrint(object arg)
        {
            return true;
        }

        private void ExecutePrint(object obj)
        {
            WpfCloudEntry cloudEntry = obj as WpfCloudEntry;
            if (cloudEntry != null)
            {
                (_viewModel as FilePaneCloudViewModel).PrintExecuteAction(cloudEntry);
            }
        }

        public ModelCommand SortByNameCommand
        {
            get { return _sortByNameCommand; }
        }
        private bool CanExecuteSortByName(object arg)
        {
            return true;
        }

        /// <summary>
        /// The six sort commands split into a key (name, date modified, type, size) and a direction
        /// (ascending, descending). Each calls its own view model method, ignores the parameter and
        /// is always enabled.
        /// </summary>
        private void ExecuteSortByName(object obj)
        {
            (_viewModel as FilePaneCloudViewModel).SortByNameExecuteAction();
        }

        public ModelCommand SortByDateModifiedCommand
        {
            get { return _sortByDateModifiedCommand; }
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
            get { return _sortByTypeCommand; }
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
            get { return _sortBySizeCommand; }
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
            get { return _sortByAscendingCommand; }
        }

        private bool CanExecuteSortByAscending(object arg)
        {
            return true;
        }

        private void ExecuteSortByAscending(object obj)
        {
            (_viewModel as FilePaneCloudViewModel).SortByAscendingExecuteAction();
        }

        public ModelCommand SortByDescendingCommand
        {
            get { return _sortByDescendingCommand; }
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
            get { return _selectByNameCommand; }
        }

        private bool CanExecuteSelectByName(object arg)
        {
            return true;
        }

        /// <summary>
        /// Expects the FilePaneCloudView itself as the parameter and hands the view model that
        /// view's filesSortListBox. Any other parameter does nothing.
        /// </summary>
        private void ExecuteSelectByName(object obj)
        {
            FilePaneCloudView filePaneCloudView = obj as FilePaneCloudView;
            if (filePaneCloudView != null)
            {
                (_viewModel as FilePaneCloudViewModel).SelectByNameExecuteAction(filePaneCloudView.filesSortListBox);
            }
        }

        public ModelCommand NewFolderCommand
        {
            get { return _newFolderCommand; }
        }

        private bool CanExecuteNewFolder(object arg)
        {
            return true;
        }

        /// <summary>
        /// Accepts two sources, and the view is tested first. The whole FilePaneCloudView has its
        /// filesSortListBox passed to NewFolderExecuteAction. A TreeViewItem is passed unchanged,
        /// as object, to TreeViewNewFolderExecuteAction. Anything else is ignored.
        /// </summary>
        private void ExecuteNewFolder(object obj)
        {
            FilePaneCloudView filePaneCloudView = obj as FilePaneCloudView;
            if (filePaneCloudView != null)
            {
                (_viewModel as FilePaneCloudViewModel).NewFolderExecuteAction(filePaneCloudView.filesSortListBox);
            }
            else if (obj is TreeViewItem)
            {
                (_viewModel as FilePaneCloudViewModel).TreeViewNewFolderExecuteAction(obj);
            }
        }

        public ModelCommand OpenWithCommand
        {
            get { return _openWithCommand; }
        }

        private bool CanExecuteOpenWith(object arg)
        {
            return true;
        }

        /// <summary>
        /// The view model receives the parameter's ToString() result, so a string parameter passes
        /// through unchanged. A null parameter throws NullReferenceException here, before the view
        /// model is reached.
        /// </summary>
        private void ExecuteOpenWith(object obj)
        {
            (_viewModel as FilePaneCloudViewModel).OpenWithExecuteAction(obj.ToString());
        }

        public ModelCommand PropertiesCommand
        {
            get { return _propertiesCommand; }
        }

        private bool CanExecuteProperties(object arg)
        {
            return true;
        }

        /// <summary>
        /// A TreeViewItem parameter needs a WpfTreeEntry as its DataContext, or nothing happens.
        /// The entry's InnerUIObject is cast to WpfCloudFolder, which yields null for any other
        /// type, and that null is still passed to PropertiesExecuteAction. Every non-TreeViewItem
        /// parameter, null included, calls PropertiesExecuteAction(null).
        /// </summary>
        private void ExecuteProperties(object obj)
        {
            if (obj is TreeViewItem)
            {
                WpfTreeEntry treeEntry = (obj as TreeViewItem).DataContext as WpfTreeEntry;
                if (treeEntry != null)
                {
                    WpfCloudFolder cloudFolder = treeEntry.InnerUIObject as WpfCloudFolder;
                    (_viewModel as FilePaneCloudViewModel).PropertiesExecuteAction(cloudFolder);
                }
            }
            else
            {
                (_viewModel as FilePaneCloudViewModel).PropertiesExecuteAction(null);
            }
        }

        public ModelCommand ConvertToPDFCommand
        {
            get { return _convertToPDFCommand; }
        }

        private bool CanExecuteConvertToPDF(object arg)
        {
            return (_viewModel as FilePaneCloudViewModel).IsShowConvertToPDFMenuItem;
        }

        /// <summary>
        /// PDF conversion and photo resizing both call FilePaneTransform and differ only in the
        /// FileTransformType passed. Each is enabled by its own menu flag.
        /// </summary>
        private void ExecuteConvertToPDF(object obj)
        {
            (_viewModel as FilePaneCloudViewModel)
                .FilePaneTransform(FileTransformType.ToPDF);
        }

        public ModelCommand ResizePhotosCommand
        {
            get { return _resizePhotosCommand; }
        }

        private bool CanExecuteResizePhotos(object arg)
        {
            return (_viewModel as FilePaneCloudViewModel).IsShowResizePhotosMenuItem;
        }

        private void ExecuteResizePhotos(object obj)
        {
            (_viewModel as FilePaneCloudViewModel)
                .FilePaneTransform(FileTransformType.ResizeImage);
        }

        public ModelCommand MoreOptionsCommand
        {
            get { return _moreOptionsCommand; }
        }

        private bool CanExecuteMoreOptions(object arg)
        {
            return true;
        }

        private void ExecuteMoreOptions(object obj)
        {
            (_viewModel as FilePaneCloudViewModel).MoreOptionsExecuteAction();
        }


        public ModelCommand TreeviewPermanentlyDeleteCommand
        {
            get { return _treeviewPermanentlyDeleteCommand; }
        }

        /// <summary>
        /// Always enabled. The tree delete and rename commands below first ask the view model about
        /// the node.
        /// </summary>
        private bool CanExecuteTreeViewPermanentlyDelete(object arg)
        {
            return true;
        }

        /// <summary>
        /// The parameter is cast with as, so anything other than a TreeViewItem reaches the view
        /// model as null instead of being filtered here, unlike the list-side Execute methods
        /// above.
        /// </summary>
        private void ExecuteTreeViewPermanentlyDelete(object obj)
        {
            (_viewModel as FilePaneCloudViewModel).PermanentlyDeleteExecuteActionWithTreeView(obj as TreeViewItem);
        }

        public ModelCommand TreeviewDeleteCommand
        {
            get { return _treeviewDeleteCommand; }
        }

        /// <summary>
        /// The tree delete and rename predicates pass the view model the same TreeViewItem cast as
        /// their Execute methods, so enablement is judged per node. A non-TreeViewItem argument
        /// reaches the check as null.
        /// </summary>
        private bool CanExecuteTreeViewDelete(object arg)
        {
            return (_viewModel as FilePaneCloudViewModel).CanExecuteDeleteActionWithTreeView(arg as TreeViewItem);
        }

        private void ExecuteTreeViewDelete(object obj)
        {
            (_viewModel as FilePaneCloudViewModel).DeleteExecuteActionWithTreeView(obj as TreeViewItem);
        }

        public ModelCommand TreeviewRenameCommand
        {
            get { return _treeviewRenameCommand; }
        }

        private bool CanExecuteTreeViewRename(object arg)
        {
            return (_viewModel as FilePaneCloudViewModel).CanExecuteRenameActionWithTreeView(arg as TreeViewItem);
        }

        private void ExecuteTreeViewRename(object obj)
        {
            (_viewModel as FilePaneCloudViewModel).RenameExecuteActionWithTreeView(obj as TreeViewItem);
        }

        public ModelCommand TreeViewEnterCommand
        {
            get { return _treeviewEnterCommand; }
        }

        private bool CanExecuteTreeViewEnter(object arg)
        {
            return true;
        }

        /// <summary>
        /// Enter on a tree node goes to EnterExecuteActionWithTreeView with the node as a
        /// TreeViewItem, or with null for any other parameter.
        /// </summary>
        private void ExecuteTreeViewEnter(object obj)
        {
            (_viewModel as FilePaneCloudViewModel).EnterExecuteActionWithTreeView(obj as TreeViewItem);
        }

        public ModelCommand TreeViewPinToRootCommand
        {
            get { return _treeviewAddPinToRootCommand; }
        }

        private bool CanExecuteTreeViewPinToRoot(object arg)
        {
            return true;
        }

        /// <summary>
        /// Tree counterpart of ExecutePinToRoot. It forwards the node, or null for a
        /// non-TreeViewItem, instead of ignoring the parameter.
        /// </summary>
        private void ExecuteTreeViewPinToRoot(object arg)
        {
            (_viewModel as FilePaneCloudViewModel).PinToRootExecuteActionWithTreeView(arg as TreeViewItem);
        }
    }
}
