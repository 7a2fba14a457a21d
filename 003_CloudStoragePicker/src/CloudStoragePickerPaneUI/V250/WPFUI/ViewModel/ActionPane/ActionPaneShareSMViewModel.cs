/*
 * Drives a share pane that posts a message, optionally with a file path, to social media providers
 * exposed by a notification manager. InitSMServiceSource builds the provider list and then
 * re-checks the providers saved as defaults. Each checkbox change selects and authorizes a
 * provider, loading its groups when needed, and then recomputes the share button state and the
 * smallest message limit. Sharing validates the message, prepares share info once, and then shares
 * through each checked provider in list order. The notification manager keeps a current provider
 * that the code switches with SelectProviderByName before every per-provider call, so those calls
 * depend on that order. Slow manager calls run as tasks whose results continue through completion
 * sources handed to an executor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Interop;
using CloudStoragePicker;
using CloudStoragePickerPaneUI.V250.WPFUI.Commands.ActionPane;
using CloudStoragePickerPaneUI.V250.WPFUI.Model;
using CloudStorageService;
using SocialMediaService = CloudStoragePicker.V240.WPFUI.Model.SocialMediaService;
using SMGroup = CloudStoragePicker.V240.WPFUI.Model.SMGroup;

namespace CloudStoragePickerPaneUI.V250.WPFUI.ViewModel.ActionPane
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    internal class ActionPaneShareSMViewModel : ActionPaneShareViewModelBase
    {
        /// <summary>
        /// Name of the registry value under which the checked provider names are saved and read
        /// back as a bar-separated list.
        /// </summary>
        private const string WzDefaultSMServiceKey = "DefaultSMShareService";
        /// <summary>
        /// Starting value of MaximumMessageLength, and its upper bound after each recompute:
        /// provider limits can only lower it.
        /// </summary>
        private const int DefaultMaxMessageLength = 140;

        /// <summary>
        /// Null until InitSMServiceSource runs; every loop over SMService assumes it has been set.
        /// </summary>
        private List<SocialMediaService> _SMService;
        private string _message = CloudStoragePicker.Properties.Resources.SHARE_DEFAULT_MESSAGE;
        private ActionPaneShareSMViewCommandModel _viewModelCommands;
        private int _maximumMessageLength = DefaultMaxMessageLength;
        /// <summary>
        /// Animation callback taken from the owner; its arguments are the animate flag, a
        /// completion handler, and a flag that is true only in the constructor's call.
        /// </summary>
        private Action<bool, EventHandler, bool> _slideAnimation;
        private bool _isEnableShare;
        private bool _zipPaneSelectedOneFile;
        /// <summary>
        /// Passed to PrepareShareInfo; null makes ExistShareFilePath false.
        /// </summary>
        private string _shareFilePath;

        public ActionPaneShareSMViewModel(IntPtr owner, IActionPaneCallback callback, Action<bool> adjustPaneCursor, bool isAnimation, IWpfNotificationManager ntfMgr, Action<bool, EventHandler, bool> slideAnimation, bool zipPaneSelectedOneFile, string shareFilePath)
            : base(owner, callback, adjustPaneCursor, isAnimation, ntfMgr)
        {
            _slideAnimation = slideAnimation;
            _zipPaneSelectedOneFile = zipPaneSelectedOneFile;
            _shareFilePath = shareFilePath;
            // Starts the pane's animation at construction with no completion handler.
            _slideAnimation(isAnimation, null, true);
        }

        #region

        /// <summary>
        /// Fills SMService from the notification manager and then starts pre-checking saved
        /// defaults; run it before any checkbox or share action, since those loop over SMService.
        /// </summary>
        public void InitSMServiceSource()
        {
            List<SocialMediaService> SMServiceList = new List<SocialMediaService>();
            // Rewinds the manager's provider enumeration; each EnumProvider call then moves to the
            // next provider and the Get calls read the current one.
            _ntfMgr.EnumProvidersReset();
            Dictionary<string, SocialMediaService> smsMapping = new Dictionary<string, SocialMediaService>();
            while (_ntfMgr.EnumProvider())
            {
                if (_ntfMgr.SupportShare())
                {
                    // Providers are keyed by name, so a second provider with the same name makes
                    // Dictionary.Add throw.
                    smsMapping.Add(_ntfMgr.GetName(), new SocialMediaService(_ntfMgr.GetName(), _ntfMgr.GetShortDescriptoin(), _ntfMgr.GetIcon(), _ntfMgr.HasGroup(), _ntfMgr.GetID()));
                }
            }
            // Sorting by name sets the display order, which is also the order that sharing and
            // default restoration walk; providers disabled in the registry are left out.
            foreach (var sms in smsMapping.OrderBy(o => o.Key))
            {
                if (!PickerRegeditOperationForWPF.IsNotificationProviderDisable(sms.Value.Name))
                {
                    SMServiceList.Add(sms.Value);
                }
            }
            _ntfMgr.EnumProvidersReset();
            SMService = SMServiceList;

            // Runs after SMService is assigned because the restore walks that list by index.
            CheckDefaultShareServiceAction();
        }

        #endregion

        #region

        /// <summary>
        /// The message to share
        /// </summary>
        [Obfuscation(Exclude = true)]
        public string Message
        {
            get
            {
                return _message;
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
        /// Index of the list box item whose check box was last changed
        /// </summary>
        public int ListBoxItemIndex
        {
            get;
            private set;
        }

        /// <summary>
        /// when zip pane selected only one file
        /// </summary>
        [Obfuscation(Exclude = true)]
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

        [Obfuscation(Exclude = true)]
        public ActionPaneShareSMViewCommandModel ViewModelCommands
        {
            // Created on first access and reused afterwards.
            get
            {
                if (_viewModelCommands == null)
                {
                    _viewModelCommands = new ActionPaneShareSMViewCommandModel(this);
                }

                return _viewModelCommands;
            }
        }

        /// <summary>
        /// Message characters limit
        /// </summary>
        [Obfuscation(Exclude = true)]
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

        /// <summary>
        /// SMService List
        /// </summary>
        [Obfuscation(Exclude = true)]
        public List<SocialMediaService> SMService
        {
            get
            {
                return _SMService;
            }
            set
            {
                if (_SMService != value)
                {
                    _SMService = value;
                    Notify("SMService");
                }
            }
        }

        [Obfuscation(Exclude = true)]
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

        [Obfuscation(Exclude = true)]
        public bool ExistShareFilePath
        {
            get
            {
                // An empty path still counts as existing; only null gives false.
                return _shareFilePath != null;
            }
        }

        #endregion

        #region override
        /// <summary>
        /// Returns true unconditionally, so this page always reports itself as locked.
        /// </summary>
        public override bool IsPageOnLockState()
        {
            // Lock UI on this page
            return true;
        }

        public void ClickComboBoxExecuteAction(ComboBox comboBox)
        {
            comboBox.IsDropDownOpen = true;
        }

        public override void ClickBackButtonAction()
        {
            if (NavigationService != null)
            {
                // Navigating back and unlocking wait for the animation's completion handler; if
                // NavigationService is null neither happens.
                _slideAnimation(IsAnimated, (sender, e) =>
                {
                    if (NavigationService.CanGoBack)
                    {
                        NavigationService.GoBack();
                    }
                    LockQuavoTor(false);
                }, false);
            }
            // Runs right away, before the animation's handler, and also when NavigationService is
            // null.
            DeleteTempFolder();
        }
        #endregion

        #region

        /// <summary>
        /// Select or deselect a SM service
        /// </summary>
        /// <param name="checkBox"></param>
        public void ChangeServiceCheckBoxAction(CheckBox checkBox)
        {
            // The service comes from the checkbox's data context; when the callback rejects its
            // ID, the box is unchecked and no task runs.
            SocialMediaService socialMediaService = checkBox.DataContext as SocialMediaService;
            if (_callback.OnPaneCheckNotificationRestrictions(socialMediaService.ID))
            {
                // Otherwise the change runs through the shared executor with the same retry
                // arguments as the share and restore actions.
                _executor(() =>
                {
                    return ChangeServiceCheckBoxTask(checkBox);
                }, RetryStrategy.Create(false, 3, 500));
            } else
            {
                checkBox.IsChecked = false;
            }
        }

        /// <summary>
        /// Change the check state of SM service
        /// </summary>
        /// <param name="checkBox"></param>
        /// <returns></returns>
        private Task ChangeServiceCheckBoxTask(CheckBox checkBox)
        {
            // The returned task finishes only when one of DoChangeServiceCheckBox's exit paths
            // completes tcs.
            return Task.Factory.StartNewTCS((tcs) =>
            {
                DoChangeServiceCheckBox(checkBox, tcs);
            });
        }

        /// <summary>
        /// The checkbox already carries its new state here. Every exit path completes tcs and then
        /// refreshes IsEnableShare and MaximumMessageLength, so the button and the limit follow the
        /// final checkbox state, including when a failed step unchecks the box.
        /// </summary>
        private void DoChangeServiceCheckBox(CheckBox checkBox, TaskCompletionSource<VoidTaskResult> tcs)
        {
            bool isChecked = checkBox.IsChecked.GetValueOrDefault();
            SocialMediaService socialMediaService = checkBox.DataContext as SocialMediaService;
            ListBoxItem listBoxItem = VisualTreeHelperUtils.FindAncestor<ListBoxItem>(checkBox);
            ListBox parentListBox = VisualTreeHelperUtils.FindAncestor<ListBox>(listBoxItem);
            int index = parentListBox.ItemContainerGenerator.IndexFromContainer(listBoxItem);
            // Records the row position of the changed checkbox in its ListBox, found by walking up
            // the visual tree.
            ListBoxItemIndex = index;
            if (isChecked)
            {
                // Makes this provider current in the manager; if it cannot be selected, the box is
                // reverted.
                if (!_ntfMgr.SelectProviderByName(socialMediaService.Name))
                {
                    checkBox.IsChecked = false;
                    tcs.TrySetResult();
                    UpdateShareButtonEnableState();
                    UpdateMaximumMessageLength();
                    return;
                }

                // Authorization runs on the thread pool, and its result comes back through the
                // continuation helper together with tcs.
                NtfMgrAuthorizeTask().ContinueWithTCSInContext(tcs, (isAuthorized) =>
                    {
                        if (!isAuthorized)
                        {
                            checkBox.IsChecked = false;
                            tcs.TrySetResult();
                            UpdateShareButtonEnableState();
                            UpdateMaximumMessageLength();
                            return;
                        }

                        // The ribbon is asked to refresh only after authorization succeeds.
                        _callback.OnPaneUpdateRibbonSMStates();

                        // Groups are fetched once per service: a later check finds Groups set and
                        // skips the fetch.
                        if (socialMediaService.Groups == null && socialMediaService.HasOptions)
                        {
                            NtfMgrGetGroupListTask().ContinueWithTCSInContext(tcs, (groupsStr) =>
                                {
                                    if (groupsStr != null)
                                    {
                                        AddGroupList(groupsStr, socialMediaService);
                                    }
                                    else
                                    {
                                        // A null group list means the fetch failed, so the
                                        // selection is undone.
                                        checkBox.IsChecked = false;
                                    }
                                    tcs.TrySetResult();
                                    UpdateShareButtonEnableState();
                                    UpdateMaximumMessageLength();
                                });
                        }
                        else
                        {
                            tcs.TrySetResult();
                            UpdateShareButtonEnableState();
                            UpdateMaximumMessageLength();
                        }
                    }
                );
            }
            else
            {
                // Unchecking needs no manager call; only the derived state is refreshed.
                tcs.TrySetResult();
                UpdateShareButtonEnableState();
                UpdateMaximumMessageLength();
            }
        }

        /// <summary>
        /// Turns the manager's flat group list into SMGroup objects. Index 0 becomes the selected
        /// group ID, and the remaining items are read in pairs, with the second of each pair passed
        /// first to SMGroup. A five-item list gives two groups, from indexes 1–2 and 3–4.
        /// </summary>
        private void AddGroupList(List<string> groupsStr, SocialMediaService socialMediaService)
        {
            List<SMGroup> smGroup = new List<SMGroup>();
            for (int i = 1; i < groupsStr.Count; i += 2)
            {
                smGroup.Add(new SMGroup(groupsStr[i + 1], groupsStr[i]));
            }
            socialMediaService.Groups = smGroup;
            socialMediaService.SelectedGroupID = groupsStr[0];
        }

        /// <summary>
        /// Resets the limit to 140, then lowers it to the smallest limit reported by any checked
        /// provider that can be selected. With checked limits of 280 and 100 the result is 100;
        /// with only 280 it stays 140. Each step assigns the property, so the view can be notified
        /// along the way.
        /// </summary>
        private void UpdateMaximumMessageLength()
        {
            MaximumMessageLength = DefaultMaxMessageLength;
            foreach (SocialMediaService socialMediaService in SMService)
            {
                if (socialMediaService.IsChecked)
                {
                    // Set the max length of the message
                    if (_ntfMgr.SelectProviderByName(socialMediaService.Name))
                    {
                        int maximummessageLength = _ntfMgr.GetMaximummessageLength();
                        if (maximummessageLength < MaximumMessageLength)
                        {
                            MaximumMessageLength = maximummessageLength;
                        }
                    }
                }
            }
        }

        private void UpdateShareButtonEnableState()
        {
            IsEnableShare = SelectedService();
        }

        /// <summary>
        /// True once any service is checked; false for an empty list.
        /// </summary>
        private bool SelectedService()
        {
            foreach (SocialMediaService socialMediaService in SMService)
            {
                if (socialMediaService.IsChecked)
                {
                    return true;
                }
            }

            return false;
        }

        #endregion

        #region Share

        /// <summary>
        /// Share
        /// </summary>
        public void ClickShareButtonAction()
        {
            _executor(() =>
            {
                // Message is read when the executor invokes this lambda, not when the button is
                // clicked.
                return ClickShareButtonTask(Message);
            },RetryStrategy.Create(false, 3, 500));
        }

        private Task ClickShareButtonTask(string message)
        {
            return Task.Factory.StartNewTCS((tcs) =>
            {
                DoClickShareButton(message, tcs);
            });
        }

        /// <summary>
        /// Checks run in order: nothing selected, empty message, message too long. Each failure
        /// shows its warning and completes tcs without sharing; a message of exactly
        /// MaximumMessageLength characters passes.
        /// </summary>
        private void DoClickShareButton(string message, TaskCompletionSource<VoidTaskResult> tcs)
        {
            if (!SelectedService())
            {
                DisplayErrorMessage(CloudStoragePicker.Properties.Resources.WARNING_NO_SM_SERVICE_SELECTED);
                tcs.TrySetResult();
                return;
            }

            //If the message displayed is empty, a warning will be displayed
            if (message == null || message == string.Empty)
            {
                DisplayErrorMessage(CloudStoragePicker.Properties.Resources.WARNING_NO_SM_SERVICE_MESSAGE);
                tcs.TrySetResult();
                return;
            }

            // Char limit
            if (message.Length > MaximumMessageLength)
            {
                DisplayErrorMessage(CloudStoragePicker.Properties.Resources.WARNING_TOOLONG_SHARE_MESSAGE);
                tcs.TrySetResult();
                return;
            }

            // Preparation runs once for all services, and sharing starts only if it succeeds and
            // NavigationService is present.
            NtfMgrPrepareShareInfoTask(message, _shareFilePath).ContinueWithTCSInContext(tcs, (isPrepareSuccess) =>
                {
                    if (isPrepareSuccess && NavigationService != null)
                    {
                        //All the services will share a same message
                        NtfMgrDoShareTask().ContinueWithTCSInContext(tcs, (isShareSuccess) =>
                            {
                                if (isShareSuccess)
                                {
                                    // On success the temp folder is removed, the manager is told,
                                    // and the checked names are saved as defaults for the next
                                    // InitSMServiceSource, all before the pane slides back.
                                    DeleteTempFolder();
                                    _ntfMgr.ShareSucess();
                                    SaveDefaultShareService();
                                    _slideAnimation(IsAnimated, (sender, e) =>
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
                                    // On failure the manager sets up its error info and the pane
                                    // stays open.
                                    _ntfMgr.SetupShareErrorInfo();
                                }
                                tcs.TrySetResult();
                            }
                        );
                    }
                    else
                    {
                        // tcs is completed on this path as well, so the executor's task ends.
                        tcs.TrySetResult();
                    }
                }
            );
        }

        /// <summary>
        /// Removes the manager's temp folder and its contents. An empty path is skipped, and any
        /// exception is swallowed, so this never throws to its callers.
        /// </summary>
        private void DeleteTempFolder()
        {
            try
            {
                string path = _ntfMgr.GetTempFolderPath();
                if (path != string.Empty)
                {
                    if (System.IO.Directory.Exists(path))
                    {
                        System.IO.Directory.Delete(_ntfMgr.GetTempFolderPath(), true);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Saves the checked names joined by '|': each name is appended after a bar and
        /// Substring(1) drops the leading one, so A and B give "A|B".
        /// </summary>
        private void SaveDefaultShareService()
        {
            StringBuilder defaultSMService = new StringBuilder();
            foreach (SocialMediaService socialMediaService in SMService)
            {
                if (socialMediaService.IsChecked)
                {
                    defaultSMService.Append("|");
                    defaultSMService.Append(socialMediaService.Name);
                }
            }
            PickerRegeditOperationForWPF.SetWpfDefaultShareService(WzDefaultSMServiceKey, defaultSMService.ToString().Substring(1));;
        }

        public void CheckDefaultShareServiceAction()
        {
            _executor(() =>
            {
                return CheckDefaultShareServiceTask();
            }, RetryStrategy.Create(false, 3, 500));
        }

        private Task CheckDefaultShareServiceTask()
        {
            return Task.Factory.StartNewTCS((tcs) =>
            {
                CheckDefaultShareService(tcs);
            });
        }

        private void CheckDefaultShareService(TaskCompletionSource<VoidTaskResult> tcs)
        {
            // Reads the saved list, splits it on '|', and starts the walk at index 0.
            string[] defaultSMServices = PickerRegeditOperationForWPF.GetWpfDefaultShareService(WzDefaultSMServiceKey).Split('|');
            CheckDefaultSMService(defaultSMServices, 0, tcs);
        }

        /// <summary>
        /// Walks SMService one index at a time, recursing from inside continuations so that a group
        /// fetch for one service finishes before the next is examined. A service is checked only if
        /// its name is in the saved list, it can be selected, and it is already authorized; no
        /// authorization prompt happens here. If groups cannot be loaded, the service stays
        /// unchecked. After the last index, tcs completes and the button state and limit are
        /// refreshed.
        /// </summary>
        private void CheckDefaultSMService(string[] defaultNames, int index, TaskCompletionSource<VoidTaskResult> tcs)
        {
            if (index < SMService.Count)
            {
                SocialMediaService socialMediaService = SMService[index];
                if (defaultNames.Contains(socialMediaService.Name)
                    && _ntfMgr.SelectProviderByName(socialMediaService.Name)
                    && _ntfMgr.IsAuthorized())
                {
                    if (socialMediaService.HasOptions)
                    {
                        NtfMgrGetGroupListTask().ContinueWithTCSInContext(tcs, (groupsStr) =>
                            {
                                if (groupsStr != null)
                                {
                                    AddGroupList(groupsStr, socialMediaService);
                                    socialMediaService.IsChecked = true;
                                }
                                CheckDefaultSMService(defaultNames, index + 1, tcs);
                            });
                    }
                    else
                    {
                        socialMediaService.IsChecked = true;
                        CheckDefaultSMService(defaultNames, index + 1, tcs);
                    }
                }
                else
                {
                    CheckDefaultSMService(defaultNames, index + 1, tcs);
                }
            }
            else
            {
                tcs.TrySetResult();
                UpdateShareButtonEnableState();
                UpdateMaximumMessageLength();
            }
        }

        private Task<bool> NtfMgrAuthorizeTask()
        {
            return Task<bool>.Factory.StartNew(
            () =>
            {
                // Authorization is requested only when the current provider is not yet authorized;
                // this runs on the thread pool.
                if (!_ntfMgr.IsAuthorized())
                {
                    return _ntfMgr.Authorize();
                }
                else
                {
                    return true;
                }
            }, CancellationToken.None, TaskCreationOptions.None, TaskScheduler.Default);
        }

        private Task<List<string>> NtfMgrGetGroupListTask()
        {
            return Task<List<string>>.Factory.StartNew(
            () =>
            {
                // Reads the group list of whichever provider is current when the task runs on the
                // thread pool.
                return _ntfMgr.GetGroupList();
            }, CancellationToken.None, TaskCreationOptions.None, TaskScheduler.Default);
        }

        /// <summary>
        /// Unlike the other manager tasks, this one is scheduled on the synchronization context
        /// that is current when it is created. The loop selects checked providers in order and
        /// stops at the first one that is selected and lacks smart share, which decides the
        /// provider that is current when PrepareShareInfo runs.
        /// </summary>
        private Task<bool> NtfMgrPrepareShareInfoTask(string message, string shareFilePath)
        {
            return Task<bool>.Factory.StartNew(
            () =>
            {
                foreach (SocialMediaService smService in SMService)
                {
                    if (smService.IsChecked && _ntfMgr.SelectProviderByName(smService.Name) && !_ntfMgr.IsSupportSmartShare())
                    {
                        break;
                    }
                }
                return _ntfMgr.PrepareShareInfo(message, shareFilePath);
            }, CancellationToken.None, TaskCreationOptions.None, TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// Shares through each checked service that can be selected, in list order, using the saved
        /// group ID for services with options. The first failed share returns false and later
        /// services are not reached; a service that cannot be selected is passed over.
        /// </summary>
        private Task<bool> NtfMgrDoShareTask()
        {
            return Task<bool>.Factory.StartNew(
            () =>
            {
                // All the service will share a same message
                foreach (SocialMediaService socialMediaService in SMService)
                {
                    if (socialMediaService.IsChecked && _ntfMgr.SelectProviderByName(socialMediaService.Name))
                    {
                        if (socialMediaService.HasOptions)
                        {
                            if (!_ntfMgr.SelectGroupAndShare(socialMediaService.SelectedGroupID))
                            {
                                return false;
                            }
                        } 
                        else if(!_ntfMgr.Share())
                        {
                            return false;
                        }
                    }
                }
                return true;
            }, CancellationToken.None, TaskCreationOptions.None, TaskScheduler.Default);
        }
        #endregion
    }
}
