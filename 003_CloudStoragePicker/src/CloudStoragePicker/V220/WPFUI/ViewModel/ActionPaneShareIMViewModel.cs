/*
 * Drives a pane that shares a message and a prepared file with instant-messaging contacts.
 * InitIMServiceSource loads the notification manager's providers into a sorted, filtered
 * IMServices list and then re-checks the services saved as defaults. Checking a service logs in if
 * needed and adds that service's contacts to the shared Contacts collection, and the share button
 * state is recomputed from both collections after each change. Each action runs through the base
 * class's _executor as a task that ends when its TaskCompletionSource is set, and
 * notification-manager calls alternate between the UI synchronization context and the default
 * scheduler. After a successful share, the checked services are saved as defaults and the pane
 * slides back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Controls;
using CloudStorageService;
using CloudStoragePicker.V220.WPFUI.Commands;
using CloudStoragePicker.V220.WPFUI.Model;
using CloudStoragePicker.Properties;
using IMFriend = CloudStoragePicker.V215.WPFUI.Model.IMFriend;
using InstantMessaginService = CloudStoragePicker.V215.WPFUI.Model.InstantMessaginService;
using WpfContacts = CloudStoragePicker.V215.WPFUI.Model.WpfContacts;
using WpfIMServices = CloudStoragePicker.V215.WPFUI.Model.WpfIMServices;

namespace CloudStoragePicker.V220.WPFUI.ViewModel
{
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    internal class ActionPaneShareIMViewModel : ActionPaneViewModelBase
    {
        #region Class Members

        /// <summary>
        /// Key passed to PickerRegeditOperation for the checked service names, which are stored
        /// joined by '|' and read back by CheckDefaultShareService.
        /// </summary>
        private const string WzDefaultIMServiceKey = "DefaultIMShareService";

        private WpfContacts _contacts;
        private WpfIMServices _imservices;
        private ActionPaneShareIMViewCommandModel _viewModelCommands;

        /// <summary>
        /// DoClickShareButton rejects any message longer than MaximumMessageLength before it
        /// prepares anything.
        /// </summary>
        private const int DefaultMaxMessageLength = 140;
        private int _maximumMessageLength = DefaultMaxMessageLength;
        /// <summary>
        /// Animation callback taking an animate flag, a completion handler and a flag. The
        /// constructor passes true with no handler, and the leaving paths pass false with a handler
        /// that navigates back.
        /// </summary>
        private Action<bool, EventHandler, bool> _slideAnimation;

        private bool _isEnableShare;

        /// <summary>
        /// The message starts as a resource default, so a share has text unless the user clears it.
        /// </summary>
        private string _message = Resources.SHARE_DEFAULT_MESSAGE;

        private bool _zipPaneSelectedOneFile;

        /// <summary>
        /// File given to PrepareShareFile and PrepareShareInfo, and null means no file, as
        /// ExistShareFilePath reports.
        /// </summary>
        private string _shareFilePath;

        #endregion Class Members

        #region Constructor

        /// <summary>
        /// The slide animation starts at once with no completion handler. IMServices stays null
        /// until InitIMServiceSource runs, so the share and check actions that read it need that
        /// call first.
        /// </summary>
        public ActionPaneShareIMViewModel(System.IntPtr owner, IWpfCallback callback, Action<bool> adjustPaneCursor, bool isAnimation, IWpfNotificationManager ntfMgr, Action<bool, EventHandler, bool> slideAnimation, bool zipPaneSelectedOneFile, string shareFilePath)
            : base(owner, callback, adjustPaneCursor, isAnimation, ntfMgr)
        {
            _slideAnimation = slideAnimation;

            _zipPaneSelectedOneFile = zipPaneSelectedOneFile;
            _shareFilePath = shareFilePath;

            _slideAnimation(isAnimation, null, true);

            // Create Collections
            Contacts = new WpfContacts();
        }

        /// <summary>
        /// The file is prepared before providers are listed. Providers go through a name-keyed
        /// dictionary and are added in name order, skipping any the registry marks as disabled.
        /// </summary>
        public void InitIMServiceSource()
        {
            _ntfMgr.PrepareShareFile(_shareFilePath);

            IMServices = new WpfIMServices();

            // Sort the IM service
            Dictionary<string, InstantMessaginService> dictIMServices = new Dictionary<string, InstantMessaginService>();
            // The manager keeps a provider cursor: reset it here, EnumProvider moves it and
            // returns false after the last one, and each Get call reads the provider the cursor is
            // on.
            _ntfMgr.EnumProvidersReset();
            while (_ntfMgr.EnumProvider())
            {
                // Dictionary.Add throws if two providers report the same name.
                dictIMServices.Add(_ntfMgr.GetName(), new InstantMessaginService(_ntfMgr.GetName(), _ntfMgr.GetShortDescriptoin(), _ntfMgr.GetIcon(), _ntfMgr.GetID()));
            }

            // Ordering by key gives alphabetical services, e.g. providers reported as "B" then "A"
            // end up listed as A, B.
            foreach (var iMServicesPair in dictIMServices.OrderBy(o => o.Key))
            {
                if (!PickerRegeditOperationForWPF.IsNotificationProviderDisable(iMServicesPair.Value.Name))
                {
                    IMServices.Add(iMServicesPair.Value);
                }
            }
            // This must come after IMServices is filled, because CheckDefaultIMService walks it by
            // index.
            CheckDefaultShareServiceAction();
        }
        #endregion Constructor

        #region Class Common Property
        public System.Windows.Controls.ListBox ContactListBox { get; set; }
        /// <summary>
        /// Index in the service list box of the service whose checkbox changed last, set by
        /// DoChangeServiceCheckBox.
        /// </summary>
        public int ListBoxItemIndex { get; private set; }

        [System.Reflection.Obfuscation(Exclude = true)]
        public string Message
        {
            get
            {
                return _message;
            }
            set
            {
                // The setters here only notify when the value really changes, so assigning the
                // same value refreshes no binding.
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
            get
            {
                return _zipPaneSelectedOneFile;
            }
            set
            {
                if (_zipPaneSelectedOneFile != value)
                {
                    _zipPaneSelectedOneFile = value;
                    Notify("ZipPaneSelectedOneFile");
                }
            }
        }
        #endregion Class Common Property

        #region Class Specific Property
        [System.Reflection.Obfuscation(Exclude = true)]
        public WpfContacts Contacts
        {
            get
            {
                return _contacts;
            }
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
            get
            {
                return _imservices;
            }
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
                // The command model is created on first read and then reused.
                if (_viewModelCommands == null)
                {
                    _viewModelCommands = new ActionPaneShareIMViewCommandModel(this);
                }
                return _viewModelCommands;
            }
        }
        #endregion Class Specific Property

        #region Class Unique Property

        [System.Reflection.Obfuscation(Exclude = true)]
        public bool IsEnableShare
        {
            get
            {
                return _isEnableShare;
            }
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
                // True for any non-null path, whatever its content.
                return _shareFilePath != null;
            }
        }
        #endregion Class Unique Property

        #region Class Unique Actions

        /// <summary>
        /// On CheckBox clicked
        /// </summary>
        public void ChangeContactCheckBoxAction()
        {
            this.UpdateShareButtonEnableState();
        }

        /// <summary>
        /// The space key flips the selected contact's Selected flag. If nothing is selected, it
        /// selects the first list item and checks it.
        /// </summary>
        public void SpaceKeyDownAction()
        {
            IMFriend contactItem = ContactListBox.SelectedItem as IMFriend;

            if (contactItem != null)
            {
                contactItem.Selected = !contactItem.Selected;
            }
            else
            {
                // Find ListBoxItem and set selection to true 
                System.Windows.DependencyObject container = ContactListBox.ItemContainerGenerator.ContainerFromIndex(0);

                // No container exists when the list is empty or its first item has not been
                // generated, and then the share state is left as it was.
                if (container == null)
                {
                    return;
                }

                contactItem = ContactListBox.ItemContainerGenerator.ItemFromContainer(container) as IMFriend;

                if (contactItem != null)
                {
                    ContactListBox.SelectedItem = contactItem;
                    contactItem.Selected = true;
                }
            }

            this.UpdateShareButtonEnableState();
           
        }

        /// <summary>
        /// The callback checks the service ID against notification restrictions. If it refuses, the
        /// box is unchecked and no task starts.
        /// </summary>
        public void ChangeServiceCheckBoxAction(CheckBox checkBox, System.Windows.Controls.ListBox contactListBox)
        {
            InstantMessaginService iMService = checkBox.DataContext as InstantMessaginService;
            if (_callback.OnPaneCheckNotificationRestrictions(iMService.ID))
            {
                this._executor(() =>
                {
                    return ChangeServiceCheckBoxTask(checkBox, contactListBox);
                }, RetryStrategy.Create(false, 3, 500));
            }
            else
            {
                checkBox.IsChecked = false;
            }
        }

        /// <summary>
        /// The returned task completes only when the task source is set, which may happen in a
        /// later continuation.
        /// </summary>
        private Task ChangeServiceCheckBoxTask(CheckBox checkBox, System.Windows.Controls.ListBox concactListBox)
        {
            return TaskFactoryExtension.StartNewTCS(Task.Factory, tcs =>
            {
                this.DoChangeServiceCheckBox(checkBox, concactListBox, tcs);
            });
        }

        /// <summary>
        /// Already-fetched services only show or hide their contacts. A service that has not been
        /// fetched yet is selected, authorized and then fetched when checked, while unchecking it
        /// does nothing. Every path ends by setting tcs.
        /// </summary>
        private void DoChangeServiceCheckBox(CheckBox checkBox, System.Windows.Controls.ListBox concactListBox, TaskCompletionSource<VoidTaskResult> tcs)
        {
            bool isIMServiceChecked = checkBox.IsChecked.GetValueOrDefault();

            InstantMessaginService instantMessageService = checkBox.DataContext as InstantMessaginService;
            //retrieve ListBoxItem that owns this CheckBox
            ListBoxItem current = checkBox.FindAncestor<ListBoxItem>();
            //retrieve ListBox that owns this ListBoxItem
            ListBox listBox = current.FindAncestor<ListBox>();
            //find index of corresponding Item inside the Item collection of ListBox
            int index = listBox.ItemContainerGenerator.IndexFromContainer(current);

            // Recorded before either branch, so it reflects this click even when nothing else
            // changes.
            ListBoxItemIndex = index;

            // HasGetContacts is set only by AddContactList, so this branch never fetches again.
            if (instantMessageService.HasGetContacts)
            {
                int equalContactsNum = 0;

                for (int i = 0; i < Contacts.Count; i++)
                {
                    if (Contacts[i].ServiceName == instantMessageService.Name)
                    {
                        ++equalContactsNum;
                        Contacts[i].IsVisible = isIMServiceChecked;
                    }
                }

                // For example, a service whose earlier fetch returned no contacts shows the
                // no-contacts error and is unchecked again each time it is checked.
                if (isIMServiceChecked && equalContactsNum == 0)
                {
                    this.NoContactsUnCheckService(instantMessageService);
                }

                UpdateShareButtonEnableState();
                tcs.TrySetResult();
            }
            else
            {
                if (isIMServiceChecked)
                {
                    // If the provider cannot be selected, the service is unchecked without any
                    // error message.
                    if (!_ntfMgr.SelectProviderByName(instantMessageService.Name))
                    {
                        instantMessageService.IsChecked = false;
                        tcs.TrySetResult();
                        return;
                    }

                    // The authorization task and its continuation both run on the UI
                    // synchronization context.
                    var NtfMgrAuthorizeTask = this.NtfMgrAuthorizeTask(instantMessageService);
                    NtfMgrAuthorizeTask
                        .ContinueWith(task =>
                        {
                            // Only a completed task with a true result goes on. A false, faulted
                            // or cancelled result unchecks the service and hands that outcome to
                            // tcs through TransferToTCS.
                            if (task.Status == TaskStatus.RanToCompletion && task.Result)
                            {
                                _callback.OnPaneUpdateRibbonIMStates();
                                var NtfMgrGetContactListTask = this.NtfMgrGetContactListTask(instantMessageService);

                                NtfMgrGetContactListTask
                                    .ContinueWithTCSInContext(tcs, (List<string> friendStr) =>
                                    {
                                        // Null means the contact request failed. The service stays
                                        // checked with no contacts, and because HasGetContacts
                                        // stays false, checking it again fetches again.
                                        if (friendStr != null)
                                        {
                                            this.AddContactList(friendStr, concactListBox, instantMessageService);
                                        }
                                        tcs.TrySetResult();
                                    });
                                // Returning here leaves tcs to the fetch continuation.
                                return;
                            }
                            else
                            {
                                instantMessageService.IsChecked = false;
                                task.TransferToTCS<VoidTaskResult>(tcs);
                            }
                        },
                        System.Threading.CancellationToken.None,
                        TaskContinuationOptions.None,
                        TaskScheduler.FromCurrentSynchronizationContext());
                }
                else
                {
                    tcs.TrySetResult();
                }
            }
        }

        /// <summary>
        /// The friend list is flat, with four strings per contact given in order to IMFriend, so 8
        /// strings make 2 contacts. HasGetContacts is set even for an empty list, so later checks
        /// reuse the result instead of fetching.
        /// </summary>
        private void AddContactList(List<string> friendStr, ListBox concactListBox, InstantMessaginService instantMessageService)
        {
            instantMessageService.HasGetContacts = true;
            if (friendStr.Count == 0)
            {
                this.NoContactsUnCheckService(instantMessageService);
            }
            else
            {
                for (int i = 0; i < friendStr.Count; i = i + 4)
                {
                    Contacts.Add(new IMFriend(friendStr[i], friendStr[i + 1], friendStr[i + 2], friendStr[i + 3], instantMessageService.Name, instantMessageService.Icon));
                }

                // A new collection sorted by name replaces the old one, which raises the Contacts
                // notification. UpdateLayout then builds the list containers, which
                // SpaceKeyDownAction looks up.
                Contacts = new WpfContacts(Contacts.OrderBy(x => x.Name));
                concactListBox.UpdateLayout();
                UpdateShareButtonEnableState();
            }
        }

        private void NoContactsUnCheckService(InstantMessaginService service)
        {
            // The error text is formatted with the service's short description.
            this.DisplayErrorMessage(string.Format(Resources.ERROR_NO_CONTACTS, service.ShortDescription));
            service.IsChecked = false;
        }

        public override bool IsPageOnLockState()
        {
            // This pane always reports itself as locked.
            return true;
        }

        /// <summary>
        /// The temp folder is deleted at once, without waiting for the animation, and also when
        /// NavigationService is null. The slide completion goes back if it can and then unlocks.
        /// </summary>
        public override void ClickBackButtonAction()
        {
            if (NavigationService != null)
            {
                _slideAnimation(IsAnimated, (object sender, EventArgs e) =>
                {
                    if (NavigationService.CanGoBack)
                    {
                        NavigationService.GoBack();
                    }

                    // unlock quavotor
                    LockQuavoTor(false);
                }, false);
            }
            
            this.DeleteTempFolder();
            
        }

        public void ClickShareButtonAction()
        {
            // Message is read each time the executor invokes this lambda.
            this._executor(() =>
            {
                return ClickShareButtonTask(Message);
            }, RetryStrategy.Create(false, 3, 500));
        }

        private Task ClickShareButtonTask(string message)
        {
            return TaskFactoryExtension.StartNewTCS(Task.Factory, tcs =>
            {
                this.DoClickShareButton(message, tcs);
            });
        }

        /// <summary>
        /// Checks run in this order: a checked service, a selected contact, a non-empty message,
        /// and the length limit. Each failure shows a warning yet completes tcs normally, so the
        /// executor sees success. With the default limit of 140, a 141-character message stops
        /// here.
        /// </summary>
        private void DoClickShareButton(string message, TaskCompletionSource<VoidTaskResult> tcs)
        {
            if (!this.HasSelectedService())
            {
                this.DisplayErrorMessage(Resources.WARNING_NO_IM_SERVICE_SELECTED);
                tcs.TrySetResult();
                return;
            }

            if (!this.HasSelectedContactList())
            {
                this.DisplayErrorMessage(Resources.WARNING_NO_IM_CONTACTLIST_SELECTED);
                tcs.TrySetResult();
                return;
            }

            if (message == null || message == string.Empty)
            {
                this.DisplayErrorMessage(Resources.WARNING_NO_IM_SERVICE_MESSAGE);
                tcs.TrySetResult();
                return;
            }

            if (message.Length > this.MaximumMessageLength)
            {
                this.DisplayErrorMessage(Resources.WARNING_TOOLONG_SHARE_MESSAGE);
                tcs.TrySetResult();
                return;
            }

            // Share info is prepared on the UI context with the current message and file path.
            var NtfMgrPrepareShareInfoTask = this.NtfMgrPrepareShareInfoTask(message, _shareFilePath);
            NtfMgrPrepareShareInfoTask
                .ContinueWithTCSInContext(tcs, (bool isPrepareSuccess) =>
                {
                    // If preparation fails or NavigationService is null, the temp folder is
                    // deleted and the task ends without a message.
                    if (isPrepareSuccess && NavigationService != null)
                    {
                        // For each checked service, the shared contacts are grouped by profile.
                        // Services with no selected contacts are left out.
                        Dictionary<InstantMessaginService, Dictionary<string, List<string>>> shareDict = new Dictionary<InstantMessaginService, Dictionary<string, List<string>>>();
                        for (int i = 0; i < IMServices.Count; i++)
                        {
                            if (IMServices[i].IsChecked)
                            {
                                Dictionary<string, List<string>> currentContactsIDsDict = new Dictionary<string, List<string>>();
                                if (this.SelectedFriends(IMServices[i], currentContactsIDsDict))
                                {
                                    shareDict.Add(IMServices[i], currentContactsIDsDict);
                                }
                            }
                        }

                        // Sharing runs on the default scheduler, and its continuation comes back
                        // to the captured context.
                        var NtfMgrSelectContactListAndShareTask = this.NtfMgrSelectContactListAndShareTask(shareDict);
                        NtfMgrSelectContactListAndShareTask
                            .ContinueWithTCSInContext(tcs, (bool isShareSuccess) =>
                            {
                                // The temp folder is deleted whether or not the share worked.
                                this.DeleteTempFolder();

                                if (isShareSuccess)
                                {
                                    _ntfMgr.ShareSucess();
                                    // Only after a successful share are the services checked at
                                    // that moment saved as the defaults.
                                    this.SaveDefaultShareService();
                                    _slideAnimation(IsAnimated, (object sender, EventArgs e) =>
                                    {
                                        if (NavigationService.CanGoBack)
                                        {
                                            NavigationService.GoBack();
                                        }

                                        // unlock quavotor
                                        LockQuavoTor(false);
                                    }, false);
                                }
                                else
                                {
                                    // On failure the pane stays open, and the manager sets up its
                                    // share error information.
                                    _ntfMgr.SetupShareErrorInfo();
                                }

                                tcs.TrySetResult();
                            });
                    }
                    else
                    {
                        this.DeleteTempFolder();
                        tcs.TrySetResult();
                    }
                });
        }

        /// <summary>
        /// Delete temporary folder generated by quavotor
        /// </summary>
        private void DeleteTempFolder()
        {
            // Any failure in looking up or deleting the folder is swallowed, so back navigation
            // and share completion still go on.
            try
            {
                string path = _ntfMgr.GetTempFolderPath();

                if (path != string.Empty && System.IO.Directory.Exists(path))
                {
                    // The path is fetched again for the delete, and the recursive flag removes the
                    // folder's contents too.
                    System.IO.Directory.Delete(_ntfMgr.GetTempFolderPath(), true);
                }
            }
            catch
            {
                // no need to log the low level message

            }
        }

        private void UpdateShareButtonEnableState()
        {
            // Share is enabled only when a service is checked and a selected contact belongs to a
            // checked service.
            this.IsEnableShare = this.HasSelectedService() && this.HasSelectedContactList();
        }

        private void SaveDefaultShareService()
        {
            // Each checked name is appended after a '|', and the leading one is then cut off, e.g.
            // checked A and B are saved as "A|B".
            var sb = new StringBuilder();
            foreach (var item in IMServices)
            {
                if (item.IsChecked)
                {
                    sb.Append(@"|");
                    sb.Append(item.Name);
                }

            }
            PickerRegeditOperation.SetWpfDefaultShareService(WzDefaultIMServiceKey, sb.ToString().Substring(1));
        }

        public void CheckDefaultShareServiceAction()
        {
            // Runs the default-service restore through the executor, like the other actions.
            _executor(() =>
            {
                return CheckDefaultShareServiceTask();
            }, RetryStrategy.Create(false, 3, 500));
        }

        private Task CheckDefaultShareServiceTask()
        {
            return TaskFactoryExtension.StartNewTCS(Task.Factory, tcs =>
            {
                this.CheckDefaultShareService(tcs);
            });
        }

        private void CheckDefaultShareService(TaskCompletionSource<VoidTaskResult> tcs)
        {
            // Saved names are split on '|' and compared exactly with service names.
            string[] defaultIMServcieNames = PickerRegeditOperation.GetWpfDefaultShareService(WzDefaultIMServiceKey).Split('|');
            this.CheckDefaultIMService(defaultIMServcieNames, 0, tcs);
        }

        /// <summary>
        /// Walks IMServices one index at a time. After an asynchronous fetch, the next index runs
        /// only from its continuation, so services are handled in order and never overlap on
        /// Contacts. Only defaults that are already authorized are restored, and no login is
        /// attempted. For example, with "A|C" saved and services A, B, C, contacts for A and C are
        /// fetched and B is skipped.
        /// </summary>
        private void CheckDefaultIMService(string[] defaultNames, int index, TaskCompletionSource<VoidTaskResult> tcs)
        {
            if (index < IMServices.Count)
            {
                var item = IMServices[index];
                if (defaultNames.Contains(item.Name))
                {
                    if (_ntfMgr.SelectProviderByName(item.Name) && _ntfMgr.IMIsAuthorized(item.ID))
                    {
                        var NtfMgrGetContactListTask = this.NtfMgrGetContactListTask(item);
                        NtfMgrGetContactListTask
                            .ContinueWithTCSInContext(tcs, (List<string> contacts) =>
                             {
                                 if (contacts != null)
                                 {
                                     this.AddContactList(contacts, ContactListBox, item);
                                     // The service is checked only after its contacts arrive, so a
                                     // failed fetch leaves it unchecked.
                                     item.IsChecked = true;
                                 }
                                 // The prefix increment passes index + 1 to the next step.
                                 this.CheckDefaultIMService(defaultNames, ++index, tcs);
                             });
                        return;
                    }
                }

                this.CheckDefaultIMService(defaultNames, ++index, tcs);
            }
            else
            {
                // At the end, tcs completes and the share button state is refreshed once for all
                // restored services.
                tcs.TrySetResult();
                UpdateShareButtonEnableState();
            }
        }

        #endregion Class Unique Actions

        #region Background Task

        /// <summary>
        /// The result is false if the account is not valid, true if it is already authorized, and
        /// otherwise the result of IMLogin.
        /// </summary>
        private Task<bool> NtfMgrAuthorizeTask(InstantMessaginService instantMessaginService)
        {
            return Task<bool>.Factory.StartNew(() =>
            {
                return _ntfMgr.IMIsAccountValid(instantMessaginService.ID)
                    ? (!_ntfMgr.IMIsAuthorized(instantMessaginService.ID) ? _ntfMgr.IMLogin(instantMessaginService.ID) : true)
                    : false;
            },
            System.Threading.CancellationToken.None,
            TaskCreationOptions.None,
            TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// Contacts are requested on the default scheduler. A null result marks failure, which
        /// callers treat differently from an empty list.
        /// </summary>
        private Task<List<string>> NtfMgrGetContactListTask(InstantMessaginService instantMessaginService)
        {
            return Task<List<string>>.Factory.StartNew(() =>
            {
                List<string> contacts = new List<string>();
                if (_ntfMgr.GetIMContactsList(instantMessaginService.ID, contacts))
                {
                    return contacts;
                }
                else
                {
                    return null;
                }
            },
            System.Threading.CancellationToken.None,
            TaskCreationOptions.None,
            TaskScheduler.Default);
        }

        /// <summary>
        /// Runs PrepareShareInfo on the UI context, and its bool decides whether sharing goes
        /// ahead.
        /// </summary>
        private Task<bool> NtfMgrPrepareShareInfoTask(string message, string shareFilePath)
        {
            return Task<bool>.Factory.StartNew(() =>
            {
                return _ntfMgr.PrepareShareInfo(message, shareFilePath);
            },
            System.Threading.CancellationToken.None,
            TaskCreationOptions.None,
            TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// For each service, the provider is selected and IMShare is called once per profile with
        /// that profile's IDs, stopping at the first failure with false. A service whose provider
        /// cannot be selected is skipped, and an empty dictionary returns true.
        /// </summary>
        private Task<bool> NtfMgrSelectContactListAndShareTask(Dictionary<InstantMessaginService, Dictionary<string, List<string>>> shareDict)
        {
            return Task<bool>.Factory.StartNew(() =>             
                {
                    foreach (var item in shareDict)
                    {
                        InstantMessaginService instantMessaginService = item.Key;
                        if (_ntfMgr.SelectProviderByName(instantMessaginService.Name))
                        {
                            foreach (var sItem in item.Value)
                            {   
                                if (!_ntfMgr.IMShare(instantMessaginService.ID, sItem.Key, sItem.Value))
                                {
                                    return false;
                                }
                            }
                        }
                    }
                    return true;
                },
                System.Threading.CancellationToken.None,
                TaskCreationOptions.None,
                TaskScheduler.Default);
            }
        #endregion Background Task

        #region Business Logic

        /// <summary>
        /// Selected contacts of the service are grouped into the given dictionary by Profile. For
        /// example, (P1, id1), (P1, id2) and (P2, id3) give P1 → [id1, id2] and P2 → [id3]. The
        /// method returns whether anything was added.
        /// </summary>
        private bool SelectedFriends(InstantMessaginService ims, Dictionary<string, List<string>> contactsIDsDict)
        {
            foreach (var contact in this.Contacts)
            {
                if (contact.ServiceName == ims.Name && contact.Selected)
                {
                    if (contactsIDsDict.ContainsKey(contact.Profile))
                    {
                        List<string> IDs = new List<string>();
                        // The out parameter replaces the new list, so the ID is added to the list
                        // already stored in the dictionary.
                        if (contactsIDsDict.TryGetValue(contact.Profile, out IDs))
                        {
                            IDs.Add(contact.ID);
                        }
                    }
                    else
                    {
                        contactsIDsDict.Add(contact.Profile, new List<string>() { contact.ID });
                    }
                }
            }
            return contactsIDsDict.Count > 0;
        }
        
        private bool HasSelectedService()
        {
            // Returns true as soon as any service is checked, and false for an empty list.
            for (int i = 0; i < IMServices.Count; i++)
            {
                if (IMServices[i].IsChecked == true)
                    return true;
            }
            return false;
        }

        private bool HasSelectedContactList()
        {
            // Unchecking a service only hides its contacts and keeps their Selected flag, so each
            // selected contact is also tested against the checked services.
            foreach (var item in Contacts)
            {
                if (item.Selected && IMServices.Any(s => s.IsChecked && s.Name == item.ServiceName))
                    return true;
            }
            return false;
        }
        #endregion Business Logic
    }
}
