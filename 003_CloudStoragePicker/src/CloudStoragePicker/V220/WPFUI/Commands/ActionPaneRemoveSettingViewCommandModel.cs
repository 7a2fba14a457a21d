/*
 * Exposes four commands for the remove settings view (back, save, select all and checkbox) and
 * forwards each to a matching action on ActionPaneRemoveSettingViewModel. The constructor creates
 * each command once from an execute and a can-execute method, and the read-only properties return
 * those instances for binding. Back, save and select all ignore their command parameter. The
 * checkbox command passes its parameter straight to ClickCheckBoxAction, so the view decides what
 * that action receives. Each execute method casts _viewModel, held by CommandModelBase, so the
 * view model given to the constructor must be of the remove settings type.
 */
using System;

using CloudStoragePicker.V220.WPFUI.ViewModel;

namespace CloudStoragePicker.V220.WPFUI.Commands
{
    /// <summary>
    /// ActionPaneの実行ボタンダイアログPDF混合設定のコマンドモデルを格納するクラス
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    class ActionPaneRemoveSettingViewCommandModel : CommandModelBase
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
        /// すべてを選択ボタンを押下したときのコマンド
        /// </summary>        
        private ModelCommand _clickSelectAllButtonCommand;
        /// <summary>
        /// チェックボックスに入力があった際のコマンド
        /// </summary>
        private ModelCommand _clickCheckBoxCommand;
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="viewModel">継承先のViewModelを指定する</param>
        public ActionPaneRemoveSettingViewCommandModel(ViewModelBase viewModel) : base(viewModel)
        {
            // All four commands are built in this constructor and never reassigned in this class,
            // so each property hands out one fixed instance.
            _clickBackButtonCommand = new ModelCommand(ExecuteClickBackButton, CanExecuteClickBackButton);
            _clickSaveButtonCommand = new ModelCommand(ExecuteClickSaveButton, CanExecuteClickSaveButton);
            // Select all is wired to ExecuteClickSelecteAllButton, which calls
            // ClickSelecteAllButtonAction with no argument.
            _clickSelectAllButtonCommand = new ModelCommand(ExecuteClickSelecteAllButton, CanExecuteClickSelecteAllButton);
            // The checkbox command is the only one here whose parameter reaches the view model.
            // Whatever the binding supplies as CommandParameter, including null, is passed to
            // ClickCheckBoxAction unchanged.
            _clickCheckBoxCommand = new ModelCommand(ExecuteClickCheckBox, CanExecuteClickCheckBox);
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
            // Returns true for any parameter, so the back button has no condition here.
            return true;
        }
        /// <summary>
        /// 戻るボタンが押下されたときのアクションを実行する
        /// </summary>
        /// <param name="parameter">Object</param>
        private void ExecuteClickBackButton(object parameter)
        {
            (_viewModel as ActionPaneRemoveSettingViewModel).ClickBackButtonAction();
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
            (_viewModel as ActionPaneRemoveSettingViewModel).ClickSaveButtonAction();
        }
        /// <summary>
        /// クリックすべてを選択ボタンのコマンド
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = true)]
        public ModelCommand ClickSelectAllButtonCommand
        {
            get
            {
                return _clickSelectAllButtonCommand;
            }
        }
        /// <summary>
        /// すべてを選択コマンドが実行できるかを返す
        /// </summary>
        /// <param name="parameter">Object</param>
        /// <returns>実行可能な場合はTrue</returns>
        private bool CanExecuteClickSelecteAllButton(object parameter)
        {
            // Returns true regardless of input, so select all carries no precondition in this
            // class.
            return true;
        }
        /// <summary>
        /// すべてを選択ボタンが押下されたときのアクションを実行する
        /// </summary>
        /// <param name="parameter">Object</param>
        private void ExecuteClickSelecteAllButton(object parameter)
        {
            (_viewModel as ActionPaneRemoveSettingViewModel).ClickSelecteAllButtonAction();
        }
        /// <summary>
        /// チェックボックスのコマンド
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = true)]
        public ModelCommand ClickCheckBoxCommand
        {
            get
            {
                // Returns the command built in the constructor, so every binding that reads this
                // property gets the same object.
                return _clickCheckBoxCommand;
            }
        }
        /// <summary>
        /// チェックボックスコマンドが実行できるかを返す
        /// </summary>
        /// <param name="parameter">Object</param>
        /// <returns>実行可能な場合はTrue</returns>
        private bool CanExecuteClickCheckBox(object parameter)
        {
            // Returns true even for a null parameter, so checkbox input is not filtered before
            // ClickCheckBoxAction sees it.
            return true;
        }
        /// <summary>
        /// チェックボックスに入力があったときのアクションを実行する
        /// </summary>
        /// <param name="parameter">Object</param>
        private void ExecuteClickCheckBox(object parameter)
        {
            (_viewModel as ActionPaneRemoveSettingViewModel).ClickCheckBoxAction(parameter);
        }
    }
}
