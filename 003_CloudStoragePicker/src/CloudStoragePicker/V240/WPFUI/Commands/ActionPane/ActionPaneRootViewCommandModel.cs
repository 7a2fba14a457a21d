/*
 * Connects the action pane's ribbon buttons, menu items and in-pane back/forward buttons to the
 * pane's root view model, with one ModelCommand per control. The constructor builds every command
 * once from a private execute method and a private can-execute method. Each command is exposed
 * through a get-only property for the view to bind to. Each execute method casts the inherited
 * _viewModel to ActionPaneRootViewModel and calls the matching action, so all real behaviour lives
 * in that view model and this class only routes clicks and unpacks parameters. Only the options
 * and the two preview commands read the command parameter. Every can-execute method returns true
 * except the archive-extract drop-down's, which reads a flag from the view model.
 */
using CloudStoragePicker.V240.WPFUI.ViewModel;
using System;
using System.Reflection;
using System.Windows.Controls;
using CloudStoragePicker.V240.WPFUI.ViewModel.ActionPane;

namespace CloudStoragePicker.V240.WPFUI.Commands.ActionPane
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    class ActionPaneRootViewCommandModel : CommandModelBase
    {
        #region Field
        /// <summary>
        /// Each command field is assigned once in the constructor and afterwards only read through
        /// its property, so a binding sees the same ModelCommand instance for the whole life of
        /// this object.
        /// </summary>
        private ModelCommand _clickUnzipToButtonCommand;                    // リボン「アーカイブ展開」ボタンコマンド
        /// <summary>
        /// Of all the commands, this is the only one whose enabled state is not fixed: its
        /// can-execute method asks the view model.
        /// </summary>
        private ModelCommand _clickUnzipToDropdownButtonCommand;            // リボン「アーカイブ展開」ドロップダウンボタンコマンド

        private ModelCommand _clickOpenButtonCommand;                       // リボン「開く」ボタンコマンド
        private ModelCommand _clickCopyMoveToButtonCommand;                 // リボン「コピーを保存」ボタンコマンド
        private ModelCommand _clickRenameButtonCommand;                     // リボン「名前の変更」ボタンコマンド
        private ModelCommand _clickDeleteButtonCommand;                     // リボン「削除」ボタンコマンド
        private ModelCommand _clickOptionsButtonCommand;                    // リボン「オプション」ボタンコマンド

        /// <summary>
        /// This group of menu-item commands, from encryption down to watermark removal, forwards to
        /// same-named ...MenuItemAction methods with no arguments and ignores the command
        /// parameter.
        /// </summary>
        private ModelCommand _clickEncryptMenuItemCommand;                  // リボン「暗号化」ボタンコマンド
        private ModelCommand _clickPDFMenuItemCommand;                      // リボン「PDF化」ボタンコマンド
        private ModelCommand _clickCombinePDFMenuItemCommand;               // リボン「PDF結合」ボタンコマンド
        private ModelCommand _clickWatermarkMenuItemCommand;                // リボン「透かし追加」ボタンコマンド
        private ModelCommand _clickResizeMenuItemCommand;                   // リボン「圧縮」ボタンコマンド
        private ModelCommand _clickConvertMenuItemCommand;                  // リボン「画像形式変換」ボタンコマンド
        private ModelCommand _clickRemoveMenuItemCommand;                   // リボン「透かし削除」ボタンコマンド

        private ModelCommand _clickApplyMenuItemCommand;                    // リボン「フィルターを適用」ボタンコマンド            

        private ModelCommand _clickSaveAsButtonCommand;                     // リボン「別名で保存」ボタンコマンド
        private ModelCommand _clickMyContactsButtonCommand;                 // リボン「マイコンタクト」ボタンコマンド
        private ModelCommand _clickEmailButtonCommand;                      // リボン「メール」ボタンコマンド
        private ModelCommand _clickInstantMessageButtonCommand;             // リボン「インスタントメッセージ」ボタンコマンド
        private ModelCommand _clickSMSButtonCommand;                        // リボン「SMS」ボタンコマンド
        private ModelCommand _clickSocialMediaButtonCommand;                // リボン「ソーシャルメディア」ボタンコマンド
        private ModelCommand _clickWindowsCharmsButtonCommand;              // リボン「Windows10 チャーム」ボタンコマンド
        private ModelCommand _clickShareViaClipboardButtonCommand;          // リボン「クリップボードに送る」ボタンコマンド

        private ModelCommand _clickGoBackwardCommand;                      // ペイン内戻るボタンコマンド
        private ModelCommand _clickGoForwardCommand;                       // ペイン内進むボタンコマンド

        private ModelCommand _clickMaximizePreviewButtonCommand;            // リボン「小プレビューに戻す」ボタンコマンド
        private ModelCommand _clickExpandPreviewButtonCommand;              // リボン「最大化プレビュー」ボタンコマンド
        private ModelCommand _clickHideActionPaneButtonCommand;             // リボン「ペインを非表示」ボタンコマンド
        #endregion

        #region Constructor
        /// <summary>
        /// [処理概要]
        /// 　　コンストラクタ
        /// </summary>
        /// <param name="viewModel">ビューモデル</param>
        /// <returns>なし</returns>
        public ActionPaneRootViewCommandModel(ViewModelBase viewModel)
            : base(viewModel)
        {
            // Every ModelCommand here is built from two instance methods of this class, so each
            // command holds a reference to this object and reaches the view model only through the
            // inherited _viewModel. Nothing is cast in the constructor. A view model that is not
            // an ActionPaneRootViewModel fails only later, with InvalidCastException, when an
            // execute method or the drop-down's can-execute method first runs.
            _clickUnzipToButtonCommand = new ModelCommand(this.ExecuteClickUnzipToButton, this.CanExecuteClickUnzipToButton);
            // The can-execute delegate reads CanExecuteClickUnzipToDropdownAction from the view
            // model each time it is invoked, so the view model controls whether this drop-down is
            // enabled; the execute side calls ClickUnzipToDropdownButtonAction with no arguments.
            _clickUnzipToDropdownButtonCommand = new ModelCommand(this.ExecuteClickUnzipToDropdownButton, this.CanExecuteClickUnzipToDropdownButton);

            // The open, copy, rename and delete commands map one-to-one onto parameterless
            // view-model actions. A new button follows the same pattern: a field, construction
            // here, a get-only property and a pair of private execute and can-execute methods.
            _clickOpenButtonCommand = new ModelCommand(this.ExecuteClickOpenButton, this.CanExecuteClickOpenButton);
            _clickCopyMoveToButtonCommand = new ModelCommand(this.ExecuteClickCopyMoveToButton, this.CanExecuteClickCopyMoveToButton);
            _clickRenameButtonCommand = new ModelCommand(this.ExecuteClickRenameButton, this.CanExecuteClickRenameButton);
            _clickDeleteButtonCommand = new ModelCommand(this.ExecuteClickDeleteButton, this.CanExecuteClickDeleteButton);
            // The options command expects its parameter to be an object[] of exactly two items, a
            // ContextMenu then a Button; ExecuteClickOptionsButton describes what happens with any
            // other shape.
            _clickOptionsButtonCommand = new ModelCommand(this.ExecuteClickOptionsButton, this.CanExecuteClickOptionsButton);

            _clickEncryptMenuItemCommand = new ModelCommand(this.ExecuteClickEncryptMenuItem, this.CanExecuteClickEncryptMenuItem);
            _clickPDFMenuItemCommand = new ModelCommand(this.ExecuteClickPDFMenuItem, this.CanExecuteClickPDFMenuItem);
            _clickCombinePDFMenuItemCommand = new ModelCommand(this.ExecuteClickCombinePDFMenuItem, this.CanExecuteClickCombinePDFMenuItem);
            _clickWatermarkMenuItemCommand = new ModelCommand(this.ExecuteClickWatermarkMenuItem, this.CanExecuteClickWatermarkMenuItem);
            _clickResizeMenuItemCommand = new ModelCommand(this.ExecuteClickResizeMenuItem, this.CanExecuteClickResizeMenuItem);
            _clickConvertMenuItemCommand = new ModelCommand(this.ExecuteClickConvertMenuItem, this.CanExecuteClickConvertMenuItem);
            _clickRemoveMenuItemCommand = new ModelCommand(this.ExecuteClickRemoveMenuItem, this.CanExecuteClickRemoveMenuItem);

            // The filter-apply command calls ClickApplyMenuItemAction with no arguments, like the
            // other menu items above.
            _clickApplyMenuItemCommand = new ModelCommand(this.ExecuteClickApplyMenuItem, this.CanExecuteClickApplyMenuItem);

            _clickSaveAsButtonCommand = new ModelCommand(this.ExecuteClickSaveAsButton, this.CanExecuteClickSaveAsButton);
            _clickMyContactsButtonCommand = new ModelCommand(this.ExecuteClickMyContactsButton, this.CanExecuteClickMyContactsButton);
            _clickEmailButtonCommand = new ModelCommand(this.ExecuteClickEmailButton, this.CanExecuteClickEmailButton);
            // The instant-message, SMS and social-media commands call their view-model actions
            // with an explicit null argument rather than the command parameter, so any
            // CommandParameter set in the view never reaches the view model.
            _clickInstantMessageButtonCommand = new ModelCommand(this.ExecuteClickInstantMessageButton, this.CanExecuteClickInstantMessageButton);
            _clickSMSButtonCommand = new ModelCommand(this.ExecuteClickSMSButton, this.CanExecuteClickSMSButton);
            _clickSocialMediaButtonCommand = new ModelCommand(this.ExecuteClickSocialMediaButton, this.CanExecuteClickSocialMeidaButton);
            _clickWindowsCharmsButtonCommand = new ModelCommand(this.ExecuteClickWindowsCharmsButton, this.CanExecuteClickWindowsCharmsButton);
            _clickShareViaClipboardButtonCommand = new ModelCommand(this.ExecuteClickShareViaClipboardButton, this.CanExecuteClickShareViaClipboardButton);

            // Backward and forward share one view-model method, ClickPreviewChangeButtonAction.
            // Their execute methods ignore the command parameter and pass false for backward and
            // true for forward.
            _clickGoBackwardCommand = new ModelCommand(this.ExecuteClickGoBackwardButton, this.CanExecuteClickGoBackwardButton);
            _clickGoForwardCommand = new ModelCommand(this.ExecuteClickGoForwardButton, this.CanExecuteClickGoForwardButton);

            // Both preview commands turn the command parameter into a boolean by comparing it with
            // a fixed string. The strings are crossed relative to the command names: the maximize
            // command tests for "expand" and the expand command tests for "maximize". Copying a
            // CommandParameter from one button to the other therefore flips the flag.
            _clickMaximizePreviewButtonCommand = new ModelCommand(this.ExecuteClickMaximizePreviewButton, this.CanExecuteClickMaximizePreviewButton);
            _clickExpandPreviewButtonCommand = new ModelCommand(this.ExecuteClickExpandPreviewButton, this.CanExecuteClickExpandPreviewButton);
            // The hide command calls ClickHideActionPaneExecuteAction with no arguments and
            // ignores the command parameter.
            _clickHideActionPaneButtonCommand = new ModelCommand(this.ExecuteClickHideActionPaneButton, this.CanExecuteClickHideActionPaneButton);
        }
        #endregion

        #region Action
        /// <summary>
        /// [処理概要]
        /// 　　「アーカイブ展開」ボタンコマンドハンドラ取得メソッド
        /// </summary>
        /// <param name="">なし</param>
        /// <returns>なし</returns>     
        [Obfuscation(Exclude = true)]
        public ModelCommand ClickUnzipToButtonCommand
        {
            // Get-only property read by the view's command binding. It returns the field built in
            // the constructor and never creates a new command, so repeated reads give the same
            // instance.
            get { return _clickUnzipToButtonCommand; }
        }

        /// <summary>
        /// [処理概要]
        /// 　　「アーカイブ展開」ボタンコマンド可不可状態取得メソッド
        /// </summary>
        /// <param name="可不可状態">なし</param>
        /// <returns>なし</returns>     
        private bool CanExecuteClickUnzipToButton(object parameter)
        {
            // Always enabled, whatever the parameter or the view model's state; the
            // archive-extract action itself is called with no arguments.
            return true;
        }

        /// <summary>
        /// [処理概要]
        /// 　　「アーカイブ展開」ボタンコマンド実行メソッド
        /// </summary>
        /// <param name="なし">なし</param>
        /// <returns>なし</returns>     
        private void ExecuteClickUnzipToButton(object parameter)
        {
            ((ActionPaneRootViewModel)_viewModel).ClickUnzipToButtonAction();
        }

        /// <summary>
        /// [処理概要]
        /// 　　「アーカイブ展開」ドロップダウンボタンコマンドハンドラ取得メソッド
        /// </summary>
        /// <param name="">なし</param>
        /// <returns>なし</returns>     
        [Obfuscation(Exclude = true)]
        public ModelCommand ClickUnzipToDropdownButtonCommand
        {
            get { return _clickUnzipToDropdownButtonCommand; }
        }

        /// <summary>
        /// [処理概要]
        /// 　　ドロップダウンボタンコマンド可不可状態取得メソッド
        /// </summary>
        /// <param name="可不可状態">なし</param>
        /// <returns>なし</returns>     
        private bool CanExecuteClickUnzipToDropdownButton(object parameter)
        {
            // This is the only can-execute method here that depends on view-model state: it
            // returns the view model's CanExecuteClickUnzipToDropdownAction value, so changing
            // that flag is how the drop-down gets enabled or disabled. It also performs the cast
            // to ActionPaneRootViewModel, so a mismatched view model fails here too, not only on
            // execute.
            return ((ActionPaneRootViewModel)_viewModel).CanExecuteClickUnzipToDropdownAction;
        }

        /// <summary>
        /// [処理概要]
        /// 　　「アーカイブ展開」ドロップダウンボタンコマンド実行メソッド
        /// </summary>
        /// <param name="なし">なし</param>
        /// <returns>なし</returns>     
        private void ExecuteClickUnzipToDropdownButton(object parameter)
        {
            ((ActionPaneRootViewModel)_viewModel).ClickUnzipToDropdownButtonAction();
        }

        /// <summary>
        /// [処理概要]
        /// 　　「開く」ボタンコマンドハンドラ取得メソッド
        /// </summary>
        /// <param name="なし">なし</param>
        /// <returns>なし</returns>    
        [Obfuscation(Exclude = true)]
        public ModelCommand ClickOpenButtonCommand
        {
            get { return _clickOpenButtonCommand; }
        }

        /// <summary>
        /// [処理概要]
        /// 　　「開く」ボタンコマンド可不可状態取得メソッド
        /// </summary>
        /// <param name="可不可状態">なし</param>
        /// <returns>なし</returns>     
        private bool CanExecuteClickOpenButton(object parameter)
        {
            // Always enabled; the open command passes no parameter through and calls
            // ClickOpenButtonAction with no arguments.
            return true;
        }

        /// <summary>
        /// [処理概要]
        /// 　　「開く」ボタン実行メソッド
        /// </summary>
        /// <param name="なし">なし</param>
        /// <returns>なし</returns>     
        private void ExecuteClickOpenButton(object parameter)
        {
            ((ActionPaneRootViewModel)_viewModel).ClickOpenButtonAction();
        }


        /// <summary>
        /// [処理概要]
        /// 　　「コピーを保存」コマンドハンドラ取得メソッド
        /// </summary>
        /// <param name="なし">なし</param>
        /// <returns>なし</returns>     
        [Obfuscation(Exclude = true)]
        public ModelCommand ClickCopyMoveToButtonCommand
        {
            get { return _clickCopyMoveToButtonCommand; }
        }

        /// <summary>
        /// [処理概要]
        /// 　　「コピーを保存」ボタンコマンド可不可状態取得メソッド
        /// </summary>
        /// <param name="可不可状態">なし</param>
        /// <returns>なし</returns>     
        private bool CanExecuteClickCopyMoveToButton(object parameter)
        {
            // Always enabled; the copy/move command calls ClickCopyMoveToButtonAction without
            // using the command parameter.
            return true;
        }

        /// <summary>
        /// [処理概要]
        /// 　　「コピーを保存」ボタンコマンド実行メソッド
        /// </summary>
        /// <param name="なし">なし</param>
        /// <returns>なし</returns>     
        private void ExecuteClickCopyMoveToButton(object parameter)
        {
            ((ActionPaneRootViewModel)_viewModel).ClickCopyMoveToButtonAction();
        }


        /// <summary>
        /// [処理概要]
        /// 　　「名前の変更」コマンドハンドラ取得メソッド
        /// </summary>
        /// <param name="なし">なし</param>
        /// <returns>なし</returns>    
        [Obfuscation(Exclude = true)]
        public ModelCommand ClickRenameButtonCommand
        {
            get { return _clickRenameButtonCommand; }
        }

        /// <summary>
        /// [処理概要]
        /// 　　「名前の変更」ボタンコマンド可不可状態取得メソッド
        /// </summary>
        /// <param name="可不可状態">なし</param>
        /// <returns>なし</returns>     
        private bool CanExecuteClickRenameButton(object parameter)
        {
            // Always enabled; rename is handed to ClickRenameButtonAction with no arguments.
            return true;
        }

        /// <summary>
        /// [処理概要]
        /// 　　「名前の変更」ボタンコマンド実行メソッド
        /// </summary>
        /// <param name="なし">なし</param>
        /// <returns>なし</returns>     
        private void ExecuteClickRenameButton(object parameter)
        {
            ((ActionPaneRootViewModel)_viewModel).ClickRenameButtonAction();
        }


        /// <summary>
        /// [処理概要]
        /// 　　「削除」ボタンコマンドハンドラ取得メソッド
        /// </summary>
        /// <param name="なし">なし</param>
        /// <returns>なし</returns>    
        [Obfuscation(Exclude = true)]
        public ModelCommand ClickDeleteButtonCommand
        {
            get { return _clickDeleteButtonCommand; }
        }

        /// <summary>
        /// [処理概要]
        /// 　　「削除」ボタンコマンド可不可状態取得メソッド
        /// </summary>
        /// <param name="可不可状態">なし</param>
        /// <returns>なし</returns>     
        private bool CanExecuteClickDeleteButton(object parameter)
        {
            // Always enabled; delete goes straight to ClickDeleteButtonAction, and any
            // confirmation or selection checks are left to the view model.
            return true;
        }

        /// <summary>
        /// [処理概要]
        /// 　　「削除」ボタンコマンド実行メソッド
        /// </summary>
        /// <param name="なし">なし</param>
        /// <returns>なし</returns>     
        private void ExecuteClickDeleteButton(object parameter)
        {
            ((ActionPaneRootViewModel)_viewModel).ClickDeleteButtonAction();
        }

        /// <summary>
        /// [処理概要]
        /// 　　「暗号化」ボタンコマンドハンドラ取得メソッド
        /// </summary>
        /// <param name="">なし</param>
        /// <returns>なし</returns>    
        public ModelCommand ClickEncryptMenuItemCommand
        {
            get { return _clickEncryptMenuItemCommand; }
        }

        /// <summary>
        /// [処理概要]
        /// 　　「暗号化」ボタンコマンド可不可状態取得メソッド
        /// </summary>
        /// <param name="可不可状態">なし</param>
        /// <returns>なし</returns>     
        private bool CanExecuteClickEncryptMenuItem(object parameter)
        {
            // Always enabled; the encryption menu item calls ClickEncryptMenuItemAction with no
            // arguments.
            return true;
        }

        /// <summary>
        /// [処理概要]
        /// 　　「暗号化」ボタンコマンド実行メソッド
        /// </summary>
        /// <param name="なし">なし</param>
        /// <returns>なし</returns>     
        private void ExecuteClickEncryptMenuItem(object parameter)
        {
            ((ActionPaneRootViewModel)_viewModel).ClickEncryptMenuItemAction();
        }

        /// <summary>
        /// [処理概要]
        /// 　　「オプション」ボタンコマンドハンドラ取得メソッド
        /// </summary>
        /// <param name="なし">なし</param>
        /// <returns>なし</returns>    
        [Obfuscation(Exclude = true)]
        public ModelCommand ClickOptionsButtonCommand
        {
            get { return _clickOptionsButtonCommand; }
        }

        /// <summary>
        /// [処理概要]
        /// 　　「オプション」ボタンコマンド可不可状態取得メソッド
        /// </summary>
        /// <param name="可不可状態">なし</param>
        /// <returns>なし</returns>     
        private bool CanExecuteClickOptionsButton(object parameter)
        {
            // Always enabled, so a click reaches ExecuteClickOptionsButton even when the parameter
            // is malformed; the checks there decide whether the view model is called.
            return true;
        }

        /// <summary>
        /// [処理概要]
        /// 　　「オプション」ボタンコマンド実行メソッド
        /// </summary>
        /// <param name="なし">なし</param>
        /// <returns>なし</returns>     
        private void ExecuteClickOptionsButton(object parameter)
        {
            // A direct cast, not "as". A null parameter passes the cast but then throws
            // NullReferenceException on Length, and a parameter that is not an object[] throws
            // InvalidCastException.
            object[] param = (object[])parameter;
            // Any other length, for example one or three items, is silently ignored and the view
            // model is not called.
            if (param.Length == 2)
            {
                // Items are read by position: index 0 must be the ContextMenu and index 1 the
                // Button. The "as" casts turn a wrong-typed item into null instead of throwing,
                // and such nulls are passed on to the view model unchecked. The IM share command
                // model, by contrast, returns early when either control is null.
                ContextMenu tmpContextMenu = param[0] as ContextMenu;
                // The order is swapped for the call: the view model receives the button first and
                // the menu second. For example, a parameter of {menu, button} becomes
                // ClickOptionsButtonAction(button, menu).
                Button tmpOptionsButton = param[1] as Button;

                ((ActionPaneRootViewModel)_viewModel).ClickOptionsButtonAction(tmpOptionsButton, tmpContextMenu);
            }
        }


        /// <summary>
        /// [処理概要]
        /// 　　「PDF」ボタンコマンドハンドラ取得メソッド
        /// </summary>
        /// <param name="なし">なし</param>
        /// <returns>なし</returns>    
        [Obfuscation(Exclude = true)]
        public ModelCommand ClickPDFMenuItemCommand
        {
            get { return _clickPDFMenuItemCommand; }
        }

        /// <summary>
        /// [処理概要]
        /// 　　「PDF」ボタンコマンド可不可状態取得メソッド
        /// </summary>
        /// <param name="可不可状態">なし</param>
        /// <returns>なし</returns>     
        private bool CanExecuteClickPDFMenuItem(object parameter)
        {
            // Always enabled; the PDF menu item calls ClickPDFMenuItemAction with no arguments.
            return true;
        }

        /// <summary>
        /// [処理概要]
        /// 　　「PDF」ボタンコマンド実行メソッド
        /// </summary>
        /// <param name="なし">なし</param>
        /// <returns>なし</returns>     
        private void ExecuteClickPDFMenuItem(object parameter)
        {
            ((ActionPaneRootViewModel)_viewModel).ClickPDFMenuItemAction();
        }


        /// <summary>
        /// [処理概要]
        /// 　　「PDF結合」ボタンコマンドハンドラ取得メソッド
        /// </summary>
        /// <param name="なし">なし</param>
        /// <returns>なし</returns>    
        [Obfuscation(Exclude = true)]
        public ModelCommand ClickCombinePDFMenuItemCommand
        {
            get { return _clickCombinePDFMenuItemCommand; }
        }

        /// <summary>
        /// [処理概要]
        /// 　　「PDF結合」ボタンコマンド可不可状態取得メソッド
        /// </summary>
        /// <param name="可不可状態">なし</param>
        /// <returns>なし</returns>     
        private bool CanExecuteClickCombinePDFMenuItem(object parameter)
        {
            // Always enabled; PDF combining is delegated entirely to
            // ClickCombinePDFMenuItemAction.
            return true;
        }

        /// <summary>
        /// [処理概要]
        /// 　　「PDF結合」ボタンコマンド実行メソッド
        /// </summary>
        /// <param name="なし">なし</param>
        /// <returns>なし</returns>     
        private void ExecuteClickCombinePDFMenuItem(object parameter)
        {
            ((ActionPaneRootViewModel)_viewModel).ClickCombinePDFMenuItemAction();
        }


        /// <summary>
        /// [処理概要]
        /// 　　「透かし追加」ボタンコマンドハンドラ取得メソッド
        /// </summary>
        /// <param name="なし">なし</param>
        /// <returns>なし</returns>    
        [Obfuscation(Exclude = true)]
        public ModelCommand ClickWatermarkMenuItemCommand
        {
            get { return _clickWatermarkMenuItemCommand; }
        }

        /// <summary>
        /// [処理概要]
        /// 　　「透かし追加」ボタンコマンド可不可状態取得メソッド
        /// </summary>
        /// <param name="可不可状態">なし</param>
        /// <returns>なし</returns>     
        private bool CanExecuteClickWatermarkMenuItem(object parameter)
        {
            // Always enabled; adding a watermark is delegated to ClickWatermarkMenuItemAction with
            // no arguments.
            return true;
        }

        /// <summary>
        /// [処理概要]
        /// 　　「透かし追加」ボタンコマンド実行メソッド
        /// </summary>
        /// <param name="なし">なし</param>
        /// <returns>なし</returns>     
        private void ExecuteClickWatermarkMenuItem(object parameter)
        {
            ((ActionPaneRootViewModel)_viewModel).ClickWatermarkMenuItemAction();
        }


        /// <summary>
        /// [処理概要]
        /// 　　「圧縮」ボタンコマンドハンドラ取得メソッド
        /// </summary>
        /// <param name="">なし</param>
        /// <returns>なし</returns>    
        [Obfuscation(Exclude = true)]
        public ModelCommand ClickResizeMenuItemCommand
        {
            get { return _clickResizeMenuItemCommand; }
        }

        /// <summary>
        /// [処理概要]
        /// 　　「圧縮」ボタンコマンド可不可状態取得メソッド
        /// </summary>
        /// <param name="可不可状態">なし</param>
        /// <returns>なし</returns>     
        private bool CanExecuteClickResizeMenuItem(object parameter)
        {
            // Always enabled; the resize item calls ClickResizeMenuItemAction and ignores the
            // command parameter.
            return true;
        }

        /// <summary>
        /// [処理概要]
        /// 　　「圧縮」ボタンコマンド実行メソッド
        /// </summary>
        /// <param name="なし">なし</param>
        /// <returns>なし</returns>     
        private void ExecuteClickResizeMenuItem(object parameter)
        {
            ((ActionPaneRootViewModel)_viewModel).ClickResizeMenuItemAction();
        }

        /// <summary>
        /// [処理概要]
        /// 　　「画像形式変換」ボタンコマンドハンドラ取得メソッド
        /// </summary>
        /// <param name="なし">なし</param>
        /// <returns>なし</returns>    
        [Obfuscation(Exclude = true)]
        public ModelCommand ClickConvertMenuItemCommand
        {
            get { return _clickConvertMenuItemCommand; }
        }

        /// <summary>
        /// [処理概要]
        /// 　　「画像形式変換」ボタンコマンド可不可状態取得メソッド
        /// </summary>
        /// <param name="可不可状態">なし</param>
        /// <returns>なし</returns>     
        private bool CanExecuteClickConvertMenuItem(object parameter)
        {
            // Always enabled; image format conversion is delegated to ClickConvertMenuItemAction.
            return true;
        }

        /// <summary>
        /// [処理概要]
        /// 　　「画像形式変換」ボタンコマンド実行メソッド
        /// </summary>
        /// <param name="なし">なし</param>
        /// <returns>なし</returns>     
        private void ExecuteClickConvertMenuItem(object parameter)
        {
            ((ActionPaneRootViewModel)_viewModel).ClickConvertMenuItemAction();
        }


        /// <summary>
        /// [処理概要]
        /// 　　「オプション」透かし削除ボタンコマンドハンドラ取得メソッド
        /// </summary>
        /// <param name="なし">なし</param>
        /// <returns>なし</returns>    
        [Obfuscation(Exclude = true)]
        public ModelCommand ClickRemoveMenuItemCommand
        {
            get { return _clickRemoveMenuItemCommand; }
        }

        /// <summary>
        /// [処理概要]
        /// 　　「透かし削除」ボタンコマンド可不可状態取得メソッド
        /// </summary>
        /// <param name="可不可状態">なし</param>
        /// <returns>なし</returns>     
        private bool CanExecuteClickRemoveMenuItem(object parameter)
        {
            // Always enabled; watermark removal calls ClickRemoveMenuItemAction with no arguments.
            return true;
        }

        /// <summary>
        /// [処理概要]
        /// 　　「オプション」透かし削除ボタンコマンド実行メソッド
        /// </summary>
        /// <param name="なし">なし</param>
        /// <returns>なし</returns>     
        private void ExecuteClickRemoveMenuItem(object parameter)
        {
            ((ActionPaneRootViewModel)_viewModel).ClickRemoveMenuItemAction();
        }

        /// <summary>
        /// [処理概要]
        /// 　　「オプション」フィルターを適用ボタンコマンドハンドラ取得メソッド
        /// </summary>
        /// <param name="なし">なし</param>
        /// <returns>なし</returns>    
        [Obfuscation(Exclude = true)]
        public ModelCommand ClickApplyMenuItemCommand
        {
            get { return _clickApplyMenuItemCommand; }
        }

        /// <summary>
        /// [処理概要]
        /// 　　「フィルターを適用」ボタンコマンド可不可状態取得メソッド
        /// </summary>
        /// <param name="可不可状態">なし</param>
        /// <returns>なし</returns>     
        private bool CanExecuteClickApplyMenuItem(object parameter)
        {
            // Always enabled; the filter-apply item calls ClickApplyMenuItemAction and ignores the
            // command parameter.
            return true;
        }

        /// <summary>
        /// [処理概要]
        /// 　　「オプション」フィルターを適用ボタンコマンド実行メソッド
        /// </summary>
        /// <param name="なし">なし</param>
        /// <returns>なし</returns>     
        private void ExecuteClickApplyMenuItem(object parameter)
        {
            ((ActionPaneRootViewModel)_viewModel).ClickApplyMenuItemAction();
        }

        /// <summary>
        /// [処理概要]
        /// 　　「別名で保存」ボタンコマンドハンドラ取得メソッド
        /// </summary>
        /// <param name="">なし</param>
        /// <returns>なし</returns>    
        [Obfuscation(Exclude = true)]
        public ModelCommand ClickSaveAsButtonCommand
        {
            get { return _clickSaveAsButtonCommand; }
        }

        /// <summary>
        /// [処理概要]
        /// 　　「別名で保存」ボタンコマンド可不可状態取得メソッド
        /// </summary>
        /// <param name="可不可状態">なし</param>
        /// <returns>なし</returns>     
        private bool CanExecuteClickSaveAsButton(object parameter)
        {
            // Always enabled; save-as is delegated to ClickSaveAsButtonAction with no arguments.
            return true;
        }

        /// <summary>
        /// [処理概要]
        /// 　　「別名で保存」ボタンコマンド実行メソッド
        /// </summary>
        /// <param name="なし">なし</param>
        /// <returns>なし</returns>     
        private void ExecuteClickSaveAsButton(object parameter)
        {
            ((ActionPaneRootViewModel)_viewModel).ClickSaveAsButtonAction();
        }

        /// <summary>
        /// [処理概要]
        /// 　　「マイコンタクトを共有」ボタンコマンドハンドラ取得メソッド
        /// </summary>
        /// <param name="なし">なし</param>
        /// <returns>なし</returns>    
        [Obfuscation(Exclude = true)]
        public ModelCommand ClickMyContactsButtonCommand
        {
            get { return _clickMyContactsButtonCommand; }
        }

        /// <summary>
        /// [処理概要]
        /// 　　「マイコンタクトを共有」ボタンコマンド可不可状態取得メソッド
        /// </summary>
        /// <param name="可不可状態">なし</param>
        /// <returns>なし</returns>     
        private bool CanExecuteClickMyContactsButton(object parameter)
        {
            // Always enabled; sharing to contacts calls ClickMyContactsButtonAction with no
            // arguments.
            return true;
        }

        /// <summary>
        /// [処理概要]
        /// 　　「マイコンタクトを共有」ボタンコマンド実行メソッド
        /// </summary>
        /// <param name="なし">なし</param>
        /// <returns>なし</returns>     
        private void ExecuteClickMyContactsButton(object parameter)
        {
            ((ActionPaneRootViewModel)_viewModel).ClickMyContactsButtonAction();
        }

        /// <summary>
        /// [処理概要]
        /// 　　「メール」クリック時処理
        /// </summary>
        /// <param name="なし">なし</param>
        /// <returns>なし</returns>    
        [Obfuscation(Exclude = true)]
        public ModelCommand ClickEmailButtonCommand
        {
            get { return _clickEmailButtonCommand; }
        }

        /// <summary>
        /// [処理概要]
        /// 　　「メール」ボタンコマンド可不可状態取得メソッド
        /// </summary>
        /// <param name="可不可状態">なし</param>
        /// <returns>なし</returns>     
        private bool CanExecuteClickEmailButton(object parameter)
        {
            // Always enabled; the email button calls ClickEmailButtonAction and ignores the
            // command parameter.
            return true;
        }

        /// <summary>
        /// [処理概要]
        /// 　　「メール」クリック時処理
        /// </summary>
        /// <param name="なし">なし</param>
        /// <returns>なし</returns>     
        private void ExecuteClickEmailButton(object parameter)
        {
            ((ActionPaneRootViewModel)_viewModel).ClickEmailButtonAction();
        }

        /// <summary>
        /// [処理概要]
        /// 　　「インスタントメッセージ」ボタンコマンドハンドラ取得メソッド
        /// </summary>
        /// <param name="">なし</param>
        /// <returns>なし</returns>    
        [Obfuscation(Exclude = true)]
        public ModelCommand ClickInstantMessageButtonCommand
        {
            get { return _clickInstantMessageButtonCommand; }
        }

        /// <summary>
        /// [処理概要]
        /// 　　「インスタントメッセージ」ボタンコマンド可不可状態取得メソッド
        /// </summary>
        /// <param name="可不可状態">なし</param>
        /// <returns>なし</returns>     
        private bool CanExecuteClickInstantMessageButton(object parameter)
        {
            // Always enabled. When run, the execute method calls
            // ClickInstantMessageButtonAction(null), so the view model always receives null here
            // regardless of the CommandParameter bound in the view.
            return true;
        }

        /// <summary>
        /// [処理概要]
        /// 　　「インスタントメッセージ」ボタンコマンド実行メソッド
        /// </summary>
        /// <param name="なし">なし</param>
        /// <returns>なし</returns>     
        private void ExecuteClickInstantMessageButton(object parameter)
        {
            ((ActionPaneRootViewModel)_viewModel).ClickInstantMessageButtonAction(null);
        }


        /// <summary>
        /// [処理概要]
        /// 　　「SMS」ボタンコマンドハンドラ取得メソッド
        /// </summary>
        /// <param name="なし">なし</param>
        /// <returns>なし</returns>    
        [Obfuscation(Exclude = true)]
        public ModelCommand ClickSMSButtonCommand
        {
            get { return _clickSMSButtonCommand; }
        }

        /// <summary>
        /// [処理概要]
        /// 　　「SMS」ボタンコマンド可不可状態取得メソッド
        /// </summary>
        /// <param name="可不可状態">なし</param>
        /// <returns>なし</returns>     
        private bool CanExecuteClickSMSButton(object parameter)
        {
            // Always enabled; as with instant messaging, the SMS action is called with null rather
            // than the command parameter.
            return true;
        }

        /// <summary>
        /// [処理概要]
        /// 　　「SMS」ボタンコマンド実行メソッド
        /// </summary>
        /// <param name="なし">なし</param>
        /// <returns>なし</returns>     
        private void ExecuteClickSMSButton(object parameter)
        {
            ((ActionPaneRootViewModel)_viewModel).ClickSMSButtonAction(null);
        }

        /// <summary>
        /// [処理概要]
        /// 　　「ソーシャルメディアを送る」ボタンコマンドハンドラ取得メソッド
        /// </summary>
        /// <param name="なし">なし</param>
        /// <returns>なし</returns>    
        [Obfuscation(Exclude = true)]
        public ModelCommand ClickSocialMediaButtonCommand
        {
            get { return _clickSocialMediaButtonCommand; }
        }

        /// <summary>
        /// [処理概要]
        /// 　　「ソーシャルメディアを送る」ボタンコマンド可不可状態取得メソッド
        /// </summary>
        /// <param name="可不可状態">なし</param>
        /// <returns>なし</returns>     
        private bool CanExecuteClickSocialMeidaButton(object parameter)
        {
            // Always enabled; the social-media action likewise receives null instead of the
            // command parameter.
            return true;
        }

        /// <summary>
        /// [処理概要]
        /// 　　「ソーシャルメディアを送る」ボタンコマンド実行メソッド
        /// </summary>
        /// <param name="なし">なし</param>
        /// <returns>なし</returns>     
        private void ExecuteClickSocialMediaButton(object parameter)
        {
            ((ActionPaneRootViewModel)_viewModel).ClickSocialMediaButtonAction(null);
        }

        /// <summary>
        /// [処理概要]
        /// 　　「Windows10チャーム」ボタンコマンドハンドラ取得メソッド
        /// </summary>
        /// <param name="なし">なし</param>
        /// <returns>なし</returns>    
        [Obfuscation(Exclude = true)]
        public ModelCommand ClickWindowsCharmsButtonCommand
        {
            get { return _clickWindowsCharmsButtonCommand; }
        }

        /// <summary>
        /// [処理概要]
        /// 　　「Windows10チャーム」ボタンコマンド可不可状態取得メソッド
        /// </summary>
        /// <param name="可不可状態">なし</param>
        /// <returns>なし</returns>     
        private bool CanExecuteClickWindowsCharmsButton(object parameter)
        {
            // Always enabled; the charms button calls ClickWindowsCharmsButtonAction with no
            // arguments.
            return true;
        }

        /// <summary>
        /// [処理概要]
        /// 　　「Windows10チャーム」ボタンコマンド実行メソッド
        /// </summary>
        /// <param name="なし">なし</param>
        /// <returns>なし</returns>     
        private void ExecuteClickWindowsCharmsButton(object parameter)
        {
            ((ActionPaneRootViewModel)_viewModel).ClickWindowsCharmsButtonAction();
        }

        /// <summary>
        /// [処理概要]
        /// 　　「クリップボードに送る」ボタンコマンドハンドラ取得メソッド
        /// </summary>
        /// <param name="">なし</param>
        /// <returns>なし</returns>
        [Obfuscation(Exclude = true)]
        public ModelCommand ClickShareViaClipboardButtonCommand
        {
            get { return _clickShareViaClipboardButtonCommand; }
        }

        /// <summary>
        /// [処理概要]
        /// 　　「クリップボードに送る」ボタンコマンド可不可状態取得メソッド
        /// </summary>
        /// <param name="可不可状態">なし</param>
        /// <returns>なし</returns>
        private bool CanExecuteClickShareViaClipboardButton(object parameter)
        {
            // Always enabled; clipboard sharing is delegated to ClickShareViaClipboardButtonAction
            // with no arguments.
            return true;
        }

        /// <summary>
        /// [処理概要]
        /// 　　「クリップボードに送る」ボタンコマンド実行メソッド
        /// </summary>
        /// <param name="なし">なし</param>
        /// <returns>なし</returns>     
        private void ExecuteClickShareViaClipboardButton(object parameter)
        {
            ((ActionPaneRootViewModel)_viewModel).ClickShareViaClipboardButtonAction();
        }

        /// <summary>
        /// [処理概要]
        /// 　　「プレビュー」ボタンコマンドハンドラ取得メソッド
        /// </summary>
        /// <param name="なし">なし</param>
        /// <returns>なし</returns>    
        [Obfuscation(Exclude = true)]
        public ModelCommand ClickMaximizePreviewButtonCommand
        {
            get { return _clickMaximizePreviewButtonCommand; }
        }

        /// <summary>
        /// [処理概要]
        /// 　　「プレビュー」ボタンコマンド可不可状態取得メソッド
        /// </summary>
        /// <param name="可不可状態">なし</param>
        /// <returns>なし</returns>     
        private bool CanExecuteClickMaximizePreviewButton(object parameter)
        {
            // Always enabled. The execute method passes "expand".Equals(parameter) to
            // ClickMaximizePreviewButtonAction, which is an ordinal, case-sensitive comparison. A
            // CommandParameter of "expand" gives true, while "Expand", null or any non-string
            // value gives false without throwing.
            return true;
        }

        /// <summary>
        /// [処理概要]
        /// 　　「プレビュー」ボタンコマンド実行メソッド
        /// </summary>
        /// <param name="なし">なし</param>
        /// <returns>なし</returns>     
        private void ExecuteClickMaximizePreviewButton(object parameter)
        {
            ((ActionPaneRootViewModel)_viewModel).ClickMaximizePreviewButtonAction("expand".Equals(parameter));
        }

        /// <summary>
        /// [処理概要]
        /// 　　「プレビュー拡大」ボタンコマンドハンドラ取得メソッド
        /// </summary>
        /// <param name="なし">なし</param>
        /// <returns>なし</returns>    
        [Obfuscation(Exclude = true)]
        public ModelCommand ClickExpandPreviewButtonCommand
        {
            get { return _clickExpandPreviewButtonCommand; }
        }

        /// <summary>
        /// [処理概要]
        /// 　　「プレビュー拡大」ボタンコマンド可不可状態取得メソッド
        /// </summary>
        /// <param name="可不可状態">なし</param>
        /// <returns>なし</returns>     
        private bool CanExecuteClickExpandPreviewButton(object parameter)
        {
            // Always enabled. The execute method passes true to ClickExpandPreviewButtonAction
            // only for the exact string "maximize". For example, "maximize" gives true, while
            // "expand", "Maximize" or no parameter gives false.
            return true;
        }

        /// <summary>
        /// [処理概要]
        /// 　　「プレビュー拡大」ボタンコマンド実行メソッド
        /// </summary>
        /// <param name="なし">なし</param>
        /// <returns>なし</returns>     
        private void ExecuteClickExpandPreviewButton(object parameter)
        {
            ((ActionPaneRootViewModel)_viewModel).ClickExpandPreviewButtonAction("maximize".Equals(parameter));
        }

        /// <summary>
        /// [処理概要]
        /// 　　「アクションペインを非表示」ボタンコマンドハンドラ取得メソッド
        /// </summary>
        /// <param name="なし">なし</param>
        /// <returns>なし</returns>    
        [Obfuscation(Exclude = true)]
        public ModelCommand ClickHideActionPaneButtonCommand
        {
            get { return _clickHideActionPaneButtonCommand; }
        }

        /// <summary>
        /// [処理概要]
        /// 　　「アクションペインを非表示」ボタンコマンド可不可状態取得メソッド
        /// </summary>
        /// <param name="可不可状態">なし</param>
        /// <returns>なし</returns>     
        private bool CanExecuteClickHideActionPaneButton(object parameter)
        {
            // Always enabled; hiding the pane calls ClickHideActionPaneExecuteAction with no
            // arguments.
            return true;
        }

        /// <summary>
        /// [処理概要]
        /// 　　「アクションペインを非表示」ボタンコマンド実行メソッド
        /// </summary>
        /// <param name="なし">なし</param>
        /// <returns>なし</returns>     
        private void ExecuteClickHideActionPaneButton(object parameter)
        {
            ((ActionPaneRootViewModel)_viewModel).ClickHideActionPaneExecuteAction();
        }

        /// <summary>
        /// [処理概要]
        /// 　　「ペイン内戻る」ボタンコマンドハンドラ取得メソッド
        /// </summary>
        /// <param name="なし">なし</param>
        /// <returns>なし</returns>    
        [Obfuscation(Exclude = true)]
        public ModelCommand ClickGoBackwardCommand
        {
            get { return _clickGoBackwardCommand; }
        }

        /// <summary>
        /// [処理概要]
        /// 　　「ペイン内戻る」ボタンコマンド可不可状態取得メソッド
        /// </summary>
        /// <param name="可不可状態">なし</param>
        /// <returns>なし</returns>     
        private bool CanExecuteClickGoBackwardButton(object parameter)
        {
            // Always enabled. This method does not check whether there is anything to step back
            // to, so any such limit has to be applied inside
            // ClickPreviewChangeButtonAction(false).
            return true;
        }

        /// <summary>
        /// [処理概要]
        /// 　　「ペイン内戻る」ボタンコマンド実行メソッド
        /// </summary>
        /// <param name="なし">なし</param>
        /// <returns>なし</returns>     
        private void ExecuteClickGoBackwardButton(object parameter)
        {
            ((ActionPaneRootViewModel)_viewModel).ClickPreviewChangeButtonAction(false);
        }

        /// <summary>
        /// [処理概要]
        /// 　　「ペイン内進む」ボタンコマンドハンドラ取得メソッド
        /// </summary>
        /// <param name="なし">なし</param>
        /// <returns>なし</returns>    
        [Obfuscation(Exclude = true)]
        public ModelCommand ClickGoForwardCommand
        {
            get { return _clickGoForwardCommand; }
        }

        /// <summary>
        /// [処理概要]
        /// 　　「ペイン内進む」ボタンコマンド可不可状態取得メソッド
        /// </summary>
        /// <param name="可不可状態">なし</param>
        /// <returns>なし</returns>     
        private bool CanExecuteClickGoForwardButton(object parameter)
        {
            // Always enabled. As with the backward command, any limit on stepping forward is left
            // to ClickPreviewChangeButtonAction(true).
            return true;
        }

        /// <summary>
        /// [処理概要]
        /// 　　「ペイン内進む」ボタンコマンド実行メソッド
        /// </summary>
        /// <param name="なし">なし</param>
        /// <returns>なし</returns>     
        private void ExecuteClickGoForwardButton(object parameter)
        {
            ((ActionPaneRootViewModel)_viewModel).ClickPreviewChangeButtonAction(true);
        }
        #endregion
    }
}
