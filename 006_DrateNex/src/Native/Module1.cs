using System;
using System.Runtime.InteropServices;

/// <summary>
/// A native window handle (the host's HWND), used by pointer only.
/// </summary>
internal struct HWND__
{
}

/// <summary>
/// The module's native functions (the C++ half of the bridge, global functions of the <c>&lt;Module&gt;</c>
/// class) as the managed classes call them: the window messages go through user32 as in the
/// native code, memory through the process heap.
/// </summary>
internal static unsafe partial class Module1
{
    [DllImport("user32.dll", EntryPoint = "SendMessageW")]
    static extern IntPtr User32SendMessageW(IntPtr hWnd, uint msg, UIntPtr wParam, IntPtr lParam);

    [DllImport("user32.dll", EntryPoint = "PostMessageW")]
    static extern int User32PostMessageW(IntPtr hWnd, uint msg, UIntPtr wParam, IntPtr lParam);

    public static int SendMessageW(HWND__* hWnd, uint msg, uint wParam, uint lParam)
    {
        return (int)User32SendMessageW((IntPtr)hWnd, msg, (UIntPtr)wParam, (IntPtr)lParam);
    }

    public static int SendMessageW(HWND__* hWnd, uint msg, uint wParam, int lParam)
    {
        return (int)User32SendMessageW((IntPtr)hWnd, msg, (UIntPtr)wParam, (IntPtr)lParam);
    }

    public static int SendMessageW(HWND__* hWnd, uint msg, uint wParam, void* lParam)
    {
        return (int)User32SendMessageW((IntPtr)hWnd, msg, (UIntPtr)wParam, (IntPtr)lParam);
    }

    /// <summary>The send with the message's full widths (037's x64 notification managers).</summary>
    public static long SendMessage(HWND__* hWnd, uint msg, ulong wParam, long lParam)
    {
        return (long)User32SendMessageW((IntPtr)hWnd, msg, (UIntPtr)wParam, (IntPtr)lParam);
    }

    public static int PostMessageW(HWND__* hWnd, uint msg, uint wParam, int lParam)
    {
        return User32PostMessageW((IntPtr)hWnd, msg, (UIntPtr)wParam, (IntPtr)lParam);
    }

    /// <summary>Frees a block of the native heap (the C++ free).</summary>
    public static void hq(void* p)
    {
        Marshal.FreeHGlobal((IntPtr)p);
    }
}

/// <summary>
/// The module's message helper as the MiveRa notification managers call it (the same user32 send
/// as Module1.SendMessageW).
/// </summary>
internal static unsafe class Common
{
    public static IntPtr SendMessage(HWND__* hWnd, uint msg, IntPtr wParam, IntPtr lParam)
    {
        return (IntPtr)Module1.SendMessageW(hWnd, msg, (uint)(long)wParam, (void*)lParam);
    }
}
