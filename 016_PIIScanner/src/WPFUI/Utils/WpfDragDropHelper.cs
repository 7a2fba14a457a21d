/*
 * Wraps the shell's drop-target helper COM object so a WPF drop target can show the system drag
 * image and a drop description. A drop target forwards its WPF drag events to DragEnter, DragOver,
 * DragLeave and Drop in that order, passing the same element for coordinates. One helper object is
 * created on first use and shared by all calls. SetDropDescription writes the text shown with the
 * drag image into the data object through the COM IDataObject interface.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using IComDataObject = System.Runtime.InteropServices.ComTypes.IDataObject;

namespace PIIScanner.WPFUI.Utils
{
    /// <summary>
    /// Shows the shell's drag image and drop description while files are dragged over the window,
    /// through the shell drag-drop helper (IDropTargetHelper).
    /// </summary>
    internal static class WpfDragDropHelper
    {
        /// <summary>
        /// DROPIMAGETYPE values of the shell drop description.
        /// </summary>
        public enum DropImageType
        {
            Invalid = -1,
            None = 0,
            /// <summary>
            /// Copy, Move and Link take the DragDropEffects values 1, 2 and 4, so an effect value
            /// can be cast straight to this type.
            /// </summary>
            Copy = DragDropEffects.Copy,
            Move = DragDropEffects.Move,
            Link = DragDropEffects.Link,
            Label = 6,
            Warning = 7,
            NoImage = 8,
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct POINT
        {
            public int x;
            public int y;
        }

        /// <summary>
        /// Laid out to match the native structure, with Unicode text in fixed inline buffers of 260
        /// characters each, so the marshaler cuts longer strings.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct DROPDESCRIPTION
        {
            public int type;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string szMessage;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string szInsert;
        }

        /// <summary>
        /// The methods must stay in this order, because a COM interface declared this way is called
        /// by slot position, not by name.
        /// </summary>
        [ComImport, Guid("4657278B-411B-11d2-839A-00C04FD918D0"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        private interface IDropTargetHelper
        {
            void DragEnter(IntPtr hwndTarget, IComDataObject dataObject, ref POINT pt, int effect);
            void DragLeave();
            void DragOver(ref POINT pt, int effect);
            void Drop(IComDataObject dataObject, ref POINT pt, int effect);
            void Show(bool show);
        }

        /// <summary>
        /// Creating this class with new creates the shell helper object, which the Helper property
        /// then casts to IDropTargetHelper.
        /// </summary>
        [ComImport, Guid("4657278A-411B-11d2-839A-00C04FD918D0")]
        private class DragDropHelper
        {
        }

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern uint RegisterClipboardFormat(string format);

        private static IDropTargetHelper _helper;

        private static IDropTargetHelper Helper
        {
            // Created lazily on first access and kept for the rest of the process.
            get { return _helper ?? (_helper = (IDropTargetHelper)new DragDropHelper()); }
        }

        private static POINT GetPoint(DragEventArgs e, IInputElement relativeTo)
        {
            Point position = e.GetPosition(relativeTo);
            // Coordinates are truncated to whole units, so 12.7 becomes 12.
            return new POINT { x = (int)position.X, y = (int)position.Y };
        }

        public static void DragEnter(DragEventArgs e, Visual visual, IInputElement relativeTo)
        {
            POINT pt = GetPoint(e, relativeTo);
            // The native helper needs the window handle of the drop target, taken from the
            // HwndSource that hosts the visual.
            var hwndSource = PresentationSource.FromVisual(visual) as HwndSource;
            // e.Data is passed as the COM data object so the helper can read the drag image that
            // the drag source placed in it.
            Helper.DragEnter(hwndSource.Handle, (IComDataObject)e.Data, ref pt, (int)e.Effects);
        }

        public static void DragOver(DragEventArgs e, IInputElement relativeTo)
        {
            POINT pt = GetPoint(e, relativeTo);
            Helper.DragOver(ref pt, (int)e.Effects);
        }

        public static void DragLeave()
        {
            Helper.DragLeave();
        }

        public static void Drop(DragEventArgs e, IInputElement relativeTo)
        {
            POINT pt = GetPoint(e, relativeTo);
            Helper.Drop((IComDataObject)e.Data, ref pt, (int)e.Effects);
        }

        /// <summary>
        /// Puts a DROPDESCRIPTION into the data object, which the shell shows under the drag
        /// image ("%1" in message is replaced by insert).
        /// </summary>
        public static void SetDropDescription(System.Windows.IDataObject data, DropImageType type, string message, string insert)
        {
            var comData = data as IComDataObject;
            // A data object without the COM interface gets no description, and the call returns
            // quietly.
            if (comData == null)
            {
                return;
            }

            var description = new DROPDESCRIPTION { type = (int)type, szMessage = message, szInsert = insert };
            // The structure is copied into unmanaged global memory, the storage type that the
            // format below declares.
            IntPtr hGlobal = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(DROPDESCRIPTION)));
            Marshal.StructureToPtr(description, hGlobal, false);

            // The clipboard format is registered by name, which returns the same id for the same
            // name on every call; lindex -1 asks for all of the data.
            FORMATETC format = new FORMATETC
            {
                cfFormat = (short)RegisterClipboardFormat("DropDescription"),
                dwAspect = DVASPECT.DVASPECT_CONTENT,
                lindex = -1,
                ptd = IntPtr.Zero,
                tymed = TYMED.TYMED_HGLOBAL
            };
            STGMEDIUM medium = new STGMEDIUM { tymed = TYMED.TYMED_HGLOBAL, unionmember = hGlobal, pUnkForRelease = null };
            try
            {
                // fRelease true: the data object owns and frees the memory.
                comData.SetData(ref format, ref medium, true);
            }
            catch (Exception)
            {
                // When SetData fails, ownership was not handed over, so the memory is freed here.
                Marshal.FreeHGlobal(hGlobal);
            }
        }
    }
}
