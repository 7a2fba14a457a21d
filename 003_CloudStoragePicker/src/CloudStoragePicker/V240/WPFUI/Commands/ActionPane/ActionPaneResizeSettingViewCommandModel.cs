/*
 * Connects the back and save buttons of the resize settings view to
 * ActionPaneResizeSettingViewModel. The constructor creates the two commands from execute and
 * can-execute methods of this class, and read-only properties expose them. On execution the
 * inherited view model reference is cast to the resize view model, and ClickBackButtonAction or
 * ClickSaveButtonAction is called. The commands ignore their parameter and are always enabled.
 */
using CloudStoragePicker.V240.WPFUI.ViewModel;
using CloudStoragePicker.V240.WPFUI.ViewModel.ActionPane;
using System.Reflection;
using System.Windows;
using MessageBox = System.Windows.MessageBox;

namespace CloudStoragePicker.V240.WPFUI.Commands.ActionPane {
    /// <summary>
    /// ActionPaneResizeSettingViewのCommandModel
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    internal class ActionPaneResizeSettingViewCommandModel : CommandModelBase {
        #region 変数
        // Command
        private ModelCommand _clickBackButtonCommand;
        /// <summary>
        /// Holds the save command. Like the back command, it is set only in the constructor.
        /// </summary>
        private ModelCommand _clickSaveButtonCommand;
        #endregion 変数

        #region コンストラクタ

        /// <summary>
        /// ActionPaneResizeSettingViewのCommandModelのコンストラクタ
        /// </summary>
        /// <param name="viewModel">ActionPaneResizeSettingViewModel</param>
        public ActionPaneResizeSettingViewCommandModel(ViewModelBase viewModel)
            : base(viewModel) {
            // Back goes to the view model's ClickBackButtonAction.
            this._clickBackButtonCommand = new ModelCommand(
                this.ExecuteClickBackButton,
                this.CanExecuteClickBackButton);
            // Save goes to ClickSaveButtonAction. Both commands exist once the constructor
            // returns.
            this._clickSaveButtonCommand = new ModelCommand(
                this.ExecuteClickSaveButton,
                this.CanExecuteClickSaveButton);
        }
        #endregion コンストラクタ

        #region Command
        #region ClickBackButtonCommand
        /// <summary>
        /// クリックされたボタンが中止なら書式処理を実行しないコマンドを返却する
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = true)]
        public ModelCommand ClickBackButtonCommand {
            // Returns the back command unchanged.
            get { return _clickBackButtonCommand; }
        }

        /// <summary>
        /// クリックされたボタンが中止なら書式処理を実行しないコマンドの実行条件を定義する
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        private bool CanExecuteClickBackButton(object parameter) {
            // Returns true without inspecting anything, so the back button is always usable.
            return true;
        }

        /// <summary>
        /// クリックされたボタンが中止なら書式処理を実行しないコマンド実行時の処理を実行する
        /// </summary>
        /// <param name="parameter"></param>
        private void ExecuteClickBackButton(object parameter) {
            (_viewModel as ActionPaneResizeSettingViewModel).ClickBackButtonAction();
        }
        #endregion ClickBackButtonCommand

        #region ClickSaveButtonCommand
        /// <summary>
        /// クリックされたボタンが保存なら書式処理を実行するコマンドを返却する
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = true)]
        public ModelCommand ClickSaveButtonCommand {
            // Returns the save command unchanged.
            get { return _clickSaveButtonCommand; }
        }

        /// <summary>
        /// クリックされたボタンが保存なら書式処理を実行するコマンドの実行条件を定義する
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        private bool CanExecuteClickSaveButton(object parameter) {
            // Always true. The as cast in ExecuteClickSaveButton requires an
            // ActionPaneResizeSettingViewModel, or a NullReferenceException follows.
            return true;
        }

        /// <summary>
        /// クリックされたボタンが保存なら書式処理を実行するコマンド実行時の処理を実行する
        /// </summary>
        /// <param name="parameter"></param>
        private void ExecuteClickSaveButton(object parameter) {
            (_viewModel as ActionPaneResizeSettingViewModel).ClickSaveButtonAction();
        }
        #endregion
        #endregion Command
    }
}
