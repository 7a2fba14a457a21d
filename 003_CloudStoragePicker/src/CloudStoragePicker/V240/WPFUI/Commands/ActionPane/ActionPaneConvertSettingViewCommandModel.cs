/*
 * Forwards the back and save buttons of the conversion settings view to
 * ActionPaneConvertSettingViewModel. The constructor makes two commands, each from an execute
 * method and a can-execute method, and read-only properties expose them unchanged. Running one
 * casts the inherited view model reference to the convert view model and calls
 * ClickBackButtonAction or ClickSaveButtonAction. Neither command looks at its parameter, and both
 * are always enabled.
 */
using CloudStoragePicker.V240.WPFUI.ViewModel;
using CloudStoragePicker.V240.WPFUI.ViewModel.ActionPane;
using System.Reflection;
using System.Windows;
using MessageBox = System.Windows.MessageBox;

namespace CloudStoragePicker.V240.WPFUI.Commands.ActionPane {
    /// <summary>
    /// ActionPaneConvertSettingViewのCommandModel
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    internal class
        ActionPaneConvertSettingViewCommandModel : CommandModelBase {
        #region 変数
        // Command
        /// <summary>
        /// クリックされたボタンがキャンセルなら書式処理を実行しない
        /// </summary>
        private ModelCommand _clickBackButtonCommand;

        /// <summary>
        /// クリックされたボタンが保存なら書式処理を実行する
        /// </summary>
        private ModelCommand _clickSaveButtonCommand;

        #endregion 変数

        #region コンストラクタ

        /// <summary>
        /// ActionPaneConvertSettingViewのCommandModelのコンストラクタ
        /// </summary>
        /// <param name="viewModel">ActionPaneConvertSettingViewModel</param>
        public ActionPaneConvertSettingViewCommandModel(ViewModelBase viewModel)
            : base(viewModel) {
            // Back maps to ClickBackButtonAction, the same action that the Cancel-named commands
            // of the combine, encrypt and PDF panes call.
            this._clickBackButtonCommand = new ModelCommand(
                this.ExecuteClickBackButton,
                this.CanExecuteClickBackButton);
            // Save maps to ClickSaveButtonAction. Both fields are set only here, so the properties
            // always hand out these same objects.
            this._clickSaveButtonCommand = new ModelCommand(
                this.ExecuteClickSaveButton,
                this.CanExecuteClickSaveButton);

        }
        #endregion コンストラクタ

        #region Command
        #region ClickBackButtonCommand
        /// <summary>
        /// クリックされたボタンがキャンセルなら書式処理を実行しないコマンドを返却する
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = true)]
        public ModelCommand ClickBackButtonCommand {
            // Getter only, so outside code can read the command but cannot replace it.
            get { return _clickBackButtonCommand; }
        }

        /// <summary>
        /// クリックされたボタンがキャンセルなら書式処理を実行しないコマンドの実行条件を定義する
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        private bool CanExecuteClickBackButton(object parameter) {
            // Returns true without any check, so the back button stays enabled whatever state the
            // view is in.
            return true;
        }

        /// <summary>
        /// クリックされたボタンがキャンセルなら書式処理を実行しないコマンド実行時の処理を実行する
        /// </summary>
        /// <param name="parameter"></param>
        private void ExecuteClickBackButton(object parameter) {
            (_viewModel as ActionPaneConvertSettingViewModel).ClickBackButtonAction();
        }
        #endregion ClickBackButtonCommand

        #region ClickSaveButtonCommand
        /// <summary>
        /// クリックされたボタンが保存なら書式処理を実行するコマンドを返却する
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = true)]
        public ModelCommand ClickSaveButtonCommand {
            // Returns the save command created in the constructor.
            get { return _clickSaveButtonCommand; }
        }

        /// <summary>
        /// クリックされたボタンが保存なら書式処理を実行するコマンドの実行条件を定義する
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        private bool CanExecuteClickSaveButton(object parameter) {
            // No check is made here before ClickSaveButtonAction runs. The as cast in
            // ExecuteClickSaveButton requires _viewModel to be an
            // ActionPaneConvertSettingViewModel, or the call throws NullReferenceException.
            return true;
        }

        /// <summary>
        /// クリックされたボタンが保存なら書式処理を実行するコマンド実行時の処理を実行する
        /// </summary>
        /// <param name="parameter"></param>
        private void ExecuteClickSaveButton(object parameter) {
            (_viewModel as ActionPaneConvertSettingViewModel).ClickSaveButtonAction();
        }
        #endregion
        #endregion Command
    }
}
