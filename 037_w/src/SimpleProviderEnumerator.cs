/*
 * Walks two lists of native ProviderEntry pointers picked by EnumerationMode, with one shared
 * cursor, and reports to a native target through Module1.c. The constructor passes the entry array
 * and count to xe. A pass runs SelectFirstList or SelectSecondList, then ResetPositions, then
 * MoveNext with ReportCurrentItem for each step, then ReportCompletion. This class has no Dispose,
 * so the lists stay filled for the object's lifetime.
 */
using CloudStoragePicker.RALMETIA.WPFUI;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

internal partial class SimpleProviderEnumerator : IWpfNotificationManager
{
    /// <summary>
    /// The field initializer runs before the constructor body, so the list exists when xe is
    /// called.
    /// </summary>
    private readonly List<long> firstItems = new List<long>();

    private readonly List<long> secondItems = new List<long>();

    private unsafe NativeHandle* targetHandle;

    /// <summary>
    /// MoveNext and GetEntryAt use this count rather than firstItems.Count; it must not be larger
    /// than the list.
    /// </summary>
    private int firstCount;

    private int secondCount;

    private EnumerationMode mode;

    /// <summary>
    /// 0 after construction and -1 after ResetPositions; both lists share it.
    /// </summary>
    private int currentIndex;

    private int secondIndex;

    private bool optionFlag;

    private string tempFolderPath;

    private string extraText1;

    private string extraText2;

    private string extraText3;

    private string extraText4;

    /// <summary>
    /// count is narrowed to int, so a uint above int.MaxValue becomes negative.
    /// </summary>
    public unsafe SimpleProviderEnumerator(NativeHandle* target, ProviderEntry** entries, uint count)
    {
        this.targetHandle = target;
        this.firstCount = 0;
        this.secondCount = 0;
        IntPtr entriesPointer = new IntPtr((void*)entries);
        this.xe(entriesPointer, (int)count);
        GC.KeepAlive(this);
    }

    [return: MarshalAs(UnmanagedType.U1)]
    public virtual bool HasAnyItems()
    {
        return (this.firstCount > 0 || this.secondCount > 0);
    }

    /// <summary>
    /// Changes mode even when firstCount is 0; the cursor is left as it was.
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
    /// After a reset with secondCount 2, the calls return true, true, then false, leaving the
    /// cursor at 2.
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
        // 0 is sent when the cursor lies outside the selected list.
        long attachInfo = (long)this.GetEntryAt(this.currentIndex);
        Module1.c(this.targetHandle, 273u, 9962uL, attachInfo);
        GC.KeepAlive(this);
    }

    public virtual unsafe void ReportCompletion()
    {
        // A mode value of 1 yields 65536 + 9963 = 75499.
        Module1.c(this.targetHandle, 273u, (uint)((ushort)this.mode << 16 | 9963), 0L);
        GC.KeepAlive(this);
    }

    public virtual string GetCurrentPath()
    {
        string result = this.tempFolderPath;
        return result;
    }

    /// <summary>
    /// Rejects -1, the value ResetPositions gives the cursor.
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
}
