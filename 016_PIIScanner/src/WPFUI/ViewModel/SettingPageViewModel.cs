/*
 * Backs the settings page. It holds an editable copy of the information-category flags, file-type
 * flags and maximum file size, and moves them to and from Settings.Default, which
 * CheckIfFileMeetSettings reads when files are chosen for scanning. Each check box binds to a pair
 * of properties: an Is...Checked property that sets or clears one flag through the combined
 * setting, and an Is...CheckEnabled property that turns false when that flag is the only one left.
 * The combined setters refuse None and then re-notify the boxes, so the last option can never be
 * cleared. RestoreSavedSettings loads the values, SaveCurrentSettings stores them, and
 * PromptSavingSettings uses IsSettingChanged to ask about unsaved edits before the page is left.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.Windows;
using PIIScanner.Properties;
using PIIScanner.WPFUI.Utils;

namespace PIIScanner.WPFUI.ViewModel
{
    /// <summary>
    /// SettingPage ViewModel class
    /// </summary>
    internal class SettingPageViewModel : ViewModelBase
    {
        #region Fields (5)

        /// <summary>
        /// Main view model; used here only for the window handle that parents the message dialogs.
        /// </summary>
        private PIIScannerViewModel _pIIScannerViewModel;

        /// <summary>
        /// Working copy of the category flags; it differs from Settings.Default until
        /// SaveCurrentSettings runs.
        /// </summary>
        private InfomationCategories _infomationCatSetting;

        private ScanFileType _scanFileTypeSetting;

        /// <summary>
        /// Size limit in megabytes, since CheckIfFileMeetSettings multiplies the saved value by
        /// 1024 * 1024.
        /// </summary>
        private int _maxmumFileSize;

        private int _previewZoomInOutSelectedIndex;

        #endregion Fields

        #region Constructors (1)

        /// <summary>
        /// Initializes a new instance of the SettingPageViewModel class
        /// </summary>
        /// <param name="pIIScannerViewModel">The main view model</param>
        /// <param name="adjustPaneCursor">Action to change cursor</param>
        public SettingPageViewModel(PIIScannerViewModel pIIScannerViewModel, Action<bool> adjustPaneCursor)
            : base(pIIScannerViewModel.Owner, adjustPaneCursor)
        {
            // The base class receives the main view model's Owner, and the same model is kept for
            // dialog parenting.
            _pIIScannerViewModel = pIIScannerViewModel;
        }

        #endregion Constructors

        #region Methods (1)

        // Protected Methods (1) 

        /// <summary>
        /// Handle exception, called from the ExecuteRelayCommand() method
        /// </summary>
        /// <param name="ex">The exception thrown</param>
        /// <returns>True if exception is handled</returns>
        protected override bool HandleException(Exception ex)
        {
            // Returning true reports the exception as handled once its message has been shown as a
            // warning over the main window.
            FlatMessageWindows.DisplayWarningMessage(_pIIScannerViewModel.PIIScannerView.WindowHandle, ex.Message);
            return true;
        }

        #endregion

        #region Properties (20)

        /// <summary>
        /// Selected information category for scanning
        /// </summary>
        public InfomationCategories InfomationCatSetting
        {
            get
            {
                return _infomationCatSetting;
            }
            set
            {
                if (value != _infomationCatSetting)
                {
                    // None is refused, but the notifications below still fire, so a check box that
                    // tried to clear the last category re-reads its binding and shows as checked
                    // again. Example: with only Financial set, unchecking Financial asks for None,
                    // the field stays Financial, and IsFinancialChecked reads true.
                    if (value != InfomationCategories.None)
                    {
                        _infomationCatSetting = value;
                    }//  can not be none
                    // The checked and enabled state of every category box depends on the whole
                    // flag value, so all six are refreshed along with the setting itself.
                    this.Notify("InfomationCatSetting"); this.Notify("IsPersonalCheckEnabled"); this.Notify("IsPersonalChecked");
                    this.Notify("IsFinancialCheckEnabled"); this.Notify("IsFinancialChecked"); this.Notify("IsGovernmentCheckEnabled"); this.Notify("IsGovernmentChecked");
                }
            }
        }

        /// <summary>
        /// Selected file type for scanning
        /// </summary>
        public ScanFileType ScanFileTypeSetting
        {
            get
            {
                return _scanFileTypeSetting;
            }
            set
            {
                if (value != _scanFileTypeSetting)
                {
                    // None is refused here in the same way, and the re-notification again makes a
                    // box that tried to clear the last file type show as checked.
                    if (value != ScanFileType.None)
                    {
                        _scanFileTypeSetting = value;
                    }//  can not be none
                    // Every type box's checked and enabled state depends on the full flag value,
                    // so all five pairs are refreshed on any change.
                    this.Notify("IsTextDocChecked"); this.Notify("IsTextDocCheckEnabled"); this.Notify("IsWordChecked");
                    this.Notify("IsWordCheckEnabled"); this.Notify("IsPDFChecked"); this.Notify("IsPDFCheckEnabled");
                    this.Notify("IsExcelChecked"); this.Notify("IsExcelCheckEnabled"); this.Notify("IsImagesChecked"); this.Notify("IsImagesCheckEnabled");
                }
            }
        }

        /// <summary>
        /// Indicate whether Personal Information Category check box is checkable.
        /// </summary>
        public bool IsPersonalCheckEnabled
        {
            get
            {
                // Disabled only when Personal is the sole flag set, so the last category cannot be
                // unchecked; Personal | Government keeps the box enabled.
                return (InfomationCatSetting == InfomationCategories.Personal) ? false : true;
            }
        }

        /// <summary>
        /// Selected state of Personal Information category in the InfomationCatSetting property.
        /// </summary>
        public bool IsPersonalChecked
        {
            get
            {
                return InfomationCatSetting.HasFlag(InfomationCategories.Personal);
            }
            set
            {
                if (value)
                {
                    // Goes through the InfomationCatSetting setter, so all None checks and
                    // notifications apply. Example: Financial alone becomes Financial | Personal.
                    InfomationCatSetting |= InfomationCategories.Personal;
                }
                else
                {
                    // Clearing the bit can only take effect while another category remains:
                    // Personal | Financial becomes Financial, but Personal alone would become None
                    // and is refused.
                    InfomationCatSetting &= ~InfomationCategories.Personal;
                }
            }
        }

        /// <summary>
        /// Indicate whether Financial Information Category check box is checkable.
        /// </summary>
        public bool IsFinancialCheckEnabled
        {
            get
            {
                // Same rule for Financial: the box locks only when Financial is the single
                // remaining category.
                return (InfomationCatSetting == InfomationCategories.Financial) ? false : true;
            }
        }

        /// <summary>
        /// Selected state of Financial Information category in the InfomationCatSetting property.
        /// </summary>
        public bool IsFinancialChecked
        {
            get
            {
                return InfomationCatSetting.HasFlag(InfomationCategories.Financial);
            }
            set
            {
                if (value)
                {
                    // Set and clear both route through InfomationCatSetting, which keeps at least
                    // one category selected.
                    InfomationCatSetting |= InfomationCategories.Financial;
                }
                else
                {
                    InfomationCatSetting &= ~InfomationCategories.Financial;
                }
            }
        }

        /// <summary>
        /// Indicate whether Governmental Information Category check box is checkable.
        /// </summary>
        public bool IsGovernmentCheckEnabled
        {
            get
            {
                // Locks the Government box only when Government is the last category left.
                return (InfomationCatSetting == InfomationCategories.Government) ? false : true;
            }
        }

        /// <summary>
        /// Selected state of Governmental Information category in the InfomationCatSetting property.
        /// </summary>
        public bool IsGovernmentChecked
        {
            get
            {
                return InfomationCatSetting.HasFlag(InfomationCategories.Government);
            }
            set
            {
                if (value)
                {
                    // Routed through InfomationCatSetting like the other categories, so clearing
                    // Government when it is alone is refused.
                    InfomationCatSetting |= InfomationCategories.Government;
                }
                else
                {
                    InfomationCatSetting &= ~InfomationCategories.Government;
                }
            }
        }

        /// <summary>
        /// Indicate whether TextDoc File check box is checkable.
        /// </summary>
        public bool IsTextDocCheckEnabled
        {
            get
            {
                // The file-type boxes follow the category rule: only when TextDoc is the single
                // type left is its box locked.
                return (ScanFileTypeSetting == ScanFileType.TextDoc) ? false : true;
            }
        }

        /// <summary>
        /// Selected state of TextDoc File in the ScanFileTypeSetting property.
        /// </summary>
        public bool IsTextDocChecked
        {
            get
            {
                return ScanFileTypeSetting.HasFlag(ScanFileType.TextDoc);
            }
            set
            {
                if (value)
                {
                    // Goes through ScanFileTypeSetting, so None is rejected. Example: TextDoc |
                    // PDF with TextDoc cleared leaves PDF, which then disables the PDF box.
                    ScanFileTypeSetting |= ScanFileType.TextDoc;
                }
                else
                {
                    ScanFileTypeSetting &= ~ScanFileType.TextDoc;
                }
            }
        }

        /// <summary>
        /// Indicate whether Word File check box is checkable.
        /// </summary>
        public bool IsWordCheckEnabled
        {
            get
            {
                // Locks the Word box only when Word is the only file type selected.
                return (ScanFileTypeSetting == ScanFileType.Word) ? false : true;
            }
        }


        /// <summary>
        /// Selected state of Word File in the ScanFileTypeSetting property.
        /// </summary>
        public bool IsWordChecked
        {
            get
            {
                return ScanFileTypeSetting.HasFlag(ScanFileType.Word);
            }
            set
            {
                if (value)
                {
                    ScanFileTypeSetting |= ScanFileType.Word;
                }
                else
                {
                    ScanFileTypeSetting &= ~ScanFileType.Word;
                }
            }
        }

        /// <summary>
        /// Indicate whether PDF File check box is checkable.
        /// </summary>
        public bool IsPDFCheckEnabled
        {
            get
            {
                // Locks the PDF box only when PDF is the only file type selected.
                return (ScanFileTypeSetting == ScanFileType.PDF) ? false : true;
            }
        }


        /// <summary>
        /// Selected state of PDF File in the ScanFileTypeSetting property.
        /// </summary>
        public bool IsPDFChecked
        {
            get
            {
                return ScanFileTypeSetting.HasFlag(ScanFileType.PDF);
            }
            set
            {
                if (value)
                {
                    ScanFileTypeSetting |= ScanFileType.PDF;
                }
                else
                {
                    ScanFileTypeSetting &= ~ScanFileType.PDF;
                }
            }
        }

        /// <summary>
        /// Indicate whether Excel File check box is checkable.
        /// </summary>
        public bool IsExcelCheckEnabled
        {
            get
            {
                // Locks the Excel box only when Excel is the only file type selected.
                return (ScanFileTypeSetting == ScanFileType.Excel) ? false : true;
            }
        }


        /// <summary>
        /// Selected state of Excel File in the ScanFileTypeSetting property.
        /// </summary>
        public bool IsExcelChecked
        {
            get
            {
                return ScanFileTypeSetting.HasFlag(ScanFileType.Excel);
            }
            set
            {
                if (value)
                {
                    ScanFileTypeSetting |= ScanFileType.Excel;
                }
                else
                {
                    ScanFileTypeSetting &= ~ScanFileType.Excel;
                }
            }
        }

        /// <summary>
        /// Indicate whether Image File check box is checkable.
        /// </summary>
        public bool IsImagesCheckEnabled
        {
            get
            {
                // Locks the Images box only when Images is the only file type selected.
                return (ScanFileTypeSetting == ScanFileType.Images) ? false : true;
            }
        }


        /// <summary>
        /// Selected state of Image File in the ScanFileTypeSetting property.
        /// </summary>
        public bool IsImagesChecked
        {
            get
            {
                return ScanFileTypeSetting.HasFlag(ScanFileType.Images);
            }
            set
            {
                if (value)
                {
                    ScanFileTypeSetting |= ScanFileType.Images;
                }
                else
                {
                    ScanFileTypeSetting &= ~ScanFileType.Images;
                }
            }
        }


        /// <summary>
        /// Maximum file size for scanning
        /// </summary>
        public int MaxmumFileSize
        {
            get
            {
                return _maxmumFileSize;
            }
            set
            {
                // Notifies only on a change; once saved, this value becomes the megabyte limit
                // applied per file when files are chosen.
                if (_maxmumFileSize != value)
                {
                    _maxmumFileSize = value;
                    this.Notify("MaxmumFileSize");
                }
            }
        }

        /// <summary>
        /// Selected index of zoom in and zoom out option.
        /// </summary>
        public int PreviewZoomInOutSelectedIndex
        {
            get
            {
                return _previewZoomInOutSelectedIndex;
            }
            set
            {
                if (_previewZoomInOutSelectedIndex != value)
                {
                    // Raises no change notification, and neither SaveCurrentSettings nor
                    // RestoreSavedSettings reads or writes this value.
                    _previewZoomInOutSelectedIndex = value;
                }
            }
        }

        #endregion

        #region Public functions
        /// <summary>
        /// To reset all setting to default.
        /// </summary>
        public void ResetToDefaultSettings()
        {
            // Each setter ORs its flag in, so the sequence never passes through None and ends with
            // every listed flag set. Nothing is stored until SaveCurrentSettings runs.
            this.IsPersonalChecked = true;
            this.IsFinancialChecked = true;
            this.IsGovernmentChecked = true;
            this.IsTextDocChecked = true;
            this.IsWordChecked = true;
            this.IsPDFChecked = true;
            this.IsExcelChecked = true;
            this.IsImagesChecked = true;
            // Default limit of 20 megabytes, which CheckIfFileMeetSettings turns into 20,971,520
            // bytes once the value is saved.
            this.MaxmumFileSize = 20;
        }

        /// <summary>
        /// To save the current settings as default settings.
        /// </summary>
        public void SaveCurrentSettings()
        {
            // Flags are stored as the enum's text form, which RestoreSavedSettings,
            // IsSettingChanged and CheckIfFileMeetSettings read back with Enum.TryParse.
            Settings.Default.CategoriesSetting = this.InfomationCatSetting.ToString();
            Settings.Default.FileTypeSetting = this.ScanFileTypeSetting.ToString();
            Settings.Default.MaxFileSize = this.MaxmumFileSize;
        }

        /// <summary>
        /// To restore saved settings.
        /// </summary>
        public void RestoreSavedSettings()
        {
            InfomationCategories infomationCatSetting;
            // A saved value that parses to None is effectively ignored, because the setter refuses
            // None and keeps the previous selection.
            if (Enum.TryParse<InfomationCategories>(Settings.Default.CategoriesSetting, out infomationCatSetting))
            {
                this.InfomationCatSetting = infomationCatSetting;
            }
            else
            {
                // A missing or unreadable saved value falls back to every category.
                this.InfomationCatSetting = InfomationCategories.All;
            }
            ScanFileType scanFileTypeSetting;
            // File types are restored the same way, falling back to All when the text cannot be
            // parsed.
            if (Enum.TryParse<ScanFileType>(Settings.Default.FileTypeSetting, out scanFileTypeSetting))
            {
                this.ScanFileTypeSetting = scanFileTypeSetting;
            }
            else
            {
                this.ScanFileTypeSetting = ScanFileType.All;
            }
            // Assigned directly, so MaxmumFileSize raises its notification if the saved size
            // differs.
            this.MaxmumFileSize = Settings.Default.MaxFileSize;
        }

        /// <summary>
        /// To prompt the dialog that user changed some settings but not saved.
        /// </summary>
        /// <returns>True if user does not aborted the operation. False otherwise.</returns>
        public bool PromptSavingSettings()
        {
            // When the page matches the saved values there is nothing to ask, and the method
            // returns true so the caller can proceed.
            if (this.IsSettingChanged())
            {
                bool? savingSettings = FlatMessageWindows.DisplayConfirmationMessage(_pIIScannerViewModel.PIIScannerView.WindowHandle, PIIScanner.Properties.Resources.WARNING_SAVE_CHANGES, PIIScanner.Properties.Resources.LABLE_SAVE, PIIScanner.Properties.Resources.LABLE_DONT_SAVE, PIIScanner.Properties.Resources.TITLE_UNSAVED_CHANGES);
                // The dialog result has three cases: true saves the edits and false reverts the
                // page to the saved values, both returning true. null aborts and returns false.
                if (savingSettings != null)
                {
                    if (savingSettings == true)
                    {
                        this.SaveCurrentSettings();
                    }
                    else
                    {
                        this.RestoreSavedSettings();
                    }
                }
                else
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Generate Choose/File filter based on file type settings.
        /// </summary>
        /// <returns>Filters for Choose/File dialog.</returns>
        public string GenerateChooseFileFilter()
        {
            // Each OPEN_PICKER_FILTERS_* resource is appended whole as a description|pattern pair
            // in file-dialog filter syntax, and the text after its first '|' is also collected
            // into availableExtensions for the combined entry.
            int filterTypeCount = 0;
            string availableFilters = string.Empty;
            string availableExtensions = string.Empty;
            if (this.ScanFileTypeSetting.HasFlag(ScanFileType.TextDoc))
            {
                // A '|' is added only after the first entry, so the string never starts with a
                // separator.
                availableFilters += (string.IsNullOrEmpty(availableFilters) ? string.Empty : "|") + PIIScanner.Properties.Resources.OPEN_PICKER_FILTERS_TEXT;

                int extSeparationIndex = PIIScanner.Properties.Resources.OPEN_PICKER_FILTERS_TEXT.IndexOf('|');
                // A resource with no '|', or with nothing after it, still adds its own dialog
                // entry but contributes no pattern to the combined entry.
                if (extSeparationIndex != -1 && PIIScanner.Properties.Resources.OPEN_PICKER_FILTERS_TEXT.Length > extSeparationIndex + 1)
                {
                    availableExtensions += PIIScanner.Properties.Resources.OPEN_PICKER_FILTERS_TEXT.Substring(extSeparationIndex + 1) + ";";
                }
                filterTypeCount++;
            }
            if (this.ScanFileTypeSetting.HasFlag(ScanFileType.Word))
            {
                availableFilters += (string.IsNullOrEmpty(availableFilters) ? string.Empty : "|") + PIIScanner.Properties.Resources.OPEN_PICKER_FILTERS_WORD;

                int extSeparationIndex = PIIScanner.Properties.Resources.OPEN_PICKER_FILTERS_WORD.IndexOf('|');
                if (extSeparationIndex != -1 && PIIScanner.Properties.Resources.OPEN_PICKER_FILTERS_WORD.Length > extSeparationIndex + 1)
                {
                    availableExtensions += PIIScanner.Properties.Resources.OPEN_PICKER_FILTERS_WORD.Substring(extSeparationIndex + 1) + ";";
                }
                filterTypeCount++;
            }
            if (this.ScanFileTypeSetting.HasFlag(ScanFileType.PDF))
            {
                availableFilters += (string.IsNullOrEmpty(availableFilters) ? string.Empty : "|") + PIIScanner.Properties.Resources.OPEN_PICKER_FILTERS_PDF;
                int extSeparationIndex = PIIScanner.Properties.Resources.OPEN_PICKER_FILTERS_PDF.IndexOf('|');
                if (extSeparationIndex != -1 && PIIScanner.Properties.Resources.OPEN_PICKER_FILTERS_PDF.Length > extSeparationIndex + 1)
                {
                    availableExtensions += PIIScanner.Properties.Resources.OPEN_PICKER_FILTERS_PDF.Substring(extSeparationIndex + 1) + ";";
                }
                filterTypeCount++;
            }
            if (this.ScanFileTypeSetting.HasFlag(ScanFileType.Excel))
            {
                availableFilters += (string.IsNullOrEmpty(availableFilters) ? string.Empty : "|") + PIIScanner.Properties.Resources.OPEN_PICKER_FILTERS_EXCEL;
                int extSeparationIndex = PIIScanner.Properties.Resources.OPEN_PICKER_FILTERS_EXCEL.IndexOf('|');
                if (extSeparationIndex != -1 && PIIScanner.Properties.Resources.OPEN_PICKER_FILTERS_EXCEL.Length > extSeparationIndex + 1)
                {
                    availableExtensions += PIIScanner.Properties.Resources.OPEN_PICKER_FILTERS_EXCEL.Substring(extSeparationIndex + 1) + ";";
                }
                filterTypeCount++;
            }
            if (this.ScanFileTypeSetting.HasFlag(ScanFileType.Images))
            {
                availableFilters += (string.IsNullOrEmpty(availableFilters) ? string.Empty : "|") + PIIScanner.Properties.Resources.OPEN_PICKER_FILTERS_IMAGE;
                int extSeparationIndex = PIIScanner.Properties.Resources.OPEN_PICKER_FILTERS_IMAGE.IndexOf('|');
                if (extSeparationIndex != -1 && PIIScanner.Properties.Resources.OPEN_PICKER_FILTERS_IMAGE.Length > extSeparationIndex + 1)
                {
                    availableExtensions += PIIScanner.Properties.Resources.OPEN_PICKER_FILTERS_IMAGE.Substring(extSeparationIndex + 1) + ";";
                }
                filterTypeCount++;
            }
            //only show all filter type when there's more than one
            if (filterTypeCount > 1)
            {
                // Example with TextDoc and PDF set, and resources of the form Dt|pt and Dp|pp:
                // availableExtensions becomes "pt;pp;", and the result is ALL|pt;pp|Dt|pt|Dp|pp,
                // where ALL is OPEN_PICKER_FILTERS_ALL.
                availableFilters = PIIScanner.Properties.Resources.OPEN_PICKER_FILTERS_ALL + "|" + availableExtensions.TrimEnd(';') + "|" + availableFilters;
            }

            // With exactly one type set, the result is that resource alone, with no combined entry
            // in front.
            return availableFilters;
        }
        #endregion

        #region Private functions
        /// <summary>
        /// To detect whether user changed some settings but not saved.
        /// </summary>
        /// <returns>True if user changed settings. False otherwise.</returns>
        private bool IsSettingChanged()
        {
            InfomationCategories savedInfomationCatSetting;
            // The parse result is not checked. On failure the out value is the enum's zero value,
            // which is compared like any other, so an unreadable saved setting counts as changed
            // unless the current value is also zero.
            Enum.TryParse<InfomationCategories>(Settings.Default.CategoriesSetting, out savedInfomationCatSetting);
            if (savedInfomationCatSetting != InfomationCatSetting)
            {
                return true;
            }

            ScanFileType savedScanFileTypeSetting;
            Enum.TryParse<ScanFileType>(Settings.Default.FileTypeSetting, out savedScanFileTypeSetting);
            if (savedScanFileTypeSetting != ScanFileTypeSetting)
            {
                return true;
            }
            // The size is compared as a whole number of megabytes, so any difference makes the
            // page count as changed.
            if (Settings.Default.MaxFileSize != MaxmumFileSize)
            {
                return true;
            }

            // Returns false only when all three values match what Settings.Default holds.
            return false;
        }
        #endregion
    }
}
