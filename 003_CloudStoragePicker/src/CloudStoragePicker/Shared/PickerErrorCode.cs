namespace CloudStoragePicker
{
    /// <summary>
    /// How a picker dialog (PickerManager.Open) ended.
    /// </summary>
    public enum PickerErrorCode
    {
        PEC_Success = 0,
        PEC_Cancel = 1,
    }
}
