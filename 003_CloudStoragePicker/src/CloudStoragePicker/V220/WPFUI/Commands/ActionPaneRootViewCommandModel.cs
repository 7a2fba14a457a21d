using System;
using System.Windows;
using System.Windows.Controls;


namespace CloudStoragePicker.V220.WPFUI.Commands
{
    /// <summary>
    /// Routes every button and menu item on the root action pane to ActionPaneRootViewModel. Each
    /// execute method casts the base view model with "as" and calls through the result at once. Any
    /// other view model type therefore fails with a null reference on the first click, not at
    /// construction.
    /// </summary>
    [global::System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    internal class ActionPaneRootViewCommandModel : CommandModelBase
    {
       
        /// <summary>
        /// Command to Handle Click Unzip to Button Button
        /// </summary>
        private ModelCommand _clickUnzipToButtonCommand;

        /// <summary>
        /// Command to Handle Click Unzip to Dropdown Button
        /// </summary>
        private ModelCommand _clickUnzipToDropdownButtonCommand;

        /// <summary>
        /// Command to Handle Click Open Button
        /// </summary>
        private ModelCommand _clickOpenButtonCommand;

        /// <summary>
        /// Command to Handle Click CopyMoveTo Button
        /// </summary>
        private ModelCommand _clickCopyMoveToButtonCommand;

        /// <summary>
        /// Command to Handle Click Rename Button
        /// </summary>
        private ModelCommand _clickRenameButtonCommand;

        /// <summary>
        /// Command to Handle Click Delete Button
        /// </summary>
        private ModelCommand _clickDeleteButtonCommand;

        /// <summary>
        /// Command to Handle Click Options Button
        /// </summary>
        private ModelCommand _clickOptionsButtonCommand;

        /// <summary>
        /// Command to Handle Click Encrypt MenuItem
        /// </summary>
        private ModelCommand _clickEncryptMenuItemCommand;

        /// <summary>
        /// Command to Handle Click PDF MenuItem
        /// </summary>
        private ModelCommand _clickPDFMenuItemCommand;

        /// <summary>
        /// Command to Handle Click Watermark MenuItem
        /// </summary>
        private ModelCommand _clickWatermarkMenuItemCommand;

        /// <summary>
        /// Command to Handle Click Resize MenuItem
        /// </summary>
        private ModelCommand _clickResizeMenuItemCommand;

        /// <summary>
        /// Command to Handle Click Convert MenuItem
        /// </summary>
        private ModelCommand _clickConvertMenuItemCommand;

        /// <summary>
        /// Command to Handle Click Remove MenuItem
        /// </summary>
        private ModelCommand _clickRemoveMenuItemCommand;

        /// <summary>
        /// Command to Handle Click Apply MenuItem
        /// </summary>
        private ModelCommand _clickApplyMenuItemCommand;

        /// <summary>
        /// Command to Handle Click Save As Button
        /// </summary>
        private ModelCommand _clickSaveAsButtonCommand;

        /// <summary>
        /// Command to Handle Click My Contacts Button
        /// </summary>
        private ModelCommand _clickMyContactsButtonCommand;

        /// <summary>
        /// Command to Handle Click Email Button
        /// </summary>
        private ModelCommand _clickEmailButtonCommand;

        /// <summary>
        /// Command to Handle Click Instant Message Button
        /// </summary>
        private ModelCommand _clickInstantMessageButtonCommand;

        /// <summary>
        /// Command to Handle Click SMS Button
        /// </summary>
        private ModelCommand _clickSMSButtonCommand;

        /// <summary>
        /// Command to Handle Click Social Media Button
        /// </summary>
        private ModelCommand _clickSocialMediaButtonCommand;

        /// <summary>
        /// Command to Handle Click Share via Clipboard Button
        /// </summary>
        private ModelCommand _clickShareViaClipboardButtonCommand;

        /// <summary>
        /// Command to Handle Click Go Backward Button
        /// </summary>
        private ModelCommand _clickGoBackwardCommand;

        /// <summary>
        /// Command to Handle Click Go Forward Button
        /// </summary>
        private ModelCommand _clickGoForwardCommand;

        /// <summary>
        /// Command to Handle Click Maximize Preview Button
        /// </summary>
        private ModelCommand _clickMaximizePreviewButtonCommand;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="viewModel"></param>
        public ActionPaneRootViewCommandModel(ViewModel.ViewModelBase viewModel) : base(viewModel)
        {
            // All commands are built in the constructor. Each Execute method is paired with its
            // own CanExecute method, and getters hand out these same instances.
            _clickUnzipToButtonCommand = new ModelCommand(ExecuteClickUnzipToButton, CanExecuteClickUnzipToButton);
            _clickUnzipToDropdownButtonCommand = new ModelCommand(ExecuteClickUnzipToDropdownButton, CanExecuteClickUnzipToDropdownButton);
            _clickOpenButtonCommand = new ModelCommand(ExecuteClickOpenButton, CanExecuteClickOpenButton);
            _clickCopyMoveToButtonCommand = new ModelCommand(ExecuteClickCopyMoveToButton, CanExecuteClickCopyMoveToButton);
            _clickRenameButtonCommand = new ModelCommand(ExecuteClickRenameButton, CanExecuteClickRenameButton);
            _clickDeleteButtonCommand = new ModelCommand(ExecuteClickDeleteButton, CanExecuteClickDeleteButton);
            _clickOptionsButtonCommand = new ModelCommand(ExecuteClickOptionsButton, CanExecuteClickOptionsButton);
            _clickEncryptMenuItemCommand = new ModelCommand(ExecuteClickEncryptMenuItem, CanExecuteClickEncryptMenuItem);
            _clickPDFMenuItemCommand = new ModelCommand(ExecuteClickPDFMenuItem, CanExecuteClickPDFMenuItem);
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
            // The can-execute handler is spelled "Meida", so a rename must change both places.
            _clickSocialMediaButtonCommand = new ModelCommand(ExecuteClickSocialMediaButton, CanExecuteClickSocialMeidaButton);
            _clickShareViaClipboardButtonCommand = new ModelCommand(ExecuteClickShareViaClipboardButton, CanExecuteClickShareViaClipboardButton);
            _clickGoBackwardCommand = new ModelCommand(ExecuteClickGoBackwardButton, CanExecuteClickGoBackwardButton);
            _clickGoForwardCommand = new ModelCommand(ExecuteClickGoForwardButton, CanExecuteClickGoForwardButton);
            // The execute and can-execute handlers are spelled "Preiview", as is the public
            // property below. XAML binds the property by name, so renaming it breaks the binding
            // without a compile error.
            _clickMaximizePreviewButtonCommand = new ModelCommand(ExecuteClickMaximizePreiviewButton, CanExecuteClickMaximizePreiviewButton);
        }
        
        /// <summary>
        /// Click Unzip to Button Command
        /// </summary>
        [global::System.Reflection.Obfuscation(Exclude = true)]
        public ModelCommand ClickUnzipToButtonCommand
        {
            // Always returns the constructor-built instance.
            get
            {
                return _clickUnzipToButtonCommand;
            }
        }

        /// <summary>
        /// Out of judging whether it is possible to execute command to Click Unzip to Button.
        /// </summary>
        /// <param name="parameter">optional parameter</param>
        /// <returns>bool value indicating whether you can execute or not.</returns>
        private bool CanExecuteClickUnzipToButton(object parameter)
        {
            // Unzip to is always enabled. Only the dropdown variant below checks view model state.
            return true;
        }

        /// <summary>
        /// Excute Command to Click Unzip to Button
        /// </summary>
        /// <param name="parameter">optional parameter</param>
        private void ExecuteClickUnzipToButton(object parameter)
        {
            (_viewModel as ViewModel.ActionPaneRootViewModel).ClickUnzipToButtonAction();
        }

        /// <summary>
        /// Click Unzip to Dropdown Button Command
        /// </summary>
        [global::System.Reflection.Obfuscation(Exclude = true)]
        public ModelCommand ClickUnzipToDropdownButtonCommand
        {
            // Returns the dropdown command built in the constructor.
            get
            {
                return _clickUnzipToDropdownButtonCommand;
            }
        }

        /// <summary>
        /// Out of judging whether it is possible to execute command to Click Unzip to Dropdown Button.
        /// </summary>
        /// <param name="parameter">optional parameter</param>
        /// <returns>bool value indicating whether you can execute or not.</returns>
        private bool CanExecuteClickUnzipToDropdownButton(object parameter)
        {
            // This is the only root command whose enabled state comes from the view model. The
            // button greys out when CanExecuteClickUnzipToDropdownAction is false, and it updates
            // only when the command re-queries.
            return (_viewModel as ViewModel.ActionPaneRootViewModel).CanExecuteClickUnzipToDropdownAction;
        }

        /// <summary>
        /// Excute Command to Click Unzip to Dropdown Button
        /// </summary>
        /// <param name="parameter">optional parameter</param>
        private void ExecuteClickUnzipToDropdownButton(object parameter)
        {
            (_viewModel as ViewModel.ActionPaneRootViewModel).ClickUnzipToDropdownButtonAction();
        }

        /// <summary>
        /// Click Open Button Command
        /// </summary>
        [global::System.Reflection.Obfuscation(Exclude = true)]
        public ModelCommand ClickOpenButtonCommand
        {
            // Returns the open command instance.
            get
            {
                return _clickOpenButtonCommand;
            }
        }

        /// <summary>
        /// Out of judging whether it is possible to execute  command to Click Open Button.
        /// </summary>
        /// <param name="parameter">optional parameter</param>
        /// <returns>bool value indicating whether you can execute or not.</returns>
        private bool CanExecuteClickOpenButton(object parameter)
        {
            // Open is always enabled. Whether a file is selected is left to the view model action.
            return true;
        }

        /// <summary>
        /// Excute Command to Click Open Button
        /// </summary>
        /// <param name="parameter">optional parameter</param>
        private void ExecuteClickOpenButton(object parameter)
        {
            (_viewModel as ViewModel.ActionPaneRootViewModel).ClickOpenButtonAction();
        }

        /// <summary>
        /// Click CopyMoveTo Button Command
        /// </summary>
        [global::System.Reflection.Obfuscation(Exclude = true)]
        public ModelCommand ClickCopyMoveToButtonCommand
        {
            // Returns the copy/move command instance.
            get
            {
                return _clickCopyMoveToButtonCommand;
            }
        }

        /// <summary>
        /// Out of judging whether it is possible to execute  command to Click CopyMoveTo Button.
        /// </summary>
        /// <param name="parameter">optional parameter</param>
        /// <returns>bool value indicating whether you can execute or not.</returns>
        private bool CanExecuteClickCopyMoveToButton(object parameter)
        {
            // Copy/move is always enabled.
            return true;
        }

        /// <summary>
        /// Excute Command to Click CopyMoveTo Button
        /// </summary>
        /// <param name="parameter">optional parameter</param>
        private void ExecuteClickCopyMoveToButton(object parameter)
        {
            (_viewModel as ViewModel.ActionPaneRootViewModel).ClickCopyMoveToButtonAction();
        }

        /// <summary>
        /// Click Rename Button Command
        /// </summary>
        [global::System.Reflection.Obfuscation(Exclude = true)]
        public ModelCommand ClickRenameButtonCommand
        {
            // Returns the rename command instance.
            get
            {
                return _clickRenameButtonCommand;
            }
        }

        /// <summary>
        /// Out of judging whether it is possible to execute  command to Click Rename Button.
        /// </summary>
        /// <param name="parameter">optional parameter</param>
        /// <returns>bool value indicating whether you can execute or not.</returns>
        private bool CanExecuteClickRenameButton(object parameter)
        {
            // Rename is always enabled. Selection and name checks are left to the view model.
            return true;
        }

        /// <summary>
        /// Excute Command to Click Rename Button
        /// </summary>
        /// <param name="parameter">optional parameter</param>
        private void ExecuteClickRenameButton(object parameter)
        {
            (_viewModel as ViewModel.ActionPaneRootViewModel).ClickRenameButtonAction();
        }

        /// <summary>
        /// Click Delete Button Command
        /// </summary>
        [global::System.Reflection.Obfuscation(Exclude = true)]
        public ModelCommand ClickDeleteButtonCommand
        {
            // Returns the delete command instance.
            get
            {
                return _clickDeleteButtonCommand;
            }
        }

        /// <summary>
        /// Out of judging whether it is possible to execute  command to Click Delete Button.
        /// </summary>
        /// <param name="parameter">optional parameter</param>
        /// <returns>bool value indicating whether you can execute or not.</returns>
        private bool CanExecuteClickDeleteButton(object parameter)
        {
            // Delete is always enabled.
            return true;
        }

        /// <summary>
        /// Excute Command to Click Delete Button
        /// </summary>
        /// <param name="parameter">optional parameter</param>
        private void ExecuteClickDeleteButton(object parameter)
        {
            (_viewModel as ViewModel.ActionPaneRootViewModel).ClickDeleteButtonAction();
        }

        /// <summary>
        /// Click Encrypt Popup of Options Button Command
        /// </summary>
        public ModelCommand ClickEncryptMenuItemCommand
        {
            get
            {
                return _clickEncryptMenuItemCommand;
            }
        }

        /// <summary>
        /// Out of judging whether it is possible to execute Click Encrypt Popup Item command.
        /// </summary>
        /// <param name="parameter">optional parameter</param>
        /// <returns>bool value indicating whether you can execute or not.</returns>
        private bool CanExecuteClickEncryptMenuItem(object parameter)
        {
            // Encrypt is always enabled.
            return true;
        }

        /// <summary>
        /// Excute Command to Click Encrypt Popup Item
        /// </summary>
        /// <param name="parameter">optional parameter</param>
        private void ExecuteClickEncryptMenuItem(object parameter)
        {
            (_viewModel as ViewModel.ActionPaneRootViewModel).ClickEncryptMenuItemAction();
        }

        /// <summary>
        /// Click Options Button Command
        /// </summary>
        [global::System.Reflection.Obfuscation(Exclude = true)]
        public ModelCommand ClickOptionsButtonCommand
        {
            // Returns the options command instance.
            get
            {
                return _clickOptionsButtonCommand;
            }
        }

        /// <summary>
        /// Out of judging whether it is possible to execute  command to Click Options Button.
        /// </summary>
        /// <param name="parameter">optional parameter</param>
        /// <returns>bool value indicating whether you can execute or not.</returns>
        private bool CanExecuteClickOptionsButton(object parameter)
        {
            // Options is always enabled. The guard lives in the execute method instead.
            return true;
        }

        /// <summary>
        /// Excute Command to Click Options Button
        /// </summary>
        /// <param name="parameter">optional parameter</param>
        private void ExecuteClickOptionsButton(object parameter)
        {
            // The binding must pass an object array, usually from a multi-binding. A null
            // parameter throws a NullReferenceException on the next line, and a non-array
            // parameter throws InvalidCastException here.
            var parameterList = (object[])parameter;
            // Any length other than 2 is ignored without doing anything.
            if (parameterList.Length == 2)
            {
                // Element order is fixed: the context menu first, then the button. If either
                // element is of the wrong type, it is passed on as null.
                var contextMenu = parameterList[0] as ContextMenu;
                var button = parameterList[1] as Button;
                (_viewModel as ViewModel.ActionPaneRootViewModel).ClickOptionsButtonAction(button, contextMenu);
            }
        }

        /// <summary>
        /// Click PDF Popup of Options Button Command
        /// </summary>
        [global::System.Reflection.Obfuscation(Exclude = true)]
        public ModelCommand ClickPDFMenuItemCommand
        {
            // Returns the PDF command instance.
            get
            {
                return _clickPDFMenuItemCommand;
            }
        }

        /// <summary>
        /// Out of judging whether it is possible to execute Click PDF Popup Item command.
        /// </summary>
        /// <param name="parameter">optional parameter</param>
        /// <returns>bool value indicating whether you can execute or not.</returns>
        private bool CanExecuteClickPDFMenuItem(object parameter)
        {
            // PDF is always enabled.
            return true;
        }

        /// <summary>
        /// Excute Command to Click PDF Popup Item
        /// </summary>
        /// <param name="parameter">optional parameter</param>
        private void ExecuteClickPDFMenuItem(object parameter)
        {
            (_viewModel as ViewModel.ActionPaneRootViewModel).ClickPDFMenuItemAction();
        }

        /// <summary>
        /// Click Watermark Popup of Options Button Command
        /// </summary>
        [global::System.Reflection.Obfuscation(Exclude = true)]
        public ModelCommand ClickWatermarkMenuItemCommand
        {
            // Returns the watermark command instance.
            get
            {
                return _clickWatermarkMenuItemCommand;
            }
        }

        /// <summary>
        /// Out of judging whether it is possible to execute Click Watermark Popup Item command.
        /// </summary>
        /// <param name="parameter">optional parameter</param>
        /// <returns>bool value indicating whether you can execute or not.</returns>
        private bool CanExecuteClickWatermarkMenuItem(object parameter)
        {
            // Watermark is always enabled.
            return true;
        }

        /// <summary>
        /// Excute Command to Click Watermark Popup Item
        /// </summary>
        /// <param name="parameter">optional parameter</param>
        private void ExecuteClickWatermarkMenuItem(object parameter)
        {
            (_viewModel as ViewModel.ActionPaneRootViewModel).ClickWatermarkMenuItemAction();
        }

        /// <summary>
        /// Click Resize Popup of Options Button Command
        /// </summary>
        [global::System.Reflection.Obfuscation(Exclude = true)]
        public ModelCommand ClickResizeMenuItemCommand
        {
            // Returns the resize command instance.
            get
            {
                return _clickResizeMenuItemCommand;
            }
        }

        /// <summary>
        /// Out of judging whether it is possible to execute Click Resize Popup Item command.
        /// </summary>
        /// <param name="parameter">optional parameter</param>
        /// <returns>bool value indicating whether you can execute or not.</returns>
        private bool CanExecuteClickResizeMenuItem(object parameter)
        {
            // Resize is always enabled.
            return true;
        }

        /// <summary>
        /// Excute Command to Click Resize Popup Item
        /// </summary>
        /// <param name="parameter">optional parameter</param>
        private void ExecuteClickResizeMenuItem(object parameter)
        {
            (_viewModel as ViewModel.ActionPaneRootViewModel).ClickResizeMenuItemAction();
        }

        /// <summary>
        /// Click Convert Popup of Options Button Command
        /// </summary>
        [global::System.Reflection.Obfuscation(Exclude = true)]
        public ModelCommand ClickConvertMenuItemCommand
        {
            // Returns the convert command instance.
            get
            {
                return _clickConvertMenuItemCommand;
            }
        }

        /// <summary>
        /// Out of judging whether it is possible to execute Click Convert Popup Item command.
        /// </summary>
        /// <param name="parameter">optional parameter</param>
        /// <returns>bool value indicating whether you can execute or not.</returns>
        private bool CanExecuteClickConvertMenuItem(object parameter)
        {
            // Convert is always enabled.
            return true;
        }

        /// <summary>
        /// Excute Command to Click Convert Popup Item
        /// </summary>
        /// <param name="parameter">optional parameter</param>
        private void ExecuteClickConvertMenuItem(object parameter)
        {
            (_viewModel as ViewModel.ActionPaneRootViewModel).ClickConvertMenuItemAction();
        }

        /// <summary>
        /// Click Remove Popup of Options Button Command
        /// </summary>
        [global::System.Reflection.Obfuscation(Exclude = true)]
        public ModelCommand ClickRemoveMenuItemCommand
        {
            // Returns the remove command instance.
            get
            {
                return _clickRemoveMenuItemCommand;
            }
        }

        /// <summary>
        /// Out of judging whether it is possible to execute Click Remove Popup Item command.
        /// </summary>
        /// <param name="parameter">optional parameter</param>
        /// <returns>bool value indicating whether you can execute or not.</returns>
        private bool CanExecuteClickRemoveMenuItem(object parameter)
        {
            // Remove is always enabled.
            return true;
        }

        /// <summary>
        /// Excute Command to Click Remove Popup Item
        /// </summary>
        /// <param name="parameter">optional parameter</param>
        private void ExecuteClickRemoveMenuItem(object parameter)
        {
            (_viewModel as ViewModel.ActionPaneRootViewModel).ClickRemoveMenuItemAction();
        }

        /// <summary>
        /// Click Apply Popup of Options Button Command
        /// </summary>
        [global::System.Reflection.Obfuscation(Exclude = true)]
        public ModelCommand ClickApplyMenuItemCommand
        {
            // Returns the apply command instance.
            get
            {
                return _clickApplyMenuItemCommand;
            }
        }

        /// <summary>
        /// Out of judging whether it is possible to execute Click Apply Popup Item command.
        /// </summary>
        /// <param name="parameter">optional parameter</param>
        /// <returns>bool value indicating whether you can execute or not.</returns>
        private bool CanExecuteClickApplyMenuItem(object parameter)
        {
            // Apply is always enabled.
            return true;
        }

        /// <summary>
        /// Excute Command to Click Apply Popup Item
        /// </summary>
        /// <param name="parameter">optional parameter</param>
        private void ExecuteClickApplyMenuItem(object parameter)
        {
            (_viewModel as ViewModel.ActionPaneRootViewModel).ClickApplyMenuItemAction();
        }

        /// <summary>
        /// Click Save As Button Command
        /// </summary>
        [global::System.Reflection.Obfuscation(Exclude = true)]
        public ModelCommand ClickSaveAsButtonCommand
        {
            // Returns the save-as command instance.
            get
            {
                return _clickSaveAsButtonCommand;
            }
        }

        /// <summary>
        /// Out of judging whether it is possible to execute  command to Click Save As Button.
        /// </summary>
        /// <param name="parameter">optional parameter</param>
        /// <returns>bool value indicating whether you can execute or not.</returns>
        private bool CanExecuteClickSaveAsButton(object parameter)
        {
            // Save as is always enabled.
            return true;
        }

        /// <summary>
        /// Excute Command to Click Save As Button
        /// </summary>
        /// <param name="parameter">optional parameter</param>
        private void ExecuteClickSaveAsButton(object parameter)
        {
            (_viewModel as ViewModel.ActionPaneRootViewModel).ClickSaveAsButtonAction();
        }

        /// <summary>
        /// Click My Contacts Button Command
        /// </summary>
        [global::System.Reflection.Obfuscation(Exclude = true)]
        public ModelCommand ClickMyContactsButtonCommand
        {
            // Returns the my-contacts command instance.
            get
            {
                return _clickMyContactsButtonCommand;
            }
        }

        /// <summary>
        /// Out of judging whether it is possible to execute  command to Click My Contacts Button.
        /// </summary>
        /// <param name="parameter">optional parameter</param>
        /// <returns>bool value indicating whether you can execute or not.</returns>
        private bool CanExecuteClickMyContactsButton(object parameter)
        {
            // My contacts is always enabled.
            return true;
        }

        /// <summary>
        /// Excute Command to Click My Contacts Button
        /// </summary>
        /// <param name="parameter">optional parameter</param>
        private void ExecuteClickMyContactsButton(object parameter)
        {
            (_viewModel as ViewModel.ActionPaneRootViewModel).ClickMyContactsButtonAction();
        }
        
        /// <summary>
        /// Click Email Button Command
        /// </summary>
        [global::System.Reflection.Obfuscation(Exclude = true)]
        public ModelCommand ClickEmailButtonCommand
        {
            // Returns the e-mail command instance.
            get
            {
                return _clickEmailButtonCommand;
            }
        }

        /// <summary>
        /// Out of judging whether it is possible to execute  command to Click Email Button.
        /// </summary>
        /// <param name="parameter">optional parameter</param>
        /// <returns>bool value indicating whether you can execute or not.</returns>
        private bool CanExecuteClickEmailButton(object parameter)
        {
            // E-mail sharing is always enabled.
            return true;
        }

        /// <summary>
        /// Excute Command to Click Email Button
        /// </summary>
        /// <param name="parameter">optional parameter</param>
        private void ExecuteClickEmailButton(object parameter)
        {
            (_viewModel as ViewModel.ActionPaneRootViewModel).ClickEmailButtonAction();
        }

        /// <summary>
        /// Click Instant Message Button Command
        /// </summary>
        [global::System.Reflection.Obfuscation(Exclude = true)]
        public ModelCommand ClickInstantMessageButtonCommand
        {
            // Returns the instant message command instance. Its execute method ignores the command
            // parameter and passes null to the view model.
            get
            {
                return _clickInstantMessageButtonCommand;
            }
        }

        /// <summary>
        /// Out of judging whether it is possible to execute  command to Click Instant Message.
        /// </summary>
        /// <param name="parameter">optional parameter</param>
        /// <returns>bool value indicating whether you can execute or not.</returns>
        private bool CanExecuteClickInstantMessageButton(object parameter)
        {
            // Instant message sharing is always enabled.
            return true;
        }

        /// <summary>
        /// Excute Command to Click Instant Message
        /// </summary>
        /// <param name="parameter">optional parameter</param>
        private void ExecuteClickInstantMessageButton(object parameter)
        {
            (_viewModel as ViewModel.ActionPaneRootViewModel).ClickInstantMessageButtonAction(null);
        }

        /// <summary>
        /// Click SMS Button Command
        /// </summary>
        [global::System.Reflection.Obfuscation(Exclude = true)]
        public ModelCommand ClickSMSButtonCommand
        {
            // Returns the SMS command instance. The execute method passes null, not the command
            // parameter.
            get
            {
                return _clickSMSButtonCommand;
            }
        }

        /// <summary>
        /// Out of judging whether it is possible to execute  command to Click SMS Button.
        /// </summary>
        /// <param name="parameter">optional parameter</param>
        /// <returns>bool value indicating whether you can execute or not.</returns>
        private bool CanExecuteClickSMSButton(object parameter)
        {
            // SMS sharing is always enabled.
            return true;
        }

        /// <summary>
        /// Excute Command to Click SMS Button
        /// </summary>
        /// <param name="parameter">optional parameter</param>
        private void ExecuteClickSMSButton(object parameter)
        {
            (_viewModel as ViewModel.ActionPaneRootViewModel).ClickSMSButtonAction(null);
        }

        /// <summary>
        /// Click Social Media Button Command
        /// </summary>
        [global::System.Reflection.Obfuscation(Exclude = true)]
        public ModelCommand ClickSocialMediaButtonCommand
        {
            // Returns the social media command instance. The execute method passes null to the
            // view model.
            get
            {
                return _clickSocialMediaButtonCommand;
            }
        }

        /// <summary>
        /// Out of judging whether it is possible to execute  command to Click Social Media Button.
        /// </summary>
        /// <param name="parameter">optional parameter</param>
        /// <returns>bool value indicating whether you can execute or not.</returns>
        private bool CanExecuteClickSocialMeidaButton(object parameter)
        {
            // Social media sharing is always enabled.
            return true;
        }

        /// <summary>
        /// Excute Command to Click Social Media Button
        /// </summary>
        /// <param name="parameter">optional parameter</param>
        private void ExecuteClickSocialMediaButton(object parameter)
        {
            (_viewModel as ViewModel.ActionPaneRootViewModel).ClickSocialMediaButtonAction(null);
        }

        /// <summary>
        /// Click Share via Clipboard Button Command
        /// </summary>
        [global::System.Reflection.Obfuscation(Exclude = true)]
        public ModelCommand ClickShareViaClipboardButtonCommand
        {
            // Returns the clipboard share command instance.
            get
            {
                return _clickShareViaClipboardButtonCommand;
            }
        }

        /// <summary>
        /// Out of judging whether it is possible to execute  command to Click Share via Clipboard Button.
        /// </summary>
        /// <param name="parameter">optional parameter</param>
        /// <returns>bool value indicating whether you can execute or not.</returns>
        private bool CanExecuteClickShareViaClipboardButton(object parameter)
        {
            // Clipboard sharing is always enabled.
            return true;
        }

        /// <summary>
        /// Excute Command to Click Share via Clipboard Button
        /// </summary>
        /// <param name="parameter">optional parameter</param>
        private void ExecuteClickShareViaClipboardButton(object parameter)
        {
            (_viewModel as ViewModel.ActionPaneRootViewModel).ClickShareViaClipboardButtonAction();
        }

        /// <summary>
        /// Click Maximize Preview Button Command
        /// </summary>
        [global::System.Reflection.Obfuscation(Exclude = true)]
        public ModelCommand ClickMaxmizePreiviewButtonCommand
        {
            // The property name is spelled "Maxmize" and "Preiview", and XAML must match it
            // exactly. The execute method treats only the exact string "expand" as true. Any other
            // value, including null or "Expand", collapses the preview.
            get
            {
                return _clickMaximizePreviewButtonCommand;
            }
        }

        /// <summary>
        /// Out of judging whether it is possible to execute  command to Click Maximize Preview Button.
        /// </summary>
        /// <param name="parameter">optional parameter</param>
        /// <returns>bool value indicating whether you can execute or not.</returns>
        private bool CanExecuteClickMaximizePreiviewButton(object parameter)
        {
            // Maximize/restore is always enabled.
            return true;
        }

        /// <summary>
        /// Excute Command to Click Maximize Preview Button
        /// </summary>
        /// <param name="parameter">optional parameter</param>
        private void ExecuteClickMaximizePreiviewButton(object parameter)
        {
            (_viewModel as ViewModel.ActionPaneRootViewModel).ClickMaximizePreiviewButtonAction(
                "expand".Equals(parameter));
        }

        /// <summary>
        /// Click Go Backward Button Command
        /// </summary>
        [global::System.Reflection.Obfuscation(Exclude = true)]
        public ModelCommand ClickGoBackwardCommand
        {
            // Returns the go-backward command. Its execute method calls the preview change action
            // with false.
            get
            {
                return _clickGoBackwardCommand;
            }
        }

        /// <summary>
        /// Out of judging whether it is possible to execute  command to Click Go Backward Button.
        /// </summary>
        /// <param name="parameter">optional parameter</param>
        /// <returns>bool value indicating whether you can execute or not.</returns>
        private bool CanExecuteClickGoBackwardButton(object parameter)
        {
            // Backward is always enabled, even at the first item. Bounds are left to
            // ClickPreviewChangeButtonAction.
            return true;
        }

        /// <summary>
        /// Excute Command to Click Go Backward Button
        /// </summary>
        /// <param name="parameter">optional parameter</param>
        private void ExecuteClickGoBackwardButton(object parameter)
        {
            (_viewModel as ViewModel.ActionPaneRootViewModel).ClickPreviewChangeButtonAction(false);
        }

        /// <summary>
        /// Click Go Forward Button Command
        /// </summary>
        [global::System.Reflection.Obfuscation(Exclude = true)]
        public ModelCommand ClickGoForwardCommand
        {
            // Returns the go-forward command. Its execute method calls the same action as
            // backward, with true.
            get
            {
                return _clickGoForwardCommand;
            }
        }

        /// <summary>
        /// Out of judging whether it is possible to execute  command to Click Go Forward Button.
        /// </summary>
        /// <param name="parameter">optional parameter</param>
        /// <returns>bool value indicating whether you can execute or not.</returns>
        private bool CanExecuteClickGoForwardButton(object parameter)
        {
            // Forward is always enabled, even at the last item. Bounds are left to the view model.
            return true;
        }

        /// <summary>
        /// Excute Command to Click Go Forward Button
        /// </summary>
        /// <param name="parameter">optional parameter</param>
        private void ExecuteClickGoForwardButton(object parameter)
        {
            (_viewModel as ViewModel.ActionPaneRootViewModel).ClickPreviewChangeButtonAction(true);
        }
    }

}
