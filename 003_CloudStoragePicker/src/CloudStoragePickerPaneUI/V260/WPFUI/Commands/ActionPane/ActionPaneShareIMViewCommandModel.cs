/*
 * Connects the controls of the instant-message share view to ModelCommands that forward to
 * ActionPaneShareIMViewModel. The constructor creates the commands once, getter-only properties
 * expose them, and every CanExecute returns true. Only the service check-box command reads its
 * parameter. It expects a two-element object array holding a CheckBox and then a ListBox, and
 * skips the call without error when the elements have the wrong types.
 */
using CloudStoragePickerPaneUI.V260.WPFUI.ViewModel;
using CloudStoragePickerPaneUI.V260.WPFUI.ViewModel.ActionPane;
using System;
using System.Reflection;
using System.Windows.Controls;

namespace CloudStoragePickerPaneUI.V260.WPFUI.Commands.ActionPane
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    internal class ActionPaneShareIMViewCommandModel : CommandModelBase
    {
        // 戻るボタン
        private ModelCommand _clickCancelButtonCommand;
        // 送信ボタン
        private ModelCommand _clickShareButtonCommand;
        // サービスチェックボックスのチェック変更
        private ModelCommand _changeServiceCheckBoxCommand;
        // 連絡先チェックボックスのチェック変更
        private ModelCommand _changeContactCheckBoxCommand;
        // 連絡先リストでのスペースキー押下
        private ModelCommand _spaceKeyDownCommand;

        /// <summary>
        /// Expects an ActionPaneShareIMViewModel. The handlers cast with as, so any other
        /// view-model type gives null and the first executed command throws NullReferenceException.
        /// </summary>
        public ActionPaneShareIMViewCommandModel(ViewModelBase viewModel) : base(viewModel)
        {
            _clickCancelButtonCommand = new ModelCommand(ExecuteClickCancelButton, CanExecuteClickCancelButton);
            _clickShareButtonCommand = new ModelCommand(ExecuteClickShareButton, CanExecuteClickShareButton);
            _changeServiceCheckBoxCommand = new ModelCommand(ExecuteChangeServiceCheckBox, CanExecuteChangeServiceCheckBox);
            _changeContactCheckBoxCommand = new ModelCommand(ExecuteChangeContactCheckBox, CanExecuteChangeContactCheckBox);
            _spaceKeyDownCommand = new ModelCommand(ExecuteSpaceKeyDown, CanExecuteSpaceKeyDown);
        }

        [Obfuscation(Exclude = true)]
        public ModelCommand ClickCancelButtonCommand
        {
            get { return _clickCancelButtonCommand; }
        }

        private Boolean CanExecuteClickCancelButton(Object parameter)
        {
            return true;
        }

        /// <summary>
        /// Cancel maps to the view model's ClickBackButtonAction; the parameter is unused.
        /// </summary>
        private void ExecuteClickCancelButton(Object parameter)
        {
            (this._viewModel as ActionPaneShareIMViewModel).ClickBackButtonAction();
        }

        [Obfuscation(Exclude = true)]
        public ModelCommand ClickShareButtonCommand
        {
            get { return _clickShareButtonCommand; }
        }

        private Boolean CanExecuteClickShareButton(Object parameter)
        {
            return true;
        }

        /// <summary>
        /// Calls ClickShareButtonAction with no arguments and drops the command parameter.
        /// </summary>
        private void ExecuteClickShareButton(Object parameter)
        {
            (this._viewModel as ActionPaneShareIMViewModel).ClickShareButtonAction();
        }

        [Obfuscation(Exclude = true)]
        public ModelCommand ChangeServiceCheckBoxCommand
        {
            get { return _changeServiceCheckBoxCommand; }
        }

        private Boolean CanExecuteChangeServiceCheckBox(Object parameter)
        {
            return true;
        }

        private void ExecuteChangeServiceCheckBox(Object parameter)
        {
            // The direct cast requires an object array: a non-array parameter throws
            // InvalidCastException, and a null one throws on the Length check below.
            Object[] arr = (Object[])parameter;
            // Any length other than two is ignored; a one- or three-element array does nothing.
            if (arr.Length == 2)
            {
                // ユーザID、サービスアプリチェックボックス
                CheckBox checkBox = arr[0] as CheckBox;
                // サービスアプリのリストボックス
                ListBox serviceAppListBox = arr[1] as ListBox;
                // If either element has the wrong type, as yields null and the call is skipped, so
                // a swapped order with the ListBox first also does nothing.
                if (checkBox != null && serviceAppListBox != null)
                {
                    (this._viewModel as ActionPaneShareIMViewModel).ChangeServiceCheckBoxAction(checkBox, serviceAppListBox);
                }
            }
        }

        [Obfuscation(Exclude = true)]
        public ModelCommand ChangeContactCheckBoxCommand
        {
            get { return _changeContactCheckBoxCommand; }
        }

        private Boolean CanExecuteChangeContactCheckBox(Object parameter)
        {
            return true;
        }

        /// <summary>
        /// Ignores the parameter and forwards to ChangeContactCheckBoxAction, so no control reaches
        /// the view model from here.
        /// </summary>
        private void ExecuteChangeContactCheckBox(Object parameter)
        {
            (this._viewModel as ActionPaneShareIMViewModel).ChangeContactCheckBoxAction();
        }

        [Obfuscation(Exclude = true)]
        public ModelCommand SpaceKeyDownCommand
        {
            get { return _spaceKeyDownCommand; }
        }

        private Boolean CanExecuteSpaceKeyDown(Object parameter)
        {
            return true;
        }

        /// <summary>
        /// Ignores the parameter and calls SpaceKeyDownAction; no key information is passed on.
        /// </summary>
        private void ExecuteSpaceKeyDown(Object parameter)
        {
            (this._viewModel as ActionPaneShareIMViewModel).SpaceKeyDownAction();
        }
    }
}
