using System;
using System.Diagnostics;
using CloudStoragePicker.PickerEntry;

namespace CloudStoragePicker.V225.WPFUI
{
    /// <summary>
    /// The picker ids V225's pages test: the Windows zip folder's (a zip place takes only .zip and
    /// .zipx files). The core's PickerId has no such member yet.
    /// </summary>
    internal static class PickerId
    {
        public const int micrsoftzip = 21;
    }

    /// <summary>
    /// The DisableTransform policy's bits as V225's menu reads them.
    /// </summary>
    internal static class DisableTransformOperation
    {
        public const int ConvertToPDF = (int)TransformControlMenuItem.ConvertToPDF;
        public const int ResizePhotos = (int)TransformControlMenuItem.ResizePhotos;
        public const int ConvertPhotos = (int)TransformControlMenuItem.ConvertPhotos;
        public const int RemovePersonalData = (int)TransformControlMenuItem.RemovePersonalData;
    }

    /// <summary>
    /// The transforms V225's menu hands to the host (IWpfCallback.OnFilePaneTransform's number).
    /// </summary>
    public enum FilePaneTransformAction
    {
        ConvertToPDF = ItemProcessorAction.ConvertChange,
        ResizePhotos = ItemProcessorAction.ShowResizePhotos,
        RemovePersonalData = ItemProcessorAction.ShowRemovePersonalData,
        ConvertPhotos = ItemProcessorAction.ShowConvertPhotos,
    }

    internal static class LogHelper
    {
        public static void LogException(string where, Exception ex)
        {
            Trace.TraceError("{0}: {1}", where, ex);
        }
    }

    internal static class FrequentPickerFolderLoad
    {
        /// <summary>
        /// Loads the folder the frequent folder stands for; its failure (the folder gone) is thrown
        /// as it is.
        /// </summary>
        public static void LoadEntry(this FrequentPickerFolder folder)
        {
            folder.Load().GetAwaiter().GetResult();
        }
    }

    /// <summary>
    /// Where a file dropped on a folder of this computer comes from: a drop from the same drive
    /// (or network machine) moves, from another one copies.
    /// </summary>
    public static class DropPaths
    {
        /// <summary>
        /// The drive ("C:") or network machine ("\\server") of a path; empty for neither.
        /// </summary>
        public static string DiskOrMachine(string path)
        {
            if (string.IsNullOrEmpty(path))
                return string.Empty;
            if (path.StartsWith(@"\\"))
            {
                int end = path.IndexOf('\\', 2);
                return end < 0 ? path : path.Substring(0, end);
            }
            return path.Length >= 2 && path[1] == ':' ? path.Substring(0, 2).ToUpperInvariant() : string.Empty;
        }
    }
}
