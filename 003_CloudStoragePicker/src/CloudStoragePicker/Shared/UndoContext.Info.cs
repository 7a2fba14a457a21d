using System;
using System.Threading.Tasks;

namespace CloudStoragePicker
{
    /// <summary>
    /// What an undo step is about, where a pane names it beside the step (V225's recent-archive
    /// rename passes none).
    /// </summary>
    public interface IPickerEntryInfo
    {
    }

    public static class UndoContextInfo
    {
        /// <summary>
        /// Adds the step; the entry it is about is not kept.
        /// </summary>
        public static void AddUndoAction(this UndoContext context, Func<CloudEntryReplaceList, Task<CloudEntryReplaceList>> step, IPickerEntryInfo about)
        {
            context.AddUndoAction(step);
        }
    }
}
