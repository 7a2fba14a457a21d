namespace CloudStoragePicker
{
    /// <summary>
    /// What the host program tells the picker about itself; the host sets these at start.
    /// </summary>
    public static class HostApp
    {
        static string _globalKey = @"Software\QuavoTor Computing\QuavoTor";

        /// <summary>
        /// The host's settings key under HKEY_CURRENT_USER.
        /// </summary>
        public static string GlobalKey
        {
            get { return _globalKey; }
            set { _globalKey = value; }
        }

        /// <summary>
        /// Whether the host runs as its standard edition (the edition with fewer cloud places).
        /// </summary>
        public static bool IsStandardVersion { get; set; } = true;
    }
}
