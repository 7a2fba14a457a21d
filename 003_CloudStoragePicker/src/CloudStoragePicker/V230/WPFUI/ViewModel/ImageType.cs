namespace CloudStoragePicker.V230.WPFUI.ViewModel
{
    /// <summary>
    /// support image type
    /// in this order
    /// </summary>
    internal enum ImageType
    {
        /// <summary>
        /// The summary says the values follow a support order, so reordering changes every stored
        /// or compared number.
        /// </summary>
        BMP = 0,
        GIF = 1,
        JPG = 2,
        JP2 = 3,
        PNG = 4,
        PSD = 5,
        TIF = 6,
        WEBP = 7,
        SVG = 8
    }
}
