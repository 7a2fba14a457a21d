namespace CloudStoragePicker.V220.WPFUI
{
    /// <summary>
    /// autoHide true means the scroll bar hides itself, false keeps it shown.
    /// </summary>
    public delegate void ModeChanged(bool autoHide);
}
