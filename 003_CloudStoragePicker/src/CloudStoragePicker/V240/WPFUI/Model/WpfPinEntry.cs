namespace CloudStoragePicker.V240.WPFUI.Model
{
    /// <summary>
    /// Row for a pinned file in this version's pin list: the pane versions' pin row (name, account text, icon) under
    /// the name V240's callers use.
    /// </summary>
    class WpfPinEntry : CloudStoragePicker.V215.WPFUI.Model.WpfPinEntry
    {
        public WpfPinEntry(CloudStoragePicker.PickerEntry.PinFileInfo pinInfo)
            : base(pinInfo)
        {
        }
    }
}
