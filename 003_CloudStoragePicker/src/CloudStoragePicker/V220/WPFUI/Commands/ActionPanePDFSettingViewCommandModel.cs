/*
 * Exposes cancel and save commands for the PDF settings view and hands each press to
 * ActionPanePDFSettingViewModel. Both commands are created once in the constructor from an execute
 * and a can-execute method, and the read-only properties return them for binding. Cancelling
 * invokes the view model's ClickBackButtonAction. The execute methods cast _viewModel, held by
 * CommandModelBase, to the PDF settings view model, so the view model passed to the constructor
 * has to be that type or the cast yields null.
 */
using System;

using CloudStoragePicker.V220.WPFUI.ViewModel;

namespace CloudStoragePicker.V220.WPFUI.Commands
{
    /// <summary>
    /// ActionPaneの実行ボタンダイアログPDF設定のコマンドモデルを格納するクラス
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    class ActionPanePDFSettingViewCommandModel : CommandModelBase
    {
        /// <summary>
        /// キャンセルボタンを押下したときのコマンド
        /// </summary>
        private ModelCommand _clickCancelButtonCommand;
        /// <summary>
        /// 保存ボタンを押下したときのコマンド
        /// </summary>
        private ModelCommand _clickSaveButtonCommand;
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="viewModel">継承先のViewModelを指定する</param>
        public ActionPanePDFSettingViewCommandModel(ViewModelBase viewModel) : base(viewModel)
        {
            // Neither execute method uses the command parameter, so whatever the view binds as
            // CommandParameter has no effect on cancel or save.
            _clickCancelButtonCommand = new ModelCommand(ExecuteClickCancelButton, CanExecuteClickCancelButton);
            _clickSaveButtonCommand = new ModelCommand(ExecuteClickSaveButton, CanExecuteClickSaveButton);
        }
        /// <summary>
        /// クリックバックボタンのコマンド
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = true)]
        public ModelCommand ClickCancelButtonCommand
        {
            get
            {
                // Returns the instance made in the constructor, which is the same object on every
                // read.
                return _clickCancelButtonCommand;
            }
        }
        /// <summary>
        /// 戻るボタンコマンドが実行できるかを返す
        /// </summary>
        /// <param name="parameter">Object</param>
        /// <returns>実行可能な場合はTrue</returns>
        private bool CanExecuteClickCancelButton(object parameter)
        {
            // Returns true for any parameter, so this check places no condition on cancelling.
            return true;
        }
        /// <summary>
        /// 戻るボタンが押下されたときのアクションを実行する
        /// </summary>
        /// <param name="parameter">Object</param>
        private void ExecuteClickCancelButton(object parameter)
        {
            (_viewModel as ActionPanePDFSettingViewModel).ClickBackButtonAction();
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
            // Returns true for any parameter, so the save button is not held back by this check.
            return true;
        }
        /// <summary>
        /// 保存ボタンが押下されたときのアクションを実行する
        /// </summary>
        /// <param name="parameter">Object</param>
        private void ExecuteClickSaveButton(object parameter)
        {
            (_viewModel as ActionPanePDFSettingViewModel).ClickSaveButtonAction();
        }
    }
}
