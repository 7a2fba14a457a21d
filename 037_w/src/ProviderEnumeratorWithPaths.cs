/*
 * Steps through two lists of native ProviderEntry pointers, one per EnumerationMode, and reports
 * to a native target. The entry array and count go from the constructor to x6. A caller selects a
 * list, which sets mode, calls ResetPositions to put the shared cursor before the start, then
 * advances it with MoveNext. ReportCurrentItem sends the entry under the cursor through Module1.c,
 * and ReportCompletion sends the mode once the pass is over. Dispose empties both lists and zeroes
 * both counts.
 */
using CloudStoragePicker.V220.WPFUI;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

internal partial class ProviderEnumeratorWithPaths : IWpfNotificationManager, IDisposable
{
    /// <summary>
    /// Destination of each Module1.c call in the report methods.
    /// </summary>
    private unsafe NativeHandle* targetHandle;

    /// <summary>
    /// Bounds SocialMedia indexing in place of firstItems.Count, so it must not be larger than the
    /// list.
    /// </summary>
    private int firstCount;

    private int secondCount;

    /// <summary>
    /// Entry pointers kept as long, and cast to ProviderEntry* when read.
    /// </summary>
    private readonly List<long> firstItems;

    private readonly List<long> secondItems;

    private EnumerationMode mode;

    /// <summary>
    /// The one cursor for both lists: 0 when constructed, -1 after ResetPositions.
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
    /// x-and-y gate: false whenever smartShareDisabled is set, with yn left uncalled.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    private bool IsSmartShareAvailable()
    {
        return (!this.smartShareDisabled && this.yn());
    }

    /// <summary>
    /// x6 is called only after the lists exist; count is narrowed to int, so a uint above
    /// int.MaxValue becomes negative.
    /// </summary>
    public unsafe ProviderEnumeratorWithPaths(NativeHandle* target, ProviderEntry** entries, uint count)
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
        IntPtr entriesPointer = new IntPtr((void*)entries);
        this.x6(entriesPointer, (int)count);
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
    public virtual bool HasAnyItems()
    {
        return (this.firstCount > 0 || this.secondCount > 0);
    }

    /// <summary>
    /// The mode changes even if firstCount is 0; the cursor does not, so reset before iterating.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool SelectFirstList()
    {
        this.mode = EnumerationMode.SocialMedia;
        return (this.firstCount > 0);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool SelectSecondList()
    {
        this.mode = EnumerationMode.InstantMessaging;
        return (this.secondCount > 0);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool ResetPositions()
    {
        this.currentIndex = -1;
        this.secondIndex = -1;
        return true;
    }

    /// <summary>
    /// After a reset with secondCount 2, the calls return true, true, then false, with currentIndex
    /// at 2.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool MoveNext()
    {
        bool hasNext;
        if (this.mode == EnumerationMode.SocialMedia)
        {
            int num = this.currentIndex + 1;
            this.currentIndex = num;
            hasNext = (num < this.firstCount);
        }
        else
        {
            if (this.mode != EnumerationMode.InstantMessaging)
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

    public virtual unsafe void ReportCurrentItem()
    {
        // GetEntryAt gives null, and so 0 here, when the cursor sits outside the selected list.
        long attachInfo = (long)this.GetEntryAt(this.currentIndex);
        Module1.c(this.targetHandle, 273u, 9962uL, attachInfo);
        GC.KeepAlive(this);
    }

    public virtual unsafe void ReportCompletion()
    {
        // High 16 bits carry the truncated mode and low bits carry 9963; a mode value of 3 gives
        // 196608 + 9963 = 206571.
        Module1.c(this.targetHandle, 273u, (uint)((ushort)this.mode << 16 | 9963), 0L);
        GC.KeepAlive(this);
    }

    public virtual string GetCurrentPath()
    {
        string result = this.tempFolderPath;
        return result;
    }

    /// <summary>
    /// The first non-null pointer wins; a zero IntPtr does not fill the slot.
    /// </summary>
    public virtual unsafe void SetWzAddrBook(IntPtr addressBookPointer)
    {
        if (this.addrBookPointer == null)
        {
            this.addrBookPointer = addressBookPointer.ToPointer();
        }
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Checks -1 first because ResetPositions leaves the cursor there.
    /// </summary>
    private unsafe ProviderEntry* GetEntryAt(int index)
    {
        EnumerationMode currentMode = this.mode;
        ProviderEntry* result;
        if (currentMode == EnumerationMode.SocialMedia && index > -1 && index < this.firstCount)
        {
            long elem = this.firstItems[index];
            GC.KeepAlive(this);
            result = (ProviderEntry*)elem;
        }
        else
        {
            if (currentMode == EnumerationMode.InstantMessaging && index > -1 && index < this.secondCount)
            {
                long elem = this.secondItems[index];
                GC.KeepAlive(this);
                result = (ProviderEntry*)elem;
            }
            else
            {
                GC.KeepAlive(this);
                result = null;
            }
        }
        return result;
    }

    protected virtual void Dispose4([MarshalAs(UnmanagedType.U1)] bool disposing)
    {
        if (disposing)
        {
            this.ReleaseItems();
        }
    }

    public void Dispose()
    {
        // A second Dispose only clears the already empty lists.
        this.Dispose4(true);
        GC.SuppressFinalize(this);
        GC.KeepAlive(this);
    }
}
