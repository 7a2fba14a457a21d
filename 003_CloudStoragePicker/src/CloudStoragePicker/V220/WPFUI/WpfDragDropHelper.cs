using System;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using IComDataObject = System.Runtime.InteropServices.ComTypes.IDataObject;

namespace CloudStoragePicker.V220.WPFUI
{
    /// <summary>
    /// The list views' drag-out helpers: the shell's drag image and the drop-effect formats the
    /// source and the target exchange through the data object (the same formats as the other
    /// pane versions use).
    /// </summary>
    internal static class WpfDragDropHelper
    {
        private static readonly NativeMethods.DragDropHelper DragDropHelper = new NativeMethods.DragDropHelper();

        private static readonly short CF_PERFORMEDDROPEFFECT = (short)NativeMethods.RegisterClipboardFormat("Performed DropEffect");
        private static readonly short CF_PREFERREDDROPEFFECT = (short)NativeMethods.RegisterClipboardFormat("Preferred DropEffect");
        private static readonly short CF_INTERNALDROPEFFECT = (short)NativeMethods.RegisterClipboardFormat("Quavotor Internal DropEffect");

        /// <summary>
        /// Lets the shell helper build the drag image from the window that hosts the visual.
        /// </summary>
        public static void InitDrag(WPFDataObject dataObject, Visual visual)
        {
            var hwndSource = PresentationSource.FromVisual(visual) as HwndSource;
            NativeMethods.POINT offset;
            offset.x = offset.y = 0;
            ((NativeMethods.IDragSourceHelper)DragDropHelper).InitializeFromWindow(hwndSource.Handle, ref offset, dataObject);
        }

        /// <summary>
        /// Whether the drop target marked the drop as one inside this program.
        /// </summary>
        public static bool CheckInternalDrop(this IComDataObject dataObject)
        {
            var query = Format(CF_INTERNALDROPEFFECT);
            return dataObject.QueryGetData(ref query) == 0;
        }

        /// <summary>
        /// The effect the drop target reports it performed; None when it reports none.
        /// </summary>
        public static DragDropEffects CheckPerformedEffect(this IComDataObject dataObject)
        {
            var query = Format(CF_PERFORMEDDROPEFFECT);
            if (dataObject.QueryGetData(ref query) != 0)
                return DragDropEffects.None;
            STGMEDIUM medium;
            try
            {
                dataObject.GetData(ref query, out medium);
            }
            catch (Exception)
            {
                return DragDropEffects.None;
            }
            try
            {
                if (medium.tymed != TYMED.TYMED_HGLOBAL || medium.unionmember == IntPtr.Zero)
                    return DragDropEffects.None;
                var pdwEffect = NativeMethods.GlobalLock(medium.unionmember);
                if (pdwEffect == IntPtr.Zero)
                    return DragDropEffects.None;
                try
                {
                    return (DragDropEffects)Marshal.ReadInt32(pdwEffect);
                }
                finally
                {
                    NativeMethods.GlobalUnlock(medium.unionmember);
                }
            }
            finally
            {
                NativeMethods.ReleaseStgMedium(ref medium);
            }
        }

        /// <summary>
        /// Tells the drop target which effect the source prefers.
        /// </summary>
        public static void SetPerferredEffect(this IComDataObject dataObject, DragDropEffects effect)
        {
            var format = Format(CF_PREFERREDDROPEFFECT);
            var pdwEffect = Marshal.AllocHGlobal(4);
            Marshal.WriteInt32(pdwEffect, (int)effect);
            var medium = new STGMEDIUM { pUnkForRelease = null, unionmember = pdwEffect, tymed = TYMED.TYMED_HGLOBAL };
            try
            {
                // The data object takes the medium over (fRelease), so it frees the memory.
                dataObject.SetData(ref format, ref medium, true);
            }
            catch (Exception)
            {
                Marshal.FreeHGlobal(pdwEffect);
            }
        }

        private static FORMATETC Format(short format)
        {
            return new FORMATETC { cfFormat = format, dwAspect = DVASPECT.DVASPECT_CONTENT, lindex = -1, ptd = IntPtr.Zero, tymed = TYMED.TYMED_HGLOBAL };
        }
    }
}
