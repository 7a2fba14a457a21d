/*
 * Holds the social-media and IM notification providers passed in at construction, and lets the WPF
 * pane walk them with a cursor. CatchSocialMediaProviders or CatchIMProviders picks the list,
 * EnumProvidersReset puts the cursor before the first entry, and each EnumProvider call advances
 * it and reports whether it still points at a provider. SetupShareErrorInfo sends the current
 * provider pointer to the parent window, and ShareSucess reports the chosen provider type. Dispose
 * empties the lists and counters and clears the IM function pointers.
 */
using System;
using System.Collections.Generic; 
using System.Runtime.InteropServices;

using CloudStoragePickerPaneUI.WPFUI;

using NotificationProviderType = EldaRex.NotificationProviderType;

namespace MiveRa
{
    unsafe partial class WpfNotificationManager : IWpfNotificationManager, IDisposable
    {
        /// <summary>
        /// Provider handles are kept as IntPtr values and cast back to pointers on lookup.
        /// </summary>
        unsafe HWND__* _parent;
        unsafe HWND__* _owner;
        /// <summary>
        /// GetSelectedproviderFromList indexes a list after checking only its counter, so these
        /// counters must never exceed the matching list's Count.
        /// </summary>
        Int32 _numberOfSMProvider;
        Int32 _numberOfIMProvider;
        readonly List<IntPtr> _SMProviders;
        readonly List<IntPtr> _IMProviders;

        NotificationProviderType _catchNotificationType;

        /// <summary>
        /// -1 after a reset. It keeps growing past the count if EnumProvider is called again after
        /// returning false.
        /// </summary>
        Int32 _selectedIndex;
        Int32 _savedSelectedIndex;
        
        bool _needshareurl;
        bool _skipSmartShare;

        String _singlefiletempfolder;
        String _singlefilefullpath;

        String _filename;
        String _uri;
        String _message;

        unsafe HINSTANCE__* _hinstAddrBook;
        unsafe void* _wzAddrBook;

        [return: MarshalAs(UnmanagedType.U1)]
        private bool NeedSmartShare()
        {
            return !_skipSmartShare && IsSupportSmartShare();
        }

        /// <summary>
        /// Starts with empty lists and zero counts, and nulls every native handle before
        /// SetProviders runs with the caller's array and count.
        /// </summary>
        public unsafe WpfNotificationManager(HWND__* parent, EldaRex.IWzNotificationSvcProvider** pisp, UInt32 pNum)
        {
            _parent = parent;
            _owner = null;
            _numberOfSMProvider = 0;
            _numberOfIMProvider = 0;
            _SMProviders = new List<IntPtr>();
            _IMProviders = new List<IntPtr>();
            _skipSmartShare = false;

            _hinstAddrBook = null;
            _wzAddrBook = null;
            _getIMContactsList = null;
            _iMIsAuthorizedApi = null;
            _iMIsAccountValidApi = null;
            _iMLoginApi = null;
            SetProviders(new IntPtr((void*)pisp), (int)pNum);
        }
		
    private unsafe void DisposeUnmanaged()
		{
			 _SMProviders.Clear();
			 _IMProviders.Clear();
			
			 _numberOfSMProvider = 0;
			 _numberOfIMProvider = 0;
			
			 _getIMContactsList = null;
			 _iMIsAuthorizedApi = null;
			 _iMIsAccountValidApi = null;
			 _iMLoginApi = null;
		}

        #region IWpfNotificationManager Members

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool IsEnable()
        {
            return _numberOfSMProvider > 0 || _numberOfIMProvider > 0;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool CatchSocialMediaProviders()
        {
            _catchNotificationType = NotificationProviderType.TYPE_SOCIALMEDIASERVICE;
            return (_numberOfSMProvider > 0);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool CatchIMProviders()
        {
            _catchNotificationType = NotificationProviderType.TYPE_IM;
            return (_numberOfIMProvider > 0);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool EnumProvidersReset()
        {
            _selectedIndex = -1;
            _savedSelectedIndex = -1;
            return true;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool EnumProvider()
        {
            // With two social-media providers, calls after a reset return true (index 0), true
            // (index 1), then false (index 2). For any type other than the two handled, it returns
            // false without moving the cursor.
            switch (_catchNotificationType)
            {
                case NotificationProviderType.TYPE_SOCIALMEDIASERVICE:
                    return (++_selectedIndex < _numberOfSMProvider);
                case NotificationProviderType.TYPE_IM:
                    return (++_selectedIndex < _numberOfIMProvider);
            }
            return false;
        }

        public virtual unsafe void SetupShareErrorInfo()
        {
            // Before EnumProvider runs, or after it has passed the end, the lookup returns null
            // and the parent receives lParam 0.
            IntPtr provider = (IntPtr)GetSelectedproviderFromList(_selectedIndex);
            Common.SendMessage(_parent, ShareCommands.WM_COMMAND, (IntPtr)ShareCommands.PM_PROVIDERNAME, (IntPtr)provider);
        }

        public virtual unsafe void ShareSucess()
        {
            // The provider type chosen by the last Catch call goes in the high word of wParam,
            // above the success command ID.
            Common.SendMessage(_parent, ShareCommands.WM_COMMAND, (IntPtr)((uint)(ushort)_catchNotificationType << 16 | ShareCommands.PM_SHARESUCCESS), (IntPtr)0);
        }

        public virtual String GetTempFolderPath()
        {
            return _singlefiletempfolder;
        }

        public virtual unsafe void SetWzAddrBook(IntPtr wzAddrBook)
        {
            // Keeps the first non-null pointer it receives and ignores every later call once one
            // is stored.
            if (this._wzAddrBook == null)
            {
                this._wzAddrBook = wzAddrBook.ToPointer();
            }
        }

        public virtual unsafe void SetOwner(IntPtr owner)
        {
            this._owner = (HWND__*)owner.ToPointer();
        }

        #endregion

        /// <summary>
        /// Returns null when the index lies outside 0..count-1 or when neither known type is
        /// selected.
        /// </summary>
        unsafe EldaRex.IWzNotificationSvcProvider* GetSelectedproviderFromList(Int32 index)
        {
            switch (_catchNotificationType)
            {
                case NotificationProviderType.TYPE_SOCIALMEDIASERVICE:
                    {
                        if (index > -1 && index < _numberOfSMProvider)
                            return (EldaRex.IWzNotificationSvcProvider*)(_SMProviders[index]);
                        break;
                    }
                case NotificationProviderType.TYPE_IM:
                    {
                        if (index > -1 && index < _numberOfIMProvider)
                            return (EldaRex.IWzNotificationSvcProvider*)(_IMProviders[index]);
                        break;
                    }
            }
            return null;
        }

        #region IDisposable Members

        protected virtual void Dispose(bool disposing)
        {
            // Only the disposing path does any work. Afterwards IsEnable returns false and
            // EnumProvider yields nothing, because the lists and counters are empty.
            if (disposing)
            {
            // Release the Managed Resources
                this.DisposeUnmanaged();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
