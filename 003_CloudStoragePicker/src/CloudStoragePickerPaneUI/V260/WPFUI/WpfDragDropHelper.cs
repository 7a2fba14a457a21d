using System;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using CloudStoragePicker;
using ComDataObject = System.Runtime.InteropServices.ComTypes.IDataObject;

namespace CloudStoragePickerPaneUI.V260.WPFUI
{
    /// <summary>
    /// The cloud page's drop targets' helpers: the shell's drag image over the pane (its drop
    /// target helper) and the list of this pane a drag in this process came from.
    /// </summary>
    internal static class WpfDragDropHelper
    {
        private static readonly NativeMethods.IDropTargetHelper Shell = (NativeMethods.IDropTargetHelper)new NativeMethods.DragDropHelper();

        public static void DragEnter(DragEventArgs e, Visual visual, IInputElement relativeTo)
        {
            var source = PresentationSource.FromVisual(visual) as HwndSource;
            var point = At(e, relativeTo);
            if (source != null)
                Shell.DragEnter(source.Handle, (ComDataObject)e.Data, ref point, (int)e.Effects);
        }

        public static void DragOver(DragEventArgs e, IInputElement relativeTo)
        {
            var point = At(e, relativeTo);
            Shell.DragOver(ref point, (int)e.Effects);
        }

        public static void Drop(DragEventArgs e, IInputElement relativeTo)
        {
            var point = At(e, relativeTo);
            Shell.Drop((ComDataObject)e.Data, ref point, (int)e.Effects);
        }

        public static void DragLeave()
        {
            Shell.DragLeave();
        }

        public static bool IsInprocessData(ComDataObject dataObject)
        {
            return WPFDataObject.IsInProcess(dataObject);
        }

        public static IWPFDragSource GetDragSource(ComDataObject dataObject)
        {
            return WPFDataObject.DragSourceOf(dataObject) as IWPFDragSource;
        }

        /// <summary>
        /// The drag's point in the element (the shell's drop effects are WPF's, bit for bit).
        /// </summary>
        private static NativeMethods.POINT At(DragEventArgs e, IInputElement relativeTo)
        {
            var position = e.GetPosition(relativeTo);
            return new NativeMethods.POINT { x = (int)position.X, y = (int)position.Y };
        }
    }
}
