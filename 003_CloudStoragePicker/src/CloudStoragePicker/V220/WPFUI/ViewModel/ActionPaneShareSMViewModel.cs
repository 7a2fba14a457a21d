using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using CloudStoragePicker.Properties;
using CloudStoragePicker.V220.WPFUI.Commands;
using CloudStoragePicker.V220.WPFUI.Model;
using SocialMediaService = CloudStoragePicker.V215.WPFUI.Model.SocialMediaService;
using SMGroup = CloudStoragePicker.V215.WPFUI.Model.SMGroup;
using CloudStoragePickerPaneUI;

namespace CloudStoragePicker.V220.WPFUI.ViewModel
{
    /// <summary>
    /// The action pane's share-to-social-media page: the host's social media providers (less the
    /// ones the policy disables), the user checks services, picks a group where a service has
    /// groups, and shares the message and file through each checked service. It needs of the host only
    /// what V215's and V220's callbacks and notification managers give alike, so V215's action pane
    /// opens this page too, through its own notification manager.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    internal class ActionPaneShareSMViewModel : ActionPaneViewModelCore<IActionPaneCallback, V215.WPFUI.IWpfNotificationManager>
    {
        private readonly Action<bool, EventHandler, bool> _slideAnimation;
        private readonly string _shareFilePath;
        private ActionPaneShareSMViewCommandModel _viewModelCommands;
        private string _message = Resources.SHARE_DEFAULT_MESSAGE;

        public ActionPaneShareSMViewModel(IntPtr owner, IActionPaneCallback callback, Action<bool> adjustPaneCursor, bool isAnimation, V215.WPFUI.IWpfNotificationManager ntfMgr, Action<bool, EventHandler, bool> slideAnimation, string shareFilePath)
            : base(owner, callback, adjustPaneCursor, isAnimation, ntfMgr, true)
        {
            _slideAnimation = slideAnimation;
            _shareFilePath = shareFilePath;
            SMServices = new ObservableCollection<SocialMediaService>();
            _slideAnimation(isAnimation, null, true);
        }

        public ActionPaneShareSMViewCommandModel ViewModelCommands
        {
            get
            {
                if (_viewModelCommands == null)
                    _viewModelCommands = new ActionPaneShareSMViewCommandModel(this);
                return _viewModelCommands;
            }
        }

        public ObservableCollection<SocialMediaService> SMServices { get; private set; }

        public string Message
        {
            get { return _message; }
            set
            {
                if (_message != value)
                {
                    _message = value;
                    Notify("Message");
                }
            }
        }

        /// <summary>
        /// Lists the host's social media providers by name.
        /// </summary>
        public void InitSMServiceSource()
        {
            SMServices.Clear();
            if (!_ntfMgr.CatchSocialMediaProviders())
                return;
            _ntfMgr.PrepareShareFile(_shareFilePath);
            var services = new List<SocialMediaService>();
            _ntfMgr.EnumProvidersReset();
            while (_ntfMgr.EnumProvider())
                services.Add(new SocialMediaService(_ntfMgr.GetName(), _ntfMgr.GetShortDescriptoin(), _ntfMgr.GetIcon(), _ntfMgr.HasGroup(), _ntfMgr.GetID()));
            foreach (var service in services.OrderBy(s => s.Name))
            {
                if (!PickerRegeditOperationForWPF.IsNotificationProviderDisable(service.Name))
                    SMServices.Add(service);
            }
        }

        /// <summary>
        /// A checked service is signed in (and its groups listed); one that the host restricts or
        /// that does not sign in is unchecked again.
        /// </summary>
        public void ChangeServiceCheckBoxAction(CheckBox checkBox)
        {
            var service = checkBox.DataContext as SocialMediaService;
            if (service == null || !checkBox.IsChecked.GetValueOrDefault())
                return;
            if (!_callback.OnPaneCheckNotificationRestrictions(service.ID)
                || !_ntfMgr.SelectProviderByName(service.Name)
                || (!_ntfMgr.IsAuthorized() && !_ntfMgr.Authorize()))
            {
                service.IsChecked = false;
                checkBox.IsChecked = false;
                return;
            }
            _callback.OnPaneUpdateRibbonSMStates();
            if (service.HasOptions && service.Groups == null)
            {
                // The provider lists its groups as name, id pairs.
                var list = _ntfMgr.GetGroupList() ?? new List<string>();
                var groups = new List<SMGroup>();
                for (int i = 0; i + 1 < list.Count; i += 2)
                    groups.Add(new SMGroup(list[i], list[i + 1]));
                service.Groups = groups;
            }
        }

        public void ClickComboBoxExecuteAction(ComboBox comboBox)
        {
            var service = comboBox.DataContext as SocialMediaService;
            var group = comboBox.SelectedItem as SMGroup;
            if (service != null)
                service.SelectedGroupID = group == null ? null : group.ID;
        }

        /// <summary>
        /// Shares through every checked service, then goes back to the root page.
        /// </summary>
        public void ClickShareButtonAction()
        {
            var checkedServices = SMServices.Where(s => s.IsChecked).ToList();
            LockQuavoTor(true);
            try
            {
                foreach (var service in checkedServices)
                {
                    if (!_ntfMgr.SelectProviderByName(service.Name) || !_ntfMgr.PrepareShareInfo(Message, _shareFilePath))
                    {
                        _ntfMgr.SetupShareErrorInfo();
                        continue;
                    }
                    bool shared = service.HasOptions && !string.IsNullOrEmpty(service.SelectedGroupID)
                        ? _ntfMgr.SelectGroupAndShare(service.SelectedGroupID)
                        : _ntfMgr.Share();
                    if (shared)
                        _ntfMgr.ShareSucess();
                    else
                        _ntfMgr.SetupShareErrorInfo();
                }
            }
            finally
            {
                LockQuavoTor(false);
            }
            ClickBackButtonAction();
        }

        public override void ClickBackButtonAction()
        {
            _slideAnimation(IsAnimated, (sender, e) => base.ClickBackButtonAction(), false);
        }
    }
}
