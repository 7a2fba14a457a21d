using System;
using ActionPaneButtonID = CloudStoragePickerPaneUI.V250.WPFUI.ActionPaneButtonID;

namespace CloudStoragePickerPaneUI
{
    /// <summary>
    /// The action pane's root page of V220, V250, V260 and WPFUI: each button hands its job to the host
    /// through the callback (the version's OnActionButtonClick with the button's wire id: the same
    /// number in every version's ActionPaneButtonID, named here by V250's). The host sets whether
    /// the Unzip To drop-down is enabled. Each version's ActionPaneRootViewModel adds its own
    /// buttons, share and setting pages and preview buttons.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public abstract class ActionPaneRootViewModelCore<TCallback, TNtfMgr, TButtonId> : ActionPaneViewModelCore<TCallback, TNtfMgr>
        where TCallback : class, IActionPaneCallback
        where TNtfMgr : class
        where TButtonId : struct, Enum
    {
        private bool _canExecuteClickUnzipToDropdownAction = true;

        protected ActionPaneRootViewModelCore(IntPtr owner, TCallback callback, Action<bool> adjustPaneCursor, bool isAnimation, TNtfMgr ntfMgr, bool reportFailures = false)
            : base(owner, callback, adjustPaneCursor, isAnimation, ntfMgr, reportFailures)
        {
        }

        /// <summary>
        /// Whether the Unzip To drop-down is enabled; the host sets it with the button's state.
        /// </summary>
        public bool CanExecuteClickUnzipToDropdownAction
        {
            get { return _canExecuteClickUnzipToDropdownAction; }
            set
            {
                if (_canExecuteClickUnzipToDropdownAction != value)
                {
                    _canExecuteClickUnzipToDropdownAction = value;
                    Notify("CanExecuteClickUnzipToDropdownAction");
                }
            }
        }

        /// <summary>
        /// The host's command for the version's button.
        /// </summary>
        protected abstract void OnActionButtonClick(TButtonId id);

        protected void Click(ActionPaneButtonID id)
        {
            OnActionButtonClick((TButtonId)Enum.ToObject(typeof(TButtonId), (int)id));
        }

        public void ClickUnzipToButtonAction() { Click(ActionPaneButtonID.UnzipButton); }

        public void ClickUnzipToDropdownButtonAction() { Click(ActionPaneButtonID.UnzipToDropdownButton); }

        public void ClickOpenButtonAction() { Click(ActionPaneButtonID.OpenButton); }

        public void ClickCopyMoveToButtonAction() { Click(ActionPaneButtonID.CopyMovetoButton); }

        public void ClickRenameButtonAction() { Click(ActionPaneButtonID.RenameButton); }

        public void ClickDeleteButtonAction() { Click(ActionPaneButtonID.DeleteButton); }

        public void ClickSaveAsButtonAction() { Click(ActionPaneButtonID.SaveAsButton); }

        public void ClickEmailButtonAction() { Click(ActionPaneButtonID.EmailButton); }

        public void ClickShareViaClipboardButtonAction() { Click(ActionPaneButtonID.ShareViaClipboardButton); }

        /// <summary>
        /// The versions' button ids have none for SMS; the host offers no command for it.
        /// </summary>
        public void ClickSMSButtonAction(object parameter)
        {
        }

        /// <summary>
        /// The versions' button ids have none for My Contacts; the host offers no command for it.
        /// </summary>
        public void ClickMyContactsButtonAction()
        {
        }
    }

    /// <summary>
    /// The root page of V220 and V250, with its options menu (encrypt, PDF, watermark...) whose
    /// items hand their job to the host as the buttons do (the versions open the menu: a method
    /// naming WPF types in a generic class keeps it from loading without WPF).
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public abstract class ActionPaneRootOptionsViewModelCore<TCallback, TNtfMgr, TButtonId> : ActionPaneRootViewModelCore<TCallback, TNtfMgr, TButtonId>
        where TCallback : class, IActionPaneCallback
        where TNtfMgr : class
        where TButtonId : struct, Enum
    {
        protected ActionPaneRootOptionsViewModelCore(IntPtr owner, TCallback callback, Action<bool> adjustPaneCursor, bool isAnimation, TNtfMgr ntfMgr, bool reportFailures = false)
            : base(owner, callback, adjustPaneCursor, isAnimation, ntfMgr, reportFailures)
        {
        }

        public void ClickEncryptMenuItemAction() { Click(ActionPaneButtonID.EncryptButton); }

        public void ClickPDFMenuItemAction() { Click(ActionPaneButtonID.PDFButton); }

        public void ClickWatermarkMenuItemAction() { Click(ActionPaneButtonID.WatermarkButton); }

        public void ClickResizeMenuItemAction() { Click(ActionPaneButtonID.ResizeButton); }

        public void ClickConvertMenuItemAction() { Click(ActionPaneButtonID.ConvertPhotosButton); }

        public void ClickRemoveMenuItemAction() { Click(ActionPaneButtonID.RemovePeronalDataButton); }

        public void ClickApplyMenuItemAction() { Click(ActionPaneButtonID.ApplyToFilesButton); }
    }
}
