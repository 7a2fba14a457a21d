namespace CloudStoragePicker.PickerEntry
{
    /// <summary>
    /// A root folder the panes' entry parser knows: entries found under it are resolved from it.
    /// </summary>
    public interface IParserRootFolderCluster : IPickerFolder
    {
    }
}
