namespace CloudStoragePicker
{
    /// <summary>
    /// What a destination picked in the folder picker is for. The names the parts use for one
    /// action share a value.
    /// </summary>
    public enum SavePickerAction
    {
        SaveAs = 0,
        Copy = 1,
        PA_COPY_FILES = Copy,
        CopyTo = Copy,
        CopyHere = Copy,
        Move = 2,
        PA_MOVE_FILES = Move,
        MoveTo = Move,
        MoveHere = Move,
        MoveCopyTo = 3,
        MoveOrCopy = MoveCopyTo,
    }
}
