// Stands in for the native host program's main window: the window procedure that receives the
// panes' WM_COMMAND messages (through user32, or its stand-in stubs/006_DrateNex/User32 here). It
// answers each command as the host does (the reply per command id is the host's to give; unset ids
// answer 0) and takes over the download lists the panes hand it: the list's GCHandle sits one
// pointer into its WXFDownloadList4 part (V215 hands the whole object: two pointers in); the host
// reads the managed list and frees the handle. Other blocks a command's lParam points to are read
// as the host reads them (Readers), while the pane's send lasts.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace GlueHostExample
{
    public sealed class HostWindow
    {
        public const uint WM_COMMAND = 0x0111;
        const int GWLP_WNDPROC = -4;
        const uint PM_REMOVE = 1;

        // The commands whose lParam is a download list (add, open by quick access, deletion
        // schedule add/change/is-entry/remove/update, share with the Windows charm, search inside a zip).
        static readonly HashSet<uint> ListCommands = new HashSet<uint> { 9941, 9943, 12051, 12120, 12121, 12123, 12124, 13108, 13113 };

        [UnmanagedFunctionPointer(CallingConvention.Winapi)]
        delegate IntPtr WndProc(IntPtr hWnd, uint msg, UIntPtr wParam, IntPtr lParam);

        [StructLayout(LayoutKind.Sequential)]
        struct MSG { public IntPtr hwnd; public uint message; public UIntPtr wParam; public IntPtr lParam; public uint time; public int x, y; }

        [DllImport("user32.dll")]
        static extern IntPtr SetWindowLongPtrW(IntPtr hWnd, int index, IntPtr value);
        [DllImport("user32.dll")]
        static extern int PeekMessageW(out MSG msg, IntPtr hWnd, uint first, uint last, uint remove);
        [DllImport("user32.dll")]
        static extern IntPtr DispatchMessageW(ref MSG msg);

        readonly WndProc proc;

        public IntPtr Handle { get; }

        /// <summary>The command (LOWORD of wParam), its high word, lParam, and the list it carried.</summary>
        public readonly List<Tuple<uint, uint, long, object>> Commands = new List<Tuple<uint, uint, long, object>>();

        /// <summary>What the host answers per command id.</summary>
        public readonly Dictionary<uint, int> Replies = new Dictionary<uint, int>();

        /// <summary>What the host reads from the block a command's lParam points to, per command id.</summary>
        public readonly Dictionary<uint, Func<IntPtr, object>> Readers = new Dictionary<uint, Func<IntPtr, object>>();

        /// <summary>Where a handed list keeps its GCHandle, in pointers from lParam: 1, or 2 for V215.</summary>
        public int ListHandleSlot = 1;

        public HostWindow(IntPtr handle)
        {
            Handle = handle;
            proc = OnMessage;
            SetWindowLongPtrW(handle, GWLP_WNDPROC, Marshal.GetFunctionPointerForDelegate(proc));
        }

        IntPtr OnMessage(IntPtr hWnd, uint msg, UIntPtr wParam, IntPtr lParam)
        {
            if (msg != WM_COMMAND)
                return IntPtr.Zero;
            uint w = (uint)wParam.ToUInt64();
            uint id = w & 0xFFFF;
            object list = null;
            Func<IntPtr, object> read;
            if (ListCommands.Contains(id) && lParam != IntPtr.Zero)
            {
                GCHandle handle = GCHandle.FromIntPtr(Marshal.ReadIntPtr(lParam, IntPtr.Size * ListHandleSlot));
                list = handle.Target;
                handle.Free();
            }
            else if (Readers.TryGetValue(id, out read) && lParam != IntPtr.Zero)
                list = read(lParam);
            Commands.Add(Tuple.Create(id, w >> 16, (long)lParam, list));
            int reply;
            return new IntPtr(Replies.TryGetValue(id, out reply) ? reply : 0);
        }

        /// <summary>Delivers the posted messages, as the host's message loop does.</summary>
        public void Pump()
        {
            MSG m;
            while (PeekMessageW(out m, Handle, 0, 0, PM_REMOVE) != 0)
                DispatchMessageW(ref m);
        }
    }
}
