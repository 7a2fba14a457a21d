internal partial class WpfNotificationManagerV225 : CloudStoragePicker.V225.WPFUI.IWpfNotificationManager, System.IDisposable {
    private unsafe HWND__* _parent;
    private int _numberOfSMProvider;
    private int _numberOfIMProvider;
    /// <summary>
    /// Holds pointer values as long. Only indexes below the matching count are ever read, so the
    /// count and the list are cleared together.
    /// </summary>
    private readonly System.Collections.Generic.List<long> _SMProviders;
    private readonly System.Collections.Generic.List<long> _IMProviders;
    /// <summary>
    /// Set by CatchSocialMediaProviders or CatchIMProviders. Selects the list used for enumeration
    /// and lookup, and the type sent by ShareSucess.
    /// </summary>
    private EldaRex.NotificationProviderType _catchNotificationType;
    private int _selectedIndex;
    private int _savedSelectedIndex;
    private bool _needshareurl;
    private bool _skipSmartShare;
    private string _singlefiletempfolder;
    private string _singlefilefullpath;
    private string _filename;
    private string _uri;
    private string _message;
    private unsafe HINSTANCE__* _hinstAddrBook;
    private unsafe void* _wzAddrBook;
    private bool NeedSmartShare() {
        // When _skipSmartShare is set, the result is false without consulting IsSupportSmartShare.
        return !_skipSmartShare && IsSupportSmartShare();
    }
    public unsafe WpfNotificationManagerV225(HWND__* parent, EldaRex.IWzNotificationSvcProvider** pisp, uint pNum) {
        _parent = parent;
        _numberOfSMProvider = 0;
        _numberOfIMProvider = 0;
        _SMProviders = new System.Collections.Generic.List<long>();
        _IMProviders = new System.Collections.Generic.List<long>();
        _skipSmartShare = false;
        _hinstAddrBook = null;
        _wzAddrBook = null;
        _getIMContactsList = null;
        _iMIsAuthorizedApi = null;
        _iMIsAccountValidApi = null;
        _iMLoginApi = null;
        // pNum is cast to int and pisp wrapped in an IntPtr. Every API field is nulled above, so
        // SetProviders starts from an empty state.
        SetProviders(new System.IntPtr(pisp), (int)pNum);
    }
    private unsafe void ReleaseProviders() {
        // The pointers are dropped without any call on them. Counts of zero make IsEnable false
        // and make GetSelectedproviderFromList return null.
        _SMProviders.Clear();
        _IMProviders.Clear();
        _numberOfSMProvider = 0;
        _numberOfIMProvider = 0;
        _getIMContactsList = null;
        _iMIsAuthorizedApi = null;
        _iMIsAccountValidApi = null;
        _iMLoginApi = null;
    }
    public virtual bool IsEnable() {
        // At least one provider of either kind makes sharing available.
        return _numberOfSMProvider > 0 || _numberOfIMProvider > 0;
    }
    public virtual bool CatchSocialMediaProviders() {
        // The returned flag tells whether this kind has providers. The cursor is not reset here;
        // call EnumProvidersReset before walking.
        _catchNotificationType = EldaRex.NotificationProviderType.SocialMedia;
        return _numberOfSMProvider > 0;
    }
    public virtual bool CatchIMProviders() {
        _catchNotificationType = EldaRex.NotificationProviderType.IM;
        return _numberOfIMProvider > 0;
    }
    public virtual bool EnumProvidersReset() {
        _selectedIndex = -1;
        _savedSelectedIndex = -1;
        return true;
    }
    /// <summary>
    /// Pre-increments from -1, so the first true result selects index 0. The method returns false,
    /// without moving the index, when neither type is selected.
    /// </summary>
    public virtual bool EnumProvider() {
        if (_catchNotificationType == EldaRex.NotificationProviderType.SocialMedia) {
            _selectedIndex++;
            return _selectedIndex < _numberOfSMProvider;
        }
        if (_catchNotificationType == EldaRex.NotificationProviderType.IM) {
            _selectedIndex++;
            return _selectedIndex < _numberOfIMProvider;
        }
        return false;
    }
    public virtual unsafe void SetupShareErrorInfo() {
        // Null when EnumProvider has not yet returned true or has run past the end.
        EldaRex.IWzNotificationSvcProvider* provider = GetSelectedproviderFromList(_selectedIndex);
        // Sends WM_COMMAND (273) to the parent with command id 9962 and the provider pointer, or
        // 0, as lParam.
        Module1.SendMessage(_parent, 273u, 9962ul, (long)provider);
    }
    public virtual unsafe void ShareSucess() {
        // wParam packs the provider type, truncated to 16 bits, above command id 9963 in the low
        // word.
        Module1.SendMessage(_parent, 273u, ((ulong)(ushort)_catchNotificationType << 16) | 9963ul, 0L);
    }
    public virtual string GetTempFolderPath() {
        return _singlefiletempfolder;
    }
    public virtual unsafe void SetWzAddrBook(System.IntPtr wzAddrBook) {
        // Later calls are ignored once a non-null pointer is stored.
        if (_wzAddrBook == null) {
            _wzAddrBook = wzAddrBook.ToPointer();
        }
    }
    private unsafe EldaRex.IWzNotificationSvcProvider* GetSelectedproviderFromList(int index) {
        EldaRex.NotificationProviderType type = _catchNotificationType;
        if (type == EldaRex.NotificationProviderType.SocialMedia && index > -1 && index < _numberOfSMProvider) {
            return (EldaRex.IWzNotificationSvcProvider*)_SMProviders[index];
        }
        if (type == EldaRex.NotificationProviderType.IM && index > -1 && index < _numberOfIMProvider) {
            return (EldaRex.IWzNotificationSvcProvider*)_IMProviders[index];
        }
        return null;
    }
    protected virtual void Dispose(bool disposing) {
        // Only managed state is cleared, and only when disposing is true.
        if (disposing) {
            ReleaseProviders();
        }
    }
    public void Dispose() {
        Dispose(true);
        System.GC.SuppressFinalize(this);
    }
}
