namespace CloudStoragePicker
{
    /// <summary>
    /// A file as a picker shows it. A shortcut file names its target: TargetSystemPath, the
    /// target's shell item, and whether that target is a file or a folder on this computer.
    /// </summary>
    public interface IPickerFile : IPickerEntry
    {
        long FileSize { get; }
        string TargetSystemPath { get; }
        bool TargetIsFileSystemFile { get; }
        bool TargetIsFileSystemFolder { get; }
        ShellAPI.IShellItem TargetShellItem { get; }
    }
}
