/*
 * Builds the file-action radio buttons from the element ids in a DlgControlsGroup and keeps the
 * chosen action in FileCleaningAction, raising NotifyActionEvent when it changes.
 * PreviousfileCleaningAction remembers the last accepted choice, so an upgrade prompt or a
 * cancelled expiration dialog can restore it. The expiration days and wipe flag are loaded from
 * the registry under the GalroVelInfo guid in the constructor. They are saved back after the
 * native settings dialog succeeds, which relies on ListViewNavigator.Init having created
 * S4delManager. Init links this model to FilesVisibilityViewModel, so the buttons are disabled
 * while only ignored files are shown.
 */
using System.Linq;
using System.Reflection;
using System.Collections.ObjectModel;

using GalroVel.Model;
using GalroVel.Model.ControlModel;
using GalroVel.Properties;
using GalroVel.ViewModel.RadioButtonViewModels;
using GalroVel.CommonUtils;

namespace GalroVel.ViewModel
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class RadioButtonActionsViewModel : ControlBaseModel
    {
        public delegate void NotifyActionEventHandler();
        public event NotifyActionEventHandler NotifyActionEvent;
        public delegate void NotifyWipeEventHandler();
        public event NotifyWipeEventHandler NotifyWipeEvent;
        
        /// <summary>
        /// Created on first access, so it exists before CreateRadioButtonActionsViewModels adds to
        /// it during construction.
        /// </summary>
        private ObservableCollection<RadioButtonBaseViewModel> _radioButtonModels;
        [Obfuscation(Exclude = true)]
        public ObservableCollection<RadioButtonBaseViewModel> RadioButtonModels
        {
            get
            {
                if (_radioButtonModels == null)
                {
                    _radioButtonModels = new ObservableCollection<RadioButtonBaseViewModel>();
                }
                return _radioButtonModels;
            }
        }

        private WzBGTCommand _fileCleaningAction;
        [Obfuscation(Exclude = true)]
        public WzBGTCommand FileCleaningAction
        {
            get
            {
                return _fileCleaningAction;
            }

            // Raises NotifyActionEvent instead of a property notification, and only on a real
            // change; assigning the same command is silent.
            set
            {
                if (_fileCleaningAction != value)
                {
                    _fileCleaningAction = value;
                    if (NotifyActionEvent != null)
                    {
                        NotifyActionEvent();
                    }
                }
            }
        }

        [Obfuscation(Exclude = true)]
        public WzBGTCommand PreviousfileCleaningAction { get; set; }

        /// <summary>
        /// Display text for the expire button, produced by the ExpireDays setter.
        /// </summary>
        private string _expireFileDays;
        [Obfuscation(Exclude = true)]
        public string ExpireFileDays
        {
            get
            {
                return _expireFileDays;
            }

            set
            {
                if (_expireFileDays != value)
                {
                    _expireFileDays = value;
                    Notify("ExpireFileDays");
                }
            }
        }

        private int _expireDays = 0;
        [Obfuscation(Exclude = true)]
        public int ExpireDays
        {
            get
            {
                return _expireDays;
            }
			
            set
            {
                // The extra zero test makes the first assignment format ExpireFileDays even when
                // the value is 0, so the text is never left unset. Example: if the registry gives
                // 30, ExpireFileDays becomes the TOOL_ACTION_EXPIRE_FILE_DAYS format filled with
                // 30.
                if (_expireDays != value || _expireDays == 0)
				{
					_expireDays = value;
					ExpireFileDays = string.Format(Resources.TOOL_ACTION_EXPIRE_FILE_DAYS, _expireDays);
				}
            }
        }

        private bool _wipe = false;
        [Obfuscation(Exclude = true)]
        public bool ScheduleWipe
        {
            get
            {
                return _wipe;
            }

            // Raises NotifyWipeEvent only when the flag flips.
            set
            {
                if (_wipe != value)
                {
                    _wipe = value;
                    if (NotifyWipeEvent != null)
                    {
                        NotifyWipeEvent();
                    }
                }
            }
        }

        /// <summary>
        /// The GalroVelInfo reached through ListViewNavigator is read during construction, so it
        /// must already be assigned.
        /// </summary>
        public RadioButtonActionsViewModel(DlgControlsGroup dlgControlsGroup,
                                           int rowIndex,
                                           ListViewNavigator listViewNavigator,
                                           IBGTViewModels bGTViewModels)
            : base(rowIndex, 0, listViewNavigator, bGTViewModels)
        {
            CreateRadioButtonActionsViewModels(dlgControlsGroup);
        }

        /// <summary>
        /// Subscribes only if FilesVisibilityViewModel already exists. For every tool type except
        /// UnprotectedCloud, the first CType_BM button is pre-checked and the loop stops there.
        /// </summary>
        public void Init()
        {
            if (BGTViewModels.FilesVisibilityViewModel != null)
            {
                BGTViewModels.FilesVisibilityViewModel.NotifyRadioButtonEvent += OnShowIgnoredFilesOnlyChanged;
            }
            if (this.ListViewNavigator.GalroVelInfo.GetBGToolType() != BGToolType.UnprotectedCloud)
            {
                foreach (var radiobutton in RadioButtonModels)
                {
                    if (WzBGTCommand.CType_BM == radiobutton.Command)
                    {
                        radiobutton.IsChecked = true;
                        break;
                    }
                }
            }

        }

        /// <summary>
        /// While only ignored files are shown, every button is disabled and the expire button's
        /// ShowFilesLastAccessed is turned off; both come back when that mode is left.
        /// </summary>
        private void OnShowIgnoredFilesOnlyChanged()
        {
            foreach (var radiobutton in RadioButtonModels)
            {
                radiobutton.IsEnabled = !BGTViewModels.FilesVisibilityViewModel.ShowIgnoredFilesOnly;
                if (radiobutton is ExpireFilesRadioButtonViewModel)
                {
                    radiobutton.ShowFilesLastAccessed = !BGTViewModels.FilesVisibilityViewModel.ShowIgnoredFilesOnly;
                }
            }
        }

        /// <summary>
        /// Unchecks every button whose command differs. The button carrying the new command keeps
        /// its state, so two buttons that share a command would both stay checked.
        /// </summary>
        public void FileCleaningActionChanged(WzBGTCommand command)
        {
            FileCleaningAction = command;

            foreach (var radiobutton in RadioButtonModels)
            {
                if(radiobutton.Command != command)
                {
                    radiobutton.IsChecked = false;
                }
            }
        }

        /// <summary>
        /// On a cloud folder, ScheduleDelete needs a pro or enterprise licence. Without one, the
        /// upgrade window is shown and the action reverts to the previous one; otherwise
        /// ScheduleDelete becomes the fallback.
        /// </summary>
        public void CheckScheduleDelete()
        {
            if (this.ListViewNavigator.IsCloudFolder &&
                !this.ListViewNavigator.IsProOrEvalProPhaseOrEnterprise
                )
            {
                this.ListViewNavigator.ShowUpgradeQuavoTorWindow(Resources.UPGRADE_WINDOW_SCHEDULE_AUMMARY);
                FileCleaningAction = PreviousfileCleaningAction;
                return;
            }
            PreviousfileCleaningAction = WzBGTCommand.ScheduleDelete;
        }

        public void ClickExpireFileButtonAction()
        {
            if (this.ListViewNavigator.IsCloudFolder &&
                !this.ListViewNavigator.IsProOrEvalProPhaseOrEnterprise)
            {
                this.ListViewNavigator.ShowUpgradeQuavoTorWindow(Resources.UPGRADE_WINDOW_SCHEDULE_AUMMARY);
                FileCleaningAction = PreviousfileCleaningAction;
                return;
            }

            // expireDays and wipe receive the dialog's values through out parameters, and
            // isCloudFolder is sent as 1 or 0.
            int expireDays = ExpireDays; 
            int wipe = (ScheduleWipe == true) ? 1 : 0 ;
            int isCloudFolder = (this.ListViewNavigator.IsCloudFolder == true) ? 1 : 0;
            int outCanceled = 0;

            // A false return, such as a cancel, reverts to the previous action. A true return
            // stores the new days and wipe flag, saves them under the guid, then relabels and
            // checks the expire button.
            if (NativeMethods.GetCurrentFileExpirationSettings(this.ListViewNavigator.S4delManager, this.ListViewNavigator.WindowHandle,
                                          out expireDays, out wipe, isCloudFolder, out outCanceled, 1))
            {
                ExpireDays = expireDays;
                ScheduleWipe = (wipe == 1);
                FileCleaningAction = WzBGTCommand.ScheduleDelete;
                PreviousfileCleaningAction = WzBGTCommand.ScheduleDelete;
                Utils.SaveScheduleDeleteData((this.ListViewNavigator.GalroVelInfo.GetGuid()).ToString(), ExpireDays, ScheduleWipe);

                foreach (var item in RadioButtonModels)
                {
                    if (item is ExpireFilesRadioButtonViewModel)
                    {
                        item.Name = ExpireFileDays;
                        item.IsChecked = true;
                    }
                }
            }
            else
            {
                FileCleaningAction = PreviousfileCleaningAction;
            }
        }

        /// <summary>
        /// Records the fallback used by later reverts. Any other command becomes the fallback
        /// directly. For ScheduleDelete, the licence check runs if it is already the current
        /// action; otherwise the current action is saved as the fallback.
        /// </summary>
        public void RadioButtonChecked(WzBGTCommand command)
        {
            if (command == WzBGTCommand.ScheduleDelete)
            {
                if (FileCleaningAction == WzBGTCommand.ScheduleDelete)
                {
                    CheckScheduleDelete();
                }
                else
                {
                    PreviousfileCleaningAction = FileCleaningAction;
                }
            }
            else
            {
                PreviousfileCleaningAction = command;
            }
        }        

        void CreateRadioButtonActionsViewModels(DlgControlsGroup dlgControlsGroup)
        {
            int expireDays;
            bool wipe;

            // The registry values are applied before any button exists, so the expire button's
            // Name picks up ExpireFileDays.
            RegeditOperation.GetScheduleDeleteData((this.ListViewNavigator.GalroVelInfo.GetGuid()).ToString(), out expireDays, out wipe);

            ExpireDays = expireDays;
            ScheduleWipe = wipe;

            // Buttons are added in dlgControls order; unknown element ids are ignored, and a
            // repeated id adds another button.
            foreach (var control in dlgControlsGroup.dlgControls)
            {
                var CID = control.elementId;
                switch (CID)
                {
                    case "RFRB":
                        RadioButtonModels.Add(new RadioButtonBaseViewModel
                        {
                            Name = Resources.RB_RECYCLE_FILES + " " + Resources.RB_LOCAL_ONLY,
                            IsChecked = false,
                            IsArrowButtonVisible = false,
                            Command = WzBGTCommand.Recycle,
                            IsTopDividerVisible = false,
                            IsVisible = true,
                            IsEnabled = true
                        });
                        break;

                    case "DFRB":
                        RadioButtonModels.Add(new RadioButtonBaseViewModel
                        {
                            Name = Resources.RB_DELETE_FILES,
                            IsChecked = false,
                            IsArrowButtonVisible = false,
                            Command = WzBGTCommand.Delete,
                            IsTopDividerVisible = false,
                            IsVisible = true,
                            IsEnabled = true
                        });
                        break;

                    case "XFRB":
                        // Only this button shows the arrow and opens the expiration dialog through
                        // ClickExpireFileEvent. Its visibility follows the registry setting.
                        ExpireFilesRadioButtonViewModel expireFilesRadioButtonViewModel = new ExpireFilesRadioButtonViewModel
                        {
                            Name = ExpireFileDays,
                            IsChecked = false,
                            IsArrowButtonVisible = true,
                            Command = WzBGTCommand.ScheduleDelete,
                            IsTopDividerVisible = false,
                            IsVisible = this.ListViewNavigator.IsShowScheduleFile,
                            IsEnabled = true,
                            ShowFilesLastAccessed = true
                        };
                        expireFilesRadioButtonViewModel.ClickExpireFileEvent += ClickExpireFileButtonAction;
                        RadioButtonModels.Add(expireFilesRadioButtonViewModel);
                        break;

                    case "MFRB":
                        RadioButtonModels.Add(new RadioButtonBaseViewModel
                        {
                            Name = Resources.RB_MOVE_FILES,
                            IsChecked = false,
                            IsArrowButtonVisible = false,
                            Command = WzBGTCommand.Move,
                            IsTopDividerVisible = false,
                            IsVisible = true,
                            IsEnabled = true
                        });
                        break;
                    case "ZDMRB":
                        // The top divider is shown only when at least one encryption method is
                        // still enabled and the install is enterprise.
                        bool showTopDivider = !WzUtils.QuavotorMethods.AllEncryptionMethodsDisabled() && RegeditOperation.IsEnterprise();
                        RadioButtonModels.Add(new RadioButtonBaseViewModel
                        {
                            Name = Resources.RB_ZIP_DELETE_USE_ZIP,
                            IsChecked = false,
                            IsArrowButtonVisible = false,
                            Command = WzBGTCommand.CType_LC,
                            IsTopDividerVisible = showTopDivider,
                            IsVisible = true,
                            IsEnabled = true
                        });
                        break;
                    case "ZDCRB":
                        RadioButtonModels.Add(new RadioButtonBaseViewModel
                        {
                            Name = Resources.RB_ZIP_DELETE_USE_ZIPX,
                            IsChecked = false,
                            IsArrowButtonVisible = false,
                            Command = WzBGTCommand.CType_BM,
                            IsTopDividerVisible = false,
                            IsVisible = true,
                            IsEnabled = true
                        });
                        break;
                }
            }

            // Handlers are attached after the switch, so every created button, whatever its type,
            // is wired the same way.
            foreach (var radioButton in RadioButtonModels)
            {
                radioButton.NotifyActionEvent += FileCleaningActionChanged;
                radioButton.RadioButtonCheckedEvent += RadioButtonChecked;
            }
        }
        /// <summary>
        /// Does nothing while only ignored files are shown. When Recycle's enabled state changes
        /// while it is checked, the check moves to Delete, but only if exactly one Delete button
        /// exists; otherwise Recycle keeps its check.
        /// </summary>
        public void EnableRecycleRadiobutton(bool isEnable)
        {
            if (this.ListViewNavigator.GetShowIgnoredFilesOnly())
            {
                return;
            }
            foreach (var radiobutton in RadioButtonModels)
            {
                if (radiobutton.Command == WzBGTCommand.Recycle && radiobutton.IsEnabled != isEnable)
                {
                    if (radiobutton.IsChecked)
                    {
                        var delContextMenu = RadioButtonModels.Where(x => x.Command == WzBGTCommand.Delete).ToList();
                        if (delContextMenu != null && delContextMenu.Count == 1)
                        {
                            delContextMenu[0].IsChecked = true;
                            radiobutton.IsChecked = false;
                        }
                    }
                    radiobutton.IsEnabled = isEnable;
                }
            }
        }

        /// <summary>
        /// Changes only visibility, so a checked Recycle button stays checked when hidden.
        /// </summary>
        public void HideRecycleRadiobutton(bool isHide)
        {
            foreach (var radiobutton in RadioButtonModels)
            {
                if (radiobutton.Command == WzBGTCommand.Recycle)
                {
                    radiobutton.IsVisible = !isHide;
                }
            }
        }
    }
}
