/*
 * Declares the Win32 and shell calls behind the panes' drag and drop: clipboard formats registered
 * by name, global memory read from a STGMEDIUM under lock, and the shell helper that draws the
 * drag image on source and target.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace CloudStoragePicker
{
    /// <summary>
    /// The shell's drag image helpers and the clipboard-format and global-memory calls that the
    /// panes' drag and drop use.
    /// </summary>
    public static partial class NativeMethods
    {
        [StructLayout(LayoutKind.Sequential)]
        public struct POINT
        {
            public int x;
            public int y;
        }

        /// <summary>
        /// Returns the same format number in every process for the same name, or 0 on failure.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern uint RegisterClipboardFormat(string format);

        [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern int RegisterWindowMessage(string message);

        /// <summary>
        /// GlobalLock and GlobalUnlock go in pairs around reading a memory handle; GlobalSize may
        /// report more bytes than were written.
        /// </summary>
        [DllImport("kernel32.dll")]
        public static extern IntPtr GlobalLock(IntPtr hMem);

        [DllImport("kernel32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool GlobalUnlock(IntPtr hMem);

        [DllImport("kernel32.dll")]
        public static extern UIntPtr GlobalSize(IntPtr hMem);

        /// <summary>
        /// Frees a medium GetData filled, handle included, once reading is done.
        /// </summary>
        [DllImport("ole32.dll")]
        public static extern void ReleaseStgMedium(ref STGMEDIUM medium);

        /// <summary>
        /// The shell's drag-and-drop helper object (CLSID_DragDropHelper); it is both
        /// IDragSourceHelper and IDropTargetHelper.
        /// </summary>
        [ComImport]
        [Guid("4657278A-411B-11D2-839A-00C04FD918D0")]
        public class DragDropHelper
        {
        }

        /// <summary>
        /// Here and in IDropTargetHelper the method order follows the native vtable, so members
        /// can't be reordered.
        /// </summary>
        [ComImport]
        [Guid("DE5BF786-477A-11D2-839D-00C04FD918D0")]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        public interface IDragSourceHelper
        {
            void InitializeFromBitmap(IntPtr pshdi, [In, MarshalAs(UnmanagedType.Interface)] IDataObject dataObject);

            void InitializeFromWindow(IntPtr hwnd, ref POINT pt, [In, MarshalAs(UnmanagedType.Interface)] IDataObject dataObject);
        }

        [ComImport]
        [Guid("4657278B-411B-11D2-839A-00C04FD918D0")]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        public interface IDropTargetHelper
        {
            /// <summary>
            /// A drop target forwards its enter, over, leave and drop events here, with screen
            /// coordinates, so the shell draws the drag image over this window.
            /// </summary>
            void DragEnter(IntPtr hwndTarget, [In, MarshalAs(UnmanagedType.Interface)] IDataObject dataObject, ref POINT pt, int effect);

            void DragLeave();

            void DragOver(ref POINT pt, int effect);

            void Drop([In, MarshalAs(UnmanagedType.Interface)] IDataObject dataObject, ref POINT pt, int effect);

            [PreserveSig]
            uint Show([MarshalAs(UnmanagedType.Bool)] bool show);
        }
    }
}
