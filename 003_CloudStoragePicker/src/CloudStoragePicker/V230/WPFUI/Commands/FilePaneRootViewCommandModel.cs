/*
 * Exposes the pane's actions as ModelCommand properties for WPF bindings, each command pairing a
 * private Execute method with a CanExecute method. The constructor builds every command once, and
 * the getters only return those instances. Each Execute method casts the inherited _viewModel to
 * FilePaneRootViewModel and forwards to one of its ExecuteAction methods. Some first filter the
 * command parameter by type: recent, cloud or pin entries, DataResource wrappers, or a two-element
 * array. Every CanExecute returns true except the Undo one, which asks the view model.
 */
using ViewModelBase = CloudStoragePickerPaneUI.ViewModelBase;
using System.Diagnostics.CodeAnalysis;
using WpfPinEntry = CloudStoragePicker.V215.WPFUI.Model.WpfPinEntry;
using CloudStoragePicker.V230.WPFUI.Model;
using CloudStoragePicker.V230.WPFUI.ViewModel;
using System.Reflection;
using System.Windows.Controls;
using System.Windows;

namespace CloudStoragePicker.V230.WPFUI.Commands
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    class FilePaneRootViewCommandModel : CommandModelBase
    {
        /// <summary>
        /// One ModelCommand per bindable action, assigned only in the constructor; each is handed
        /// out unchanged by exactly one public property below.
        /// </summary>
        ModelCommand _listBoxF2Command;
        ModelCommand _editTextBoxEscapeCommand;
        ModelCommand _eitTextBoxReturnCommand;
        ModelCommand _recentZipListBoxEnterCommand;
        ModelCommand _recentZipListBoxDownCommand;

        ModelCommand _recentOpenCommand;
        ModelCommand _recentRemoveCommand;
        ModelCommand _recentCopyMoveToCommand;
        ModelCommand _recentRenameCommand;
        ModelCommand _recentDeleteCommand;
        ModelCommand _recentPropertiesCommand;



        /// <summary>
        /// _cloudOpenCommand and _clickCloudCommand are separate instances, but their Execute
        /// methods reach the same view-model action.
        /// </summary>
        ModelCommand _cloudOpenCommand;
        ModelCommand _cloudLogoutCommand;
        ModelCommand _cloudLoginCommand;
        ModelCommand _cloudRemoveCommand;
        ModelCommand _clickCloudCommand;
        ModelCommand _cloudEditNicknameCommand;
        ModelCommand _cloudListBoxEnterCommand;
        ModelCommand _cloudListBoxUpCommand;
        ModelCommand _cloudListBoxDownCommand;

        /// <summary>
        /// _undoCommand is the only command here whose enabled state is not constant.
        /// </summary>
        ModelCommand _expandPaneCommand;
        ModelCommand _hideFilePaneCommand;
        ModelCommand _addCloudButtonCommand;
        ModelCommand _undoCommand;

        ModelCommand _pinOpenCommand;
        ModelCommand _unpinCommand;
        ModelCommand _pinListBoxEnterCommand;
        ModelCommand _pinListBoxUpCommand;
        ModelCommand _pinListBoxDownCommand;


        /// <summary>
        /// Nothing in this constructor rejects a null view model or one of another type; the
        /// analyzer rule on unchecked public arguments is suppressed instead. A bad view model
        /// shows up later, through the null casts in the Execute methods.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:VALIDATEARGUMENTSOFPUBLICMETHODS")]
        public FilePaneRootViewCommandModel(ViewModelBase viewModel)
            : base(viewModel)
        {
            // Every command is wired to its Execute/CanExecute pair here, so a new command needs a
            // field, a line here and a property, or its property returns null.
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
            _undoCommand = new ModelCommand(ExecuteUndo, CanExecuteUndo);

            _pinOpenCommand = new ModelCommand(ExecutePinOpen, CanExecutePinOpen);
            _unpinCommand = new ModelCommand(ExecuteUnpin, CanExecuteUnpin);
            _pinListBoxEnterCommand = new ModelCommand(ExecutePinEnter, CanExecutePinEnter);
            _pinListBoxUpCommand = new ModelCommand(ExecutePinListBoxUp, CanExecutePinListBoxUp);
            _pinListBoxDownCommand = new ModelCommand(ExecutePinListBoxDown, CanExecutePinListBoxDown);
        }


        public ModelCommand ListBoxF2Command
        {
            get
            {
                return _listBoxF2Command;
            }
        }

        /// <summary>
        /// Always enabled; every CanExecute in this class returns a constant true except
        /// CanExecuteUndo.
        /// </summary>
        bool CanExecuteListBoxF2(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Ignores the parameter. If _viewModel is not a FilePaneRootViewModel, the as-cast yields
        /// null and this call throws NullReferenceException; every Execute method below follows the
        /// same cast pattern.
        /// </summary>
        void ExecuteListBoxF2(object parameter)
        {
            (_viewModel as FilePaneRootViewModel).DoEditModeExecuteAction();
        }


        public ModelCommand RecentZipListBoxEnterCommand
        {
            get
            {
                return _recentZipListBoxEnterCommand;
            }
        }

        bool CanExecuteRecentListBoxEnter(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Parameterless: nothing from the command parameter is passed on, so whatever it acts on
        /// must already be held by the view model.
        /// </summary>
        void ExecuteRecentListBoxEnter(object parameter)
        {
            (_viewModel as FilePaneRootViewModel).EnterRecentListBoxExecuteAction();
        }


        public ModelCommand RecentZipListBoxDownCommand
        {
            get
            {
                return _recentZipListBoxDownCommand;
            }
        }


        bool CanExecuteRecentListBoxDown(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Also parameterless; the parameter is ignored.
        /// </summary>
        void ExecuteRecentListBoxDown(object parameter)
        {
            (_viewModel as FilePaneRootViewModel).DownRecentListBoxExecuteAction();
        }


        
        public ModelCommand EditTextBoxEscapeCommand
        {
            get
            {
                return _editTextBoxEscapeCommand;
            }
        }

        bool CanExecuteEditTextBoxEscape(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Acts only when the parameter is a DataResource whose BindingTarget is a TextBox. For any
        /// other parameter, including null, it returns without doing anything. For example, a
        /// DataResource bound to a TextBlock is ignored.
        /// </summary>
        void ExecuteEditTextBoxEscape(object parameter)
        {
            if (parameter is DataResource)
            {
                DataResource resource = parameter as DataResource;
                if (resource != null)
                {
                    // The TextBox itself, not the DataResource wrapping it, is what the view model
                    // receives.
                    if (resource.BindingTarget is TextBox)
                    {
                        TextBox textBox = resource.BindingTarget as TextBox;
                        if (textBox != null)
                        {
                            (_viewModel as FilePaneRootViewModel).EscapeEditTextBoxExecuteAction(textBox);
                        }
                    }
                }
            }
        }



        public ModelCommand RecentOpenCommand
        {
            get
            {
                return _recentOpenCommand;
            }
        }

        bool CanExecuteRecentOpen(object parameter)
        {
            return true;
        }

        /// <summary>
        /// The recent-entry commands share one shape: the parameter must be a WpfRecentEntry, and
        /// null or any other type makes the command a no-op. This one opens the entry through
        /// OpenRecentExecuteAction.
        /// </summary>
        void ExecuteRecentOpen(object parameter)
        {
            WpfRecentEntry entry = parameter as WpfRecentEntry;
            if (entry != null)
            {
                (_viewModel as FilePaneRootViewModel).OpenRecentExecuteAction(entry);
            }
        }


        public ModelCommand RecentRemoveCommand
        {
            get
            {
                return _recentRemoveCommand;
            }
        }

        bool CanExecuteRecentRemove(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Same WpfRecentEntry filter as RecentOpen; forwards to RemoveRecentExecuteAction.
        /// </summary>
        void ExecuteRecentRemove(object parameter)
        {
            WpfRecentEntry entry = parameter as WpfRecentEntry;
            if (entry != null)
            {
                (_viewModel as FilePaneRootViewModel).RemoveRecentExecuteAction(entry);
            }
        }


        public ModelCommand RecentCopyMoveToCommand
        {
            get
            {
                return _recentCopyMoveToCommand;
            }
        }

        bool CanExecuteRecentCopyMoveTo(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Same WpfRecentEntry filter; forwards to CopyMoveToRecentExecuteAction.
        /// </summary>
        void ExecuteRecentCopyMoveTo(object parameter)
        {
            WpfRecentEntry entry = parameter as WpfRecentEntry;
            if (entry != null)
            {
                (_viewModel as FilePaneRootViewModel).CopyMoveToRecentExecuteAction(entry);
            }
        }


        public ModelCommand RecentRenameCommand
        {
            get
            {
                return _recentRenameCommand;
            }
        }

        bool CanExecuteRecentRename(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Same WpfRecentEntry filter; forwards to RenameRecentExecuteAction.
        /// </summary>
        void ExecuteRecentRename(object parameter)
        {
            WpfRecentEntry entry = parameter as WpfRecentEntry;
            if (entry != null)
            {
                (_viewModel as FilePaneRootViewModel).RenameRecentExecuteAction(entry);
            }
        }

        public ModelCommand RecentDeleteCommand
        {
            get
            {
                return _recentDeleteCommand;
            }
        }

        bool CanExecuteRecentDelete(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Same WpfRecentEntry filter; forwards to DeleteRecentExecuteAction.
        /// </summary>
        void ExecuteRecentDelete(object parameter)
        {
            WpfRecentEntry entry = parameter as WpfRecentEntry;
            if (entry != null)
            {
                (_viewModel as FilePaneRootViewModel).DeleteRecentExecuteAction(entry);
            }
        }


        public ModelCommand RecentPropertiesCommand
        {
            get
            {
                return _recentPropertiesCommand;
            }
        }

        bool CanExecuteRecentProperties(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Same WpfRecentEntry filter; forwards to PropertiesRecentExecuteAction.
        /// </summary>
        void ExecuteRecentProperties(object parameter)
        {
            WpfRecentEntry entry = parameter as WpfRecentEntry;
            if (entry != null)
            {
                (_viewModel as FilePaneRootViewModel).PropertiesRecentExecuteAction(entry);
            }
        }


        /// <summary>
        /// Bindings use this property name, EditTextBoxReturnCommand, although the backing field is
        /// spelled _eitTextBoxReturnCommand.
        /// </summary>
        public ModelCommand EditTextBoxReturnCommand
        {
            get
            {
                return _eitTextBoxReturnCommand;
            }
        }

        bool CanExecuteEditTextBoxReturn(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Unlike the Escape command, this does not check the type of BindingTarget. Whatever
        /// object the DataResource holds is passed on to DoEditBoxLoseFocusExecuteAction, as long
        /// as the parameter is a DataResource at all.
        /// </summary>
        void ExecuteEditTextBoxReturn(object parameter)
        {
            if (parameter is DataResource)
            {
                DataResource resource = parameter as DataResource;
                if (resource != null)
                {
                    (_viewModel as FilePaneRootViewModel).DoEditBoxLoseFocusExecuteAction(resource.BindingTarget);
                }
            }
        }


        public ModelCommand CloudOpenCommand
        {
            get
            {
                return _cloudOpenCommand;
            }
        }

        bool CanExecuteCloudOpen(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Cloud commands require a WpfRootPickerEntry parameter, and anything else, including
        /// null, is ignored. Open and ClickCloud both call LoginAndOpenCloudExecuteAction, so
        /// binding either gives the same behaviour.
        /// </summary>
        void ExecuteCloudOpen(object parameter)
        {
            WpfRootPickerEntry entry = parameter as WpfRootPickerEntry;
            if (entry != null)
            {
                (_viewModel as FilePaneRootViewModel).LoginAndOpenCloudExecuteAction(entry);
            }
        }

        

        public ModelCommand CloudLogoutCommand
        {
            get
            {
                return _cloudLogoutCommand;
            }
        }

        bool CanExecuteCloudLogout(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Same WpfRootPickerEntry filter; forwards to LogoutExecuteAction.
        /// </summary>
        void ExecuteCloudLogout(object parameter)
        {
            WpfRootPickerEntry entry = parameter as WpfRootPickerEntry;
            if (entry != null)
            {
                (_viewModel as FilePaneRootViewModel).LogoutExecuteAction(entry);
            }
        }


        public ModelCommand CloudLoginCommand
        {
            get
            {
                return _cloudLoginCommand;
            }
        }

        bool CanExecuteCloudLogin(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Same WpfRootPickerEntry filter; forwards to LoginExecuteAction, which unlike CloudOpen
        /// is not the login-and-open action.
        /// </summary>
        void ExecuteCloudLogin(object parameter)
        {
            WpfRootPickerEntry entry = parameter as WpfRootPickerEntry;
            if (entry != null)
            {
                (_viewModel as FilePaneRootViewModel).LoginExecuteAction(entry);
            }
        }


        public ModelCommand CloudRemoveCommand
        {
            get
            {
                return _cloudRemoveCommand;
            }
        }

        bool CanExecuteCloudRemove(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Same WpfRootPickerEntry filter; forwards to RemoveCloudExecuteAction.
        /// </summary>
        void ExecuteCloudRemove(object parameter)
        {
            WpfRootPickerEntry entry = parameter as WpfRootPickerEntry;
            if (entry != null)
            {
                (_viewModel as FilePaneRootViewModel).RemoveCloudExecuteAction(entry);
            }
        }


        public ModelCommand ClickCloudCommand
        {
            get
            {
                return _clickCloudCommand;
            }
        }

        bool CanExecuteClickCloud(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Identical body to ExecuteCloudOpen.
        /// </summary>
        void ExecuteClickCloud(object parameter)
        {
            WpfRootPickerEntry entry = parameter as WpfRootPickerEntry;
            if (entry != null)
            {
                (_viewModel as FilePaneRootViewModel).LoginAndOpenCloudExecuteAction(entry);
            }
        }

        

        public ModelCommand CloudEditNicknameCommand
        {
            get
            {
                return _cloudEditNicknameCommand;
            }
        }

        bool CanExecuteCloudEditNickname(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Same WpfRootPickerEntry filter; forwards to CloudEditNicknameExecuteAction.
        /// </summary>
        void ExecuteCloudEditNickname(object parameter)
        {
            WpfRootPickerEntry entry = parameter as WpfRootPickerEntry;
            if (entry != null)
            {
                (_viewModel as FilePaneRootViewModel).CloudEditNicknameExecuteAction(entry);
            }
        }


        public ModelCommand CloudListBoxEnterCommand
        {
            get
            {
                return _cloudListBoxEnterCommand;
            }
        }

        bool CanExecuteCloudListBoxEnter(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Parameterless, like the cloud list Up and Down commands below.
        /// </summary>
        void ExecuteCloudListBoxEnter(object parameter)
        {
            (_viewModel as FilePaneRootViewModel).EnterCloudListBoxExecuteAction();
        }


        public ModelCommand CloudListBoxUpCommand
        {
            get
            {
                return _cloudListBoxUpCommand;
            }
        }

        bool CanExecuteCloudListBoxUp(object parameter)
        {
            return true;
        }



        /// <summary>
        /// Ignores the parameter and forwards to UpCloudListBoxExecuteAction.
        /// </summary>
        void ExecuteCloudListBoxUp(object parameter)
        {
            (_viewModel as FilePaneRootViewModel).UpCloudListBoxExecuteAction();
        }


        public ModelCommand CloudListBoxDownCommand
        {
            get
            {
                return _cloudListBoxDownCommand;
            }
        }

        bool CanExecuteCloudListBoxDown(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Ignores the parameter and forwards to DownCloudListBoxExecuteAction.
        /// </summary>
        void ExecuteCloudListBoxDown(object parameter)
        {
            (_viewModel as FilePaneRootViewModel).DownCloudListBoxExecuteAction();
        }

        public ModelCommand PinOpenCommand
        {
            get
            {
                return _pinOpenCommand;
            }
        }

        bool CanExecutePinOpen(object parameter)
        {
            return true;
        }

        /// <summary>
        /// The parameter must be a WpfPinEntry, the V215 model type brought in by the alias at the
        /// top of the file; any other object or null is ignored.
        /// </summary>
        void ExecutePinOpen(object parameter)
        {
            WpfPinEntry entry = parameter as WpfPinEntry;
            if (entry != null)
            {
                (_viewModel as FilePaneRootViewModel).OpenPinExecuteAction(entry);
            }
        }

        public ModelCommand UnpinCommand
        {
            get
            {
                return _unpinCommand;
            }
        }

        bool CanExecuteUnpin(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Same WpfPinEntry filter as PinOpen; forwards to UnpinExecuteAction.
        /// </summary>
        void ExecuteUnpin(object parameter)
        {
            WpfPinEntry entry = parameter as WpfPinEntry;
            if (entry != null)
            {
                (_viewModel as FilePaneRootViewModel).UnpinExecuteAction(entry);
            }
        }


        public ModelCommand PinListBoxEnterCommand
        {
            get
            {
                return _pinListBoxEnterCommand;
            }
        }

        bool CanExecutePinEnter(object parameter)
        {
            return true;
        }

        /// <summary>
        /// The pin list Enter, Up and Down commands ignore their parameter.
        /// </summary>
        void ExecutePinEnter(object parameter)
        {
            (_viewModel as FilePaneRootViewModel).EnterPinListBoxExecuteAction();
        }


        public ModelCommand PinListBoxUpCommand
        {
            get
            {
                return _pinListBoxUpCommand;
            }
        }

        bool CanExecutePinListBoxUp(object parameter)
        {
            return true;
        }


        void ExecutePinListBoxUp(object parameter)
        {
            (_viewModel as FilePaneRootViewModel).UpPinListBoxExecuteAction();
        }


        public ModelCommand PinListBoxDownCommand
        {
            get
            {
                return _pinListBoxDownCommand;
            }
        }

        bool CanExecutePinListBoxDown(object parameter)
        {
            return true;
        }

        void ExecutePinListBoxDown(object parameter)
        {
            (_viewModel as FilePaneRootViewModel).DownPinListBoxExecuteAction();
        }


        public ModelCommand ExpandPaneCommand
        {
            get
            {
                return _expandPaneCommand;
            }
        }

        bool CanExecuteExpandPane(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Expects an object[] with exactly two items: [0] a DragHilightButton and [1] a Button. A
        /// non-array parameter makes the cast throw InvalidCastException, and a null parameter
        /// makes the Length check throw NullReferenceException. An array of another length, or
        /// items of the wrong types, is ignored. Example: { dragButton, button } calls
        /// ExpandFilePaneExecuteAction(dragButton, button), while { button, dragButton } fails the
        /// DragHilightButton test on [0] and does nothing.
        /// </summary>
        void ExecuteExpandPane(object parameter)
        {
            object[] parameters = (object[])parameter;
            if (parameters.Length == 2)
            {
                DragHilightButton dragHilightButton = parameters[0] as DragHilightButton;
                Button button = parameters[1] as Button;
                if (dragHilightButton != null && button != null)
                {
                    (_viewModel as FilePaneRootViewModel).ExpandFilePaneExecuteAction(dragHilightButton, button);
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

        bool CanExecuteHideFilePane(object parameter)
        {
            return true;
        }



        /// <summary>
        /// Ignores the parameter and forwards to HideFilePaneExecuteAction.
        /// </summary>
        void ExecuteHideFilePane(object parameter)
        {
            (_viewModel as FilePaneRootViewModel).HideFilePaneExecuteAction();
        }

        public ModelCommand AddCloudButtonCommand
        {
            get
            {
                return _addCloudButtonCommand;
            }
        }

        bool CanExecuteAddCloudButton(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Ignores the parameter and forwards to AddCloudExecuteAction.
        /// </summary>
        void ExecuteAddCloudButton(object parameter)
        {
            (_viewModel as FilePaneRootViewModel).AddCloudExecuteAction();
        }

        public ModelCommand UndoCommand
        {
            get
            {
                return _undoCommand;
            }
        }

        /// <summary>
        /// Undo is enabled exactly when the view model's CanExecuteUndoAction returns true. The
        /// same as-cast is used here, so a view model of another type makes this query throw as
        /// well, not just execution.
        /// </summary>
        bool CanExecuteUndo(object arg)
        {
            return (_viewModel as FilePaneRootViewModel).CanExecuteUndoAction();
        }

        void ExecuteUndo(object obj)
        {
            (_viewModel as FilePaneRootViewModel).UndoExecuteAction();
        }
    }
}
