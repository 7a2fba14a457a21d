/*
 * View model for a WPF action pane that shares a file and a message with contacts of instant
 * messaging services, with all provider work going through the notification manager `_ntfMgr` from
 * the base class. InitIMServiceSource fills the list of services and then re-checks the services
 * saved as defaults. Checking a service authorizes it and loads its contacts into `Contacts`. The
 * share button runs checks, prepares the share, sends to the selected contacts of each checked
 * service, and then saves the checked services as the new default. Work runs as tasks through the
 * base `_executor`, and each task finishes through a TaskCompletionSource.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using CloudStoragePicker.V225.WPFUI.Commands;
using CloudStoragePicker.V225.WPFUI.Model;
using WpfPickerUI = CloudStoragePicker.V225.WPFUI;
using System.Reflection;
using CloudStorageService;
using IMFriend = CloudStoragePicker.V240.WPFUI.Model.IMFriend;
using InstantMessaginService = CloudStoragePicker.V240.WPFUI.Model.InstantMessaginService;
using WpfContacts = CloudStoragePicker.V240.WPFUI.Model.WpfContacts;
using WpfIMServices = CloudStoragePicker.V240.WPFUI.Model.WpfIMServices;
using ActionPaneShareIMViewCommandModel = CloudStoragePicker.V240.WPFUI.Commands.ActionPane.ActionPaneShareIMViewCommandModel;

namespace CloudStoragePicker.V225.WPFUI.ViewModel
{
    [Obfuscation(Exclude = true, ApplyToMembers = true) ]
    internal class ActionPaneShareIMViewModel : ActionPaneViewModelBase, IActionPaneShareIMActions
    {
        /// <summary>
        /// Registry key under which the checked service names are stored joined by '|', written by
        /// SaveDefaultShareService and read by CheckDefaultShareService.
        /// </summary>
        private const string WzDefaultIMServiceKey = "DefaultIMShareService";
        /// <summary>
        /// Starting limit for a share message; a message longer than MaximumMessageLength is
        /// rejected at share time.
        /// </summary>
        private const int DefaultMaxMessageLength = 140;

        private WpfContacts _contacts;
        private WpfIMServices _imservices;
        private ActionPaneShareIMViewCommandModel _viewModelCommands;
        /// <summary>
        /// Slide animation runner: animate flag, completion handler, and a direction flag that is
        /// true when the pane opens and false when it leaves.
        /// </summary>
        private Action<bool, EventHandler, bool> _slideAnimation;

        private bool _isEnableShare;
        private bool _zipPaneSelectedOneFile;
        private string _shareFilePath;
        private int _maximumMessageLength = DefaultMaxMessageLength;
        private string _message = Properties.Resources.SHARE_DEFAULT_MESSAGE;

        public ActionPaneShareIMViewModel(IntPtr owner, IWpfCallback callback, Action<bool> adjustPaneCursor, bool isAnimation, 
                                                IWpfNotificationManager ntfMgr, Action<bool, EventHandler, bool> slideAnimation, bool zipPaneSelectedOneFile, string shareFilePath)
            : base(owner, callback, adjustPaneCursor, isAnimation, ntfMgr)
        {
            _slideAnimation = slideAnimation;
            _zipPaneSelectedOneFile = zipPaneSelectedOneFile;
            _shareFilePath = shareFilePath;
            // Opens the pane with the slide animation and no completion handler.
            _slideAnimation(isAnimation, null, true);
            Contacts = new WpfContacts();
        }

        public void InitIMServiceSource()
        {
            // Preparing the share file comes before provider enumeration so that providers are
            // listed after the file is known.
            _ntfMgr.PrepareShareFile(_shareFilePath);
            IMServices = new WpfIMServices();
            Dictionary<string, InstantMessaginService> dict = new Dictionary<string, InstantMessaginService>();
            // Reset must come first: EnumProvider then moves to the next provider, and the Get
            // calls read the provider it is on.
            _ntfMgr.EnumProvidersReset();
            while (_ntfMgr.EnumProvider())
            {
                // Keyed by provider name, so two providers with the same name would make Add
                // throw.
                dict.Add(_ntfMgr.GetName(), new InstantMessaginService(_ntfMgr.GetName(),
                    _ntfMgr.GetShortDescriptoin(), _ntfMgr.GetIcon(), _ntfMgr.GetID()));
            }
            // Sorting by name gives an alphabetical service list; providers disabled in the
            // registry are left out.
            foreach(var i in dict.OrderBy(o => o.Key))
            {
                if (!PickerRegeditOperationForWPF.IsNotificationProviderDisable(i.Value.Name))
                {
                    IMServices.Add(i.Value);
                }
            }
            // Must run after IMServices is filled, since it walks IMServices by index; it also
            // uses ContactListBox, so that must be set first.
            CheckDefaultShareServiceAction();
        }

        public ListBox ContactListBox { get; set; }

        /// <summary>
        /// Index of the service row whose check box last changed, set in DoChangeServiceCheckBox.
        /// </summary>
        public int ListBoxItemIndex { get; private set; }

        [Obfuscation(Exclude = true) ]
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

        [Obfuscation(Exclude = true) ]
        public bool ZipPaneSelectedOneFile
        {
            get { return _zipPaneSelectedOneFile; }
            set
            {
                if (_zipPaneSelectedOneFile != value)
                {
                    _zipPaneSelectedOneFile = value;
                    Notify("ZipPaneSelectedOneFile");
                }
            }
        }

        [Obfuscation(Exclude = true) ]
        public WpfContacts Contacts
        {
            get { return _contacts; }
            set
            {
                if (_contacts != value)
                {
                    _contacts = value;
                    Notify("Contacts");
                }
            }
        }

        [Obfuscation(Exclude = true) ]
        public WpfIMServices IMServices
        {
            get { return _imservices; }
            set
            {
                if (_imservices != value)
                {
                    _imservices = value;
                    Notify("IMServices");
                }
            }
        }

        [Obfuscation(Exclude = true) ]
        public int MaximumMessageLength
        {
            get { return _maximumMessageLength; }
            set
            {
                if(_maximumMessageLength != value)
                {
                    _maximumMessageLength = value;
                    Notify("MaximumMessageLength");
                }
            }
        }

        [Obfuscation(Exclude = true) ]
        public ActionPaneShareIMViewCommandModel ViewModelCommands
        {
            get
            {
                // Built on first access and then reused for the life of the view model.
                if (_viewModelCommands == null)
                {
                    _viewModelCommands = new ActionPaneShareIMViewCommandModel(this);
                }
                return _viewModelCommands;
            }
        }

        [Obfuscation(Exclude = true) ]
        public bool IsEnableShare
        {
            get { return _isEnableShare; }
            set
            {
                if (_isEnableShare != value)
                {
                    _isEnableShare = value;
                    Notify("IsEnableShare");
                }
            }
        }

        [Obfuscation(Exclude = true) ]
        public bool ExistShareFilePath
        {
            // True for any non-null path, including an empty string.
            get { return _shareFilePath != null; }
        }

        public void ChangeContactCheckBoxAction()
        {
            UpdateShareButtonEnableState();
        }

        /// <summary>
        /// Space key handler: it toggles the focused contact, or, when no contact is selected
        /// (focus on the filter), selects the first contact and marks it Selected.
        /// </summary>
        public void SpaceKeyDownAction()
        {
            //Get the IMFriend of ListBoxItem under current focus
            IMFriend imFriend = ContactListBox.SelectedItem as IMFriend;
            if (imFriend != null)
            {
                imFriend.Selected = !imFriend.Selected;
            }
            //If current focus is on contact filter
            else
            {
                DependencyObject listBoxItem = ContactListBox.ItemContainerGenerator.ContainerFromIndex(0);
                // No container exists yet for the first item, for example when the list is empty,
                // so nothing changes and the button state is not updated.
                if (listBoxItem == null) return;

                imFriend = ContactListBox.ItemContainerGenerator.ItemFromContainer(listBoxItem) as IMFriend;

                if (imFriend != null)
                {
                    //Change the ListBox current focus item and selected this item
                    ContactListBox.SelectedItem = imFriend;
                    imFriend.Selected = true;
                }
            }
            UpdateShareButtonEnableState();
        }

        /// <summary>
        /// The restriction check runs first with the service ID; if it fails, the check box is
        /// cleared directly and no task is started.
        /// </summary>
        public void ChangeServiceCheckBoxAction(CheckBox checkBox, ListBox contactListBox)
        {
            InstantMessaginService instantMessaginService = checkBox.DataContext as InstantMessaginService;
            if (_callback.OnPaneCheckNotificationRestrictions(instantMessaginService.ID))
            {
                _executor(() => ChangeServiceCheckBoxTask(checkBox, contactListBox), RetryStrategy.Create(false, 3, 500));
            }
            else
            {
                checkBox.IsChecked = false;
            }
        }

        private Task ChangeServiceCheckBoxTask(CheckBox checkBox, ListBox concactListBox)
        {
            return Task.Factory.StartNewTCS(tcs => 
            {
                DoChangeServiceCheckBox(checkBox, concactListBox, tcs);
            });
        }

        private void DoChangeServiceCheckBox(CheckBox checkBox, ListBox concactListBox, TaskCompletionSource<VoidTaskResult> tcs)
        {
            // A null IsChecked counts as unchecked.
            bool isChecked = checkBox.IsChecked.GetValueOrDefault();
            InstantMessaginService instantMessageService = checkBox.DataContext as InstantMessaginService;
            ListBoxItem item = VisualTreeHelperUtils.FindAncestor<ListBoxItem>(checkBox);
            ListBox ib = VisualTreeHelperUtils.FindAncestor<ListBox>(item);
            int index = ib.ItemContainerGenerator.IndexFromContainer(item);
            // The row index is found by walking up from the check box to its ListBoxItem and then
            // to the owning ListBox.
            ListBoxItemIndex = index;

            // Contacts already loaded: toggling the service only shows or hides its contacts and
            // does not fetch them again.
            if (instantMessageService.HasGetContacts)
            {
                int count = 0;
                for(int i = 0; i < Contacts.Count; i++)
                {
                    if(Contacts[i].ServiceName == instantMessageService.Name)
                    {
                        count++;
                        Contacts[i].IsVisible = isChecked;
                    }
                }
                // Checking a service whose earlier load gave no contacts reports the error and
                // clears the service again.
                if (isChecked && count == 0)
                {
                    NoContactsUnCheckService(instantMessageService);
                }
                UpdateShareButtonEnableState();
                tcs.TrySetResult();
            }
            else
            {
                if (isChecked)
                {
                    // If the provider cannot be selected, the service is unchecked and the task
                    // ends at once without authorizing.
                    if (!_ntfMgr.SelectProviderByName(instantMessageService.Name))
                    {
                        instantMessageService.IsChecked = false;
                        tcs.TrySetResult();
                        return;
                    }
                    
                    // Authorization runs on the current synchronization context. Only on a true
                    // result are the ribbon states updated and contacts fetched. On a false or
                    // failed result the service is unchecked and the authorize task's outcome is
                    // passed to tcs.
                    NtfMgrAuthorizeTask(instantMessageService).ContinueWith(task =>
                    {
                        if(task.Status == TaskStatus.RanToCompletion && task.Result)
                        {
                            _callback.OnPaneUpdateRibbonIMStates();
                            NtfMgrGetContactListTask(instantMessageService).
                              ContinueWithTCSInContext(tcs, friendStr =>
                              {
                                  // A null list means the contact fetch reported failure; the
                                  // service stays checked but no contacts are added.
                                  if (friendStr != null)
                                  {
                                      AddContactList(friendStr, concactListBox, instantMessageService);
                                  }
                                  tcs.TrySetResult();
                              });
                        }
                        else
                        {
                            instantMessageService.IsChecked = false;
                            task.TransferToTCS(tcs);
                        }
                    }, CancellationToken.None, TaskContinuationOptions.None, TaskScheduler.FromCurrentSynchronizationContext());
                }
                else
                {
                    tcs.TrySetResult();
                }
            }
        }

        /// <summary>
        /// Marks the service as loaded even when it has no contacts, so later toggles skip fetching
        /// (see DoChangeServiceCheckBox).
        /// </summary>
        private void AddContactList(List<string> friendStr, ListBox concactListBox, InstantMessaginService instantMessageService)
        {
            instantMessageService.HasGetContacts = true;
            if(friendStr.Count == 0)
            {
                NoContactsUnCheckService(instantMessageService);
            }
            else
            {
                // Add the new add contacts to the contact list 
                //must follow the sequence: Name, Profile, ID, Description
                for (int i =0; i < friendStr.Count; i+=4)
                {
                    this.Contacts.Add(new IMFriend(friendStr[i], friendStr[i + 1], friendStr[i + 2], friendStr[i + 3],
                        instantMessageService.Name, instantMessageService.Icon));
                }

                // Replacing Contacts with a new sorted collection raises the Contacts change
                // notice, so bound views rebind to the name-ordered list.
                Contacts = new WpfContacts(Contacts.OrderBy(x => x.Name));

                // Forces layout so that item containers exist for the new contacts before anything
                // looks them up.
                concactListBox.UpdateLayout();

                UpdateShareButtonEnableState();
            }
        }

        private void NoContactsUnCheckService(InstantMessaginService service)
        {
            DisplayErrorMessage(string.Format(Properties.Resources.ERROR_NO_CONTACTS, service.ShortDescription));
            service.IsChecked = false;
        }

        public override bool IsPageOnLockState()
        {
            // This pane always reports itself as locked.
            return true;
        }

        /// <summary>
        /// The slide-out animation runs first, and its completion handler navigates back and calls
        /// LockQuavoTor(false). The temp folder is deleted right away, without waiting for the
        /// animation.
        /// </summary>
        public override void ClickBackButtonAction()
        {
            if (this.NavigationService != null)
            {
                _slideAnimation(this.IsAnimated, (object sender, EventArgs e) =>
                    {
                        if (NavigationService.CanGoBack)
                        {
                            NavigationService.GoBack();
                        }
                        LockQuavoTor(false);
                    }, false);
            }
            
            DeleteTempFolder();
        }

        public void ClickShareButtonAction()
        {
            // The message is captured when the button is clicked and passed to the task.
            _executor(() =>
                    ClickShareButtonTask(Message)
                    , RetryStrategy.Create(false, 3, 500));
        }

        private Task ClickShareButtonTask(string message)
        {
            return Task.Factory.StartNewTCS(tcs =>
            {
                DoClickShareButton(message, tcs);
            });
        }

        /// <summary>
        /// Checks run in this order: a checked service, a selected contact of a checked service, a
        /// non-empty message, then length. Each failure shows its warning and ends the task without
        /// error. With the limit at 140, a 140-character message passes and a 141-character one is
        /// rejected.
        /// </summary>
        private void DoClickShareButton(string message, TaskCompletionSource<VoidTaskResult> tcs)
        {
            if (!HasSelectedService())
            {
                DisplayErrorMessage(Properties.Resources.WARNING_NO_IM_SERVICE_SELECTED);
                tcs.TrySetResult();
                return;
            }

            if (!HasSelectedContactList())
            {
                DisplayErrorMessage(Properties.Resources.WARNING_NO_IM_CONTACTLIST_SELECTED);
                tcs.TrySetResult();
                return;
            }

            if (message == null || message == string.Empty)
            {
                DisplayErrorMessage(Properties.Resources.WARNING_NO_IM_SERVICE_MESSAGE);
                tcs.TrySetResult();
                return;
            }

            if (message.Length > MaximumMessageLength)
            {
                DisplayErrorMessage(Properties.Resources.WARNING_TOOLONG_SHARE_MESSAGE);
                tcs.TrySetResult();
                return;
            }

            NtfMgrPrepareShareInfoTask(message, _shareFilePath)
                .ContinueWithTCSInContext(tcs, isPrepareSuccess => 
                {
                    // If preparing fails, or there is no navigation service, nothing is sent and
                    // the temp folder is still removed.
                    if (isPrepareSuccess && this.NavigationService != null)
                    {
                        // Maps each service to a profile-to-contact-ID map; a checked service
                        // joins only if SelectedFriends finds at least one selected contact for
                        // it.
                        Dictionary<InstantMessaginService, Dictionary<string, List<string>>> shareDict
                            = new Dictionary<InstantMessaginService, Dictionary<string, List<string>>>();
                        for (int i = 0; i < IMServices.Count; i++)
                        {
                            Dictionary<string, List<string>> contactsIDsDict = new Dictionary<string, List<string>>();
                            if (IMServices[i].IsChecked && SelectedFriends(IMServices[i], contactsIDsDict))
                            {
                                shareDict.Add(IMServices[i], contactsIDsDict);
                            }
                        }

                        NtfMgrSelectContactListAndShareTask(shareDict)
                            .ContinueWithTCSInContext(tcs, isShareSuccess =>
                            {
                                // The temp folder is removed whether sharing worked or not.
                                DeleteTempFolder();
                                if (isShareSuccess)
                                {
                                    _ntfMgr.ShareSucess();
                                    // Defaults are saved only after a successful share, and before
                                    // the pane slides away.
                                    SaveDefaultShareService();
                                    _slideAnimation(this.IsAnimated, (object sender, EventArgs e) =>
                                    {
                                        if (NavigationService.CanGoBack)
                                        {
                                            NavigationService.GoBack();
                                        }
                                        LockQuavoTor(false);
                                    }, false);
                                }
                                else
                                {
                                    _ntfMgr.SetupShareErrorInfo();
                                }
                                tcs.TrySetResult();
                            });
                    }
                    else
                    {
                        DeleteTempFolder();
                        tcs.TrySetResult();
                    }

                });
        }

        /// <summary>
        /// The whole folder tree from GetTempFolderPath is removed, and any exception is swallowed,
        /// so cleanup never fails the calling flow.
        /// </summary>
        private void DeleteTempFolder()
        {
            try
            {
                string path = _ntfMgr.GetTempFolderPath();
                if (path != String.Empty && Directory.Exists(path))
                {
                    Directory.Delete(_ntfMgr.GetTempFolderPath(), true);
                }
            }   
            catch
            { 
                //if delete failed, just ignore
            }
        }

        private void UpdateShareButtonEnableState()
        {
            // Share is enabled only when a service is checked and at least one selected contact
            // belongs to a checked service.
            this.IsEnableShare = HasSelectedService() && HasSelectedContactList();
        }

        private void SaveDefaultShareService()
        {
            // Each checked name is prefixed with '|' and the first character is then cut off;
            // checked A and C give "|A|C", which becomes "A|C", the form CheckDefaultShareService
            // splits.
            StringBuilder usedIMServiceNames = new StringBuilder();
            foreach (var ims in IMServices)
            {
                if (ims.IsChecked)
                {
                    usedIMServiceNames.Append("|");
                    usedIMServiceNames.Append(ims.Name);
                }
            }
            PickerRegeditOperationForWPF.SetWpfDefaultShareService(WzDefaultIMServiceKey, usedIMServiceNames.ToString().Substring(1));
        }

        public void CheckDefaultShareServiceAction()
        {
            _executor(() => CheckDefaultShareServiceTask(), RetryStrategy.Create(false, 3, 500));
        }

        private Task CheckDefaultShareServiceTask()
        {
            return Task.Factory.StartNewTCS(tcs =>
            {
                CheckDefaultShareService(tcs);
            });
        }

        private void CheckDefaultShareService(TaskCompletionSource<VoidTaskResult> tcs)
        {
            string allDefaultNames = PickerRegeditOperationForWPF.GetWpfDefaultShareService(WzDefaultIMServiceKey);
            string[] defaultNames = allDefaultNames.Split('|');

            CheckDefaultIMService(defaultNames, 0, tcs);
        }

        /// <summary>
        /// Walks IMServices one at a time. The next index runs only after the current service's
        /// contact fetch continues, so fetches never overlap. For defaults "A|B" and services A, B,
        /// C: A and B are fetched and checked, C is skipped, and at index 3 the task ends and the
        /// button state is refreshed.
        /// </summary>
        private void CheckDefaultIMService(string[] defaultNames, int index, TaskCompletionSource<VoidTaskResult> tcs)
        {
            if (index < IMServices.Count)
            {
                InstantMessaginService ims = IMServices[index];

                // A default service is restored only if its provider can be selected and is
                // already authorized; no login is attempted here.
                if ( defaultNames.Contains(ims.Name)
                        && _ntfMgr.SelectProviderByName(ims.Name)
                        && _ntfMgr.IMIsAuthorized(ims.ID) )
                {
                    NtfMgrGetContactListTask(ims).ContinueWithTCSInContext(tcs, contacts =>
                    {
                        if(contacts != null)
                        {
                            AddContactList(contacts, ContactListBox, ims);
                            // The service is checked only when its contacts were returned; the
                            // walk goes on either way.
                            ims.IsChecked = true;
                        }
                        CheckDefaultIMService(defaultNames, ++index, tcs);
                    });
                }
                else
                {
                    CheckDefaultIMService(defaultNames, ++index, tcs);
                }
            }
            else
            {
                tcs.TrySetResult();
                UpdateShareButtonEnableState();
            }
        }

        /// <summary>
        /// Runs on the current synchronization context. The result is false when the account is not
        /// valid; if the account is already authorized it is true without logging in, otherwise it
        /// is the result of IMLogin.
        /// </summary>
        private Task<bool> NtfMgrAuthorizeTask(InstantMessaginService instantMessaginService)
        {
            return Task<bool>.Factory.StartNew(() =>
             {
                 bool isLoginSuccess = false;
                 if(_ntfMgr.IMIsAccountValid(instantMessaginService.ID))
                 {
                     if (!_ntfMgr.IMIsAuthorized(instantMessaginService.ID))
                     {
                         isLoginSuccess = _ntfMgr.IMLogin(instantMessaginService.ID);
                     }
                     else
                     {
                         isLoginSuccess = true;
                     }
                 }
                 return isLoginSuccess;
             }, CancellationToken.None, TaskCreationOptions.None, TaskScheduler.FromCurrentSynchronizationContext());
        }

        private Task<List<string>> NtfMgrGetContactListTask(InstantMessaginService instantMessaginService)
        {
            // Runs on the default task scheduler; it returns null when GetIMContactsList reports
            // failure, and otherwise the flat four-entries-per-contact list.
            return Task<List<string>>.Factory.StartNew(() =>
            {
                List<string> friendStr = new List<string>();
                if (_ntfMgr.GetIMContactsList(instantMessaginService.ID, friendStr))
                {
                    return friendStr;
                }
                return null;
            }, CancellationToken.None, TaskCreationOptions.None, TaskScheduler.Default);
        }

        private Task<bool> NtfMgrPrepareShareInfoTask(string message, string shareFilePath)
        {
            return Task<bool>.Factory.StartNew(() =>
            {
                return _ntfMgr.PrepareShareInfo(message, shareFilePath);
            }, CancellationToken.None, TaskCreationOptions.None, TaskScheduler.FromCurrentSynchronizationContext());
        }

        private Task<bool> NtfMgrSelectContactListAndShareTask(Dictionary<InstantMessaginService, Dictionary<string, List<string>>> shareDict)
        {
            // Runs on the default scheduler. It stops at the first failed IMShare call and returns
            // false, skipping the rest. Services whose provider cannot be selected are passed over
            // and do not cause a false result.
            return Task<bool>.Factory.StartNew(() =>
            {
                foreach (var item in shareDict)
                {
                    InstantMessaginService ims = item.Key;
                    if (_ntfMgr.SelectProviderByName(ims.Name))
                    {
                        foreach (var eachProfIDList in item.Value)
                        {
                            if (!_ntfMgr.IMShare(ims.ID, eachProfIDList.Key, eachProfIDList.Value))
                                return false;
                        }
                    }
                }
                return true;
            }, CancellationToken.None, TaskCreationOptions.None, TaskScheduler.Default);
        }

        /// <summary>
        /// Fills the map with the selected contacts of the given service, grouped by profile: two
        /// selected contacts with profile P and IDs 1 and 2 give P → [1, 2]. It returns whether any
        /// were found.
        /// </summary>
        private bool SelectedFriends(InstantMessaginService ims, Dictionary<string, List<string>> contactsIDsDict)
        {
            foreach (var item in Contacts)
            {
                if (item.ServiceName == ims.Name && item.Selected)
                {
                    if (contactsIDsDict.ContainsKey(item.Profile))
                    {
                        List<string> idList = new List<string>();
                        if (contactsIDsDict.TryGetValue(item.Profile, out idList))
                        {
                            idList.Add(item.ID);
                        }
                    }
                    else
                    {
                        contactsIDsDict.Add(item.Profile, new List<string> { item.ID });
                    }
                }
            }
            return contactsIDsDict.Count > 0;
        }

        private bool HasSelectedService()
        {
            for (int i = 0; i < IMServices.Count; i++)
            {
                if (IMServices[i].IsChecked)
                {
                    return true;
                }
            }
            return false;
        }

        private bool HasSelectedContactList()
        {
            foreach (var imFriend in Contacts)
            {
                // A selected contact counts only if its service is checked, because unchecking a
                // service hides its contacts but leaves their Selected flag as it was.
                if (imFriend.Selected && IMServices.Any(s => s.IsChecked && s.Name == imFriend.ServiceName))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
