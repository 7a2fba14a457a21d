using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using CloudStoragePicker;
using CloudStoragePickerPaneUI.WPFUI.Commands.ActionPane;
using IMFriend = CloudStoragePicker.V240.WPFUI.Model.IMFriend;
using InstantMessaginService = CloudStoragePicker.V240.WPFUI.Model.InstantMessaginService;
using WpfContacts = CloudStoragePicker.V240.WPFUI.Model.WpfContacts;
using WpfIMServices = CloudStoragePicker.V240.WPFUI.Model.WpfIMServices;

namespace CloudStoragePickerPaneUI.WPFUI.ViewModel.ActionPane
{
    /// <summary>
    /// The share-to-IM page: the host's IM providers (its notification manager); checking one
    /// signs it in and lists its contacts, and Share sends the message (and the file the host
    /// prepared) to the chosen contacts of each checked provider, per sending profile.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    internal class ActionPaneShareIMViewModel : ActionPaneViewModelBase
    {
        internal const string DefaultServicesValue = "DefaultIMShareService";

        private readonly string _shareFilePath;
        private ActionPaneShareIMViewCommandModel _viewModelCommands;
        private string _message = CloudStoragePicker.Properties.Resources.SHARE_DEFAULT_MESSAGE;
        private bool _isEnableShare;

        public ActionPaneShareIMViewModel(IntPtr owner, IWpfCallback callback, Action<bool> adjustPaneCursor, bool isAnimation, IWpfNotificationManager ntfMgr, string shareFilePath)
            : base(owner, callback, adjustPaneCursor, isAnimation, ntfMgr)
        {
            _shareFilePath = shareFilePath;
            IMServices = new WpfIMServices();
            Contacts = new WpfContacts();
        }

        public ActionPaneShareIMViewCommandModel ViewModelCommands
        {
            get { return _viewModelCommands ?? (_viewModelCommands = new ActionPaneShareIMViewCommandModel(this)); }
        }

        public WpfIMServices IMServices { get; private set; }

        public WpfContacts Contacts { get; private set; }

        public string Message
        {
            get { return _message; }
            set { _message = value; Notify("Message"); }
        }

        public bool IsEnableShare
        {
            get { return _isEnableShare; }
            private set { _isEnableShare = value; Notify("IsEnableShare"); }
        }

        /// <summary>
        /// Lists the host's IM providers that no policy turned off.
        /// </summary>
        public void InitIMServiceSource()
        {
            IMServices.Clear();
            if (_ntfMgr != null && _ntfMgr.CatchIMProviders() && _ntfMgr.EnumProvidersReset())
            {
                while (_ntfMgr.EnumProvider())
                {
                    if (!PickerRegeditOperationForWPF.IsNotificationProviderDisable(_ntfMgr.GetName()))
                        IMServices.Add(new InstantMessaginService(_ntfMgr.GetName(), _ntfMgr.GetShortDescriptoin(), _ntfMgr.GetIcon(), _ntfMgr.GetID()));
                }
            }
        }

        public void ChangeServiceCheckBoxAction(CheckBox checkBox, ListBox contactListBox)
        {
            var service = checkBox.DataContext as InstantMessaginService;
            if (service == null)
                return;
            string error = SetServiceChecked(service, checkBox.IsChecked == true);
            checkBox.IsChecked = service.IsChecked;
            contactListBox.Items.Refresh();
            if (!string.IsNullOrEmpty(error))
                FlatMessageWindows.DisplayErrorMessage(_owner, error);
        }

        /// <summary>
        /// Checking a provider the host allows signs it in and reads its contacts once (four
        /// strings each: profile, nickname, name, id); unchecking hides them. Returns the warning
        /// to show, if any.
        /// </summary>
        internal string SetServiceChecked(InstantMessaginService service, bool isChecked)
        {
            string error = null;
            service.IsChecked = isChecked && _callback.OnPaneCheckNotificationRestrictions(service.ID) && SignIn(service);
            if (service.IsChecked && !service.HasGetContacts)
            {
                service.HasGetContacts = true;
                var contacts = _ntfMgr.SelectProviderByName(service.Name) ? _ntfMgr.GetContactList() : null;
                for (int i = 0; contacts != null && i + 3 < contacts.Count; i += 4)
                    Contacts.Add(new IMFriend(contacts[i], contacts[i + 1], contacts[i + 2], contacts[i + 3], service.Name, service.Icon));
                Contacts = new WpfContacts(Contacts.OrderBy(c => c.Name));
                Notify("Contacts");
            }
            bool hasContacts = false;
            foreach (var contact in Contacts.Where(c => c.ServiceName == service.Name))
            {
                contact.IsVisible = service.IsChecked;
                hasContacts = true;
            }
            if (service.IsChecked && !hasContacts)
            {
                service.IsChecked = false;
                error = string.Format(CloudStoragePicker.Properties.Resources.ERROR_NO_CONTACTS, service.ShortDescription);
            }
            UpdateShareState();
            return error;
        }

        private bool SignIn(InstantMessaginService service)
        {
            if (!_ntfMgr.IMIsAccountValid(service.ID))
                return false;
            if (_ntfMgr.IMIsAuthorized(service.ID) || _ntfMgr.IMLogin(service.ID))
            {
                _callback.OnPaneUpdateRibbonIMStates();
                return true;
            }
            return false;
        }

        public void ChangeContactCheckBoxAction()
        {
            UpdateShareState();
        }

        /// <summary>
        /// The space key toggles the contact that has the keyboard focus in the list.
        /// </summary>
        public void SpaceKeyDownAction()
        {
            var item = System.Windows.Input.Keyboard.FocusedElement as System.Windows.FrameworkElement;
            var contact = item == null ? null : item.DataContext as IMFriend;
            if (contact != null)
                contact.Selected = !contact.Selected;
            UpdateShareState();
        }

        private void UpdateShareState()
        {
            IsEnableShare = IMServices.Any(s => s.IsChecked) && Contacts.Any(c => c.IsVisible && c.Selected);
        }

        public void ClickShareButtonAction()
        {
            string error = Share();
            if (error == null)
                ClickBackButtonAction();
            else if (error.Length > 0)
                FlatMessageWindows.DisplayErrorMessage(_owner, error);
        }

        /// <summary>
        /// Sends the message to the chosen contacts of each checked provider, one call per
        /// sending profile; null when all went, else the warning to show (empty when the host's
        /// manager showed its own). The host stays locked meanwhile.
        /// </summary>
        internal string Share()
        {
            var services = IMServices.Where(s => s.IsChecked).ToList();
            if (services.Count == 0)
                return CloudStoragePicker.Properties.Resources.WARNING_NO_IM_SERVICE_SELECTED;
            if (!Contacts.Any(c => c.IsVisible && c.Selected))
                return CloudStoragePicker.Properties.Resources.WARNING_NO_IM_CONTACTLIST_SELECTED;
            if (string.IsNullOrEmpty(Message))
                return CloudStoragePicker.Properties.Resources.WARNING_NO_IM_SERVICE_MESSAGE;
            LockQuavoTor(true);
            try
            {
                if (!_ntfMgr.PrepareShareInfo(Message, _shareFilePath))
                    return string.Empty;
                bool shared = true;
                foreach (var service in services)
                {
                    foreach (var profile in Contacts.Where(c => c.ServiceName == service.Name && c.Selected).GroupBy(c => c.Profile))
                        shared &= _ntfMgr.IMShare(service.ID, profile.Key, profile.Select(c => c.ID).ToList());
                }
                if (!shared)
                {
                    _ntfMgr.SetupShareErrorInfo();
                    return string.Empty;
                }
                _ntfMgr.ShareSucess();
                PickerRegeditOperationForWPF.SetWpfDefaultShareService(DefaultServicesValue, string.Join("|", services.Select(s => s.Name)));
                return null;
            }
            finally
            {
                LockQuavoTor(false);
            }
        }
    }
}
