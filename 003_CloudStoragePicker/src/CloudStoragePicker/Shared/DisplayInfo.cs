namespace CloudStoragePicker.PickerEntry
{
    /// <summary>
    /// What the shell shows for a file or folder: its display and type names, its icon's index in
    /// the system image list (an IconImages set maps it into its own, TransferSystemIndex), the
    /// overlay's index (-1 for none) and whether the UAC shield is drawn on it.
    /// </summary>
    public struct DisplayInfo
    {
        public string displayName;
        public string typeName;
        public int iconIndex;
        public int overlayIndex;
        public bool shield;
    }
}
