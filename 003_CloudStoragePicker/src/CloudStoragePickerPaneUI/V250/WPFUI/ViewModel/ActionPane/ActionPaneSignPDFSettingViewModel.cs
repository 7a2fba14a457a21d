/*
 * Holds and saves the PDF-signing settings shown in an action pane: which certificate to use (a
 * .pfx file from a local, network or cloud location, or an entry in the current user's Windows
 * certificate store), its password, and the reason and location text written into a signature. On
 * construction, GetSettings first tries the enterprise policy values through GetAdminSettings,
 * which may lock or prefill controls, and otherwise falls back to the user's own registry values
 * through GetUserSettings. Bound property setters cascade: changing the location option clears or
 * restores the source, path and password through ClearOrResotreCertificateSourceAndPath. Saving
 * runs CheckCertificateAndPassword, then SaveSettings writes the registry and the pane slides
 * back.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using CloudStoragePicker;
using CloudStoragePickerPaneUI.V250.WPFUI.Commands.ActionPane;
using CloudStoragePickerPaneUI.V250.WPFUI.Controls;
using CloudStoragePickerPaneUI.V250.WPFUI.View.ActionPane;

namespace CloudStoragePickerPaneUI.V250.WPFUI.ViewModel.ActionPane
{
    /// <summary>
    /// ActionPaneSignPDFSettingViewModel.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    class ActionPaneSignPDFSettingViewModel : ActionPaneViewModelBase
    {
        /// <summary>
        /// Turns a picked cloud item into a single registry string of semicolon-separated
        /// Name:value pairs inside data tags. The string.Format call in
        /// SelectCertificateFromLocalOrNetWorkDrive fills placeholders 0 to 10 in order, and it
        /// always passes LocalPath ({10}) as an empty string.
        /// </summary>
        private const string itemSerializationTemplate = "<data>" +
                                                         "IsFolder:{0};" +
                                                         "IsDownloadbale:{1};" +
                                                         "ProfileId:{2};" +
                                                         "ProfileName:{3};" +
                                                         "ProfileAuthId:{4};" +
                                                         "Name:{5};" +
                                                         "ItemId:{6};" +
                                                         "ParentId:{7};" +
                                                         "Create:{8};" +
                                                         "Modify:{9};" +
                                                         "LocalPath:{10}" +
                                                         "</data>";

        // "Year"                        
        // "Month"                          
        // "DayOfWeek"                          
        // "Day"                       
        // "Hour"                      
        // "Minute"                           
        // "Second"                           
        private const string timeTemplate = "{0}-{1}-{2}-{3} {4}:{5}:{6}";

        /// <summary>
        /// Registry subkey under which every user-level signing setting named below is read and
        /// written through PickerRegeditOperationForWPF.
        /// </summary>
        private const string WzKey = "Software\\QuavoTor Computing\\QuavoTor\\WXF\\WzWXFsgnpdf";

        /// <summary>
        /// Policy subkey holding the administrator values (the SPF names below). It is only
        /// consulted when IsEnterprise() is true.
        /// </summary>
        private const string WzAdminPolicyKey = "SOFTWARE\\QuavoTor Computing\\QuavoTor\\Policies";

        /// <summary>
        /// Stored as 0 for set-and-save and as 1 for prompt; GetUserSettings treats any value other
        /// than 0 as prompt.
        /// </summary>
        private const string WzCertificateLocationOptionsKey = "SgnPdfCertificateLocationOptions";

        /// <summary>
        /// Stored as the integer of CertificateSources. GetUserSettings treats 1 as the Windows
        /// store and any other value as a local or network file.
        /// </summary>
        private const string WzCertificateSourceKey = "SgnPdfCertificateSource";

        /// <summary>
        /// 0 means the password is saved; any other value means it is asked for at each signing.
        /// </summary>
        private const string WzCertificatePasswordOptionsKey = "SgnPdfCertificatePasswordOptions";

        private const string WzReasonForSignatureKey = "SgnPdfReasonForSignature";

        private const string WzLocationWhereSignedKey = "SgnPdfLocationWhereSigned";

        /// <summary>
        /// Holds the password as Base64 of its UTF-16 bytes, as produced by EncodeBase64 in
        /// ClickSaveButtonAction.
        /// </summary>
        private const string WzPasswordKey = "SgnPdfPassword";

        /// <summary>
        /// File path of the chosen local or network certificate. It is empty for cloud picks and
        /// for Windows store certificates chosen through the picker.
        /// </summary>
        private const string WzCertificateUsedKey = "SgnPdfCertificateUsed";

        /// <summary>
        /// Text shown in the certificate box: a file path, "store":"issuer" for a store
        /// certificate, or "nickname | name" for a cloud item.
        /// </summary>
        private const string WzCertificateDisplayedKey = "SgnPdfCertificateDisplayed";

        /// <summary>
        /// The issuer, store name and serial number keys together identify a Windows store
        /// certificate for CheckWinStoreCertificateExists.
        /// </summary>
        private const string WzCertficateIssuerKey = "SgnPdfCertificateIssuer";

        private const string WzCertificateStoreNameKey = "SgnPdfCertificateStoreName";

        private const string WzCertificateSerialNumberKey = "SgnPdfCertificateSerialNumber";

        private const string WzCloudItemDataKey = "SgnPdfCloudItemData";

        /// <summary>
        /// Admin location option: S or s for set-and-save, P or p for prompt, or empty.
        /// CheckInvaluidMsiPropertyValues rejects any other value.
        /// </summary>
        private const string WzAdminlocationOptKey = "SPFlocationOption";

        /// <summary>
        /// Admin certificate location, prefixed L: or l: for a quoted .pfx path, or W: or w: for a
        /// quoted "store":"issuer" pair.
        /// </summary>
        private const string WzAdminLocationKey = "SPFlocation";

        /// <summary>
        /// The admin reason and signing-location values are only accepted when wrapped in double
        /// quotes; see GetAdminSettings.
        /// </summary>
        private const string WzAdminReasonKey = "SPFreason";

        private const string WzAdminSignLocKey = "SPFsignLoc";

        /// <summary>
        /// Admin lock flag: "1" locks the signing controls and "0" leaves them editable. Any other
        /// value raises InvalidMsiSpfLock.
        /// </summary>
        private const string WzAdminSPFLockKey = "SPF";

        /// <summary>
        /// User-level flag, 1 or 0, recording that the user may write admin-governed values.
        /// GetAdminSettings reads it to decide whether to fall back to the user's saved settings.
        /// </summary>
        private const string WzUserChangeDataWhenAdminSpfLocked = "AdminSpfLockUserChangeData";

        /// <summary>
        /// view model command
        /// </summary>
        private ActionPaneSignPDFSettingViewCommandModel _viewModelCommands;

        private string _certificateDisplayed;
        private string _password;
        private string _reasonForSignature;
        private string _locationWhereSigned;
        /// <summary>
        /// Slide callback supplied by the host. The constructor calls it with true, and BackToRoot
        /// calls it with false and hands it the navigation step to run afterwards.
        /// </summary>
        private Action<bool, EventHandler, bool> _slideAnimation;
        private CertificateLocationOptions _certificateLocationOption;
        private CertificateSources _certificateSource;
        private CertificatePasswordOptions _certificatePasswordOption;
        private ContactAdminWarningTypes _contactAdminWarningType;

        // specials used when clear/select certificate
        private string _certficateUsed = string.Empty;
        /// <summary>
        /// Backing fields for the IsEnable properties that drive the controls' enabled state. All
        /// of them start enabled and are switched off by admin policy or by choosing
        /// prompt-for-location.
        /// </summary>
        private bool _enableSetAndSaveLocation = true;
        private bool _enablePromptLocation = true;
        private bool _enableLocalOrNetwork = true;
        private bool _enableWinCertStore = true;
        private bool _enableCertificateDisplayed = true;
        private bool _enableSelectCertificateButton = true;
        private bool _enableReasonForSignature = true;
        private bool _enableLocationWhereSigned = true;
        private bool _enableSetAndSavePassword = true;
        private bool _enablePromptPassword = true;
        /// <summary>
        /// Windows store certificate identity: store name, issuer distinguished name and serial
        /// number. An empty serial matches any certificate with that issuer.
        /// </summary>
        private string _certIssuer = string.Empty;
        private string _certStoreName = string.Empty;
        private string _certSerialNumber = string.Empty;
        /// <summary>
        /// Folder and auth id passed by ref to PickerManager.Open, so the picker reopens where the
        /// last certificate came from. The auth id is the picker id written as text.
        /// </summary>
        private string _pickerTargetFolder = string.Empty;
        private string _pickerTargetAuthId = string.Empty;
        /// <summary>
        /// Set when the admin lock forces prompt-for-location.
        /// </summary>
        private bool _isPrompt = false;
        /// <summary>
        /// When true, SaveSettings also writes the admin-governed values and stores this flag
        /// itself.
        /// </summary>
        private bool _isUserChangeDataWhenAdminSpfLocked = false;
        /// <summary>
        /// Serialized cloud item built from itemSerializationTemplate. It is emptied whenever a
        /// store certificate is chosen or a local or share file is picked.
        /// </summary>
        private string _cloudItemData;
        /// <summary>
        /// View used to read and clear the PasswordBox. It is still null while GetSettings runs in
        /// the constructor.
        /// </summary>
        private ActionPaneSignPDFSettingView _view;

        /// <summary>
        /// Settings load before the view is assigned, so setters that run inside GetSettings must
        /// cope with a null _view, as the CertificateSource setter does. The slide animation starts
        /// only once every bound property holds its loaded value.
        /// </summary>
        public ActionPaneSignPDFSettingViewModel(IntPtr owner,
                                                 Action<bool> adjustPaneCursor,
                                                 bool isAnimation,
                                                 Action<bool, EventHandler, bool> slideAnimation,
                                                 ToggleSlider encryptButton,
                                                 ActionPaneSignPDFSettingView view)
            : base(owner, null, adjustPaneCursor, isAnimation, null)
        {
            IsLocationValueInvalidWhenLocked = false;
            _cloudItemData = string.Empty;
            _pickerTargetFolder = string.Empty;
            _pickerTargetAuthId = string.Empty;
            this._slideAnimation = slideAnimation;
            this.GetSettings();

            _slideAnimation(isAnimation, null, true);

            _view = view;
        }

        /// <summary>
        /// Gets ViewModelCommands.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public ActionPaneSignPDFSettingViewCommandModel ViewModelCommands
        {
            get
            {
                // Created lazily on the first binding access and reused afterwards; the command
                // model receives this view model.
                if (_viewModelCommands == null)
                {
                    _viewModelCommands = new ActionPaneSignPDFSettingViewCommandModel(this);
                }

                return _viewModelCommands;
            }
        }

        /// <summary>
        /// click back  btn
        /// </summary>
        public override void ClickBackButtonAction()
        {
            // Going back writes nothing, so any changes made in the pane are dropped.
            BackToRoot();
        }

        /// <summary>
        /// click save btn
        /// </summary>
        public void ClickSaveButtonAction()
        {
            if (_isPrompt)
            {
               BackToRoot();
            }


            // When the admin-supplied certificate was judged invalid, every control is locked, a
            // warning is shown and the pane closes without saving.
            if (IsLocationValueInvalidWhenLocked)
            {
                DisableAllControls();
                ShowWarningMessage(Properties.Resources.WARNING_INVALIDATE_ADMIN_CERTIFICATE);
                BackToRoot();
                return;
            }

            // PasswordBox does not bind its content, so the typed password is copied into Password,
            // Base64-encoded, only while the box is visible.
            if (_view.ContentPasswordBox.IsVisible)
            {
                 Password = EncodeBase64(_view.ContentPasswordBox.Password);
            }

            // CheckCertificateAndPassword returns true on failure, after it has warned the user
            // and either reopened the picker or made the password editable. The pane therefore
            // stays open and nothing is saved.
            if (CheckCertificateAndPassword())
            {
                return;
            }

            // Settings are written before navigating back.
            SaveSettings();
#region Admin feature
            BackToRoot();
#endregion
        }

        /// <summary>
        /// Opens the file picker to choose a certificate and returns the text for
        /// CertificateDisplayed, or null when nothing was picked. A path already shown is
        /// preselected: paths starting with \\ use the shared-folder picker and all others the
        /// local one. Cloud picks fill _cloudItemData and return "nickname | name"; local and share
        /// picks return the entry id as the file path.
        /// </summary>
        private string SelectCertificateFromLocalOrNetWorkDrive()
        {
            int filterIndex = 1;
            PickerErrorCode pickerErrorCode = PickerErrorCode.PEC_Success;
            DownloadList checkedItems = new DownloadList(); // target

            if (!string.IsNullOrEmpty(CertificateDisplayed))
            {
                CloudStorageService.PickerId pickerId = CloudStorageService.PickerId.PI_Local;
                if (CertificateDisplayed.StartsWith(@"\\"))
                {
                    pickerId = CloudStorageService.PickerId.PI_ShareFolder;
                }

                // Any failure while building the preselection is swallowed, leaving checkedItems
                // empty, and the picker still opens.
                try
                {
                    _pickerTargetAuthId = System.Convert.ToString((int)pickerId);
                    _pickerTargetFolder = System.IO.Path.GetDirectoryName(CertificateDisplayed);

                    var pickers = PickerManager.Instance.GetPickers((int)pickerId);
                    // The shown path is preselected only when exactly one picker exists for that
                    // id.
                    if (pickers.Length == 1)
                    {
                        string getfileName = Path.GetFileName(CertificateDisplayed);

                        var icloudFile = pickers[0].ServiceInternal.GetFileById(CertificateDisplayed, getfileName);

                        var item = new DownloadItem(pickers[0], (CloudStorageService.ICloudEntry)icloudFile, CertificateDisplayed, CertificateDisplayed, false);
                        checkedItems.Add(item);
                    }
                }
                catch (Exception exp)
                {
                    Exception ex = exp.InnerException;
                }
            }

            // _pickerTargetFolder and _pickerTargetAuthId are passed by ref, so the picker starts
            // in the remembered folder. filterIndex 1 selects the first entry of
            // PICKER_SIGN_PDF_FILTER.
            DownloadList downloadList = PickerManager.Instance.Open(Owner, Properties.Resources.PICKER_SIGN_PDF_TITLE, Properties.Resources.PICKER_SELECT_BUTTON, null, 0,
                 Properties.Resources.PICKER_SIGN_PDF_FILTER, ref filterIndex, out pickerErrorCode,
                 ref _pickerTargetFolder, ref _pickerTargetAuthId, "{95643B2B-29AF-3A30-BA2E-AB2410D5AB26}",
                 PickerDisplayLocations.PDL_Choice, checkedItems: checkedItems);

            if (downloadList != null && downloadList.Count > 0)
            {
                // Only the first selected item is used. Its folder and auth id are remembered for
                // the next opening.
                DownloadItem downloadItem = downloadList[0];
                _pickerTargetAuthId = downloadItem.pickerAuthId;
                _pickerTargetFolder = ((CloudStorageService.ICloudEntry)downloadItem.entry.Parent).Id;

                if (downloadItem.PickerType == PickerType.PT_Cloud)
                {
                    DateTime t = downloadItem.entry.CreateDate;
                    // The fields are not zero-padded, and the day of the week (0 for Sunday) sits
                    // between the month and the day. For example, hour 9, minute 5 and second 7
                    // end the string as "9:5:7".
                    string dateOne = string.Format(timeTemplate, t.Year, t.Month, (int)t.DayOfWeek, t.Day, t.Hour, t.Minute, t.Second);

                    t = downloadItem.entry.ModifiedDate;
                    string dateTwo = string.Format(timeTemplate, t.Year, t.Month, (int)t.DayOfWeek, t.Day, t.Hour, t.Minute, t.Second);

                    // isFolder and isDownloadbale are 1 or 0, depending on whether the entry
                    // implements ICloudFolder or ICloudFile.
                    int isFolder = downloadItem.entry is CloudStorageService.ICloudFolder ? 1 : 0;
                    int isDownloadbale = downloadItem.entry is CloudStorageService.ICloudFile ? 1 : 0;

                    _cloudItemData = string.Format(itemSerializationTemplate,
                                                   isFolder,
                                                   isDownloadbale,
                                                   downloadItem.pickerCreatorId,
                                                   downloadItem.authNickName,
                                                   downloadItem.pickerAuthId,
                                                   downloadItem.entry.Name,
                                                   downloadItem.entry.Id,
                                                   ((CloudStorageService.ICloudEntry)downloadItem.entry.Parent).Id,
                                                   dateOne, // create
                                                   dateTwo, // modify
                                                   string.Empty);
                    // A cloud certificate has no local path, so _certficateUsed is cleared and the
                    // shown text combines the account nickname with the file name.
                    _certficateUsed = string.Empty;
                    return downloadItem.authNickName + " | " + downloadItem.entry.Name;
                }

                // For local and share entries the id is the path. Text up to and including the
                // first '<' is dropped unless '<' is the first character: "a<C:\c.pfx" becomes
                // "C:\c.pfx", while "<x" stays unchanged.
                _cloudItemData = string.Empty;
                _certficateUsed = downloadItem.entry.Id;
                if (_certficateUsed.IndexOf("<") > 0)
                {
                    _certficateUsed = _certficateUsed.Substring(_certficateUsed.IndexOf("<") + 1);
                }

                return _certficateUsed;
            }

            return null;
        }

        /// <summary>
        /// select certificate from windows certificate store        
        /// </summary>
        /// <param name="issuerStrBuilder">issuerStrBuilder</param>
        /// <param name="storeNameStrBuilder">storeNameStrBuilder</param>
        /// <param name="serialStrBuilder">serialStrBuilder</param>        
        /// <returns>result of the native certificate selection</returns>
        private bool SelectCertificateFromWindowsCertificateStore(StringBuilder issuerStrBuilder, StringBuilder storeNameStrBuilder, StringBuilder serialStrBuilder)
        {
            // IntPtr.Size is 4 in a 32-bit process, so the matching native export is called. Each
            // builder is passed with its Capacity as the buffer size, and the results come back in
            // the builders.
            if (IntPtr.Size == 4) // 32bit
            {
                return SignPDFHelper.GetWindowsCertStoreFile32(Owner, issuerStrBuilder, issuerStrBuilder.Capacity, storeNameStrBuilder, storeNameStrBuilder.Capacity, serialStrBuilder, serialStrBuilder.Capacity);               
            }

            // 64 bit
            return SignPDFHelper.GetWindowsCertStoreFile64(Owner, issuerStrBuilder, issuerStrBuilder.Capacity, storeNameStrBuilder, storeNameStrBuilder.Capacity, serialStrBuilder, serialStrBuilder.Capacity);               
        }

        /// <summary>
        /// click select btn
        /// </summary>
        public void ClickSelectCertificateButtonAction()
        {
            // A local or network choice replaces CertificateDisplayed only when the picker
            // returned something, so cancelling keeps the current certificate.
            if (this.CertificateSource == CertificateSources.LocalOrNetWorkDrive)
            {
                var temp = SelectCertificateFromLocalOrNetWorkDrive();
                if (!string.IsNullOrEmpty(temp))
                {
                    this.CertificateDisplayed = temp;
                }
                return;
            }
            // CertificateSources.WindowsCertificateStore:

            StringBuilder issuerStrBuilder = new StringBuilder(_certIssuer, 259);
            StringBuilder storeNameStrBuilder = new StringBuilder(_certStoreName, 259);
            StringBuilder serialStrBuilder = new StringBuilder(_certSerialNumber, 259);
            
            // The builders are seeded with the current store, issuer and serial at capacity 259,
            // so the native dialog receives the existing selection. The fields are read back
            // afterwards whatever the call returns.
            SelectCertificateFromWindowsCertificateStore(issuerStrBuilder, storeNameStrBuilder, serialStrBuilder);

            _certIssuer = issuerStrBuilder.ToString();
            _certStoreName = storeNameStrBuilder.ToString();
            _certSerialNumber = serialStrBuilder.ToString();

            // The display uses the "store":"issuer" form that CheckCertificateAndPassword compares
            // against: store My and issuer CN=Test give "My":"CN=Test". If either part is empty,
            // the old text stays.
            if (_certStoreName != string.Empty && _certIssuer != string.Empty)
            {
                this.CertificateDisplayed = string.Format("\"{0}\":\"{1}\"", _certStoreName, _certIssuer);
            }

            // A store certificate never carries cloud item data.
            _cloudItemData = string.Empty;
        }        
        
        /// <summary>
        /// back
        /// </summary>
        private void BackToRoot()
        {            
            // Navigation runs only after the slide animation finishes, through the handler passed
            // to _slideAnimation. With no NavigationService, nothing happens.
            if (NavigationService != null)
            {
                _slideAnimation(IsAnimated,
                    delegate (object sender, EventArgs e)
                    {
                        if (NavigationService.CanGoBack)
                        {
                            NavigationService.GoBack();
                        }
                    }, false);
            }
        }       

    #region Binding Properties
        /// <summary>
        /// Gets or sets the value of CertificateLocationOption.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public CertificateLocationOptions CertificateLocationOption
        {
            get { return _certificateLocationOption; }
            set
            {
                // PasswordCollapsed is notified too because it depends on this option. Choosing
                // prompt then clears the source, path and password, while set-and-save restores
                // them from the registry.
                if (_certificateLocationOption != value)
                {
                    _certificateLocationOption = value;

                    Notify("CertificateLocationOption");
                    Notify("PasswordCollapsed");

                    if (value == CertificateLocationOptions.PromptForTheLocationEachSigning)
                    {
                        ClearOrResotreCertificateSourceAndPath(true);
                    }
                    else
                    {
                        ClearOrResotreCertificateSourceAndPath(false);
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the value of CertificateSource.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public CertificateSources CertificateSource
        {
            get { return _certificateSource; }

            set
            {
                // The displayed certificate is cleared before the source changes, because a file
                // path and a store reference are not interchangeable. Moving to the Windows store
                // also clears the saved and the typed password; the null check covers calls made
                // before the view is assigned.
                if (_certificateSource != value)
                {                    
                    this.CertificateDisplayed = string.Empty;
                    _certificateSource = value;                    
                    Notify("CertificateSource");
                    Notify("PasswordCollapsed");

                    if (_certificateSource == CertificateSources.WindowsCertificateStore)
                    {
                        this.Password = string.Empty; // change from file to store, clear the password
                        if (_view != null)
                        {
                            _view.ContentPasswordBox.Password = string.Empty;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the value of CertificatePasswordOption.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public CertificatePasswordOptions CertificatePasswordOption
        {
            get { return _certificatePasswordOption; }
            set
            {
                // PasswordIsEnabled is notified because it is derived from this option.
                if (_certificatePasswordOption != value)
                {
                    _certificatePasswordOption = value;
                    Notify("CertificatePasswordOption");
                    Notify("PasswordIsEnabled");                                        
                }
            }
        }

        /// <summary>
        /// Gets or sets the value of CertificateDisplayed.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public string CertificateDisplayed 
        { 
            get { return _certificateDisplayed; }
            set
            {
                if (_certificateDisplayed != value)
                {
                    _certificateDisplayed = value;
                    Notify("CertificateDisplayed");
                }
            }
        }

        /// <summary>
        /// Gets or sets the value of IsEnableSetAndSaveLocation.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public bool IsEnableSetAndSaveLocation
        {
            get { return _enableSetAndSaveLocation; }
            set
            {
                if (_enableSetAndSaveLocation != value)
                {
                    _enableSetAndSaveLocation = value;
                    Notify("IsEnableSetAndSaveLocation");
                }
            }
        }

        /// <summary>
        /// Gets or sets the value of IsEnablePromptLocation.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public bool IsEnablePromptLocation 
        { 
            get { return _enablePromptLocation; }
            set 
            {
                if (_enablePromptLocation != value)
                {
                    _enablePromptLocation = value;
                    Notify("IsEnablePromptLocation");
                }
            }
        }

        [Obfuscation(Exclude = true)]
        public bool IsEnableLocalOrNetwork 
        { 
            get { return _enableLocalOrNetwork; }
            set
            {
                if (_enableLocalOrNetwork != value)
                {
                    _enableLocalOrNetwork = value;
                    Notify("IsEnableLocalOrNetwork");
                }
            }
        }

        [Obfuscation(Exclude = true)]
        public bool IsEnableWinCertStore 
        { 
            get { return _enableWinCertStore; }
            set
            {
                if (_enableWinCertStore != value)
                {
                    _enableWinCertStore = value;
                    Notify("IsEnableWinCertStore");
                }
            }
        }

        [Obfuscation(Exclude = true)]
        public bool IsEnableCertDisplayed
        {
            get { return _enableCertificateDisplayed; }
            set
            {
                if (_enableCertificateDisplayed != value)
                {
                    _enableCertificateDisplayed = value;
                    Notify("IsEnableCertDisplayed");
                }
            }
        }

        [Obfuscation(Exclude = true)]
        public bool IsEnablbSelectCertButton 
        { 
            get { return _enableSelectCertificateButton; }
            set
            {
                if (_enableSelectCertificateButton != value)
                {
                    _enableSelectCertificateButton = value;
                    Notify("IsEnablbSelectCertButton");
                }
            }
        }

        [Obfuscation(Exclude = true)]
        public bool IsEnableReasonForSignature 
        { 
            get { return _enableReasonForSignature; }
            set
            {
                if (_enableReasonForSignature != value)
                {
                    _enableReasonForSignature = value;
                    Notify("IsEnableReasonForSignature");
                }
            }
        }

        [Obfuscation(Exclude = true)]
        public bool IsEnableLocationWhereSigned 
        { 
            get { return _enableLocationWhereSigned; }
            set
            {
                if (_enableLocationWhereSigned != value)
                {
                    _enableLocationWhereSigned = value;
                    Notify("IsEnableLocationWhereSigned");
                }
            }
        }

        [Obfuscation(Exclude = true)]
        public bool IsEnableSetAndSavePassword 
        { 
            get { return _enableSetAndSavePassword; }
            set
            {
                if (_enableSetAndSavePassword != value)
                {
                    _enableSetAndSavePassword = value;
                    Notify("IsEnableSetAndSavePassword");
                }
            }
        }

        [Obfuscation(Exclude = true)]
        public bool IsEnablePromptPassword 
        { 
            get { return _enablePromptPassword; }
            set
            {
                if (_enablePromptPassword != value)
                {
                    _enablePromptPassword = value;
                    Notify("IsEnablePromptPassword");
                }
            }
        }

        [Obfuscation(Exclude = true)]
        public string Password 
        { 
            get { return _password; }
            set
            {
                if (_password != value)
                {
                    _password = value;
                    Notify("Password");
                }
            }
        }        
        
        [Obfuscation(Exclude = true)]
        public string ReasonForSignature 
        { 
            get { return _reasonForSignature; }
            set
            {
                if (_reasonForSignature != value)
                {
                    _reasonForSignature = value;
                    Notify("ReasonForSignature");
                }
            }
        }        
        
        [Obfuscation(Exclude = true)]
        public string LocationWhereSigned 
        { 
            get { return _locationWhereSigned; } 
            set
            {
                if (_locationWhereSigned != value)
                {
                    _locationWhereSigned = value;
                    Notify("LocationWhereSigned");
                }
            }
        }

        [Obfuscation(Exclude = true)]
        public bool PasswordIsEnabled
        {
            // Reading this property has a side effect: whenever the option is not set-and-save,
            // Password is cleared, so the binding refresh that follows a change of
            // CertificatePasswordOption empties it.
            get
            {
                var isEnabled = _certificatePasswordOption == CertificatePasswordOptions.SetAndSaveThePassword;
                if (!isEnabled)
                {
                    this.Password = string.Empty;
                }
                return isEnabled;
            }
        }

        /// <summary>
        /// Whether the password box is collapsed.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public bool PasswordCollapsed
        {
            // True only for a Windows store certificate under set-and-save. For example, a store
            // certificate under prompt-for-location gives false, and so does any file certificate.
            get
            {
                return _certificateSource == CertificateSources.WindowsCertificateStore &&
                    _certificateLocationOption != CertificateLocationOptions.PromptForTheLocationEachSigning;
            }
        }
        /// <summary>
        /// Admin
        /// </summary>
        [Obfuscation(Exclude = true)]
        public bool IsLocationValueInvalidWhenLocked { get; private set; }

        /// <summary>
        /// Gets or sets the value of ContactAdminWarningType.
        /// </summary>
        [Obfuscation(Exclude = true)]
        private ContactAdminWarningTypes ContactAdminWarningType
        {
            get
            {
                return _contactAdminWarningType;
            }

            set
            {
                if (_contactAdminWarningType != value)
                {
                    _contactAdminWarningType = value;
                }
            }
        }

    #endregion
              
    #region Method

        /// <summary>
        /// save settings
        /// </summary>
        private void SaveSettings()
        {            
            // A None source, left behind by prompt-for-location, is stored as LocalOrNetWorkDrive.
            // The field is set directly, so the setter's notification and clearing do not run.
            if (_certificateSource == CertificateSources.None)
            {
                _certificateSource = CertificateSources.LocalOrNetWorkDrive;
            }

            // The store identity is blanked for file certificates, so the registry does not keep
            // store values next to a file path.
            if (this.CertificateSource == CertificateSources.LocalOrNetWorkDrive)
            {
                _certIssuer = string.Empty;
                _certStoreName = string.Empty;
                _certSerialNumber = string.Empty;
            }

            // These values, including the encoded password, are always written, whatever the admin
            // lock.
            CloudStoragePicker.PickerRegeditOperationForWPF.SetConversionSettingRegistryValue(WzKey, WzCertificateLocationOptionsKey, (int)_certificateLocationOption);
            CloudStoragePicker.PickerRegeditOperationForWPF.SetConversionSettingRegistryValue(WzKey, WzCertificateSourceKey, (int)_certificateSource);

            CloudStoragePicker.PickerRegeditOperationForWPF.SetConversionSettingRegistryValue(WzKey, WzCertificateDisplayedKey, CertificateDisplayed);
            CloudStoragePicker.PickerRegeditOperationForWPF.SetConversionSettingRegistryValue(WzKey, WzCertificateUsedKey, _certficateUsed);

            CloudStoragePicker.PickerRegeditOperationForWPF.SetConversionSettingRegistryValue(WzKey, WzCertficateIssuerKey, _certIssuer);
            CloudStoragePicker.PickerRegeditOperationForWPF.SetConversionSettingRegistryValue(WzKey, WzCertificateStoreNameKey, _certStoreName);
            CloudStoragePicker.PickerRegeditOperationForWPF.SetConversionSettingRegistryValue(WzKey, WzCertificateSerialNumberKey, _certSerialNumber);

            CloudStoragePicker.PickerRegeditOperationForWPF.SetConversionSettingRegistryValue(WzKey, WzPasswordKey, Password);
            // The condition reduces to this: not enterprise, or the SPF lock value is not "1", or
            // the user-change flag is set.
            if ((!PickerRegeditOperationForWPF.IsEnterprise() ||
                (PickerRegeditOperationForWPF.IsEnterprise() && (PickerRegeditOperationForWPF.GetAdminConversionSettingRegistryStringValue(WzAdminPolicyKey, WzAdminSPFLockKey) != "1"))) || _isUserChangeDataWhenAdminSpfLocked)
            {
                // We do not want to save value of controls that are under the control of the admin,
                // unless the data has been modified, and this has been flagged through _isUserChangeDataWhenAdminSpfLocked
                CloudStoragePicker.PickerRegeditOperationForWPF.SetConversionSettingRegistryValue(WzKey, WzCertificatePasswordOptionsKey, (int)_certificatePasswordOption);

                CloudStoragePicker.PickerRegeditOperationForWPF.SetConversionSettingRegistryValue(WzKey, WzReasonForSignatureKey, this.ReasonForSignature);
                CloudStoragePicker.PickerRegeditOperationForWPF.SetConversionSettingRegistryValue(WzKey, WzLocationWhereSignedKey, this.LocationWhereSigned);
                CloudStoragePicker.PickerRegeditOperationForWPF.SetConversionSettingRegistryValue(WzKey, WzCloudItemDataKey, _cloudItemData);
                CloudStoragePicker.PickerRegeditOperationForWPF.SetConversionSettingRegistryValue(WzKey, WzUserChangeDataWhenAdminSpfLocked, _isUserChangeDataWhenAdminSpfLocked ? 1 : 0);
            }
        }

        /// <summary>
        /// GetSettings
        /// </summary>
        private void GetSettings(bool backupControlStatus = false)
        {
            // Admin policy wins. When GetAdminSettings reports that it handled the settings,
            // including when it only recorded an invalid-policy warning, the user registry values
            // are not read. With backupControlStatus true, as used when leaving prompt mode,
            // GetAdminSettings returns false at once.
            if (GetAdminSettings(backupControlStatus))
            {
                return;
            }
            GetUserSettings(backupControlStatus);
        }


        /// <summary>
        /// Reads the user settings from the registry.
        /// </summary>
        private bool GetUserSettings(bool backupControlStatus = false)
        {
            // If the "PromptForTheLocationEachTime" option has been set, disable "Certificate Source" and "Certificate Path" groups boxes
            if (!backupControlStatus)
            {
                // With backupControlStatus true, the location option, password option, reason and
                // signing location are left as they are; only the source, certificate identity,
                // display text and password are reloaded. Setting CertificateLocationOption here
                // can re-enter ClearOrResotreCertificateSourceAndPath, which for set-and-save
                // calls GetSettings(true) and so runs this method again before it continues.
                if (CloudStoragePicker.PickerRegeditOperationForWPF.GetConversionSettingRegistryIntValue(WzKey, WzCertificateLocationOptionsKey) == 0)  // 0 ==>SetAndSaveTheLocation
                {
                    this.CertificateLocationOption = CertificateLocationOptions.SetAndSaveTheLocation;
                }
                else
                {
                    this.CertificateLocationOption = CertificateLocationOptions.PromptForTheLocationEachSigning;
                }
            }

            // If the "LocalOrNetWorkDrive" option has been set, select and populate its accompanying path, and also select the "SaveCertificatePath" option.
            // If the "WindowsCertificateStore" option has been set instead, select and populate its accompanying path (name) instead. But also 
            // select the "PromptPath" option.
                if (this.CertificateLocationOption == CertificateLocationOptions.SetAndSaveTheLocation)
                {
                    // A stored 1 selects the Windows store, and any other value selects a file
                    // certificate. Prompt-for-location keeps no source, so the source becomes
                    // None.
                    if (CloudStoragePicker.PickerRegeditOperationForWPF.GetConversionSettingRegistryIntValue(WzKey, WzCertificateSourceKey) == 1)  // 1 ==> WindowsCertificateStore
                    {
                        this.CertificateSource = CertificateSources.WindowsCertificateStore;
                    }
                    else
                    {
                        this.CertificateSource = CertificateSources.LocalOrNetWorkDrive;
                    }
                }
                else
                {
                    this.CertificateSource = CertificateSources.None;
                }
            
            // If the "SavePassword" option has been set, populate the "Password" box with this information and set the option accordingly
            // If the "PromptPassword" option has been set instead, ensure that the "Password" box is empty and it is not directly accessible
            // If the "Password" box is ever clicked into or tabbed to while the "PromptPassword" option remains set, drop the
            // "PromptPassword" option in favor of "SavePassword"
            if (!backupControlStatus)
            {
                // A stored 0 selects set-and-save; any other value selects prompt.
                if (CloudStoragePicker.PickerRegeditOperationForWPF.GetConversionSettingRegistryIntValue(WzKey, WzCertificatePasswordOptionsKey) == 0)  
                {
                    this.CertificatePasswordOption = CertificatePasswordOptions.SetAndSaveThePassword;  // 0 ==>SetAndSaveThePassword
                }
                else
                {
                    this.CertificatePasswordOption = CertificatePasswordOptions.PromptForThePasswordEachSigning;
                }
            }

            _certficateUsed = CloudStoragePicker.PickerRegeditOperationForWPF.GetConversionSettingRegistryStringValue(WzKey, WzCertificateUsedKey);
            _certIssuer = CloudStoragePicker.PickerRegeditOperationForWPF.GetConversionSettingRegistryStringValue(WzKey, WzCertficateIssuerKey);
            _certStoreName = CloudStoragePicker.PickerRegeditOperationForWPF.GetConversionSettingRegistryStringValue(WzKey, WzCertificateStoreNameKey);
            _certSerialNumber = CloudStoragePicker.PickerRegeditOperationForWPF.GetConversionSettingRegistryStringValue(WzKey, WzCertificateSerialNumberKey);

            if (!backupControlStatus)
            {
                // The reason and signing location are read only while their controls are enabled,
                // so admin values already loaded under a lock are not overwritten.
                if (IsEnableReasonForSignature)
                {
                    this.ReasonForSignature = CloudStoragePicker.PickerRegeditOperationForWPF.GetConversionSettingRegistryStringValue(WzKey, WzReasonForSignatureKey);
                }

                if (IsEnableLocationWhereSigned)
                {
                    this.LocationWhereSigned = CloudStoragePicker.PickerRegeditOperationForWPF.GetConversionSettingRegistryStringValue(WzKey, WzLocationWhereSignedKey);
                }
            }

            // The display text and the encoded password are reloaded in both modes, replacing
            // whatever the CertificateSource setter cleared above.
            this.CertificateDisplayed = CloudStoragePicker.PickerRegeditOperationForWPF.GetConversionSettingRegistryStringValue(WzKey, WzCertificateDisplayedKey);
            this.Password = CloudStoragePicker.PickerRegeditOperationForWPF.GetConversionSettingRegistryStringValue(WzKey, WzPasswordKey);                        

            // true if any setting is present
            if ((_certIssuer != string.Empty) ||
                (_certStoreName != string.Empty) ||
                (LocationWhereSigned != string.Empty) ||
                (ReasonForSignature != string.Empty) ||
                (CertificateDisplayed != string.Empty) ||
                (Password != string.Empty) ||
                (_certficateUsed != string.Empty) ||
                (_certSerialNumber != string.Empty))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Get the certificate source type and location from the admin policy setting. 
        /// If source and location is valid, populate information into revelant controls in Sign/PDF
        /// settings sub-panel.
        /// </summary>
        /// <returns>    
        ///            true   --- Get certificate source type and location informaton from admin setting
        ///            false  --- Get certificate source type and location informaton from user setting
        /// </returns>
        private bool GetAdminSettings(bool backupControlStatus = false)
        {
            // For Admin Tool Setting
            if (!PickerRegeditOperationForWPF.IsEnterprise())
            {
                return false; // Not Enterprise version
            }
            
            // Restores after leaving prompt mode use the user settings only.
            if (backupControlStatus)
            {
                return false;
            }

            // Invalid policy values set ContactAdminWarningType and still return true, so the user
            // settings are skipped and the warning is left for
            // DoWhenLockedByAdminAndLocationValueInvalid.
            string SPF, setAndSaveLocation, spfLocation;
            if (!CheckInvaluidMsiPropertyValues(out SPF, out setAndSaveLocation, out spfLocation))
            {
                return true; // failed in checking SPF lock, setting the setAndSavelocation, or setting the spf location.
            }

            ReasonForSignature = PickerRegeditOperationForWPF.GetAdminConversionSettingRegistryStringValue(WzAdminPolicyKey, WzAdminReasonKey);    // admin setting default was default value
            LocationWhereSigned = PickerRegeditOperationForWPF.GetAdminConversionSettingRegistryStringValue(WzAdminPolicyKey, WzAdminSignLocKey);   // admin setting default was default value

            // Admin values are only taken when enclosed in double quotes.
            if (ReasonForSignature.Length > 2 && ReasonForSignature[0] == '"' && ReasonForSignature[ReasonForSignature.Length - 1] == '"')
            {
                // Trim removes every leading and trailing quote, so a stored "Approved" with its
                // quotes becomes Approved. Unquoted text, or a bare pair of quotes (length 2),
                // becomes empty.
                ReasonForSignature = ReasonForSignature.Trim(new char[] { '"' });
            }
            else
            {
                ReasonForSignature = string.Empty; // reset to user input
            }

            if (LocationWhereSigned.Length > 2 && LocationWhereSigned[0] == '"' && LocationWhereSigned[LocationWhereSigned.Length - 1] == '"')
            {
                LocationWhereSigned = LocationWhereSigned.Trim(new char[] { '"' });
            }
            else
            {
                LocationWhereSigned = string.Empty; // reset to user input
            }

            // The user's saved display text is loaded first; the L: or W: handling below may
            // replace it.
            CertificateDisplayed = PickerRegeditOperationForWPF.GetConversionSettingRegistryStringValue(WzKey, WzCertificateDisplayedKey);

            // Records whether the user saved their own values earlier while allowed to. Several
            // branches below then return false so that the user settings load instead.
            bool userChangedData = PickerRegeditOperationForWPF.GetConversionSettingRegistryIntValue(WzKey, WzUserChangeDataWhenAdminSpfLocked) == 1;

            // When locked, the reason and signing location become read-only with the admin values
            // and every control is disabled. The admin certificate value is then checked and
            // applied before the location option is chosen.
            if (SPF == "1")
            {
                // SPF is locked
                IsEnableReasonForSignature = false;
                IsEnableLocationWhereSigned = false;

                DisableAllControls();

                // Check whether the certificate file/folder in the MSI property CERTIFICATEPATH is existed.
                if (!CheckInvalidMsiCertificateValue(spfLocation, setAndSaveLocation))
                {
                    return true; // invalid MSI certification value or the certificate file/folder in the MSI property CERTIFICATEPATH is not existed.
                }

                if (setAndSaveLocation == "P" || setAndSaveLocation == "p")
                {
                    // Prompt for location on each signing - Nothing to do. User has no write access
                    _isPrompt = true;
                    CertificateLocationOption = CertificateLocationOptions.PromptForTheLocationEachSigning;
                    return true;
                }
                else if (setAndSaveLocation == "S" || setAndSaveLocation == "s")
                {
                    // Set and save this location
                    CertificateLocationOption = CertificateLocationOptions.SetAndSaveTheLocation;
                }
                else if (string.Empty == setAndSaveLocation)
                {
                    // If the Admin left the setAndSaveLocation property empty, and insists on spf lock, we need to let the 
                    // User choose the location.
                    if (userChangedData)
                    {
                        _isUserChangeDataWhenAdminSpfLocked = true;
                        return false; // get settings from cache, fall through
                    }

                    // With no admin location option and no earlier user change, prompt is
                    // preselected, but both location choices are re-enabled and the flag lets the
                    // user's choice be saved.
                    CertificateLocationOption = CertificateLocationOptions.PromptForTheLocationEachSigning;
                    this.IsEnableSetAndSaveLocation = true;
                    this.IsEnablePromptLocation = true;
                    this._isUserChangeDataWhenAdminSpfLocked = true;
                    return true;
                }

                // Set-and-save under the lock forces the password to be asked at every signing and
                // marks the user's values as savable.
                CertificatePasswordOption = CertificatePasswordOptions.PromptForThePasswordEachSigning;
                _isUserChangeDataWhenAdminSpfLocked = true;

                if (userChangedData)
                {
                    return false; // get settings from cache, fall through
                }
            }
            else // SPF is not locked
            {
                // When not locked, the admin defaults stop being applied once the user has saved
                // their own values.
                if (userChangedData)
                {
                    return false; // get settings from cache, fall through
                }

                if (setAndSaveLocation == "S" || setAndSaveLocation == "s")
                {
                    // Set and save the location
                    if (!backupControlStatus)
                    {
                        CertificateLocationOption = CertificateLocationOptions.SetAndSaveTheLocation;
                    }

                    // An L: value must be a quoted, existing .pfx path that is either a UNC path
                    // or contains ":\". For example, L:"C:\certs\a.pfx" becomes C:\certs\a.pfx. An
                    // unquoted path is still shown but flagged InvalidMsiCertValue.
                    if (spfLocation.StartsWith("L:") || spfLocation.StartsWith("l:"))
                    {
                        CertificateSource = CertificateSources.LocalOrNetWorkDrive;
                        bool hasDoubleQuotes = true;
                        spfLocation = spfLocation.Substring(2, spfLocation.Length - 2);

                        if (spfLocation.Length > 2 && spfLocation[0] == '"' && spfLocation[spfLocation.Length - 1] == '"')
                        {
                            spfLocation = spfLocation.Trim(new char[] { '"' });
                        }
                        else
                        {
                            hasDoubleQuotes = false;
                        }

                        CertificateDisplayed = spfLocation;

                        if (!(System.IO.File.Exists(spfLocation) &&
                            (System.IO.Path.GetExtension(spfLocation).ToLower() == ".pfx") &&
                            (spfLocation.StartsWith("\\\\") || spfLocation.Contains(":\\"))) ||
                            !hasDoubleQuotes)
                        {
                            ContactAdminWarningType = ContactAdminWarningTypes.InvalidMsiCertValue;
                            return true;
                        }

                        _certficateUsed = CertificateDisplayed;
                        _certStoreName = string.Empty;
                        _certIssuer = string.Empty;
                        _certSerialNumber = string.Empty;
                    }
                    else if (spfLocation.StartsWith("W:") || spfLocation.StartsWith("w:"))
                    {
                        CertificateSource = CertificateSources.WindowsCertificateStore;

                        _cloudItemData = string.Empty;
                        spfLocation = spfLocation.Substring(2, spfLocation.Length - 2);
                        CertificateDisplayed = spfLocation;

                        // A W: value is parsed as "store":"issuer". For "My":"CN=Test" (14
                        // characters) the separator starts at index 3, so the store is
                        // Substring(1, 2) = My and the issuer is Substring(6, 14 - 3 - 3 - 1 = 7)
                        // = CN=Test. Any other shape clears both, and the existence check below
                        // then fails.
                        int middlePos = spfLocation.IndexOf("\":\"");
                        if (middlePos != -1 && spfLocation[0] == '"' && spfLocation[spfLocation.Length - 1] == '"')
                        {
                            int ignoreStringLength = 3;

                            _certStoreName = spfLocation.Substring(1, middlePos - 1);
                            _certIssuer = spfLocation.Substring(middlePos + ignoreStringLength, spfLocation.Length - middlePos - ignoreStringLength - 1);
                        }
                        else
                        {
                            _certStoreName = string.Empty;
                            _certIssuer = string.Empty;
                        }

                        // The certificate must exist in the current user's store under that store
                        // name and issuer.
                        if (!CheckWinStoreCertificateExists())
                        {
                            ContactAdminWarningType = ContactAdminWarningTypes.InvalidMsiCertValue;
                            return true;
                        }
                    }
                    else
                    {
                        // Not certificate source, clear input. will prompt the  user
                        CertificateDisplayed = string.Empty;
                        _certficateUsed = CertificateDisplayed;
                    }
                }
                else if (setAndSaveLocation == "P" || setAndSaveLocation == "p")
                {
                    // Prompt for location on each signing - nothing to do
                    var result = CheckInvalidMsiCertificateValue(spfLocation, setAndSaveLocation);
                    if (!backupControlStatus)
                    {
                        CertificateLocationOption = CertificateLocationOptions.PromptForTheLocationEachSigning;
                    }

                    if (result)
                    {
                        return true;
                    }
                }
                else
                {
                    if (!backupControlStatus)
                    {
                        CertificateLocationOption = CertificateLocationOptions.PromptForTheLocationEachSigning;
                    }                    
                }

                // Reached for set-and-save with a usable value or an unrecognised prefix, for an
                // invalid prompt value, and for an empty option. The user's later changes may then
                // be saved.
                _isUserChangeDataWhenAdminSpfLocked = true;
            }

            // Every path that ends here, locked or not, returns true after loading the saved
            // encoded password.
            Password = CloudStoragePicker.PickerRegeditOperationForWPF.GetConversionSettingRegistryStringValue(WzKey, WzPasswordKey);
            return true;

        }

    /// <summary>
    /// Turns a value saved by EncodeBase64 back into text by reading the Base64 bytes as UTF-16;
    /// null gives an empty string. Only the text decoding is guarded: if it throws, the input is
    /// returned unchanged.
    /// </summary>
    public string DecodeBase64(string code)
    {
        if (code == null)
        {
            return string.Empty;
        }

        string password = string.Empty;

            byte[] encodedDataAsBytes = Convert.FromBase64String(code);

            try
            {
                password = Encoding.Unicode.GetString(encodedDataAsBytes);
            }
            catch
            {
                password = code;
            }

            return password;
        }

    /// <summary>
    /// Encodes the UTF-16 little-endian bytes of the text as Base64. For example, "ab" gives the
    /// bytes 61 00 62 00 and the string YQBiAA==. Null gives an empty string.
    /// </summary>
    public string EncodeBase64(string code)
    {
        if (code == null)
        {
            return string.Empty;
        }

        string password = string.Empty;

        byte[] turnPasswordIntoBytes = Encoding.Unicode.GetBytes(code);

        try        
        {
            password = Convert.ToBase64String(turnPasswordIntoBytes);
        }
        catch
        {
            password = code;
        }

        return password;
    }

    /// <summary>
    /// Verify certificate and password.
    /// </summary>
    /// <returns>        
    ///            true   --- Verify fail.
    ///            false  --- Verify successed.
    /// </returns>
    private bool CheckCertificateAndPassword()
    {
        // Only set-and-save has a certificate to check, so prompt mode is accepted as is. A true
        // result means failure.
        if (this.CertificateLocationOption != CertificateLocationOptions.SetAndSaveTheLocation)
        {
            return false; // Nothing need to check
        }

            bool storeType = this.CertificateSource == CertificateSources.WindowsCertificateStore;
            bool localType = this.CertificateSource == CertificateSources.LocalOrNetWorkDrive;
            // An empty display always fails, and a file certificate must also exist at
            // _certficateUsed and end in .pfx. On failure, the picker reopens at once.
            if (CertificateDisplayed == string.Empty || 
                (localType && (!File.Exists(_certficateUsed)  || !VerfiyCertificateFormat())))
            {
                this.ShowWarningMessage(Properties.Resources.WARNING_INVALIDATE_CERTIFICATE);
                this.ClickSelectCertificateButtonAction();
                return true;
            }

            if (storeType)
            {
                // The display must still match the stored store and issuer in "store":"issuer"
                // form, and that certificate must exist in the current user's store.
                if ((string.Format("\"{0}\":\"{1}\"", _certStoreName, _certIssuer) != CertificateDisplayed) || !CheckWinStoreCertificateExists())
                {
                    this.ShowWarningMessage(Properties.Resources.WARNING_INVALIDATE_CERTIFICATE);
                    this.ClickSelectCertificateButtonAction();
                    return true;
                }
            }

            // A saved password for a file certificate is tested by opening the .pfx with the
            // decoded password. On failure, the password box becomes editable again.
            if (localType && (this.CertificatePasswordOption == CertificatePasswordOptions.SetAndSaveThePassword) &&
                (this.CertificatePasswordOption != CertificatePasswordOptions.PromptForThePasswordEachSigning))
            {
                if (Password == string.Empty || !this.VerfiyPassword())
                {
                    this.ShowWarningMessage(Properties.Resources.WARNING_INVALIDATE_CERTIFICATE_PASSWORD);
                    _view.MakePasswordControlEditable();
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// check win store certificate exists, based on issuer name field.
        /// </summary>
        /// <returns>
        /// true  -- exists.
        /// false -- not.
        /// </returns>
        private bool CheckWinStoreCertificateExists()
        {
            // Only the StoreName member whose name matches _certStoreName exactly, case included,
            // is opened: "My" matches but "my" does not. An empty or unknown name gives false.
            StoreName[] storeNames = (StoreName[])Enum.GetValues(typeof(StoreName));

            foreach (StoreName name in storeNames)
            {
                if (name.ToString() != this._certStoreName)
                {
                    continue;
                }

                try
                {
                    // The current user's store is opened only if it already exists. A failure to
                    // open or search is ignored, and the method returns false unless a match was
                    // found.
                    X509Store storeMe = new X509Store(name, StoreLocation.CurrentUser);
                    storeMe.Open(OpenFlags.OpenExistingOnly);
                    // Searches by issuer distinguished name, including certificates that would not
                    // validate. With no stored serial the first hit counts; otherwise the serial
                    // must match exactly.
                    X509Certificate2Collection certsFound = storeMe.Certificates.Find(X509FindType.FindByIssuerDistinguishedName, this._certIssuer, false);

                    foreach (X509Certificate2 x509 in certsFound)
                    {
                        if (string.IsNullOrEmpty(this._certSerialNumber) || ((!string.IsNullOrEmpty(this._certSerialNumber)) && (x509.SerialNumber == this._certSerialNumber)))
                            return true;

                    }
                }
                catch
                {
                }
            }

            return false;
        }

        /// <summary>
        /// check lock.
        /// </summary>
        /// <returns>
        /// true   -- lock
        /// false  -- not lock
        /// </returns>
        private bool LockByAdmin()
        {
            if (!PickerRegeditOperationForWPF.IsEnterprise())
            {
                return false;
            }

            var spfLock = PickerRegeditOperationForWPF.GetAdminConversionSettingRegistryStringValue(WzAdminPolicyKey, WzAdminSPFLockKey);
            if (spfLock != "1")
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// verfiy certificate format
        /// </summary>
        /// <returns></returns>
        private bool VerfiyCertificateFormat()
        {
            // GetExtension keeps the dot, and ToLower makes the comparison case-insensitive, so
            // "a.PFX" passes while a path with no extension fails.
            var extension = System.IO.Path.GetExtension(_certficateUsed);
            return !string.IsNullOrEmpty(extension) && extension.ToLower().Equals(".pfx");
        }

        /// <summary>
        /// valid password
        /// 
        /// if password is vaild,can create a X509Certificate2 object
        /// else will throw a execption
        /// </summary>
        /// <returns></returns>
        private bool VerfiyPassword()
        {
            // Opening the .pfx with the decoded password is the check itself: the X509Certificate2
            // constructor throws on a wrong password or an unreadable file, which counts as false.
            try
            {
                new X509Certificate2(_certficateUsed, DecodeBase64(_password));
            }
            catch (System.Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// show message(windows msgbox)
        /// </summary>
        /// <param name="message"></param>
        private void ShowWarningMessage(string message)
        {
            // The system warning icon is converted from its icon handle into a WPF image for
            // FlatMessageBox, which is shown modally over Owner with the OK label.
            var image = System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(System.Drawing.SystemIcons.Warning.Handle, System.Windows.Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
            FlatMessageBox.ShowDialog(this.Owner, message, image, CloudStoragePicker.Properties.Resources.IDENTIFYKEY_OK);
        }

        /// <summary>
        /// Enable controls by certificate Location Option
        /// </summary>
        private void EnableControlsByCertLocationOption()
        {
            // Enables or disables the source choices, the certificate box and the select button
            // together, according to the location option.
            if (this.CertificateLocationOption == CertificateLocationOptions.PromptForTheLocationEachSigning)
            {
                IsEnableLocalOrNetwork = false;
                IsEnableWinCertStore = false;
                IsEnableCertDisplayed = false;
                IsEnablbSelectCertButton = false;
            }
            else
            {
                IsEnableLocalOrNetwork = true;
                IsEnableWinCertStore = true;
                IsEnableCertDisplayed = true;
                IsEnablbSelectCertButton = true;
            }
        }

        /// <summary>
        /// Clear or resotre certificate source and certificate path status
        /// </summary>
        /// <param name="clear">
        /// true: clear certificate source and certificate path
        /// false: resotre certificate source and certificate path
        /// </param>
        private void ClearOrResotreCertificateSourceAndPath(bool clear)
        {
            if (clear)
            {
                // Clearing also disables both password options and sets the source to None, which
                // through the CertificateSource setter empties CertificateDisplayed.
                IsEnableLocalOrNetwork = false;
                IsEnableWinCertStore = false;
                IsEnableCertDisplayed = false;
                IsEnablbSelectCertButton = false;

                IsEnableSetAndSavePassword = false;
                IsEnablePromptPassword = false;
                CertificateDisplayed = string.Empty;
                Password = string.Empty;
                this.CertificateSource = CertificateSources.None;
            }
            else
            {
                IsEnableLocalOrNetwork = true;
                IsEnableWinCertStore = true;
                IsEnableCertDisplayed = true;
                IsEnablbSelectCertButton = true;

                IsEnableCertDisplayed = true;
                IsEnableSetAndSavePassword = true;
                IsEnablePromptPassword = true;
                // Returning to set-and-save starts with a saved password. GetSettings(true) then
                // reloads the source, certificate identity, display text and password from the
                // user registry values.
                if (this.CertificateLocationOption == CertificateLocationOptions.SetAndSaveTheLocation)
                {
                    CertificatePasswordOption = CertificatePasswordOptions.SetAndSaveThePassword;
                }
                GetSettings(true);
            }
        }

        /// <summary>
        /// display warning message and back to root
        /// </summary>
        public void DoWhenLockedByAdminAndLocationValueInvalid()
        {
            var message = string.Empty;
            // Maps the warning recorded during loading to its resource text. None leaves the
            // message empty, so nothing is shown and the pane stays open.
            switch (ContactAdminWarningType)
            {
                case ContactAdminWarningTypes.InvalidMsiSpfLock:
                    {
                        message = Properties.Resources.WARNING_INVALID_MSI_SPF_LOCK;
                        break;
                    }

                case ContactAdminWarningTypes.InvalidMsiSpfLocationOption:
                    {
                        message = Properties.Resources.WARNING_INVALID_MSI_SPF_LOCATION_OPTION;
                        break;
                    }

                case ContactAdminWarningTypes.InvalidMsiSpfLocation:
                    {
                        message = Properties.Resources.WARNING_INVALID_MSI_SPF_LOCATION;
                        break;
                    }

                case ContactAdminWarningTypes.InvalidMsiCertValue:
                    {
                        message = Properties.Resources.WARNING_INVALIDATE_ADMIN_CERTIFICATE;
                        break;
                    }

                case ContactAdminWarningTypes.InvalidMsiSpfLocationCertificate:
                    {
                        message = Properties.Resources.WARNING_INVALID_MSI_SPF_LOCATION_CERTIFICATE;
                        break;
                    }

                case ContactAdminWarningTypes.None:
                    {
                        break;
                    }
            }

            if (message != string.Empty)
            {
                this.ShowWarningMessage(message);
                this.BackToRoot();
            }
        }

        /// <summary>
        /// Disable all control.
        /// </summary>
        private void DisableAllControls()
        {
            // Locks the location, source, certificate, password, reason and signing-location
            // controls. It runs when the admin lock is on or the admin certificate is invalid.
            IsEnableSetAndSaveLocation = false;
            IsEnablePromptLocation = false;

            IsEnableLocalOrNetwork = false;
            IsEnableWinCertStore = false;

            IsEnablbSelectCertButton = false;
            IsEnableCertDisplayed = false;

            IsEnableSetAndSavePassword = false;
            IsEnablePromptPassword = false;

            IsEnableReasonForSignature = false;
            IsEnableLocationWhereSigned = false;
        }

        /** Some methods to process and validate SPF settings received from MSI thru Registry **/
        private bool CheckInvaluidMsiPropertyValues(out string SPF, out string setAndSaveLocation, out string spfLocation)
        {
            // The out parameters are assigned first, so they are set even when an early check
            // fails. The checks run in order (lock, location option, location), and the first bad
            // value decides the warning: a lock value of "yes" gives InvalidMsiSpfLock before the
            // other values are read.
            SPF = string.Empty;
            setAndSaveLocation = string.Empty;
            spfLocation = string.Empty;

            SPF = PickerRegeditOperationForWPF.GetAdminConversionSettingRegistryStringValue(WzAdminPolicyKey, WzAdminSPFLockKey);
            if (SPF != "1" && SPF != "0")
            {
                ContactAdminWarningType = ContactAdminWarningTypes.InvalidMsiSpfLock;
                return false;
            }

            setAndSaveLocation = PickerRegeditOperationForWPF.GetAdminConversionSettingRegistryStringValue(WzAdminPolicyKey, WzAdminlocationOptKey);
            if (setAndSaveLocation != "S" && setAndSaveLocation != "s" &&
                setAndSaveLocation != "P" && setAndSaveLocation != "p" &&
                setAndSaveLocation != string.Empty)
            {
                ContactAdminWarningType = ContactAdminWarningTypes.InvalidMsiSpfLocationOption;
                return false;
            }

            spfLocation = PickerRegeditOperationForWPF.GetAdminConversionSettingRegistryStringValue(WzAdminPolicyKey, WzAdminLocationKey);
            // An empty location passes. Otherwise only the prefix is checked here; the rest of the
            // value is checked later by CheckInvalidMsiCertificateValue or GetAdminSettings.
            if (spfLocation != string.Empty && !spfLocation.StartsWith("L:") && !spfLocation.StartsWith("l:") && 
                !spfLocation.StartsWith("W:") && !spfLocation.StartsWith("w:"))
            {
                ContactAdminWarningType = ContactAdminWarningTypes.InvalidMsiSpfLocation;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Check the value of admin setting SPF_CERTIFICATE_PATH.
        /// </summary> 
        /// <param name="spfLocation">
        /// The initial value of admin setting SPF_CERTIFICATE_PATH.
        /// </param>
        /// <param name="setAndSaveLocation">
        /// The initial value of admin setting SPF_LOCATION_OPTION.
        /// </param>
        /// <returns>
        /// true   -- valid admin setting SPF_CERTIFICATE_PATH value.
        /// false  -- invalid admin setting SPF_CERTIFICATE_PATH value.
        /// </returns> 
        private bool CheckInvalidMsiCertificateValue(string spfLocation, string setAndSaveLocation)
        {
            // Applies and checks the admin certificate location. True means the value is usable or
            // deliberately empty; false sets InvalidMsiCertValue and clears the display.
            if (spfLocation.StartsWith("L:") || spfLocation.StartsWith("l:"))
            {
                CertificateSource = CertificateSources.LocalOrNetWorkDrive;

                // An empty L: value, bare or with empty quotes, means the user picks the file each
                // time under prompt, so nothing is checked. Under set-and-save it falls through
                // and fails, because Substring(2) leaves at most two characters and the quote test
                // needs more.
                if (spfLocation == "L:" || spfLocation == "l:" || spfLocation == "L:\"\"" || spfLocation == "l:\"\"")
                {
                    if (setAndSaveLocation == "P" || setAndSaveLocation == "p")
                    {
                        this.CertificateDisplayed = string.Empty;
                        _certficateUsed = CertificateDisplayed;
                        return true; // prompt
                    }

                }
                bool hasDoubleQuotes = true;

                spfLocation = spfLocation.Substring(2, spfLocation.Length - 2);

                if (spfLocation.Length > 2 && spfLocation[0] == '"' && spfLocation[spfLocation.Length - 1] == '"')
                {
                    spfLocation = spfLocation.Trim(new char[] { '"' });
                }
                else
                {
                    hasDoubleQuotes = false;
                }

                CertificateDisplayed = spfLocation;

                // Same rule as in GetAdminSettings: an existing .pfx, given as a UNC path or one
                // containing ":\", that was quoted in the policy value.
                if (!(File.Exists(spfLocation) &&
                    (System.IO.Path.GetExtension(spfLocation).ToLower() == ".pfx") &&
                    (spfLocation.StartsWith("\\\\") ||
                    spfLocation.Contains(":\\"))) || !hasDoubleQuotes)
                {
                    // invalid value, 
                    CertificateDisplayed = string.Empty;
                    ContactAdminWarningType = ContactAdminWarningTypes.InvalidMsiCertValue;
                    return false;
                }
                _certStoreName = string.Empty;
                _certficateUsed = CertificateDisplayed;
                _certIssuer = string.Empty;
                _certSerialNumber = string.Empty;

                // A valid admin file certificate locks the source choice.
                IsEnableLocalOrNetwork = false;
                IsEnableWinCertStore = false;
            }
            else if (spfLocation.StartsWith("W:") || spfLocation.StartsWith("w:"))
            {
                CertificateSource = CertificateSources.WindowsCertificateStore;

                // An empty W: value under prompt clears the store identity and needs no check.
                if (spfLocation == "W:" || spfLocation == "w:" || spfLocation == "W:\"\"" || spfLocation == "w:\"\"")
                {
                    if (setAndSaveLocation == "P" || setAndSaveLocation == "p")
                    {
                        this.CertificateDisplayed = string.Empty;
                        _certStoreName = string.Empty;
                        _certIssuer = string.Empty;
                        _certSerialNumber = string.Empty;
                        return true; // prompt
                    }
                }
                _cloudItemData = string.Empty;
                spfLocation = spfLocation.Substring(2, spfLocation.Length - 2);
                CertificateDisplayed = spfLocation;

                // Parsed as in GetAdminSettings: for "My":"CN=Test" the store is My and the issuer
                // CN=Test, and the serial is blanked so any certificate from that issuer matches.
                int middlePos = spfLocation.IndexOf("\":\"");
                if (middlePos != -1 && spfLocation[0] == '"' && spfLocation[spfLocation.Length - 1] == '"')
                {
                    int ignoreStringLength = 3;

                    _certStoreName = spfLocation.Substring(1, middlePos - 1);
                    _certIssuer = spfLocation.Substring(middlePos + ignoreStringLength, spfLocation.Length - middlePos - ignoreStringLength - 1);
                    _certSerialNumber = string.Empty;
                }

                if (!this.CheckWinStoreCertificateExists())
                {
                    // not valid
                    CertificateDisplayed = string.Empty;
                    ContactAdminWarningType = ContactAdminWarningTypes.InvalidMsiCertValue;
                    return false;
                }
            }
            else if (spfLocation == string.Empty)
            {
                // With no admin location, the user may choose the source and certificate freely.
                IsEnableLocalOrNetwork = true;
                IsEnableWinCertStore = true;
                IsEnableCertDisplayed = true;
                IsEnablbSelectCertButton = true;
            }

            return true;
        }
    #endregion
    }
}
