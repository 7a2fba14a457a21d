/*
 * Connects native code to managed tool objects. Native structures hold GCHandle values as 32-bit
 * ints; the helpers here resolve those handles to IGalroVelBase or BGTNotificationList objects and
 * forward each call, giving false, zero or a default when the handle holds nothing of that type. A
 * second group copies, resets, fills and moves fixed-layout records of 8260 and 8268 bytes whose
 * text fields are wide-character strings at fixed offsets, and also pointer arrays reached through
 * begin and end pointers at offsets 12 and 16 of a container. A third group keeps load and unload
 * counts. InitializeBridge stores a failure message in a bridge handle, counts the load inside a
 * constrained region, and on error rolls the count back through OnUnloadException before throwing.
 * OnDomainUnload uses an interlocked guard so at most one unload pass runs until ResetUnloadGuard
 * clears it.
 */
using System;
using System.Diagnostics;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading;
using GalroVel;

internal partial class Module1
{
  /// <summary>
  /// FixedAddressValueType keeps each of these statics at one fixed address. The first
  /// OnDomainUnload call that gets past the PendingCount check sets UnloadGuard to 1 through
  /// Interlocked.Exchange. Only ResetUnloadGuard puts it back to 0.
  /// </summary>
  [FixedAddressValueType]
  internal static int UnloadGuard;
  /// <summary>
  /// The four ahs.a handle fields are only ever reset to their default value in this file, by the
  /// Clear helpers.
  /// </summary>
  [FixedAddressValueType]
  internal static ahs.a DefaultHandle;
  [FixedAddressValueType]
  internal static bool IsInitialized;
  [FixedAddressValueType]
  internal static ahs.a SecondHandle;
  /// <summary>
  /// While this is 0, OnDomainUnload returns at once and touches neither the guard nor the counter.
  /// </summary>
  [FixedAddressValueType]
  internal static int PendingCount;
  [FixedAddressValueType]
  internal static ahs.a FirstHandle;
  [FixedAddressValueType]
  internal static ahs.a ThirdHandle;
  /// <summary>
  /// AllocateSecondBuffer sets this to 32, the number of 4-byte slots in its 128-byte block.
  /// </summary>
  [FixedAddressValueType]
  internal static uint BufferSize;
  /// <summary>
  /// Holds the value returned by EncodeNativePointer, not the raw HGlobal address. The copy field
  /// below starts out equal to it.
  /// </summary>
  [FixedAddressValueType]
  internal static unsafe delegate*<void>* BufferPointer;
  [FixedAddressValueType]
  internal static unsafe delegate*<void>* BufferPointerCopy;
  /// <summary>
  /// Holds a GCHandle converted with GCHandle.ToIntPtr by EnsureStoredObject. GetStoredValue treats
  /// null as no stored object.
  /// </summary>
  [FixedAddressValueType]
  internal static unsafe void* StoredObjectPointer;
  /// <summary>
  /// Counts EnsureStoredObject calls since the stored object was created. DecrementUsage calls x
  /// when the count drops to 0.
  /// </summary>
  [FixedAddressValueType]
  internal static int UsageCount;

  /// <summary>
  /// For the ThisCall imports, the first pointer argument is passed as the native this pointer of
  /// the object being worked on.
  /// </summary>
  [DllImport("", CallingConvention = CallingConvention.ThisCall, EntryPoint = "#4654", SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern unsafe agq* AssignNativeString(agq* p0, agq* p1);

  [DllImport("", CallingConvention = CallingConvention.ThisCall, EntryPoint = "#4846", SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern unsafe void DestroyNativeString(agq* p0);

  /// <summary>
  /// GetBufferPointer uses this on the native string embedded at offset 12 of a buffer.
  /// </summary>
  [DllImport("", CallingConvention = CallingConvention.ThisCall, EntryPoint = "#4871", SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern unsafe sbyte* GetNativeStringData(agq* p0);

  /// <summary>
  /// This file calls it as (destination, capacity in characters, source). The capacities 260, 1000,
  /// 51 and 1025 match the field widths of the record layouts below.
  /// </summary>
  [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "#4777", SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern unsafe int CopyWideString(char* p0, uint p1, char* p2);

  /// <summary>
  /// Release and the Free and Destroy helpers each pass a raw block pointer here.
  /// </summary>
  [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "#4531", SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern unsafe void FreeMemory(void* p0);

  [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "#4649", SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern unsafe void FreeArray(void* p0);

  [DllImport("", CallingConvention = CallingConvention.ThisCall, EntryPoint = "#5083", SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern unsafe ahn* AssignNativeValue(ahn* p0, ahn* p1);

  [DllImport("", CallingConvention = CallingConvention.ThisCall, EntryPoint = "#5053", SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern unsafe void DestroyNativeValue(ahn* p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [SuppressUnmanagedCodeSecurity]
  public static extern unsafe void* GetNativeContext();

  [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "#5105", SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern void ExitWithCode(int p0);

  [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
  [SuppressUnmanagedCodeSecurity]
  public static extern void TerminateNative();

  [DllImport("", CallingConvention = CallingConvention.StdCall, EntryPoint = "#5150", SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern void RaiseNativeCode(uint p0);

  /// <summary>
  /// InitializeBridge passes the message stored in the bridge handle together with the exception it
  /// caught, or null for a non-Exception throw.
  /// </summary>
  [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "#5586", SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern void ThrowModuleLoadException(string p0, Exception p1);

  [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "#4750", SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern void ThrowModuleLoadFailure(string p0);

  [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "#5236", SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern void RunNativeCleanup();

  /// <summary>
  /// OnUnloadException passes the exception it was given plus the one thrown while rolling back.
  /// </summary>
  [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "#4910", SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern void ThrowNestedModuleLoadException(Exception p0, Exception p1);

  /// <summary>
  /// RegisterUnloadHandlers hands OnDomainUnload to this import as an EventHandler.
  /// </summary>
  [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "#5431", SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern void RegisterModuleUninitializer(EventHandler p0);

  /// <summary>
  /// ShutdownBridge calls this only inside the branch that then clears the flag it tested.
  /// </summary>
  [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "#5492", SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern void RunNativeTerminators();

  [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "#4732", SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern unsafe int InitializeNativeTable(ahx* p0);

  [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "#3723", SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern void ReportNativeFailure();

  [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "#5011", SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern unsafe void* AllocateMemory(uint p0);

  /// <summary>
  /// AllocateFirstBuffer and AllocateSecondBuffer keep only the value returned here, never the raw
  /// block address.
  /// </summary>
  [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "#5134", SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern unsafe void* EncodeNativePointer(void* p0);

  [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "#5129", SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern unsafe void* DecodeNativePointer(void* p0);

  [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "#5087", SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern unsafe void* GetEncodedNullPointer();

  [DllImport("", CallingConvention = CallingConvention.ThisCall, EntryPoint = "#5364", SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern unsafe agq* AssignNativeStringFromChars(agq* p0, sbyte* p1);

  [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "#4595", SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern int GetNativeStatus();

  [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "#4636", SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern unsafe int CheckNativePointer(void* p0);

  [DllImport("", CallingConvention = CallingConvention.StdCall, EntryPoint = "#5261", SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern unsafe void InvokeNativeWithData(void* p0, ag3* p1);

  [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "#4870", SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern unsafe void SetNativeValue(void* p0, int p1);

  [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "#5057", SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern unsafe int InvokeNativeCallback(void* p0, void* p1, int p2, void* p3);

  /// <summary>
  /// The container accessors below call this when a bounds, ordering or owner check fails.
  /// </summary>
  [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "#5567", SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern void ReportInvalidParameter();

  [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "#5158", SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern unsafe int CompareNativePointers(void* p0, void* p1);

  [DllImport("", CallingConvention = CallingConvention.ThisCall, EntryPoint = "#5366", SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern unsafe ahn* AssignNativeValueFromChars(ahn* p0, sbyte** p1);

  [DllImport("", CallingConvention = CallingConvention.ThisCall, EntryPoint = "#5554", SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern unsafe ahn* CreateNativeValue(ahn* p0);

  [DllImport("", CallingConvention = CallingConvention.ThisCall, EntryPoint = "#4856", SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern unsafe sbyte* GetNativeValueData(ahn* p0);

  [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "#5576", SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern unsafe int CopyWideStringCount(char* p0, uint p1, char* p2, uint p3);

  /// <summary>
  /// Called as (destination, destination size, source, byte count). Both copy helpers pass the same
  /// size twice.
  /// </summary>
  [DllImport("", CallingConvention = CallingConvention.Cdecl, EntryPoint = "#4820", SetLastError = true)]
  [MethodImpl(MethodImplOptions.Unmanaged)]
  [SuppressUnmanagedCodeSecurity]
  public static extern unsafe int MoveMemory(void* p0, uint p1, void* p2, uint p3);

  /// <summary>
  /// Copies a 4-byte header and then two 260-character strings. The first string sits at offset 4
  /// and the second at 524, which is 4 + 260 * 2 bytes. Unlike CopyFileRecord, there is no
  /// self-copy check.
  /// </summary>
  [SpecialName]
  internal static unsafe agi* CopyPathPair(agi* target, agi* source)
  {
    *(int*)target = *(int*)source;
    Module1.CopyWideString((char*) (IntPtr) ((IntPtr) target + 4).ToPointer(), 260U, (char*) (IntPtr) ((IntPtr) source + 4).ToPointer());
    Module1.CopyWideString((char*) (IntPtr) ((IntPtr) target + 524).ToPointer(), 260U, (char*) (IntPtr) ((IntPtr) source + 524).ToPointer());
    return target;
  }

  /// <summary>
  /// A file record is a 4-byte header followed by five wide strings. Counting width times 2 bytes
  /// from offset 4 gives 1000 chars (4 to 2004), 51 chars (2004 to 2106) and three 1025-char fields
  /// at 2106, 4156 and 6206. The last field ends at 8256, where the larger record types keep their
  /// extra bytes.
  /// </summary>
  internal static unsafe agj* CopyFileRecord(agj* target, agj* source)
  {
    // Assigning a record to itself returns it unchanged without copying anything.
    if (source != target)
    {
      *(int*)target = *(int*)source;
      Module1.CopyWideString((char*) (IntPtr) ((IntPtr) target + 4).ToPointer(), 1000U, (char*) (IntPtr) ((IntPtr) source + 4).ToPointer());
      Module1.CopyWideString((char*) (IntPtr) ((IntPtr) target + 2004).ToPointer(), 51U, (char*) (IntPtr) ((IntPtr) source + 2004).ToPointer());
      Module1.CopyWideString((char*) (IntPtr) ((IntPtr) target + 2106).ToPointer(), 1025U, (char*) (IntPtr) ((IntPtr) source + 2106).ToPointer());
      Module1.CopyWideString((char*) (IntPtr) ((IntPtr) target + 4156).ToPointer(), 1025U, (char*) (IntPtr) ((IntPtr) source + 4156).ToPointer());
      Module1.CopyWideString((char*) (IntPtr) ((IntPtr) target + 6206).ToPointer(), 1025U, (char*) (IntPtr) ((IntPtr) source + 6206).ToPointer());
    }
    return target;
  }

  /// <summary>
  /// An entry is a file record plus two bytes at 8256 and 8257, within the 8260-byte stride used by
  /// GetEntryAt. The header is written here and again inside CopyFileRecord, so it is still copied
  /// when target equals source, a case CopyFileRecord skips.
  /// </summary>
  [SpecialName]
  internal static unsafe agk* CopyEntryRecord(agk* target, agk* source)
  {
    *(int*)target = *(int*)source;
    Module1.CopyFileRecord((agj*) target, (agj*) source);
    *(sbyte*) ((IntPtr) target + 8256) = *(sbyte*) ((IntPtr) source + 8256);
    *(sbyte*) ((IntPtr) target + 8257) = *(sbyte*) ((IntPtr) source + 8257);
    return target;
  }

  /// <summary>
  /// The buffer embeds a native string object at offset 12. This returns that string's character
  /// data.
  /// </summary>
  internal static unsafe sbyte* GetBufferPointer(agp* buffer)
  {
    return Module1.GetNativeStringData((agq*) ((IntPtr) buffer + 12));
  }

  /// <summary>
  /// The reference count lives at offset 8 of the tool and is shared with Release.
  /// </summary>
  internal static unsafe void AddRef(agt* tool)
  {
    *(int*) ((IntPtr) tool + 8) = *(int*) ((IntPtr) tool + 8) + 1;
  }

  /// <summary>
  /// Release worked through: a count of 2 becomes 1 and the method returns. A count of 1 becomes 0,
  /// n runs on the tool, and then the tool memory is freed. A count already at 0 or below is left
  /// unchanged, so extra Release calls do nothing.
  /// </summary>
  internal static unsafe void Release(agt* tool)
  {
    int count;
    if ((count = *(int*) ((IntPtr) tool + 8)) <= 0)
      return;
    int remaining;
    *(int*) ((IntPtr) tool + 8) = remaining = count - 1;
    if (remaining != 0)
      return;
    Module1.n(tool);
    Module1.FreeMemory((void*) tool);
  }

  /// <summary>
  /// Reuses the GCHandle whose value sits at bridge+4. Its target is cleared first and then
  /// replaced with a new tool built from the string read from fi. When er is true the tool is a
  /// GalroVelFileCleaner; otherwise it is a GalroVelEx. Both are stored through the same handle.
  /// </summary>
  internal static unsafe void CreateBridgeTarget(agu* bridge)
  {
    IntPtr handlePointer = new IntPtr(*(int*) ((IntPtr) bridge + 4));
    GCHandle previousHandle = (GCHandle) handlePointer;
    previousHandle.Target = (object) null;
    string argument = new string(Module1.fi);
    IGalroVelBase tool;
    if (Module1.er)
    {
      tool = (IGalroVelBase) new GalroVelFileCleaner(argument);
      GCHandle cleanerHandle = (GCHandle) new IntPtr(*(int*) ((IntPtr) bridge + 4));
      cleanerHandle.Target = (object) tool;
    }
    else
    {
      tool = (IGalroVelBase) new GalroVelEx(argument);
      GCHandle toolHandle = (GCHandle) new IntPtr(*(int*) ((IntPtr) bridge + 4));
      toolHandle.Target = (object) tool;
    }
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal static bool IsUninitialized()
  {
    // True when dw equals uint.MaxValue, or when dq is anything but uint.MaxValue, or when dw is
    // neither 0 nor 1. So it is false only for dq == uint.MaxValue with dw equal to 0 or 1.
    return Module1.dw == uint.MaxValue || Module1.dq != uint.MaxValue || Module1.dw != 1U && Module1.dw != 0U;
  }

  /// <summary>
  /// Has the same int(void*) shape as ShutdownBridge and always returns 0.
  /// </summary>
  internal static unsafe int KeepObjectAlive(void* state)
  {
    GC.KeepAlive((object) int.MaxValue);
    return 0;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal static bool ShouldDeferShutdown()
  {
    int result;
    // The result is 1 when am() holds and ba is false, or when al() holds, bc is false and dt
    // still equals its default value. Otherwise it is 0.
    if (Module1.am() && !Module1.ba || Module1.al() && !Module1.bc && Module1.dt == default (ahv))
      result = 1;
    else
      result = 0;
    return result != 0;
  }

  /// <summary>
  /// Each reset helper below restores one static to its default with a plain assignment and no
  /// locking.
  /// </summary>
  internal static void ResetPendingCount() => Module1.PendingCount = 0;

  internal static void ResetUnloadGuard() => Module1.UnloadGuard = 0;

  internal static void ClearInitialized() => Module1.IsInitialized = false;

  internal static void ClearFirstHandle() => Module1.FirstHandle = default (ahs.a);

  internal static void ClearSecondHandle() => Module1.SecondHandle = default (ahs.a);

  internal static void ClearThirdHandle() => Module1.ThirdHandle = default (ahs.a);

  internal static void ClearDefaultHandle() => Module1.DefaultHandle = default (ahs.a);

  /// <summary>
  /// Replaces the bridge handle's message first, so a later GetHandleTarget on this bridge returns
  /// the default-appdomain wording, and then calls aj.
  /// </summary>
  internal static unsafe void OnDefaultAppDomainLoadFailed(ahp* bridge)
  {
    Module1.SetHandleTarget((ahq*) bridge, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
    Module1.aj();
  }

  [DebuggerStepThrough]
  internal static unsafe void RegisterUnloadHandlers(ahp* bridge)
  {
    // The message is set before registration, so a failure while registering can be reported with
    // this wording.
    Module1.SetHandleTarget((ahq*) bridge, "The C++ module failed to load during registration for the unload events.\n");
    Module1.RegisterModuleUninitializer(new EventHandler(Module1.OnDomainUnload));
  }

  internal static void ReleaseReference() => Module1.p();

  /// <summary>
  /// Runs s, clears ba, and runs the native terminators only while bg is set, resetting dt and bg
  /// afterwards. It then clears bc. It returns 0 to match the callback shape.
  /// </summary>
  internal static unsafe int ShutdownBridge(void* state)
  {
    Module1.s();
    Module1.ba = false;
    if (Module1.bg)
    {
      Module1.RunNativeTerminators();
      Module1.dt = default (ahv);
      Module1.bg = false;
    }
    Module1.bc = false;
    return 0;
  }

  [PrePrepareMethod]
  [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
  internal static void OnDomainUnload(object sender, EventArgs e)
  {
    // Interlocked.Exchange returns the old guard value, so only the first caller after a reset
    // sees 0 and goes on. Every later caller returns here.
    if (Module1.PendingCount == 0 || Interlocked.Exchange(ref Module1.UnloadGuard, 1) != 0)
      return;
    // Worked example: with bd at 2, it becomes 1, p runs, and aa is skipped. With bd at 1, it
    // becomes 0, p runs, and then aa runs.
    bool last = Interlocked.Decrement(ref Module1.bd) == 0;
    Module1.p();
    if (!last)
      return;
    Module1.aa();
  }

  [DebuggerStepThrough]
  [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
  internal static unsafe void OnUnloadException(ahp* bridge, Exception exception)
  {
    // Undoes the one count taken by InitializeBridge. If that rollback throws, both the original
    // exception and the new one are passed on to ThrowNestedModuleLoadException.
    try
    {
      bool last = Interlocked.Decrement(ref Module1.bd) == 0;
      Module1.ReleaseReference();
      if (last)
        Module1.aa();
    }
    catch (Exception ex)
    {
      Module1.ThrowNestedModuleLoadException(exception, ex);
    }
    catch
    {
      Module1.ThrowNestedModuleLoadException(exception, (Exception) null);
    }
  }

  [DebuggerStepThrough]
  [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
  internal static unsafe void InitializeBridge(ahp* bridge)
  {
    // Records whether the count was taken, so the catch handlers roll back only an increment that
    // really happened.
    bool incremented = false;
    // Inside a constrained region the runtime runs the finally block without interruption by a
    // thread abort. Putting the increment and the flag there keeps them in step.
    RuntimeHelpers.PrepareConstrainedRegions();
    try
    {
      // The message is stored before any work, so either catch handler can read it back through
      // GetHandleTarget.
      Module1.SetHandleTarget((ahq*) bridge, "The C++ module failed to load.\n");
      RuntimeHelpers.PrepareConstrainedRegions();
      try
      {
      }
      finally
      {
        Interlocked.Increment(ref Module1.bd);
        incremented = true;
      }
      Module1.d(bridge);
    }
    catch (Exception ex)
    {
      // Rollback happens first, then the load failure is raised with the stored message.
      if (incremented)
        Module1.OnUnloadException(bridge, ex);
      Module1.ThrowModuleLoadException(Module1.GetHandleTarget((ahq*) bridge), ex);
    }
    catch
    {
      if (incremented)
        Module1.OnUnloadException(bridge, (Exception) null);
      Module1.ThrowModuleLoadException(Module1.GetHandleTarget((ahq*) bridge), (Exception) null);
    }
  }

  /// <summary>
  /// The bridge starts with a handle slot. This fills it with a fresh empty GCHandle, and
  /// FreeBridge undoes that.
  /// </summary>
  internal static unsafe ahp* AllocateBridge(ahp* bridge)
  {
    Module1.AllocateGCHandle((ahq*) bridge);
    return bridge;
  }

  internal static unsafe void FreeBridge(ahp* bridge) => Module1.FreeGCHandle((ahq*) bridge);

  [DebuggerStepThrough]
  internal static unsafe ahq* AllocateGCHandle(ahq* slot)
  {
    // GCHandle.Alloc(null) gives a Normal handle with no target yet. Its value is stored in the
    // slot as a 32-bit int.
    IntPtr handle = (IntPtr) GCHandle.Alloc((object) null);
    *(int*) slot = (int) handle.ToPointer();
    return slot;
  }

  /// <summary>
  /// Zeroing the slot after Free leaves it reading as empty rather than holding a freed handle
  /// value.
  /// </summary>
  [DebuggerStepThrough]
  internal static unsafe void FreeGCHandle(ahq* slot)
  {
    ((GCHandle) new IntPtr(*(int*) slot)).Free();
    *(int*) slot = 0;
  }

  /// <summary>
  /// The slot must already hold an allocated handle. The message replaces any earlier target.
  /// </summary>
  [DebuggerStepThrough]
  internal static unsafe ahq* SetHandleTarget(ahq* slot, string message)
  {
    GCHandle gcHandle = (GCHandle) new IntPtr(*(int*) slot);
    gcHandle.Target = (object) message;
    return slot;
  }

  /// <summary>
  /// A null target yields null. A target of another type makes the cast throw InvalidCastException.
  /// </summary>
  internal static unsafe string GetHandleTarget(ahq* slot) => (string) ((GCHandle) new IntPtr(*(int*) slot)).Target;

  [DebuggerStepThrough]
  internal static unsafe ValueType GetStoredValue()
  {
    // Rebuilds the GCHandle from the stored pointer and returns it boxed, or returns null when no
    // pointer was stored.
    return Module1.StoredObjectPointer != null ? (ValueType) GCHandle.FromIntPtr(new IntPtr(Module1.StoredObjectPointer)) : (ValueType) null;
  }

  [DebuggerStepThrough]
  [return: MarshalAs(UnmanagedType.U1)]
  internal static bool HasStoredObject() => Module1.y() != null;

  [DebuggerStepThrough]
  internal static unsafe void EnsureStoredObject()
  {
    // On the first call this allocates the object handle and sets the count to 0, then to 1 below.
    // Every later call only adds one, so two calls leave the count at 2.
    if (!Module1.HasStoredObject())
    {
      object o = new object();
      Module1.StoredObjectPointer = (void*) GCHandle.ToIntPtr(GCHandle.Alloc(o));
      GC.KeepAlive(o);
      Module1.UsageCount = 0;
    }
    Module1.UsageCount = Module1.UsageCount + 1;
  }

  [DebuggerStepThrough]
  [return: MarshalAs(UnmanagedType.U1)]
  internal static bool InitializeIfNeeded()
  {
    // Returns whether a stored object exists after the ensure step. It also adds one to UsageCount
    // each time it is called.
    Module1.EnsureStoredObject();
    return Module1.HasStoredObject();
  }

  [DebuggerStepThrough]
  internal static void DecrementUsage()
  {
    // From 1 this drops to 0 and x is called. Called at 0, the count becomes -1 and x is not
    // called.
    Module1.UsageCount = Module1.UsageCount - 1;
    if (Module1.UsageCount != 0)
      return;
    Module1.x();
  }

  [DebuggerStepThrough]
  internal static unsafe int AllocateFirstBuffer()
  {
    int result = 0;
    // Returns 1 only when InitializeIfNeeded succeeds. The 128-byte block holds 32 slots of 4
    // bytes, and the encoded pointer goes into two fields along with that slot count.
    if (Module1.InitializeIfNeeded())
    {
      IntPtr hglobal = Marshal.AllocHGlobal(128);
      Module1.bq = (delegate*<void>*) Module1.EncodeNativePointer(hglobal.ToPointer());
      Module1.br = Module1.bq;
      Module1.bo = 32U;
      result = 1;
    }
    return result;
  }

  [DebuggerStepThrough]
  internal static unsafe int AllocateSecondBuffer()
  {
    // Unlike AllocateFirstBuffer, this returns 1 whether or not the block was allocated.
    if (Module1.InitializeIfNeeded())
    {
      IntPtr hglobal = Marshal.AllocHGlobal(128);
      Module1.BufferPointer = (delegate*<void>*) Module1.EncodeNativePointer(hglobal.ToPointer());
      Module1.BufferPointerCopy = Module1.BufferPointer;
      Module1.BufferSize = 32U;
    }
    return 1;
  }

  /// <summary>
  /// Uses the module that contains type ah0, so tokens resolve against that module's metadata.
  /// </summary>
  [DebuggerStepThrough]
  internal static ModuleHandle GetModuleHandle() => typeof (ah0).Module.ModuleHandle;

  [DebuggerStepThrough]
  internal static unsafe delegate *<void*> ResolveFunctionPointer(delegate *<void*> methodToken)
  {
    // Reads the pointer's value as a metadata method token, resolves it in that module, and
    // returns the method's native entry point.
    return (delegate *<void*>) Module1.GetModuleHandle().ResolveMethodHandle((int) (void*) methodToken).GetFunctionPointer().ToPointer();
  }

  /// <summary>
  /// Sets the header to 1 and copies two strings of at most 260 characters to offsets 4 and 524,
  /// matching CopyPathPair.
  /// </summary>
  internal static unsafe agi* InitPathPair(agi* pair, char* firstPath, char* secondPath)
  {
    *(int*) pair = 1;
    Module1.CopyWideString((char*) (IntPtr) ((IntPtr) pair + 4).ToPointer(), 260U, firstPath);
    Module1.CopyWideString((char*) (IntPtr) ((IntPtr) pair + 524).ToPointer(), 260U, secondPath);
    return pair;
  }

  /// <summary>
  /// Empties each string by writing 0 to its first character only; the rest of each buffer is left
  /// as it was. It also zeroes the header, the byte at 8256, the int at 8260 and the bytes at 8264
  /// and 8265 of the 8268-byte record.
  /// </summary>
  internal static unsafe ahm* ResetFileRecord(ahm* record)
  {
    *(int*) record = 0;
    *(short*) ((IntPtr) record + 6206) = (short) 0;
    *(short*) ((IntPtr) record + 4156) = (short) 0;
    *(short*) ((IntPtr) record + 2106) = (short) 0;
    *(short*) ((IntPtr) record + 2004) = (short) 0;
    *(short*) ((IntPtr) record + 4) = (short) 0;
    *(sbyte*) ((IntPtr) record + 8256) = (sbyte) 0;
    *(int*) ((IntPtr) record + 8260) = 0;
    *(sbyte*) ((IntPtr) record + 8264) = (sbyte) 0;
    *(sbyte*) ((IntPtr) record + 8265) = (sbyte) 0;
    return record;
  }

  /// <summary>
  /// The same reset for the 8260-byte entry, whose extra fields are the bytes at 8256 and 8257.
  /// </summary>
  internal static unsafe agk* ResetEntryRecord(agk* entry)
  {
    *(int*) entry = 0;
    *(short*) ((IntPtr) entry + 6206) = (short) 0;
    *(short*) ((IntPtr) entry + 4156) = (short) 0;
    *(short*) ((IntPtr) entry + 2106) = (short) 0;
    *(short*) ((IntPtr) entry + 2004) = (short) 0;
    *(short*) ((IntPtr) entry + 4) = (short) 0;
    *(sbyte*) ((IntPtr) entry + 8256) = (sbyte) 0;
    *(sbyte*) ((IntPtr) entry + 8257) = (sbyte) 0;
    return entry;
  }

  /// <summary>
  /// The header comes only from CopyFileRecord here. So assigning an entry to itself copies nothing
  /// except the two flag bytes onto themselves.
  /// </summary>
  internal static unsafe agk* AssignEntryRecord(agk* target, agk* source)
  {
    Module1.CopyFileRecord((agj*) target, (agj*) source);
    *(sbyte*) ((IntPtr) target + 8256) = *(sbyte*) ((IntPtr) source + 8256);
    *(sbyte*) ((IntPtr) target + 8257) = *(sbyte*) ((IntPtr) source + 8257);
    return target;
  }

  internal static unsafe void DoNothing(void* first, void* second)
  {
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool IsEnabled(agt* tool)
  {
    // The managed tool is held by the GCHandle whose value sits at tool+4. If the handle is empty
    // or holds anything other than IGalroVelBase, the query answers false; the queries below
    // follow the same rule.
    return ((GCHandle) new IntPtr(*(int*) ((IntPtr) tool + 4))).Target is IGalroVelBase target && target.c();
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool IsActive(agt* tool)
  {
    return ((GCHandle) new IntPtr(*(int*) ((IntPtr) tool + 4))).Target is IGalroVelBase target && target.a();
  }

  /// <summary>
  /// Refresh returns no result, so a missing tool is silent.
  /// </summary>
  internal static unsafe void Refresh(agt* tool)
  {
    if (!(((GCHandle) new IntPtr(*(int*) ((IntPtr) tool + 4))).Target is IGalroVelBase target))
      return;
    target.d();
  }

  internal static unsafe aga GetFilterList(agt* tool)
  {
    // When the handle holds no tool, the default aga value is returned; otherwise the result of
    // e() is converted to aga.
    return !(((GCHandle) new IntPtr(*(int*) ((IntPtr) tool + 4))).Target is IGalroVelBase target) ? default (aga) : (aga) target.e();
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool TryGetFilter(agt* tool, char* filter, int* index)
  {
    // False when there is no tool. Otherwise the filter text and index pointer are passed
    // unchanged to a together with f()'s result.
    return ((GCHandle) new IntPtr(*(int*) ((IntPtr) tool + 4))).Target is IGalroVelBase target && Module1.a(target.f(), filter, index);
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool IsPaused(agt* tool)
  {
    return ((GCHandle) new IntPtr(*(int*) ((IntPtr) tool + 4))).Target is IGalroVelBase target && target.i();
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool HasChanges(agt* tool)
  {
    return ((GCHandle) new IntPtr(*(int*) ((IntPtr) tool + 4))).Target is IGalroVelBase target && target.j();
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool IsLocked(agt* tool)
  {
    return ((GCHandle) new IntPtr(*(int*) ((IntPtr) tool + 4))).Target is IGalroVelBase target && target.k();
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool IsStopped(agt* tool)
  {
    return ((GCHandle) new IntPtr(*(int*) ((IntPtr) tool + 4))).Target is IGalroVelBase target && target.l();
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool IsCompleted(agt* tool)
  {
    return ((GCHandle) new IntPtr(*(int*) ((IntPtr) tool + 4))).Target is IGalroVelBase target && target.m();
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool IsBusy(agt* tool)
  {
    return ((GCHandle) new IntPtr(*(int*) ((IntPtr) tool + 4))).Target is IGalroVelBase target && target.n();
  }

  internal static unsafe void ApplyConfig(agt* tool, agl* config)
  {
    // Reads the tool's BGToolConfigData from r() and hands it, along with the native tool and
    // config pointers, to a.
    if (!(((GCHandle) new IntPtr(*(int*) ((IntPtr) tool + 4))).Target is IGalroVelBase target))
      return;
    BGToolConfigData toolConfigData = target.r();
    Module1.a(tool, toolConfigData, config);
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool IsLoaded(agt* tool)
  {
    return ((GCHandle) new IntPtr(*(int*) ((IntPtr) tool + 4))).Target is IGalroVelBase target && target.s();
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool SetFileOption(agt* tool, char* path, agg* option, [MarshalAs(UnmanagedType.U1)] bool enabled, char* value)
  {
    // The native option struct reaches the tool only as an IntPtr. Path and value are copied into
    // managed strings up to their terminating zero.
    IntPtr optionPointer = new IntPtr((void*) option);
    if (!(((GCHandle) new IntPtr(*(int*) ((IntPtr) tool + 4))).Target is IGalroVelBase target))
      return false;
    return target.u(new string(path), optionPointer, enabled, new string(value));
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool GetFileTime(agt* tool, int* firstValue, int* secondValue, long* milliseconds, [MarshalAs(UnmanagedType.U1)] bool option)
  {
    if (!(((GCHandle) new IntPtr(*(int*) ((IntPtr) tool + 4))).Target is IGalroVelBase target))
      return false;
    // The out pointers are written only after v succeeds; on failure they keep their old contents.
    DateTime time = new DateTime();
    int first = 0;
    int second = 0;
    if (!target.v(ref first, ref second, ref time, option))
      return false;
    *firstValue = first;
    *secondValue = second;
    // The time is converted to UTC and counted in milliseconds from the Unix epoch. For example,
    // one second after the epoch yields 1000.
    DateTime epoch = new DateTime(1970, 1, 1);
    *milliseconds = (long) (time.ToUniversalTime() - epoch).TotalMilliseconds;
    return true;
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool IsInitialized2(agt* tool)
  {
    return ((GCHandle) new IntPtr(*(int*) ((IntPtr) tool + 4))).Target is IGalroVelBase target && target.w();
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool IsOperational(agt* tool)
  {
    return ((GCHandle) new IntPtr(*(int*) ((IntPtr) tool + 4))).Target is IGalroVelBase target && target.x();
  }

  /// <summary>
  /// An 8268-byte file record extends the base layout with a byte at 8256, an int at 8260 and bytes
  /// at 8264 and 8265, all copied after the shared fields.
  /// </summary>
  internal static unsafe ahm* AssignFileRecord(ahm* target, ahm* source)
  {
    Module1.CopyFileRecord((agj*) target, (agj*) source);
    *(sbyte*) ((IntPtr) target + 8256) = *(sbyte*) ((IntPtr) source + 8256);
    *(int*) ((IntPtr) target + 8260) = *(int*) ((IntPtr) source + 8260);
    *(sbyte*) ((IntPtr) target + 8264) = *(sbyte*) ((IntPtr) source + 8264);
    *(sbyte*) ((IntPtr) target + 8265) = *(sbyte*) ((IntPtr) source + 8265);
    return target;
  }

  internal static unsafe int GetXmlFolderCount(LordeZaProvider.WzBGTXMLFolderList* list)
  {
    // The list's begin pointer is at offset 16 (4 + 12) and its end pointer at 20. Their byte
    // difference divided by 8268 gives the element count; for example, 16536 bytes means 2
    // folders.
    return ((int) *(int*) ((IntPtr) list + 4 + 16) - (int) *(int*) ((IntPtr) list + 4 + 12)) / 8268;
  }

  internal static unsafe int GetExclFolderCount(LordeZaProvider.WzBGTExclFolderList* list)
  {
    // Same count with 8260-byte elements.
    return ((int) *(int*) ((IntPtr) list + 4 + 16) - (int) *(int*) ((IntPtr) list + 4 + 12)) / 8260;
  }

  internal static unsafe int GetFilterCount(LordeZaProvider.WzBGTFilterList* list)
  {
    // Shifting right by 2 divides by 4, the size of each element; for example, 12 bytes means 3
    // filters.
    return (int) *(int*) ((IntPtr) list + 4 + 16) - (int) *(int*) ((IntPtr) list + 4 + 12) >> 2;
  }

  internal static unsafe int GetNotificationCount(ag4* notifications)
  {
    // Returns 0 when the handle at offset 4 holds no BGTNotificationList.
    return ((GCHandle) new IntPtr(*(int*) ((IntPtr) notifications + 4))).Target is BGTNotificationList target ? target.b() : 0;
  }

  internal static unsafe void AddNotification(ag4* notifications, char* text)
  {
    // The native text is copied into a managed string before being added.
    if (!(((GCHandle) new IntPtr(*(int*) ((IntPtr) notifications + 4))).Target is BGTNotificationList target))
      return;
    target.a(new string(text));
  }

  /// <summary>
  /// Works like FreeGCHandle: it frees the handle and zeroes the slot so it reads as empty.
  /// </summary>
  [DebuggerStepThrough]
  internal static unsafe void FreeHandleSlot(agv* slot)
  {
    ((GCHandle) new IntPtr(*(int*) slot)).Free();
    *(int*) slot = 0;
  }

  /// <summary>
  /// The iterator stores the container's first word at offset 0 and the begin pointer at offset 4.
  /// If begin lies past end, ReportInvalidParameter is called first.
  /// </summary>
  internal static unsafe aib* GetBegin(aia* vector, aib* iterator)
  {
    ahm* first = (ahm*) *(int*) ((IntPtr) vector + 12);
    *(int*) iterator = 0;
    if ((uint) first > (uint) *(int*) ((IntPtr) vector + 16))
      Module1.ReportInvalidParameter();
    *(int*) iterator = *(int*) vector;
    *(int*) ((IntPtr) iterator + 4) = (int) first;
    return iterator;
  }

  /// <summary>
  /// Worked example: with three elements, the count is 24804 / 8268 = 3, so index 3 fails the
  /// check. Index 2 addresses begin + 16536.
  /// </summary>
  internal static unsafe ahm* GetElementAt(aia* vector, uint index)
  {
    if (index >= (uint) (((int) *(int*) ((IntPtr) vector + 16) - (int) *(int*) ((IntPtr) vector + 12)) / 8268))
      Module1.ReportInvalidParameter();
    return (ahm*) ((int) (index * 8268U) + *(int*) ((IntPtr) vector + 12));
  }

  /// <summary>
  /// Same iterator layout as GetBegin, for 8260-byte entries.
  /// </summary>
  internal static unsafe aid* GetFirstEntry(aic* vector, aid* iterator)
  {
    agk* first = (agk*) *(int*) ((IntPtr) vector + 12);
    *(int*) iterator = 0;
    if ((uint) first > (uint) *(int*) ((IntPtr) vector + 16))
      Module1.ReportInvalidParameter();
    *(int*) iterator = *(int*) vector;
    *(int*) ((IntPtr) iterator + 4) = (int) first;
    return iterator;
  }

  internal static unsafe agk* GetEntryAt(aic* vector, uint index)
  {
    // Worked example: index 1 addresses begin + 8260. Any index at or above (end - begin) / 8260
    // fails the check.
    if (index >= (uint) (((int) *(int*) ((IntPtr) vector + 16) - (int) *(int*) ((IntPtr) vector + 12)) / 8260))
      Module1.ReportInvalidParameter();
    return (agk*) ((int) (index * 8260U) + *(int*) ((IntPtr) vector + 12));
  }

  /// <summary>
  /// Begin iterator over an array of 4-byte pointers.
  /// </summary>
  internal static unsafe aif* GetFirstPointer(aie* vector, aif* iterator)
  {
    ah8** first = (ah8**) *(int*) ((IntPtr) vector + 12);
    *(int*) iterator = 0;
    if ((uint) first > (uint) *(int*) ((IntPtr) vector + 16))
      Module1.ReportInvalidParameter();
    *(int*) iterator = *(int*) vector;
    *(int*) ((IntPtr) iterator + 4) = (int) first;
    return iterator;
  }

  /// <summary>
  /// The end iterator uses the end pointer at offset 16. It still checks that begin does not lie
  /// past it.
  /// </summary>
  internal static unsafe aif* GetLastPointer(aie* vector, aif* iterator)
  {
    ah8** last = (ah8**) *(int*) ((IntPtr) vector + 16);
    *(int*) iterator = 0;
    if ((uint) *(int*) ((IntPtr) vector + 12) > (uint) last)
      Module1.ReportInvalidParameter();
    *(int*) iterator = *(int*) vector;
    *(int*) ((IntPtr) iterator + 4) = (int) last;
    return iterator;
  }

  internal static unsafe ah8** GetPointerAt(aie* vector, uint index)
  {
    // Element size is 4 bytes; for example, a 16-byte span holds indices 0 to 3.
    if (index >= (uint) (((int) *(int*) ((IntPtr) vector + 16) - (int) *(int*) ((IntPtr) vector + 12)) / 4))
      Module1.ReportInvalidParameter();
    return (ah8**) ((int) (index * 4U) + *(int*) ((IntPtr) vector + 12));
  }

  [return: MarshalAs(UnmanagedType.U1)]
  internal static unsafe bool ValidateEquality(ah3* left, ah3* right)
  {
    uint owner;
    // Both iterators must have a nonzero owner and the same owner. The result is true when their
    // positions at offset 4 differ.
    if ((owner = *(uint*) left) == 0U || (int) owner != *(int*) right)
      Module1.ReportInvalidParameter();
    return *(int*) ((IntPtr) left + 4) != *(int*) ((IntPtr) right + 4);
  }

  /// <summary>
  /// The first word of the block is the pointer that gets freed. The word itself is not cleared.
  /// </summary>
  internal static unsafe void FreeFirstBlock(aii* block) => Module1.FreeMemory((void*) *(int*) block);

  internal static unsafe void FreeSecondBlock(aik* block) => Module1.FreeMemory((void*) *(int*) block);

  internal static unsafe void FreeThirdBlock(aim* block) => Module1.FreeMemory((void*) *(int*) block);

  internal static unsafe ah8** CopyPointers(aie* vector, ah8** destination, uint count, ah8** value)
  {
    // Writes *value into count consecutive 4-byte slots and returns the address just past them.
    // For example, count 3 returns destination + 12; count 0 writes nothing and returns
    // destination.
    if (0U < count)
    {
      uint remaining = count;
      ah8** current = destination;
      do
      {
        remaining = remaining - 1U;
        *(int*) current = *(int*) value;
        current = (ah8**) ((IntPtr) current + 4);
      }
      while (remaining > 0U);
    }
    return (ah8**) ((IntPtr) destination + (int) (count * 4U));
  }

  /// <summary>
  /// Each Destroy helper releases the whole array block with one FreeMemory call.
  /// </summary>
  internal static unsafe void DestroyRecords(NativeRecordHeader* header, ahm* records, uint count) => Module1.FreeMemory((void*) records);

  internal static unsafe void DestroyEntries(NativeRecordDescriptor* descriptor, agk* entries, uint count) => Module1.FreeMemory((void*) entries);

  internal static unsafe void DestroyPointers(NativeRecordSlot* slot, ah8** pointers, uint count) => Module1.FreeMemory((void*) pointers);

  /// <summary>
  /// The header is written directly and then again inside CopyFileRecord, followed by the four
  /// trailing fields of the 8268-byte record.
  /// </summary>
  [SpecialName]
  internal static unsafe ahm* CopyFileRecordValue(ahm* target, ahm* source)
  {
    *(int*) target = *(int*) source;
    Module1.CopyFileRecord((agj*) target, (agj*) source);
    *(sbyte*) ((IntPtr) target + 8256) = *(sbyte*) ((IntPtr) source + 8256);
    *(int*) ((IntPtr) target + 8260) = *(int*) ((IntPtr) source + 8260);
    *(sbyte*) ((IntPtr) target + 8264) = *(sbyte*) ((IntPtr) source + 8264);
    *(sbyte*) ((IntPtr) target + 8265) = *(sbyte*) ((IntPtr) source + 8265);
    return target;
  }

  /// <summary>
  /// Fills [first, last) with copies of value at an 8260-byte stride. An empty range returns at
  /// once.
  /// </summary>
  internal static unsafe void CopyEntryRange(agk* first, agk* last, agk* value)
  {
    if (first == last)
      return;
    agk* current = first;
    do
    {
      // The offset 8257 - 1 is 8256, so each entry receives both flag bytes of value.
      Module1.CopyFileRecord((agj*) current, (agj*) value);
      *(sbyte*) ((IntPtr) current + 8257 - 1) = *(sbyte*) ((IntPtr) value + 8256);
      *(sbyte*) ((IntPtr) current + 8257) = *(sbyte*) ((IntPtr) value + 8257);
      current = (agk*) ((IntPtr) current + 8260);
    }
    while (current != last);
  }

  internal static unsafe ah8** CopyPointerRange(aie* vector, ah8** first, ah8** last, ah8** destination)
  {
    // Worked example: a 12-byte span gives a count of 3 and a size of 12, and the returned end is
    // destination + 12. An empty or negative span copies nothing.
    int count = (int) ((byte*) last - (byte*) first) >> 2;
    int size = count * 4;
    ah8** end = (ah8**) ((byte*) destination + size);
    if (count > 0)
      Module1.MoveMemory((void*) destination, (uint) size, (void*) first, (uint) size);
    return end;
  }

  internal static unsafe ah8** CopyPointerRangeBackward(ah8** first, ah8** last, ah8** destinationEnd)
  {
    // The destination is placed so it ends at destinationEnd, and its start is returned. A 12-byte
    // span yields destinationEnd - 12.
    int count = (int) ((byte*) last - (byte*) first) >> 2;
    int size = count * 4;
    ah8** destination = (ah8**) ((byte*) destinationEnd - size);
    if (count > 0)
      Module1.MoveMemory((void*) destination, (uint) size, (void*) first, (uint) size);
    return destination;
  }

  internal static unsafe agk* MoveEntryRangeForward(agk* first, agk* last, agk* destination, ahk tag, ah6 category, ahl kind)
  {
    // The result is computed up front as destination plus the whole count of 8260-byte entries.
    // Copying runs front to back, which keeps the data intact when an overlapping destination lies
    // before the source.
    agk* result = (agk*) ((byte*) destination + ((byte*) last - (byte*) first) / 8260 * 8260);
    agk* source = first;
    agk* target = destination;
    while (source != last)
    {
      Module1.CopyFileRecord((agj*) target, (agj*) source);
      *((byte*) target + 8256) = *((byte*) source + 8256);
      *((byte*) target + 8257) = *((byte*) source + 8257);
      source = (agk*) ((byte*) source + 8260);
      target = (agk*) ((byte*) target + 8260);
    }
    return result;
  }

  internal static unsafe void MoveFileRecords(ahm* first, ahm* last, ahm* value)
  {
    // Fills [first, last) with copies of value at an 8268-byte stride.
    if (first == last)
      return;
    do
    {
      Module1.CopyFileRecord((agj*) first, (agj*) value);
      *(sbyte*) ((IntPtr) first + 8256) = *(sbyte*) ((IntPtr) value + 8256);
      *(int*) ((IntPtr) first + 8260) = *(int*) ((IntPtr) value + 8260);
      *(sbyte*) ((IntPtr) first + 8264) = *(sbyte*) ((IntPtr) value + 8264);
      *(sbyte*) ((IntPtr) first + 8265) = *(sbyte*) ((IntPtr) value + 8265);
      first = (ahm*) ((IntPtr) first + 8268);
    }
    while (first != last);
  }

  internal static unsafe void CopyEntryWithRollback(NativeRecordDescriptor* descriptor, agk* target, agk* source)
  {
    void* memory = (void*) target;
    agk* entry = target;
    bool completed = false;
    try
    {
      // A null target skips the copy; completed still becomes true.
      if (target != null)
      {
        *(int*) target = *(int*) source;
        Module1.CopyFileRecord((agj*) target, (agj*) source);
        *(sbyte*) ((IntPtr) target + 8256) = *(sbyte*) ((IntPtr) source + 8256);
        *(sbyte*) ((IntPtr) target + 8257) = *(sbyte*) ((IntPtr) source + 8257);
      }
      completed = true;
    }
    finally
    {
      if (!completed)
        Module1.DoNothing((void*) entry, memory);
    }
  }

  internal static unsafe ahm* MoveFileRecordsForward(ahm* first, ahm* last, ahm* destination, ah7 tag, ah6 category, ahl kind)
  {
    // Copies front to back and returns destination advanced past the last record written. For an
    // empty range, destination is returned unchanged.
    if (first != last)
    {
      do
      {
        ahm* source = first;
        first = (ahm*) ((IntPtr) first + 8268);
        ahm* target = destination;
        destination = (ahm*) ((IntPtr) destination + 8268);
        Module1.CopyFileRecord((agj*) target, (agj*) source);
        *(sbyte*) ((IntPtr) target + 8256) = *(sbyte*) ((IntPtr) source + 8256);
        *(int*) ((IntPtr) target + 8260) = *(int*) ((IntPtr) source + 8260);
        *(sbyte*) ((IntPtr) target + 8264) = *(sbyte*) ((IntPtr) source + 8264);
        *(sbyte*) ((IntPtr) target + 8265) = *(sbyte*) ((IntPtr) source + 8265);
      }
      while (first != last);
    }
    return destination;
  }

  internal static unsafe agk* MoveEntryRangeBackward(agk* first, agk* last, agk* destinationEnd, ahk tag, ah6 category, ahl kind)
  {
    // Walks from last down to first, so the data stays intact when an overlapping destination lies
    // after the source. The returned pointer is the start of the copied block.
    agk* result = (agk*) ((byte*) destinationEnd - ((byte*) last - (byte*) first) / 8260 * 8260);
    agk* source = last;
    agk* target = destinationEnd;
    while (source != first)
    {
      source = (agk*) ((byte*) source - 8260);
      target = (agk*) ((byte*) target - 8260);
      Module1.CopyFileRecord((agj*) target, (agj*) source);
      *((byte*) target + 8256) = *((byte*) source + 8256);
      *((byte*) target + 8257) = *((byte*) source + 8257);
    }
    return result;
  }

  internal static unsafe ahm* MoveFileRecordsBackward(ahm* first, ahm* last, ahm* destinationEnd, ah7 tag, ah6 category, ahl kind)
  {
    // The backward form of the 8268-byte move. Both pointers step down before each copy, and the
    // final destinationEnd is the start of the copied block.
    if (first != last)
    {
      do
      {
        last = (ahm*) ((IntPtr) last - 8268);
        destinationEnd = (ahm*) ((IntPtr) destinationEnd - 8268);
        Module1.CopyFileRecord((agj*) destinationEnd, (agj*) last);
        *(sbyte*) ((IntPtr) destinationEnd + 8256) = *(sbyte*) ((IntPtr) last + 8256);
        *(int*) ((IntPtr) destinationEnd + 8260) = *(int*) ((IntPtr) last + 8260);
        *(sbyte*) ((IntPtr) destinationEnd + 8264) = *(sbyte*) ((IntPtr) last + 8264);
        *(sbyte*) ((IntPtr) destinationEnd + 8265) = *(sbyte*) ((IntPtr) last + 8265);
      }
      while (last != first);
    }
    return destinationEnd;
  }
}
