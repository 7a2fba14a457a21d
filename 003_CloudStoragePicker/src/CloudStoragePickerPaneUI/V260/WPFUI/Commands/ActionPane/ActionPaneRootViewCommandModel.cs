/*
 * Binds every button of the action pane's root view to a ModelCommand and forwards each click to
 * ActionPaneRootViewModel. The constructor creates all commands once, each pairing an Execute
 * handler with a CanExecute handler, and getter-only properties hand those same instances to
 * bindings. Each Execute handler casts the inherited _viewModel to ActionPaneRootViewModel and
 * calls one action method. Only the preview maximize and expand handlers read the command
 * parameter, which they turn into a flag. CanExecute returns true for every command except the
 * unzip-to drop-down, which defers to a view-model property.
 */
using CloudStoragePickerPaneUI.V260.WPFUI.ViewModel;
using CloudStoragePickerPaneUI.V260.WPFUI.ViewModel.ActionPane;
using System;
using System.Reflection;

namespace CloudStoragePickerPaneUI.V260.WPFUI.Commands.ActionPane
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    internal class ActionPaneRootViewCommandModel : CommandModelBase
    {
        #region Command variable

        // 「それで開く」ボタン
        private ModelCommand _clickUnzipToButtonCommand;
        /// <summary>
        /// Drop-down part of the unzip-to button, and the only command here whose availability the
        /// view model decides instead of being fixed to true.
        /// </summary>
        private ModelCommand _clickUnzipToDropdownButtonCommand;
        // 「開く」ボタン
        private ModelCommand _clickOpenButtonCommand;
        // 「フォルダーへ移動/コピー」ボタン
        private ModelCommand _clickCopyMoveToButtonCommand;
        // 「名前の変更」ボタン
        private ModelCommand _clickRenameButtonCommand;
        // 「削除」ボタン
        private ModelCommand _clickDeleteButtonCommand;
        // 「名前を付けて保存」ボタン
        private ModelCommand _clickSaveAsButtonCommand;
        // 「マイ連絡先」ボタン
        private ModelCommand _clickMyContactsButtonCommand;
        // 「メール」ボタン
        private ModelCommand _clickEmailButtonCommand;
        // 「インスタントメッセージ」ボタン
        private ModelCommand _clickInstantMessageButtonCommand;
        //「ショートメッセージ」ボタン
        private ModelCommand _clickSMSButtonCommand;
        // 「ソーシャルメディア」ボタン
        private ModelCommand _clickSocialMediaButtonCommand;
        // 「Windows Charms」ボタン
        private ModelCommand _clickWindowsCharmsButtonCommand;
        // 「クリップボード」ボタン
        private ModelCommand _clickShareViaClipboardButtonCommand;
        // プレビューの「前へ」ボタンの処理
        private ModelCommand _clickGoBackwardCommand;
        // プレビューの「次へ」ボタンの処理
        private ModelCommand _clickGoForwardCommand;
        // アクション ペインの「ZIP」ボタン
        private ModelCommand _clickNewZipButtonCommand;
        // アクション ペインの「ZIPX」ボタン
        private ModelCommand _clickNewZipXButtonCommand;
        // アクション ペインの「LHA」ボタン
        private ModelCommand _clickNewLHAButtonCommand;
        // アクション ペインの「バックアップXML」ボタン
        private ModelCommand _clickNewBackupButtonCommand;
        // アクション ペインの「PDF」ボタン
        private ModelCommand _clickNewPDFButtonCommand;
        // アクション ペインの「開く」ボタン
        private ModelCommand _clickOpenQuavotorFileButtonCommand;
        // アクション ペインの「お気に入りを開く」ボタン
        private ModelCommand _clickOpenFavoritesButtonCommand;
        // アクション ペインの「バックアップXMLを開く」ボタン
        private ModelCommand _clickOpenBackupButtonCommand;
        // アクション ペインの「PDFを開く」ボタン
        private ModelCommand _clickOpenPDFButtonCommand;
        // アクション ペインの「ブラウザーでファイルを開く」ボタン
        private ModelCommand _clickOpenImageButtonCommand;
        // 「ページを最大サイズで表示するボタン」
        private ModelCommand _clickMaximizePreviewButtonCommand;
        // 「ページを拡大して表示するボタン」
        private ModelCommand _clickExpandPreviewButtonCommand;
        // 「アクションを隠すボタン」
        private ModelCommand _clickHideActionPaneButtonCommand;

        #endregion

        #region Constructor 

        /// <summary>
        /// Requires an ActionPaneRootViewModel. Every handler casts the inherited _viewModel with
        /// as, so any other type yields null and the first handler that runs throws
        /// NullReferenceException, including the drop-down's CanExecute query.
        /// </summary>
        public ActionPaneRootViewCommandModel(ViewModelBase viewModel) : base(viewModel)
        {
            // Each command is built once here, so the properties below return the same instance on
            // every read and a binding never sees a replaced command.
            _clickUnzipToButtonCommand = new ModelCommand(ExecuteClickUnzipToButton, CanExecuteClickUnzipToButton);
            _clickUnzipToDropdownButtonCommand = new ModelCommand(ExecuteClickUnzipToDropdownButton, CanExecuteClickUnzipToDropdownButton);
            _clickOpenButtonCommand = new ModelCommand(ExecuteClickOpenButton, CanExecuteClickOpenButton);
            _clickCopyMoveToButtonCommand = new ModelCommand(ExecuteClickCopyMoveToButton, CanExecuteClickCopyMoveToButton);
            _clickRenameButtonCommand = new ModelCommand(ExecuteClickRenameButton, CanExecuteClickRenameButton);
            _clickDeleteButtonCommand = new ModelCommand(ExecuteClickDeleteButton, CanExecuteClickDeleteButton);
            _clickSaveAsButtonCommand = new ModelCommand(ExecuteClickSaveAsButton, CanExecuteClickSaveAsButton);
            _clickMyContactsButtonCommand = new ModelCommand(ExecuteClickMyContactsButton, CanExecuteClickMyContactsButton);
            _clickEmailButtonCommand = new ModelCommand(ExecuteClickEmailButton, CanExecuteClickEmailButton);
            _clickInstantMessageButtonCommand = new ModelCommand(ExecuteClickInstantMessageButton, CanExecuteClickInstantMessageButton);
            _clickSMSButtonCommand = new ModelCommand(ExecuteClickSMSButton, CanExecuteClickSMSButton);
            // The CanExecute side is CanExecuteClickSocialMeidaButton, spelled as declared below,
            // so renaming it means changing both the method and this reference.
            _clickSocialMediaButtonCommand = new ModelCommand(ExecuteClickSocialMediaButton, CanExecuteClickSocialMeidaButton);
            _clickWindowsCharmsButtonCommand = new ModelCommand(ExecuteClickWindowsCharmsButton, CanExecuteClickWindowsCharmsButton);
            _clickShareViaClipboardButtonCommand = new ModelCommand(ExecuteClickShareViaClipboardButton,
                CanExecuteClickShareViaClipboardButton);
            // The backward and forward preview commands both end in ClickPreviewChangeButtonAction
            // and differ only in the Boolean their Execute handlers pass.
            _clickGoBackwardCommand = new ModelCommand(ExecuteClickGoBackwardButton, CanExecuteClickGoBackwardButton);
            _clickGoForwardCommand = new ModelCommand(ExecuteClickGoForwardButton, CanExecuteClickGoForwardButton);
            // 追加分
            _clickNewZipButtonCommand = new ModelCommand(ExecuteClickNewZipButtonCommand, CanExecuteClickNewZipButtonCommand);
            _clickNewZipXButtonCommand = new ModelCommand(ExecuteClickNewZipXButtonCommand, CanExecuteClickNewZipXButtonCommand);
            _clickNewLHAButtonCommand = new ModelCommand(ExecuteClickNewLHAButtonCommand, CanExecuteClickNewLHAButtonCommand);
            _clickNewBackupButtonCommand = new ModelCommand(ExecuteClickNewBackupButtonCommand, CanExecuteClickNewBackupButtonCommand);
            _clickNewPDFButtonCommand = new ModelCommand(ExecuteClickNewPDFButtonCommand, CanExecuteClickNewPDFButtonCommand);
            _clickOpenQuavotorFileButtonCommand = new ModelCommand(ExecuteClickOpenQuavotorFileButtonCommand, CanExecuteClickOpenQuavotorFileButtonCommand);
            _clickOpenFavoritesButtonCommand = new ModelCommand(ExecuteClickOpenFavoritesButtonCommand, CanExecuteClickOpenFavoritesButtonCommand);
            _clickOpenBackupButtonCommand = new ModelCommand(ExecuteClickOpenBackupButtonCommand, CanExecuteClickOpenBackupButtonCommand);
            _clickOpenPDFButtonCommand = new ModelCommand(ExecuteClickOpenPDFButtonCommand, CanExecuteClickOpenPDFButtonCommand);
            _clickOpenImageButtonCommand = new ModelCommand(ExecuteClickOpenImageButtonCommand, CanExecuteClickOpenImageButtonCommand);
            // The maximize and expand commands are the only two whose command parameter affects
            // the view-model call; their Execute handlers show the string each one tests.
            _clickMaximizePreviewButtonCommand = new ModelCommand(ExecuteClickMaximizePreviewButton, CanExecuteClickMaximizePreviewButton);
            _clickExpandPreviewButtonCommand = new ModelCommand(ExecuteClickExpandPreviewButton, CanExecuteClickExpandPreviewButton);
            _clickHideActionPaneButtonCommand = new ModelCommand(ExecuteClickHideActionPaneButton, CanExecuteClickHideActionPaneButton);
        }

        #endregion

        #region Command

        /// <summary>
        /// Getter-only, like every command property in this class, so XAML binds to the instance
        /// created in the constructor and cannot swap it out.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public ModelCommand ClickUnzipToButtonCommand
        {
            get { return _clickUnzipToButtonCommand; }
        }

        /// <summary>
        /// Returns true whatever the parameter or state, so this command never disables the
        /// unzip-to button; every CanExecute below does the same except the drop-down one.
        /// </summary>
        private Boolean CanExecuteClickUnzipToButton(Object parameter)
        {
            return true;
        }

        /// <summary>
        /// Ignores the parameter and calls ClickUnzipToButtonAction. This shape of one cast and one
        /// action call repeats in each Execute handler below.
        /// </summary>
        private void ExecuteClickUnzipToButton(Object parameter)
        {
            // アクション ペインの「それで開く」ボタンをクリックしたときの処理
            (this._viewModel as ActionPaneRootViewModel).ClickUnzipToButtonAction();
        }

        /// <summary>
        /// Bound to the drop-down part of the unzip-to button; its CanExecute below is the one the
        /// view model controls.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public ModelCommand ClickUnzipToDropdownButtonCommand
        {
            get { return _clickUnzipToDropdownButtonCommand; }
        }

        /// <summary>
        /// Re-reads CanExecuteClickUnzipToDropdownAction on each query, so the result follows the
        /// view model's current value. It is the only CanExecute in this class that can return
        /// false.
        /// </summary>
        private Boolean CanExecuteClickUnzipToDropdownButton(Object parameter)
        {
            return (this._viewModel as ActionPaneRootViewModel).CanExecuteClickUnzipToDropdownAction;
        }

        /// <summary>
        /// Ignores the parameter and applies no further check here, so the drop-down action runs
        /// whenever ModelCommand invokes this handler.
        /// </summary>
        private void ExecuteClickUnzipToDropdownButton(Object parameter)
        {
            // アクション ペインの「操作」ボタン (ドロップダウン ボタン部分) をクリックしたときの処理
            (this._viewModel as ActionPaneRootViewModel).ClickUnzipToDropdownButtonAction();
        }

        [Obfuscation(Exclude = true)]
        public ModelCommand ClickOpenButtonCommand
        {
            get { return _clickOpenButtonCommand; }
        }

        private Boolean CanExecuteClickOpenButton(Object parameter)
        {
            return true;
        }

        /// <summary>
        /// Calls ClickOpenButtonAction with no arguments. Which item is opened is not passed from
        /// here, because the command parameter is dropped.
        /// </summary>
        private void ExecuteClickOpenButton(Object parameter)
        {
            // アクション ペインの「開く」ボタンをクリックしたときの処理
            (this._viewModel as ActionPaneRootViewModel).ClickOpenButtonAction();
        }

        [Obfuscation(Exclude = true)]
        public ModelCommand ClickCopyMoveToButtonCommand
        {
            get { return _clickCopyMoveToButtonCommand; }
        }

        private Boolean CanExecuteClickCopyMoveToButton(Object parameter)
        {
            return true;
        }

        /// <summary>
        /// Delegates to ClickCopyMoveToButtonAction. Copy versus move is not chosen at this layer,
        /// since nothing from the parameter is passed on.
        /// </summary>
        private void ExecuteClickCopyMoveToButton(Object parameter)
        {
            // アクション ペインの「フォルダーへ移動/コピー」ボタンをクリックしたときの処理
            (this._viewModel as ActionPaneRootViewModel).ClickCopyMoveToButtonAction();
        }

        [Obfuscation(Exclude = true)]
        public ModelCommand ClickRenameButtonCommand
        {
            get { return _clickRenameButtonCommand; }
        }

        private Boolean CanExecuteClickRenameButton(Object parameter)
        {
            return true;
        }

        /// <summary>
        /// Calls ClickRenameButtonAction with no arguments, so the rename target and the new name
        /// cannot come from the command parameter.
        /// </summary>
        private void ExecuteClickRenameButton(Object parameter)
        {
            // アクション ペインの「名前の変更」ボタンをクリックしたときの処理
            (this._viewModel as ActionPaneRootViewModel).ClickRenameButtonAction();
        }


        [Obfuscation(Exclude = true)]
        public ModelCommand ClickDeleteButtonCommand
        {
            get { return _clickDeleteButtonCommand; }
        }

        private Boolean CanExecuteClickDeleteButton(Object parameter)
        {
            return true;
        }

        /// <summary>
        /// Calls ClickDeleteButtonAction straight away; this layer adds no confirmation or guard of
        /// its own.
        /// </summary>
        private void ExecuteClickDeleteButton(Object parameter)
        {
            // アクション ペインの「削除」ボタンをクリックしたときの処理
            (this._viewModel as ActionPaneRootViewModel).ClickDeleteButtonAction();
        }

        [Obfuscation(Exclude = true)]
        public ModelCommand ClickSaveAsButtonCommand
        {
            get { return _clickSaveAsButtonCommand; }
        }

        private Boolean CanExecuteClickSaveAsButton(Object parameter)
        {
            return true;
        }

        /// <summary>
        /// Calls ClickSaveAsButtonAction and discards the parameter.
        /// </summary>
        private void ExecuteClickSaveAsButton(Object parameter)
        {
            // アクション ペインの「名前を付けて保存」ボタンをクリックしたときの処理
            (this._viewModel as ActionPaneRootViewModel).ClickSaveAsButtonAction();
        }

        [Obfuscation(Exclude = true)]
        public ModelCommand ClickMyContactsButtonCommand
        {
            get { return _clickMyContactsButtonCommand; }
        }

        private Boolean CanExecuteClickMyContactsButton(Object parameter)
        {
            return true;
        }

        /// <summary>
        /// Calls ClickMyContactsButtonAction with no arguments. The instant message, SMS and social
        /// media handlers differ here: each of them passes an explicit null.
        /// </summary>
        private void ExecuteClickMyContactsButton(Object parameter)
        {
            // アクション ペインの「マイ連絡先」ボタンをクリックしたときの処理
            (this._viewModel as ActionPaneRootViewModel).ClickMyContactsButtonAction();
        }

        [Obfuscation(Exclude = true)]
        public ModelCommand ClickEmailButtonCommand
        {
            get { return _clickEmailButtonCommand; }
        }

        private Boolean CanExecuteClickEmailButton(Object parameter)
        {
            return true;
        }

        /// <summary>
        /// Calls ClickEmailButtonAction with no arguments; the parameter is unused.
        /// </summary>
        private void ExecuteClickEmailButton(Object parameter)
        {
            // アクション ペインの「メール」ボタンをクリックしたときの処理
            (this._viewModel as ActionPaneRootViewModel).ClickEmailButtonAction();
        }

        [Obfuscation(Exclude = true)]
        public ModelCommand ClickInstantMessageButtonCommand
        {
            get { return _clickInstantMessageButtonCommand; }
        }

        private Boolean CanExecuteClickInstantMessageButton(Object parameter)
        {
            return true;
        }

        /// <summary>
        /// Passes null instead of the command parameter, so anything the view binds as
        /// CommandParameter never reaches ClickInstantMessageButtonAction.
        /// </summary>
        private void ExecuteClickInstantMessageButton(Object parameter)
        {
            // アクション ペインの「インスタントメッセージ」ボタンをクリックしたときの処理
            (this._viewModel as ActionPaneRootViewModel).ClickInstantMessageButtonAction(null);
        }

        [Obfuscation(Exclude = true)]
        public ModelCommand ClickSMSButtonCommand
        {
            get { return _clickSMSButtonCommand; }
        }

        private Boolean CanExecuteClickSMSButton(Object parameter)
        {
            return true;
        }

        /// <summary>
        /// Works like the instant message handler: it passes null to ClickSMSButtonAction and drops
        /// the parameter.
        /// </summary>
        private void ExecuteClickSMSButton(Object parameter)
        {
            // アクション ペインの「ショートメッセージ」ボタンをクリックしたときの処理
            (this._viewModel as ActionPaneRootViewModel).ClickSMSButtonAction(null);
        }

        [Obfuscation(Exclude = true)]
        public ModelCommand ClickSocialMediaButtonCommand
        {
            get { return _clickSocialMediaButtonCommand; }
        }

        /// <summary>
        /// The method name is spelled Meida and the constructor refers to it by that spelling; it
        /// always returns true.
        /// </summary>
        private Boolean CanExecuteClickSocialMeidaButton(Object parameter)
        {
            return true;
        }

        /// <summary>
        /// Passes null to ClickSocialMediaButtonAction, with the parameter unused.
        /// </summary>
        private void ExecuteClickSocialMediaButton(Object parameter)
        {
            // アクション ペインの「ソーシャルメディア」ボタンをクリックしたときの処理
            (this._viewModel as ActionPaneRootViewModel).ClickSocialMediaButtonAction(null);
        }

        [Obfuscation(Exclude = true)]
        public ModelCommand ClickWindowsCharmsButtonCommand
        {
            get { return _clickWindowsCharmsButtonCommand; }
        }

        private Boolean CanExecuteClickWindowsCharmsButton(Object parameter)
        {
            return true;
        }

        /// <summary>
        /// Calls ClickWindowsCharmsButtonAction with no arguments.
        /// </summary>
        private void ExecuteClickWindowsCharmsButton(Object parameter)
        {
            // アクション ペインの「Windows Charms」ボタンをクリックしたときの処理
            (this._viewModel as ActionPaneRootViewModel).ClickWindowsCharmsButtonAction();
        }

        [Obfuscation(Exclude = true)]
        public ModelCommand ClickShareViaClipboardButtonCommand
		{
            get { return _clickShareViaClipboardButtonCommand; }
        }

        private Boolean CanExecuteClickShareViaClipboardButton(Object parameter)
        {
            return true;
        }

        /// <summary>
        /// Calls ClickShareViaClipboardButtonAction; the parameter is unused.
        /// </summary>
        private void ExecuteClickShareViaClipboardButton(Object parameter)
        {
            // アクション ペインの「クリップボード」ボタンをクリックしたときの処理
            (this._viewModel as ActionPaneRootViewModel).ClickShareViaClipboardButtonAction();
        }

        /// <summary>
        /// Bound to the maximize preview button. Its Execute handler turns the parameter into a
        /// Boolean instead of ignoring it.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public ModelCommand ClickMaximizePreviewButtonCommand
        {
            get { return _clickMaximizePreviewButtonCommand; }
        }

        private Boolean CanExecuteClickMaximizePreviewButton(Object parameter)
        {
            return true;
        }

        /// <summary>
        /// The flag is true only when the parameter is exactly the string "expand". For example,
        /// "expand" gives true, while null, "Expand", "maximize" or a non-string value gives false,
        /// because String.Equals(Object) compares ordinally and requires a string argument.
        /// </summary>
        private void ExecuteClickMaximizePreviewButton(Object parameter)
        {
            // アクション ペインの「フレームを最大化」ボタンを押したときの処理
            (this._viewModel as ActionPaneRootViewModel).ClickMaximizePreviewButtonAction("expand".Equals(parameter));
        }

        /// <summary>
        /// Bound to the expand preview button, which also derives a Boolean from its parameter.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public ModelCommand ClickExpandPreviewButtonCommand
        {
            get { return _clickExpandPreviewButtonCommand; }
        }

        private Boolean CanExecuteClickExpandPreviewButton(Object parameter)
        {
            return true;
        }

        /// <summary>
        /// Mirrors the maximize handler but tests "maximize": that parameter gives true, while
        /// "expand" or null gives false. The two preview commands therefore look for different
        /// strings in their parameter.
        /// </summary>
        private void ExecuteClickExpandPreviewButton(Object parameter)
        {
            // アクション ペインの「フレームを拡大」ボタンを押したときの処理
            (this._viewModel as ActionPaneRootViewModel).ClickExpandPreviewButtonAction("maximize".Equals(parameter));
        }

        [Obfuscation(Exclude = true)]
        public ModelCommand ClickHideActionPaneButtonCommand
        {
            get { return _clickHideActionPaneButtonCommand; }
        }

        private Boolean CanExecuteClickHideActionPaneButton(Object parameter)
        {
            return true;
        }

        /// <summary>
        /// Calls ClickHideActionPaneExecuteAction, whose name departs from the ButtonAction pattern
        /// of the other calls; the parameter is unused.
        /// </summary>
        private void ExecuteClickHideActionPaneButton(Object parameter)
        {
            // アクション ペインの「閉じる」ボタンを押したときの処理
            (this._viewModel as ActionPaneRootViewModel).ClickHideActionPaneExecuteAction();
        }

        /// <summary>
        /// Declared after the hide command but created earlier in the constructor; the order of
        /// declaration has no effect on behavior.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public ModelCommand ClickGoBackwardCommand
        {
            get { return _clickGoBackwardCommand; }
        }

        private Boolean CanExecuteClickGoBackwardButton(Object parameter)
        {
            return true;
        }

        /// <summary>
        /// Passes false; the forward handler below passes true, and that is the only difference
        /// between the two preview navigation commands.
        /// </summary>
        private void ExecuteClickGoBackwardButton(Object parameter)
        {
            // 画像プレビューの「前へ」ボタンをクリックしたときの処理
            (this._viewModel as ActionPaneRootViewModel).ClickPreviewChangeButtonAction(false);
        }

        [Obfuscation(Exclude = true)]
        public ModelCommand ClickGoForwardCommand
        {
            get { return _clickGoForwardCommand; }
        }

        private Boolean CanExecuteClickGoForwardButton(Object parameter)
        {
            return true;
        }

        /// <summary>
        /// Passes true to ClickPreviewChangeButtonAction, the counterpart of the false passed by
        /// the backward handler.
        /// </summary>
        private void ExecuteClickGoForwardButton(Object parameter)
        {
            // 画像プレビューの「次へ」ボタンをクリックしたときの処理
            (this._viewModel as ActionPaneRootViewModel).ClickPreviewChangeButtonAction(true);
        }

        /// <summary>
        /// The ten new and open commands from here on share one shape: they are always enabled,
        /// they ignore the parameter, and each makes a single view-model call.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public ModelCommand ClickNewZipButtonCommand
        {
            get { return _clickNewZipButtonCommand; }
        }

        private Boolean CanExecuteClickNewZipButtonCommand(Object parameter)
        {
            return true;
        }

        /// <summary>
        /// Calls ClickNewZipButtonAction. The ZIPX, LHA, backup and PDF handlers that follow differ
        /// only in which action they call.
        /// </summary>
        private void ExecuteClickNewZipButtonCommand(Object parameter)
        {
            (this._viewModel as ActionPaneRootViewModel).ClickNewZipButtonAction();
        }

        [Obfuscation(Exclude = true)]
        public ModelCommand ClickNewZipXButtonCommand
        {
            get { return _clickNewZipXButtonCommand; }
        }

        private Boolean CanExecuteClickNewZipXButtonCommand(Object parameter)
        {
            return true;
        }

        private void ExecuteClickNewZipXButtonCommand(Object parameter)
        {
            (this._viewModel as ActionPaneRootViewModel).ClickNewZipXButtonAction();
        }

        [Obfuscation(Exclude = true)]
        public ModelCommand ClickNewLHAButtonCommand
        {
            get { return _clickNewLHAButtonCommand; }
        }

        private Boolean CanExecuteClickNewLHAButtonCommand(Object parameter)
        {
            return true;
        }

        private void ExecuteClickNewLHAButtonCommand(Object parameter)
        {
            (this._viewModel as ActionPaneRootViewModel).ClickNewLHAButtonAction();
        }

        [Obfuscation(Exclude = true)]
        public ModelCommand ClickNewBackupButtonCommand
        {
            get { return _clickNewBackupButtonCommand; }
        }

        private Boolean CanExecuteClickNewBackupButtonCommand(Object parameter)
        {
            return true;
        }

        private void ExecuteClickNewBackupButtonCommand(Object parameter)
        {
            (this._viewModel as ActionPaneRootViewModel).ClickNewBackupButtonAction();
        }

        [Obfuscation(Exclude = true)]
        public ModelCommand ClickNewPDFButtonCommand
        {
            get { return _clickNewPDFButtonCommand; }
        }

        private Boolean CanExecuteClickNewPDFButtonCommand(Object parameter)
        {
            return true;
        }

        private void ExecuteClickNewPDFButtonCommand(Object parameter)
        {
            (this._viewModel as ActionPaneRootViewModel).ClickNewPDFButtonAction();
        }

        [Obfuscation(Exclude = true)]
        public ModelCommand ClickOpenQuavotorFileButtonCommand
        {
            get { return _clickOpenQuavotorFileButtonCommand; }
        }

        private Boolean CanExecuteClickOpenQuavotorFileButtonCommand(Object parameter)
        {
            return true;
        }

        /// <summary>
        /// Calls ClickOpenQuavotorFileButtonAction with no arguments.
        /// </summary>
        private void ExecuteClickOpenQuavotorFileButtonCommand(Object parameter)
        {
            (this._viewModel as ActionPaneRootViewModel).ClickOpenQuavotorFileButtonAction();
        }

        [Obfuscation(Exclude = true)]
        public ModelCommand ClickOpenFavoritesButtonCommand
        {
            get { return _clickOpenFavoritesButtonCommand; }
        }

        private Boolean CanExecuteClickOpenFavoritesButtonCommand(Object parameter)
        {
            return true;
        }

        /// <summary>
        /// Calls ClickOpenFavoritesButtonAction with no arguments.
        /// </summary>
        private void ExecuteClickOpenFavoritesButtonCommand(Object parameter)
        {
            (this._viewModel as ActionPaneRootViewModel).ClickOpenFavoritesButtonAction();
        }

        [Obfuscation(Exclude = true)]
        public ModelCommand ClickOpenBackupButtonCommand
        {
            get { return _clickOpenBackupButtonCommand; }
        }

        private Boolean CanExecuteClickOpenBackupButtonCommand(Object parameter)
        {
            return true;
        }

        private void ExecuteClickOpenBackupButtonCommand(Object parameter)
        {
            (this._viewModel as ActionPaneRootViewModel).ClickOpenBackupButtonAction();
        }

        [Obfuscation(Exclude = true)]
        public ModelCommand ClickOpenPDFButtonCommand
        {
            get { return _clickOpenPDFButtonCommand; }
        }

        private Boolean CanExecuteClickOpenPDFButtonCommand(Object parameter)
        {
            return true;
        }

        private void ExecuteClickOpenPDFButtonCommand(Object parameter)
        {
            (this._viewModel as ActionPaneRootViewModel).ClickOpenPDFButtonAction();
        }

        [Obfuscation(Exclude = true)]
        public ModelCommand ClickOpenImageButtonCommand
        {
            get { return _clickOpenImageButtonCommand; }
        }

        private Boolean CanExecuteClickOpenImageButtonCommand(Object parameter)
        {
            return true;
        }

        /// <summary>
        /// Calls ClickOpenImageButtonAction, the last of the open commands; the parameter is
        /// unused.
        /// </summary>
        private void ExecuteClickOpenImageButtonCommand(Object parameter)
        {
            (this._viewModel as ActionPaneRootViewModel).ClickOpenImageButtonAction();
        }


        #endregion
    }
}
