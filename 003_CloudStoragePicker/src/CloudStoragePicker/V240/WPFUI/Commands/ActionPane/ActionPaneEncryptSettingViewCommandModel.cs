/*
 * Routes the cancel and save buttons of the encryption settings view to
 * ActionPaneEncryptSettingViewModel. The constructor creates the two commands from this class's
 * execute and can-execute methods, and read-only properties expose them. Execution casts the
 * inherited view model reference to the encrypt view model: cancel calls ClickBackButtonAction and
 * save calls ClickSaveButtonAction. Command parameters are not used, and both commands can always
 * execute.
 */
using CloudStoragePicker.V240.WPFUI.ViewModel;
using CloudStoragePicker.V240.WPFUI.ViewModel.ActionPane;
using System.Reflection;
using System.Windows;
using MessageBox = System.Windows.MessageBox;

namespace CloudStoragePicker.V240.WPFUI.Commands.ActionPane {
    /// <summary>
    /// ActionPaneEncryptSettingViewのCommandModel
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    internal class
        ActionPaneEncryptSettingViewCommandModel : CommandModelBase {
        #region 変数
        // Command
        /// <summary>
        /// クリックされたボタンがキャンセルなら書式処理を実行しない
        /// </summary>
        private ModelCommand _clickCancelButtonCommand;

        /// <summary>
        /// クリックされたボタンが保存なら書式処理を実行する
        /// </summary>
        private ModelCommand _clickSaveButtonCommand;

        #endregion 変数

        #region コンストラクタ

        /// <summary>
        /// ActionPaneEncryptSettingViewのCommandModelのコンストラクタ
        /// </summary>
        /// <param name="viewModel">ActionPaneEncryptSettingViewModel</param>
        public ActionPaneEncryptSettingViewCommandModel(ViewModelBase viewModel)
            : base(viewModel) {
            // Cancel is bound to the view model's back action, ClickBackButtonAction, not to a
            // cancel-specific method.
            this._clickCancelButtonCommand = new ModelCommand(
                this.ExecuteClickCancelButton,
                this.CanExecuteClickCancelButton);
            // The save command follows the same pattern. After this point neither field is
            // reassigned anywhere in the class.
            this._clickSaveButtonCommand = new ModelCommand(
                this.ExecuteClickSaveButton,
                this.CanExecuteClickSaveButton);

        }
        #endregion コンストラクタ

        #region Command
        #region ClickCancelButtonCommand
        /// <summary>
        /// クリックされたボタンがキャンセルなら書式処理を実行しないコマンドを返却する
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = true)]
        public ModelCommand ClickCancelButtonCommand {
            // Exposes the cancel command exactly as the constructor built it.
            get { return _clickCancelButtonCommand; }
        }

        /// <summary>
        /// クリックされたボタンがキャンセルなら書式処理を実行しないコマンドの実行条件を定義する
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        private bool CanExecuteClickCancelButton(object parameter) {
            // Unconditionally true, so nothing in this class ever greys out the cancel button; the
            // parameter is ignored.
            return true;
        }

        /// <summary>
        /// クリックされたボタンがキャンセルなら書式処理を実行しないコマンド実行時の処理を実行する
        /// </summary>
        /// <param name="parameter"></param>
        private void ExecuteClickCancelButton(object parameter) {
            (_viewModel as ActionPaneEncryptSettingViewModel).ClickBackButtonAction();
        }
        #endregion ClickCancelButtonCommand

        #region ClickSaveButtonCommand
        /// <summary>
        /// クリックされたボタンが保存なら書式処理を実行するコマンドを返却する
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = true)]
        public ModelCommand ClickSaveButtonCommand {
            // Exposes the save command exactly as the constructor built it.
            get { return _clickSaveButtonCommand; }
        }

        /// <summary>
        /// クリックされたボタンが保存なら書式処理を実行するコマンドの実行条件を定義する
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        private bool CanExecuteClickSaveButton(object parameter) {
            // Always true, so ClickSaveButtonAction runs on every click. The cast in
            // ExecuteClickSaveButton assumes _viewModel is an ActionPaneEncryptSettingViewModel,
            // otherwise the call throws NullReferenceException.
            return true;
        }

        /// <summary>
        /// クリックされたボタンが保存なら書式処理を実行するコマンド実行時の処理を実行する
        /// </summary>
        /// <param name="parameter"></param>
        private void ExecuteClickSaveButton(object parameter) {
            (_viewModel as ActionPaneEncryptSettingViewModel).ClickSaveButtonAction();
        }
        #endregion 
        #endregion Command
    }
}
