/*
 * Exposes the file pane's keyboard, menu and button actions as bindable ModelCommand properties,
 * each built once in the constructor from an execute/can-execute pair. Each execute handler checks
 * that its parameter is the type it expects (a recent, cloud root or pinned entry, a DataResource,
 * or an object array) and, when the check passes, forwards it to the matching action on the view
 * model held by the base class, cast to FilePaneRootViewModel. Handlers that take no parameter
 * forward at once. Only the undo command asks the view model whether it may run; every other
 * can-execute returns true, so those commands stay enabled and drop unsuitable input inside their
 * execute handlers instead.
 */
using CloudStoragePickerPaneUI.V260.WPFUI.Model;
using CloudStoragePickerPaneUI.V260.WPFUI.ViewModel;
using CloudStoragePickerPaneUI.V260.WPFUI.ViewModel.FilePane;
using System.Reflection;
using WpfRootPickerEntry = CloudStoragePickerPaneUI.WPFUI.Model.WpfRootPickerEntry;
using System.Windows.Controls;

namespace CloudStoragePickerPaneUI.V260.WPFUI.Commands.FilePane
{
    [Obfuscation(Exclude =true, ApplyToMembers = true)]
    class FilePaneRootViewCommandModel : CommandModelBase
    {
        /// <summary>
        /// Each command field is assigned once in the constructor and returned unchanged by the
        /// get-only property of the matching name.
        /// </summary>
        ModelCommand _listBoxF2Command;
        ModelCommand _editTextBoxEscapeCommand;
        /// <summary>
        /// Backs the EditTextBoxReturnCommand property further down.
        /// </summary>
        ModelCommand _eitTextBoxReturnCommand;
        /// <summary>
        /// These two back RecentZipListBoxEnterCommand and RecentZipListBoxDownCommand; the recent
        /// list has a Down command but no Up command, unlike the cloud and pin lists.
        /// </summary>
        ModelCommand _recentZipListBoxEnterCommand;
        ModelCommand _recentZipListBoxDownCommand;
        ModelCommand _recentOpenCommand;
        ModelCommand _recentRemoveCommand;
        ModelCommand _recentPinToQuickAccessCommand;
        ModelCommand _recentCopyMoveToCommand;
        ModelCommand _recentRenameCommand;
        ModelCommand _recentDeleteCommand;
        ModelCommand _recentPropertiesCommand;
        /// <summary>
        /// _cloudOpenCommand and _clickCloudCommand end up in the same view-model action,
        /// LoginAndOpenCloudExecuteAction.
        /// </summary>
        ModelCommand _cloudOpenCommand;
        ModelCommand _cloudLogoutCommand;
        ModelCommand _cloudLoginCommand;
        ModelCommand _cloudRemoveCommand;
        ModelCommand _clickCloudCommand;
        ModelCommand _cloudEditNicknameCommand;
        ModelCommand _refreshQuotaCommand;
        ModelCommand _emptyTrashCommand;
        ModelCommand _cloudListBoxEnterCommand;
        ModelCommand _cloudListBoxUpCommand;
        ModelCommand _cloudListBoxDownCommand;
        ModelCommand _expandPaneCommand;
        ModelCommand _hideFilePaneCommand;
        ModelCommand _addCloudButtonCommand;
        /// <summary>
        /// The only command whose availability depends on view-model state rather than being fixed
        /// at true.
        /// </summary>
        ModelCommand _undoCommand;
        ModelCommand _pinOpenCommand;
        ModelCommand _unpinCommand;
        ModelCommand _pinListBoxEnterCommand;
        ModelCommand _pinListBoxUpCommand;
        ModelCommand _pinListBoxDownCommand;

        /// <summary>
        /// The view model goes to the base class first; the handlers passed to each ModelCommand
        /// are instance methods that read _viewModel when the command runs, not when it is built.
        /// </summary>
        public FilePaneRootViewCommandModel(ViewModelBase viewModel) : base(viewModel)
        {
            // The order of construction has no effect, since no command refers to another.
            _listBoxF2Command               = new ModelCommand(ExecuteListBoxF2              , CanExecuteListBoxF2);
            _recentZipListBoxEnterCommand   = new ModelCommand(ExecuteRecentListBoxEnter     , CanExecuteRecentListBoxEnter);
            _recentZipListBoxDownCommand    = new ModelCommand(ExecuteRecentListBoxDown      , CanExecuteRecentListBoxDown);
            _editTextBoxEscapeCommand       = new ModelCommand(ExecuteEditTextBoxEscape      , CanExecuteEditTextBoxEscape);
            _eitTextBoxReturnCommand        = new ModelCommand(ExecuteEditTextBoxReturn      , CanExecuteEditTextBoxReturn);
            _recentOpenCommand              = new ModelCommand(ExecuteRecentOpen             , CanExecuteRecentOpen);
            _recentRemoveCommand            = new ModelCommand(ExecuteRecentRemove           , CanExecuteRecentRemove);
            _recentPinToQuickAccessCommand  = new ModelCommand(ExecuteRecentPinToQuickAccess , CanExecuteRecentPinToQuickAccess);
            _recentCopyMoveToCommand        = new ModelCommand(ExecuteRecentCopyMoveTo       , CanExecuteRecentCopyMoveTo);
            _recentRenameCommand            = new ModelCommand(ExecuteRecentRename           , CanExecuteRecentRename);
            _recentDeleteCommand            = new ModelCommand(ExecuteRecentDelete           , CanExecuteRecentDelete);
            _recentPropertiesCommand        = new ModelCommand(ExecuteRecentProperties       , CanExecuteRecentProperties);
            _cloudOpenCommand               = new ModelCommand(ExecuteCloudOpen              , CanExecuteCloudOpen);
            _cloudLogoutCommand             = new ModelCommand(ExecuteCloudLogout            , CanExecuteCloudLogout);
            _cloudLoginCommand              = new ModelCommand(ExecuteCloudLogin             , CanExecuteCloudLogin);
            _cloudRemoveCommand             = new ModelCommand(ExecuteCloudRemove            , CanExecuteCloudRemove);
            _clickCloudCommand              = new ModelCommand(ExecuteClickCloud             , CanExecuteClickCloud);
            _cloudEditNicknameCommand       = new ModelCommand(ExecuteCloudEditNickname      , CanExecuteCloudEditNickname);
            _refreshQuotaCommand            = new ModelCommand(ExecuteRefreshQuota           , CanExecuteRefreshQuota);
            _emptyTrashCommand              = new ModelCommand(ExecuteEmptyTrash             , CanExecuteEmptyTrash);
            _cloudListBoxEnterCommand       = new ModelCommand(ExecuteCloudListBoxEnter      , CanExecuteCloudListBoxEnter);
            _cloudListBoxUpCommand          = new ModelCommand(ExecuteCloudListBoxUp         , CanExecuteCloudListBoxUp);
            _cloudListBoxDownCommand        = new ModelCommand(ExecuteCloudListBoxDown       , CanExecuteCloudListBoxDown);
            _expandPaneCommand              = new ModelCommand(ExecuteExpandPane             , CanExecuteExpandPane);
            _hideFilePaneCommand            = new ModelCommand(ExecuteHideFilePane           , CanExecuteHideFilePane);
            _addCloudButtonCommand          = new ModelCommand(ExecuteAddCloudButton         , CanExecuteAddCloudButton);
            _undoCommand                    = new ModelCommand(ExecuteUndo                   , CanExecuteUndo);
            _pinOpenCommand                 = new ModelCommand(ExecutePinOpen                , CanExecutePinOpen);
            _unpinCommand                   = new ModelCommand(ExecuteUnpin                  , CanExecuteUnpin);
            _pinListBoxEnterCommand         = new ModelCommand(ExecutePinEnter               , CanExecutePinEnter);
            _pinListBoxUpCommand            = new ModelCommand(ExecutePinListBoxUp           , CanExecutePinListBoxUp);
            _pinListBoxDownCommand          = new ModelCommand(ExecutePinListBoxDown         , CanExecutePinListBoxDown);
        }

        [Obfuscation(Exclude = true)]
        public ModelCommand ListBoxF2Command
        {
            get { return _listBoxF2Command; }
        }

        /// <summary>
        /// Always true, so F2 is never disabled here; whether anything enters edit mode is left to
        /// DoEditModeExecuteAction.
        /// </summary>
        bool CanExecuteListBoxF2(object parameter)
        {
            return true;
        }
        /// <summary>
        /// Ignores the parameter; the view model works from its own state to pick what to edit.
        /// </summary>
        void ExecuteListBoxF2(object parameter)
        {
            (_viewModel as FilePaneRootViewModel).DoEditModeExecuteAction();
        }

        [Obfuscation(Exclude = true)]
        public ModelCommand RecentZipListBoxEnterCommand
        {
            get { return _recentZipListBoxEnterCommand; }
        }
        bool CanExecuteRecentListBoxEnter(object parameter)
        {
            return true;
        }
        /// <summary>
        /// Parameterless, so Enter acts on whatever the view model tracks for the recent list, not
        /// on an item passed with the key press.
        /// </summary>
        void ExecuteRecentListBoxEnter(object parameter)
        {
            (_viewModel as FilePaneRootViewModel).EnterRecentListBoxExecuteAction();
            
        }

        [Obfuscation(Exclude = true)]
        public ModelCommand RecentZipListBoxDownCommand
        {
            get { return _recentZipListBoxDownCommand; }
        }
        bool CanExecuteRecentListBoxDown(object parameter)
        {
            return true;
        }
        /// <summary>
        /// Like Enter, the parameter is ignored and the view model moves within the recent list on
        /// its own state.
        /// </summary>
        void ExecuteRecentListBoxDown(object parameter)
        {
            (_viewModel as FilePaneRootViewModel).DownRecentListBoxExecuteAction();
        }

        [Obfuscation(Exclude = true)]
        public ModelCommand EditTextBoxEscapeCommand
        {
            get { return _editTextBoxEscapeCommand; }
        }
        bool CanExecuteEditTextBoxEscape(object parameter)
        {
            return true;
        }
        /// <summary>
        /// Unwraps twice: the parameter must be a DataResource and its BindingTarget must be a
        /// TextBox, and if either check fails the key press is ignored. For example, a DataResource
        /// whose BindingTarget is a string does nothing.
        /// </summary>
        void ExecuteEditTextBoxEscape(object parameter)
        {
            var dataResource = parameter as DataResource;
            if (dataResource != null)
            {
                var textBox = dataResource.BindingTarget as System.Windows.Controls.TextBox;
                if (textBox != null)
                {
                    (_viewModel as FilePaneRootViewModel).EscapeEditTextBoxExecuteAction(textBox);
                }
            }
        }

        [Obfuscation(Exclude = true)]
        public ModelCommand RecentOpenCommand
        {
            get { return _recentOpenCommand; }
        }
        bool CanExecuteRecentOpen(object parameter)
        {
            return true;
        }
        /// <summary>
        /// Open, Remove, PinToQuickAccess, CopyMoveTo, Rename, Delete and Properties all follow
        /// this pattern: cast the parameter to WpfRecentEntry and call the view-model action only
        /// when the cast succeeds, so a null or differently typed parameter is a no-op.
        /// </summary>
        void ExecuteRecentOpen(object parameter)
        {
            var wpfRecentEntry = parameter as WpfRecentEntry;
            if (wpfRecentEntry != null)
            {
                (_viewModel as FilePaneRootViewModel).OpenRecentExecuteAction(wpfRecentEntry);
            }
        }

        [Obfuscation(Exclude = true)]
        public ModelCommand RecentRemoveCommand
        {
            get { return _recentRemoveCommand; }
        }

        /// <summary>
        /// Declared next to RecentRemoveCommand; both handler pairs follow below.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public ModelCommand RecentPinToQuickAccessCommand
        {
            get { return _recentPinToQuickAccessCommand; }
        }


        bool CanExecuteRecentRemove(object parameter)
        {
            return true;
        }
        void ExecuteRecentRemove(object parameter)
        {
            var wpfRecentEntry = parameter as WpfRecentEntry;
            if (wpfRecentEntry != null)
            {
                (_viewModel as FilePaneRootViewModel).RemoveRecentExecuteAction(wpfRecentEntry);
            }
        }

        bool CanExecuteRecentPinToQuickAccess(object parameter)
        {
            return true;
        }
        /// <summary>
        /// Same WpfRecentEntry guard as RecentOpen, forwarding to the view model's quick-access pin
        /// action.
        /// </summary>
        void ExecuteRecentPinToQuickAccess(object parameter)
        {
            var wpfRecentEntry = parameter as WpfRecentEntry;
            if (wpfRecentEntry != null)
            {
                (_viewModel as FilePaneRootViewModel).PinToQuickAccessRecentExecuteAction(wpfRecentEntry);
            }
        }

        [Obfuscation(Exclude = true)]
        public ModelCommand RecentCopyMoveToCommand
        {
            get { return _recentCopyMoveToCommand; }
        }
        bool CanExecuteRecentCopyMoveTo(object parameter)
        {
            return true;
        }
        void ExecuteRecentCopyMoveTo(object parameter)
        {
            var wpfRecentEntry = parameter as WpfRecentEntry;
            if (wpfRecentEntry != null)
            {
                (_viewModel as FilePaneRootViewModel).CopyMoveToRecentExecuteAction(wpfRecentEntry);
            }
        }

        [Obfuscation(Exclude = true)]
        public ModelCommand RecentRenameCommand
        {
            get { return _recentRenameCommand; }
        }
        bool CanExecuteRecentRename(object parameter)
        {
            return true;
        }
        void ExecuteRecentRename(object parameter)
        {
            var wpfRecentEntry = parameter as WpfRecentEntry;
            if (wpfRecentEntry != null)
            {
                (_viewModel as FilePaneRootViewModel).RenameRecentExecuteAction(wpfRecentEntry);
            }
        }

        [Obfuscation(Exclude = true)]
        public ModelCommand RecentDeleteCommand
        {
            get { return _recentDeleteCommand; }
        }
        bool CanExecuteRecentDelete(object parameter)
        {
            return true;
        }
        /// <summary>
        /// Forwards to DeleteRecentExecuteAction, which is a separate view-model action from
        /// RemoveRecentExecuteAction; this handler does not choose between them, the bound command
        /// does.
        /// </summary>
        void ExecuteRecentDelete(object parameter)
        {
            var wpfRecentEntry = parameter as WpfRecentEntry;
            if (wpfRecentEntry != null)
            {
                (_viewModel as FilePaneRootViewModel).DeleteRecentExecuteAction(wpfRecentEntry);
            }
        }

        [Obfuscation(Exclude = true)]
        public ModelCommand RecentPropertiesCommand
        {
            get { return _recentPropertiesCommand; }
        }
        bool CanExecuteRecentProperties(object parameter)
        {
            return true;
        }
        void ExecuteRecentProperties(object parameter)
        {
            var wpfRecentEntry = parameter as WpfRecentEntry;
            if (wpfRecentEntry != null)
            {
                (_viewModel as FilePaneRootViewModel).PropertiesRecentExecuteAction(wpfRecentEntry);
            }
        }

        [Obfuscation(Exclude = true)]
        public ModelCommand EditTextBoxReturnCommand
        {
            get { return _eitTextBoxReturnCommand; }
        }
        bool CanExecuteEditTextBoxReturn(object parameter)
        {
            return true;
        }
        /// <summary>
        /// Unlike the Escape handler, passes BindingTarget through without checking its type, so
        /// DoEditBoxLoseFocusExecuteAction receives whatever object the DataResource carried, null
        /// included.
        /// </summary>
        void ExecuteEditTextBoxReturn(object parameter)
        {
            var dataResource = parameter as DataResource;
            if (dataResource != null)
            {
                (_viewModel as FilePaneRootViewModel).DoEditBoxLoseFocusExecuteAction(dataResource.BindingTarget);
            }
        }

        [Obfuscation(Exclude = true)]
        public ModelCommand CloudOpenCommand
        {
            get { return _cloudOpenCommand; }
        }
        bool CanExecuteCloudOpen(object parameter)
        {
            return true;
        }
        /// <summary>
        /// WpfRootPickerEntry is the alias at the top of the file, naming the type in
        /// CloudStoragePickerPaneUI.WPFUI.Model rather than one in the V260 model namespace.
        /// </summary>
        void ExecuteCloudOpen(object parameter)
        {
            var wpfRootPickerEntry = parameter as WpfRootPickerEntry;
            if (wpfRootPickerEntry != null)
            {
                (_viewModel as FilePaneRootViewModel).LoginAndOpenCloudExecuteAction(wpfRootPickerEntry);
            }
        }

        [Obfuscation(Exclude = true)]
        public ModelCommand CloudLogoutCommand
        {
            get { return _cloudLogoutCommand; }
        }
        bool CanExecuteCloudLogout(object parameter)
        {
            return true;
        }
        void ExecuteCloudLogout(object parameter)
        {
            var wpfRootPickerEntry = parameter as WpfRootPickerEntry;
            if (wpfRootPickerEntry != null)
            {
                (_viewModel as FilePaneRootViewModel).LogoutExecuteAction(wpfRootPickerEntry);
            }
        }

        [Obfuscation(Exclude = true)]
        public ModelCommand CloudLoginCommand
        {
            get { return _cloudLoginCommand; }
        }
        bool CanExecuteCloudLogin(object parameter)
        {
            return true;
        }
        /// <summary>
        /// Calls LoginExecuteAction only; CloudOpen and ClickCloud go through
        /// LoginAndOpenCloudExecuteAction instead.
        /// </summary>
        void ExecuteCloudLogin(object parameter)
        {
            var wpfRootPickerEntry = parameter as WpfRootPickerEntry;
            if (wpfRootPickerEntry != null)
            {
                (_viewModel as FilePaneRootViewModel).LoginExecuteAction(wpfRootPickerEntry);
            }
        }

        [Obfuscation(Exclude = true)]
        public ModelCommand CloudRemoveCommand
        {
            get { return _cloudRemoveCommand; }
        }
        bool CanExecuteCloudRemove(object parameter)
        {
            return true;
        }
        void ExecuteCloudRemove(object parameter)
        {
            var wpfRootPickerEntry = parameter as WpfRootPickerEntry;
            if (wpfRootPickerEntry != null)
            {
                (_viewModel as FilePaneRootViewModel).RemoveCloudExecuteAction(wpfRootPickerEntry);
            }
        }

        [Obfuscation(Exclude = true)]
        public ModelCommand ClickCloudCommand
        {
            get { return _clickCloudCommand; }
        }
        bool CanExecuteClickCloud(object parameter)
        {
            return true;
        }
        /// <summary>
        /// Same action and guard as CloudOpen, so clicking a cloud entry and choosing Open on it
        /// reach the view model identically.
        /// </summary>
        void ExecuteClickCloud(object parameter)
        {
            var wpfRootPickerEntry = parameter as WpfRootPickerEntry;
            if (wpfRootPickerEntry != null)
            {
                (_viewModel as FilePaneRootViewModel).LoginAndOpenCloudExecuteAction(wpfRootPickerEntry);
            }
        }

        [Obfuscation(Exclude = true)]
        public ModelCommand CloudEditNicknameCommand
        {
            get { return _cloudEditNicknameCommand; }
        }
        bool CanExecuteCloudEditNickname(object parameter)
        {
            return true;
        }
        void ExecuteCloudEditNickname(object parameter)
        {
            var wpfRootPickerEntry = parameter as WpfRootPickerEntry;
            if (wpfRootPickerEntry != null)
            {
                (_viewModel as FilePaneRootViewModel).CloudEditNicknameExecuteAction(wpfRootPickerEntry);
            }
        }

        [Obfuscation(Exclude = true)]
        public ModelCommand RefreshQuotaCommand
        {
            get { return _refreshQuotaCommand; }
        }

        /// <summary>
        /// Backs the empty-trash action; its handlers follow the refresh-quota handlers below.
        /// </summary>
        public ModelCommand EmptyTrashCommand
        {
            get { return _emptyTrashCommand; }
        }
        bool CanExecuteRefreshQuota(object parameter)
        {
            return true;
        }
        /// <summary>
        /// The local is named wpfRecentEntry but holds a WpfRootPickerEntry: quota refresh and
        /// empty trash both act on a cloud root entry, not a recent item.
        /// </summary>
        void ExecuteRefreshQuota(object parameter)
        {
            var wpfRecentEntry = parameter as WpfRootPickerEntry;
            if (wpfRecentEntry != null)
            {
                (_viewModel as FilePaneRootViewModel).DoRefreshQuotaExecuteAction(wpfRecentEntry);
            }
        }

        bool CanExecuteEmptyTrash(object parameter)
        {
            return true;
        }
        void ExecuteEmptyTrash(object parameter)
        {
            var wpfRecentEntry = parameter as WpfRootPickerEntry;
            if (wpfRecentEntry != null)
            {
                (_viewModel as FilePaneRootViewModel).DoEmptyTrashExecuteAction(wpfRecentEntry);
            }
        }

        [Obfuscation(Exclude = true)]
        public ModelCommand CloudListBoxEnterCommand
        {
            get { return _cloudListBoxEnterCommand; }
        }
        bool CanExecuteCloudListBoxEnter(object parameter)
        {
            return true;
        }
        /// <summary>
        /// Parameterless, like the recent and pin list Enter keys; the view model works from its
        /// own state for the cloud list.
        /// </summary>
        void ExecuteCloudListBoxEnter(object parameter)
        {
            (_viewModel as FilePaneRootViewModel).EnterCloudListBoxExecuteAction();

        }

        [Obfuscation(Exclude = true)]
        public ModelCommand CloudListBoxUpCommand
        {
            get { return _cloudListBoxUpCommand; }
        }
        bool CanExecuteCloudListBoxUp(object parameter)
        {
            return true;
        }
        /// <summary>
        /// Up and Down on the cloud list take no parameter; moving within the list is done entirely
        /// by the view model.
        /// </summary>
        void ExecuteCloudListBoxUp(object parameter)
        {
            (_viewModel as FilePaneRootViewModel).UpCloudListBoxExecuteAction();
        }

        [Obfuscation(Exclude = true)]
        public ModelCommand CloudListBoxDownCommand
        {
            get { return _cloudListBoxDownCommand; }
        }
        bool CanExecuteCloudListBoxDown(object parameter)
        {
            return true;
        }
        void ExecuteCloudListBoxDown(object parameter)
        {
            (_viewModel as FilePaneRootViewModel).DownCloudListBoxExecuteAction();
        }

        [Obfuscation(Exclude = true)]
        public ModelCommand PinOpenCommand
        {
            get { return _pinOpenCommand; }
        }
        bool CanExecutePinOpen(object parameter)
        {
            return true;
        }
        /// <summary>
        /// Requires a WpfPinEntry; any other parameter, including a recent or cloud entry, is
        /// ignored.
        /// </summary>
        void ExecutePinOpen(object parameter)
        {
            var wpfPinEntry = parameter as WpfPinEntry;
            if (wpfPinEntry != null)
            {
                (_viewModel as FilePaneRootViewModel).OpenPinExecuteAction(wpfPinEntry);
            }
        }

        [Obfuscation(Exclude = true)]
        public ModelCommand UnpinCommand
        {
            get { return _unpinCommand; }
        }
        bool CanExecuteUnpin(object parameter)
        {
            return true;
        }
        /// <summary>
        /// Same WpfPinEntry guard as PinOpen.
        /// </summary>
        void ExecuteUnpin(object parameter)
        {
            var wpfPinEntry = parameter as WpfPinEntry;
            if (wpfPinEntry != null)
            {
                (_viewModel as FilePaneRootViewModel).UnpinExecuteAction(wpfPinEntry);
            }
        }

        [Obfuscation(Exclude = true)]
        public ModelCommand PinListBoxEnterCommand
        {
            get { return _pinListBoxEnterCommand; }
        }
        bool CanExecutePinEnter(object parameter)
        {
            return true;
        }
        /// <summary>
        /// Parameterless, matching the cloud and recent list Enter handlers.
        /// </summary>
        void ExecutePinEnter(object parameter)
        {
            (_viewModel as FilePaneRootViewModel).EnterPinListBoxExecuteAction();
        }

        [Obfuscation(Exclude = true)]
        public ModelCommand PinListBoxUpCommand
        {
            get { return _pinListBoxUpCommand; }
        }
        bool CanExecutePinListBoxUp(object parameter)
        {
            return true;
        }
        void ExecutePinListBoxUp(object parameter)
        {
            (_viewModel as FilePaneRootViewModel).UpPinListBoxExecuteAction();
        }

        [Obfuscation(Exclude = true)]
        public ModelCommand PinListBoxDownCommand
        {
            get { return _pinListBoxDownCommand; }
        }
        bool CanExecutePinListBoxDown(object parameter)
        {
            return true;
        }
        void ExecutePinListBoxDown(object parameter)
        {
            (_viewModel as FilePaneRootViewModel).DownPinListBoxExecuteAction();
        }

        [Obfuscation(Exclude = true)]
        public ModelCommand ExpandPaneCommand
        {
            get { return _expandPaneCommand; }
        }
        bool CanExecuteExpandPane(object parameter)
        {
            return true;
        }
        /// <summary>
        /// The parameter must be a non-null object[], since it is cast directly; a length other
        /// than 2 or an element of the wrong type makes the call a no-op. For example, {
        /// dragHilightButton, button } calls ExpandFilePaneExecuteAction with both, while { button,
        /// dragHilightButton } does nothing because neither cast matches its position.
        /// </summary>
        void ExecuteExpandPane(object parameter)
        {
            var parameters = (object[])parameter;
            if (parameters.Length == 2)
            {
                // The first element is held in a local named checkBox but must be a
                // DragHilightButton.
                var checkBox = parameters[0] as DragHilightButton;
                var button = parameters[1] as Button;
                if (checkBox != null && button != null)
                {
                    (_viewModel as FilePaneRootViewModel).ExpandFilePaneExecuteAction(checkBox, button);
                }
            }
        }

        [Obfuscation(Exclude = true)]
        public ModelCommand HideFilePaneCommand
        {
            get { return _hideFilePaneCommand; }
        }
        bool CanExecuteHideFilePane(object parameter)
        {
            return true;
        }
        /// <summary>
        /// Takes no parameter; the view model hides the pane from its own state.
        /// </summary>
        void ExecuteHideFilePane(object parameter)
        {
            (_viewModel as FilePaneRootViewModel).HideFilePaneExecuteAction();
        }

        [Obfuscation(Exclude = true)]
        public ModelCommand AddCloudButtonCommand
        {
            get { return _addCloudButtonCommand; }
        }
        bool CanExecuteAddCloudButton(object parameter)
        {
            return true;
        }
        /// <summary>
        /// Takes no parameter and forwards to AddCloudExecuteAction.
        /// </summary>
        void ExecuteAddCloudButton(object parameter)
        {
            (_viewModel as FilePaneRootViewModel).AddCloudExecuteAction();
        }




        [Obfuscation(Exclude = true)]
        public ModelCommand UndoCommand
        {
            get { return _undoCommand; }
        }

        /// <summary>
        /// Availability comes entirely from CanExecuteUndoAction, making this the only can-execute
        /// in the class that can return false.
        /// </summary>
        bool CanExecuteUndo(object arg)
        {
            return (_viewModel as FilePaneRootViewModel).CanExecuteUndoAction();
        }

        /// <summary>
        /// Ignores its argument; the view model works from its own undo state.
        /// </summary>
        void ExecuteUndo(object obj)
        {
            (_viewModel as FilePaneRootViewModel).UndoExecuteAction();
        }


    }
}
