/*
 * Wires the commands of the short-message share view to ActionPaneShareSMViewModel: cancel, send,
 * a service check-box change and a click on the contact/number combo box. The constructor builds
 * the four commands once, getter-only properties expose them, and every CanExecute returns true.
 * The check-box and combo-box handlers receive the control itself as the command parameter and
 * forward it only when the cast with as succeeds.
 */
using CloudStoragePickerPaneUI.V260.WPFUI.ViewModel;
using CloudStoragePickerPaneUI.V260.WPFUI.ViewModel.ActionPane;
using System;
using System.Reflection;
using System.Windows.Controls;

namespace CloudStoragePickerPaneUI.V260.WPFUI.Commands.ActionPane
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    internal class ActionPaneShareSMViewCommandModel : CommandModelBase
    {
        #region Command variable

        // 「キャンセル」ボタン
        private ModelCommand _clickCancelButtonCommand;
        // 「送信」ボタン
        private ModelCommand _clickShareButtonCommand;
        // サービスチェックボックスのチェック変更
        private ModelCommand _changeServiceCheckBoxCommand;
        // 連絡先/番号のコンボボックスクリック
        private ModelCommand _clickComboBoxCommand;

        #endregion

        #region Constructor

        /// <summary>
        /// Expects an ActionPaneShareSMViewModel; any other type makes the as casts yield null and
        /// throws NullReferenceException on the first executed command.
        /// </summary>
        public ActionPaneShareSMViewCommandModel(ViewModelBase viewModel) : base(viewModel)
        {
            _clickCancelButtonCommand = new ModelCommand(ExecuteClickCancelButton, CanExecuteClickCancelButton);
            _clickShareButtonCommand = new ModelCommand(ExecuteClickShareButton, CanExecuteClickShareButton);
            _changeServiceCheckBoxCommand = new ModelCommand(ExecuteChangeServiceCheckBox, CanExecuteChangeServiceCheckBox);
            _clickComboBoxCommand = new ModelCommand(ExecuteClickComboBox, CanExecuteClickComboBox);
        }

        #endregion

        #region Command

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
        /// Ignores the parameter and returns control to the view model through
        /// ClickBackButtonAction.
        /// </summary>
        private void ExecuteClickCancelButton(Object parameter)
        {
            // アクション ペインの送信のキャンセルボタンをクリックしたときの処理
            (this._viewModel as ActionPaneShareSMViewModel).ClickBackButtonAction();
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
        /// Calls ClickShareButtonAction with no arguments.
        /// </summary>
        private void ExecuteClickShareButton(Object parameter)
        {
            // アクション ペインの送信ボタンをクリックしたときの処理
            (this._viewModel as ActionPaneShareSMViewModel).ClickShareButtonAction();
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

        /// <summary>
        /// Unlike the instant-message view, this handler takes a single CheckBox rather than an
        /// array, so no list box is passed to the view model.
        /// </summary>
        private void ExecuteChangeServiceCheckBox(Object parameter)
        {
            // ユーザID、サービスアプリチェックボックス
            CheckBox checkBox = parameter as CheckBox;
            // A null parameter or one that is not a CheckBox is ignored without error.
            if (checkBox != null)
            {
                (this._viewModel as ActionPaneShareSMViewModel).ChangeServiceCheckBoxAction(checkBox);
            }
        }

        [Obfuscation(Exclude = true)]
        public ModelCommand ClickComboBoxCommand
        {
            get { return _clickComboBoxCommand; }
        }

        private Boolean CanExecuteClickComboBox(Object parameter)
        {
            return true;
        }

        private void ExecuteClickComboBox(Object parameter)
        {
            // 連絡先/番号のコンボボックス
            ComboBox comboBox = parameter as ComboBox;
            // Any parameter that is not a ComboBox, including null, skips the call, so the view
            // model only ever receives a real combo box.
            if (comboBox != null)
            {
                (this._viewModel as ActionPaneShareSMViewModel).ClickComboBoxExecuteAction(comboBox);
            }
        }

        #endregion
    }
}
