using CloudStoragePickerPaneUI.WPFUI.Commands;
using System;

namespace CloudStoragePickerPaneUI.WPFUI.Commands.ActionPane
{
    /// <summary>
    /// The attribute keeps this class's member names as written. WPF bindings find these command
    /// properties by name at run time, so a renamed property would leave its button silently
    /// unbound.
    /// </summary>
    [global::System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    class ActionPaneRootViewCommandModel : CommandModelBase
    {
        #region Private field definition

        /// <summary>
        /// Command of ClickButton
        /// </summary>
        private ModelCommand _clickScanButtonCommand;

        private ModelCommand _clickUnzipToButtonCommand;

        private ModelCommand _clickUnzipToDropdownButtonCommand;

        private ModelCommand _clickOpenButtonCommand;

        private ModelCommand _clickCopyMoveToButtonCommand;

        private ModelCommand _clickRenameButtonCommand;

        private ModelCommand _clickDeleteButtonCommand;

        private ModelCommand _clickSaveAsButtonCommand;

        private ModelCommand _clickMyContactsButtonCommand;

        private ModelCommand _clickEmailButtonCommand;

        private ModelCommand _clickSafeShareButtonCommand;

        private ModelCommand _clickInstantMessageButtonCommand;

        private ModelCommand _clickSMSButtonCommand;

        private ModelCommand _clickSocialMediaButtonCommand;

        private ModelCommand _clickShareViaClipboardButtonCommand;

        private ModelCommand _clickGoBackwardCommand;

        private ModelCommand _clickGoForwardCommand;

        private ModelCommand _clickNewZipButtonCommand;

        private ModelCommand _clickNewZipXButtonCommand;

        private ModelCommand _clickNewLHAButtonCommand;

        private ModelCommand _clickNewBackupButtonCommand;

        private ModelCommand _clickNewPDFButtonCommand;

        private ModelCommand _clickOpenQuavotorFileButtonCommand;

        private ModelCommand _clickOpenFavoritesButtonCommand;

        private ModelCommand _clickOpenBackupButtonCommand;

        private ModelCommand _clickOpenPDFButtonCommand;

        private ModelCommand _clickOpenImageButtonCommand;

        private ModelCommand _clickMaximizePreviewButtonCommand;

        private ModelCommand _clickExpandPreviewButtonCommand;

        private ModelCommand _clickHideActionPaneButtonCommand;

        #endregion


        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="viewModel">ViewModel To Be Connected</param>
        public ActionPaneRootViewCommandModel(ViewModel.ViewModelBase viewModel) : base(viewModel)
        {
            // Every command is paired with a CanExecute delegate. Each delegate casts the view
            // model to ActionPaneRootViewModel with "as". If a different view model type is passed
            // to the constructor, that cast yields null and the first evaluation throws
            // NullReferenceException instead of failing here.
            this._clickScanButtonCommand = new ModelCommand(new Action<object>(ExecuteClickScanButton), new Func<object, bool>(CanExecuteClickScanButton));
            this._clickUnzipToButtonCommand = new ModelCommand(new Action<object>(ExecuteClickUnzipToButton), new Func<object, bool>(CanExecuteClickUnzipToButton));
            // The dropdown half of the unzip button has its own command, so it can be disabled
            // through the view model flag while the main unzip button stays enabled.
            this._clickUnzipToDropdownButtonCommand = new ModelCommand(new Action<object>(ExecuteClickUnzipToDropdownButton), new Func<object, bool>(CanExecuteClickUnzipToDropdownButton));
            this._clickOpenButtonCommand = new ModelCommand(new Action<object>(ExecuteClickOpenButton), new Func<object, bool>(CanExecuteClickOpenButton));
            this._clickCopyMoveToButtonCommand = new ModelCommand(new Action<object>(ExecuteClickCopyMoveToButton), new Func<object, bool>(CanExecuteClickCopyMoveToButton));
            this._clickRenameButtonCommand = new ModelCommand(new Action<object>(ExecuteClickRenameButton), new Func<object, bool>(CanExecuteClickRenameButton));
            this._clickDeleteButtonCommand = new ModelCommand(new Action<object>(ExecuteClickDeleteButton), new Func<object, bool>(CanExecuteClickDeleteButton));
            this._clickSaveAsButtonCommand = new ModelCommand(new Action<object>(ExecuteClickSaveAsButton), new Func<object, bool>(CanExecuteClickSaveAsButton));
            this._clickMyContactsButtonCommand = new ModelCommand(new Action<object>(ExecuteClickMyContactsButton), new Func<object, bool>(CanExecuteClickMyContactsButton));
            this._clickEmailButtonCommand = new ModelCommand(new Action<object>(ExecuteClickEmailButton), new Func<object, bool>(CanExecuteClickEmailButton));
            this._clickSafeShareButtonCommand = new ModelCommand(new Action<object>(ExecuteClickSafeShareButton), new Func<object, bool>(CanExecuteClickSafeShareButton));
            // The instant message, SMS and social media executors pass null to their view model
            // actions rather than the command parameter. Whatever the view binds as
            // CommandParameter for these three buttons never reaches the view model.
            this._clickInstantMessageButtonCommand = new ModelCommand(new Action<object>(ExecuteClickInstantMessageButton), new Func<object, bool>(CanExecuteClickInstantMessageButton));
            this._clickSMSButtonCommand = new ModelCommand(new Action<object>(ExecuteClickSMSButton), new Func<object, bool>(CanExecuteClickSMSButton));
            // This command is wired to CanExecuteClickSocialMeidaButton, so renaming either method
            // means updating this line as well.
            this._clickSocialMediaButtonCommand = new ModelCommand(new Action<object>(ExecuteClickSocialMediaButton), new Func<object, bool>(CanExecuteClickSocialMeidaButton));
            this._clickShareViaClipboardButtonCommand = new ModelCommand(new Action<object>(ExecuteClickShareViaClipboardButton), new Func<object, bool>(CanExecuteClickShareViaClipboardButton));
            // Backward and forward share one view model action, ClickPreviewChangeButtonAction.
            // Backward passes false and forward passes true, so the two buttons differ only in
            // that flag.
            this._clickGoBackwardCommand = new ModelCommand(new Action<object>(ExecuteClickGoBackwardButton), new Func<object, bool>(CanExecuteClickGoBackwardButton));
            this._clickGoForwardCommand = new ModelCommand(new Action<object>(ExecuteClickGoForwardButton), new Func<object, bool>(CanExecuteClickGoForwardButton));
            this._clickNewZipButtonCommand = new ModelCommand(new Action<object>(ExecuteClickNewZipButtonCommand), new Func<object, bool>(CanExecuteClickNewZipButtonCommand));
            this._clickNewZipXButtonCommand = new ModelCommand(new Action<object>(ExecuteClickNewZipXButtonCommand), new Func<object, bool>(CanExecuteClickNewZipXButtonCommand));
            this._clickNewLHAButtonCommand = new ModelCommand(new Action<object>(ExecuteClickNewLHAButtonCommand), new Func<object, bool>(CanExecuteClickNewLHAButtonCommand));
            this._clickNewBackupButtonCommand = new ModelCommand(new Action<object>(ExecuteClickNewBackupButtonCommand), new Func<object, bool>(CanExecuteClickNewBackupButtonCommand));
            this._clickNewPDFButtonCommand = new ModelCommand(new Action<object>(ExecuteClickNewPDFButtonCommand), new Func<object, bool>(CanExecuteClickNewPDFButtonCommand));
            this._clickOpenQuavotorFileButtonCommand = new ModelCommand(new Action<object>(ExecuteClickOpenQuavotorFileButtonCommand), new Func<object, bool>(CanExecuteClickOpenQuavotorFileButtonCommand));
            this._clickOpenFavoritesButtonCommand = new ModelCommand(new Action<object>(ExecuteClickOpenFavoritesButtonCommand), new Func<object, bool>(CanExecuteClickOpenFavoritesButtonCommand));
            this._clickOpenBackupButtonCommand = new ModelCommand(new Action<object>(ExecuteClickOpenBackupButtonCommand), new Func<object, bool>(CanExecuteClickOpenBackupButtonCommand));
            this._clickOpenPDFButtonCommand = new ModelCommand(new Action<object>(ExecuteClickOpenPDFButtonCommand), new Func<object, bool>(CanExecuteClickOpenPDFButtonCommand));
            this._clickOpenImageButtonCommand = new ModelCommand(new Action<object>(ExecuteClickOpenImageButtonCommand), new Func<object, bool>(CanExecuteClickOpenImageButtonCommand));
            // The maximize executor passes true only when the command parameter is exactly the
            // string "expand". The comparison is ordinal and case-sensitive. A null parameter, any
            // other string, or a non-string value gives false.
            this._clickMaximizePreviewButtonCommand = new ModelCommand(new Action<object>(ExecuteClickMaximizePreviewButton), new Func<object, bool>(CanExecuteClickMaximizePreviewButton));
            // The expand executor passes true only when the command parameter is exactly the
            // string "maximize", with the same ordinal, case-sensitive rule. So the string to bind
            // here is the opposite word from the one used for the maximize button.
            this._clickExpandPreviewButtonCommand = new ModelCommand(new Action<object>(ExecuteClickExpandPreviewButton), new Func<object, bool>(CanExecuteClickExpandPreviewButton));
            // The hide command forwards to ClickHideActionPaneExecuteAction, which does not follow
            // the Click…ButtonAction naming the other commands use.
            this._clickHideActionPaneButtonCommand = new ModelCommand(new Action<object>(ExecuteClickHideActionPaneButton), new Func<object, bool>(CanExecuteClickHideActionPaneButton));
        }


        #region Command

        /// <summary>
        /// Command for Click ScanButton
        /// </summary>
        [global::System.Reflection.Obfuscation(Exclude = true)]
        public ModelCommand ClickScanButtonCommand
        {
            get
            {
                return this._clickScanButtonCommand;
            }
        }

        /// <summary>
        /// CanExecute Function For ScanButton
        /// </summary>
        /// <param name="parameter">Unused Parameter</param>
        /// <returns></returns>
        private bool CanExecuteClickScanButton(object parameter)
        {
            // Scanning is refused while the view model reports a scan in progress, so a second
            // click cannot start an overlapping scan. The button re-enables only after CanExecute
            // is queried again once IsScanCommandExecuting turns false.
            return !(this._viewModel as CloudStoragePickerPaneUI.WPFUI.ViewModel.ActionPane.ActionPaneRootViewModel).IsScanCommandExecuting;
        }

        /// <summary>
        /// Execute Function For ScanButton
        /// </summary>
        /// <param name="parameter">Unused Parameter</param>
        private void ExecuteClickScanButton(object parameter)
        {
            (this._viewModel as CloudStoragePickerPaneUI.WPFUI.ViewModel.ActionPane.ActionPaneRootViewModel).ClickScanButtonAction();
        }


        /// <summary>
        /// Command for Click UnzipToButton
        /// </summary>
        [global::System.Reflection.Obfuscation(Exclude = true)]
        public ModelCommand ClickUnzipToButtonCommand
        {
            get
            {
                return this._clickUnzipToButtonCommand;
            }
        }

        /// <summary>
        /// CanExecute Function For UnzipToButton
        /// </summary>
        /// <param name="parameter">Unused Parameter</param>
        /// <returns></returns>
        private bool CanExecuteClickUnzipToButton(object parameter)
        {
            // Always true. The unzip main button stays enabled regardless of selection, so the
            // view model action must handle having nothing to extract.
            return true;
        }

        /// <summary>
        /// Execute Function For UnzipToButton
        /// </summary>
        /// <param name="parameter">Unused Parameter</param>
        private void ExecuteClickUnzipToButton(object parameter)
        {
            (this._viewModel as CloudStoragePickerPaneUI.WPFUI.ViewModel.ActionPane.ActionPaneRootViewModel).ClickUnzipToButtonAction();
        }

        /// <summary>
        /// Command for Click UnzipToDropdownButton
        /// </summary>
        [global::System.Reflection.Obfuscation(Exclude = true)]
        public ModelCommand ClickUnzipToDropdownButtonCommand
        {
            get
            {
                return this._clickUnzipToDropdownButtonCommand;
            }
        }

        /// <summary>
        /// CanExecute Function For UnzipToDropdownButton
        /// </summary>
        /// <param name="parameter">Unused Parameter</param>
        /// <returns></returns>
        private bool CanExecuteClickUnzipToDropdownButton(object parameter)
        {
            // Availability of the dropdown comes entirely from the view model property. This
            // command adds no check of its own.
            return (this._viewModel as CloudStoragePickerPaneUI.WPFUI.ViewModel.ActionPane.ActionPaneRootViewModel).CanExecuteClickUnzipToDropdownAction;
        }

        /// <summary>
        /// Execute Function For UnzipToDropdownButton
        /// </summary>
        /// <param name="parameter">Unused Parameter</param>
        private void ExecuteClickUnzipToDropdownButton(object parameter)
        {
            (this._viewModel as CloudStoragePickerPaneUI.WPFUI.ViewModel.ActionPane.ActionPaneRootViewModel).ClickUnzipToDropdownButtonAction();
        }


        /// <summary>
        /// Command for Click OpenButton
        /// </summary>
        [global::System.Reflection.Obfuscation(Exclude = true)]
        public ModelCommand ClickOpenButtonCommand
        {
            get
            {
                return this._clickOpenButtonCommand;
            }
        }

        /// <summary>
        /// CanExecute Function For OpenButton
        /// </summary>
        /// <param name="parameter">Unused Parameter</param>
        /// <returns></returns>
        private bool CanExecuteClickOpenButton(object parameter)
        {
            // Always true. Open, copy/move, rename, delete and save-as all leave validation of the
            // current selection to their view model actions.
            return true;
        }

        /// <summary>
        /// Execute Function For OpenButton
        /// </summary>
        /// <param name="parameter">Unused Parameter</param>
        private void ExecuteClickOpenButton(object parameter)
        {
            (this._viewModel as CloudStoragePickerPaneUI.WPFUI.ViewModel.ActionPane.ActionPaneRootViewModel).ClickOpenButtonAction();
        }

        /// <summary>
        /// Command for Click CopyMoveToButton
        /// </summary>
        [global::System.Reflection.Obfuscation(Exclude = true)]
        public ModelCommand ClickCopyMoveToButtonCommand
        {
            get
            {
                return this._clickCopyMoveToButtonCommand;
            }
        }

        /// <summary>
        /// CanExecute Function For CopyMoveToButton
        /// </summary>
        /// <param name="parameter">Unused Parameter</param>
        /// <returns></returns>
        private bool CanExecuteClickCopyMoveToButton(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Execute Function For CopyMoveToButton
        /// </summary>
        /// <param name="parameter">Unused Parameter</param>
        private void ExecuteClickCopyMoveToButton(object parameter)
        {
            (this._viewModel as CloudStoragePickerPaneUI.WPFUI.ViewModel.ActionPane.ActionPaneRootViewModel).ClickCopyMoveToButtonAction();
        }


        /// <summary>
        /// Command for Click RenameButton
        /// </summary>
        [global::System.Reflection.Obfuscation(Exclude = true)]
        public ModelCommand ClickRenameButtonCommand
        {
            get
            {
                return this._clickRenameButtonCommand;
            }
        }

        /// <summary>
        /// CanExecute Function For RenameButton
        /// </summary>
        /// <param name="parameter">Unused Parameter</param>
        /// <returns></returns>
        private bool CanExecuteClickRenameButton(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Execute Function For RenameButton
        /// </summary>
        /// <param name="parameter">Unused Parameter</param>
        private void ExecuteClickRenameButton(object parameter)
        {
            (this._viewModel as CloudStoragePickerPaneUI.WPFUI.ViewModel.ActionPane.ActionPaneRootViewModel).ClickRenameButtonAction();
        }


        /// <summary>
        /// Command for Click DeleteButton
        /// </summary>
        [global::System.Reflection.Obfuscation(Exclude = true)]
        public ModelCommand ClickDeleteButtonCommand
        {
            get
            {
                return this._clickDeleteButtonCommand;
            }
        }

        /// <summary>
        /// CanExecute Function For DeleteButton
        /// </summary>
        /// <param name="parameter">Unused Parameter</param>
        /// <returns></returns>
        private bool CanExecuteClickDeleteButton(object parameter)
        {
            // Always true, so the delete action in the view model is the only place that can
            // refuse a delete.
            return true;
        }

        /// <summary>
        /// Execute Function For DeleteButton
        /// </summary>
        /// <param name="parameter">Unused Parameter</param>
        private void ExecuteClickDeleteButton(object parameter)
        {
            (this._viewModel as CloudStoragePickerPaneUI.WPFUI.ViewModel.ActionPane.ActionPaneRootViewModel).ClickDeleteButtonAction();
        }


        /// <summary>
        /// Command for Click SaveAsButton
        /// </summary>
        [global::System.Reflection.Obfuscation(Exclude = true)]
        public ModelCommand ClickSaveAsButtonCommand
        {
            get
            {
                return this._clickSaveAsButtonCommand;
            }
        }

        /// <summary>
        /// CanExecute Function For SaveAsButton
        /// </summary>
        /// <param name="parameter">Unused Parameter</param>
        /// <returns></returns>
        private bool CanExecuteClickSaveAsButton(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Execute Function For SaveAsButton
        /// </summary>
        /// <param name="parameter">Unused Parameter</param>
        private void ExecuteClickSaveAsButton(object parameter)
        {
            (this._viewModel as CloudStoragePickerPaneUI.WPFUI.ViewModel.ActionPane.ActionPaneRootViewModel).ClickSaveAsButtonAction();
        }


        /// <summary>
        /// Command for Click MyContactsButton
        /// </summary>
        [global::System.Reflection.Obfuscation(Exclude = true)]
        public ModelCommand ClickMyContactsButtonCommand
        {
            get
            {
                return this._clickMyContactsButtonCommand;
            }
        }

        /// <summary>
        /// CanExecute Function For MyContactsButton
        /// </summary>
        /// <param name="parameter">Unused Parameter</param>
        /// <returns></returns>
        private bool CanExecuteClickMyContactsButton(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Execute Function For MyContactsButton
        /// </summary>
        /// <param name="parameter">Unused Parameter</param>
        private void ExecuteClickMyContactsButton(object parameter)
        {
            (this._viewModel as CloudStoragePickerPaneUI.WPFUI.ViewModel.ActionPane.ActionPaneRootViewModel).ClickMyContactsButtonAction();
        }


        /// <summary>
        /// Command for Click EmailButton
        /// </summary>
        [global::System.Reflection.Obfuscation(Exclude = true)]
        public ModelCommand ClickEmailButtonCommand
        {
            get
            {
                return this._clickEmailButtonCommand;
            }
        }

        /// <summary>
        /// CanExecute Function For EmailButton
        /// </summary>
        /// <param name="parameter">Unused Parameter</param>
        /// <returns></returns>
        private bool CanExecuteClickEmailButton(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Execute Function For EmailButton
        /// </summary>
        /// <param name="parameter">Unused Parameter</param>
        private void ExecuteClickEmailButton(object parameter)
        {
            (this._viewModel as CloudStoragePickerPaneUI.WPFUI.ViewModel.ActionPane.ActionPaneRootViewModel).ClickEmailButtonAction();
        }


        /// <summary>
        /// Command for Click SafeShareButton
        /// </summary>
        [global::System.Reflection.Obfuscation(Exclude = true)]
        public ModelCommand ClickSafeShareButtonCommand
        {
            get
            {
                return this._clickSafeShareButtonCommand;
            }
        }

        /// <summary>
        /// CanExecute Function For SafeShareButton
        /// </summary>
        /// <param name="parameter">Unused Parameter</param>
        /// <returns></returns>
        private bool CanExecuteClickSafeShareButton(object parameter)
        {
            // Always true. The sharing buttons do not check for a selected file before forwarding
            // the click.
            return true;
        }

        /// <summary>
        /// Execute Function For SafeShareButton
        /// </summary>
        /// <param name="parameter">Unused Parameter</param>
        private void ExecuteClickSafeShareButton(object parameter)
        {
            (this._viewModel as CloudStoragePickerPaneUI.WPFUI.ViewModel.ActionPane.ActionPaneRootViewModel).ClickSafeShareButtonAction();
        }


        /// <summary>
        /// Command for Click InstantMessageButton
        /// </summary>
        [global::System.Reflection.Obfuscation(Exclude = true)]
        public ModelCommand ClickInstantMessageButtonCommand
        {
            get
            {
                return this._clickInstantMessageButtonCommand;
            }
        }

        /// <summary>
        /// CanExecute Function For InstantMessageButton
        /// </summary>
        /// <param name="parameter">Unused Parameter</param>
        /// <returns></returns>
        private bool CanExecuteClickInstantMessageButton(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Execute Function For InstantMessageButton
        /// </summary>
        /// <param name="parameter">Unused Parameter</param>
        private void ExecuteClickInstantMessageButton(object parameter)
        {
            (this._viewModel as CloudStoragePickerPaneUI.WPFUI.ViewModel.ActionPane.ActionPaneRootViewModel).ClickInstantMessageButtonAction(null);
        }


        /// <summary>
        /// Command for Click SMSButton
        /// </summary>
        [global::System.Reflection.Obfuscation(Exclude = true)]
        public ModelCommand ClickSMSButtonCommand
        {
            get
            {
                return this._clickSMSButtonCommand;
            }
        }

        /// <summary>
        /// CanExecute Function For SMSButton
        /// </summary>
        /// <param name="parameter">Unused Parameter</param>
        /// <returns></returns>
        private bool CanExecuteClickSMSButton(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Execute Function For SMSButton
        /// </summary>
        /// <param name="parameter">Unused Parameter</param>
        private void ExecuteClickSMSButton(object parameter)
        {
            (this._viewModel as CloudStoragePickerPaneUI.WPFUI.ViewModel.ActionPane.ActionPaneRootViewModel).ClickSMSButtonAction(null);
        }


        /// <summary>
        /// Command for Click SocialMediaButton
        /// </summary>
        [global::System.Reflection.Obfuscation(Exclude = true)]
        public ModelCommand ClickSocialMediaButtonCommand
        {
            get
            {
                return this._clickSocialMediaButtonCommand;
            }
        }

        /// <summary>
        /// CanExecute Function For SocialMediaButton
        /// </summary>
        /// <param name="parameter">Unused Parameter</param>
        /// <returns></returns>
        private bool CanExecuteClickSocialMeidaButton(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Execute Function For SocialMediaButton
        /// </summary>
        /// <param name="parameter">Unused Parameter</param>
        private void ExecuteClickSocialMediaButton(object parameter)
        {
            (this._viewModel as CloudStoragePickerPaneUI.WPFUI.ViewModel.ActionPane.ActionPaneRootViewModel).ClickSocialMediaButtonAction(null);
        }


        /// <summary>
        /// Command for Click ShareViaClipboardButton
        /// </summary>
        [global::System.Reflection.Obfuscation(Exclude = true)]
        public ModelCommand ClickShareViaClipboardButtonCommand
        {
            get
            {
                return this._clickShareViaClipboardButtonCommand;
            }
        }

        /// <summary>
        /// CanExecute Function For ShareViaClipboardButton
        /// </summary>
        /// <param name="parameter">Unused Parameter</param>
        /// <returns></returns>
        private bool CanExecuteClickShareViaClipboardButton(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Execute Function For ShareViaClipboardButton
        /// </summary>
        /// <param name="parameter">Unused Parameter</param>
        private void ExecuteClickShareViaClipboardButton(object parameter)
        {
            (this._viewModel as CloudStoragePickerPaneUI.WPFUI.ViewModel.ActionPane.ActionPaneRootViewModel).ClickShareViaClipboardButtonAction();
        }

        /// <summary>
        /// Command for Click MaximizePreviewButton
        /// </summary>
        [global::System.Reflection.Obfuscation(Exclude = true)]
        public ModelCommand ClickMaximizePreviewButtonCommand
        {
            get
            {
                return this._clickMaximizePreviewButtonCommand;
            }
        }

        /// <summary>
        /// CanExecute Function For MaximizePreviewButton
        /// </summary>
        /// <param name="parameter">Unused Parameter</param>
        /// <returns></returns>
        private bool CanExecuteClickMaximizePreviewButton(object parameter)
        {
            // Always true. The maximize and expand buttons stay enabled even when there is nothing
            // to preview.
            return true;
        }

        /// <summary>
        /// Execute Function For MaximizePreviewButton
        /// </summary>
        /// <param name="parameter">Unused Parameter</param>
        private void ExecuteClickMaximizePreviewButton(object parameter)
        {
            (this._viewModel as CloudStoragePickerPaneUI.WPFUI.ViewModel.ActionPane.ActionPaneRootViewModel).ClickMaximizePreviewButtonAction("expand".Equals(parameter));
        }

        /// <summary>
        /// Command for Click ExpandPreviewButton
        /// </summary>
        [global::System.Reflection.Obfuscation(Exclude = true)]
        public ModelCommand ClickExpandPreviewButtonCommand
        {
            get
            {
                return this._clickExpandPreviewButtonCommand;
            }
        }

        /// <summary>
        /// CanExecute Function For ExpandPreviewButton
        /// </summary>
        /// <param name="parameter">Unused Parameter</param>
        /// <returns></returns>
        private bool CanExecuteClickExpandPreviewButton(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Execute Function For ExpandPreviewButton
        /// </summary>
        /// <param name="parameter">Unused Parameter</param>
        private void ExecuteClickExpandPreviewButton(object parameter)
        {
            (this._viewModel as CloudStoragePickerPaneUI.WPFUI.ViewModel.ActionPane.ActionPaneRootViewModel).ClickExpandPreviewButtonAction("maximize".Equals(parameter));
        }


        /// <summary>
        /// Command for Click HideActionPaneButton
        /// </summary>
        [global::System.Reflection.Obfuscation(Exclude = true)]
        public ModelCommand ClickHideActionPaneButtonCommand
        {
            get
            {
                return this._clickHideActionPaneButtonCommand;
            }
        }

        /// <summary>
        /// CanExecute Function For HideActionPaneButton
        /// </summary>
        /// <param name="parameter">Unused Parameter</param>
        /// <returns></returns>
        private bool CanExecuteClickHideActionPaneButton(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Execute Function For HideActionPaneButton
        /// </summary>
        /// <param name="parameter">Unused Parameter</param>
        private void ExecuteClickHideActionPaneButton(object parameter)
        {
            (this._viewModel as CloudStoragePickerPaneUI.WPFUI.ViewModel.ActionPane.ActionPaneRootViewModel).ClickHideActionPaneExecuteAction();
        }

        /// <summary>
        /// Command for ClickGoBackwardButton
        /// </summary>
        [global::System.Reflection.Obfuscation(Exclude = true)]
        public ModelCommand ClickGoBackwardCommand
        {
            get
            {
                return this._clickGoBackwardCommand;
            }
        }

        /// <summary>
        /// CanExecute Function For ClickGoBackwardButton
        /// </summary>
        /// <param name="parameter">Unused Parameter</param>
        /// <returns></returns>
        private bool CanExecuteClickGoBackwardButton(object parameter)
        {
            // Always true even at the ends of the preview sequence. ClickPreviewChangeButtonAction
            // must tolerate a step past the first or last item.
            return true;
        }

        /// <summary>
        /// Execute Function For ClickGoBackwardButton
        /// </summary>
        /// <param name="parameter">Unused Parameter</param>
        private void ExecuteClickGoBackwardButton(object parameter)
        {
            (this._viewModel as CloudStoragePickerPaneUI.WPFUI.ViewModel.ActionPane.ActionPaneRootViewModel).ClickPreviewChangeButtonAction(false);
        }

        /// <summary>
        /// Command for ClickGoForwardButton
        /// </summary>
        [global::System.Reflection.Obfuscation(Exclude = true)]
        public ModelCommand ClickGoForwardCommand
        {
            get
            {
                return this._clickGoForwardCommand;
            }
        }

        /// <summary>
        /// CanExecute Function For ClickGoForwardButton
        /// </summary>
        /// <param name="parameter">Unused Parameter</param>
        /// <returns></returns>
        private bool CanExecuteClickGoForwardButton(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Execute Function For ClickGoForwardButton
        /// </summary>
        /// <param name="parameter">Unused Parameter</param>
        private void ExecuteClickGoForwardButton(object parameter)
        {
            (this._viewModel as CloudStoragePickerPaneUI.WPFUI.ViewModel.ActionPane.ActionPaneRootViewModel).ClickPreviewChangeButtonAction(true);
        }


        /// <summary>
        /// Command for Click NewZipButton
        /// </summary>
        [global::System.Reflection.Obfuscation(Exclude = true)]
        public ModelCommand ClickNewZipButtonCommand
        {
            get
            {
                return this._clickNewZipButtonCommand;
            }
        }

        /// <summary>
        /// CanExecute Function For NewZipButton
        /// </summary>
        /// <param name="parameter">Unused Parameter</param>
        /// <returns></returns>
        private bool CanExecuteClickNewZipButtonCommand(object parameter)
        {
            // Always true for every archive, backup and PDF creation button. Whether creation can
            // proceed is decided inside each view model action.
            return true;
        }

        /// <summary>
        /// Execute Function For NewZipButton
        /// </summary>
        /// <param name="parameter">Unused Parameter</param>
        private void ExecuteClickNewZipButtonCommand(object parameter)
        {
            (this._viewModel as CloudStoragePickerPaneUI.WPFUI.ViewModel.ActionPane.ActionPaneRootViewModel).ClickNewZipButtonAction();
        }


        /// <summary>
        /// Command for Click NewZipXButton
        /// </summary>
        [global::System.Reflection.Obfuscation(Exclude = true)]
        public ModelCommand ClickNewZipXButtonCommand
        {
            get
            {
                return this._clickNewZipXButtonCommand;
            }
        }

        /// <summary>
        /// CanExecute Function For NewZipXButton
        /// </summary>
        /// <param name="parameter">Unused Parameter</param>
        /// <returns></returns>
        private bool CanExecuteClickNewZipXButtonCommand(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Execute Function For NewZipXButton
        /// </summary>
        /// <param name="parameter">Unused Parameter</param>
        private void ExecuteClickNewZipXButtonCommand(object parameter)
        {
            (this._viewModel as CloudStoragePickerPaneUI.WPFUI.ViewModel.ActionPane.ActionPaneRootViewModel).ClickNewZipXButtonAction();
        }


        /// <summary>
        /// Command for Click NewLHAButton
        /// </summary>
        [global::System.Reflection.Obfuscation(Exclude = true)]
        public ModelCommand ClickNewLHAButtonCommand
        {
            get
            {
                return this._clickNewLHAButtonCommand;
            }
        }

        /// <summary>
        /// CanExecute Function For NewLHAButton
        /// </summary>
        /// <param name="parameter">Unused Parameter</param>
        /// <returns></returns>
        private bool CanExecuteClickNewLHAButtonCommand(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Execute Function For NewLHAButton
        /// </summary>
        /// <param name="parameter">Unused Parameter</param>
        private void ExecuteClickNewLHAButtonCommand(object parameter)
        {
            (this._viewModel as CloudStoragePickerPaneUI.WPFUI.ViewModel.ActionPane.ActionPaneRootViewModel).ClickNewLHAButtonAction();
        }


        /// <summary>
        /// Command for Click NewBackupButton
        /// </summary>
        [global::System.Reflection.Obfuscation(Exclude = true)]
        public ModelCommand ClickNewBackupButtonCommand
        {
            get
            {
                return this._clickNewBackupButtonCommand;
            }
        }

        /// <summary>
        /// CanExecute Function For NewBackupButton
        /// </summary>
        /// <param name="parameter">Unused Parameter</param>
        /// <returns></returns>
        private bool CanExecuteClickNewBackupButtonCommand(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Execute Function For NewBackupButton
        /// </summary>
        /// <param name="parameter">Unused Parameter</param>
        private void ExecuteClickNewBackupButtonCommand(object parameter)
        {
            (this._viewModel as CloudStoragePickerPaneUI.WPFUI.ViewModel.ActionPane.ActionPaneRootViewModel).ClickNewBackupButtonAction();
        }


        /// <summary>
        /// Command for Click NewPDFButton
        /// </summary>
        [global::System.Reflection.Obfuscation(Exclude = true)]
        public ModelCommand ClickNewPDFButtonCommand
        {
            get
            {
                return this._clickNewPDFButtonCommand;
            }
        }

        /// <summary>
        /// CanExecute Function For NewPDFButton
        /// </summary>
        /// <param name="parameter">Unused Parameter</param>
        /// <returns></returns>
        private bool CanExecuteClickNewPDFButtonCommand(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Execute Function For NewPDFButton
        /// </summary>
        /// <param name="parameter">Unused Parameter</param>
        private void ExecuteClickNewPDFButtonCommand(object parameter)
        {
            (this._viewModel as CloudStoragePickerPaneUI.WPFUI.ViewModel.ActionPane.ActionPaneRootViewModel).ClickNewPDFButtonAction();
        }


        /// <summary>
        /// Command for Click OpenQuavotorFileButton
        /// </summary>
        [global::System.Reflection.Obfuscation(Exclude = true)]
        public ModelCommand ClickOpenQuavotorFileButtonCommand
        {
            get
            {
                return this._clickOpenQuavotorFileButtonCommand;
            }
        }

        /// <summary>
        /// CanExecute Function For OpenQuavotorFileButton
        /// </summary>
        /// <param name="parameter">Unused Parameter</param>
        /// <returns></returns>
        private bool CanExecuteClickOpenQuavotorFileButtonCommand(object parameter)
        {
            // Always true for every open-file button. Each view model action is responsible for
            // any file dialog and for a cancelled choice.
            return true;
        }

        /// <summary>
        /// Execute Function For OpenQuavotorFileButton
        /// </summary>
        /// <param name="parameter">Unused Parameter</param>
        private void ExecuteClickOpenQuavotorFileButtonCommand(object parameter)
        {
            (this._viewModel as CloudStoragePickerPaneUI.WPFUI.ViewModel.ActionPane.ActionPaneRootViewModel).ClickOpenQuavotorFileButtonAction();
        }

        /// <summary>
        /// Command for Click OpenFavoritesButton
        /// </summary>
        [global::System.Reflection.Obfuscation(Exclude = true)]
        public ModelCommand ClickOpenFavoritesButtonCommand
        {
            get
            {
                return this._clickOpenFavoritesButtonCommand;
            }
        }

        /// <summary>
        /// CanExecute Function For OpenFavoritesButton
        /// </summary>
        /// <param name="parameter">Unused Parameter</param>
        /// <returns></returns>
        private bool CanExecuteClickOpenFavoritesButtonCommand(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Execute Function For OpenFavoritesButton
        /// </summary>
        /// <param name="parameter">Unused Parameter</param>
        private void ExecuteClickOpenFavoritesButtonCommand(object parameter)
        {
            (this._viewModel as CloudStoragePickerPaneUI.WPFUI.ViewModel.ActionPane.ActionPaneRootViewModel).ClickOpenFavoritesButtonAction();
        }


        /// <summary>
        /// Command for Click OpenBackupFileButton
        /// </summary>
        [global::System.Reflection.Obfuscation(Exclude = true)]
        public ModelCommand ClickOpenBackupButtonCommand
        {
            get
            {
                return this._clickOpenBackupButtonCommand;
            }
        }

        /// <summary>
        /// CanExecute Function For OpenBackupFileButton
        /// </summary>
        /// <param name="parameter">Unused Parameter</param>
        /// <returns></returns>
        private bool CanExecuteClickOpenBackupButtonCommand(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Execute Function For OpenBackupFileButton
        /// </summary>
        /// <param name="parameter">Unused Parameter</param>
        private void ExecuteClickOpenBackupButtonCommand(object parameter)
        {
            (this._viewModel as CloudStoragePickerPaneUI.WPFUI.ViewModel.ActionPane.ActionPaneRootViewModel).ClickOpenBackupButtonAction();
        }


        /// <summary>
        /// Command for Click OpenPDFButton
        /// </summary>
        [global::System.Reflection.Obfuscation(Exclude = true)]
        public ModelCommand ClickOpenPDFButtonCommand
        {
            get
            {
                return this._clickOpenPDFButtonCommand;
            }
        }

        /// <summary>
        /// CanExecute Function For OpenPDFButton
        /// </summary>
        /// <param name="parameter">Unused Parameter</param>
        /// <returns></returns>
        private bool CanExecuteClickOpenPDFButtonCommand(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Execute Function For OpenPDFButton
        /// </summary>
        /// <param name="parameter">Unused Parameter</param>
        private void ExecuteClickOpenPDFButtonCommand(object parameter)
        {
            (this._viewModel as CloudStoragePickerPaneUI.WPFUI.ViewModel.ActionPane.ActionPaneRootViewModel).ClickOpenPDFButtonAction();
        }

        /// <summary>
        /// Command for Click OpenImageFilesButton
        /// </summary>
        [global::System.Reflection.Obfuscation(Exclude = true)]
        public ModelCommand ClickOpenImageButtonCommand
        {
            get
            {
                return this._clickOpenImageButtonCommand;
            }
        }

        /// <summary>
        /// CanExecute Function For OpenImageFilesButton
        /// </summary>
        /// <param name="parameter">Unused Parameter</param>
        /// <returns></returns>
        private bool CanExecuteClickOpenImageButtonCommand(object parameter)
        {
            return true;
        }

        /// <summary>
        /// Execute Function For OpenImageFilesButton
        /// </summary>
        /// <param name="parameter">Unused Parameter</param>
        private void ExecuteClickOpenImageButtonCommand(object parameter)
        {
            (this._viewModel as CloudStoragePickerPaneUI.WPFUI.ViewModel.ActionPane.ActionPaneRootViewModel).ClickOpenImageButtonAction();
        }
        #endregion

    }
}
