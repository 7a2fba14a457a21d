/*
 * Enumerates two lists of native ProviderItem pointers, social media and instant messaging, under
 * a cursor shared by both, and reports to a native target through Module1.c. The constructor
 * passes the item array and count to SetProviders. CatchSocialMediaProviders or CatchIMProviders
 * sets mode, EnumProvidersReset rewinds the cursor, and EnumProvider advances it.
 * SetupShareErrorInfo sends the current item, and ShareSucess sends the mode. Dispose clears the
 * lists and zeroes the counts.
 */
using CloudStoragePicker.V215.WPFUI;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

internal partial class ShareProviderEnumerator : IWpfNotificationManager, IDisposable
{
    /// <summary>
    /// The target for both Module1.c calls.
    /// </summary>
    private unsafe NativeHandle* targetHandle;

    /// <summary>
    /// Bound for the SocialMedia list; firstItems.Count is never consulted, so this must not exceed
    /// it.
    /// </summary>
    private int firstCount;

    private int secondCount;

    /// <summary>
    /// Item pointers held as long and cast back to ProviderItem* in GetItemAt.
    /// </summary>
    private readonly List<long> firstItems;

    private readonly List<long> secondItems;

    private ProviderEnumerationMode mode;

    /// <summary>
    /// Shared by both modes; 0 after construction, -1 after EnumProvidersReset.
    /// </summary>
    private int currentIndex;

    private int secondIndex;

    private bool optionFlag;

    private bool smartShareDisabled;

    private string tempFolderPath;

    private string extraText1;

    private string extraText2;

    private string extraText3;

    private string extraText4;

    private unsafe AddressBookHandle* addressBook;

    private unsafe void* addrBookPointer;

    /// <summary>
    /// When smartShareDisabled is true, IsSupportSmartShare is not called and the result is false.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    private bool IsSmartShareAvailable()
    {
        return (!this.smartShareDisabled && this.IsSupportSmartShare());
    }

    /// <summary>
    /// SetProviders runs after both lists exist; a count above int.MaxValue becomes negative in the
    /// int cast.
    /// </summary>
    public unsafe ShareProviderEnumerator(NativeHandle* target, ProviderItem** items, uint count)
    {
        this.targetHandle = target;
        this.firstCount = 0;
        this.secondCount = 0;
        this.firstItems = new List<long>();
        this.secondItems = new List<long>();
        this.smartShareDisabled = false;
        this.addressBook = null;
        this.addrBookPointer = null;
        this.r = null;
        this.s = null;
        this.t = null;
        this.u = null;
        IntPtr itemsPointer = new IntPtr((void*)items);
        this.SetProviders(itemsPointer, (int)count);
        GC.KeepAlive(this);
    }

    private unsafe void ReleaseItems()
    {
        this.firstItems.Clear();
        this.secondItems.Clear();
        this.firstCount = 0;
        this.secondCount = 0;
        this.r = null;
        this.s = null;
        this.t = null;
        this.u = null;
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool IsEnable()
    {
        return (this.firstCount > 0 || this.secondCount > 0);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool CatchSocialMediaProviders()
    {
        this.mode = ProviderEnumerationMode.SocialMedia;
        return (this.firstCount > 0);
    }

    /// <summary>
    /// Sets mode even when secondCount is 0, without rewinding the cursor.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool CatchIMProviders()
    {
        this.mode = ProviderEnumerationMode.InstantMessaging;
        return (this.secondCount > 0);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool EnumProvidersReset()
    {
        this.currentIndex = -1;
        this.secondIndex = -1;
        return true;
    }

    /// <summary>
    /// With firstCount 2 after a reset, calls return true at 0, true at 1, then false at 2.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool EnumProvider()
    {
        bool hasNext;
        if (this.mode == ProviderEnumerationMode.SocialMedia)
        {
            int num = this.currentIndex + 1;
            this.currentIndex = num;
            hasNext = (num < this.firstCount);
        }
        else
        {
            if (this.mode != ProviderEnumerationMode.InstantMessaging)
            {
                hasNext = false;
            }
            else
            {
                int num = this.currentIndex + 1;
                this.currentIndex = num;
                hasNext = (num < this.secondCount);
            }
        }
        return hasNext;
    }

    public virtual unsafe void SetupShareErrorInfo()
    {
        // A cursor outside the selected list makes GetItemAt return null, sent as 0.
        long attachInfo = (long)this.GetItemAt(this.currentIndex);
        Module1.c(this.targetHandle, 273u, 9962uL, attachInfo);
        GC.KeepAlive(this);
    }

    public virtual unsafe void ShareSucess()
    {
        // The mode truncated to 16 bits sits above 9963; a mode value of 2 gives 131072 + 9963 =
        // 141035.
        Module1.c(this.targetHandle, 273u, (uint)((ushort)this.mode << 16 | 9963), 0L);
        GC.KeepAlive(this);
    }

    public virtual string GetTempFolderPath()
    {
        string result = this.tempFolderPath;
        return result;
    }

    /// <summary>
    /// Only the first non-null pointer is kept.
    /// </summary>
    public virtual unsafe void SetWzAddrBook(IntPtr wzAddrBook)
    {
        if (this.addrBookPointer == null)
        {
            this.addrBookPointer = wzAddrBook.ToPointer();
        }
        GC.KeepAlive(this);
    }

    /// <summary>
    /// -1 is excluded explicitly because EnumProvidersReset leaves the cursor there.
    /// </summary>
    private unsafe ProviderItem* GetItemAt(int index)
    {
        ProviderEnumerationMode currentMode = this.mode;
        ProviderItem* result;
        if (currentMode == ProviderEnumerationMode.SocialMedia && index > -1 && index < this.firstCount)
        {
            long elem = this.firstItems[index];
            GC.KeepAlive(this);
            result = (ProviderItem*)elem;
        }
        else
        {
            if (currentMode == ProviderEnumerationMode.InstantMessaging && index > -1 && index < this.secondCount)
            {
                long elem = this.secondItems[index];
                GC.KeepAlive(this);
                result = (ProviderItem*)elem;
            }
            else
            {
                GC.KeepAlive(this);
                result = null;
            }
        }
        return result;
    }

    protected virtual void Dispose3([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        if (disposing)
        {
            this.ReleaseItems();
        }
    }

    public void Dispose()
    {
        // Further calls only re-clear empty lists.
        this.Dispose3(true);
        GC.SuppressFinalize(this);
        GC.KeepAlive(this);
    }
}
