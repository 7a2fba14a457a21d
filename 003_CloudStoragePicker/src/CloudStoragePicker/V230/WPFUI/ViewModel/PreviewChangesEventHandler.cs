namespace CloudStoragePicker.V230.WPFUI.ViewModel
{
    /// <summary>
    /// delegation for preview changes checking events 
    /// </summary>
    /// <param name="sender">sender of preview changes event</param>
    /// <param name="e">event args</param>
    public delegate bool CheckPreviewChanges(object sender, PreviewChangesEventArgs e);
}
