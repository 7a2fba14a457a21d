/*
 * Provides the V215 pane with the same provider cursor as WpfNotificationManager. The last Catch
 * call chooses the social-media or IM list, EnumProvidersReset sets the cursor to -1, and
 * EnumProvider moves it forward while it stays below that list's counter. SetupShareErrorInfo
 * sends the current provider pointer, or 0, to the parent, and ShareSucess sends the provider type
 * in the high word of wParam. Dispose empties the lists, zeroes the counters and clears the IM
 * function pointers, after which IsEnable returns false.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using CloudStoragePicker.V215.WPFUI;

using NotificationProviderType = EldaRex.NotificationProviderType;


namespace MiveRa
{
    unsafe partial class WpfNotificationManagerV215 : IWpfNotificationManager, IDisposable
    {
        /// <summary>
        /// Provider handles are kept as IntPtr values and cast back to pointers.
        /// </summary>
        unsafe HWND__* _parent;
        /// <summary>
        /// Every bounds check reads these counters, not the list Count, so they must stay no larger
        /// than their lists.
        /// </summary>
        Int32 _numberOfSMProvider;
        Int32 _numberOfIMProvider;
        readonly List<IntPtr> _SMProviders;
        readonly List<IntPtr> _IMProviders;

        NotificationProviderType _catchNotificationType;

        /// <summary>
        /// -1 means before the first provider. Because EnumProvider pre-increments, the first
        /// successful call lands on index 0.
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
            // When _skipSmartShare is set the result is false, and IsSupportSmartShare is not
            // called because && short-circuits.
            return !_skipSmartShare && IsSupportSmartShare();
        }

        /// <summary>
        /// No owner window field is set here. Every other field starts empty or null before
        /// SetProviders runs with the caller's array and count.
        /// </summary>
        public unsafe WpfNotificationManagerV215(HWND__* parent, EldaRex.IWzNotificationSvcProvider** pisp, UInt32 pNum)
        {
            _parent = parent;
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
            switch (_catchNotificationType)
            {
                case NotificationProviderType.TYPE_SOCIALMEDIASERVICE:
                    // With three providers the cursor returns true at 0, 1 and 2, then false at 3.
                    // A type matching neither case returns false.
                    return (++_selectedIndex < _numberOfSMProvider);
                case NotificationProviderType.TYPE_IM:
                    return (++_selectedIndex < _numberOfIMProvider);
            }
            return false;
        }

        public virtual unsafe void SetupShareErrorInfo()
        {
            // A null lookup, from an unselected type or an out-of-range cursor, reaches the parent
            // as lParam 0.
            IntPtr provider = (IntPtr)GetSelectedproviderFromList(_selectedIndex);
            Common.SendMessage(_parent, ShareCommands.WM_COMMAND, (IntPtr)ShareCommands.PM_PROVIDERNAME, (IntPtr)provider);
        }

        public virtual unsafe void ShareSucess()
        {
            // The enum value of the last selected type is shifted into the high word, with 9963 in
            // the low word.
            Common.SendMessage(_parent, ShareCommands.WM_COMMAND, (IntPtr)((uint)(ushort)_catchNotificationType << 16 | ShareCommands.PM_SHARESUCCESS), (IntPtr)0);
        }

        public virtual String GetTempFolderPath()
        {
            return _singlefiletempfolder;
        }

        public virtual unsafe void SetWzAddrBook(IntPtr wzAddrBook)
        {
            // Stores only the first non-null pointer and ignores later calls once one is kept.
            if (this._wzAddrBook == null)
            {
                this._wzAddrBook = wzAddrBook.ToPointer();
            }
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
            // Only the disposing path clears state. After it, the counters are 0, so EnumProvider
            // returns false on its first call.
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
