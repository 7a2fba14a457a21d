/*
 * Exposes file pane actions as ModelCommand properties for binding, each forwarding to one method
 * of a FilePaneRootViewModel read from _viewModel in CommandModelBase. The constructor pairs each
 * private Execute method with its CanExecute predicate once, and the getters return those same
 * instances. Parameters arrive as object and are narrowed with as: entry commands expect a
 * WpfRecentEntry, WpfRootPickerEntry or WpfPinEntry, the edit-box commands a DataResource, and the
 * expand command a two-item array. The list-box key, hide, add and undo commands ignore their
 * parameter. Every predicate returns true except Undo's, which asks the view model.
 */
using ViewModelBase = CloudStoragePickerPaneUI.ViewModelBase;
using WpfRecentEntry = CloudStoragePicker.V230.WPFUI.Model.WpfRecentEntry;
using WpfPinEntry = CloudStoragePicker.V215.WPFUI.Model.WpfPinEntry;
using System.Reflection;

using CloudStoragePicker.V225.WPFUI.Commands;
using System.Windows.Controls;
using System.Windows;
using CloudStoragePicker.V225.WPFUI.Model;

using CloudStoragePicker.V225.WPFUI.ViewModel;

namespace CloudStoragePicker.V225.WPFUI.Commands
{
    [Obfuscation(Exclude= true, ApplyToMembers= true)]
    class FilePaneRootViewCommandModel : CommandModelBase
    {
        /// <summary>
        /// One command object per action, created in the constructor and never reassigned
        /// afterwards, so every read of a property returns the same instance.
        /// </summary>
        private ModelCommand _listBoxF2Command;
        private ModelCommand _editTextBoxEscapeCommand;
        private ModelCommand _eitTextBoxReturnCommand;
        private ModelCommand _recentZipListBoxEnterCommand;
        private ModelCommand _recentZipListBoxDownCommand;
        private ModelCommand _recentOpenCommand;
        private ModelCommand _recentRemoveCommand;
        private ModelCommand _recentCopyMoveToCommand;
        private ModelCommand _recentRenameCommand;
        private ModelCommand _recentDeleteCommand;
        private ModelCommand _recentPropertiesCommand;
        private ModelCommand _cloudOpenCommand;
        private ModelCommand _cloudLogoutCommand;
        private ModelCommand _cloudLoginCommand;
        private ModelCommand _cloudRemoveCommand;
        private ModelCommand _clickCloudCommand;
        private ModelCommand _cloudEditNicknameCommand;
        private ModelCommand _cloudListBoxEnterCommand;
        private ModelCommand _cloudListBoxUpCommand;
        private ModelCommand _cloudListBoxDownCommand;
        private ModelCommand _expandPaneCommand;
        private ModelCommand _hideFilePaneCommand;
        private ModelCommand _addCloudButtonCommand;
        private ModelCommand _undoCommand;

        /// <summary>
        /// The pin group follows the same pattern as the recent and cloud groups: open and unpin
        /// take a WpfPinEntry, and the three list-box commands take no parameter.
        /// </summary>
        private ModelCommand _pinOpenCommand;
        private ModelCommand _unpinCommand;
        private ModelCommand _pinListBoxEnterCommand;
        private ModelCommand _pinListBoxUpCommand;
        private ModelCommand _pinListBoxDownCommand;

        /// <summary>
        /// The argument must in practice be a FilePaneRootViewModel: every Execute method casts
        /// _viewModel with as and calls on the result at once, so any other ViewModelBase subtype
        /// gives a NullReferenceException when its first command runs.
        /// </summary>
        public FilePaneRootViewCommandModel(ViewModelBase viewModel)
            : base(viewModel)
        {
            // Each ModelCommand gets an execute delegate and a can-execute delegate; no command
            // refers to another, so the order of these assignments does not matter.
            _listBoxF2Command = new ModelCommand(ExecuteListBoxF2, CanExecuteListBoxF2);
            _recentZipListBoxEnterCommand = new ModelCommand(ExecuteRecentListBoxEnter, CanExecuteRecentListBoxEnter);
            _recentZipListBoxDownCommand = new ModelCommand(ExecuteRecentListBoxDown, CanExecuteRecentListBoxDown);
            _editTextBoxEscapeCommand = new ModelCommand(ExecuteEditTextBoxEscape, CanExecuteEditTextBoxEscape);
            _eitTextBoxReturnCommand = new ModelCommand(ExecuteEditTextBoxReturn, CanExecuteEditTextBoxReturn);

            _recentOpenCommand = new ModelCommand(ExecuteRecentOpen, CanExecuteRecentOpen);
            _recentRemoveCommand = new ModelCommand(ExecuteRecentRemove, CanExecuteRecentRemove);
            _recentCopyMoveToCommand = new ModelCommand(ExecuteRecentCopyMoveTo, CanExecuteRecentCopyMoveTo);
            _recentRenameCommand = new ModelCommand(ExecuteRecentRename, CanExecuteRecentRename);
            _recentDeleteCommand = new ModelCommand(ExecuteRecentDelete, CanExecuteRecentDelete);
            _recentPropertiesCommand = new ModelCommand(ExecuteRecentProperties, CanExecuteRecentProperties);

            _cloudOpenCommand = new ModelCommand(ExecuteCloudOpen, CanExecuteCloudOpen);
            _cloudLogoutCommand = new ModelCommand(ExecuteCloudLogout, CanExecuteCloudLogout);
            _cloudLoginCommand = new ModelCommand(ExecuteCloudLogin, CanExecuteCloudLogin);
            _cloudRemoveCommand = new ModelCommand(ExecuteCloudRemove, CanExecuteCloudRemove);
            _clickCloudCommand = new ModelCommand(ExecuteClickCloud, CanExecuteClickCloud);
            _cloudEditNicknameCommand = new ModelCommand(ExecuteCloudEditNickname, CanExecuteCloudEditNickname);
            _cloudListBoxEnterCommand = new ModelCommand(ExecuteCloudListBoxEnter, CanExecuteCloudListBoxEnter);
            _cloudListBoxUpCommand = new ModelCommand(ExecuteCloudListBoxUp, CanExecuteCloudListBoxUp);
            _cloudListBoxDownCommand = new ModelCommand(ExecuteCloudListBoxDown, CanExecuteCloudListBoxDown);

            _expandPaneCommand = new ModelCommand(ExecuteExpandPane, CanExecuteExpandPane);
            _hideFilePaneCommand = new ModelCommand(ExecuteHideFilePane, CanExecuteHideFilePane);

            _addCloudButtonCommand = new ModelCommand(ExecuteAddCloudButton, CanExecuteAddCloudButton);

            // Undo is the only command whose predicate depends on view model state rather than
            // returning a constant.
            _undoCommand = new ModelCommand(ExecuteUndo, CanExecuteUndo);

            _pinOpenCommand = new ModelCommand(ExecutePinOpen, CanExecutePinOpen);
            _unpinCommand = new ModelCommand(ExecuteUnpin, CanExecuteUnpin);
            _pinListBoxEnterCommand = new ModelCommand(ExecutePinEnter, CanExecutePinEnter);
            _pinListBoxUpCommand = new ModelCommand(ExecutePinListBoxUp, CanExecutePinListBoxUp);
            _pinListBoxDownCommand = new ModelCommand(ExecutePinListBoxDown, CanExecutePinListBoxDown);

        }

        public ModelCommand ListBoxF2Command
        {
            get { return _listBoxF2Command; }
        }
        /// <summary>
        /// Always enabled, so the outcome depends entirely on DoEditModeExecuteAction.
        /// </summary>
        private bool CanExecuteListBoxF2(object parameter)
        {
            return true;
        }

        /// <summary>
        /// The parameter is ignored, so a binding needs no CommandParameter; the view model works
        /// only from its own state.
        /// </summary>
        private void ExecuteListBoxF2(object parameter)
        {
            (_viewModel as FilePaneRootViewModel).DoEditModeExecuteAction();
        }


        public ModelCommand RecentZipListBoxEnterCommand
        {
            get { return _recentZipListBoxEnterCommand; }
        }
        private bool CanExecuteRecentListBoxEnter(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Like the F2 command, this ignores its parameter and delegates directly.
        /// </summary>
        private void ExecuteRecentListBoxEnter(object parameter)
        {
            (_viewModel as FilePaneRootViewModel).EnterRecentListBoxExecuteAction();
        }


        public ModelCommand RecentZipListBoxDownCommand
        {
            get { return _recentZipListBoxDownCommand; }
        }
        private bool CanExecuteRecentListBoxDown(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Parameter ignored; the move is carried out by the view model from its own state.
        /// </summary>
        private void ExecuteRecentListBoxDown(object parameter)
        {
            (_viewModel as FilePaneRootViewModel).DownRecentListBoxExecuteAction();
        }

        public ModelCommand EditTextBoxEscapeCommand
        {
            get { return _editTextBoxEscapeCommand; }
        }
        private bool CanExecuteEditTextBoxEscape(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Acts only when the parameter is a DataResource whose BindingTarget is a TextBox, and
        /// that TextBox is passed on. A null parameter, a different type, or a DataResource
        /// pointing at another kind of element is ignored without error.
        /// </summary>
        private void ExecuteEditTextBoxEscape(object parameter)
        {
            DataResource dr = parameter as DataResource;

            if (dr != null)
            {
                TextBox textBox = dr.BindingTarget as TextBox;
                if (textBox != null)
                {
                    (_viewModel as FilePaneRootViewModel).EscapeEditTextBoxExecuteAction(textBox);
                }
            }
        }


        // RecentTabItems...
        public ModelCommand RecentOpenCommand
        {
            get { return _recentOpenCommand; }
        }
        private bool CanExecuteRecentOpen(object parameter)
        {
            return true;
        }

        /// <summary>
        /// as gives null for anything that is not a WpfRecentEntry, so a missing or wrong
        /// CommandParameter makes the command do nothing instead of throwing.
        /// </summary>
        private void ExecuteRecentOpen(object parameter)
        {
            WpfRecentEntry entry = parameter as WpfRecentEntry;
            if (entry != null)
            {
                (_viewModel as FilePaneRootViewModel).OpenRecentExecuteAction(entry);
            }
        }

        public ModelCommand RecentRemoveCommand
        {
            get { return _recentRemoveCommand; }
        }
        private bool CanExecuteRecentRemove(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Same entry check as ExecuteRecentOpen; only a WpfRecentEntry reaches
        /// RemoveRecentExecuteAction.
        /// </summary>
        private void ExecuteRecentRemove(object parameter)
        {
            WpfRecentEntry entry = parameter as WpfRecentEntry;
            if (entry != null)
            {
                (_viewModel as FilePaneRootViewModel).RemoveRecentExecuteAction(entry);
            }
        }


        public ModelCommand RecentCopyMoveToCommand
        {
            get { return _recentCopyMoveToCommand; }
        }
        private bool CanExecuteRecentCopyMoveTo(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Same entry check; a null or mistyped parameter is dropped before
        /// CopyMoveToRecentExecuteAction.
        /// </summary>
        private void ExecuteRecentCopyMoveTo(object parameter)
        {
            WpfRecentEntry entry = parameter as WpfRecentEntry;
            if (entry != null)
            {
                (_viewModel as FilePaneRootViewModel).CopyMoveToRecentExecuteAction(entry);
            }
        }

        public ModelCommand RecentRenameCommand
        {
            get { return _recentRenameCommand; }
        }
        private bool CanExecuteRecentRename(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Same entry check; only a real WpfRecentEntry is handed to RenameRecentExecuteAction.
        /// </summary>
        private void ExecuteRecentRename(object parameter)
        {
            WpfRecentEntry entry = parameter as WpfRecentEntry;
            if (entry != null)
            {
                (_viewModel as FilePaneRootViewModel).RenameRecentExecuteAction(entry);
            }
        }

        public ModelCommand RecentDeleteCommand
        {
            get { return _recentDeleteCommand; }
        }
        private bool CanExecuteRecentDelete(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Same entry check; DeleteRecentExecuteAction is never called with null from here.
        /// </summary>
        private void ExecuteRecentDelete(object parameter)
        {
            WpfRecentEntry entry = parameter as WpfRecentEntry;
            if (entry != null)
            {
                (_viewModel as FilePaneRootViewModel).DeleteRecentExecuteAction(entry);
            }
        }

        public ModelCommand RecentPropertiesCommand
        {
            get { return _recentPropertiesCommand; }
        }
        private bool CanExecuteRecentProperties(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Same entry check before PropertiesRecentExecuteAction.
        /// </summary>
        private void ExecuteRecentProperties(object parameter)
        {
            WpfRecentEntry entry = parameter as WpfRecentEntry;
            if (entry != null)
            {
                (_viewModel as FilePaneRootViewModel).PropertiesRecentExecuteAction(entry);
            }
        }


        public ModelCommand EditTextBoxReturnCommand
        {
            get { return _eitTextBoxReturnCommand; }
        }
        private bool CanExecuteEditTextBoxReturn(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Unlike the Escape command, BindingTarget is passed on as it stands, with no check that
        /// it is a TextBox. A null DataResource does nothing, but a DataResource whose
        /// BindingTarget is null still reaches DoEditBoxLoseFocusExecuteAction.
        /// </summary>
        private void ExecuteEditTextBoxReturn(object parameter)
        {
            DataResource dr = parameter as DataResource;

            if (dr != null)
            {
                (_viewModel as FilePaneRootViewModel).DoEditBoxLoseFocusExecuteAction(dr.BindingTarget);
            }
        }


        // RootPickerEntry..
        public ModelCommand CloudOpenCommand
        {
            get { return _cloudOpenCommand; }
        }
        private bool CanExecuteCloudOpen(object parameter)
        {
            return true;
        }

        /// <summary>
        /// This calls the same view model method as ExecuteClickCloud, so both commands behave
        /// identically for the same entry.
        /// </summary>
        private void ExecuteCloudOpen(object parameter)
        {
            WpfRootPickerEntry entry = parameter as WpfRootPickerEntry;
            if (entry != null)
            {
                (_viewModel as FilePaneRootViewModel).LoginAndOpenCloudExecuteAction(entry);
            }
        }

        public ModelCommand CloudLogoutCommand
        {
            get { return _cloudLogoutCommand; }
        }
        private bool CanExecuteCloudLogout(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Only a WpfRootPickerEntry reaches LogoutExecuteAction; any other parameter is ignored.
        /// </summary>
        private void ExecuteCloudLogout(object parameter)
        {
            WpfRootPickerEntry entry = parameter as WpfRootPickerEntry;
            if (entry != null)
            {
                (_viewModel as FilePaneRootViewModel).LogoutExecuteAction(entry);
            }
        }

        public ModelCommand CloudLoginCommand
        {
            get { return _cloudLoginCommand; }
        }
        private bool CanExecuteCloudLogin(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Same entry check as the logout command, ending in LoginExecuteAction.
        /// </summary>
        private void ExecuteCloudLogin(object parameter)
        {
            WpfRootPickerEntry entry = parameter as WpfRootPickerEntry;
            if (entry != null)
            {
                (_viewModel as FilePaneRootViewModel).LoginExecuteAction(entry);
            }
        }

        public ModelCommand CloudRemoveCommand
        {
            get { return _cloudRemoveCommand; }
        }
        private bool CanExecuteCloudRemove(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Same entry check; a null parameter never reaches RemoveCloudExecuteAction.
        /// </summary>
        private void ExecuteCloudRemove(object parameter)
        {
            WpfRootPickerEntry entry = parameter as WpfRootPickerEntry;
            if (entry != null)
            {
                (_viewModel as FilePaneRootViewModel).RemoveCloudExecuteAction(entry);
            }
        }

        public ModelCommand ClickCloudCommand
        {
            get { return _clickCloudCommand; }
        }
        private bool CanExecuteClickCloud(object parameter)
        {
            return true;
        }

        /// <summary>
        /// This duplicates ExecuteCloudOpen and also logs in and opens through
        /// LoginAndOpenCloudExecuteAction.
        /// </summary>
        private void ExecuteClickCloud(object parameter)
        {
            WpfRootPickerEntry entry = parameter as WpfRootPickerEntry;
            if (entry != null)
            {
                (_viewModel as FilePaneRootViewModel).LoginAndOpenCloudExecuteAction(entry);
            }
        }

        public ModelCommand CloudEditNicknameCommand
        {
            get { return _cloudEditNicknameCommand; }
        }
        private bool CanExecuteCloudEditNickname(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Same entry check before CloudEditNicknameExecuteAction.
        /// </summary>
        private void ExecuteCloudEditNickname(object parameter)
        {
            WpfRootPickerEntry entry = parameter as WpfRootPickerEntry;
            if (entry != null)
            {
                (_viewModel as FilePaneRootViewModel).CloudEditNicknameExecuteAction(entry);
            }
        }


        public ModelCommand CloudListBoxEnterCommand
        {
            get { return _cloudListBoxEnterCommand; }
        }
        private bool CanExecuteCloudListBoxEnter(object parameter)
        {
            return true;
        }

        /// <summary>
        /// The cloud list-box key commands ignore their parameter and rely only on view model
        /// state.
        /// </summary>
        private void ExecuteCloudListBoxEnter(object parameter)
        {
            (_viewModel as FilePaneRootViewModel).EnterCloudListBoxExecuteAction();
        }

        public ModelCommand CloudListBoxUpCommand
        {
            get { return _cloudListBoxUpCommand; }
        }
        private bool CanExecuteCloudListBoxUp(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Parameter ignored; see the Enter command above.
        /// </summary>
        private void ExecuteCloudListBoxUp(object parameter)
        {
            (_viewModel as FilePaneRootViewModel).UpCloudListBoxExecuteAction();
        }


        public ModelCommand CloudListBoxDownCommand
        {
            get { return _cloudListBoxDownCommand; }
        }
        private bool CanExecuteCloudListBoxDown(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Parameter ignored; mirrors the Up command.
        /// </summary>
        private void ExecuteCloudListBoxDown(object parameter)
        {
            (_viewModel as FilePaneRootViewModel).DownCloudListBoxExecuteAction();
        }

        // Pin
        public ModelCommand PinOpenCommand
        {
            get { return _pinOpenCommand; }
        }
        private bool CanExecutePinOpen(object parameter)
        {
            return true;
        }

        /// <summary>
        /// as narrows to WpfPinEntry, so a null or mistyped parameter does nothing.
        /// </summary>
        private void ExecutePinOpen(object parameter)
        {
            WpfPinEntry entry = parameter as WpfPinEntry;
            if (entry != null)
            {
                (_viewModel as FilePaneRootViewModel).OpenPinExecuteAction(entry);
            }
        }

        public ModelCommand UnpinCommand
        {
            get { return _unpinCommand; }
        }
        private bool CanExecuteUnpin(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Same entry check as ExecutePinOpen, ending in UnpinExecuteAction.
        /// </summary>
        private void ExecuteUnpin(object parameter)
        {
            WpfPinEntry entry = parameter as WpfPinEntry;
            if (entry != null)
            {
                (_viewModel as FilePaneRootViewModel).UnpinExecuteAction(entry);
            }
        }

        public ModelCommand PinListBoxEnterCommand
        {
            get { return _pinListBoxEnterCommand; }
        }
        private bool CanExecutePinEnter(object parameter)
        {
            return true;
        }

        /// <summary>
        /// The pin list-box key commands, like the cloud and recent ones, take no parameter.
        /// </summary>
        private void ExecutePinEnter(object parameter)
        {
            (_viewModel as FilePaneRootViewModel).EnterPinListBoxExecuteAction();
        }

        public ModelCommand PinListBoxUpCommand
        {
            get { return _pinListBoxUpCommand; }
        }
        private bool CanExecutePinListBoxUp(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Parameter ignored.
        /// </summary>
        private void ExecutePinListBoxUp(object parameter)
        {
            (_viewModel as FilePaneRootViewModel).UpPinListBoxExecuteAction();
        }


        public ModelCommand PinListBoxDownCommand
        {
            get { return _pinListBoxDownCommand; }
        }
        private bool CanExecutePinListBoxDown(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Parameter ignored.
        /// </summary>
        private void ExecutePinListBoxDown(object parameter)
        {
            (_viewModel as FilePaneRootViewModel).DownPinListBoxExecuteAction();
        }


        // FilePane..
        public ModelCommand ExpandPaneCommand
        {
            get { return _expandPaneCommand; }
        }
        private bool CanExecuteExpandPane(object parameter)
        {
            return true;
        }

        private void ExecuteExpandPane(object parameter)
        {
            // The parameter must be an object array: the direct cast throws for any other type,
            // and a null parameter fails on Length. Only an array of exactly two items, a
            // DragHilightButton followed by a Button, reaches the view model. For example, a
            // three-item array is ignored even when its first two items fit, and a null in either
            // slot also means nothing happens.
            object[] parameters = (object[])parameter;
            if (parameters.Length == 2)
            {
                DragHilightButton collapsedButton = parameters[0] as DragHilightButton;
                Button expandButton = parameters[1] as Button;
                if (collapsedButton != null && expandButton != null)
                {
                    (_viewModel as FilePaneRootViewModel).ExpandFilePaneExecuteAction(collapsedButton, expandButton);
                }
            }
        }

        public ModelCommand HideFilePaneCommand
        {
            get { return _hideFilePaneCommand; }
        }
        private bool CanExecuteHideFilePane(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Hide and add-cloud ignore their parameter and delegate directly.
        /// </summary>
        private void ExecuteHideFilePane(object parameter)
        {
            (_viewModel as FilePaneRootViewModel).HideFilePaneExecuteAction();
        }


        public ModelCommand AddCloudButtonCommand
        {
            get { return _addCloudButtonCommand; }
        }
        private bool CanExecuteAddCloudButton(object parameter)
        {
            return true;
        }

        private void ExecuteAddCloudButton(object parameter)
        {
            (_viewModel as FilePaneRootViewModel).AddCloudExecuteAction();
        }

        public ModelCommand UndoCommand
        {
            get { return _undoCommand; }
        }
        /// <summary>
        /// The argument is ignored; availability is whatever CanExecuteUndoAction reports at the
        /// time it is asked.
        /// </summary>
        private bool CanExecuteUndo(object arg)
        {
            return (_viewModel as FilePaneRootViewModel).CanExecuteUndoAction();
        }

        /// <summary>
        /// The parameter is ignored.
        /// </summary>
        private void ExecuteUndo(object obj)
        {
            (_viewModel as FilePaneRootViewModel).UndoExecuteAction();
        }
    }
}
