/*
 * Links the remove settings view to ActionPaneRemoveSettingViewModel through four commands: back,
 * save, select all and checkbox click. The constructor pairs each execute method with a
 * can-execute method that returns true, and each read-only property returns its command as built.
 * Running any of them casts the inherited view model reference to ActionPaneRemoveSettingViewModel
 * and calls the matching action. Only the checkbox command passes its command parameter on, to
 * ClickCheckBoxAction; the other three drop theirs.
 */
using CloudStoragePicker.V240.WPFUI.ViewModel;
using CloudStoragePicker.V240.WPFUI.ViewModel.ActionPane;
using System.Reflection;
using System.Windows;
using MessageBox = System.Windows.MessageBox;

namespace CloudStoragePicker.V240.WPFUI.Commands.ActionPane {
    /// <summary>
    /// ActionPaneRemoveSettingViewのCommandModel
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    internal class ActionPaneRemoveSettingViewCommandModel : CommandModelBase {
        #region 変数
        // Command
        private ModelCommand _clickBackButtonCommand;
        /// <summary>
        /// Command for the save button, forwarding to ClickSaveButtonAction.
        /// </summary>
        private ModelCommand _clickSaveButtonCommand;
        /// <summary>
        /// Command for the select-all button, forwarding to ClickSelecteAllButtonAction.
        /// </summary>
        private ModelCommand _clickSelectAllButtonCommand;
        /// <summary>
        /// Command raised when a checkbox is operated. It forwards its parameter unchanged, so
        /// whatever the view supplies as the parameter reaches ClickCheckBoxAction.
        /// </summary>
        private ModelCommand _clickCheckBoxCommand;
        #endregion 変数

        #region コンストラクタ

        /// <summary>
        /// ActionPaneRemoveSettingViewのCommandModelのコンストラクタ
        /// </summary>
        /// <param name="viewModel">ActionPaneRemoveSettingViewModel</param>
        public ActionPaneRemoveSettingViewCommandModel(ViewModelBase viewModel)
            : base(viewModel) {
            // Back is wired to ClickBackButtonAction.
            this._clickBackButtonCommand = new ModelCommand(
                this.ExecuteClickBackButton,
                this.CanExecuteClickBackButton);
            // Save is wired to ClickSaveButtonAction.
            this._clickSaveButtonCommand = new ModelCommand(
                this.ExecuteClickSaveButton,
                this.CanExecuteClickSaveButton);
            // The method names here use the spelling SelecteAll, which matches the view model's
            // ClickSelecteAllButtonAction.
            this._clickSelectAllButtonCommand = new ModelCommand(
                this.ExecuteClickSelecteAllButton,
                this.CanExecuteClickSelecteAllButton);
            // Built last. Like the other three fields it is assigned only in this constructor, so
            // the property keeps returning this object.
            this._clickCheckBoxCommand = new ModelCommand(
                this.ExecuteClickCheckBox,
                this.CanExecuteClickCheckBox);
        }
        #endregion コンストラクタ

        #region Command
        #region ClickBackButtonCommand
        /// <summary>
        /// クリックされたボタンが中止なら書式処理を実行しないコマンドを返却する
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = true)]
        public ModelCommand ClickBackButtonCommand {
            // Returns the back command built in the constructor.
            get { return _clickBackButtonCommand; }
        }

        /// <summary>
        /// クリックされたボタンが中止なら書式処理を実行しないコマンドの実行条件を定義する
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        private bool CanExecuteClickBackButton(object parameter) {
            // Always true, so the back button is never disabled by this command.
            return true;
        }

        /// <summary>
        /// クリックされたボタンが中止なら書式処理を実行しないコマンド実行時の処理を実行する
        /// </summary>
        /// <param name="parameter"></param>
        private void ExecuteClickBackButton(object parameter) {
            (_viewModel as ActionPaneRemoveSettingViewModel).ClickBackButtonAction();
        }
        #endregion ClickBackButtonCommand

        #region ClickSaveButtonCommand
        /// <summary>
        /// クリックされたボタンが保存なら書式処理を実行するコマンドを返却する
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = true)]
        public ModelCommand ClickSaveButtonCommand {
            // Returns the save command built in the constructor.
            get { return _clickSaveButtonCommand; }
        }

        /// <summary>
        /// クリックされたボタンが保存なら書式処理を実行するコマンドの実行条件を定義する
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        private bool CanExecuteClickSaveButton(object parameter) {
            // Always true. No check runs here before ClickSaveButtonAction is called.
            return true;
        }

        /// <summary>
        /// クリックされたボタンが保存なら書式処理を実行するコマンド実行時の処理を実行する
        /// </summary>
        /// <param name="parameter"></param>
        private void ExecuteClickSaveButton(object parameter) {
            (_viewModel as ActionPaneRemoveSettingViewModel).ClickSaveButtonAction();
        }
        #endregion
        #region ClickSelectAllButtonCommand
        /// <summary>
        /// クリックしたボタンが全て選択なら書式リストのチェックを全てチェック状態にするコマンドを返却する
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = true)]
        public ModelCommand ClickSelectAllButtonCommand {
            // Returns the select-all command built in the constructor.
            get { return _clickSelectAllButtonCommand; }
        }

        /// <summary>
        /// クリックしたボタンが全て選択なら書式リストのチェックを全てチェック状態にするコマンドの実行条件を定義する
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        private bool CanExecuteClickSelecteAllButton(object parameter) {
            // Always true, so select all stays available even when every item is already checked.
            return true;
        }

        /// <summary>
        /// クリックしたボタンが全て選択なら書式リストのチェックを全てチェック状態にする実行時の処理を実行する
        /// </summary>
        /// <param name="parameter"></param>
        private void ExecuteClickSelecteAllButton(object parameter) {
            (_viewModel as ActionPaneRemoveSettingViewModel).ClickSelecteAllButtonAction();
        }
        #endregion
        #region ClickCheckBoxCommand
        /// <summary>
        /// チェックボックスを操作したとき、他の書式のチェックが入った状態で入っている可能性があるツリービュー要素のチェックを
        /// 外すコマンドを返却する
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = true)]
        public ModelCommand ClickCheckBoxCommand {
            // Returns the checkbox command built in the constructor.
            get { return _clickCheckBoxCommand; }
        }

        /// <summary>
        /// チェックボックスを操作したとき、他の書式のチェックが入った状態で入っている可能性があるツリービュー要素のチェックを
        /// 外すコマンドの実行条件を定義する
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        private bool CanExecuteClickCheckBox(object parameter) {
            // Always true, so every checkbox interaction reaches ExecuteClickCheckBox. That method
            // hands the parameter, null included, straight to ClickCheckBoxAction, and it needs
            // _viewModel to be an ActionPaneRemoveSettingViewModel or the call throws
            // NullReferenceException.
            return true;
        }

        /// <summary>
        /// チェックボックスを操作したとき、他の書式のチェックが入った状態で入っている可能性があるツリービュー要素のチェックを
        /// 外す実行時の処理を実行する
        /// </summary>
        /// <param name="parameter"></param>
        private void ExecuteClickCheckBox(object parameter) {
            (_viewModel as ActionPaneRemoveSettingViewModel).ClickCheckBoxAction(parameter);
        }
        #endregion
        #endregion Command
    }
}
