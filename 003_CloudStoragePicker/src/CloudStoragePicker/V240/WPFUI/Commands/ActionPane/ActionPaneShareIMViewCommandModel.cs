using CloudStoragePicker.V240.WPFUI.ViewModel;
using System.Reflection;
using CloudStoragePicker.V240.WPFUI.ViewModel.ActionPane;
using System.Windows.Controls;
// The commands run on any version's IM share view model (V215, V225, V230 and V240 use this class) and take the shared view-model base.
using ActionPaneShareIMViewModel = CloudStoragePicker.IActionPaneShareIMActions;
using ViewModelBase = CloudStoragePickerPaneUI.ViewModelBase;

namespace CloudStoragePicker.V240.WPFUI.Commands.ActionPane
{
    /// <summary>
    /// Member names are kept so the XAML bindings to these properties keep resolving.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    class ActionPaneShareIMViewCommandModel : CommandModelBase
    {
        #region Field
        /// <summary>
        /// Cancel is routed to the view model's back action, so it returns to the previous pane
        /// state rather than discarding anything here.
        /// </summary>
        private ModelCommand _clickCancelButtonCommand;                 // アクションペイン「インスタントメッセージ形式」画面 キャンセルボタンコマンド
        private ModelCommand _clickShareButtonCommand;                  // アクションペイン「インスタントメッセージ」画面 送受信アプリを起動ボタンコマンド

        private ModelCommand _changeServiceCheckBoxCommand;             // アクションペイン「インスタントメッセージ形式」画面 サービスリスト選択コマンド
        private ModelCommand _changeContactCheckBoxCommand;             // アクションペイン「インスタントメッセージ形式」画面 コンタクトリスト選択コマンド
        private ModelCommand _spaceKeyDownCommand;                      // アクションペイン「インスタントメッセージ形式」画面 スペースキーダウンコマンド
        #endregion

        #region Constructor
        /// <summary>
        /// [処理概要]
        /// 　　コンストラクタ
        /// </summary>
        /// <param name="viewModel">ビューモデル</param>
        /// <returns>なし</returns>
        public ActionPaneShareIMViewCommandModel(ViewModelBase viewModel)
            : base(viewModel)
        {
            _clickCancelButtonCommand = new ModelCommand(this.ExecuteClickCancelButton, this.CanExecuteClickCancelButton);
            _clickShareButtonCommand = new ModelCommand(this.ExecuteClickShareButton, this.CanExecuteClickShareButton);

            // Service selection needs both the check box and its list box, while contact selection
            // passes nothing.
            _changeServiceCheckBoxCommand = new ModelCommand(this.ExecuteChangeServiceCheckBox, this.CanExecuteChangeServiceCheckBox);
            _changeContactCheckBoxCommand = new ModelCommand(this.ExecuteChangeContactCheckBox, this.CanExecuteChangeContactCheckBox);
            _spaceKeyDownCommand = new ModelCommand(this.ExecuteSpaceKeyDown, this.CanExecuteSpaceKeyDown);
        }
        #endregion

        #region Aciton
        #region GeneralButton

        /// <summary>
        /// [処理概要]
        /// 　　「キャンセル」ボタン押下時コマンドハンドラ取得メソッド
        /// </summary>
        /// <param name="なし">なし</param>
        /// <returns>なし</returns>    
        [Obfuscation(Exclude = true)]
        public ModelCommand ClickCancelButtonCommand
        {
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
            ((ActionPaneShareIMViewModel)_viewModel).ClickBackButtonAction();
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
            ((ActionPaneShareIMViewModel)_viewModel).ClickShareButtonAction();
        }
        #endregion

        #region ChangeCheckBox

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
            // Expects an object array; a non-array parameter throws InvalidCastException and null
            // throws NullReferenceException.
            object[] param = (object[])parameter;
            // Element 0 must be the check box and element 1 the service list box; any other length
            // is ignored.
            if (param.Length == 2)
            {
                CheckBox checkBox = param[0] as CheckBox;
                ListBox serviceListBox = param[1] as ListBox;

                // The action runs only when both elements have the expected control types, so a
                // wrongly ordered binding does nothing instead of failing.
                if (checkBox != null && serviceListBox != null)
                {
                    ((ActionPaneShareIMViewModel)_viewModel).ChangeServiceCheckBoxAction(checkBox, serviceListBox);
                }
            }
        }

        /// <summary>
        /// [処理概要]
        /// 　　「コンタクトリスト」チェックボックス選択変更時コマンドハンドラ取得メソッド
        /// </summary>
        /// <param name="なし">なし</param>
        /// <returns>なし</returns>    
        [Obfuscation(Exclude = true)]
        public ModelCommand ChangeContactCheckBoxCommand
        {
            get { return _changeContactCheckBoxCommand; }
        }

        /// <summary>
        /// [処理概要]
        /// 　　「コンタクトリスト」チェックボックス選択変更時コマンド可不可状態取得メソッド
        /// </summary>
        /// <param name="可不可状態">なし</param>
        /// <returns>なし</returns>     
        private bool CanExecuteChangeContactCheckBox(object parameter)
        {
            return true;
        }

        /// <summary>
        /// [処理概要]
        /// 　　「コンタクトリスト」チェックボックス選択変更時コマンド実行メソッド
        /// </summary>
        /// <param name="なし">なし</param>
        /// <returns>なし</returns>     
        private void ExecuteChangeContactCheckBox(object parameter)
        {
            ((ActionPaneShareIMViewModel)_viewModel).ChangeContactCheckBoxAction();
        }

        /// <summary>
        /// [処理概要]
        /// 　　スペースキーダウン状態変更時コマンドハンドラ取得メソッド
        /// </summary>
        /// <param name="なし">なし</param>
        /// <returns>なし</returns>    
        [Obfuscation(Exclude = true)]
        public ModelCommand SpaceKeyDownCommand
        {
            get { return _spaceKeyDownCommand; }
        }

        /// <summary>
        /// [処理概要]
        /// 　　スペースキーダウン状態変更時コマンド可不可状態取得メソッド
        /// </summary>
        /// <param name="可不可状態">なし</param>
        /// <returns>なし</returns>     
        private bool CanExecuteSpaceKeyDown(object parameter)
        {
            return true;
        }

        /// <summary>
        /// [処理概要]
        /// 　　スペースキーダウン状態変更時コマンド実行メソッド
        /// </summary>
        /// <param name="なし">なし</param>
        /// <returns>なし</returns>     
        private void ExecuteSpaceKeyDown(object parameter)
        {
            ((ActionPaneShareIMViewModel)_viewModel).SpaceKeyDownAction();
        }
        #endregion
        #endregion
    }
}
