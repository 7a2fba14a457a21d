using System;
using System.Reflection;
using CloudStoragePicker.V225.WPFUI.Commands;
using CloudStoragePicker.V225.WPFUI.Controls;

namespace CloudStoragePicker.V225.WPFUI.ViewModel
{
    /// <summary>
    /// The encryption settings page: the encryption method starts as the host reports it; Save
    /// hands the chosen method to the host and turns the Encrypt switch on, Back leaves both as
    /// they were; both slide back to the page the pane came from.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    class ActionPaneEncryptSettingViewModel : ActionPaneViewModelBase
    {
        private ActionPaneEncryptSettingViewCommandModel _viewModelCommands;
        private readonly Action<bool, EventHandler, bool> _slideAnimation;
        // The page's switch, kept untyped so the view model loads where WPF is absent (tests).
        private readonly object _encryptButton;
        private int _encryptionMethod;

        public ActionPaneEncryptSettingViewModel(IntPtr owner, IWpfCallback callback, Action<bool> adjustPaneCursor, bool isAnimation, Action<bool, EventHandler, bool> slideAnimation, object encryptButton)
            : base(owner, callback, adjustPaneCursor, isAnimation, null)
        {
            _slideAnimation = slideAnimation;
            _encryptButton = encryptButton;
            if (_callback != null)
                _encryptionMethod = _callback.OnActionEncryptionMethodEnable();
            _slideAnimation(isAnimation, null, true);
        }

        [Obfuscation(Exclude = true)]
        public ActionPaneEncryptSettingViewCommandModel ViewModelCommands
        {
            get
            {
                if (_viewModelCommands == null)
                    _viewModelCommands = new ActionPaneEncryptSettingViewCommandModel(this);
                return _viewModelCommands;
            }
        }

        [Obfuscation(Exclude = true)]
        public int EncryptionMethod
        {
            get { return _encryptionMethod; }
            set
            {
                _encryptionMethod = value;
                Notify("EncryptionMethod");
            }
        }

        public override void ClickBackButtonAction()
        {
            BackToRoot();
        }

        public void ClickSaveButtonAction()
        {
            if (_callback != null)
                _callback.OnActionEncryptionMethodChange(ActionPaneButtonID.EncryptionMethodSaveButton, _encryptionMethod);
            if (_encryptButton != null)
                TurnOn(_encryptButton);
            BackToRoot();
        }

        private static void TurnOn(object toggle)
        {
            ((ToggleSlider)toggle).IsChecked = true;
        }

        private void BackToRoot()
        {
            if (HasNavigationService)
                _slideAnimation(IsAnimated, GoBack, false);
        }
    }
}
