/*
 * Exposes the action pane's buttons and menu items as commands for binding, each forwarding a
 * click to ActionPaneRootViewModel. The constructor builds every command once, pairing an execute
 * method with a can-execute method, and read-only properties hand out those same instances.
 * Execute methods cast the view model held in _viewModel to ActionPaneRootViewModel and call one
 * action on it, sometimes first turning the command parameter into an argument. All can-execute
 * methods return true except the unzip dropdown's, which reads a flag from the view model each
 * time it is asked.
 */
using System;
using System.Reflection;
using System.Windows.Controls;

using CloudStoragePickerPaneUI.V250.WPFUI.ViewModel.ActionPane;

namespace CloudStoragePickerPaneUI.V250.WPFUI.Commands.ActionPane
{
    /// <summary>
    /// Holds no state of its own beyond the command fields; everything a click changes lives on the
    /// view model passed to the constructor.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    internal class ActionPaneRootViewCommandModel : CommandModelBase
    {
        #region 内部メンバー

        /// <summary>
        /// Each field is assigned once in the constructor and only read afterwards, so a bound
        /// property returns the same command instance on every access.
        /// </summary>
        private ModelCommand _clickUnzipToButtonCommand;
        private ModelCommand _clickUnzipToDropdownButtonCommand;
        private ModelCommand _clickOpenButtonCommand;
        private ModelCommand _clickCopyMoveToButtonCommand;
        private ModelCommand _clickRenameButtonCommand;
        private ModelCommand _clickDeleteButtonCommand;
        private ModelCommand _clickMoreButtonCommand;
        private ModelCommand _clickOptionsButtonCommand;
        private ModelCommand _clickEncryptMenuItemCommand;
        private ModelCommand _clickPDFMenuItemCommand;
        private ModelCommand _clickCombinePDFMenuItemCommand;
        private ModelCommand _clickSignPDFMenuItemCommand;
        private ModelCommand _clickWatermarkMenuItemCommand;
        private ModelCommand _clickResizeMenuItemCommand;
        private ModelCommand _clickConvertMenuItemCommand;
        private ModelCommand _clickRemoveMenuItemCommand;
        private ModelCommand _clickApplyMenuItemCommand;
        private ModelCommand _clickSaveAsButtonCommand;
        private ModelCommand _clickMyContactsButtonCommand;
        private ModelCommand _clickEmailButtonCommand;
        private ModelCommand _clickInstantMessageButtonCommand;
        private ModelCommand _clickSMSButtonCommand;
        private ModelCommand _clickSocialMediaButtonCommand;
        private ModelCommand _clickWindowsCharmsButtonCommand;
        private ModelCommand _clickShareViaClipboardButtonCommand;
        private ModelCommand _clickGoBackwardCommand;
        private ModelCommand _clickGoForwardCommand;
        private ModelCommand _clickMaximizePreviewButtonCommand;
        private ModelCommand _clickExpandPreviewButtonCommand;
        private ModelCommand _clickHideActionPaneButtonCommand;

        #endregion

        /// <summary>
        /// The view model passed here must be an ActionPaneRootViewModel at run time, because every
        /// execute method casts _viewModel with as and calls straight through; with any other type
        /// the cast yields null and the call throws NullReferenceException.
        /// </summary>
        public ActionPaneRootViewCommandModel(ViewModel.ViewModelBase viewModel) : base(viewModel)
        {
            // Commands are created eagerly here rather than on first property access, so none of
            // the properties below ever returns null once the object exists.
            _clickUnzipToButtonCommand = new ModelCommand(ExecuteClickUnzipToButton, CanExecuteClickUnzipToButton);
            // Unlike its neighbours, this command's can-execute depends on view-model state, so
            // the dropdown part of the unzip button can be disabled while the main part stays
            // enabled.
            _clickUnzipToDropdownButtonCommand = new ModelCommand(ExecuteClickUnzipToDropdownButton, CanExecuteClickUnzipToDropdownButton);
            _clickOpenButtonCommand = new ModelCommand(ExecuteClickOpenButton, CanExecuteClickOpenButton);
            _clickCopyMoveToButtonCommand = new ModelCommand(ExecuteClickCopyMoveToButton, CanExecuteClickCopyMoveToButton);
            _clickRenameButtonCommand = new ModelCommand(ExecuteClickRenameButton, CanExecuteClickRenameButton);
            _clickDeleteButtonCommand = new ModelCommand(ExecuteClickDeleteButton, CanExecuteClickDeleteButton);
            // The More command calls no action on the view model; it flips ShowAllConvert, so two
            // clicks in a row return the flag to where it started.
            _clickMoreButtonCommand = new ModelCommand(ExecuteClickMoreButton, CanExecuteClickMoreButton);
            // The Options command is the one here that reads its parameter as an array of
            // controls; see ExecuteClickOptionsButton for the expected shape.
            _clickOptionsButtonCommand = new ModelCommand(ExecuteClickOptionsButton, CanExecuteClickOptionsButton);
            _clickEncryptMenuItemCommand = new ModelCommand(ExecuteClickEncryptMenuItem, CanExecuteClickEncryptMenuItem);
            _clickPDFMenuItemCommand = new ModelCommand(ExecuteClickPDFMenuItem, CanExecuteClickPDFMenuItem);
            _clickCombinePDFMenuItemCommand = new ModelCommand(ExecuteClickCombinePDFMenuItem, CanExecuteClickCombinePDFMenuItem);
            _clickSignPDFMenuItemCommand = new ModelCommand(ExecuteClickSignPDFMenuItem, CanExecuteClickSignPDFMenuItem);
            _clickWatermarkMenuItemCommand = new ModelCommand(ExecuteClickWatermarkMenuItem, CanExecuteClickWatermarkMenuItem);
            _clickResizeMenuItemCommand = new ModelCommand(ExecuteClickResizeMenuItem, CanExecuteClickResizeMenuItem);
            _clickConvertMenuItemCommand = new ModelCommand(ExecuteClickConvertMenuItem, CanExecuteClickConvertMenuItem);
            _clickRemoveMenuItemCommand = new ModelCommand(ExecuteClickRemoveMenuItem, CanExecuteClickRemoveMenuItem);
            _clickApplyMenuItemCommand = new ModelCommand(ExecuteClickApplyMenuItem, CanExecuteClickApplyMenuItem);
            _clickSaveAsButtonCommand = new ModelCommand(ExecuteClickSaveAsButton, CanExecuteClickSaveAsButton);
            _clickMyContactsButtonCommand = new ModelCommand(ExecuteClickMyContactsButton, CanExecuteClickMyContactsButton);
            _clickEmailButtonCommand = new ModelCommand(ExecuteClickEmailButton, CanExecuteClickEmailButton);
            _clickInstantMessageButtonCommand = new ModelCommand(ExecuteClickInstantMessageButton, CanExecuteClickInstantMessageButton);
            _clickSMSButtonCommand = new ModelCommand(ExecuteClickSMSButton, CanExecuteClickSMSButton);
            _clickSocialMediaButtonCommand = new ModelCommand(ExecuteClickSocialMediaButton, CanExecuteClickSocialMeidaButton);
            _clickWindowsCharmsButtonCommand = new ModelCommand(ExecuteClickWindowsCharmsButton, CanExecuteClickWindowsCharmsButton);
            _clickShareViaClipboardButtonCommand = new ModelCommand(ExecuteClickShareViaClipboardButton, CanExecuteClickShareViaClipboardButton);
            // Backward and forward share one view-model action, ClickPreviewChangeButtonAction,
            // and differ only in the bool they pass: false for backward, true for forward.
            _clickGoBackwardCommand = new ModelCommand(ExecuteClickGoBackwardButton, CanExecuteClickGoBackwardButton);
            _clickGoForwardCommand = new ModelCommand(ExecuteClickGoForwardButton, CanExecuteClickGoForwardButton);
            // The maximize and expand commands both turn a string command parameter into a bool
            // before calling the view model, so the binding must supply that string.
            _clickMaximizePreviewButtonCommand = new ModelCommand(ExecuteClickMaximizePreviewButton, CanExecuteClickMaximizePreviewButton);
            _clickExpandPreviewButtonCommand = new ModelCommand(ExecuteClickExpandPreviewButton, CanExecuteClickExpandPreviewButton);
            _clickHideActionPaneButtonCommand = new ModelCommand(ExecuteClickHideActionPaneButton, CanExecuteClickHideActionPaneButton);
        }

        #region ICommand実装
        /// <summary>
        /// [自動ファイル]ボタンが押された時のコマンド
        /// </summary>
        [Obfuscation(Exclude = true)]
        public ModelCommand ClickUnzipToButtonCommand { get { return _clickUnzipToButtonCommand; } }
        /// <summary>
        /// [自動ファイル]ボタンが押された時のコマンド実行可否
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        private bool CanExecuteClickUnzipToButton(object parameter)
        {
            // A constant true means the command never disables its button; any condition on
            // unzipping has to be checked inside ClickUnzipToButtonAction.
            return true;
        }

        /// <summary>
        /// [自動ファイル]ボタンが押された時の実行処理
        /// </summary>
        /// <param name="parameter"></param>
        private void ExecuteClickUnzipToButton(object parameter)
        {
            (_viewModel as ActionPaneRootViewModel).ClickUnzipToButtonAction();
        }

        /// <summary>
        /// [自動ファイル]右のボタンが押された時のコマンド
        /// </summary>
        [Obfuscation(Exclude = true)]
        public ModelCommand ClickUnzipToDropdownButtonCommand { get { return _clickUnzipToDropdownButtonCommand; } }
        /// <summary>
        /// [自動ファイル]右のボタンが押された時のコマンド実行可否
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        private bool CanExecuteClickUnzipToDropdownButton(object parameter)
        {
            // The flag is read from the view model every time the command is queried, so the
            // dropdown's enabled state follows CanExecuteClickUnzipToDropdownAction rather than a
            // value fixed at construction.
            return (_viewModel as ActionPaneRootViewModel).CanExecuteClickUnzipToDropdownAction;
        }

        /// <summary>
        /// [自動ファイル]右のボタンが押された時の実行処理
        /// </summary>
        /// <param name="parameter"></param>
        private void ExecuteClickUnzipToDropdownButton(object parameter)
        {
            (_viewModel as ActionPaneRootViewModel).ClickUnzipToDropdownButtonAction();
        }

        /// <summary>
        /// [開く]ボタンが押された時のコマンド
        /// </summary>
        [Obfuscation(Exclude = true)]
        public ModelCommand ClickOpenButtonCommand { get { return _clickOpenButtonCommand; } }
        /// <summary>
        /// [開く]ボタンが押された時のコマンド実行可否
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        private bool CanExecuteClickOpenButton(object parameter)
        {
            // Always true; whether there is anything to open is left to ClickOpenButtonAction.
            return true;
        }

        /// <summary>
        /// [開く]ボタンが押された時の実行処理
        /// </summary>
        /// <param name="parameter"></param>
        private void ExecuteClickOpenButton(object parameter)
        {
            (_viewModel as ActionPaneRootViewModel).ClickOpenButtonAction();
        }

        /// <summary>
        /// [コピー／移動]ボタンが押された時のコマンド
        /// </summary>
        [Obfuscation(Exclude = true)]
        public ModelCommand ClickCopyMoveToButtonCommand { get { return _clickCopyMoveToButtonCommand; } }
        /// <summary>
        /// [コピー／移動]ボタンが押された時のコマンド実行可否
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        private bool CanExecuteClickCopyMoveToButton(object parameter)
        {
            return true;
        }

        /// <summary>
        /// [コピー／移動]ボタンが押された時の実行処理
        /// </summary>
        /// <param name="parameter"></param>
        private void ExecuteClickCopyMoveToButton(object parameter)
        {
            (_viewModel as ActionPaneRootViewModel).ClickCopyMoveToButtonAction();
        }

        /// <summary>
        /// [名前の変更]ボタンが押された時のコマンド
        /// </summary>
        [Obfuscation(Exclude = true)]
        public ModelCommand ClickRenameButtonCommand { get { return _clickRenameButtonCommand; } }
        /// <summary>
        /// [名前の変更]ボタンが押された時のコマンド実行可否
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        private bool CanExecuteClickRenameButton(object parameter)
        {
            return true;
        }

        /// <summary>
        /// [名前の変更]ボタンが押された時の実行処理
        /// </summary>
        /// <param name="parameter"></param>
        private void ExecuteClickRenameButton(object parameter)
        {
            (_viewModel as ActionPaneRootViewModel).ClickRenameButtonAction();
        }

        /// <summary>
        /// [削除]ボタンが押された時のコマンド
        /// </summary>
        [Obfuscation(Exclude = true)]
        public ModelCommand ClickDeleteButtonCommand { get { return _clickDeleteButtonCommand; } }
        /// <summary>
        /// [削除]ボタンが押された時のコマンド実行可否
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        private bool CanExecuteClickDeleteButton(object parameter)
        {
            // Always true, so the delete button stays enabled here regardless of the current
            // selection; the view-model action decides what deleting does.
            return true;
        }

        /// <summary>
        /// [削除]ボタンが押された時の実行処理
        /// </summary>
        /// <param name="parameter"></param>
        private void ExecuteClickDeleteButton(object parameter)
        {
            (_viewModel as ActionPaneRootViewModel).ClickDeleteButtonAction();
        }

        /// <summary>
        /// [クライアント側で暗号化]メニュー項目がクリックされた時のコマンド
        /// </summary>
        public ModelCommand ClickEncryptMenuItemCommand { get { return _clickEncryptMenuItemCommand; } }
        /// <summary>
        /// [クライアント側で暗号化]メニュー項目がクリックされた時のコマンド実行可否
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        private bool CanExecuteClickEncryptMenuItem(object parameter)
        {
            // Always true; the encrypt menu item is never disabled by this command.
            return true;
        }

        /// <summary>
        /// [クライアント側で暗号化]メニュー項目が押された時の実行処理
        /// </summary>
        /// <param name="parameter"></param>
        private void ExecuteClickEncryptMenuItem(object parameter)
        {
            (_viewModel as ActionPaneRootViewModel).ClickEncryptMenuItemAction();
        }


        /// <summary>
        /// [もっと見る]ボタンが押された時のコマンド
        /// </summary>
        [Obfuscation(Exclude = true)]
        public ModelCommand ClickMoreButtonCommand { get { return _clickMoreButtonCommand; } }
        /// <summary>
        /// [もっと見る]ボタンが押された時のコマンド実行可否
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        private bool CanExecuteClickMoreButton(object parameter)
        {
            return true;
        }

        /// <summary>
        /// [もっと見る]ボタンが押された時の実行処理
        /// </summary>
        /// <param name="parameter"></param>
        private void ExecuteClickMoreButton(object parameter)
        {
            (_viewModel as ActionPaneRootViewModel).ShowAllConvert = !(_viewModel as ActionPaneRootViewModel).ShowAllConvert;
        }

        /// <summary>
        /// [オプション]ボタンが押された時のコマンド
        /// </summary>
        [Obfuscation(Exclude = true)]
        public ModelCommand ClickOptionsButtonCommand { get { return _clickOptionsButtonCommand; } }
        /// <summary>
        /// [オプション]ボタンが押された時のコマンド実行可否
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        private bool CanExecuteClickOptionsButton(object parameter)
        {
            // Always true even though the execute method needs a two-element array; a wrong
            // parameter is not caught here but in the execute method.
            return true;
        }

        /// <summary>
        /// [オプション]ボタンが押された時の実行処理
        /// </summary>
        /// <param name="parameter"></param>
        private void ExecuteClickOptionsButton(object parameter)
        {
            // The parameter must be an object array; a parameter of any other type makes this cast
            // throw InvalidCastException.
            object[] parameters = (object[])parameter;
            // Only an array of exactly two elements is acted on; for example a one- or
            // three-element array makes the click do nothing.
            if (parameters.Length.Equals(2))
            {
                // Element 0 is read as the context menu and element 1 as the button; the as casts
                // give null for a wrong type, and such nulls are passed on unchecked.
                ContextMenu contextMenu = parameters[0] as ContextMenu;
                // The view model receives the two controls in the opposite order to the array:
                // button first, then context menu.
                Button button = parameters[1] as Button;
                (_viewModel as ActionPaneRootViewModel).ClickOptionsButtonAction(button, contextMenu);
            }
        }

        /// <summary>
        /// The PDF, image and EXIF menu items from here on follow one pattern: a can-execute that
        /// returns true and an execute that calls a matching view-model action with no argument,
        /// ignoring the command parameter.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public ModelCommand ClickPDFMenuItemCommand { get { return _clickPDFMenuItemCommand; } }
        /// <summary>
        /// ? Pro付属コマンド実行の可否
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        private bool CanExecuteClickPDFMenuItem(object parameter)
        {
            // Constant true, so the PDF item is never greyed out by this command.
            return true;
        }

        /// <summary>
        /// PDFメニュー項目が押された時の実行処理
        /// </summary>
        /// <param name="parameter"></param>
        private void ExecuteClickPDFMenuItem(object parameter)
        {
            (_viewModel as ActionPaneRootViewModel).ClickPDFMenuItemAction();
        }

        [Obfuscation(Exclude = true)]
        public ModelCommand ClickCombinePDFMenuItemCommand { get { return _clickCombinePDFMenuItemCommand; } }
        /// <summary>
        /// ? Pro付属コマンド実行の可否
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        private bool CanExecuteClickCombinePDFMenuItem(object parameter)
        {
            return true;
        }

        /// <summary>
        /// PDFの結合メニュー項目が押された時の実行処理
        /// </summary>
        /// <param name="parameter"></param>
        private void ExecuteClickCombinePDFMenuItem(object parameter)
        {
            (_viewModel as ActionPaneRootViewModel).ClickCombinePDFMenuItemAction();
        }

        [Obfuscation(Exclude = true)]
        public ModelCommand ClickSignPDFMenuItemCommand { get { return _clickSignPDFMenuItemCommand; } }
        /// <summary>
        /// ? Pro付属コマンド実行の可否
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        private bool CanExecuteClickSignPDFMenuItem(object parameter)
        {
            return true;
        }

        /// <summary>
        /// PDFの署名メニュー項目がクリックされた時の実行処理
        /// </summary>
        /// <param name="parameter"></param>
        private void ExecuteClickSignPDFMenuItem(object parameter)
        {
            (_viewModel as ActionPaneRootViewModel).ClickSignPDFMenuItemAction();
        }

        [Obfuscation(Exclude = true)]
        public ModelCommand ClickWatermarkMenuItemCommand { get { return _clickWatermarkMenuItemCommand; } }
        /// <summary>
        /// ? Pro付属コマンド実行の可否
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        private bool CanExecuteClickWatermarkMenuItem(object parameter)
        {
            return true;
        }

        /// <summary>
        /// ウォーターマーク情報追加メニュー項目がクリックされた時の実行処理
        /// </summary>
        /// <param name="parameter"></param>
        private void ExecuteClickWatermarkMenuItem(object parameter)
        {
            (_viewModel as ActionPaneRootViewModel).ClickWatermarkMenuItemAction();
        }

        [Obfuscation(Exclude = true)]
        public ModelCommand ClickResizeMenuItemCommand { get { return _clickResizeMenuItemCommand; } }
        /// <summary>
        /// ? Pro付属コマンド実行の可否
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        private bool CanExecuteClickResizeMenuItem(object parameter)
        {
            return true;
        }

        /// <summary>
        ///　画像リサイズメニュー項目が押された時の実行処理
        /// </summary>
        /// <param name="parameter"></param>
        private void ExecuteClickResizeMenuItem(object parameter)
        {
            (_viewModel as ActionPaneRootViewModel).ClickResizeMenuItemAction();
        }

        [Obfuscation(Exclude = true)]
        public ModelCommand ClickConvertMenuItemCommand { get { return _clickConvertMenuItemCommand; } }
        /// <summary>
        /// ? Pro付属コマンド実行の可否
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        private bool CanExecuteClickConvertMenuItem(object parameter)
        {
            return true;
        }

        /// <summary>
        /// 画像変換メニュー項目が押された時の実行
        /// </summary>
        /// <param name="parameter"></param>
        private void ExecuteClickConvertMenuItem(object parameter)
        {
            (_viewModel as ActionPaneRootViewModel).ClickConvertMenuItemAction();
        }

        [Obfuscation(Exclude = true)]
        public ModelCommand ClickRemoveMenuItemCommand { get { return _clickRemoveMenuItemCommand; } }
        /// <summary>
        /// ? Pro付属コマンド実行メニューの可否
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        private bool CanExecuteClickRemoveMenuItem(object parameter)
        {
            // Constant true; the remove item is always enabled from this class's side.
            return true;
        }

        /// <summary>
        /// exif情報削除メニュー項目が押された時の実行処理
        /// </summary>
        /// <param name="parameter"></param>
        private void ExecuteClickRemoveMenuItem(object parameter)
        {
            (_viewModel as ActionPaneRootViewModel).ClickRemoveMenuItemAction();
        }

        [Obfuscation(Exclude = true)]
        public ModelCommand ClickApplyMenuItemCommand { get { return _clickApplyMenuItemCommand; } }
        /// <summary>
        /// ? Pro付属コマンド実行の可否
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        private bool CanExecuteClickApplyMenuItem(object parameter)
        {
            return true;
        }

        /// <summary>
        /// EXIFの合成メニュー項目が押された時の処理
        /// </summary>
        /// <param name="parameter"></param>
        private void ExecuteClickApplyMenuItem(object parameter)
        {
            (_viewModel as ActionPaneRootViewModel).ClickApplyMenuItemAction();
        }

        /// <summary>
        /// Save As follows the same pattern as the menu items above: always enabled and forwarded
        /// with no argument.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public ModelCommand ClickSaveAsButtonCommand { get { return _clickSaveAsButtonCommand; } }
        /// <summary>
        /// ? Pro付属コマンド実行の可否
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        private bool CanExecuteClickSaveAsButton(object parameter)
        {
            return true;
        }

        /// <summary>
        /// 名前を付けて保存がクリックされた時の実行処理
        /// </summary>
        /// <param name="parameter"></param>
        private void ExecuteClickSaveAsButton(object parameter)
        {
            (_viewModel as ActionPaneRootViewModel).ClickSaveAsButtonAction();
        }

        /// <summary>
        /// My Contacts is forwarded without its parameter; the command parameter is not read.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public ModelCommand ClickMyContactsButtonCommand { get { return _clickMyContactsButtonCommand; } }
        /// <summary>
        /// ? Pro付属コマンド実行の可否
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        private bool CanExecuteClickMyContactsButton(object parameter)
        {
            return true;
        }

        /// <summary>
        /// マイコンタクトボタンが押された時の実行処理
        /// </summary>
        /// <param name="parameter"></param>
        private void ExecuteClickMyContactsButton(object parameter)
        {
            (_viewModel as ActionPaneRootViewModel).ClickMyContactsButtonAction();
        }

        [Obfuscation(Exclude = true)]
        public ModelCommand ClickEmailButtonCommand { get { return _clickEmailButtonCommand; } }
        /// <summary>
        /// ? Pro付属コマンド実行の可否
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        private bool CanExecuteClickEmailButton(object parameter)
        {
            return true;
        }

        /// <summary>
        /// メールメニュー項目が押された時の実行処理
        /// </summary>
        /// <param name="parameter"></param>
        private void ExecuteClickEmailButton(object parameter)
        {
            (_viewModel as ActionPaneRootViewModel).ClickEmailButtonAction();
        }

        [Obfuscation(Exclude = true)]
        public ModelCommand ClickInstantMessageButtonCommand { get { return _clickInstantMessageButtonCommand; } }
        /// <summary>
        /// ? Pro付属コマンド実行の可否
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        private bool CanExecuteClickInstantMessageButton(object parameter)
        {
            // Constant true; the instant-message button is never disabled here.
            return true;
        }

        /// <summary>
        /// IMメニュー項目が押された時の実行処理
        /// </summary>
        /// <param name="parameter"></param>
        private void ExecuteClickInstantMessageButton(object parameter)
        {
            (_viewModel as ActionPaneRootViewModel).ClickInstantMessageButtonAction(null);
        }

        /// <summary>
        /// Like the instant-message command, SMS calls its action with an explicit null, so
        /// whatever the binding supplies as a parameter never reaches the view model.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public ModelCommand ClickSMSButtonCommand { get { return _clickSMSButtonCommand; } }
        /// <summary>
        /// ? Pro付属コマンド実行の可否
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        private bool CanExecuteClickSMSButton(object parameter)
        {
            return true;
        }

        /// <summary>
        /// SMSメニュー項目が押された時の実行
        /// </summary>
        /// <param name="parameter"></param>
        private void ExecuteClickSMSButton(object parameter)
        {
            (_viewModel as ActionPaneRootViewModel).ClickSMSButtonAction(null);
        }

        /// <summary>
        /// Social media also passes null to its action, the third share command that drops its
        /// parameter.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public ModelCommand ClickSocialMediaButtonCommand { get { return _clickSocialMediaButtonCommand; } }
        /// <summary>
        /// Paired with ExecuteClickSocialMediaButton in the constructor under this name; renaming
        /// either side must keep that pairing in the constructor in step.
        /// </summary>
        private bool CanExecuteClickSocialMeidaButton(object parameter)
        {
            return true;
        }

        private void ExecuteClickSocialMediaButton(object parameter)
        {
            (_viewModel as ActionPaneRootViewModel).ClickSocialMediaButtonAction(null);
        }

        /// <summary>
        /// The Windows charms and clipboard share commands call parameterless actions; both are
        /// always enabled.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public ModelCommand ClickWindowsCharmsButtonCommand { get { return _clickWindowsCharmsButtonCommand; } }
        private bool CanExecuteClickWindowsCharmsButton(object parameter)
        {
            return true;
        }

        private void ExecuteClickWindowsCharmsButton(object parameter)
        {
            (_viewModel as ActionPaneRootViewModel).ClickWindowsCharmsButtonAction();
        }

        /// <summary>
        /// Clipboard sharing is always enabled here; any check on the current selection has to
        /// happen in ClickShareViaClipboardButtonAction.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public ModelCommand ClickShareViaClipboardButtonCommand { get { return _clickShareViaClipboardButtonCommand; } }
        private bool CanExecuteClickShareViaClipboardButton(object parameter)
        {
            return true;
        }

        private void ExecuteClickShareViaClipboardButton(object parameter)
        {
            (_viewModel as ActionPaneRootViewModel).ClickShareViaClipboardButtonAction();
        }

        /// <summary>
        /// The bool passed on is true only when the parameter is the string "expand", compared
        /// case-sensitively by string.Equals; for example "expand" gives true, while "Expand", null
        /// or a non-string object all give false.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public ModelCommand ClickMaximizePreviewButtonCommand { get{ return _clickMaximizePreviewButtonCommand;} }
        private bool CanExecuteClickMaximizePreviewButton(object parameter)
        {
            return true;
        }

        private void ExecuteClickMaximizePreviewButton(object parameter)
        {
            (_viewModel as ActionPaneRootViewModel).ClickMaximizePreviewButtonAction("expand".Equals(parameter));
        }

        /// <summary>
        /// The bool passed on is true only when the parameter is exactly the string "maximize"; any
        /// other value, including null, gives false.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public ModelCommand ClickExpandPreviewButtonCommand { get { return _clickExpandPreviewButtonCommand; } }
        private bool CanExecuteClickExpandPreviewButton(object parameter)
        {
            return true;
        }

        private void ExecuteClickExpandPreviewButton(object parameter)
        {
            (_viewModel as ActionPaneRootViewModel).ClickExpandPreviewButtonAction("maximize".Equals(parameter));
        }

        /// <summary>
        /// Hiding the action pane ignores the parameter and is always enabled.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public ModelCommand ClickHideActionPaneButtonCommand { get { return _clickHideActionPaneButtonCommand; } }
        private bool CanExecuteClickHideActionPaneButton(object parameter)
        {
            return true;
        }

        private void ExecuteClickHideActionPaneButton(object parameter)
        {
            (_viewModel as ActionPaneRootViewModel).ClickHideActionPaneExecuteAction();
        }

        /// <summary>
        /// Always enabled; stepping past the first preview item has to be handled by
        /// ClickPreviewChangeButtonAction, which receives false here.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public ModelCommand ClickGoBackwardCommand { get { return _clickGoBackwardCommand; } }
        private bool CanExecuteClickGoBackwardButton(object parameter)
        {
            return true;
        }

        private void ExecuteClickGoBackwardButton(object parameter)
        {
            (_viewModel as ActionPaneRootViewModel).ClickPreviewChangeButtonAction(false);
        }

        /// <summary>
        /// Always enabled; the view-model action receives true and has to handle stepping past the
        /// last item itself.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public ModelCommand ClickGoForwardCommand { get { return _clickGoForwardCommand; } }
        private bool CanExecuteClickGoForwardButton(object parameter)
        {
            return true;
        }

        private void ExecuteClickGoForwardButton(object parameter)
        {
            (_viewModel as ActionPaneRootViewModel).ClickPreviewChangeButtonAction(true);
        }
        #endregion
    }
}
