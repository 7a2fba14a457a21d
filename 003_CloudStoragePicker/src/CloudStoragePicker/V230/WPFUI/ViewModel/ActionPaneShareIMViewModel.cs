/*
 * Drives a pane that shares a message and a prepared file with contacts on instant-messaging
 * services. InitIMServiceSource gathers the providers that the notification manager enumerates,
 * sorts them by name, then re-checks the services saved as defaults. Checking a service authorizes
 * it if needed and loads its contacts into the shared Contacts collection. After each change,
 * IsEnableShare is recomputed from the checked services and the selected contacts. Sharing
 * validates the input, prepares share info, groups the selected contact IDs by profile for each
 * service and sends them, then deletes the temp folder and slides back.
 */
using CloudStorageService;
using CloudStoragePicker.V230.WPFUI.Model;
using CloudStoragePicker.V230.WPFUI.Commands;
using CloudStoragePicker.Properties;
using System;
using System.Text;
using System.Linq;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.IO;
using IMFriend = CloudStoragePicker.V240.WPFUI.Model.IMFriend;
using InstantMessaginService = CloudStoragePicker.V240.WPFUI.Model.InstantMessaginService;
using WpfContacts = CloudStoragePicker.V240.WPFUI.Model.WpfContacts;
using WpfIMServices = CloudStoragePicker.V240.WPFUI.Model.WpfIMServices;
using ActionPaneShareIMViewCommandModel = CloudStoragePicker.V240.WPFUI.Commands.ActionPane.ActionPaneShareIMViewCommandModel;

namespace CloudStoragePicker.V230.WPFUI.ViewModel
{
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    class ActionPaneShareIMViewModel : ActionPaneViewModelBase, IActionPaneShareIMActions
    {
        #region Constant
        /// <summary>
        /// Key under which SaveDefaultShareService stores, and CheckDefaultShareService reads, the
        /// pipe-separated names of the services used in the last successful share.
        /// </summary>
        const string WzDefaultIMServiceKey = "DefaultIMShareService";
        /// <summary>
        /// Starting value of MaximumMessageLength. DoClickShareButton rejects a longer message, so
        /// with 140 a message of exactly 140 characters passes and one of 141 is refused.
        /// </summary>
        const int DefaultMaxMessageLength = 140;
        #endregion

        #region Private Members
        WpfContacts _contacts;
        WpfIMServices _imservices;
        ActionPaneShareIMViewCommandModel _viewModelCommands;

        /// <summary>
        /// Slide callback from the owner, taking the animated flag, an optional completion handler
        /// and a flag. The constructor passes true with no handler; the back and share paths pass
        /// false with a handler that navigates back.
        /// </summary>
        Action<bool, EventHandler, bool> _slideAnimation;
        bool _isEnableShare;
        bool _zipPaneSelectedOneFile;

        string _message = Resources.SHARE_DEFAULT_MESSAGE;
        /// <summary>
        /// Set only by the constructor and may be null, which ExistShareFilePath reports. It is
        /// handed to PrepareShareFile and PrepareShareInfo.
        /// </summary>
        string _shareFilePath;

        int _maximumMessageLength = DefaultMaxMessageLength;
        #endregion

        #region Constructor
        public ActionPaneShareIMViewModel(IntPtr owner, IWpfCallback callback, Action<bool> adjustPaneCursor, bool isAnimation,
            IWpfNotificationManager ntfMgr, Action<bool, EventHandler, bool> slideAnimation, bool zipPaneSelectedOneFile, string shareFilePath)
            : base(owner, callback, adjustPaneCursor, isAnimation, ntfMgr)
        {
            _slideAnimation = slideAnimation;
            _zipPaneSelectedOneFile = zipPaneSelectedOneFile;
            _shareFilePath = shareFilePath;
            // The entry slide starts immediately, with no completion handler.
            _slideAnimation(isAnimation, null, true);

            // Starts empty and is filled as services are checked. Assigning through the property
            // raises the change notification.
            Contacts = new WpfContacts();
        }

        /// <summary>
        /// ContactListBox should be set before this runs, because the default-service path passes
        /// it to AddContactList, which calls UpdateLayout on it.
        /// </summary>
        public void InitIMServiceSource()
        {
            // The file is prepared first, then IMServices is rebuilt from scratch.
            _ntfMgr.PrepareShareFile(_shareFilePath);

            IMServices = new WpfIMServices();
            // Providers are keyed by name so they can be ordered by name. Dictionary.Add throws if
            // two providers report the same name.
            Dictionary<String, InstantMessaginService> providerIm = new Dictionary<String, InstantMessaginService>();
            
            // Resets the enumeration. Each EnumProvider call that returns true positions the
            // manager on the next provider, and the getters read that provider's name,
            // description, icon and ID.
            _ntfMgr.EnumProvidersReset();
            while (_ntfMgr.EnumProvider())
            {
                providerIm.Add(_ntfMgr.GetName(), new InstantMessaginService(_ntfMgr.GetName(), _ntfMgr.GetShortDescriptoin(), _ntfMgr.GetIcon(), _ntfMgr.GetID()));
            }

            // Services are added in name order, skipping any that PickerRegeditOperationForWPF
            // reports as disabled.
            foreach (var service in providerIm.OrderBy(o => o.Key))
            {
                if (!PickerRegeditOperationForWPF.IsNotificationProviderDisable(service.Value.Name))
                    IMServices.Add(service.Value);
            }
            
            // Pre-checks the services saved by the last successful share.
            CheckDefaultShareServiceAction();
        }
        #endregion

        #region Command
        public ListBox ContactListBox { get; set; }
        /// <summary>
        /// Set by DoChangeServiceCheckBox to the row index of the service whose check box changed.
        /// </summary>
        public int ListBoxItemIndex { get; private set; }

        [System.Reflection.Obfuscation(Exclude = true)]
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

        [System.Reflection.Obfuscation(Exclude = true)]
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

        [System.Reflection.Obfuscation(Exclude = true)]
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


        [System.Reflection.Obfuscation(Exclude = true)]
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

        [System.Reflection.Obfuscation(Exclude = true)]
        public int MaximumMessageLength
        {
            get
            {
                return _maximumMessageLength;
            }
            set
            {
                if (_maximumMessageLength != value)
                {
                    _maximumMessageLength = value;
                    Notify("MaximumMessageLength");
                }
            }
        }

        [System.Reflection.Obfuscation(Exclude = true)]
        public ActionPaneShareIMViewCommandModel ViewModelCommands
        {
            get
            {
                // Created lazily on first read and reused afterwards.
                if (_viewModelCommands == null)
                    _viewModelCommands = new ActionPaneShareIMViewCommandModel(this);
                return _viewModelCommands;
            }
        }

        [System.Reflection.Obfuscation(Exclude = true)]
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

        [System.Reflection.Obfuscation(Exclude = true)]
        public bool ExistShareFilePath
        {
            get
            {
                // True when a share file path was supplied at construction.
                return _shareFilePath != null;
            }
        }

        /// <summary>
        /// Recomputes IsEnableShare after a contact check box changes.
        /// </summary>
        public void ChangeContactCheckBoxAction()
        {
            UpdateShareButtonEnableState();
        }

        public void SpaceKeyDownAction()
        {
            // When a row is selected, the space key toggles that friend's Selected flag.
            IMFriend friend = ContactListBox.SelectedItem as IMFriend;
            if (friend != null)
                friend.Selected = (!friend.Selected);
            else
            {
                // With nothing selected, the first generated container is used. If no container
                // exists at index 0, the method returns without refreshing the share button.
                DependencyObject item = ContactListBox.ItemContainerGenerator.ContainerFromIndex(0);

                if (item == null) return;
                friend = ContactListBox.ItemContainerGenerator.ItemFromContainer(item) as IMFriend;

                if (friend != null)
                {
                    ContactListBox.SelectedItem = friend;
                    friend.Selected = true;
                }
            }

            UpdateShareButtonEnableState();
        }

        /// <summary>
        /// The checked service's ID must pass the callback's notification restrictions; otherwise
        /// the box is unchecked and nothing is loaded.
        /// </summary>
        public void ChangeServiceCheckBoxAction(CheckBox checkBox, ListBox contactListBox)
        {
            InstantMessaginService checkedService = checkBox.DataContext as InstantMessaginService;

            if (_callback.OnPaneCheckNotificationRestrictions(checkedService.ID))
            {
                // The work is wrapped in a task and handed to the executor with a retry strategy
                // of 3 retries at an interval of 500.
                _executor.Invoke(
                                     () => { return ChangeServiceCheckBoxTask(checkBox, contactListBox); },
                                     RetryStrategy.Create(continueOnCapturedContext: false, retryCount: 3, interval: 500)
                                 );
            }
            else
            {
                checkBox.IsChecked = false;
            }
        }

        private Task ChangeServiceCheckBoxTask(CheckBox checkBox, ListBox concactListBox)
        {
            return Task.Factory.StartNewTCS(tcs => DoChangeServiceCheckBox(checkBox, concactListBox, tcs));
        }

        /// <summary>
        /// Handles three cases, and each one completes tcs. If contacts are already loaded, it
        /// shows or hides that service's contacts. On a first check, it authorizes and then loads.
        /// If the box is unchecked before any load, there is nothing to do.
        /// </summary>
        private void DoChangeServiceCheckBox(CheckBox checkBox, ListBox concactListBox, TaskCompletionSource<VoidTaskResult> tcs)
        {
            bool isChecked = checkBox.IsChecked.GetValueOrDefault();
            InstantMessaginService instantMessageService = checkBox.DataContext as InstantMessaginService;
            var listBoxItem = VisualTreeHelperUtils.FindAncestor<ListBoxItem>(checkBox);
            var listBox = VisualTreeHelperUtils.FindAncestor<ListBox>(listBoxItem);
            // Records which service row changed, found through the check box's ListBoxItem and its
            // parent ListBox.
            ListBoxItemIndex = listBox.ItemContainerGenerator.IndexFromContainer(listBoxItem);

            if (instantMessageService.HasGetContacts)
            {
                // Counts this service's contacts while setting their visibility. Re-checking a
                // service whose loaded list turned out empty shows the no-contacts error and
                // unchecks it.
                int num = 0;
                for (int index = 0; index < Contacts.Count; index++)
                {
                    if (Contacts[index].ServiceName == instantMessageService.Name)
                    {
                        num++;
                        Contacts[index].IsVisible = isChecked;
                    }
                }

                if (isChecked && num == 0)
                {
                    NoContactsUnCheckService(instantMessageService);
                }

                UpdateShareButtonEnableState();
                tcs.TrySetResult();
            }
            else if (isChecked)
            {
                // Makes this provider current in the notification manager. If it cannot be
                // selected, the check is reverted and the task completes.
                if (!_ntfMgr.SelectProviderByName(instantMessageService.Name))
                {
                    instantMessageService.IsChecked = false;
                    tcs.TrySetResult();
                    return;
                }

                var task1 = NtfMgrAuthorizeTask(instantMessageService);

                // The continuation is scheduled on the synchronization context captured here, so
                // the follow-up work on services and contacts runs there.
                task1.ContinueWith(task =>
                    {
                        // Only a task that ran to completion with a true result goes on to load
                        // contacts. A false result, a fault or a cancellation unchecks the
                        // service, and TransferToTCS passes the outcome to tcs.
                        if (task.Status == TaskStatus.RanToCompletion && task.Result == true)
                        {
                            _callback.OnPaneUpdateRibbonIMStates();

                            var task2 = NtfMgrGetContactListTask(instantMessageService);

                            task2.ContinueWithTCSInContext(tcs, friendStr =>
                            {
                                // A null list means GetIMContactsList failed; tcs still completes,
                                // with no contacts added.
                                if (friendStr != null)
                                    AddContactList(friendStr, concactListBox, instantMessageService);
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

        /// <summary>
        /// friendStr is a flat list in which each contact takes four consecutive entries, passed in
        /// order to the IMFriend constructor, so 8 entries give 2 contacts. HasGetContacts is set
        /// first, even for an empty list, so later toggles only show or hide contacts instead of
        /// reloading.
        /// </summary>
        private void AddContactList(List<string> friendStr, ListBox concactListBox, InstantMessaginService instantMessageService)
        {
            instantMessageService.HasGetContacts = true;

            if (friendStr.Count == 0)
            {
                NoContactsUnCheckService(instantMessageService);
                return;
            }

            for (int i = 0; i < friendStr.Count; i = i + 4)
            {
                Contacts.Add(new IMFriend(friendStr[i], friendStr[i + 1], friendStr[i + 2], friendStr[i + 3], instantMessageService.Name, instantMessageService.Icon));
            }

            // Replaces the collection with a name-sorted copy; the setter raises a notification
            // for the new instance. Layout is then forced on the list box.
            Contacts = new WpfContacts(Contacts.OrderBy(x => x.Name));
            concactListBox.UpdateLayout();
            UpdateShareButtonEnableState();
        }

        private void NoContactsUnCheckService(InstantMessaginService service)
        {
            DisplayErrorMessage(string.Format(Resources.ERROR_NO_CONTACTS, service.ShortDescription));
            service.IsChecked = false;
        }
        #endregion

        #region Event
        /// <summary>
        /// Always reports the pane as locked.
        /// </summary>
        public override bool IsPageOnLockState()
        {
            return true;
        }

        /// <summary>
        /// Slides out, and in the completion handler goes back when possible and calls
        /// LockQuavoTor(false). The temp folder is deleted straight away, without waiting for the
        /// slide.
        /// </summary>
        public override void ClickBackButtonAction()
        {
            if (NavigationService != null)
            {
                _slideAnimation(IsAnimated,
                    (sender, e) =>
                    {
                        if (this.NavigationService.CanGoBack)
                            this.NavigationService.GoBack();

                        LockQuavoTor(false);
                    },
                    false);
            }
            DeleteTempFolder();
        }

        /// <summary>
        /// Runs the share through the executor with 3 retries at an interval of 500. The lambda
        /// reads Message each time it is invoked.
        /// </summary>
        public void ClickShareButtonAction()
        {
            _executor.Invoke(
                () => { return ClickShareButtonTask(Message); },
                RetryStrategy.Create(continueOnCapturedContext: false, retryCount: 3, interval: 500)
            );
        }

        private Task ClickShareButtonTask(string message)
        {
            return Task.Factory.StartNewTCS(tcs => DoClickShareButton(message, tcs));
        }

        /// <summary>
        /// Checks run in order: a checked service, a selected contact on a checked service, a
        /// non-empty message, then the length limit. The first failure shows its warning and
        /// completes tcs without sharing.
        /// </summary>
        private void DoClickShareButton(string message, TaskCompletionSource<VoidTaskResult> tcs)
        {
            if (!HasSelectedService())
            {
                DisplayErrorMessage(Resources.WARNING_NO_IM_SERVICE_SELECTED);
                tcs.TrySetResult();
                return;
            }

            if (!HasSelectedContactList())
            {
                DisplayErrorMessage(Resources.WARNING_NO_IM_CONTACTLIST_SELECTED);
                tcs.TrySetResult();
                return;
            }

            if (message == null || message == string.Empty)
            {
                DisplayErrorMessage(Resources.WARNING_NO_IM_SERVICE_MESSAGE);
                tcs.TrySetResult();
                return;
            }
            else if (message.Length > MaximumMessageLength)
            {
                DisplayErrorMessage(Resources.WARNING_TOOLONG_SHARE_MESSAGE);
                tcs.TrySetResult();
                return;
            }

            var task1 = NtfMgrPrepareShareInfoTask(message, _shareFilePath);

            // Sharing goes ahead only if preparation succeeded and navigation is available.
            // Otherwise the temp folder is removed and the task completes.
            task1.ContinueWithTCSInContext(tcs, isPrepareSuccess =>
            {
                if (isPrepareSuccess && this.NavigationService != null)
                {
                    // Maps each checked service that has selected contacts to its profile-to-IDs
                    // map. Checked services with no selected contacts are left out.
                    Dictionary<InstantMessaginService, Dictionary<String, List<String>>> shareDict = new Dictionary<InstantMessaginService, Dictionary<String, List<String>>>();

                    for (int i = 0; i < IMServices.Count; i++)
                    {
                        Dictionary<String, List<String>> contactsIDsDict = new Dictionary<String, List<String>>();
                        if (IMServices[i].IsChecked && SelectedFriends(IMServices[i], contactsIDsDict))
                        {
                            shareDict.Add(IMServices[i], contactsIDsDict);
                        }
                    }

                    var task2 = NtfMgrSelectContactListAndShareTask(shareDict);

                    task2.ContinueWithTCSInContext(tcs, isShareSuccess =>
                    {
                        // The temp folder is removed whether or not the share succeeded.
                        DeleteTempFolder();

                        if (isShareSuccess)
                        {
                            // On success, the checked services are saved as defaults before the
                            // pane slides back.
                            _ntfMgr.ShareSucess();

                            //save default shared service
                            SaveDefaultShareService();

                            _slideAnimation(IsAnimated,
                                (sender, e) =>
                                {
                                    if (this.NavigationService.CanGoBack)
                                        this.NavigationService.GoBack();

                                    LockQuavoTor(false);
                                },
                                false);
                        }
                        else
                        {
                            // On failure the pane stays open and SetupShareErrorInfo is called
                            // instead.
                            _ntfMgr.SetupShareErrorInfo();
                        }

                        tcs.TrySetResult();
                    }
                       );
                }
                else
                {
                    DeleteTempFolder();
                    tcs.TrySetResult();
                }
            });
        }

        /// <summary>
        /// Any exception from reading the path or deleting the folder is swallowed, so cleanup
        /// cannot interrupt the back or share flow.
        /// </summary>
        private void DeleteTempFolder()
        {
            try
            {
                string tempFolderPath = _ntfMgr.GetTempFolderPath();
                // An empty path is skipped, and the folder is deleted recursively with its
                // contents.
                if (tempFolderPath != string.Empty && Directory.Exists(tempFolderPath))
                {
                    Directory.Delete(_ntfMgr.GetTempFolderPath(), true);
                }
            }
            catch
            {
                ; //Just do nothing
            }
        }
        #endregion

        #region Private Method
        private void UpdateShareButtonEnableState()
        {
            // Share is enabled only when some service is checked and some selected contact belongs
            // to a checked service.
            IsEnableShare = HasSelectedService() && HasSelectedContactList();
        }

        private void SaveDefaultShareService()
        {
            // With services A and C checked, this builds "|A|C", and Substring(1) drops the
            // leading separator so "A|C" is stored.
            StringBuilder defaultServiceNames = new StringBuilder();
            foreach (var service in IMServices)
            {
                if (service.IsChecked)
                {
                    defaultServiceNames.Append("|");
                    defaultServiceNames.Append(service.Name);
                }
            }

            PickerRegeditOperationForWPF.SetWpfDefaultShareService(WzDefaultIMServiceKey, defaultServiceNames.ToString().Substring(1));
        }

        public void CheckDefaultShareServiceAction()
        {
            _executor.Invoke(
                    () => { return CheckDefaultShareServiceTask(); },
                    RetryStrategy.Create(continueOnCapturedContext: false, retryCount: 3, interval: 500)
                );
        }

        private Task CheckDefaultShareServiceTask()
        {
            return Task.Factory.StartNewTCS(tcs => CheckDefaultShareService(tcs));
        }

        private void CheckDefaultShareService(TaskCompletionSource<VoidTaskResult> tcs)
        {
            // The stored string is split on '|', so "A|C" yields A and C, which are matched
            // exactly against service names.
            string[] defaultIMServiceNames = PickerRegeditOperationForWPF.GetWpfDefaultShareService(WzDefaultIMServiceKey).Split('|');
            CheckDefaultIMService(defaultIMServiceNames, 0, tcs);
        }

        /// <summary>
        /// Walks IMServices one index at a time. A matching service waits for its contact list
        /// before recursing to the next index, so loads happen one after another. With 3 services
        /// where only the second is a default and authorized, indexes 0 and 2 recurse immediately.
        /// Reaching the end completes tcs and refreshes the share button.
        /// </summary>
        private void CheckDefaultIMService(string[] defaultNames, int index, TaskCompletionSource<VoidTaskResult> tcs)
        {
            InstantMessaginService instantMessaginService;

            if (index < IMServices.Count)
            {
                instantMessaginService = IMServices[index];
                // A service is pre-checked only if it is named in the defaults, its provider can
                // be selected and it is already authorized. No login is attempted here.
                if (defaultNames.Contains(instantMessaginService.Name) && 
                    _ntfMgr.SelectProviderByName(instantMessaginService.Name) && 
                    _ntfMgr.IMIsAuthorized(instantMessaginService.ID))
                {
                    var task = NtfMgrGetContactListTask(instantMessaginService);

                    task.ContinueWithTCSInContext(tcs, contacts =>
                    {
                        if (contacts != null)
                        {
                            AddContactList(contacts, ContactListBox, instantMessaginService);
                            // Marks the service checked after its contacts are added.
                            instantMessaginService.IsChecked = true;
                        }

                        CheckDefaultIMService(defaultNames, ++index, tcs);
                    }
                       );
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
        /// Returns false when the account is invalid. Otherwise it returns true if the service is
        /// already authorized, and the result of IMLogin if not. The task is scheduled on the
        /// current synchronization context, not the thread pool.
        /// </summary>
        private Task<bool> NtfMgrAuthorizeTask(InstantMessaginService instantMessaginService)
        {
            return Task<bool>.Factory.StartNew(() =>
            {
                if (!_ntfMgr.IMIsAccountValid(instantMessaginService.ID)) return false;

                return _ntfMgr.IMIsAuthorized(instantMessaginService.ID) ? true : _ntfMgr.IMLogin(instantMessaginService.ID);
            },
                CancellationToken.None, TaskCreationOptions.None, TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// Runs on the default scheduler. Returns the filled list on success and null on failure,
        /// which callers treat as nothing to add.
        /// </summary>
        private Task<List<string>> NtfMgrGetContactListTask(InstantMessaginService instantMessaginService)
        {
            return Task<List<string>>.Factory.StartNew(() =>
            {
                List<string> contactInfo = new List<string>();
                if (_ntfMgr.GetIMContactsList(instantMessaginService.ID, contactInfo))
                {
                    return contactInfo;
                }

                return null;
            },
                                 CancellationToken.None, TaskCreationOptions.None, TaskScheduler.Default);
        }

        /// <summary>
        /// Scheduled on the current synchronization context, like the authorize task.
        /// </summary>
        private Task<bool> NtfMgrPrepareShareInfoTask(string message, string shareFilePath)
        {
            return Task<bool>.Factory.StartNew(() =>
                {
                    return _ntfMgr.PrepareShareInfo(message, shareFilePath);
                },
                CancellationToken.None, TaskCreationOptions.None, TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// Shares per service and per profile, returning false at the first failed IMShare and
        /// skipping everything after it. A service whose provider cannot be selected is skipped
        /// without failing, and an empty map yields true.
        /// </summary>
        private Task<bool> NtfMgrSelectContactListAndShareTask(Dictionary<InstantMessaginService, Dictionary<String, List<String>>> shareDict)
        {
            return Task<bool>.Factory.StartNew(() =>
            {
                foreach (KeyValuePair<InstantMessaginService, Dictionary<String, List<String>>> selectedService in shareDict)
                {
                    InstantMessaginService instantMessaginService = selectedService.Key;
                    if (_ntfMgr.SelectProviderByName(instantMessaginService.Name))
                    {
                        foreach (KeyValuePair<String, List<String>> selectedContact in selectedService.Value)
                        {
                            if (!_ntfMgr.IMShare(instantMessaginService.ID, selectedContact.Key, selectedContact.Value))
                            {
                                return false;
                            }
                        }
                    }
                }

                return true;
            },
                                 CancellationToken.None, TaskCreationOptions.None, TaskScheduler.Default);
        }

        /// <summary>
        /// Groups this service's selected friends by Profile: friends (p1, 1), (p1, 2) and (p2, 3)
        /// give {p1: [1, 2], p2: [3]}. Returns true if any friend was added.
        /// </summary>
        private bool SelectedFriends(InstantMessaginService ims, Dictionary<String, List<String>> contactsIDsDict)
        {
            foreach (IMFriend friend in Contacts)
            {
                if (friend.ServiceName == ims.Name && friend.Selected)
                {
                    if (contactsIDsDict.ContainsKey(friend.Profile))
                    {
                        List<String> contactsIDs = new List<String>();
                        if (contactsIDsDict.TryGetValue(friend.Profile, out contactsIDs))
                        {
                            // Appends to the list already stored in the dictionary, so no
                            // reassignment is needed.
                            contactsIDs.Add(friend.ID);
                        }
                    }
                    else
                    {
                        contactsIDsDict.Add(friend.Profile, new List<String>() { friend.ID });
                    }
                }
            }

            return contactsIDsDict.Count > 0;
        }

        private bool HasSelectedService()
        {
            for (int i = 0; i < IMServices.Count; i++)
                if (IMServices[i].IsChecked)
                    return true;

            return false;
        }

        private bool HasSelectedContactList()
        {
            foreach (IMFriend friend in Contacts)
            {
                // A selected contact counts only while its service is checked, so contacts still
                // selected under an unchecked service are ignored.
                if (friend.Selected && IMServices.Any(s => s.IsChecked && s.Name == friend.ServiceName))
                    return true;
            }

            return false;
        }
        #endregion
    }
}
