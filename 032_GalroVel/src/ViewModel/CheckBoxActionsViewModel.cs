/*
 * Builds up to four option checkboxes from the dialog definition and keeps their checked and
 * enabled states in step with the rest of the tool. The constructor turns each recognised element
 * id into a CheckBoxBaseViewModel, stores it in a field and adds it to CheckBoxModels. Init must
 * run next, after the files-visibility and radio-button view models are in BGTViewModels. It sets
 * the option defaults and subscribes to those view models' events and to each checkbox's click
 * notification. A click copies a box into its option property, while entering the ignored-files
 * view or changing the cleaning action saves a box's state into the matching *CB property and
 * restores it later.
 */
using System.Collections.ObjectModel;
using System.Drawing;
using System.Reflection;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using GalroVel.Controls;
using GalroVel.Model.ControlModel;
using GalroVel.Properties;
using GalroVel.ViewModel.CheckBoxViewModels;
using GalroVel.WzUtils;

namespace GalroVel.ViewModel
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class CheckBoxActionsViewModel : ControlBaseModel
    {
        /// <summary>
        /// Created on first access to CheckBoxModels and filled in dialog-definition order.
        /// </summary>
        private ObservableCollection<ToggleButtonBaseModel> _checkBoxModels;

        /// <summary>
        /// Each stays null when its element id is absent from the definition. The encrypt one also
        /// stays null unless IsEnterprise is true and AllEncryptionMethodsDisabled is false.
        /// </summary>
        private CheckBoxBaseViewModel _notCombinedCheckBoxViewModel;
        private CheckBoxBaseViewModel _wipeDeleteCheckBoxViewModel;
        private CheckBoxBaseViewModel _replaceShortcutsCheckBoxViewModel;
        private CheckBoxBaseViewModel _encryptFilesCheckBoxViewModel;

        public CheckBoxActionsViewModel(DlgControlsGroup dlgControlsGroup, int rowIndex, ListViewNavigator listViewNavigator, IBGTViewModels bGTViewModels)
            : base(rowIndex, 0, listViewNavigator, bGTViewModels)
        {
            // This only builds the checkbox models; no events are wired and no option defaults are
            // set until Init runs.
            CreateCheckBoxActionsViewModels(dlgControlsGroup);
        }

        /// <summary>
        /// Call once, after construction: a second call adds every handler again, so each would run
        /// twice per event. The other view models are subscribed to only if they already exist in
        /// BGTViewModels, so create them first.
        /// </summary>
        public void Init()
        {
            if (BGTViewModels.FilesVisibilityViewModel != null)
            {
                BGTViewModels.FilesVisibilityViewModel.NotifyCheckBoxEvent += OnShowIgnoredFilesOnlyChanged;
            }

            if (BGTViewModels.RadioButtonActionsViewModel != null)
            {
                BGTViewModels.RadioButtonActionsViewModel.NotifyActionEvent += OnFileCleaningActionChanged;
                BGTViewModels.RadioButtonActionsViewModel.NotifyWipeEvent += OnScheduleWipeChanged;
            }

            // In a cloud folder the wipe and shortcut boxes are forced off and locked; this branch
            // expects the WDFCB and RFCCB checkboxes to exist.
            if (ListViewNavigator.IsCloudFolder)
            {
                _wipeDeleteCheckBoxViewModel.IsChecked = false;
                _wipeDeleteCheckBoxViewModel.IsEnabled = false;

                _replaceShortcutsCheckBoxViewModel.IsChecked = false;
                _replaceShortcutsCheckBoxViewModel.IsEnabled = false;
            }
            else
            {
                // Outside cloud folders the wipe option defaults to on; in a cloud folder it keeps
                // its current value, which is false unless set earlier.
                UseWipeToDeleteFiles = true;
            }

            // These lines set only the option properties, not the checkboxes, which keep the
            // states given when they were created.
            ReplaceFilesWithShorcuts = false;
            NotCombineWhenZiping = true;
            // Uses the same condition under which CreateCheckBoxActionsViewModels builds the
            // encrypt checkbox, which also starts checked.
            EncryptWhenZipping = RegeditOperation.IsEnterprise() && !QuavotorMethods.AllEncryptionMethodsDisabled();

            // for to save states after ghosting in FileExplorer
            WDFCBChecked = UseWipeToDeleteFiles;
            // These seeds are what the handlers restore the first time a box is re-enabled; for
            // example, RFCCBChecked false means the shortcut box comes back unchecked the first
            // time Move is chosen.
            RFCCBChecked = ReplaceFilesWithShorcuts;
            DCCBChecked = NotCombineWhenZiping;
            EFCBChecked = EncryptWhenZipping;

            // for to save states even ghosting in FileExplorer
            EFCBEnabled = EncryptWhenZipping;

            // checkbox Click event
            if (_wipeDeleteCheckBoxViewModel != null)
            {
                // Each click handler is attached only when its checkbox exists, so the handlers
                // can use their field without a null check.
                _wipeDeleteCheckBoxViewModel.NotifyEvent += SetUseWipeToDeleteFiles;
            }

            if (_replaceShortcutsCheckBoxViewModel != null)
            {
                _replaceShortcutsCheckBoxViewModel.NotifyEvent += SetReplaceFilesWithShorcuts;
            }

            if (_notCombinedCheckBoxViewModel != null)
            {
                _notCombinedCheckBoxViewModel.NotifyEvent += SetNotCombineWhenZiping;
            }

            if (_encryptFilesCheckBoxViewModel != null)
            {
                _encryptFilesCheckBoxViewModel.NotifyEvent += SetEncryptWhenZipping;
            }
        }


        [Obfuscation(Exclude = true)]
        public ObservableCollection<ToggleButtonBaseModel> CheckBoxModels
        {
            get
            {
                // Never returns null: the collection is created on first read and then reused, so
                // the constructor's Add calls and any binding share one instance.
                if (_checkBoxModels == null)
                {
                    _checkBoxModels = new ObservableCollection<ToggleButtonBaseModel>();
                }

                return _checkBoxModels;
            }
        }

        /// <summary>
        /// Option values seeded by Init and updated from checkbox clicks; as auto-properties they
        /// raise no change notification.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public bool UseWipeToDeleteFiles { get; set; }
        [Obfuscation(Exclude = true)]
        public bool ReplaceFilesWithShorcuts { get; set; }
        [Obfuscation(Exclude = true)]
        public bool NotCombineWhenZiping { get; set; }
        [Obfuscation(Exclude = true)]
        public bool EncryptWhenZipping { get; set; }

        /// <summary>
        /// Saved checked and enabled state, one pair per checkbox, written before a box is cleared
        /// and locked and read back when it is restored. The ignored-files handler and the
        /// cleaning-action handler both write the Checked values.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public bool WDFCBChecked { get; set; }
        public bool WDFCBEnabled { get; set; }
        [Obfuscation(Exclude = true)]
        public bool RFCCBChecked { get; set; }
        public bool RFCCBEnabled { get; set; }
        [Obfuscation(Exclude = true)]
        public bool DCCBChecked { get; set; }
        public bool DCCBEnabled { get; set; }
        [Obfuscation(Exclude = true)]
        public bool EFCBChecked { get; set; }
        public bool EFCBEnabled { get; set; }

        #region " checkbox events "
        /// <summary>
        /// The click notification carries no value, so the handler reads the box's state back.
        /// </summary>
        private void SetUseWipeToDeleteFiles()
        {
            UseWipeToDeleteFiles = _wipeDeleteCheckBoxViewModel.IsChecked;
        }

        private void SetReplaceFilesWithShorcuts()
        {
            ReplaceFilesWithShorcuts = _replaceShortcutsCheckBoxViewModel.IsChecked;
        }

        private void SetNotCombineWhenZiping()
        {
            NotCombineWhenZiping = _notCombinedCheckBoxViewModel.IsChecked;
        }

        /// <summary>
        /// Both the option and EFCBChecked take the box's state, so the cleaning-action handler
        /// later restores the latest choice.
        /// </summary>
        private void SetEncryptWhenZipping()
        {
            // save check status of 'Encrptying files' checkbox
            EncryptWhenZipping = EFCBChecked =_encryptFilesCheckBoxViewModel.IsChecked;

            // Outside the enterprise edition a checked box is refused: an information dialog is
            // shown and the box is cleared.
            if(EncryptWhenZipping && !RegeditOperation.IsEnterprise())
            {
                // The dialog takes a WPF image, so the system information icon's handle is
                // converted to a BitmapSource covering the whole icon at its own size.
                BitmapSource bs = Imaging.CreateBitmapSourceFromHIcon(SystemIcons.Information.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                FlatMessageBox.ShowDialog(Resources.ENTERPRISE_RESTRICTED_FEATURE, bs, Resources.NOTIFICATION_OK, null, false);

                _encryptFilesCheckBoxViewModel.IsChecked = false;
            }
        }
        #endregion

        #region " FilesVisibilityViewModel events "
        /// <summary>
        /// Runs after ShowIgnoredFilesOnly has changed. Entering the ignored-files view saves each
        /// box's checked and enabled state, then clears and locks the box; leaving restores the
        /// saved pair. The flag starts false and the event fires only on a change, so the first
        /// call is always an entering one and each restore follows a save.
        /// OnFileCleaningActionChanged may still rewrite the saved checked values in between.
        /// </summary>
        private void OnShowIgnoredFilesOnlyChanged()
        {
            if (BGTViewModels.FilesVisibilityViewModel.ShowIgnoredFilesOnly)
            {
                if (_wipeDeleteCheckBoxViewModel != null)
                {
                    WDFCBChecked = _wipeDeleteCheckBoxViewModel.IsChecked;
                    WDFCBEnabled = _wipeDeleteCheckBoxViewModel.IsEnabled;

                    // Saving comes before clearing; otherwise the saved values would be the
                    // cleared ones.
                    _wipeDeleteCheckBoxViewModel.IsChecked = false;
                    _wipeDeleteCheckBoxViewModel.IsEnabled = false;
                }

                if (_replaceShortcutsCheckBoxViewModel != null)
                {
                    RFCCBChecked = _replaceShortcutsCheckBoxViewModel.IsChecked;
                    RFCCBEnabled = _replaceShortcutsCheckBoxViewModel.IsEnabled;

                    _replaceShortcutsCheckBoxViewModel.IsChecked = false;
                    _replaceShortcutsCheckBoxViewModel.IsEnabled = false;
                }

                if (_notCombinedCheckBoxViewModel != null)
                {
                    DCCBChecked = _notCombinedCheckBoxViewModel.IsChecked;
                    DCCBEnabled = _notCombinedCheckBoxViewModel.IsEnabled;

                    _notCombinedCheckBoxViewModel.IsChecked = false;
                    _notCombinedCheckBoxViewModel.IsEnabled = false;
                }

                if (_encryptFilesCheckBoxViewModel != null)
                {
                    EFCBChecked = _encryptFilesCheckBoxViewModel.IsChecked;
                    EFCBEnabled = _encryptFilesCheckBoxViewModel.IsEnabled;

                    _encryptFilesCheckBoxViewModel.IsChecked = false;
                    _encryptFilesCheckBoxViewModel.IsEnabled = false;
                }
            }
            else
            {
                if (_wipeDeleteCheckBoxViewModel != null)
                {
                    _wipeDeleteCheckBoxViewModel.IsChecked = WDFCBChecked;
                    _wipeDeleteCheckBoxViewModel.IsEnabled = WDFCBEnabled;
                }

                if (_replaceShortcutsCheckBoxViewModel != null)
                {
                    _replaceShortcutsCheckBoxViewModel.IsChecked = RFCCBChecked;
                    _replaceShortcutsCheckBoxViewModel.IsEnabled = RFCCBEnabled;
                }

                if (_notCombinedCheckBoxViewModel != null)
                {
                    _notCombinedCheckBoxViewModel.IsChecked = DCCBChecked;
                    _notCombinedCheckBoxViewModel.IsEnabled = DCCBEnabled;
                }

                if (_encryptFilesCheckBoxViewModel != null)
                {
                    _encryptFilesCheckBoxViewModel.IsChecked = EFCBChecked;
                    _encryptFilesCheckBoxViewModel.IsEnabled = EFCBEnabled;
                }
            }
        }

        /// <summary>
        /// Recomputes all four boxes for the action now selected on the radio buttons.
        /// PreviousfileCleaningAction tells whether a box is being left, so its state is saved, or
        /// returned to, so a saved state is restored.
        /// </summary>
        private void OnFileCleaningActionChanged()
        {
            if (_wipeDeleteCheckBoxViewModel != null)
            {
                // ScheduleDelete and Recycle lock the wipe box and show the schedule's wipe
                // setting in it, after saving the current choice in WDFCBChecked.
                if (BGTViewModels.RadioButtonActionsViewModel.FileCleaningAction == WzBGTCommand.ScheduleDelete
                    || BGTViewModels.RadioButtonActionsViewModel.FileCleaningAction == WzBGTCommand.Recycle)
                {
                    _wipeDeleteCheckBoxViewModel.IsEnabled = false;
                    WDFCBChecked = _wipeDeleteCheckBoxViewModel.IsChecked;
                    _wipeDeleteCheckBoxViewModel.IsChecked = BGTViewModels.RadioButtonActionsViewModel.ScheduleWipe;
                }
                else
                {
                    // Other actions unlock the box except in cloud folders. Example: with the box
                    // checked, switching to Recycle saves WDFCBChecked = true and shows
                    // ScheduleWipe; then choosing Move finds Recycle as the previous action, so
                    // the box is checked again.
                    _wipeDeleteCheckBoxViewModel.IsEnabled = !ListViewNavigator.IsCloudFolder;

                    if (BGTViewModels.RadioButtonActionsViewModel.PreviousfileCleaningAction == WzBGTCommand.ScheduleDelete
                       || BGTViewModels.RadioButtonActionsViewModel.PreviousfileCleaningAction == WzBGTCommand.Recycle)
                    {
                        _wipeDeleteCheckBoxViewModel.IsChecked = WDFCBChecked;
                    }
                    else
                    {
                        // Coming from any other action, the box falls back to the wipe option, and
                        // it is never checked in a cloud folder.
                        _wipeDeleteCheckBoxViewModel.IsChecked = !ListViewNavigator.IsCloudFolder && UseWipeToDeleteFiles;
                    }
                }
            }

            // enable _replaceShortcutsCheckBoxViewModel when Move only, None otherwise
            if (_replaceShortcutsCheckBoxViewModel != null)
            {
                // Cloud folders keep the box locked even for Move. Restoring RFCCBChecked brings
                // back the choice saved on leaving Move, or Init's false the first time.
                if (BGTViewModels.RadioButtonActionsViewModel.FileCleaningAction == WzBGTCommand.Move && !ListViewNavigator.IsCloudFolder)
                {
                    _replaceShortcutsCheckBoxViewModel.IsEnabled = true;
                    _replaceShortcutsCheckBoxViewModel.IsChecked = RFCCBChecked;
                }
                else
                {
                    // The state is saved when leaving Move, so RFCCBChecked holds the
                    // user's choice when Move is chosen again.
                    if (BGTViewModels.RadioButtonActionsViewModel.PreviousfileCleaningAction == WzBGTCommand.Move && !ListViewNavigator.IsCloudFolder)
                    {
                        RFCCBChecked = _replaceShortcutsCheckBoxViewModel.IsChecked;
                    }

                    // Clearing follows the save above, so the saved value is the user's choice
                    // rather than false.
                    _replaceShortcutsCheckBoxViewModel.IsEnabled = false;
                    _replaceShortcutsCheckBoxViewModel.IsChecked = false;
                }
            }

            // enable _notCombinedCheckBoxViewModel when CType_BM/CType_LC only, None otherwise
            if (_notCombinedCheckBoxViewModel != null)
            {
                // Returning to CType_BM or CType_LC restores the NotCombineWhenZiping option, not
                // DCCBChecked; DCCBChecked is written here only when leaving those actions.
                if (BGTViewModels.RadioButtonActionsViewModel.FileCleaningAction == WzBGTCommand.CType_BM
                    || BGTViewModels.RadioButtonActionsViewModel.FileCleaningAction == WzBGTCommand.CType_LC)
                {
                    _notCombinedCheckBoxViewModel.IsEnabled = true;
                    _notCombinedCheckBoxViewModel.IsChecked = NotCombineWhenZiping;
                }
                else
                {
                    if (BGTViewModels.RadioButtonActionsViewModel.PreviousfileCleaningAction == WzBGTCommand.CType_BM
                       || BGTViewModels.RadioButtonActionsViewModel.PreviousfileCleaningAction == WzBGTCommand.CType_LC)
                    {
                        DCCBChecked = _notCombinedCheckBoxViewModel.IsChecked;
                    }

                    _notCombinedCheckBoxViewModel.IsEnabled = false;
                    _notCombinedCheckBoxViewModel.IsChecked  = false;
                }
            }

            // enable _encryptFilesCheckBoxViewModel when CType_BM/CType_LC only, None otherwise
            if (_encryptFilesCheckBoxViewModel != null)
            {
                // The same enter and leave pattern, restoring EFCBChecked, which both the save
                // below and SetEncryptWhenZipping update.
                if (BGTViewModels.RadioButtonActionsViewModel.FileCleaningAction == WzBGTCommand.CType_BM
                    || BGTViewModels.RadioButtonActionsViewModel.FileCleaningAction == WzBGTCommand.CType_LC)
                {
                    _encryptFilesCheckBoxViewModel.IsEnabled = true;
                    _encryptFilesCheckBoxViewModel.IsChecked = EFCBChecked;
                }
                else
                {
                    if (BGTViewModels.RadioButtonActionsViewModel.PreviousfileCleaningAction == WzBGTCommand.CType_BM
                        || BGTViewModels.RadioButtonActionsViewModel.PreviousfileCleaningAction == WzBGTCommand.CType_LC)
                    {
                        EFCBChecked = _encryptFilesCheckBoxViewModel.IsChecked;
                    }

                    _encryptFilesCheckBoxViewModel.IsChecked = false;
                    _encryptFilesCheckBoxViewModel.IsEnabled = false;
                }
            }
        }

        /// <summary>
        /// Copies the schedule's wipe setting into the wipe box whatever action is selected, and
        /// leaves WDFCBChecked unchanged.
        /// </summary>
        private void OnScheduleWipeChanged()
        {
            if (_wipeDeleteCheckBoxViewModel != null)
            {
                _wipeDeleteCheckBoxViewModel.IsChecked = BGTViewModels.RadioButtonActionsViewModel.ScheduleWipe;
            }
        }
        #endregion

        /// <summary>
        /// Each element id picks one checkbox and unknown ids are skipped. A repeated id adds a
        /// second box to CheckBoxModels, while the field keeps only the last one.
        /// </summary>
        private void CreateCheckBoxActionsViewModels(DlgControlsGroup dlgControlsGroup)
        {
            foreach (DlgControl dlgControl in dlgControlsGroup.dlgControls)
            {
                switch (dlgControl.elementId)
                {
                    case "WDFCB":
                        {
                            _wipeDeleteCheckBoxViewModel = new CheckBoxBaseViewModel()
                            {
                                Name = Resources.CK_USE_WIPE_DELETE_FILES + " " + Resources.CK_LOCAL_NETWORK_ONLY,
                                IsChecked = false,
                                IsEnabled = true,
                                Margin = new Thickness(3)
                            };

                            // The test is the negation of the one for EFCB: when the encrypt box
                            // will not be built, the wipe box gets a 20-unit top margin.
                            if (QuavotorMethods.AllEncryptionMethodsDisabled() || !RegeditOperation.IsEnterprise())
                            {
                                _wipeDeleteCheckBoxViewModel.Margin = new Thickness(3, 20, 3, 3);
                            }

                            CheckBoxModels.Add(_wipeDeleteCheckBoxViewModel);
                        }
                        break;
                    case "RFCCB":
                        {
                            _replaceShortcutsCheckBoxViewModel = new CheckBoxBaseViewModel()
                            {
                                Name = Resources.CK_REPLACE_FILES_WITH_SHORTCUTS_MOVING_FILES + " " + Resources.CK_LOCAL_NETWORK_ONLY,
                                IsChecked = false,
                                IsEnabled = true,
                                Margin = new Thickness(3)
                            };
                            CheckBoxModels.Add(_replaceShortcutsCheckBoxViewModel);
                        }
                        break;
                    case "DCCB":
                        {
                            _notCombinedCheckBoxViewModel = new CheckBoxBaseViewModel()
                            {
                                Name = Resources.CK_NOT_COMBINE,
                                IsChecked = false,
                                IsEnabled = true,
                                Margin = new Thickness(3)
                            };
                            CheckBoxModels.Add(_notCombinedCheckBoxViewModel);
                        }
                        break;
                    case "EFCB":
                        // Built only in the enterprise edition with at least one encryption method
                        // enabled, and it starts checked. Otherwise this element adds nothing and
                        // the field stays null.
                        if (!GalroVel.WzUtils.QuavotorMethods.AllEncryptionMethodsDisabled() && RegeditOperation.IsEnterprise())
                        {
                            _encryptFilesCheckBoxViewModel = new CheckBoxBaseViewModel()
                            {
                                Name = Resources.CK_ENCRYPT,
                                IsChecked = true,
                                IsEnabled = true,
                                Margin = new Thickness(20, 3, 3, 20)
                            };
                            CheckBoxModels.Add(_encryptFilesCheckBoxViewModel);
                        }
                        break;

                    default:
                        break;
                }
            }
        }
    }
}
