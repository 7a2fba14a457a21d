/*
 * Binds the cancel and save buttons of the PDF settings view to ActionPanePDFSettingViewModel. The
 * constructor builds two commands, each made from an execute method and a can-execute method, and
 * the read-only properties return them. On execution the inherited view model reference is cast to
 * the PDF view model, and ClickBackButtonAction or ClickSaveButtonAction is called. Parameters are
 * ignored, and neither command is ever disabled.
 */
using CloudStoragePicker.V240.WPFUI.ViewModel;
using CloudStoragePicker.V240.WPFUI.ViewModel.ActionPane;
using System.Reflection;
using System.Windows;
using MessageBox = System.Windows.MessageBox;

namespace CloudStoragePicker.V240.WPFUI.Commands.ActionPane {
    /// <summary>
    /// ActionPanePDFSettingViewのCommandModel
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    internal class
        ActionPanePDFSettingViewCommandModel : CommandModelBase {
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
        /// ActionPanePDFSettingViewのCommandModelのコンストラクタ
        /// </summary>
        /// <param name="viewModel">ActionPanePDFSettingViewModel</param>
        public ActionPanePDFSettingViewCommandModel(ViewModelBase viewModel)
            : base(viewModel) {
            // The cancel command is tied to ClickBackButtonAction on the view model; no
            // cancel-named method is involved.
            this._clickCancelButtonCommand = new ModelCommand(
                this.ExecuteClickCancelButton,
                this.CanExecuteClickCancelButton);
            // The save command is built the same way. Both fields are written only in this
            // constructor.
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
            // Hands out the instance created in the constructor on every read.
            get { return _clickCancelButtonCommand; }
        }

        /// <summary>
        /// クリックされたボタンがキャンセルなら書式処理を実行しないコマンドの実行条件を定義する
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        private bool CanExecuteClickCancelButton(object parameter) {
            // Returns true with no condition, leaving the cancel button always enabled.
            return true;
        }

        /// <summary>
        /// クリックされたボタンがキャンセルなら書式処理を実行しないコマンド実行時の処理を実行する
        /// </summary>
        /// <param name="parameter"></param>
        private void ExecuteClickCancelButton(object parameter) {
            (_viewModel as ActionPanePDFSettingViewModel).ClickBackButtonAction();
            
        }
        #endregion ClickCancelButtonCommand

        #region ClickSaveButtonCommand
        /// <summary>
        /// クリックされたボタンが保存なら書式処理を実行するコマンドを返却する
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = true)]
        public ModelCommand ClickSaveButtonCommand {
            // Hands out the save command created in the constructor.
            get { return _clickSaveButtonCommand; }
        }

        /// <summary>
        /// クリックされたボタンが保存なら書式処理を実行するコマンドの実行条件を定義する
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        private bool CanExecuteClickSaveButton(object parameter) {
            // Always true. ExecuteClickSaveButton casts _viewModel with as, so the view model must
            // be an ActionPanePDFSettingViewModel, or the resulting null causes a
            // NullReferenceException.
            return true;
        }

        /// <summary>
        /// クリックされたボタンが保存なら書式処理を実行するコマンド実行時の処理を実行する
        /// </summary>
        /// <param name="parameter"></param>
        private void ExecuteClickSaveButton(object parameter) {
            (_viewModel as ActionPanePDFSettingViewModel).ClickSaveButtonAction();
        }
        #endregion 
        #endregion Command
    }
}
