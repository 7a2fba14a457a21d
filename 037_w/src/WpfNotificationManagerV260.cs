/*
 * Keeps two lists of provider handles, one for social media and one for IM, and lets a caller
 * choose one kind, step through it by index, and report errors or success to the parent window
 * through WM_COMMAND messages. The usual order is CatchSocialMediaProviders or CatchIMProviders to
 * pick the list, then EnumProvidersReset to set the index to -1, then repeated EnumProvider calls
 * that advance it. SetupShareErrorInfo sends the provider at the current index. Dispose empties
 * the lists, zeroes the counts and drops the IM callbacks.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using CloudStoragePickerPaneUI.V260.WPFUI;
using EldaRex;

internal unsafe partial class WpfNotificationManagerV260 : IWpfNotificationManager, IDisposable
{
    private const uint WM_COMMAND = 0x0111;
    private const int NOTIFICATION_ERROR_INFO = 9962;
    private const int NOTIFICATION_SUCCESS = 9963;

    [DllImport("user32.dll", CharSet = CharSet.Unicode)]
    private static extern IntPtr SendMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);

    //sharing stuffs
    private IntPtr _parent;
    private IntPtr _owner;
    private int _numberOfSMProvider;    //number of SocialMedia providers
    private int _numberOfIMProvider;    //number of IM
    private readonly List<long> _SMProviders; //item source, social media sharing provider
    private readonly List<long> _IMProviders; //item source, IM provider
    private NotificationProviderType _catchNotificationType;
    private int _selectedIndex;	//selected provider index
    private int _savedSelectedIndex;	//internal saved selected index
    private bool _needshareurl;
    private bool _skipSmartShare;
    //reassemble composition
    private string _singlefiletempfolder;
    private string _singlefilefullpath;
    private string _filename;
    private string _uri;
    private string _message;
    private IntPtr _hinstAddrBook;
    private void* _wzAddrBook;

    public WpfNotificationManagerV260(IntPtr parent, IntPtr pisp, uint pNum)
    {
        _parent = parent;
        _owner = IntPtr.Zero;
        _numberOfSMProvider = 0;
        _numberOfIMProvider = 0;
        _SMProviders = new List<long>();
        _IMProviders = new List<long>();
        _skipSmartShare = false;
        _hinstAddrBook = IntPtr.Zero;
        _wzAddrBook = null;
        _getIMContactsList = null;
        _iMIsAuthorizedApi = null;
        _iMIsAccountValidApi = null;
        _iMLoginApi = null;
        // The counts start at zero and the lists empty, so SetProviders is the step that fills
        // them from pisp, with pNum as the entry count.
        IntPtr pins = pisp;
        SetProviders(pins, (int)pNum);
    }

    private void ReleaseProviders()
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

    //virtual member functions from IWpfNotificationManager
    public virtual bool IsEnable()
    {
        // True when either count is above zero. The counts are tracked apart from the list sizes,
        // which is why ReleaseProviders zeroes them as well.
        return (0 >= _numberOfSMProvider && 0 >= _numberOfIMProvider) ? false : true;
    }

    //social media sharing provider
    public virtual bool CatchSocialMediaProviders()
    {
        _catchNotificationType = NotificationProviderType.SocialMedia;

        return _numberOfSMProvider > 0;
    }

    //IM provider
    public virtual bool CatchIMProviders()
    {
        _catchNotificationType = NotificationProviderType.IM;

        return _numberOfIMProvider > 0;
    }

    //the methods are for picking provider
    public virtual bool EnumProvidersReset()
    {
        _selectedIndex = -1;
        _savedSelectedIndex = -1;

        return true;
    }

    public virtual bool EnumProvider()
    {
        switch (_catchNotificationType)
        {
        case NotificationProviderType.SocialMedia:
            // The index is pre-incremented. After a reset it is -1, so with two providers the
            // calls return true at 0, true at 1, then false at 2, and later calls keep raising it.
            return ++_selectedIndex < _numberOfSMProvider;
        case NotificationProviderType.IM:
            return ++_selectedIndex < _numberOfIMProvider;
        default:
            // Any other type returns false without moving the index.
            return false;
        }
    }

    public virtual void SetupShareErrorInfo()
    {
        // Once enumeration has run past the end, the index is out of range and the lParam sent is
        // IntPtr.Zero.
        IntPtr value = GetSelectedproviderFromList(_selectedIndex);
        SendMessage(_parent, WM_COMMAND, (IntPtr)NOTIFICATION_ERROR_INFO, value);
    }

    public virtual void ShareSucess()
    {
        // wParam holds the code in the low 16 bits and the provider type in the high 16 bits. For
        // example, a type value of 1 gives 0x000126EB.
        SendMessage(_parent, WM_COMMAND, (IntPtr)(long)(uint)((0xFFFF & NOTIFICATION_SUCCESS) | ((ushort)_catchNotificationType << 16)), IntPtr.Zero);
    }

    public virtual string GetTempFolderPath()
    {
        return _singlefiletempfolder;
    }

    public virtual void SetWzAddrBook(IntPtr wzAddrBook)
    {
        // A pointer is stored only while none is held, so the first non-zero handle is kept and
        // later calls are ignored.
        if (null == _wzAddrBook)
        {
            _wzAddrBook = wzAddrBook.ToPointer();
        }
    }

    public virtual void SetOwner(IntPtr owner)
    {
        this._owner = owner;
    }

    //normal member functions
    private bool NeedSmartShare()
    {
        // Smart share applies only when it is not skipped and IsSupportSmartShare reports support.
        return !_skipSmartShare && IsSupportSmartShare();
    }

    private IntPtr GetSelectedproviderFromList(int index)
    {
        switch (_catchNotificationType)
        {
        case NotificationProviderType.SocialMedia:
            // Handles are stored as long and turned back into IntPtr. Any index outside 0 to
            // count-1, including the -1 left by a reset, gives IntPtr.Zero.
            return (-1 < index && index < _numberOfSMProvider) ? new IntPtr(_SMProviders[index]) : IntPtr.Zero;
        case NotificationProviderType.IM:
            return (-1 < index && index < _numberOfIMProvider) ? new IntPtr(_IMProviders[index]) : IntPtr.Zero;
        default:
            return IntPtr.Zero;
        }
    }

    protected virtual void Dispose(bool disposing)
    {
        // Only the provider lists, counts and IM callbacks are reset here.
        if (disposing)
        {
            ReleaseProviders();
        }
    }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}
