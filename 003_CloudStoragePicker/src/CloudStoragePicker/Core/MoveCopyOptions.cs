using System;

namespace CloudStoragePicker
{
    /// <summary>
    /// How PickerManager.MoveCopyFile treats the entries it moves or copies. AutoRename gives an
    /// entry whose name the target folder holds already a free name ("name (2).ext");
    /// OverwriteNoDialog replaces the target's entry of that name. The others are the host's
    /// dialogs, drag-and-drop, undo and recent-archive bookkeeping.
    /// </summary>
    [Flags]
    public enum MoveCopyOptions
    {
        Default = 0,
        NO = Default,
        AutoRename = 1 << 0,
        ConfirmOverwrite = 1 << 1,
        ConfirmFileDuplicationOverwrite = ConfirmOverwrite,
        OverwriteNoDialog = 1 << 2,
        DuplicatedNameReplacePolicy = 1 << 3,
        DragNDrop = 1 << 4,
        CaptureUndoAction = 1 << 5,
        DontCheckRecentArchives = 1 << 6,
    }
}
