using System;
using System.Runtime.InteropServices;

namespace EldaRex
{
    /// <summary>
    /// The native download list object a pane hands the host (three pointer-sized slots: its vtable,
    /// then its WXFDownloadList4 part one pointer in, whose GCHandle is two pointers in; 12 bytes in
    /// a 32-bit process, 24 in a 64-bit one). The pane sets the handle's target to its managed list
    /// and sends the address of the WXFDownloadList4 part (V215: of the object); the host takes the
    /// object over and frees the handle and the block.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    internal unsafe struct CloudDownloadList
    {
        IntPtr vtable_;
        WXFDownloadList4 list_;

        /// <summary>
        /// Constructs the list in place in raw memory: no managed list yet, a handle for it.
        /// </summary>
        public static CloudDownloadList* Construct(CloudDownloadList* memory)
        {
            CloudStoragePicker.DownloadList none = null;
            memory->vtable_ = IntPtr.Zero;
            memory->list_ = new WXFDownloadList4(ref none);
            return memory;
        }
    }
}

/// <summary>
/// The module's native list functions (C++ globals) as 036's PaneUI copy calls them.
/// </summary>
internal static unsafe class NativeHelpers
{
    public static void* New(uint size)
    {
        return Module1.@new(size);
    }

    public static EldaRex.CloudDownloadList* ConstructCloudDownloadList(EldaRex.CloudDownloadList* memory)
    {
        return EldaRex.CloudDownloadList.Construct(memory);
    }

    public static void Delete(void* p)
    {
        Module1.delete(p);
    }
}

/// <summary>
/// The module's native list factory as 036's V230 copy calls it.
/// </summary>
internal static unsafe class NativeModule
{
    public static EldaRex.CloudDownloadList* CreateCloudDownloadList()
    {
        return EldaRex.CloudDownloadList.Construct((EldaRex.CloudDownloadList*)Module1.@new((uint)sizeof(EldaRex.CloudDownloadList)));
    }
}

internal static unsafe partial class Module1
{
    /// <summary>The C++ operator new: a block of the native heap.</summary>
    public static void* @new(uint size)
    {
        return (void*)Marshal.AllocHGlobal((int)size);
    }

    /// <summary>The C++ operator delete.</summary>
    public static void delete(void* p)
    {
        Marshal.FreeHGlobal((IntPtr)p);
    }

    /// <summary>Constructs a CloudDownloadList in place (036's V250 copy).</summary>
    public static EldaRex.CloudDownloadList* amm(EldaRex.CloudDownloadList* memory)
    {
        return EldaRex.CloudDownloadList.Construct(memory);
    }
}

internal unsafe partial class NativeMethods
{
    /// <summary>Constructs a CloudDownloadList in place (036's V215 copy).</summary>
    public static void* ConstructCloudDownloadListV215(void* memory)
    {
        return EldaRex.CloudDownloadList.Construct((EldaRex.CloudDownloadList*)memory);
    }

    /// <summary>Constructs a CloudDownloadList in place (036's V220 copy).</summary>
    public static void* ConstructCloudDownloadListV220(void* memory)
    {
        return EldaRex.CloudDownloadList.Construct((EldaRex.CloudDownloadList*)memory);
    }
}
