/*
 * Declares the user32 message functions and the WM_COMMAND id that WpfCallbackV230 uses to send
 * commands to its native parent window.
 */
using System;
using System.Runtime.InteropServices;

internal static class NativeMethods
{
    internal const uint WM_COMMAND = 0x0111;

    [DllImport("user32.dll")]
    internal static extern IntPtr SendMessageW(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);

    [DllImport("user32.dll")]
    [return: MarshalAs(UnmanagedType.Bool)]
    internal static extern bool PostMessageW(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);
}
