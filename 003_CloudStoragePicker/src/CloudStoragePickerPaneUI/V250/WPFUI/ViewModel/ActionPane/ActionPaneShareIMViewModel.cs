using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CloudStoragePicker;
using CloudStoragePickerPaneUI.V250.WPFUI.Commands.ActionPane;
using IMFriend = CloudStoragePicker.V240.WPFUI.Model.IMFriend;
using InstantMessaginService = CloudStoragePicker.V240.WPFUI.Model.InstantMessaginService;
using WpfContacts = CloudStoragePicker.V240.WPFUI.Model.WpfContacts;
using WpfIMServices = CloudStoragePicker.V240.WPFUI.Model.WpfIMServices;
using Texts = CloudStoragePicker.Properties.Resources;

namespace CloudStoragePickerPaneUI.V250.WPFUI.ViewModel.ActionPane
{
    /// <summary>
    /// The action pane's share-to-IM page, over the host's notification manager: the IM
    /// providers no policy turned off; checking one signs it in (when the host allows it) and
    /// shows its contacts; Share sends the message and the file the host prepared to the chosen
    /// contacts, one call per provider and sending profile, and keeps the providers as the
    /// default for the next time.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    internal class ActionPaneShareIMViewModel : ActionPaneShareViewModelBase
    {
        internal const string DefaultServicesValue = "DefaultIMShareService";

        private readonly string _shareFilePath;
        private ActionPaneShareIMViewCommandModel _viewModelCommands;
        private string _message = Texts.SHARE_DEFAULT_MESSAGE;
        private bool _isEnableShare;

        public ActionPaneShareIMViewModel(IntPtr owner, IActionPaneCallback callback, Action<bool> adjustPaneCursor, bool isAnimation, IWpfNotificationManager ntfMgr, string shareFilePath)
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
            set
            {
                _message = value;
                Notify("Message");
            }
        }

        public bool IsEnableShare
        {
            get { return _isEnableShare; }
            private set
            {
                _isEnableShare = value;
                Notify("IsEnableShare");
            }
        }

        /// <summary>
        /// Lists the host's IM providers that no policy turned off and checks again the ones shared
        /// to last time.
        /// </summary>
        public void InitIMServiceSource()
        {
            IMServices.Clear();
            if (_ntfMgr == null || !_ntfMgr.CatchIMProviders() || !_ntfMgr.EnumProvidersReset())
                return;
            while (_ntfMgr.EnumProvider())
                if (!PickerRegeditOperationForWPF.IsNotificationProviderDisable(_ntfMgr.GetName()))
                    IMServices.Add(new InstantMessaginService(_ntfMgr.GetName(), _ntfMgr.GetShortDescriptoin(), _ntfMgr.GetIcon(), _ntfMgr.GetID()));
            string defaults = PickerRegeditOperationForWPF.GetWpfDefaultShareService(DefaultServicesValue) ?? string.Empty;
            foreach (var service in IMServices.Where(s => defaults.Split('|').Contains(s.Name)).ToList())
                CheckService(service, true);
        }

        public void ChangeServiceCheckBoxAction(CheckBox checkBox, ListBox contactListBox)
        {
            var service = checkBox.DataContext as InstantMessaginService;
            if (service == null)
                return;
            string warning = CheckService(service, checkBox.IsChecked == true);
            checkBox.IsChecked = service.IsChecked;
            contactListBox.Items.Refresh();
            if (warning != null)
                FlatMessageWindows.DisplayErrorMessage(_owner, warning);
        }

        /// <summary>
        /// Checks or unchecks a provider; a provider that can't be signed in, or has no contacts,
        /// stays unchecked (with the warning to show for the latter).
        /// </summary>
        internal string CheckService(InstantMessaginService service, bool check)
        {
            service.IsChecked = check && _callback.OnPaneCheckNotificationRestrictions(service.ID) && _ntfMgr.IMIsAccountValid(service.ID)
                && (_ntfMgr.IMIsAuthorized(service.ID) || _ntfMgr.IMLogin(service.ID));
            if (service.IsChecked)
                _callback.OnPaneUpdateRibbonIMStates();
            if (service.IsChecked && !service.HasGetContacts)
            {
                service.HasGetContacts = true;
                var list = _ntfMgr.SelectProviderByName(service.Name) ? _ntfMgr.GetContactList() : null;
                // The host lists each contact as four strings: profile, nickname, name, id.
                var found = Enumerable.Range(0, list == null ? 0 : list.Count / 4)
                    .Select(i => new IMFriend(list[4 * i], list[4 * i + 1], list[4 * i + 2], list[4 * i + 3], service.Name, service.Icon));
                Contacts = new WpfContacts(Contacts.Concat(found).OrderBy(contact => contact.Name));
                Notify("Contacts");
            }
            var ofService = Contacts.Where(contact => contact.ServiceName == service.Name).ToList();
            ofService.ForEach(contact => contact.IsVisible = service.IsChecked);
            string warning = null;
            if (service.IsChecked && ofService.Count == 0)
            {
                service.IsChecked = false;
                warning = string.Format(Texts.ERROR_NO_CONTACTS, service.ShortDescription);
            }
            ChangeContactCheckBoxAction();
            return warning;
        }

        public void ChangeContactCheckBoxAction()
        {
            IsEnableShare = IMServices.Any(service => service.IsChecked) && Contacts.Any(contact => contact.IsVisible && contact.Selected);
        }

        /// <summary>
        /// Space toggles the contact whose row has the keyboard focus.
        /// </summary>
        public void SpaceKeyDownAction()
        {
            var row = Keyboard.FocusedElement as FrameworkElement;
            var contact = row == null ? null : row.DataContext as IMFriend;
            if (contact != null)
                contact.Selected = !contact.Selected;
            ChangeContactCheckBoxAction();
        }

        public void ClickShareButtonAction()
        {
            string warning = Share();
            if (warning == null)
                ClickBackButtonAction();
            else if (warning.Length > 0)
                FlatMessageWindows.DisplayErrorMessage(_owner, warning);
        }

        /// <summary>
        /// Null when the message went to every chosen contact; otherwise the warning to show
        /// (empty when the host's manager shows its own). The host stays locked meanwhile.
        /// </summary>
        internal string Share()
        {
            var services = IMServices.Where(service => service.IsChecked).ToList();
            var chosen = Contacts.Where(contact => contact.IsVisible && contact.Selected).ToList();
            if (services.Count == 0)
                return Texts.WARNING_NO_IM_SERVICE_SELECTED;
            if (chosen.Count == 0)
                return Texts.WARNING_NO_IM_CONTACTLIST_SELECTED;
            if (string.IsNullOrEmpty(Message))
                return Texts.WARNING_NO_IM_SERVICE_MESSAGE;
            LockQuavoTor(true);
            try
            {
                if (!_ntfMgr.PrepareShareInfo(Message, _shareFilePath))
                    return string.Empty;
                bool sent = true;
                foreach (var service in services)
                    foreach (var profile in chosen.Where(contact => contact.ServiceName == service.Name).GroupBy(contact => contact.Profile))
                        sent = _ntfMgr.IMShare(service.ID, profile.Key, profile.Select(contact => contact.ID).ToList()) && sent;
                if (!sent)
                {
                    _ntfMgr.SetupShareErrorInfo();
                    return string.Empty;
                }
                _ntfMgr.ShareSucess();
                PickerRegeditOperationForWPF.SetWpfDefaultShareService(DefaultServicesValue, string.Join("|", services.Select(service => service.Name)));
                return null;
            }
            finally
            {
                LockQuavoTor(false);
            }
        }
    }
}
