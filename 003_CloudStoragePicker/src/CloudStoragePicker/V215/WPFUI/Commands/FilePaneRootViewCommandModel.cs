using CloudStoragePicker.V215.WPFUI.Model;
using CloudStoragePicker.V215.WPFUI.View;
using CloudStoragePicker.V215.WPFUI.ViewModel;
using System.Reflection;
using System.Windows.Controls;

namespace CloudStoragePicker.V215.WPFUI.Commands
{
	[Obfuscation(Exclude=true, ApplyToMembers = true)]
	class FilePaneRootViewCommandModel : CommandModelBase
    {
        private ModelCommand _listBoxF2Command;
        private ModelCommand _editTextBoxEscapeCommand;
        private ModelCommand _eitTextBoxReturnCommand;

        // Recent
        private ModelCommand _recentZipListBoxEnterCommand;
        private ModelCommand _recentZipListBoxDownCommand;
        private ModelCommand _recentOpenCommand;
        private ModelCommand _recentRemoveCommand;
        private ModelCommand _recentCopyMoveToCommand;
        private ModelCommand _recentRenameCommand;
        private ModelCommand _recentDeleteCommand;
        private ModelCommand _recentPropertiesCommand;

        // Cloud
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
        private ModelCommand _addCloudButtonCommand;

        // Undo
        private ModelCommand _undoCommand;

        // Pin
        private ModelCommand _pinOpenCommand;
        private ModelCommand _unpinCommand;
        private ModelCommand _pinListBoxEnterCommand;
        private ModelCommand _pinListBoxUpCommand;
        private ModelCommand _pinListBoxDownCommand;

        #region コンストラクター
        public FilePaneRootViewCommandModel(ViewModelBase viewModel) : base(viewModel)
        {
            this._listBoxF2Command = new ModelCommand(this.ExecuteListBoxF2, this.CanExecuteListBoxF2);

            this._recentZipListBoxEnterCommand = new ModelCommand(this.ExecuteRecentListBoxEnter, this.CanExecuteRecentListBoxEnter);
            this._recentZipListBoxDownCommand = new ModelCommand(this.ExecuteRecentListBoxDown, this.CanExecuteRecentListBoxDown);

            this._editTextBoxEscapeCommand = new ModelCommand(this.ExecuteEditTextBoxEscape, this.CanExecuteEditTextBoxEscape);
            this._eitTextBoxReturnCommand = new ModelCommand(this.ExecuteEditTextBoxReturn, this.CanExecuteEditTextBoxReturn);

            this._recentOpenCommand = new ModelCommand(this.ExecuteRecentOpen, this.CanExecuteRecentOpen);
            this._recentRemoveCommand = new ModelCommand(this.ExecuteRecentRemove, this.CanExecuteRecentRemove);
            this._recentCopyMoveToCommand = new ModelCommand(this.ExecuteRecentCopyMoveTo, this.CanExecuteRecentCopyMoveTo);
            this._recentRenameCommand = new ModelCommand(this.ExecuteRecentRename, this.CanExecuteRecentRename);
            this._recentDeleteCommand = new ModelCommand(this.ExecuteRecentDelete, this.CanExecuteRecentDelete);
            this._recentPropertiesCommand = new ModelCommand(this.ExecuteRecentProperties, this.CanExecuteRecentProperties);

            // Cloud
            this._cloudOpenCommand = new ModelCommand(this.ExecuteCloudOpen, this.CanExecuteCloudOpen);
            this._cloudLogoutCommand = new ModelCommand(this.ExecuteCloudLogout, this.CanExecuteCloudLogout);
            this._cloudLoginCommand = new ModelCommand(this.ExecuteCloudLogin, this.CanExecuteCloudLogin);
            this._cloudRemoveCommand = new ModelCommand(this.ExecuteCloudRemove, this.CanExecuteCloudRemove);
            this._clickCloudCommand = new ModelCommand(this.ExecuteClickCloud, this.CanExecuteClickCloud);
            this._cloudEditNicknameCommand = new ModelCommand(this.ExecuteCloudEditNickname, this.CanExecuteCloudEditNickname);
            this._cloudListBoxEnterCommand = new ModelCommand(this.ExecuteCloudListBoxEnter, this.CanExecuteCloudListBoxEnter);
            this._cloudListBoxUpCommand = new ModelCommand(this.ExecuteCloudListBoxUp, this.CanExecuteCloudListBoxUp);
            this._cloudListBoxDownCommand = new ModelCommand(this.ExecuteCloudListBoxDown, this.CanExecuteCloudListBoxDown);

            this._expandPaneCommand = new ModelCommand(this.ExecuteExpandPane, this.CanExecuteExpandPane);
            this._addCloudButtonCommand = new ModelCommand(this.ExecuteAddCloudButton, this.CanExecuteAddCloudButton);

            // Undo
            this._undoCommand = new ModelCommand(this.ExecuteUndo, this.CanExecuteUndo);

            // Pin
            this._pinOpenCommand = new ModelCommand(this.ExecutePinOpen, this.CanExecutePinOpen);
            this._unpinCommand = new ModelCommand(this.ExecuteUnpin, this.CanExecuteUnpin);
            this._pinListBoxEnterCommand = new ModelCommand(this.ExecutePinEnter, this.CanExecutePinEnter);
            this._pinListBoxUpCommand = new ModelCommand(this.ExecutePinListBoxUp, this.CanExecutePinListBoxUp);
            this._pinListBoxDownCommand = new ModelCommand(this.ExecutePinListBoxDown, this.CanExecutePinListBoxDown);
        }
        #endregion

        #region ListBox EditExecute呼出し

        public ModelCommand ListBoxF2Command
        {
            get
            {
                return this._listBoxF2Command;
            }
        }

        private bool CanExecuteListBoxF2(object parameter)
        {
            return true;
        }

        private void ExecuteListBoxF2(object parameter)
        {
            (this._viewModel as FilePaneRootViewModel).DoEditModeExecuteAction();
        }
        #endregion

        #region Recent﻿ListBox Enter呼出し

        public ModelCommand RecentZipListBoxEnterCommand
        {
            get
            {
                return this._recentZipListBoxEnterCommand;
            }
        }

        private bool CanExecuteRecentListBoxEnter(object parameter)
        {
            return true;
        }

        private void ExecuteRecentListBoxEnter(object parameter)
        {
            (this._viewModel as FilePaneRootViewModel).EnterRecentListBoxExecuteAction();
        }
        #endregion

        #region Recent﻿ListBox Down呼出し

        public ModelCommand RecentZipListBoxDownCommand
        {
            get
            {
                return this._recentZipListBoxDownCommand;
            }
        }

        private bool CanExecuteRecentListBoxDown(object parameter)
        {
            return true;
        }

        private void ExecuteRecentListBoxDown(object parameter)
        {
            (this._viewModel as FilePaneRootViewModel).DownRecentListBoxExecuteAction();
        }
        #endregion

        #region EditTextBox Escape呼出し

        public ModelCommand EditTextBoxEscapeCommand
        {
            get
            {
                return this._editTextBoxEscapeCommand;
            }
        }

        private bool CanExecuteEditTextBoxEscape(object parameter)
        {
            return true;
        }

        private void ExecuteEditTextBoxEscape(object parameter)
        {
            // TextBox
            DataResource dataResource = parameter as DataResource;
            if (dataResource is null)
            { return; }

            TextBox editTextBox = dataResource.BindingTarget as TextBox;
            if (editTextBox is null)
            { return; }

            (this._viewModel as FilePaneRootViewModel).EscapeEditTextBoxExecuteAction(editTextBox);
        }
        #endregion

        #region Recent Open呼出し

        public ModelCommand RecentOpenCommand
        {
            get
            {
                return this._recentOpenCommand;
            }
        }

        private bool CanExecuteRecentOpen(object parameter)
        {
            return true;
        }

        private void ExecuteRecentOpen(object parameter)
        {
            WpfRecentEntry recent = parameter as WpfRecentEntry;
            if (recent is null)
            { return; }

            (this._viewModel as FilePaneRootViewModel).OpenRecentExecuteAction(recent);
        }
        #endregion

        #region Recent Remove呼出し

        public ModelCommand RecentRemoveCommand
        {
            get
            {
                return this._recentRemoveCommand;
            }
        }

        private bool CanExecuteRecentRemove(object parameter)
        {
            return true;
        }

        private void ExecuteRecentRemove(object parameter)
        {
            WpfRecentEntry recent = parameter as WpfRecentEntry;
            if (recent is null)
            { return; }

            (this._viewModel as FilePaneRootViewModel).RemoveRecentExecuteAction(recent);
        }
        #endregion

        #region Recent CopyMoveTo呼出し

        public ModelCommand RecentCopyMoveToCommand
        {
            get
            {
                return this._recentCopyMoveToCommand;
            }
        }

        private bool CanExecuteRecentCopyMoveTo(object parameter)
        {
            return true;
        }

        private void ExecuteRecentCopyMoveTo(object parameter)
        {
            WpfRecentEntry recent = parameter as WpfRecentEntry;
            if (recent is null)
            { return; }

            (this._viewModel as FilePaneRootViewModel).CopyMoveToRecentExecuteAction(recent);
        }
        #endregion

        #region Recent Rename呼出し

        public ModelCommand RecentRenameCommand
        {
            get
            {
                return this._recentRenameCommand;
            }
        }

        private bool CanExecuteRecentRename(object parameter)
        {
            return true;
        }

        private void ExecuteRecentRename(object parameter)
        {
            WpfRecentEntry recent = parameter as WpfRecentEntry;
            if (recent is null)
            { return; }

            (this._viewModel as FilePaneRootViewModel).RenameRecentExecuteAction(recent);
        }
        #endregion

        #region Recent Delete呼出し

        public ModelCommand RecentDeleteCommand
        {
            get
            {
                return this._recentDeleteCommand;
            }
        }

        private bool CanExecuteRecentDelete(object parameter)
        {
            return true;
        }

        private void ExecuteRecentDelete(object parameter)
        {
            WpfRecentEntry recent = parameter as WpfRecentEntry;
            if (recent is null)
            { return; }

            (this._viewModel as FilePaneRootViewModel).DeleteRecentExecuteAction(recent);
        }
        #endregion

        #region Recent Properties呼出し

        public ModelCommand RecentPropertiesCommand
        {
            get
            {
                return this._recentPropertiesCommand;
            }
        }

        private bool CanExecuteRecentProperties(object parameter)
        {
            return true;
        }

        private void ExecuteRecentProperties(object parameter)
        {
            WpfRecentEntry recent = parameter as WpfRecentEntry;
            if (recent is null)
            { return; }

            (this._viewModel as FilePaneRootViewModel).PropertiesRecentExecuteAction(recent);
        }
        #endregion

        #region EditTextBox Return呼出し

        public ModelCommand EditTextBoxReturnCommand
        {
            get
            {
                return this._eitTextBoxReturnCommand;
            }
        }

        private bool CanExecuteEditTextBoxReturn(object parameter)
        {
            return true;
        }

        private void ExecuteEditTextBoxReturn(object parameter)
        {
            // TextBox
            DataResource dataResource = parameter as DataResource;
            if (dataResource is null)
            { return; }

            (this._viewModel as FilePaneRootViewModel).DoEditBoxLoseFocusExecuteAction(dataResource.BindingTarget);
        }
        #endregion

        #region Cloud Open呼出し

        public ModelCommand CloudOpenCommand
        {
            get
            {
                return this._cloudOpenCommand;
            }
        }

        private bool CanExecuteCloudOpen(object parameter)
        {
            return true;
        }

        private void ExecuteCloudOpen(object parameter)
        {
            WpfRootPickerEntry cloud = parameter as WpfRootPickerEntry;
            if (cloud is null)
            { return; }

            (this._viewModel as FilePaneRootViewModel).LoginAndOpenCloudExecuteAction(cloud);
        }
        #endregion

        #region Cloud Logout呼出し

        public ModelCommand CloudLogoutCommand
        {
            get
            {
                return this._cloudLogoutCommand;
            }
        }

        private bool CanExecuteCloudLogout(object parameter)
        {
            return true;
        }

        private void ExecuteCloudLogout(object parameter)
        {
            WpfRootPickerEntry cloud = parameter as WpfRootPickerEntry;
            if (cloud is null)
            { return; }

            (this._viewModel as FilePaneRootViewModel).LogoutExecuteAction(cloud);
        }
        #endregion

        #region Cloud Login呼出し

        public ModelCommand CloudLoginCommand
        {
            get
            {
                return this._cloudLoginCommand;
            }
        }

        private bool CanExecuteCloudLogin(object parameter)
        {
            return true;
        }

        private void ExecuteCloudLogin(object parameter)
        {
            WpfRootPickerEntry cloud = parameter as WpfRootPickerEntry;
            if (cloud is null)
            { return; }

            (this._viewModel as FilePaneRootViewModel).LoginExecuteAction(cloud);
        }
        #endregion

        #region Cloud Remove呼出し

        public ModelCommand CloudRemoveCommand
        {
            get
            {
                return this._cloudRemoveCommand;
            }
        }

        private bool CanExecuteCloudRemove(object parameter)
        {
            return true;
        }

        private void ExecuteCloudRemove(object parameter)
        {
            WpfRootPickerEntry cloud = parameter as WpfRootPickerEntry;
            if (cloud is null)
            { return; }

            (this._viewModel as FilePaneRootViewModel).RemoveCloudExecuteAction(cloud);
        }
        #endregion

        #region Cloud Click呼出し

        public ModelCommand ClickCloudCommand
        {
            get
            {
                return this._clickCloudCommand;
            }
        }

        private bool CanExecuteClickCloud(object parameter)
        {
            return true;
        }

        private void ExecuteClickCloud(object parameter)
        {
            WpfRootPickerEntry cloud = parameter as WpfRootPickerEntry;
            if (cloud is null)
            { return; }

            (this._viewModel as FilePaneRootViewModel).LoginAndOpenCloudExecuteAction(cloud);
        }
        #endregion

        #region Cloud Edit Nickname呼出し

        public ModelCommand CloudEditNicknameCommand
        {
            get
            {
                return this._cloudEditNicknameCommand;
            }
        }

        private bool CanExecuteCloudEditNickname(object parameter)
        {
            return true;
        }

        private void ExecuteCloudEditNickname(object parameter)
        {
            WpfRootPickerEntry cloud = parameter as WpfRootPickerEntry;
            if (cloud is null)
            { return; }

            (this._viewModel as FilePaneRootViewModel).CloudEditNicknameExecuteAction(cloud);
        }
        #endregion

        #region Cloud ListBox Enter呼出し

        public ModelCommand CloudListBoxEnterCommand
        {
            get
            {
                return this._cloudListBoxEnterCommand;
            }
        }

        private bool CanExecuteCloudListBoxEnter(object parameter)
        {
            return true;
        }

        private void ExecuteCloudListBoxEnter(object parameter)
        {
            (this._viewModel as FilePaneRootViewModel).EnterCloudListBoxExecuteAction();
        }
        #endregion

        #region Cloud ListBox Up呼出し

        public ModelCommand CloudListBoxUpCommand
        {
            get
            {
                return this._cloudListBoxUpCommand;
            }
        }

        private bool CanExecuteCloudListBoxUp(object parameter)
        {
            return true;
        }

        private void ExecuteCloudListBoxUp(object parameter)
        {
            (this._viewModel as FilePaneRootViewModel).UpCloudListBoxExecuteAction();
        }
        #endregion

        #region Cloud ListBox Down呼出し

        public ModelCommand CloudListBoxDownCommand
        {
            get
            {
                return this._cloudListBoxDownCommand;
            }
        }

        private bool CanExecuteCloudListBoxDown(object parameter)
        {
            return true;
        }

        private void ExecuteCloudListBoxDown(object parameter)
        {
            (this._viewModel as FilePaneRootViewModel).DownCloudListBoxExecuteAction();
        }
        #endregion

        #region Pin OpenCommand
        public ModelCommand PinOpenCommand
        {
            get
            {
                return this._pinOpenCommand;
            }
        }

        private bool CanExecutePinOpen(object parameter)
        {
            return true;
        }

        private void ExecutePinOpen(object parameter)
        {
            WpfPinEntry pin = parameter as WpfPinEntry;
            if (pin is null)
            { return; }

            (this._viewModel as FilePaneRootViewModel).OpenPinExecuteAction(pin);
        }
        #endregion

        #region Pin Unpin呼出し

        public ModelCommand UnpinCommand
        {
            get
            {
                return this._unpinCommand;
            }
        }

        private bool CanExecuteUnpin(object parameter)
        {
            return true;
        }

        private void ExecuteUnpin(object parameter)
        {
            WpfPinEntry pin = parameter as WpfPinEntry;
            if (pin is null)
            { return; }

            (this._viewModel as FilePaneRootViewModel).UnpinExecuteAction(pin);
        }
        #endregion

        #region Pin EnterCommand
        public ModelCommand PinListBoxEnterCommand
        {
            get
            {
                return this._pinListBoxEnterCommand;
            }
        }

        private bool CanExecutePinEnter(object parameter)
        {
            return true;
        }

        private void ExecutePinEnter(object parameter)
        {
            (this._viewModel as FilePaneRootViewModel).EnterPinListBoxExecuteAction();
        }
        #endregion

        #region Pin UpCommand
        public ModelCommand PinListBoxUpCommand
        {
            get
            {
                return this._pinListBoxUpCommand;
            }
        }

        private bool CanExecutePinListBoxUp(object parameter)
        {
            return true;
        }

        private void ExecutePinListBoxUp(object parameter)
        {
            (this._viewModel as FilePaneRootViewModel).UpPinListBoxExecuteAction();
        }
        #endregion

        #region Pin DownCommand
        public ModelCommand PinListBoxDownCommand
        {
            get
            {
                return this._pinListBoxDownCommand;
            }
        }

        private bool CanExecutePinListBoxDown(object parameter)
        {
            return true;
        }

        private void ExecutePinListBoxDown(object parameter)
        {
            (this._viewModel as FilePaneRootViewModel).DownPinListBoxExecuteAction();
        }
        #endregion

        #region Expand Pane 呼出し

        public ModelCommand ExpandPaneCommand
        {
            get
            {
                return this._expandPaneCommand;
            }
        }

        private bool CanExecuteExpandPane(object parameter)
        {
            return true;
        }

        private void ExecuteExpandPane(object parameter)
        {
            object[] parameters = parameter as object[];

            if (parameters.Length != 2)
            {
                return;
            }

            // DragHilightButton
            DragHilightButton hilightButton = parameters[0] as DragHilightButton;
            if (hilightButton is null)
            { return; }

            // Button
            Button button = parameters[1] as Button;
            if (button is null)
            { return; }

            (this._viewModel as FilePaneRootViewModel).ExpandFilePaneExecuteAction(hilightButton, button);
        }
        #endregion

        #region AddCloud OpenCommand
        public ModelCommand AddCloudButtonCommand
        {
            get
            {
                return this._addCloudButtonCommand;
            }
        }

        private bool CanExecuteAddCloudButton(object parameter)
        {
            return true;
        }

        private void ExecuteAddCloudButton(object parameter)
        {
            (this._viewModel as FilePaneRootViewModel).AddCloudExecuteAction();
        }
        #endregion

        #region Undo Commandを呼び出す

        public ModelCommand UndoCommand
        {
            get
            {
                return this._undoCommand;
            }
        }

        private bool CanExecuteUndo(object arg)
        {
            return (this._viewModel as FilePaneRootViewModel).CanExecuteUndoAction();
        }

        private void ExecuteUndo(object obj)
        {
            (this._viewModel as FilePaneRootViewModel).UndoExecuteAction();
        }
        #endregion
    }
}
