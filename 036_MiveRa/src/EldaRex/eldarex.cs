using System;
using System.Collections.Generic;
#pragma warning disable 0618 // warning CS0618: 'CloudStoragePicker.V240.WPFUI.IWpfNotificationManager.ShareSucess()' is obsolete: 'Please set the V250.WPFUI.IWpfNotificationManager.UnknownTraffic to Enum.MessageType.ShareSucess. Support was removed in version V240.'
#pragma warning disable 0672 // warning CS0672: Member 'CloudStoragePicker.V240.WPFUI.WpfNotificationManagerV240.ShareSucess()' overrides obsolete member 'CloudStoragePicker.V240.WPFUI.IWpfNotificationManager.ShareSucess()'. Add the Obsolete attribute to 'CloudStoragePicker.V240.WPFUI.WpfNotificationManagerV240.ShareSucess()'
namespace EldaRex
{
    /// <summary>
    /// This enum is used to track which type provider get from the provider chooser
    /// </summary>
    internal enum NotificationProviderType
    {
        /// <summary>
        /// IM_PROVIDER starts at 1, so the default value 0 of a NotificationProviderType field is
        /// not a member; the switches in the manager classes send 0 to their default branch.
        /// </summary>
        IM_PROVIDER = 1,
        SM_PROVIDER,
        IM = IM_PROVIDER, TYPE_IM = IM_PROVIDER,
        SocialMedia = SM_PROVIDER, TYPE_SOCIALMEDIASERVICE = SM_PROVIDER
    } 

#if DUPLICATE_NOTIFICATION_MANAGERS // the x86 copies of the V220-V250 managers; 037's are built (README)
    internal partial class WpfNotificationManagerV220 : CloudStoragePicker.V220.WPFUI.IWpfNotificationManager, IDisposable
    {
        #region Members
        /// <summary>
        /// Parent hwnd from Win32 UI
        /// </summary>
        unsafe private HWND__* _parent;
        /// <summary>
        /// Number of SocialMedia Notification provider
        /// </summary>
        private int _numberOfSMProvider;
        /// <summary>
        /// Number of IM Notification provider
        /// </summary>
        private int _numberOfIMProvider;
        /// <summary>
        /// A list of SM providers
        /// </summary>
        readonly private List<int> _SMProviders;
        /// <summary>
        /// A list of IM providers
        /// </summary>
        readonly private List<int> _IMProviders;
        /// <summary>
        ///  Notification provider type
        /// </summary>
        private NotificationProviderType _catchNotificationType;
        
        /// <summary>
        /// Selected Index in the list of the selected provider
        /// </summary>
        int _selectedIndex;

        /// <summary>
        /// Saved Frequent provider Index 
        /// </summary>
        int _savedSelectedIndex;
        /// <summary>
        /// Need shareurl
        /// </summary>
        private bool _needshareurl;
        /// <summary>
        /// If the Skip Smart Share button is clicked
        /// </summary>
        private bool _skipSmartShare;
        /// <summary>
        /// Temp Folder for One File Manipulation, for example IM One File Manipulation
        /// </summary>
        private string _singlefiletempfolder;
        /// <summary>
        /// FUll path for the shared file
        /// </summary>
        private string _singlefilefullpath;
        /// <summary>
        /// File name for the shared file
        /// </summary>
        private string _filename;
        /// <summary>
        /// PDF Store Url
        /// </summary>
        private string _uri;
        /// <summary>
        /// Message Text
        /// </summary>
        private string _message;
        /// <summary>
        /// Module handle of the address book
        /// </summary>
        unsafe private HINSTANCE__* _hinstAddrBook;
        /// <summary>
        /// Address book object
        /// </summary>
        unsafe private void* _wzAddrBook;
        #endregion


        /// <summary>
        /// Private function to check whether the smartshare is supported
        /// </summary>
        /// <returns>true if pdfstoreurl needed</returns>
        private bool NeedSmartShare()
        {
            // The skip flag is checked first, so IsSupportSmartShare is not called once the user
            // has skipped smart share.
            return !_skipSmartShare && IsSupportSmartShare() ;
        }

        #region methods
        /// <summary>
        /// Constructor for initialization
        /// </summary>
        /// <param name="parent"> Parent window's handle</param>
        /// <param name="pisp"> IM provider address</param>
        /// <param name="pNum">Number of IM providers</param>
        unsafe
        public WpfNotificationManagerV220(HWND__* parent, IWzNotificationSvcProvider** pisp, uint pNum)
        {
            _parent = parent;
            _numberOfSMProvider = 0;
			_numberOfIMProvider = 0;
			_SMProviders = new List<int>();
			_IMProviders = new List<int>();

            _skipSmartShare = false;

            //init AddressBook Delegate
            _hinstAddrBook = null;
            // A zero address book pointer is what lets SetWzAddrBook accept its first value.
            _wzAddrBook = (void*)0;
            
            _getIMContactsList = null;
            _iMIsAuthorizedApi = null;
            _iMIsAccountValidApi = null;
            _iMLoginApi = null;

            // Providers are loaded last, after the lists exist and the IM callbacks are cleared.
            // SetProviders can then fill the lists and counts from a clean state. pNum is cast to
            // int, so a count above int.MaxValue would turn negative.
            SetProviders((IntPtr)pisp, (int)pNum);

		}

        /// <summary>
        /// Remove and Delete SM providers and IM providers
        /// </summary>
        unsafe private void CleanProvider()
        {
            // The counts are zeroed with the lists because every range check reads the counts, not
            // List.Count. A count left non-zero after Clear would index an empty list.
            _SMProviders.Clear();
            _IMProviders.Clear();
            _numberOfSMProvider = 0;
            _numberOfIMProvider = 0;
            _getIMContactsList = null;
            _iMIsAuthorizedApi = null;
            _iMIsAccountValidApi = null;
            _iMLoginApi = null;

        }
        #endregion

        /// <summary>
        /// Check whether any notification provider is available
        /// </summary>
        /// <returns>true if there is at least one SM or IM provider</returns>
        public virtual bool IsEnable()
        {
            // True when either set has at least one provider, whichever set is currently selected.
            return _numberOfSMProvider > 0 || _numberOfIMProvider > 0;
        }

        /// <summary>
        /// Select SM provider set
        /// </summary>
        public virtual bool CatchSocialMediaProviders()
        {
            // Selecting a set does not reset _selectedIndex. Call EnumProvidersReset before
            // enumerating the new set.
            this._catchNotificationType = NotificationProviderType.SM_PROVIDER;
            // Returns false when the chosen set is empty, but the type is switched anyway.
            return _numberOfSMProvider > 0;
        }
       
        /// <summary>
        /// select IM provider set
        /// </summary>
        public virtual bool CatchIMProviders()
        {
            this._catchNotificationType = NotificationProviderType.IM_PROVIDER;
            return _numberOfIMProvider > 0;
        }

    
        /// <summary>
        /// Reset selected index to the start
        /// </summary>
        /// <returns>Informing the contral can enum</returns>
        public virtual bool EnumProvidersReset()
        {
            // Both indexes go to -1 so that the first EnumProvider call lands on 0. This must be
            // called after a Catch method and before enumerating, or the index carries over from
            // the previous set.
            this._selectedIndex = -1;
            this._savedSelectedIndex = -1;
            return true;
        }

        /// <summary>
        /// Move to the next provider of the selected provider set
        /// </summary>
        /// <returns>if there is an aveliable provider item</returns>
        public virtual bool EnumProvider()
        {
            switch (this._catchNotificationType)
            {
                case NotificationProviderType.SM_PROVIDER:
                    // After EnumProvidersReset the index is -1, so the first call selects 0. With
                    // 3 providers the calls return true, true, true, then false at index 3.
                    this._selectedIndex = this._selectedIndex + 1;
                    return this._selectedIndex < this._numberOfSMProvider;
                case NotificationProviderType.IM_PROVIDER:
                    this._selectedIndex = this._selectedIndex + 1;
                    return this._selectedIndex < this._numberOfIMProvider;
                default:
                    // Before CatchSocialMediaProviders or CatchIMProviders is called, the type is
                    // 0. This branch then reports no provider and leaves the index unchanged.
                    return false;
            }
        }
        unsafe public virtual void SetupShareErrorInfo()
        {
            // Uses whatever _selectedIndex the last EnumProvider call left. After the enumeration
            // has run past the end, this sends a null provider.
            IWzNotificationSvcProvider* pNotificationProvider=GetSelectedproviderFromList(this._selectedIndex);
            // 273 is WM_COMMAND. SendMessageW is synchronous, so the parent handles the error
            // before this returns. lParam carries the selected provider pointer as an int, or 0
            // when GetSelectedproviderFromList found nothing in range.
            Module1.SendMessageW(_parent, 273u, 9962u, (int)pNotificationProvider);
        }
        unsafe public virtual void ShareSucess()
            {
                // The wParam puts the provider type in the high word and 9963 in the low word.
                // IM_PROVIDER (1) gives 65536 + 9963 = 75499, and SM_PROVIDER (2) gives 131072 +
                // 9963 = 141035. lParam is always 0 here.
                Module1.SendMessageW(_parent, 273u, (uint)((ushort)((int)this._catchNotificationType) << 16 | 9963u), 0);
            }
        public virtual string  GetTempFolderPath()
            {    
                return this._singlefiletempfolder;
            }
        unsafe public virtual void SetWzAddrBook(IntPtr wzAddrBook)
        {
            // Only the first address book pointer is kept. Later calls are ignored while the
            // stored pointer is non-zero.
            if (_wzAddrBook == (void*)0)
            {
                _wzAddrBook = wzAddrBook.ToPointer();
            }
        }
        #region Private_Functions
        /// <summary>
        /// Select the selected provider from a provider list
        /// </summary>
        /// <param name="index">index for selecting the selected provider</param>
        /// <returns>The selected provider</returns>
        unsafe private IWzNotificationSvcProvider* GetSelectedproviderFromList(int index)
        {
            switch (_catchNotificationType)
            {
                case NotificationProviderType.SM_PROVIDER:
                    // The index must be in 0..count-1. -1 (the value after EnumProvidersReset) and
                    // any index past the end give null instead of an out-of-range access.
                    if (index > -1 && index < _numberOfSMProvider)
                    {
                        // The list keeps provider pointers as int. This works only because the
                        // process is 32-bit, where a pointer fits in 32 bits.
                        return (IWzNotificationSvcProvider*)(_SMProviders[index]);
                    }
                    return null;
                case NotificationProviderType.IM_PROVIDER:
                    if (index > -1 && index < _numberOfIMProvider)
                    {
                        return (IWzNotificationSvcProvider*)(_IMProviders[index]);
                    }
                    return null;
                default:
                    return null;
            }
        }
        #endregion

        #region Dispose
        virtual protected void Dispose(bool disposing)
        {
            // Providers are cleared only on an explicit Dispose. The finalizer path (false)
            // touches no managed lists.
            if (disposing)
            {
                CleanProvider();
            }
        }     

        public void Dispose()
        {
            // SuppressFinalize follows the cleanup, so a failing CleanProvider still leaves the
            // object eligible for finalization.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion Dispose
    }
    internal partial class WpfNotificationManagerV225 : CloudStoragePicker.V225.WPFUI.IWpfNotificationManager, IDisposable
    {
        #region Members
        /// <summary>
        /// Parent hwnd from Win32 UI
        /// </summary>
        unsafe private HWND__* _parent;
        /// <summary>
        /// Number of SocialMedia Notification provider
        /// </summary>
        private int _numberOfSMProvider;
        /// <summary>
        /// Number of IM Notification provider
        /// </summary>
        private int _numberOfIMProvider;
        /// <summary>
        /// A list of SM providers
        /// </summary>
        readonly private List<int> _SMProviders;
        /// <summary>
        /// A list of IM providers
        /// </summary>
        readonly private List<int> _IMProviders;
        /// <summary>
        ///  Notification provider type
        /// </summary>
        private NotificationProviderType _catchNotificationType;
        
        /// <summary>
        /// Selected Index in the list of the selected provider
        /// </summary>
        int _selectedIndex;

        /// <summary>
        /// Saved Frequent provider Index 
        /// </summary>
        int _savedSelectedIndex;
        /// <summary>
        /// Need shareurl
        /// </summary>
        private bool _needshareurl;
        /// <summary>
        /// If the Skip Smart Share button is clicked
        /// </summary>
        private bool _skipSmartShare;
        /// <summary>
        /// Temp Folder for One File Manipulation, for example IM One File Manipulation
        /// </summary>
        private string _singlefiletempfolder;
        /// <summary>
        /// FUll path for the shared file
        /// </summary>
        private string _singlefilefullpath;
        /// <summary>
        /// File name for the shared file
        /// </summary>
        private string _filename;
        /// <summary>
        /// PDF Store Url
        /// </summary>
        private string _uri;
        /// <summary>
        /// Message Text
        /// </summary>
        private string _message;
        /// <summary>
        /// Module handle of the address book
        /// </summary>
        unsafe private HINSTANCE__* _hinstAddrBook;
        /// <summary>
        /// Address book object
        /// </summary>
        unsafe private void* _wzAddrBook;
        #endregion


        /// <summary>
        /// Private function to check whether the smartshare is supported
        /// </summary>
        /// <returns>true if pdfstoreurl needed</returns>
        private bool NeedSmartShare()
        {
            // A skipped smart share short-circuits before IsSupportSmartShare.
            return !_skipSmartShare && IsSupportSmartShare() ;
        }

        #region methods
        /// <summary>
        /// Constructor for initialization
        /// </summary>
        /// <param name="parent"> Parent window's handle</param>
        /// <param name="pisp"> IM provider address</param>
        /// <param name="pNum">Number of IM providers</param>
        unsafe
        public WpfNotificationManagerV225(HWND__* parent, IWzNotificationSvcProvider** pisp, uint pNum)
        {
            _parent = parent;
            _numberOfSMProvider = 0;
			_numberOfIMProvider = 0;
			_SMProviders = new List<int>();
			_IMProviders = new List<int>();

            _skipSmartShare = false;

            //init AddressBook Delegate
            _hinstAddrBook = null;
            _wzAddrBook = (void*)0;
            
            _getIMContactsList = null;
            _iMIsAuthorizedApi = null;
            _iMIsAccountValidApi = null;
            _iMLoginApi = null;

            // Loaded after fields and callbacks are initialised. The uint count is narrowed to
            // int.
            SetProviders((IntPtr)pisp, (int)pNum);
		}

        /// <summary>
        /// Remove and Delete SM providers and IM providers
        /// </summary>
        unsafe private void CleanProvider()
        {
            // The counts are zeroed along with the lists because the range checks rely on the
            // counts.
            _SMProviders.Clear();
            _IMProviders.Clear();
            _numberOfSMProvider = 0;
            _numberOfIMProvider = 0;
            _getIMContactsList = null;
            _iMIsAuthorizedApi = null;
            _iMIsAccountValidApi = null;
            _iMLoginApi = null;

        }
        #endregion

        /// <summary>
        /// Check whether any notification provider is available
        /// </summary>
        /// <returns>true if there is at least one SM or IM provider</returns>
        public virtual bool IsEnable()
        {
            return _numberOfSMProvider > 0 || _numberOfIMProvider > 0;
        }

        /// <summary>
        /// Select SM provider set
        /// </summary>
        public virtual bool CatchSocialMediaProviders()
        {
            this._catchNotificationType = NotificationProviderType.SM_PROVIDER;
            return _numberOfSMProvider > 0;
        }
       
        /// <summary>
        /// select IM provider set
        /// </summary>
        public virtual bool CatchIMProviders()
        {
            this._catchNotificationType = NotificationProviderType.IM_PROVIDER;
            return _numberOfIMProvider > 0;
        }

    
        /// <summary>
        /// Reset selected index to the start
        /// </summary>
        /// <returns>Informing the contral can enum</returns>
        public virtual bool EnumProvidersReset()
        {
            // Must run after choosing a set, because the Catch methods keep the old index.
            this._selectedIndex = -1;
            this._savedSelectedIndex = -1;
            return true;
        }

        /// <summary>
        /// Move to the next provider of the selected provider set
        /// </summary>
        /// <returns>if there is an aveliable provider item</returns>
        public virtual bool EnumProvider()
        {
            switch (this._catchNotificationType)
            {
                case NotificationProviderType.SM_PROVIDER:
                    // Starting from -1 after a reset, the first call selects index 0. The call
                    // returns false once the index reaches the count.
                    this._selectedIndex = this._selectedIndex + 1;
                    return this._selectedIndex < this._numberOfSMProvider;
                case NotificationProviderType.IM_PROVIDER:
                    this._selectedIndex = this._selectedIndex + 1;
                    return this._selectedIndex < this._numberOfIMProvider;
                default:
                    // Type 0, before any Catch call, yields false without advancing.
                    return false;
            }
        }

       
        unsafe public virtual void SetupShareErrorInfo()
        {
            IWzNotificationSvcProvider* pNotificationProvider=GetSelectedproviderFromList(this._selectedIndex);
            // 273 is WM_COMMAND. The provider pointer for the current index goes in lParam, or 0
            // when the index is out of range for the selected set.
            Module1.SendMessageW(_parent, 273u, 9962u, (int)pNotificationProvider);
        }
      
        unsafe public virtual void ShareSucess()
            {
                // The high word is the provider type and the low word is 9963. IM gives 75499 and
                // SM gives 141035.
                Module1.SendMessageW(_parent, 273u, (uint)((ushort)((int)this._catchNotificationType) << 16 | 9963u), 0);
            }
        public virtual string  GetTempFolderPath()
            {    
                return this._singlefiletempfolder;
            }
        
        unsafe public virtual void SetWzAddrBook(IntPtr wzAddrBook)
        {
            // Keeps the first address book pointer only.
            if (_wzAddrBook == (void*)0)
            {
                _wzAddrBook = wzAddrBook.ToPointer();
            }
        }

        #region Private_Functions
        /// <summary>
        /// Select the selected provider from a provider list
        /// </summary>
        /// <param name="index">index for selecting the selected provider</param>
        /// <returns>The selected provider</returns>
        unsafe private IWzNotificationSvcProvider* GetSelectedproviderFromList(int index)
        {
            switch (_catchNotificationType)
            {
                case NotificationProviderType.SM_PROVIDER:
                    // Accepts 0..count-1 only, so the reset value -1 and past-the-end indexes
                    // return null.
                    if (index > -1 && index < _numberOfSMProvider)
                    {
                        // Pointers are stored as int, which holds only in a 32-bit process.
                        return (IWzNotificationSvcProvider*)(_SMProviders[index]);
                    }
                    return null;
                case NotificationProviderType.IM_PROVIDER:
                    if (index > -1 && index < _numberOfIMProvider)
                    {
                        return (IWzNotificationSvcProvider*)(_IMProviders[index]);
                    }
                    return null;
                default:
                    return null;
            }
        }
        #endregion

        #region Dispose
        virtual protected void Dispose(bool disposing)
        {
            if (disposing)
            {
                CleanProvider();
            }
        }     

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion Dispose
    }
    internal partial class WpfNotificationManagerV230 : CloudStoragePicker.V230.WPFUI.IWpfNotificationManager, IDisposable
    {
        #region Members
        /// <summary>
        /// Parent hwnd from Win32 UI
        /// </summary>
        unsafe private HWND__* _parent;
        /// <summary>
        /// Number of SocialMedia Notification provider
        /// </summary>
        private int _numberOfSMProvider;
        /// <summary>
        /// Number of IM Notification provider
        /// </summary>
        private int _numberOfIMProvider;
        /// <summary>
        /// A list of SM providers
        /// </summary>
        readonly private List<int> _SMProviders;
        /// <summary>
        /// A list of IM providers
        /// </summary>
        readonly private List<int> _IMProviders;
        /// <summary>
        ///  Notification provider type
        /// </summary>
        private NotificationProviderType _catchNotificationType;
        
        /// <summary>
        /// Selected Index in the list of the selected provider
        /// </summary>
        int _selectedIndex;

        /// <summary>
        /// Saved Frequent provider Index 
        /// </summary>
        int _savedSelectedIndex;
        /// <summary>
        /// Need shareurl
        /// </summary>
        private bool _needshareurl;
        /// <summary>
        /// If the Skip Smart Share button is clicked
        /// </summary>
        private bool _skipSmartShare;
        /// <summary>
        /// Temp Folder for One File Manipulation, for example IM One File Manipulation
        /// </summary>
        private string _singlefiletempfolder;
        /// <summary>
        /// FUll path for the shared file
        /// </summary>
        private string _singlefilefullpath;
        /// <summary>
        /// File name for the shared file
        /// </summary>
        private string _filename;
        /// <summary>
        /// PDF Store Url
        /// </summary>
        private string _uri;
        /// <summary>
        /// Message Text
        /// </summary>
        private string _message;
        /// <summary>
        /// Module handle of the address book
        /// </summary>
        unsafe private HINSTANCE__* _hinstAddrBook;
        /// <summary>
        /// Address book object
        /// </summary>
        unsafe private void* _wzAddrBook;
        #endregion


        /// <summary>
        /// Private function to check whether the smartshare is supported
        /// </summary>
        /// <returns>true if pdfstoreurl needed</returns>
        private bool NeedSmartShare()
        {
            return !_skipSmartShare && IsSupportSmartShare() ;
        }

        #region methods
        /// <summary>
        /// Constructor for initialization
        /// </summary>
        /// <param name="parent"> Parent window's handle</param>
        /// <param name="pisp"> IM provider address</param>
        /// <param name="pNum">Number of IM providers</param>
        unsafe
        public WpfNotificationManagerV230(HWND__* parent, IWzNotificationSvcProvider** pisp, uint pNum)
        {
            _parent = parent;
            _numberOfSMProvider = 0;
			_numberOfIMProvider = 0;
			_SMProviders = new List<int>();
			_IMProviders = new List<int>();

            _skipSmartShare = false;

            //init AddressBook Delegate
            _hinstAddrBook = null;
            _wzAddrBook = (void*)0;
            
            _getIMContactsList = null;
            _iMIsAuthorizedApi = null;
            _iMIsAccountValidApi = null;
            _iMLoginApi = null;

            // SetProviders runs last so it sees cleared lists and callbacks. The count is cast
            // from uint to int.
            SetProviders((IntPtr)pisp, (int)pNum);
		}

        /// <summary>
        /// Remove and Delete SM providers and IM providers
        /// </summary>
        unsafe private void CleanProvider()
        {
            // Counts and lists are reset together, since lookups check the counts.
            _SMProviders.Clear();
            _IMProviders.Clear();
            _numberOfSMProvider = 0;
            _numberOfIMProvider = 0;
            _getIMContactsList = null;
            _iMIsAuthorizedApi = null;
            _iMIsAccountValidApi = null;
            _iMLoginApi = null;

        }
        #endregion

        /// <summary>
        /// Check whether any notification provider is available
        /// </summary>
        /// <returns>true if there is at least one SM or IM provider</returns>
        public virtual bool IsEnable()
        {
            return _numberOfSMProvider > 0 || _numberOfIMProvider > 0;
        }

        /// <summary>
        /// Select SM provider set
        /// </summary>
        public virtual bool CatchSocialMediaProviders()
        {
            this._catchNotificationType = NotificationProviderType.SM_PROVIDER;
            return _numberOfSMProvider > 0;
        }
       
        /// <summary>
        /// select IM provider set
        /// </summary>
        public virtual bool CatchIMProviders()
        {
            this._catchNotificationType = NotificationProviderType.IM_PROVIDER;
            return _numberOfIMProvider > 0;
        }

    
        /// <summary>
        /// Reset selected index to the start
        /// </summary>
        /// <returns>Informing the contral can enum</returns>
        public virtual bool EnumProvidersReset()
        {
            // Call this after a Catch method, since selecting a set leaves the index where it was.
            this._selectedIndex = -1;
            this._savedSelectedIndex = -1;
            return true;
        }

        /// <summary>
        /// Move to the next provider of the selected provider set
        /// </summary>
        /// <returns>if there is an aveliable provider item</returns>
        public virtual bool EnumProvider()
        {
            switch (this._catchNotificationType)
            {
                case NotificationProviderType.SM_PROVIDER:
                    // A reset leaves -1, so the first call selects 0. The call is false at index
                    // == count.
                    this._selectedIndex = this._selectedIndex + 1;
                    return this._selectedIndex < this._numberOfSMProvider;
                case NotificationProviderType.IM_PROVIDER:
                    this._selectedIndex = this._selectedIndex + 1;
                    return this._selectedIndex < this._numberOfIMProvider;
                default:
                    // Type 0 means no set has been chosen yet, so the call reports false.
                    return false;
            }
        }

       
        unsafe public virtual void SetupShareErrorInfo()
        {
            IWzNotificationSvcProvider* pNotificationProvider=GetSelectedproviderFromList(this._selectedIndex);
            // 273 is WM_COMMAND, sent synchronously to the parent. lParam is the current provider
            // pointer, or 0 if none is selected.
            Module1.SendMessageW(_parent, 273u, 9962u, (int)pNotificationProvider);
        }
      
        unsafe public virtual void ShareSucess()
            {
                // The provider type is shifted into the high word over command 9963, for example
                // IM gives 75499 and SM gives 141035.
                Module1.SendMessageW(_parent, 273u, (uint)((ushort)((int)this._catchNotificationType) << 16 | 9963u), 0);
            }
        public virtual string  GetTempFolderPath()
            {    
                return this._singlefiletempfolder;
            }
        
        unsafe public virtual void SetWzAddrBook(IntPtr wzAddrBook)
        {
            // Only the first non-zero address book pointer is stored.
            if (_wzAddrBook == (void*)0)
            {
                _wzAddrBook = wzAddrBook.ToPointer();
            }
        }

        #region Private_Functions
        /// <summary>
        /// Select the selected provider from a provider list
        /// </summary>
        /// <param name="index">index for selecting the selected provider</param>
        /// <returns>The selected provider</returns>
        unsafe private IWzNotificationSvcProvider* GetSelectedproviderFromList(int index)
        {
            switch (_catchNotificationType)
            {
                case NotificationProviderType.SM_PROVIDER:
                    // An index outside 0..count-1, including -1 after a reset, returns null.
                    if (index > -1 && index < _numberOfSMProvider)
                    {
                        // Truncating the pointer to int is sound only in a 32-bit process.
                        return (IWzNotificationSvcProvider*)(_SMProviders[index]);
                    }
                    return null;
                case NotificationProviderType.IM_PROVIDER:
                    if (index > -1 && index < _numberOfIMProvider)
                    {
                        return (IWzNotificationSvcProvider*)(_IMProviders[index]);
                    }
                    return null;
                default:
                    return null;
            }
        }
        #endregion

        #region Dispose
        virtual protected void Dispose(bool disposing)
        {
            if (disposing)
            {
                CleanProvider();
            }
        }     

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion Dispose
    }
    internal partial class WpfNotificationManagerV240 : CloudStoragePicker.V240.WPFUI.IWpfNotificationManager, IDisposable
    {
        #region Members
        /// <summary>
        /// Parent hwnd from Win32 UI
        /// </summary>
        unsafe private HWND__* _parent;
        /// <summary>
        /// Owner hwnd from Win32 UI
        /// </summary>
        unsafe private HWND__* _owner;
        /// <summary>
        /// Number of SocialMedia Notification provider
        /// </summary>
        private int _numberOfSMProvider;
        /// <summary>
        /// Number of IM Notification provider
        /// </summary>
        private int _numberOfIMProvider;
        /// <summary>
        /// A list of SM providers
        /// </summary>
        readonly private List<int> _SMProviders;
        /// <summary>
        /// A list of IM providers
        /// </summary>
        readonly private List<int> _IMProviders;
        /// <summary>
        ///  Notification provider type
        /// </summary>
        private NotificationProviderType _catchNotificationType;
        
        /// <summary>
        /// Selected Index in the list of the selected provider
        /// </summary>
        int _selectedIndex;

        /// <summary>
        /// Saved Frequent provider Index 
        /// </summary>
        int _savedSelectedIndex;
        /// <summary>
        /// Need shareurl
        /// </summary>
        private bool _needshareurl;
        /// <summary>
        /// If the Skip Smart Share button is clicked
        /// </summary>
        private bool _skipSmartShare;
        /// <summary>
        /// Temp Folder for One File Manipulation, for example IM One File Manipulation
        /// </summary>
        private string _singlefiletempfolder;
        /// <summary>
        /// FUll path for the shared file
        /// </summary>
        private string _singlefilefullpath;
        /// <summary>
        /// File name for the shared file
        /// </summary>
        private string _filename;
        /// <summary>
        /// PDF Store Url
        /// </summary>
        private string _uri;
        /// <summary>
        /// Message Text
        /// </summary>
        private string _message;
        /// <summary>
        /// Module handle of the address book
        /// </summary>
        unsafe private HINSTANCE__* _hinstAddrBook;
        /// <summary>
        /// Address book object
        /// </summary>
        unsafe private void* _wzAddrBook;
        #endregion


        /// <summary>
        /// Private function to check whether the smartshare is supported
        /// </summary>
        /// <returns>true if pdfstoreurl needed</returns>
        private bool NeedSmartShare()
        {
            return !_skipSmartShare && IsSupportSmartShare() ;
        }

        #region methods
        /// <summary>
        /// Constructor for initialization
        /// </summary>
        /// <param name="parent"> Parent window's handle</param>
        /// <param name="pisp"> IM provider address</param>
        /// <param name="pNum">Number of IM providers</param>
        unsafe
        public WpfNotificationManagerV240(HWND__* parent, IWzNotificationSvcProvider** pisp, uint pNum)
        {
            _parent = parent;
            // No owner until SetOwner is called.
            _owner = null;
            _numberOfSMProvider = 0;
			_numberOfIMProvider = 0;
			_SMProviders = new List<int>();
			_IMProviders = new List<int>();

            _skipSmartShare = false;

            //init AddressBook Delegate
            _hinstAddrBook = null;
            _wzAddrBook = (void*)0;
            
            _getIMContactsList = null;
            _iMIsAuthorizedApi = null;
            _iMIsAccountValidApi = null;
            _iMLoginApi = null;

            // Providers are loaded after every field is initialised. The count is narrowed to int.
            SetProviders((IntPtr)pisp, (int)pNum);
		}

        /// <summary>
        /// Remove and Delete SM providers and IM providers
        /// </summary>
        unsafe private void CleanProvider()
        {
            // The counts must be zeroed with the lists, because range checks use the counts.
            _SMProviders.Clear();
            _IMProviders.Clear();
            _numberOfSMProvider = 0;
            _numberOfIMProvider = 0;
            _getIMContactsList = null;
            _iMIsAuthorizedApi = null;
            _iMIsAccountValidApi = null;
            _iMLoginApi = null;

        }
        #endregion

        /// <summary>
        /// Check whether any notification provider is available
        /// </summary>
        /// <returns>true if there is at least one SM or IM provider</returns>
        public virtual bool IsEnable()
        {
            return _numberOfSMProvider > 0 || _numberOfIMProvider > 0;
        }

        /// <summary>
        /// Select SM provider set
        /// </summary>
        public virtual bool CatchSocialMediaProviders()
        {
            this._catchNotificationType = NotificationProviderType.SM_PROVIDER;
            return _numberOfSMProvider > 0;
        }
       
        /// <summary>
        /// select IM provider set
        /// </summary>
        public virtual bool CatchIMProviders()
        {
            this._catchNotificationType = NotificationProviderType.IM_PROVIDER;
            return _numberOfIMProvider > 0;
        }

    
        /// <summary>
        /// Reset selected index to the start
        /// </summary>
        /// <returns>Informing the contral can enum</returns>
        public virtual bool EnumProvidersReset()
        {
            // Needed after each Catch call, since the index is not reset there.
            this._selectedIndex = -1;
            this._savedSelectedIndex = -1;
            return true;
        }

        /// <summary>
        /// Move to the next provider of the selected provider set
        /// </summary>
        /// <returns>if there is an aveliable provider item</returns>
        public virtual bool EnumProvider()
        {
            switch (this._catchNotificationType)
            {
                case NotificationProviderType.SM_PROVIDER:
                    // The first call after a reset moves -1 to 0. It is false when the index
                    // reaches the count.
                    this._selectedIndex = this._selectedIndex + 1;
                    return this._selectedIndex < this._numberOfSMProvider;
                case NotificationProviderType.IM_PROVIDER:
                    this._selectedIndex = this._selectedIndex + 1;
                    return this._selectedIndex < this._numberOfIMProvider;
                default:
                    // An unset type (0) returns false and leaves the index as is.
                    return false;
            }
        }

       
        unsafe public virtual void SetupShareErrorInfo()
        {
            IWzNotificationSvcProvider* pNotificationProvider=GetSelectedproviderFromList(this._selectedIndex);
            // WM_COMMAND (273) to the parent, not the owner. lParam is the selected provider
            // pointer, or 0.
            Module1.SendMessageW(_parent, 273u, 9962u, (int)pNotificationProvider);
        }
      
        unsafe public virtual void ShareSucess()
            {
                // Despite the obsolete interface member, this still notifies the parent with type
                // << 16 | 9963, for example 75499 for IM.
                Module1.SendMessageW(_parent, 273u, (uint)((ushort)((int)this._catchNotificationType) << 16 | 9963u), 0);
            }
        public virtual string  GetTempFolderPath()
            {    
                return this._singlefiletempfolder;
            }
        
        unsafe public virtual void SetWzAddrBook(IntPtr wzAddrBook)
        {
            // The first address book pointer wins.
            if (_wzAddrBook == (void*)0)
            {
                _wzAddrBook = wzAddrBook.ToPointer();
            }
        }
	unsafe public virtual void SetOwner(IntPtr owner)
	{
		// Overwrites any earlier owner. A zero IntPtr clears it.
		_owner = (HWND__*)owner.ToPointer();
	}

        #region Private_Functions
        /// <summary>
        /// Select the selected provider from a provider list
        /// </summary>
        /// <param name="index">index for selecting the selected provider</param>
        /// <returns>The selected provider</returns>
        unsafe private IWzNotificationSvcProvider* GetSelectedproviderFromList(int index)
        {
            switch (_catchNotificationType)
            {
                case NotificationProviderType.SM_PROVIDER:
                    // Returns null for -1 or any index at or beyond the count.
                    if (index > -1 && index < _numberOfSMProvider)
                    {
                        // Stored as int, valid only while pointers are 32 bits.
                        return (IWzNotificationSvcProvider*)(_SMProviders[index]);
                    }
                    return null;
                case NotificationProviderType.IM_PROVIDER:
                    if (index > -1 && index < _numberOfIMProvider)
                    {
                        return (IWzNotificationSvcProvider*)(_IMProviders[index]);
                    }
                    return null;
                default:
                    return null;
            }
        }
        #endregion

        #region Dispose
        virtual protected void Dispose(bool disposing)
        {
            if (disposing)
            {
                CleanProvider();
            }
        }     

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion Dispose
    }
    internal partial class WpfNotificationManagerV250 : CloudStoragePickerPaneUI.V250.WPFUI.IWpfNotificationManager, IDisposable
    {
        #region Members
        /// <summary>
        /// Parent hwnd from Win32 UI
        /// </summary>
        unsafe private HWND__* _parent;
        /// <summary>
        /// Owner hwnd from Win32 UI
        /// </summary>
        unsafe private HWND__* _owner;
        /// <summary>
        /// Number of SocialMedia Notification provider
        /// </summary>
        private int _numberOfSMProvider;
        /// <summary>
        /// Number of IM Notification provider
        /// </summary>
        private int _numberOfIMProvider;
        /// <summary>
        /// A list of SM providers
        /// </summary>
        readonly private List<int> _SMProviders;
        /// <summary>
        /// A list of IM providers
        /// </summary>
        readonly private List<int> _IMProviders;
        /// <summary>
        ///  Notification provider type
        /// </summary>
        private NotificationProviderType _catchNotificationType;
        
        /// <summary>
        /// Selected Index in the list of the selected provider
        /// </summary>
        int _selectedIndex;

        /// <summary>
        /// Saved Frequent provider Index 
        /// </summary>
        int _savedSelectedIndex;
        /// <summary>
        /// Need shareurl
        /// </summary>
        private bool _needshareurl;
        /// <summary>
        /// If the Skip Smart Share button is clicked
        /// </summary>
        private bool _skipSmartShare;
        /// <summary>
        /// Temp Folder for One File Manipulation, for example IM One File Manipulation
        /// </summary>
        private string _singlefiletempfolder;
        /// <summary>
        /// FUll path for the shared file
        /// </summary>
        private string _singlefilefullpath;
        /// <summary>
        /// File name for the shared file
        /// </summary>
        private string _filename;
        /// <summary>
        /// PDF Store Url
        /// </summary>
        private string _uri;
        /// <summary>
        /// Message Text
        /// </summary>
        private string _message;
        /// <summary>
        /// Module handle of the address book
        /// </summary>
        unsafe private HINSTANCE__* _hinstAddrBook;
        /// <summary>
        /// Address book object
        /// </summary>
        unsafe private void* _wzAddrBook;
        #endregion


        /// <summary>
        /// Private function to check whether the smartshare is supported
        /// </summary>
        /// <returns>true if pdfstoreurl needed</returns>
        private bool NeedSmartShare()
        {
            // Skipping smart share bypasses the support check entirely.
            return !_skipSmartShare && IsSupportSmartShare() ;
        }

        #region methods
        /// <summary>
        /// Constructor for initialization
        /// </summary>
        /// <param name="parent"> Parent window's handle</param>
        /// <param name="pisp"> IM provider address</param>
        /// <param name="pNum">Number of IM providers</param>
        unsafe
        public WpfNotificationManagerV250(HWND__* parent, IWzNotificationSvcProvider** pisp, uint pNum)
        {
            _parent = parent;
            // No owner until SetOwner is called. Messages in this class go to _parent regardless.
            _owner = null;
            _numberOfSMProvider = 0;
			_numberOfIMProvider = 0;
			_SMProviders = new List<int>();
			_IMProviders = new List<int>();

            _skipSmartShare = false;

            //init AddressBook Delegate
            _hinstAddrBook = null;
            _wzAddrBook = (void*)0;
            
            _getIMContactsList = null;
            _iMIsAuthorizedApi = null;
            _iMIsAccountValidApi = null;
            _iMLoginApi = null;

            // Runs after initialisation so SetProviders fills empty lists. uint is cast to int.
            SetProviders((IntPtr)pisp, (int)pNum);
		}

        /// <summary>
        /// Remove and Delete SM providers and IM providers
        /// </summary>
        unsafe private void CleanProvider()
        {
            // Lists and counts are cleared together, since lookups trust the counts.
            _SMProviders.Clear();
            _IMProviders.Clear();
            _numberOfSMProvider = 0;
            _numberOfIMProvider = 0;
            _getIMContactsList = null;
            _iMIsAuthorizedApi = null;
            _iMIsAccountValidApi = null;
            _iMLoginApi = null;

        }
        #endregion

        /// <summary>
        /// Check whether any notification provider is available
        /// </summary>
        /// <returns>true if there is at least one SM or IM provider</returns>
        public virtual bool IsEnable()
        {
            return _numberOfSMProvider > 0 || _numberOfIMProvider > 0;
        }

        /// <summary>
        /// Select SM provider set
        /// </summary>
        public virtual bool CatchSocialMediaProviders()
        {
            this._catchNotificationType = NotificationProviderType.SM_PROVIDER;
            return _numberOfSMProvider > 0;
        }
       
        /// <summary>
        /// select IM provider set
        /// </summary>
        public virtual bool CatchIMProviders()
        {
            this._catchNotificationType = NotificationProviderType.IM_PROVIDER;
            return _numberOfIMProvider > 0;
        }

    
        /// <summary>
        /// Reset selected index to the start
        /// </summary>
        /// <returns>Informing the contral can enum</returns>
        public virtual bool EnumProvidersReset()
        {
            // Run after choosing a set, because the Catch methods do not touch the index.
            this._selectedIndex = -1;
            this._savedSelectedIndex = -1;
            return true;
        }

        /// <summary>
        /// Move to the next provider of the selected provider set
        /// </summary>
        /// <returns>if there is an aveliable provider item</returns>
        public virtual bool EnumProvider()
        {
            switch (this._catchNotificationType)
            {
                case NotificationProviderType.SM_PROVIDER:
                    // Reset gives -1, the first call gives 0, and the call is false at count.
                    this._selectedIndex = this._selectedIndex + 1;
                    return this._selectedIndex < this._numberOfSMProvider;
                case NotificationProviderType.IM_PROVIDER:
                    this._selectedIndex = this._selectedIndex + 1;
                    return this._selectedIndex < this._numberOfIMProvider;
                default:
                    // Type 0, before any set is chosen, reports false.
                    return false;
            }
        }

       
        unsafe public virtual void SetupShareErrorInfo()
        {
            IWzNotificationSvcProvider* pNotificationProvider=GetSelectedproviderFromList(this._selectedIndex);
            // WM_COMMAND (273), command 9962, with the current provider pointer or 0 in lParam.
            Module1.SendMessageW(_parent, 273u, 9962u, (int)pNotificationProvider);
        }
      
        unsafe public virtual void ShareSucess()
            {
                // The provider type goes in the high word over 9963: IM gives 75499 and SM gives
                // 141035.
                Module1.SendMessageW(_parent, 273u, (uint)((ushort)((int)this._catchNotificationType) << 16 | 9963u), 0);
            }
        public virtual string  GetTempFolderPath()
            {    
                return this._singlefiletempfolder;
            }
        
        unsafe public virtual void SetWzAddrBook(IntPtr wzAddrBook)
        {
            // Later address book pointers are ignored once one is stored.
            if (_wzAddrBook == (void*)0)
            {
                _wzAddrBook = wzAddrBook.ToPointer();
            }
        }
	unsafe public virtual void SetOwner(IntPtr owner)
	{
		// Replaces any previous owner. Passing IntPtr.Zero clears it.
		_owner = (HWND__*)owner.ToPointer();
	}

        #region Private_Functions
        /// <summary>
        /// Select the selected provider from a provider list
        /// </summary>
        /// <param name="index">index for selecting the selected provider</param>
        /// <returns>The selected provider</returns>
        unsafe private IWzNotificationSvcProvider* GetSelectedproviderFromList(int index)
        {
            switch (_catchNotificationType)
            {
                case NotificationProviderType.SM_PROVIDER:
                    // Only 0..count-1 is accepted. The reset value -1 returns null.
                    if (index > -1 && index < _numberOfSMProvider)
                    {
                        // Pointer kept as int, which fits only in a 32-bit process.
                        return (IWzNotificationSvcProvider*)(_SMProviders[index]);
                    }
                    return null;
                case NotificationProviderType.IM_PROVIDER:
                    if (index > -1 && index < _numberOfIMProvider)
                    {
                        return (IWzNotificationSvcProvider*)(_IMProviders[index]);
                    }
                    return null;
                default:
                    return null;
            }
        }
        #endregion

        #region Dispose
        virtual protected void Dispose(bool disposing)
        {
            if (disposing)
            {
                CleanProvider();
            }
        }     

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion Dispose
    }
#endif
}
#pragma warning restore 0672 // warning CS0672: Member 'CloudStoragePicker.V240.WPFUI.WpfNotificationManagerV240.ShareSucess()' overrides obsolete member 'CloudStoragePicker.V240.WPFUI.IWpfNotificationManager.ShareSucess()'. Add the Obsolete attribute to 'CloudStoragePicker.V240.WPFUI.WpfNotificationManagerV240.ShareSucess()'
#pragma warning restore 0618 // warning CS0618: 'CloudStoragePicker.V240.WPFUI.IWpfNotificationManager.ShareSucess()' is obsolete: 'Please set the V250.WPFUI.IWpfNotificationManager.UnknownTraffic to Enum.MessageType.ShareSucess. Support was removed in version V240.'
