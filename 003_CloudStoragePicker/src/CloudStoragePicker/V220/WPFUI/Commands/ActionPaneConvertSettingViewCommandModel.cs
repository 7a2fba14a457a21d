/*
 * Exposes back and save commands for the convert settings view so that view bindings can reach
 * them, and routes each press to the matching action on ActionPaneConvertSettingViewModel. The
 * constructor builds both commands once by pairing an execute method with a can-execute method,
 * and the read-only properties hand out those same instances. Each execute method casts
 * _viewModel, which CommandModelBase keeps, to the convert settings view model, so the view model
 * passed in must be of that type.
 */
using System;

using CloudStoragePicker.V220.WPFUI.ViewModel;

namespace CloudStoragePicker.V220.WPFUI.Commands
{
    /// <summary>
    /// ActionPaneの実行ボタンダイアログ複号化設定のコマンドモデルを格納するクラス
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    class ActionPaneConvertSettingViewCommandModel : CommandModelBase
    {
        /// <summary>
        /// 戻るボタンを押下したときのコマンド
        /// </summary>
        private ModelCommand _clickBackButtonCommand;
        /// <summary>
        /// 保存ボタンを押下したときのコマンド
        /// </summary>
        private ModelCommand _clickSaveButtonCommand;
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="viewModel">継承先のViewModelを指定する</param>
        public ActionPaneConvertSettingViewCommandModel(ViewModelBase viewModel) : base(viewModel)
        {
            // Both commands are created here and nowhere else, so the properties return non-null
            // objects once construction finishes. A view model of another type would make the as
            // casts in the execute methods yield null.
            _clickBackButtonCommand = new ModelCommand(ExecuteClickBackButton, CanExecuteClickBackButton);
            _clickSaveButtonCommand = new ModelCommand(ExecuteClickSaveButton, CanExecuteClickSaveButton);
        }
        /// <summary>
        /// クリックバックボタンのコマンド
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = true)]
        public ModelCommand ClickBackButtonCommand
        {
            get
            {
                return _clickBackButtonCommand;
            }
        }
        /// <summary>
        /// 戻るボタンコマンドが実行できるかを返す
        /// </summary>
        /// <param name="parameter">Object</param>
        /// <returns>実行可能な場合はTrue</returns>
        private bool CanExecuteClickBackButton(object parameter)
        {
            // Returns true for any parameter, so this check puts no condition on the back button.
            return true;
        }
        /// <summary>
        /// 戻るボタンが押下されたときのアクションを実行する
        /// </summary>
        /// <param name="parameter">Object</param>
        private void ExecuteClickBackButton(object parameter)
        {
            (_viewModel as ActionPaneConvertSettingViewModel).ClickBackButtonAction();
        }
        /// <summary>
        /// クリックセーブボタンのコマンド
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = true)]
        public ModelCommand ClickSaveButtonCommand
        {
            get
            {
                return _clickSaveButtonCommand;
            }
        }
        /// <summary>
        /// 保存ボタンコマンドが実行できるかを返す
        /// </summary>
        /// <param name="parameter">Object</param>
        /// <returns>実行可能な場合はTrue</returns>
        private bool CanExecuteClickSaveButton(object parameter)
        {
            return true;
        }
        /// <summary>
        /// 保存ボタンが押下されたときのアクションを実行する
        /// </summary>
        /// <param name="parameter">Object</param>
        private void ExecuteClickSaveButton(object parameter)
        {
            (_viewModel as ActionPaneConvertSettingViewModel).ClickSaveButtonAction();
        }
    }
}
