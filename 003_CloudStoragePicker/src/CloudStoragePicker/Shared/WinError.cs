namespace CloudStoragePicker
{
    /// <summary>
    /// The HRESULT values the panes test for.
    /// </summary>
    public static class WinError
    {
        public const int S_OK = 0;
        public const int S_FALSE = 1;
    }
}
