/*
 * Every drag-and-drop step of V225's lists is forwarded unchanged to V230's helper, so both
 * versions share one set of drag handling and data-object handling. The only added work is in
 * GetDragSource, which narrows the source V230 stores to V225's IWPFDragSource.
 */
using System.Windows;
using System.Windows.Media;
using IComDataObject = System.Runtime.InteropServices.ComTypes.IDataObject;
using Helper = CloudStoragePicker.V230.WPFUI.WpfDragDropHelper;

namespace CloudStoragePicker.V225.WPFUI
{
    /// <summary>
    /// V225's drags go through V230's helper; only the drag source read back is V225's.
    /// </summary>
    internal static class WpfDragDropHelper
    {
        public static void InitDrag(WPFDataObject dataObject, Visual visual) { Helper.InitDrag(dataObject, visual); }
        public static void DragEnter(DragEventArgs e, Visual visual, IInputElement relativeTo) { Helper.DragEnter(e, visual, relativeTo); }
        public static void DragOver(DragEventArgs e, IInputElement relativeTo) { Helper.DragOver(e, relativeTo); }
        public static void Drop(DragEventArgs e, IInputElement relativeTo) { Helper.Drop(e, relativeTo); }
        public static void DragLeave() { Helper.DragLeave(); }
        public static void SetShellRelatedProtocolData(IComDataObject dataObject, DragDropEffects effect) { Helper.SetShellRelatedProtocolData(dataObject, effect); }
        public static bool CheckInternalDrop(IComDataObject dataObject) { return Helper.CheckInternalDrop(dataObject); }
        public static void SetPerferredEffect(IComDataObject dataObject, DragDropEffects effect) { Helper.SetPerferredEffect(dataObject, effect); }
        public static DragDropEffects CheckPerformedEffect(IComDataObject dataObject) { return Helper.CheckPerformedEffect(dataObject); }
        public static string GetDownloadFolder(IComDataObject dataObject) { return Helper.GetDownloadFolder(dataObject); }
        public static bool IsInprocessData(IComDataObject dataObject) { return Helper.IsInprocessData(dataObject); }
        /// <summary>
        /// The as cast gives null both when V230's helper returns no source and when the stored
        /// source is not a V225 IWPFDragSource, so callers must check for null before using it.
        /// </summary>
        public static IWPFDragSource GetDragSource(IComDataObject dataObject) { return Helper.DragSourceObject(dataObject) as IWPFDragSource; }
    }
}
