namespace CloudStoragePickerPaneUI
{
    /// <summary>
    /// A pinned item of the root page's quick access in the PaneUI versions: the pane versions'
    /// pin row (V240's name for V215's), which the pin opener (WPFPinManager) takes.
    /// </summary>
    class WpfPinEntry : CloudStoragePicker.V240.WPFUI.Model.WpfPinEntry
    {
        public WpfPinEntry(CloudStoragePicker.PickerEntry.PinFileInfo pinInfo)
            : base(pinInfo)
        {
        }
    }

    class WpfPinEntries : CloudStoragePicker.V240.WPFUI.Model.WpfPinEntries
    {
    }
}
