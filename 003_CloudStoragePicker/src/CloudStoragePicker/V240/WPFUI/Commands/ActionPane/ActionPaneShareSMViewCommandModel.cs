/*
 * Routes clicks and selection changes on the action pane's social-media share screen to
 * ActionPaneShareSMViewModel through four ModelCommand objects. The commands are created once in
 * the constructor and exposed through get-only properties. Every can-execute method returns true,
 * so this class never decides whether a control is enabled. The cancel and share commands call
 * their actions with no arguments. The service check box and combo box commands pass on the
 * control supplied as the command parameter, and skip the call when the parameter is not of the
 * expected type.
 */
using CloudStoragePicker.V240.WPFUI.ViewModel;
using System.Reflection;
using CloudStoragePicker.V240.WPFUI.ViewModel.ActionPane;
using System.Windows.Controls;

namespace CloudStoragePicker.V240.WPFUI.Commands.ActionPane
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    class ActionPaneShareSMViewCommandModel : CommandModelBase
    {
        #region Field
        /// <summary>
        /// Cancelling is routed to the view model's ClickBackButtonAction, not to a separate cancel
        /// action.
        /// </summary>
        private ModelCommand _clickCancelButtonCommand;                 // アクションペイン「ソーシャルメディア形式」画面 キャンセルボタンコマンド
        private ModelCommand _clickShareButtonCommand;                  // アクションペイン「ソーシャルメディア」画面 送受信アプリを起動ボタンコマンド

        private ModelCommand _changeServiceCheckBoxCommand;             // アクションペイン「ソーシャルメディア形式」画面 サービスリスト選択コマンド
        private ModelCommand _clickComboBoxCommand;                     // アクションペイン「ソーシャルメディア形式」画面 コンボボックス選択コマンド
        #endregion

        #region Constructor
        /// <summary>
        /// [処理概要]
        /// 　　コンストラクタ
        /// </summary>
        /// <param name="viewModel">ビューモデル</param>
        /// <returns>なし</returns>
        public ActionPaneShareSMViewCommandModel(ViewModelBase viewModel)
            : base(viewModel)
        {
            _clickCancelButtonCommand = new ModelCommand(this.ExecuteClickCancelButton, this.CanExecuteClickCancelButton);
            _clickShareButtonCommand = new ModelCommand(this.ExecuteClickShareButton, this.CanExecuteClickShareButton);

            // The IM screen's service check box command expects an object[] holding a CheckBox and
            // a ListBox; this one instead takes the CheckBox itself as the parameter.
            _changeServiceCheckBoxCommand = new ModelCommand(this.ExecuteChangeServiceCheckBox, this.CanExecuteChangeServiceCheckBox);
            _clickComboBoxCommand = new ModelCommand(this.ExecuteClickComboBox, this.CanExecuteClickComboBox);
        }
        #endregion

        #region Aciton

        //GeneralButton
        /// <summary>
        /// [処理概要]
        /// 　　「キャンセル」ボタン押下時コマンドハンドラ取得メソッド
        /// </summary>
        /// <param name="なし">なし</param>
        /// <returns>なし</returns>    
        [Obfuscation(Exclude = true)]
        public ModelCommand ClickCancelButtonCommand
        {
            // Returns the same instance on every read, since the field is set only in the
            // constructor.
            get { return _clickCancelButtonCommand; }
        }

        /// <summary>
        /// [処理概要]
        /// 　　「キャンセル」ボタン押下時コマンド可不可状態取得メソッド
        /// </summary>
        /// <param name="可不可状態">なし</param>
        /// <returns>なし</returns>     
        private bool CanExecuteClickCancelButton(object parameter)
        {
            // Always enabled, whatever the parameter or the view model's state.
            return true;
        }

        /// <summary>
        /// [処理概要]
        /// 　　「キャンセル」ボタン押下時コマンド実行メソッド
        /// </summary>
        /// <param name="なし">なし</param>
        /// <returns>なし</returns>     
        private void ExecuteClickCancelButton(object parameter)
        {
            ((ActionPaneShareSMViewModel)_viewModel).ClickBackButtonAction();
        }

        /// <summary>
        /// [処理概要]
        /// 　　「送受信アプリを起動」ボタン押下時コマンドハンドラ取得メソッド
        /// </summary>
        /// <param name="なし">なし</param>
        /// <returns>なし</returns>     
        [Obfuscation(Exclude = true)]
        public ModelCommand ClickShareButtonCommand
        {
            get { return _clickShareButtonCommand; }
        }

        /// <summary>
        /// [処理概要]
        /// 　　「送受信アプリを起動」ボタン押下時コマンド可不可状態取得メソッド
        /// </summary>
        /// <param name="可不可状態">なし</param>
        /// <returns>なし</returns>     
        private bool CanExecuteClickShareButton(object parameter)
        {
            return true;
        }

        /// <summary>
        /// [処理概要]
        /// 　　「送受信アプリを起動」ボタン押下時コマンド実行メソッド
        /// </summary>
        /// <param name="なし">なし</param>
        /// <returns>なし</returns>     
        private void ExecuteClickShareButton(object parameter)
        {
            ((ActionPaneShareSMViewModel)_viewModel).ClickShareButtonAction();
        }

        /// <summary>
        /// [処理概要]
        /// 　　「サービスリスト」チェックボックス選択変更時コマンドハンドラ取得メソッド
        /// </summary>
        /// <param name="なし">なし</param>
        /// <returns>なし</returns>    
        [Obfuscation(Exclude = true)]
        public ModelCommand ChangeServiceCheckBoxCommand
        {
            get { return _changeServiceCheckBoxCommand; }
        }

        /// <summary>
        /// [処理概要]
        /// 　　「サービスリスト」チェックボックス選択変更時コマンド可不可状態取得メソッド
        /// </summary>
        /// <param name="可不可状態">なし</param>
        /// <returns>なし</returns>     
        private bool CanExecuteChangeServiceCheckBox(object parameter)
        {
            return true;
        }

        /// <summary>
        /// [処理概要]
        /// 　　「サービスリスト」チェックボックス選択変更時コマンド実行メソッド
        /// </summary>
        /// <param name="なし">なし</param>
        /// <returns>なし</returns>     
        private void ExecuteChangeServiceCheckBox(object parameter)
        {
            // Uses "as" rather than a cast, so a null or non-CheckBox parameter becomes null and
            // is handled by the check below instead of throwing.
            CheckBox checkBox = parameter as CheckBox;

            // Only a real CheckBox reaches the view model; otherwise the change is dropped with no
            // error.
            if (checkBox != null)
            {
                ((ActionPaneShareSMViewModel)_viewModel).ChangeServiceCheckBoxAction(checkBox);
            }
        }

        /// <summary>
        /// [処理概要]
        /// 　　「コンボボックス」選択変更時コマンドハンドラ取得メソッド
        /// </summary>
        /// <param name="なし">なし</param>
        /// <returns>なし</returns>    
        [Obfuscation(Exclude = true)]
        public ModelCommand ClickComboBoxCommand
        {
            get { return _clickComboBoxCommand; }
        }

        /// <summary>
        /// [処理概要]
        /// 　　「コンボボックス」選択変更時コマンド可不可状態取得メソッド
        /// </summary>
        /// <param name="可不可状態">なし</param>
        /// <returns>なし</returns>     
        private bool CanExecuteClickComboBox(object parameter)
        {
            // Always enabled; bad parameters are filtered in the execute method instead.
            return true;
        }

        /// <summary>
        /// [処理概要]
        /// 　　「コンボボックス」選択変更時コマンド実行メソッド
        /// </summary>
        /// <param name="なし">なし</param>
        /// <returns>なし</returns>     
        private void ExecuteClickComboBox(object parameter)
        {
            // The control itself is the parameter, as with the check box; a parameter of any other
            // type yields null here.
            ComboBox comboBox = parameter as ComboBox;
            // A null result skips ClickComboBoxExecuteAction, so a missing or wrong parameter does
            // nothing rather than throwing.
            if (comboBox != null)
            {
                ((ActionPaneShareSMViewModel)_viewModel).ClickComboBoxExecuteAction(comboBox);
            }
        }
        #endregion
    }
}
