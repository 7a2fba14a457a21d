/*
 * Gives the RALMETIA pane the same provider enumeration as WpfNotificationManager. A Catch call
 * selects the social-media or IM list, EnumProvidersReset rewinds the cursor to -1, and
 * EnumProvider advances it, while SetupShareErrorInfo and ShareSucess notify the parent window.
 * Provider pointers are stored as 32-bit integers and cast back to pointers on lookup.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace MiveRa
{
    unsafe partial class WpfNotificationManagerRALMETIA : CloudStoragePicker.RALMETIA.WPFUI.IWpfNotificationManager
    {
        /// <summary>
        /// The RALMETIA variant follows the same enumeration protocol, but it has no owner window,
        /// address-book state or Dispose.
        /// </summary>
        unsafe HWND__* _parent;
        Int32 _numberOfSMProvider;
        Int32 _numberOfIMProvider;
        /// <summary>
        /// Each provider address is held as an Int32. GetSelectedproviderFromList turns it back
        /// into a pointer, and SetupShareErrorInfo turns that pointer back into an Int32 for
        /// lParam.
        /// </summary>
        readonly List<Int32> _SMProviders = new List<Int32>();
        readonly List<Int32> _IMProviders = new List<Int32>();

        EldaRex.NotificationProviderType _catchNotificationType;

        Int32 _selectedIndex;
        Int32 _savedSelectedIndex;

        bool _needshareurl;

        String _singlefiletempfolder;
        String _singlefilefullpath;

        String _filename;
        String _uri;
        String _message;

        public unsafe WpfNotificationManagerRALMETIA(HWND__* parent, EldaRex.IWzNotificationSvcProvider** pisp, UInt32 pNum)
        {
            _parent = parent;
            _numberOfSMProvider = 0;
            _numberOfIMProvider = 0;

            // The lists already exist, empty, through their field initializers before SetProviders
            // runs.
            SetProviders(new IntPtr((void*)pisp), (int)pNum);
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
            _catchNotificationType = EldaRex.NotificationProviderType.TYPE_SOCIALMEDIASERVICE;
            return (_numberOfSMProvider > 0);
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool CatchIMProviders()
        {
            _catchNotificationType = EldaRex.NotificationProviderType.TYPE_IM;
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
                case EldaRex.NotificationProviderType.TYPE_SOCIALMEDIASERVICE:
                    // The cursor is pre-incremented. From a reset with one IM provider, the first
                    // call checks 0 < 1 and returns true, and the second checks 1 < 1 and returns
                    // false.
                    return (++_selectedIndex < _numberOfSMProvider);
                case EldaRex.NotificationProviderType.TYPE_IM:
                    return (++_selectedIndex < _numberOfIMProvider);
            }
            return false;
        }

        public virtual unsafe void SetupShareErrorInfo()
        {
            // A null lookup result becomes 0, so an out-of-range cursor sends lParam 0.
            Int32 provider = (Int32)GetSelectedproviderFromList(_selectedIndex);
            Common.SendMessage(_parent, ShareCommands.WM_COMMAND, (IntPtr)ShareCommands.PM_PROVIDERNAME, (IntPtr)provider);
        }

        public virtual unsafe void ShareSucess()
        {
            // The high word of wParam carries the provider type from the last Catch call.
            Common.SendMessage(_parent, ShareCommands.WM_COMMAND, (IntPtr)((uint)(ushort)_catchNotificationType << 16 | ShareCommands.PM_SHARESUCCESS), (IntPtr)0);
        }

        public virtual String GetTempFolderPath()
        {
            return _singlefiletempfolder;
        }

        #endregion

        /// <summary>
        /// Checks the index against the counter rather than the list Count. Returns null outside
        /// 0..count-1 or when no known type is selected.
        /// </summary>
        unsafe EldaRex.IWzNotificationSvcProvider* GetSelectedproviderFromList(Int32 index)
        {
            switch (_catchNotificationType)
            {
                case EldaRex.NotificationProviderType.TYPE_SOCIALMEDIASERVICE:
                    {
                        if (index > -1 && index < _numberOfSMProvider)
                            return (EldaRex.IWzNotificationSvcProvider*)(_SMProviders[index]);
                        break;
                    }
                case EldaRex.NotificationProviderType.TYPE_IM:
                    {
                        if (index > -1 && index < _numberOfIMProvider)
                            return (EldaRex.IWzNotificationSvcProvider*)(_IMProviders[index]) ;
                        break;
                    }
            }
            return null;
        }
    }
}
