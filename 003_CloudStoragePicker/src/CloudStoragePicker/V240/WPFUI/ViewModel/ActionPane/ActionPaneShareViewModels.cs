using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Windows.Controls;
using CloudStoragePicker.V240.WPFUI.Commands.ActionPane;
using CloudStoragePicker.V240.WPFUI.Model;

namespace CloudStoragePicker.V240.WPFUI.ViewModel.ActionPane
{
    /// <summary>
    /// A share page: the host's file (the host names it when it opens the page) goes with a message
    /// to the providers the user checks, through the notification manager (the host's providers).
    /// A provider is signed in to when it is checked, and stays unchecked when that fails. After
    /// a share the manager reports the result to the host, and the page slides back.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    internal abstract class ActionPaneShareViewModel<TService> : ActionPaneViewModelBase where TService : WpfNotificationService
    {
        private readonly string _shareFilePath;
        private string _message = string.Empty;

        protected ActionPaneShareViewModel(IntPtr owner, IWpfCallback callback, Action<bool> adjustPaneCursor, bool isAnimation,
            IWpfNotificationManager ntfMgr, Action<bool, EventHandler, bool> slideAnimation, string shareFilePath, bool socialMedia)
            : base(owner, callback, adjustPaneCursor, isAnimation, ntfMgr, slideAnimation)
        {
            _shareFilePath = shareFilePath;
            Services = new ObservableCollection<TService>();
            _ntfMgr.PrepareShareFile(shareFilePath);
            if (socialMedia ? _ntfMgr.CatchSocialMediaProviders() : _ntfMgr.CatchIMProviders())
            {
                _ntfMgr.EnumProvidersReset();
                while (_ntfMgr.EnumProvider())
                    Services.Add(CreateService());
            }
        }

        public ObservableCollection<TService> Services { get; private set; }

        public string Message
        {
            get { return _message; }
            set
            {
                _message = value ?? string.Empty;
                Notify("Message");
            }
        }

        /// <summary>
        /// The longest message the checked providers take (0: no limit known).
        /// </summary>
        public int MaximumMessageLength
        {
            get
            {
                var lengths = Checked.Where(service => _ntfMgr.SelectProviderByName(service.Name)).Select(service => _ntfMgr.GetMaximummessageLength()).Where(length => length > 0);
                return lengths.Any() ? lengths.Min() : 0;
            }
        }

        public bool IsEnableShare
        {
            get { return Checked.Any() && CanShare(); }
        }

        protected IEnumerable<TService> Checked
        {
            get { return Services.Where(service => service.IsChecked); }
        }

        /// <summary>
        /// The provider the manager is enumerating, as the page lists it.
        /// </summary>
        protected abstract TService CreateService();

        protected virtual bool CanShare()
        {
            return true;
        }

        /// <summary>
        /// Shares with the selected provider (the manager's); false when it failed.
        /// </summary>
        protected abstract bool ShareWith(TService service);

        /// <summary>
        /// A checked provider is selected and signed in to; false (and unchecked) when that fails.
        /// </summary>
        protected bool SignIn(TService service)
        {
            if (_ntfMgr.SelectProviderByName(service.Name) && (_ntfMgr.IsAuthorized() || _ntfMgr.Authorize()))
                return true;
            service.IsChecked = false;
            return false;
        }

        protected void ServicesChanged()
        {
            Notify("IsEnableShare");
            Notify("MaximumMessageLength");
        }

        public void ClickShareButtonAction()
        {
            if (!IsEnableShare)
                return;
            LockQuavoTor(true);
            bool shared = true;
            try
            {
                foreach (var service in Checked.ToList())
                {
                    shared &= _ntfMgr.SelectProviderByName(service.Name)
                        && _ntfMgr.PrepareShareInfo(_message, _shareFilePath)
                        && ShareWith(service);
                }
            }
            finally
            {
                LockQuavoTor(false);
            }
            if (shared)
                _ntfMgr.ShareSucess();
            else
                _ntfMgr.SetupShareErrorInfo();
            ClickBackButtonAction();
        }
    }

    /// <summary>
    /// Share to instant messaging: checking a provider lists its contacts; the file goes to the
    /// checked contacts of each checked provider.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    internal class ActionPaneShareIMViewModel : ActionPaneShareViewModel<InstantMessaginService>, IActionPaneShareIMActions
    {
        public ActionPaneShareIMViewModel(IntPtr owner, IWpfCallback callback, Action<bool> adjustPaneCursor, bool isAnimation,
            IWpfNotificationManager ntfMgr, Action<bool, EventHandler, bool> slideAnimation, string shareFilePath)
            : base(owner, callback, adjustPaneCursor, isAnimation, ntfMgr, slideAnimation, shareFilePath, false)
        {
            Contacts = new WpfContacts();
            ViewModelCommands = new ActionPaneShareIMViewCommandModel(this);
        }

        public ActionPaneShareIMViewCommandModel ViewModelCommands { get; private set; }

        public WpfContacts Contacts { get; private set; }

        protected override InstantMessaginService CreateService()
        {
            return new InstantMessaginService(_ntfMgr.GetName(), _ntfMgr.GetShortDescriptoin(), _ntfMgr.GetIcon(), _ntfMgr.GetID());
        }

        protected override bool CanShare()
        {
            return Checked.All(service => Contacts.Any(friend => friend.Selected && friend.ServiceName == service.Name));
        }

        protected override bool ShareWith(InstantMessaginService service)
        {
            return _ntfMgr.SelectContactListAndShare(Contacts.Where(friend => friend.Selected && friend.ServiceName == service.Name).Select(friend => friend.ID).ToList());
        }

        /// <summary>
        /// Lists the checked provider's contacts (after signing in), or takes an unchecked
        /// provider's contacts off the list.
        /// </summary>
        public void ToggleService(InstantMessaginService service)
        {
            foreach (var friend in Contacts.Where(friend => friend.ServiceName == service.Name).ToList())
                Contacts.Remove(friend);
            if (service.IsChecked && SignIn(service))
            {
                foreach (string contact in _ntfMgr.GetContactList())
                    Contacts.Add(new IMFriend(contact, contact, contact, contact, service.Name, service.Icon));
                service.HasGetContacts = true;
            }
            ServicesChanged();
        }

        public void ChangeServiceCheckBoxAction(CheckBox checkBox, ListBox contactListBox)
        {
            ContactListBox = contactListBox;
            var service = checkBox.DataContext as InstantMessaginService;
            if (service != null)
                ToggleService(service);
        }

        public void ChangeContactCheckBoxAction()
        {
            ServicesChanged();
        }

        /// <summary>
        /// Space checks or unchecks the contact with the focus (the list's selected one).
        /// </summary>
        public void SpaceKeyDownAction()
        {
            var friend = ContactListBox == null ? null : ContactListBox.SelectedItem as IMFriend;
            if (friend != null)
                friend.Selected = !friend.Selected;
            ServicesChanged();
        }

        public ListBox ContactListBox { get; set; }
    }

    /// <summary>
    /// Share to social media: a provider with groups shares to the group chosen in its drop-down,
    /// the others to the user's own feed.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    internal class ActionPaneShareSMViewModel : ActionPaneShareViewModel<SocialMediaService>
    {
        public ActionPaneShareSMViewModel(IntPtr owner, IWpfCallback callback, Action<bool> adjustPaneCursor, bool isAnimation,
            IWpfNotificationManager ntfMgr, Action<bool, EventHandler, bool> slideAnimation, string shareFilePath)
            : base(owner, callback, adjustPaneCursor, isAnimation, ntfMgr, slideAnimation, shareFilePath, true)
        {
            ViewModelCommands = new ActionPaneShareSMViewCommandModel(this);
        }

        public ActionPaneShareSMViewCommandModel ViewModelCommands { get; private set; }

        protected override SocialMediaService CreateService()
        {
            return new SocialMediaService(_ntfMgr.GetName(), _ntfMgr.GetShortDescriptoin(), _ntfMgr.GetIcon(), _ntfMgr.HasGroup(), _ntfMgr.GetID());
        }

        protected override bool ShareWith(SocialMediaService service)
        {
            return string.IsNullOrEmpty(service.SelectedGroupID) ? _ntfMgr.Share() : _ntfMgr.SelectGroupAndShare(service.SelectedGroupID);
        }

        /// <summary>
        /// Signs in to a checked provider and lists its groups.
        /// </summary>
        public void ToggleService(SocialMediaService service)
        {
            if (service.IsChecked && SignIn(service) && service.HasOptions)
                service.Groups = _ntfMgr.GetGroupList().Select(group => new SMGroup(group, group)).ToList();
            ServicesChanged();
        }

        public void ChangeServiceCheckBoxAction(CheckBox checkBox)
        {
            var service = checkBox.DataContext as SocialMediaService;
            if (service != null)
                ToggleService(service);
        }

        public void ClickComboBoxExecuteAction(ComboBox comboBox)
        {
            var service = comboBox.DataContext as SocialMediaService;
            var group = comboBox.SelectedItem as SMGroup;
            if (service != null)
                service.SelectedGroupID = group == null ? null : group.ID;
        }
    }
}
