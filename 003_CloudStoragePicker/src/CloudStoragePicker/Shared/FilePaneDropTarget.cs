using System;
using System.Windows;

namespace CloudStoragePicker
{
    /// <summary>
    /// Drops on a file pane's cloud page (its list, a folder row, a tab showing it): files and
    /// folders dragged in (from the pane's own lists too, which hand them on as files) are copied
    /// into the folder dropped on, or moved when Shift is held.
    /// </summary>
    public static class FilePaneDropTarget
    {
        public static DragDropEffects Effects(DragEventArgs e, IPickerFolder target)
        {
            if (target == null || !e.Data.GetDataPresent(DataFormats.FileDrop))
                return DragDropEffects.None;
            return (e.KeyStates & DragDropKeyStates.ShiftKey) != 0 ? DragDropEffects.Move : DragDropEffects.Copy;
        }

        /// <summary>
        /// Copies or moves the dropped files into the folder; false when the drop is refused.
        /// </summary>
        public static bool Drop(IntPtr owner, DragEventArgs e, IPickerFolder target)
        {
            var effects = Effects(e, target);
            e.Effects = effects;
            if (effects == DragDropEffects.None)
                return false;
            var items = FilePaneCloudOperations.LocalItems((string[])e.Data.GetData(DataFormats.FileDrop));
            string[] names;
            return items.Count > 0 && PickerManager.Instance.MoveCopyFile(owner, items, target, effects == DragDropEffects.Move,
                MoveCopyOptions.AutoRename | MoveCopyOptions.DragNDrop, out names);
        }
    }
}
