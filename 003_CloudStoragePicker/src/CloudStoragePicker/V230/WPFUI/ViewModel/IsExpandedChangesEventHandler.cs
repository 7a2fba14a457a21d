namespace CloudStoragePicker.V230.WPFUI.ViewModel
{
    /// <summary>
    /// delegation for expand changed events 
    /// </summary>
    /// <param name="sender">expand event sender</param>
    /// <param name="e">event args</param>
    public delegate void IsExpandedChanges(object sender, ExpandChangesEventArgs e);
}
