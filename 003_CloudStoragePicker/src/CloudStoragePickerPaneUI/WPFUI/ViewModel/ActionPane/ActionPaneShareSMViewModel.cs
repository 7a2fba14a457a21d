/*
 * Builds the share-to-social-media page. InitSMServiceSource lists the notification manager's
 * providers and re-checks the ones saved from the last successful share. Checking a provider
 * selects it in the manager, signs it in if needed and loads its groups. Each check change
 * recomputes the message limit and whether Share is enabled. Share validates the input, locks the
 * host, posts to every checked provider and, only when all of them succeed, saves their names for
 * next time. The manager works on whichever provider was selected last, so every call on it is
 * preceded by SelectProviderByName.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using CloudStoragePicker;
using CloudStoragePickerPaneUI.WPFUI.Commands.ActionPane;
using SMGroup = CloudStoragePicker.V215.WPFUI.Model.SMGroup;
using SocialMediaService = CloudStoragePicker.V215.WPFUI.Model.SocialMediaService;

namespace CloudStoragePickerPaneUI.WPFUI.ViewModel.ActionPane
{
    /// <summary>
    /// The share-to-social-media page: the host's social media providers (its notification
    /// manager), each checked one signed in and, where it has groups, a group chosen; Share posts
    /// the message (and the file the host prepared) to every checked provider.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    internal class ActionPaneShareSMViewModel : ActionPaneViewModelBase
    {
        /// <summary>
        /// Name of the stored setting that holds the last shared providers' names, joined with '|'.
        /// </summary>
        internal const string DefaultServicesValue = "DefaultSMShareService";
        /// <summary>
        /// Both the starting and the upper limit: provider limits can only lower it.
        /// </summary>
        private const int DefaultMaxMessageLength = 140;

        private readonly string _shareFilePath;
        private ActionPaneShareSMViewCommandModel _viewModelCommands;
        private string _message = CloudStoragePicker.Properties.Resources.SHARE_DEFAULT_MESSAGE;
        private bool _isEnableShare;

        public ActionPaneShareSMViewModel(IntPtr owner, IWpfCallback callback, Action<bool> adjustPaneCursor, bool isAnimation, IWpfNotificationManager ntfMgr, string shareFilePath)
            : base(owner, callback, adjustPaneCursor, isAnimation, ntfMgr)
        {
            _shareFilePath = shareFilePath;
            // Starts empty so that UpdateShareState and Share work on a list before
            // InitSMServiceSource has run.
            SMService = new List<SocialMediaService>();
            MaximumMessageLength = DefaultMaxMessageLength;
        }

        public ActionPaneShareSMViewCommandModel ViewModelCommands
        {
            get { return _viewModelCommands ?? (_viewModelCommands = new ActionPaneShareSMViewCommandModel(this)); }
        }

        public List<SocialMediaService> SMService { get; private set; }

        public string Message
        {
            get { return _message; }
            set { _message = value; Notify("Message"); }
        }

        public int MaximumMessageLength { get; private set; }

        public bool IsEnableShare
        {
            get { return _isEnableShare; }
            private set { _isEnableShare = value; Notify("IsEnableShare"); }
        }

        /// <summary>
        /// Lists the host's social media providers that no policy turned off, the ones shared to
        /// last time checked already.
        /// </summary>
        public void InitSMServiceSource()
        {
            var services = new List<SocialMediaService>();
            // Providers are enumerated only when a manager exists and both the catch and the reset
            // succeed; otherwise the page shows no providers.
            if (_ntfMgr != null && _ntfMgr.CatchSocialMediaProviders() && _ntfMgr.EnumProvidersReset())
            {
                while (_ntfMgr.EnumProvider())
                {
                    // Providers whose name the policy check reports as disabled are left out.
                    if (!PickerRegeditOperationForWPF.IsNotificationProviderDisable(_ntfMgr.GetName()))
                        services.Add(new SocialMediaService(_ntfMgr.GetName(), _ntfMgr.GetShortDescriptoin(), _ntfMgr.GetIcon(), _ntfMgr.HasGroup(), _ntfMgr.GetID()));
                }
            }
            // The whole list is replaced and announced, so bindings pick up the new one.
            SMService = services;
            Notify("SMService");
            // A missing setting matches no named provider. For "A|B", providers A and B each go
            // through SetServiceChecked, so each is signed in again.
            var lastShared = (PickerRegeditOperationForWPF.GetWpfDefaultShareService(DefaultServicesValue) ?? string.Empty).Split('|');
            foreach (var service in services.Where(s => lastShared.Contains(s.Name)))
                SetServiceChecked(service, true);
        }

        public void ChangeServiceCheckBoxAction(CheckBox checkBox)
        {
            var service = checkBox.DataContext as SocialMediaService;
            if (service != null)
                checkBox.IsChecked = SetServiceChecked(service, checkBox.IsChecked == true);
        }

        /// <summary>
        /// Checking a provider signs it in (the host asks the user) and reads its groups; one that
        /// can't sign in stays unchecked. Returns whether the provider is checked.
        /// </summary>
        internal bool SetServiceChecked(SocialMediaService service, bool isChecked)
        {
            // Unchecking never touches the manager. Authorize runs only when the selected provider
            // is not already authorized, and any failed step leaves the provider unchecked.
            if (isChecked && _ntfMgr.SelectProviderByName(service.Name) && (_ntfMgr.IsAuthorized() || _ntfMgr.Authorize()))
            {
                if (service.HasOptions)
                    service.Groups = _ntfMgr.GetGroupList().Select(g => new SMGroup(g, g)).ToList();
                service.IsChecked = true;
            }
            else
            {
                service.IsChecked = false;
            }
            UpdateShareState();
            return service.IsChecked;
        }

        public void ClickComboBoxExecuteAction(ComboBox comboBox)
        {
            var service = comboBox.DataContext as SocialMediaService;
            var group = comboBox.SelectedItem as SMGroup;
            // Clearing the selection sets the group ID to null, so Share then uses the manager's
            // plain Share.
            if (service != null)
                service.SelectedGroupID = group == null ? null : group.ID;
        }

        private void UpdateShareState()
        {
            // The limit is the smallest of 140 and each checked provider's positive limit. For
            // example, limits of 280 and 100 give min(140, 280, 100) = 100, and limits of 0 are
            // ignored.
            var limits = new List<int> { DefaultMaxMessageLength };
            foreach (var service in SMService.Where(s => s.IsChecked))
            {
                if (_ntfMgr.SelectProviderByName(service.Name) && _ntfMgr.GetMaximummessageLength() > 0)
                    limits.Add(_ntfMgr.GetMaximummessageLength());
            }
            MaximumMessageLength = limits.Min();
            Notify("MaximumMessageLength");
            // Share is enabled while at least one provider is checked.
            IsEnableShare = SMService.Any(s => s.IsChecked);
        }

        public void ClickShareButtonAction()
        {
            // Share has three outcomes. Null means success and goes back a page. Non-empty text is
            // shown as an error. Empty text shows nothing, because the manager already reported
            // the failure.
            string error = Share();
            if (error == null)
                ClickBackButtonAction();
            else if (error.Length > 0)
                FlatMessageWindows.DisplayErrorMessage(_owner, error);
        }

        /// <summary>
        /// Posts the message to each checked provider (to its chosen group where it has one);
        /// null when all took it, else the warning to show (empty when the host's manager showed
        /// its own). The host stays locked meanwhile.
        /// </summary>
        internal string Share()
        {
            // Checks run in order before anything is locked: a provider must be checked, the
            // message must not be empty, and it must fit the current limit.
            var checkedServices = SMService.Where(s => s.IsChecked).ToList();
            if (checkedServices.Count == 0)
                return CloudStoragePicker.Properties.Resources.WARNING_NO_SM_SERVICE_SELECTED;
            if (string.IsNullOrEmpty(Message))
                return CloudStoragePicker.Properties.Resources.WARNING_NO_SM_SERVICE_MESSAGE;
            if (Message.Length > MaximumMessageLength)
                return CloudStoragePicker.Properties.Resources.WARNING_TOOLONG_SHARE_MESSAGE;
            // The try/finally unlocks the host even if a manager call throws.
            LockQuavoTor(true);
            try
            {
                bool shared = true;
                foreach (var service in checkedServices)
                {
                    // Because &= does not short-circuit, a failure on one provider still lets the
                    // remaining providers post. Within one provider, && stops at the first failing
                    // step. For example, if A fails to prepare and B posts, the result is false
                    // although B was shared.
                    shared &= _ntfMgr.SelectProviderByName(service.Name) && _ntfMgr.PrepareShareInfo(Message, _shareFilePath)
                        && (service.SelectedGroupID != null ? _ntfMgr.SelectGroupAndShare(service.SelectedGroupID) : _ntfMgr.Share());
                }
                if (!shared)
                {
                    // After any failure the provider names are not saved, and the empty string
                    // tells the caller to stay silent.
                    _ntfMgr.SetupShareErrorInfo();
                    return string.Empty;
                }
                _ntfMgr.ShareSucess();
                // Only after every provider succeeds are their names stored, which
                // InitSMServiceSource later reads back.
                PickerRegeditOperationForWPF.SetWpfDefaultShareService(DefaultServicesValue, string.Join("|", checkedServices.Select(s => s.Name)));
                return null;
            }
            finally
            {
                LockQuavoTor(false);
            }
        }
    }
}
