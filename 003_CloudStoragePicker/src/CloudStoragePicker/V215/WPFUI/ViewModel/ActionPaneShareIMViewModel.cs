using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization.Json;
using System.Text;
using System.IO;
using System.Threading.Tasks;
using System.Threading;
using CloudStorageService;
using CloudStoragePicker.V215.WPFUI.Model;
using CloudStoragePicker.V215.WPFUI.Commands;
using System.Windows;
using System.Windows.Controls;
using ActionPaneShareIMViewCommandModel = CloudStoragePicker.V240.WPFUI.Commands.ActionPane.ActionPaneShareIMViewCommandModel;

namespace CloudStoragePicker.V215.WPFUI.ViewModel
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    class ActionPaneShareIMViewModel : ActionPaneViewModelBase, IActionPaneShareIMActions
    {
        #region WpfUIShareIMServiceViewModel member

        //The default share IM service key(current user key).
        const string WzDefaultIMServiceKey = "DefaultIMShareService";
        //The default maximum length of messages.
        const int DefaultMaxMessageLength = 140;
        //Message you want say to friends.
        string _message = Properties.Resources.SHARE_DEFAULT_MESSAGE;
        //Maximum length of the message you are sending.
        int _maximumMessageLength = DefaultMaxMessageLength;

        /// <summary>
        /// Friends contact.
        /// </summary>
        WpfContacts _contacts;

        /// <summary>
        /// The IM service friend.
        /// </summary>
        WpfIMServices _imservices;

        /// <summary>
        /// The viewModel command.
        /// </summary>
        ActionPaneShareIMViewCommandModel _viewModelCommands;

        /// <summary>
        /// The show sub pane callback(pane animation).
        /// </summary>
        private Action<bool, EventHandler, bool> _slideAnimation;

        /// <summary>
        /// True if the share button is enabled, otherwise false.
        /// </summary>
        bool _isEnableShare = false;

        /// <summary>
        /// Selected one file in zip pane.
        /// </summary>
        bool _zipPaneSelectedOneFile;

        /// <summary>
        /// The shared file full path.
        /// </summary>
        string _shareFilePath;

        #endregion

        #region Constructor

        public ActionPaneShareIMViewModel(IntPtr owner, IWpfCallback callback, Action<bool> adjustPaneCursor, bool isAnimation, IWpfNotificationManager ntfMgr, Action<bool, EventHandler, bool> slideAnimation, bool zipPaneSelectedOneFile, string shareFilePath) :
            //Construct the base ViewModel member.
            base(owner, callback, adjustPaneCursor, isAnimation, ntfMgr)
        {
            _slideAnimation = slideAnimation;
            _zipPaneSelectedOneFile = zipPaneSelectedOneFile;
            _shareFilePath = shareFilePath;

            //Start the animation of pane.
            _slideAnimation(isAnimation, null, /*isSubpane*/ true);

            //Contacts.
            Contacts = new WpfContacts();
        }

        #endregion

        #region WpfUIShareIMServiceViewModel public member

        /// <summary>
        /// Prepare the IM share service source.
        /// </summary>
        public void InitIMServiceSource()
        {
            //Prepare share.
            _ntfMgr.PrepareShareFile(_shareFilePath);

            IMServices = new WpfIMServices();
            _ntfMgr.EnumProvidersReset();
            while (_ntfMgr.EnumProvider())
            {
                // One entry per provider the notification manager enumerates, in enumeration
                // order. The reset above restarts the enumeration each time this runs.
                IMServices.Add(new InstantMessaginService(_ntfMgr.GetName(), _ntfMgr.GetShortDescriptoin(), _ntfMgr.GetIcon(), _ntfMgr.GetID()));
            }

            //Check the default IM share service, auto sign in, load contact list.
            CheckDefaultShareServiceAction();
        }

        /// <summary>
        /// Gets or sets the contact listbox for corresponding UI pane.
        /// </summary>
        public ListBox ContactListBox
        {
            get;
            set;
        }

        /// <summary>
        /// The friend list index of the listBox item.
        /// </summary>
        public int ListBoxItemIndex
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets the message string.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public string Message
        {
            get
            {
                return this._message;
            }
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
        /// Gets or sets a value indicating whether select one file in zip pane.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public bool ZipPaneSelectedOneFile
        {
            get
            {
                return this._zipPaneSelectedOneFile;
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
        /// <summary>
        /// Gets or sets friends contact.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public WpfContacts Contacts
        {
            get
            {
                return this._contacts;
            }
            set
            {
                if (this._contacts != value)
                {
                    this._contacts = value;
                    this.Notify("Contacts");
                }
            }
        }

        /// <summary>
        /// Gets or sets the IM services.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public WpfIMServices IMServices
        {
            get
            {
                return this._imservices;
            }
            set
            {
                if (this._imservices != value)
                {
                    this._imservices = value;
                    this.Notify("IMServices");
                }
            }
        }

        /// <summary>
        /// Gets or sets the maximum length of the message.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public int MaximumMessageLength
        {
            get { return this._maximumMessageLength; }
            set 
            {
                if (this._maximumMessageLength != value)
                {
                    this._maximumMessageLength = value;
                    this.Notify("MaximumMessageLength");
                }
            }
        }

        /// <summary>
        /// Gets the viewmodel commands for share IM service.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public ActionPaneShareIMViewCommandModel ViewModelCommands
        {
            get
            {
                if (_viewModelCommands == null)
                {
                    _viewModelCommands = new ActionPaneShareIMViewCommandModel(this);
                }

                return _viewModelCommands;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to enable the share Button, the value of true to enable Button otherwise is false.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public bool IsEnableShare
        {
            get { return this._isEnableShare; }
            set 
            {
                if (this._isEnableShare != value)
                {
                    this._isEnableShare = value;
                    this.Notify("IsEnableShare");
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether a share file path is given.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public bool ExistShareFilePath
        {
            // True for any non-null path, including an empty one.
            get { return _shareFilePath != null; }
        }

        #endregion

        #region WpfUIShareIMServiceViewModel UI operations

        /// <summary>
        /// Occur when contact list changed.
        /// </summary>
        public void ChangeContactCheckBoxAction()
        {
            UpdateShareButtonEnableState();
        }

        /// <summary>
        /// Occur when space key down.
        /// </summary>
        public void SpaceKeyDownAction()
        {
            IMFriend friend = ContactListBox.SelectedItem as IMFriend;

            if (friend != null)
            {
                // Toggles the highlighted friend. The share button state is recalculated below in
                // both branches.
                friend.Selected = !friend.Selected;
            }
            else //Select first contact item.
            {                   
                // With no selection, Space selects the first contact. If that row's container
                // isn't generated, for example when the list is empty, nothing happens.
                DependencyObject dependencyObj = ContactListBox.ItemContainerGenerator.ContainerFromIndex(0);
                if (dependencyObj == null)
                {
                    return;
                }
                friend = ContactListBox.ItemContainerGenerator.ItemFromContainer(dependencyObj) as IMFriend;

                if (friend != null)
                {
                    ContactListBox.SelectedItem = friend;
                    friend.Selected = true;
                }
            }

            UpdateShareButtonEnableState();
        }

        /// <summary>
        /// Occur when account Cell CheckBox changed.
        /// </summary>
        /// <param name="checkBox">The sender Cell checkBox.</param>
        /// <param name="contactListBox">The contact listBox control.</param>
        public void ChangeServiceCheckBoxAction(CheckBox checkBox, ListBox contactListBox)
        {
            InstantMessaginService instantMessagingService = checkBox.DataContext as InstantMessaginService;

            // If the notification restrictions refuse this service, the tick is undone at once and
            // no sign-in is tried.
            if (_callback.OnPaneCheckNotificationRestrictions(instantMessagingService.ID))
            {
                // Runs through the executor with a retry strategy of 3 attempts. Faults passed to
                // the task give it the chance to try again.
                _executor.Invoke(
                    () => this.ChangeServiceCheckBoxTask(checkBox, contactListBox),
                    RetryStrategy.Create(false, 3, /* Last waiting time*/500));
            }
            else
            {
                checkBox.IsChecked = false;
            }
        }

        /// <summary>
        /// Change the serive CheckBox override.
        /// </summary>
        /// <param name="checkBox">The sender Cell checkBox.</param>
        /// <param name="contactListBox">The contact listBox control.</param>
        /// <returns>No thing.</returns>
        Task ChangeServiceCheckBoxTask(CheckBox checkBox, ListBox concactListBox)
        {
            return Task.Factory.StartNewTCS(tcs =>
            {
                this.DoChangeServiceCheckBox(checkBox, concactListBox, tcs);
            });
        }

        /// <summary>
        /// Actuly change the CheckBox.
        /// </summary>
        /// <param name="checkBox">The sender Cell checkBox.</param>
        /// <param name="contactListBox">The contact listBox control.</param>
        /// <param name="tcs">Task complete notification.</param>
        void DoChangeServiceCheckBox(CheckBox checkBox, ListBox concactListBox, TaskCompletionSource<VoidTaskResult> tcs)
        {
            // The new tick state is read at the start, before any await-style continuation, so the
            // later branches all act on the state the click produced.
            bool isAdd = checkBox.IsChecked == true;

            #region Remember the cliked checkBox's position.

            InstantMessaginService instantMessageService = checkBox.DataContext as InstantMessaginService;

            ListBoxItem lbItem = checkBox.FindAncestor<ListBoxItem>();
            ListBox listBox = lbItem.FindAncestor<ListBox>();
            // Position of the clicked account row in its own list box. Other UI code reads it
            // through ListBoxItemIndex to place or close the wait pane.
            int index = listBox.ItemContainerGenerator.IndexFromContainer(lbItem);
            //save the clicked checkbox listboxItem index for closing wait UI pane.
            ListBoxItemIndex = index;

            #endregion

            // The contacts were already loaded once, so re-ticking or unticking only shows or
            // hides this service's friends. Nothing is signed in or fetched again.
            if(instantMessageService.HasGetContacts)
            {
                int hasContactsCount = 0;

                for (int i = 0; i < Contacts.Count; i++)
                {
                    if (Contacts[i].ServiceName == instantMessageService.Name)
                    {
                        hasContactsCount++;
                        Contacts[i].IsVisible = isAdd;
                    }
                }

                //No contacts found.
                if (isAdd && hasContactsCount == 0)
                {
                    // Only when ticking: an account that loaded an empty list is unticked again,
                    // with an error message.
                    NoContactsUnCheckService(instantMessageService);
                }

                //Update share button state.
                UpdateShareButtonEnableState();

                tcs.TrySetResult();
                return;
            }
            
            // Unticking an account whose contacts were never fetched needs no work here. The task
            // is still completed, in the else branch below.
            if (isAdd)
            {
                //Select the provider.
                if (!_ntfMgr.SelectProviderByName(instantMessageService.Name))
                {
                    //Cancel check this account.
                    instantMessageService.IsChecked = false;
                    tcs.TrySetResult();
                    return;
                }

                // Sign-in must succeed before contacts are asked for. A failed or refused sign-in
                // unticks the account and hands the fault to the retry executor.
                NtfMgrAuthorizeTask(instantMessageService).ContinueWith(task =>
                {
                    if (task.Status == TaskStatus.RanToCompletion && task.Result)
                    {
                        _callback.OnPaneUpdateRibbonIMStates();

                        // The contact list is fetched in the background, but this continuation
                        // runs in the captured UI context, because AddContactList changes bound
                        // collections and the list box layout.
                        NtfMgrGetContactListTask(instantMessageService).ContinueWithTCSInContext(tcs, friendStr =>
                        {
                            if (friendStr != null)
                            {
                                AddContactList(friendStr, concactListBox, instantMessageService);
                            }

                            tcs.TrySetResult();
                        });
                    }
                    else
                    {
                        //Cancel check this account.
                        instantMessageService.IsChecked = false;

                        //we should set the error for the auto execute retry to have a chance to retry or reach a end.
                        task.TransferToTCS(tcs);
                    }
                },CancellationToken.None,  TaskContinuationOptions.None, TaskScheduler.FromCurrentSynchronizationContext());
            }
            else
            {
                tcs.TrySetResult();
            }
        }

        /// <summary>
        /// Add friend contact list when each instant message service is checked.
        /// </summary>
        /// <param name="friendStr">The contact infotmation in the instantmessage service.</param>
        /// <param name="concactListBox">The concact ListBox control.</param>
        /// <param name="instantMessageService">The selected instant messge service.</param>
        void AddContactList(List<string> friendStr, ListBox concactListBox, InstantMessaginService instantMessageService)
        {
            // Marks the contacts as fetched before the empty check. Ticking the account again then
            // goes through the visibility path and shows the "no contacts" error again, without
            // asking the provider once more.
            instantMessageService.HasGetContacts = true;

            if (friendStr.Count == 0)
            {
                NoContactsUnCheckService(instantMessageService);
                return;
            }

            // The provider returns a flat list with four consecutive strings per contact. For
            // example, 8 entries give 2 contacts, built from entries 0–3 and 4–7.
            for (int index = 0; index < friendStr.Count; index += 4)//One contact has 4 element in the array.
            {
                // Each friend carries the service name. That name is how visibility toggling,
                // SelectedFriends and the later share grouping find the friends of one account.
                Contacts.Add(new IMFriend(friendStr[index], friendStr[index + 1], friendStr[index + 2], friendStr[index + 3], instantMessageService.Name, instantMessageService.Icon));
            }

            //Order by contacts by name
            Contacts = new WpfContacts(Contacts.OrderBy(x => x.Name));
            //Update contacts box layout to refuse the horizontal scroller bar.
            concactListBox.UpdateLayout();
            UpdateShareButtonEnableState();
        }

        /// <summary>
        /// If no contact in the corresponding service, no need check this yser. 
        /// </summary>
        /// <param name="service">The instant message service which contact infomation should be updated.</param>
        void NoContactsUnCheckService(InstantMessaginService service)
        {
            DisplayErrorMessage(string.Format(Properties.Resources.ERROR_NO_CONTACTS, service.ShortDescription));
            service.IsChecked = false;
        }

        /// <summary>
        /// Indicates loackd state.
        /// </summary>
        /// <returns>true if locked, else false.</returns>
        public override bool IsPageOnLockState()
        {
            // Always reports locked, so the page counts as locked for as long as it is shown.
            return true;
        }

        /// <summary>
        /// Occur when the back Button of the share window is clicked.
        /// </summary>
        public override void ClickBackButtonAction()
        {
            if (NavigationService != null)
            {
                //Start the animation of pane.
                _slideAnimation(IsAnimated, new EventHandler((object sender, EventArgs e) =>
                {
                    if (NavigationService.CanGoBack)
                    {
                        NavigationService.GoBack();
                    }
                    // Unlocks only after the slide-out animation finished and navigation went
                    // back.
                    LockQuavoTor(false);
                }), /*isSubpane*/ false);
            }
            // Temporary share files are removed on Back even when no navigation service exists.
            DeleteTempFolder();
        }

        /// <summary>
        /// Occur when share Button is cliked.
        /// </summary>
        public void ClickShareButtonAction()
        {
            _executor.Invoke(
                () => this.ClickShareButtonTask(Message),
                RetryStrategy.Create(false, 3, /* Last waiting time*/500));
        }

        /// <summary>
        /// Click share button override.
        /// </summary>
        /// <param name="message">The content of message you want to share to each freinds.</param>
        /// <returns>No thing.</returns>
        Task ClickShareButtonTask(string message)
        {
            return Task.Factory.StartNewTCS(tcs =>
            {
                this.DoClickShareButton(message, tcs);
            });
        }

        /// <summary>
        /// Share the link to the selected accounts.
        /// </summary>
        /// <param name="message">The content of message you want to share to each freinds.</param>
        /// <param name="tcs">Task complete notification.</param>
        void DoClickShareButton(string message, TaskCompletionSource<VoidTaskResult> tcs)
        {
            //If there is no selected IM provider.
            if (!HasSelectedService())
            {
                DisplayErrorMessage(Properties.Resources.WARNING_NO_IM_SERVICE_SELECTED);
                tcs.TrySetResult();
                return;
            }

            //If no selected contact.
            if (!HasSelectedContactList())
            {
                DisplayErrorMessage(Properties.Resources.WARNING_NO_IM_CONTACTLIST_SELECTED);
                tcs.TrySetResult();
                return;
            }

            // Checks run in the order service, friend, empty message, then length. Each failure
            // shows one warning and completes the task without a retry.
            if (message == null || message == string.Empty)
            {
                DisplayErrorMessage(Properties.Resources.WARNING_NO_IM_SERVICE_MESSAGE);
                tcs.TrySetResult();
                return;
            }

            //If the message if too long.
            if (message.Length > MaximumMessageLength)
            {
                DisplayErrorMessage(Properties.Resources.WARNING_TOOLONG_SHARE_MESSAGE);
                tcs.TrySetResult();
                return;
            }

            NtfMgrPrepareShareInfoTask(message, _shareFilePath).ContinueWithTCSInContext(tcs, isPrepareSuccess =>
            {
                // A null NavigationService means the pane was already closed, so nothing is shared
                // and the temporary files are only removed.
                if (isPrepareSuccess && NavigationService != null)//Should avoid click the already closed pane.
                {
                    //Selected friends.
                    Dictionary<InstantMessaginService, Dictionary<string, List<string>>> serviceFriendDict = new Dictionary<InstantMessaginService, Dictionary<string, List<string>>>();
                    // Only ticked services with at least one selected friend go into the map. The
                    // map is grouped per service, then per profile, with a list of friend IDs for
                    // each.
                    for (int index = 0; index < IMServices.Count; index++)
                    {
                        Dictionary<string, List<string>> contactsIDsDict = new Dictionary<string, List<string>>();
                        if (IMServices[index].IsChecked && SelectedFriends(IMServices[index], contactsIDsDict))
                        {
                            serviceFriendDict.Add(IMServices[index], contactsIDsDict);
                        }
                    }

                    NtfMgrSelectContactListAndShareTask(serviceFriendDict).ContinueWithTCSInContext(tcs, isShareSuccess =>
                    {
                        //Even fail, we delete the temp folder already(the share file).
                        DeleteTempFolder();

                        if (isShareSuccess)
                        {
                            // Only a successful share saves the ticked services as defaults and
                            // closes the pane. A failure leaves the pane open for another try.
                            _ntfMgr.ShareSucess();

                            //Save the default share Service.
                            SaveDefaultShareService();

                            //Close.
                            //Start the animation of pane.
                            _slideAnimation(IsAnimated, new EventHandler((object sender, EventArgs e) =>
                            {
                                if (NavigationService.CanGoBack)
                                {
                                    NavigationService.GoBack();
                                }
                                LockQuavoTor(false);
                            }), /*isSubpane*/ false);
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
                    //Preparing failed.
                    DeleteTempFolder();
                    tcs.TrySetResult();
                }
            });
        }

        /// <summary>
        /// Delete temp folder.
        /// </summary>
        void DeleteTempFolder()
        {
            try
            {
                string folder = _ntfMgr.GetTempFolderPath();
                // An empty path or a missing folder means nothing to delete. Any deletion error is
                // swallowed so that closing or sharing continues.
                if (folder != string.Empty && Directory.Exists(folder))
                {
                    Directory.Delete(_ntfMgr.GetTempFolderPath(), true);
                }
            }
            catch { }
        }

        /// <summary>
        /// Update the share button enable state when a contact or IM service state changed.
        /// </summary>
        void UpdateShareButtonEnableState()
        {
            //Judge the share button IsEnable or not.
            //1.At lest one IM account should check.
            //2.At lest a friend checked.
            IsEnableShare = HasSelectedService() && HasSelectedContactList();
        }

        /// <summary>
        /// Save current IM Service as default service.
        /// </summary>
        void SaveDefaultShareService()
        {
            StringBuilder sb = new StringBuilder();

            foreach (InstantMessaginService imService in IMServices)
            {
                if (imService.IsChecked)
                {
                    // Every name gets a leading separator, and the Substring(1) below drops the
                    // first one. For example, ticked "A" and "B" give "|A|B", which is stored as
                    // "A|B".
                    sb.Append("|");
                    sb.Append(imService.Name);
                }
            }

            //Save default shared IM service.
            PickerRegeditOperation.SetWpfDefaultShareService(WzDefaultIMServiceKey, sb.ToString().Substring(1));
        }

        #endregion

        #region WpfUIShareIMServiceViewModel ntfMgr

        /// <summary>
        /// Check the default share service.
        /// </summary>
        public void CheckDefaultShareServiceAction()
        {
            _executor.Invoke(
                () => this.CheckDefaultShareServiceTask(),
                RetryStrategy.Create(false, 3, /* Last waiting time*/500));
        }

        /// <summary>
        /// Get the default sharing services override.
        /// </summary>
        /// <returns>No thing.</returns>
        private Task CheckDefaultShareServiceTask()
        {
            return Task.Factory.StartNewTCS(tcs =>
            {
                this.CheckDefaultShareService(tcs);
            });
        }

        /// <summary>
        /// Get the default sharing services.
        /// </summary>
        /// <param name="tcs">Task complete notification.</param>
        void CheckDefaultShareService(TaskCompletionSource<VoidTaskResult> tcs)
        {
            // The stored value is the ticked service names joined by '|', as written by
            // SaveDefaultShareService.
            string[] defaultNames = PickerRegeditOperation.GetWpfDefaultShareService(WzDefaultIMServiceKey).Split('|');
            CheckDefaultIMService(defaultNames, 0, tcs);
        }

        /// <summary>
        /// Continue to auto check the default IM services.
        /// </summary>
        /// <param name="defaultNames">The default IM services.</param>
        /// <param name="index">The current service index.</param>
        /// <param name="tcs">Task complete notification.</param>
        void CheckDefaultIMService(string[] defaultNames, int index, TaskCompletionSource<VoidTaskResult> tcs)
        {
            // Services are checked one at a time, in list order. Each contact fetch starts the
            // next step from its continuation, so provider selection and contact loading for
            // different services never overlap. The task completes only after the last service.
            if (index < IMServices.Count)
            {
                InstantMessaginService item = IMServices[index];
                //Should auto sign in.
                if (defaultNames.Contains(item.Name) && _ntfMgr.SelectProviderByName(item.Name) && _ntfMgr.IMIsAuthorized(item.ID))
                {
                    NtfMgrGetContactListTask(item).ContinueWithTCSInContext(tcs, contacts =>
                    {
                        if (contacts != null)
                        {
                            AddContactList(contacts, ContactListBox, item);
                            // The account is ticked only after its contacts were loaded. A failed
                            // fetch leaves it unticked, and the loop moves on.
                            item.IsChecked = true;
                        }

                        //Continue check next service.
                        CheckDefaultIMService(defaultNames, index + 1, tcs);
                    });
                }
                else//Continue check next service.
                {
                    CheckDefaultIMService(defaultNames, index + 1, tcs);
                }
            }
            else
            {
                tcs.TrySetResult();

                //Update ui.
                UpdateShareButtonEnableState();
            }
        }

        /// <summary>
        /// Get authorizing info or sign in third IM service.
        /// </summary>
        /// <param name="instantMessaginService">The IM service you want to get you contact list.</param>
        /// <returns>An innvocation task.</returns>
        Task<bool> NtfMgrAuthorizeTask(InstantMessaginService instantMessaginService)
        {
            // Runs on the UI context because IMLogin may open a sign-in window. Returns false for
            // an invalid account, and true without a login if the account is already authorized.
            return Task<bool>.Factory.StartNew(
                () =>
                {
                    //Account valid.
                    if (_ntfMgr.IMIsAccountValid(instantMessaginService.ID))
                    {
                        //Authorizing.
                        if (!_ntfMgr.IMIsAuthorized(instantMessaginService.ID))
                        {
                            //Try sign in(lauch authorizing window).
                            return _ntfMgr.IMLogin(instantMessaginService.ID);
                        }

                        return true;
                    }

                    return false;
                }, 
                CancellationToken.None, 
                TaskCreationOptions.None, 
                TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// Get a list of friend contact information of the selected IM account.
        /// </summary>
        /// <param name="instantMessaginService">The IM service you want to get you contact list.</param>
        /// <returns>A list of contacts.</returns>
        Task<List<string>> NtfMgrGetContactListTask(InstantMessaginService instantMessaginService)
        {
            // Runs on the default scheduler. A null result means GetIMContactsList reported
            // failure; an empty list means the account has no contacts.
            return Task<List<string>>.Factory.StartNew(
                () =>
                {
                    List<string> friendStr = new List<string>();
                    if (_ntfMgr.GetIMContactsList(instantMessaginService.ID, friendStr))
                    {
                        return friendStr;
                    }

                    return null;
                },
                CancellationToken.None, 
                TaskCreationOptions.None, 
                TaskScheduler.Default);
        }

        /// <summary>
        /// Create the url and the image to share.
        /// This time will be long, according to the picture size and corresponding upload file size.
        /// </summary>
        /// <param name="message">The message of share.</param>
        /// <param name="shareFilePath">share file path</param>
        /// <returns>Whether share info were prepared successfully.</returns>
        Task<bool> NtfMgrPrepareShareInfoTask(string message, string shareFilePath)
        {
            // Runs on the UI context. Creating the share info can take long for large files, and
            // the pane stays on the UI thread while it does.
            return Task<bool>.Factory.StartNew(
                () => _ntfMgr.PrepareShareInfo(message, shareFilePath),
                CancellationToken.None, 
                TaskCreationOptions.None, 
                TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// Select ContactList And Share.
        /// </summary>
        /// <param name="shareDict">Each IMService(account) has multiple contacts separated by channel, so we need nested dictionary.</param>
        /// <returns>A Task of sharing.</returns>
        Task<bool> NtfMgrSelectContactListAndShareTask(Dictionary<InstantMessaginService, Dictionary<string, List<string>>> shareDict)
        {
            // Runs on the default scheduler, off the UI thread, because it shares to every friend
            // one after another. The body reads only the dictionary built beforehand, not any
            // bound collection.
            return Task<bool>.Factory.StartNew(
                () =>
                { 
                    foreach (KeyValuePair<InstantMessaginService, Dictionary<string, List<string>>> shareIMService in shareDict)
                    {
                        InstantMessaginService service = shareIMService.Key;
                        if (_ntfMgr.SelectProviderByName(service.Name))
                        {
                            foreach (KeyValuePair<string, List<string>> imService in shareIMService.Value)
                            {
                                //Share one by one.
                                if (!_ntfMgr.IMShare(service.ID, imService.Key, imService.Value))
                                {
                                    // Stops at the first failed IMShare call. Friends in services
                                    // or profiles later in the loop are then never sent the share,
                                    // and the whole share counts as failed.
                                    return false;
                                }
                            }
                        }
                    }

                    return true;
                },
                CancellationToken.None, 
                TaskCreationOptions.None, 
                TaskScheduler.Default);
        }

        /// <summary>
        /// If we select any user in friend contact list, mark this in the dictionary.
        /// </summary>
        /// <param name="ims">Each instant message services has multiple friend.</param>
        /// <param name="contactsIDsDict">The struction is dictionary{profile{id}}.</param>
        /// <returns>Is has selected friends.</returns>
        private bool SelectedFriends(InstantMessaginService ims, Dictionary<string, List<string>> contactsIDsDict)
        {
            foreach (IMFriend f in Contacts)
            {
                if (f.ServiceName == ims.Name && f.Selected)
                {
                    // Friends of the same profile are collected into one ID list, so IMShare is
                    // called once per profile and not once per friend.
                    if (contactsIDsDict.ContainsKey(f.Profile))
                    {
                        List<string> hasContents = new List<string>();
                        // TryGetValue replaces the list created just above with the one already
                        // stored, so the ID is added to the stored list.
                        if (contactsIDsDict.TryGetValue(f.Profile, out hasContents))
                        {
                            hasContents.Add(f.ID); 
                        }
                    }
                    else
                    {
                        contactsIDsDict.Add(f.Profile, new List<string>() { f.ID });
                    }
                }
            }

            // True when this service has at least one selected friend.
            return contactsIDsDict.Count > 0 ? true : false;
        }

        /// <summary>
        /// Has selectec any IM service.
        /// </summary>
        /// <returns>If has selected any IM service. true:yes, false:no.</returns>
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

        /// <summary>
        /// Has selectec any friend in the selected IM service.
        /// </summary>
        /// <returns>If has selected any friend. true:yes, false:no.</returns>
        private bool HasSelectedContactList()
        {
            foreach (IMFriend f in Contacts)
            {
                // Counts selected friends of ticked services only, as the share grouping does.
                if (f.Selected && IMServices.Any(s => s.IsChecked && s.Name == f.ServiceName))
                {
                    return true;
                }
            }
            return false;
        }

        #endregion
    }
}
