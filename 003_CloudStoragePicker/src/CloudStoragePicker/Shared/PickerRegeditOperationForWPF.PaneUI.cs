namespace CloudStoragePicker
{
    /// <summary>
    /// The settings the PaneUI panes read and write in the user's registry (the host's key,
    /// subkey WPF).
    /// </summary>
    public static partial class PickerRegeditOperationForWPF
    {
        /// <summary>
        /// The recent archives the root page lists in landscape and portrait (PickerRegeditOperation's
        /// WPFMaxMRU values; 0 where unset).
        /// </summary>
        public static void GetWPFMaxMRU(out int landscape, out int portrait, string globalKey)
        {
            landscape = 0;
            portrait = 0;
            PickerRegeditOperation.GetWPFMaxMRU(ref landscape, ref portrait, globalKey);
        }
    }
}
