/*
 * Exposes the commands that the file pane root view binds to for the recent and zip lists, the
 * cloud list, the pin list, the inline edit text box, the pane expand button, the add-cloud button
 * and undo. The constructor creates every ModelCommand once, and each property returns that same
 * instance. Each execute handler checks the shape of the command parameter and returns silently
 * when it does not match. Otherwise it forwards to one method on the view model, read through
 * _viewModel as FilePaneRootViewModel. Every can-execute predicate returns true except undo's,
 * which asks the view model, so the other commands stay enabled and their inputs are checked only
 * when they run.
 */
using System.Windows.Controls;
using CloudStoragePicker.V220.WPFUI.Model;
using CloudStoragePicker.V220.WPFUI.ViewModel;
using WpfPinEntry = CloudStoragePicker.V215.WPFUI.Model.WpfPinEntry;
using WpfRecentEntry = CloudStoragePicker.V215.WPFUI.Model.WpfRecentEntry;

namespace CloudStoragePicker.V220.WPFUI.Commands
{
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    internal class FilePaneRootViewCommandModel : CommandModelBase
    {

        /// <summary>
        /// Passes the view model to the base class and builds each command once from its execute
        /// and can-execute pair. Every handler below reads the view model as FilePaneRootViewModel,
        /// so with a view model of another type the as-cast yields null and any executed command
        /// throws NullReferenceException.
        /// </summary>
        public FilePaneRootViewCommandModel(ViewModelBase viewModel)
          : base(viewModel)
        {
            _listBoxF2Command = new ModelCommand(ExecuteListBoxF2, CanExecuteListBoxF2);
            _recentZipListBoxEnterCommand = new ModelCommand(ExecuteRecentListBoxEnter, CanExecuteRecentListBoxEnter);
            _recentZipListBoxDownCommand = new ModelCommand(ExecuteRecentListBoxDown, CanExecuteRecentListBoxDown);

            _editTextBoxEscapeCommand = new ModelCommand(ExecuteEditTextBoxEscape, CanExecuteEditTextBoxEscape);
            // The EditTextBoxReturnCommand property returns this field.
            _eitTextBoxReturnCommand = new ModelCommand(ExecuteEditTextBoxReturn, CanExecuteEditTextBoxReturn);

            _recentOpenCommand = new ModelCommand(ExecuteRecentOpen, CanExecuteRecentOpen);
            _recentRemoveCommand = new ModelCommand(ExecuteRecentRemove, CanExecuteRecentRemove);
            _recentCopyMoveToCommand = new ModelCommand(ExecuteRecentCopyMoveTo, CanExecuteRecentCopyMoveTo);
            _recentRenameCommand = new ModelCommand(ExecuteRecentRename, CanExecuteRecentRename);
            _recentDeleteCommand = new ModelCommand(ExecuteRecentDelete, CanExecuteRecentDelete);
            _recentPropertiesCommand = new ModelCommand(ExecuteRecentProperties, CanExecuteRecentProperties);

            // CloudOpenCommand and ClickCloudCommand both end in LoginAndOpenCloudExecuteAction,
            // so a context-menu open and a click on a cloud entry take the same path.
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

            _addCloudButtonCommand = new ModelCommand(ExecuteAddCloudButton, CanExecuteAddCloudButton);

            // The only command whose can-execute is not a constant true; see CanExecuteUndo.
            _undoCommand = new ModelCommand(ExecuteUndo, CanExecuteUndo);

            _pinOpenCommand = new ModelCommand(ExecutePinOpen, CanExecutePinOpen);
            _unpinCommand = new ModelCommand(ExecuteUnpin, CanExecuteUnpin);
            _pinListBoxEnterCommand = new ModelCommand(ExecutePinEnter, CanExecutePinEnter);
            _pinListBoxUpCommand = new ModelCommand(ExecutePinListBoxUp, CanExecutePinListBoxUp);
            _pinListBoxDownCommand = new ModelCommand(ExecutePinListBoxDown, CanExecutePinListBoxDown);
        }


        #region ListboxF2(임의의 이름 변경)
        /// <summary>
        /// Backing field for ListBoxF2Command. The property has no setter and the field is assigned
        /// only in the constructor, so every binding sees the same instance.
        /// </summary>
        private ModelCommand _listBoxF2Command;
        public ModelCommand ListBoxF2Command
        {
            get
            {
                return _listBoxF2Command;
            }
        }

        private bool CanExecuteListBoxF2(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Ignores the parameter. DoEditModeExecuteAction takes no argument, so nothing from the
        /// key press reaches the view model.
        /// </summary>
        private void ExecuteListBoxF2(object parameter)
        {
            (_viewModel as FilePaneRootViewModel).DoEditModeExecuteAction();
        }
        #endregion


        #region Recent와 Zip리스트 Enter키
        private ModelCommand _recentZipListBoxEnterCommand;
        public ModelCommand RecentZipListBoxEnterCommand
        {
            get
            {
                return _recentZipListBoxEnterCommand;
            }
        }

        /// <summary>
        /// Returns true for any parameter, including null, and does not look at the list.
        /// </summary>
        private bool CanExecuteRecentListBoxEnter(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Handles Enter for the recent and zip lists alike. The parameter is ignored, and
        /// EnterRecentListBoxExecuteAction is called with no argument.
        /// </summary>
        private void ExecuteRecentListBoxEnter(object parameter)
        {
            (_viewModel as FilePaneRootViewModel).EnterRecentListBoxExecuteAction();
        }
        #endregion


        #region Recent와 Zip리스트 방향키 아래
        private ModelCommand _recentZipListBoxDownCommand;
        public ModelCommand RecentZipListBoxDownCommand
        {
            get
            {
                return _recentZipListBoxDownCommand;
            }
        }

        private bool CanExecuteRecentListBoxDown(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Down arrow in the recent or zip list. Like Enter, it passes nothing to the view model.
        /// </summary>
        private void ExecuteRecentListBoxDown(object parameter)
        {
            (_viewModel as FilePaneRootViewModel).DownRecentListBoxExecuteAction();
        }
        #endregion


        #region Escape
        private ModelCommand _editTextBoxEscapeCommand;
        public ModelCommand EditTextBoxEscapeCommand
        {
            get
            {
                return _editTextBoxEscapeCommand;
            }
        }

        private bool CanExecuteEditTextBoxEscape(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Handles Escape in the edit text box. The parameter must be a DataResource whose
        /// BindingTarget is a TextBox. If it is null, of another type, or wraps something other
        /// than a TextBox, the method returns without calling the view model.
        /// </summary>
        private void ExecuteEditTextBoxEscape(object parameter)
        {
            var pair = parameter as DataResource;
            if (pair == null)
                return;
            TextBox TextBox = pair.BindingTarget as TextBox;
            if (TextBox == null)
                return;

            (_viewModel as FilePaneRootViewModel).EscapeEditTextBoxExecuteAction(TextBox);
        }
        #endregion


        #region Recent Zip 컨텍스트 메뉴 - 열기
        private ModelCommand _recentOpenCommand;
        public ModelCommand RecentOpenCommand
        {
            get
            {
                return _recentOpenCommand;
            }
        }

        private bool CanExecuteRecentOpen(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Opens a recent or zip entry from its context menu. The parameter must be a
        /// WpfRecentEntry; null or any other type returns early without calling the view model.
        /// </summary>
        private void ExecuteRecentOpen(object parameter)
        {
            var param = parameter as WpfRecentEntry;
            if (param == null)
                return;

            (_viewModel as FilePaneRootViewModel).OpenRecentExecuteAction(param);
        }
        #endregion


        #region Recent Zip 컨텍스트 메뉴 - 목록에서 제거
        private ModelCommand _recentRemoveCommand;
        public ModelCommand RecentRemoveCommand
        {
            get
            {
                return _recentRemoveCommand;
            }
        }

        private bool CanExecuteRecentRemove(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Calls RemoveRecentExecuteAction. This is a different view model method from
        /// DeleteRecentExecuteAction, which the delete command uses, and it has the same
        /// WpfRecentEntry check.
        /// </summary>
        private void ExecuteRecentRemove(object parameter)
        {
            var param = parameter as WpfRecentEntry;
            if (param == null)
                return;

            (_viewModel as FilePaneRootViewModel).RemoveRecentExecuteAction(param);
        }
        #endregion


        #region Recent Zip 컨텍스트 메뉴 - 이동 또는 복사
        private ModelCommand _recentCopyMoveToCommand;
        public ModelCommand RecentCopyMoveToCommand
        {
            get
            {
                return _recentCopyMoveToCommand;
            }
        }

        private bool CanExecuteRecentCopyMoveTo(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Uses the same guard as the other recent commands; a valid entry goes to
        /// CopyMoveToRecentExecuteAction.
        /// </summary>
        private void ExecuteRecentCopyMoveTo(object parameter)
        {
            var param = parameter as WpfRecentEntry;
            if (param == null)
                return;

            (_viewModel as FilePaneRootViewModel).CopyMoveToRecentExecuteAction(param);
        }
        #endregion


        #region Recent Zip 컨텍스트 메뉴 - 이름 바꾸기
        private ModelCommand _recentRenameCommand;
        public ModelCommand RecentRenameCommand
        {
            get
            {
                return _recentRenameCommand;
            }
        }

        private bool CanExecuteRecentRename(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Renaming from the context menu hands the entry to RenameRecentExecuteAction, while F2
        /// calls DoEditModeExecuteAction without any entry.
        /// </summary>
        private void ExecuteRecentRename(object parameter)
        {
            var param = parameter as WpfRecentEntry;
            if (param == null)
                return;

            (_viewModel as FilePaneRootViewModel).RenameRecentExecuteAction(param);
        }
        #endregion


        #region Recent Zip 컨텍스트 메뉴 - 삭제
        private ModelCommand _recentDeleteCommand;
        public ModelCommand RecentDeleteCommand
        {
            get
            {
                return _recentDeleteCommand;
            }
        }

        private bool CanExecuteRecentDelete(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Calls DeleteRecentExecuteAction for a WpfRecentEntry; any other parameter, including
        /// null, makes this a no-op.
        /// </summary>
        private void ExecuteRecentDelete(object parameter)
        {
            var param = parameter as WpfRecentEntry;
            if (param == null)
                return;

            (_viewModel as FilePaneRootViewModel).DeleteRecentExecuteAction(param);
        }
        #endregion


        #region Recent Zip 컨텍스트 메뉴 - 속성
        private ModelCommand _recentPropertiesCommand;
        public ModelCommand RecentPropertiesCommand
        {
            get
            {
                return _recentPropertiesCommand;
            }
        }

        private bool CanExecuteRecentProperties(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Forwards a WpfRecentEntry to PropertiesRecentExecuteAction, behind the same type check
        /// as every recent command.
        /// </summary>
        private void ExecuteRecentProperties(object parameter)
        {
            var param = parameter as WpfRecentEntry;
            if (param == null)
                return;

            (_viewModel as FilePaneRootViewModel).PropertiesRecentExecuteAction(param);
        }
        #endregion


        #region Return
        private ModelCommand _eitTextBoxReturnCommand;
        public ModelCommand EditTextBoxReturnCommand
        {
            get
            {
                return _eitTextBoxReturnCommand;
            }
        }

        private bool CanExecuteEditTextBoxReturn(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Handles Return in the edit text box. Unlike the Escape handler, it checks only that the
        /// parameter is a DataResource. It passes BindingTarget on without checking its type or
        /// whether it is null, so DoEditBoxLoseFocusExecuteAction receives whatever the binding
        /// target holds.
        /// </summary>
        private void ExecuteEditTextBoxReturn(object parameter)
        {
            var pair = parameter as DataResource;
            if (pair == null)
                return;

            (_viewModel as FilePaneRootViewModel).DoEditBoxLoseFocusExecuteAction(pair.BindingTarget);
        }
        #endregion


        #region Cloud 컨텍스트 메뉴 - 열기
        private ModelCommand _cloudOpenCommand;
        public ModelCommand CloudOpenCommand
        {
            get
            {
                return _cloudOpenCommand;
            }
        }

        private bool CanExecuteCloudOpen(object parameter)
        {
            return true;
        }

        /// <summary>
        /// The parameter must be a WpfRootPickerEntry. A valid entry goes to
        /// LoginAndOpenCloudExecuteAction, the same call ClickCloudCommand makes.
        /// </summary>
        private void ExecuteCloudOpen(object parameter)
        {
            var param = parameter as WpfRootPickerEntry;
            if (param == null)
                return;

            (_viewModel as FilePaneRootViewModel).LoginAndOpenCloudExecuteAction(param);
        }
        #endregion

        #region Cloud 컨텍스트 메뉴 - 로그아웃
        private ModelCommand _cloudLogoutCommand;
        public ModelCommand CloudLogoutCommand
        {
            get
            {
                return _cloudLogoutCommand;
            }
        }

        private bool CanExecuteCloudLogout(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Passes the entry to LogoutExecuteAction; a null parameter, or one that is not a
        /// WpfRootPickerEntry, returns early.
        /// </summary>
        private void ExecuteCloudLogout(object parameter)
        {
            var param = parameter as WpfRootPickerEntry;
            if (param == null)
                return;

            (_viewModel as FilePaneRootViewModel).LogoutExecuteAction(param);
        }
        #endregion


        #region Cloud 컨텍스트 메뉴 - 로그인
        private ModelCommand _cloudLoginCommand;
        public ModelCommand CloudLoginCommand
        {
            get
            {
                return _cloudLoginCommand;
            }
        }

        private bool CanExecuteCloudLogin(object parameter)
        {
            return true;
        }

        /// <summary>
        /// LoginExecuteAction receives the entry here, whereas the open and click commands use
        /// LoginAndOpenCloudExecuteAction.
        /// </summary>
        private void ExecuteCloudLogin(object parameter)
        {
            var param = parameter as WpfRootPickerEntry;
            if (param == null)
                return;

            (_viewModel as FilePaneRootViewModel).LoginExecuteAction(param);
        }
        #endregion


        #region Cloud 컨텍스트 메뉴 - 제거
        private ModelCommand _cloudRemoveCommand;
        public ModelCommand CloudRemoveCommand
        {
            get
            {
                return _cloudRemoveCommand;
            }
        }

        private bool CanExecuteCloudRemove(object parameter)
        {
            return true;
        }

        /// <summary>
        /// RemoveCloudExecuteAction gets the WpfRootPickerEntry; any other parameter type makes
        /// this a no-op.
        /// </summary>
        private void ExecuteCloudRemove(object parameter)
        {
            var param = parameter as WpfRootPickerEntry;
            if (param == null)
                return;

            (_viewModel as FilePaneRootViewModel).RemoveCloudExecuteAction(param);
        }
        #endregion


        #region Cloud 클릭
        private ModelCommand _clickCloudCommand;
        public ModelCommand ClickCloudCommand
        {
            get
            {
                return _clickCloudCommand;
            }
        }

        private bool CanExecuteClickCloud(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Clicking a cloud entry follows the same path as the context-menu open command: a type
        /// check, then LoginAndOpenCloudExecuteAction.
        /// </summary>
        private void ExecuteClickCloud(object parameter)
        {
            var param = parameter as WpfRootPickerEntry;
            if (param == null)
                return;

            (_viewModel as FilePaneRootViewModel).LoginAndOpenCloudExecuteAction(param);
        }
        #endregion


        #region Cloud 컨텍스트 메뉴 - 별명 편집
        private ModelCommand _cloudEditNicknameCommand;
        public ModelCommand CloudEditNicknameCommand
        {
            get
            {
                return _cloudEditNicknameCommand;
            }
        }

        private bool CanExecuteCloudEditNickname(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Passes the entry to CloudEditNicknameExecuteAction after the WpfRootPickerEntry check;
        /// F2 in a list goes through DoEditModeExecuteAction instead.
        /// </summary>
        private void ExecuteCloudEditNickname(object parameter)
        {
            var param = parameter as WpfRootPickerEntry;
            if (param == null)
                return;

            (_viewModel as FilePaneRootViewModel).CloudEditNicknameExecuteAction(param);
        }
        #endregion


        #region Cloud 리스트에서 엔터키
        private ModelCommand _cloudListBoxEnterCommand;
        public ModelCommand CloudListBoxEnterCommand
        {
            get
            {
                return _cloudListBoxEnterCommand;
            }
        }

        private bool CanExecuteCloudListBoxEnter(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Enter, up and down in the cloud list ignore the parameter and call view model methods
        /// that take no arguments.
        /// </summary>
        private void ExecuteCloudListBoxEnter(object parameter)
        {
            (_viewModel as FilePaneRootViewModel).EnterCloudListBoxExecuteAction();
        }
        #endregion


        #region Cloud 리스트에서 방향키 위
        private ModelCommand _cloudListBoxUpCommand;
        public ModelCommand CloudListBoxUpCommand
        {
            get
            {
                return _cloudListBoxUpCommand;
            }
        }

        private bool CanExecuteCloudListBoxUp(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Up arrow in the cloud list. The recent and zip lists have commands only for Enter and
        /// Down, with no Up command.
        /// </summary>
        private void ExecuteCloudListBoxUp(object parameter)
        {
            (_viewModel as FilePaneRootViewModel).UpCloudListBoxExecuteAction();
        }
        #endregion


        #region Cloud 리스트에서 방향키 아래
        private ModelCommand _cloudListBoxDownCommand;
        public ModelCommand CloudListBoxDownCommand
        {
            get
            {
                return _cloudListBoxDownCommand;
            }
        }

        private bool CanExecuteCloudListBoxDown(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Down arrow in the cloud list, forwarded with no argument.
        /// </summary>
        private void ExecuteCloudListBoxDown(object parameter)
        {
            (_viewModel as FilePaneRootViewModel).DownCloudListBoxExecuteAction();
        }
        #endregion


        #region Pin 컨텍스트 메뉴 - 열기
        private ModelCommand _pinOpenCommand;
        public ModelCommand PinOpenCommand
        {
            get
            {
                return _pinOpenCommand;
            }
        }

        private bool CanExecutePinOpen(object parameter)
        {
            return true;
        }

        /// <summary>
        /// The parameter must be the V215 WpfPinEntry selected by the alias above; otherwise the
        /// method returns before OpenPinExecuteAction.
        /// </summary>
        private void ExecutePinOpen(object parameter)
        {
            var param = parameter as WpfPinEntry;
            if (param == null)
                return;

            (_viewModel as FilePaneRootViewModel).OpenPinExecuteAction(param);
        }
        #endregion


        #region Pin 컨텍스트 메뉴 - 제거
        private ModelCommand _unpinCommand;
        public ModelCommand UnpinCommand
        {
            get
            {
                return _unpinCommand;
            }
        }

        private bool CanExecuteUnpin(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Calls UnpinExecuteAction after the same WpfPinEntry check. This acts on the pin list and
        /// is separate from the tab control's UnpinTabCommand.
        /// </summary>
        private void ExecuteUnpin(object parameter)
        {
            var param = parameter as WpfPinEntry;
            if (param == null)
                return;

            (_viewModel as FilePaneRootViewModel).UnpinExecuteAction(param);
        }
        #endregion


        #region Pin 리스트에서 엔터키
        private ModelCommand _pinListBoxEnterCommand;
        public ModelCommand PinListBoxEnterCommand
        {
            get
            {
                return _pinListBoxEnterCommand;
            }
        }

        private bool CanExecutePinEnter(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Enter in the pin list ignores the parameter, like the Enter commands for the other
        /// lists.
        /// </summary>
        private void ExecutePinEnter(object parameter)
        {
            (_viewModel as FilePaneRootViewModel).EnterPinListBoxExecuteAction();
        }
        #endregion


        #region Pin 리스트에서 방향키 위
        private ModelCommand _pinListBoxUpCommand;
        public ModelCommand PinListBoxUpCommand
        {
            get
            {
                return _pinListBoxUpCommand;
            }
        }

        private bool CanExecutePinListBoxUp(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Up arrow in the pin list, forwarded without an argument.
        /// </summary>
        private void ExecutePinListBoxUp(object parameter)
        {
            (_viewModel as FilePaneRootViewModel).UpPinListBoxExecuteAction();
        }
        #endregion


        #region Pin 리스트에서 방향키 아래
        private ModelCommand _pinListBoxDownCommand;
        public ModelCommand PinListBoxDownCommand
        {
            get
            {
                return _pinListBoxDownCommand;
            }
        }

        private bool CanExecutePinListBoxDown(object parameter)
        {
            return true;
        }

        private void ExecutePinListBoxDown(object parameter)
        {
            (_viewModel as FilePaneRootViewModel).DownPinListBoxExecuteAction();
        }
        #endregion


        #region 팬 확대 축소 버튼
        private ModelCommand _expandPaneCommand;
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
        /// Expects an object[] of exactly two items. The direct cast throws InvalidCastException
        /// for any other parameter type, and args.Length throws NullReferenceException for null. An
        /// array of any other length does nothing.
        /// </summary>
        private void ExecuteExpandPane(object parameter)
        {
            object[] args = (object[])parameter;

            if (args.Length == 2)
            {
                // Position decides the role: item 0 must be the DragHilightButton and item 1 the
                // Button. A null from either as-cast ends the call without reaching
                // ExpandFilePaneExecuteAction.
                DragHilightButton dragHilightButton = args[0] as DragHilightButton;
                Button expandBtn = args[1] as Button;
                if (dragHilightButton == null || expandBtn == null)
                    return;

                (_viewModel as FilePaneRootViewModel).ExpandFilePaneExecuteAction(dragHilightButton, expandBtn);
            }
        }
        #endregion


        #region 클라우드 추가 버튼
        private ModelCommand _addCloudButtonCommand;
        public ModelCommand AddCloudButtonCommand
        {
            get
            {
                return _addCloudButtonCommand;
            }
        }

        private bool CanExecuteAddCloudButton(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Ignores the parameter and calls AddCloudExecuteAction with no argument.
        /// </summary>
        private void ExecuteAddCloudButton(object parameter)
        {
            (_viewModel as FilePaneRootViewModel).AddCloudExecuteAction();
        }
        #endregion


        #region Undo 버튼
        private ModelCommand _undoCommand;
        public ModelCommand UndoCommand
        {
            get
            {
                return _undoCommand;
            }
        }

        /// <summary>
        /// The enabled state comes from CanExecuteUndoAction on the view model, so a control bound
        /// to UndoCommand follows the view model's answer instead of always being enabled.
        /// </summary>
        private bool CanExecuteUndo(object arg)
        {
            return (_viewModel as FilePaneRootViewModel).CanExecuteUndoAction();
        }

        /// <summary>
        /// Calls UndoExecuteAction without passing the parameter through.
        /// </summary>
        private void ExecuteUndo(object obj)
        {
            (_viewModel as FilePaneRootViewModel).UndoExecuteAction();
        }
        #endregion
    }
}
