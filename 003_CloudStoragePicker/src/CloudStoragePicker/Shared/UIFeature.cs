using System;

namespace CloudStoragePicker
{
    /// <summary>
    /// Which Windows features the panes may use, from the running Windows version.
    /// </summary>
    public static class UIFeature
    {
        static readonly Version _version = Environment.OSVersion.Version;
        static readonly bool _isWindows = Environment.OSVersion.Platform == PlatformID.Win32NT;

        /// <summary>
        /// Windows Vista (6.0) or later.
        /// </summary>
        public static bool VistaOSVersion
        {
            get { return _isWindows && _version.Major >= 6; }
        }

        /// <summary>
        /// Windows Vista itself (6.0).
        /// </summary>
        public static bool IsVista
        {
            get { return _isWindows && _version.Major == 6 && _version.Minor == 0; }
        }

        /// <summary>
        /// Windows 7 (6.1) or later: touch manipulation and inertia, panning feedback.
        /// </summary>
        public static bool Win7Feature
        {
            get { return _isWindows && _version >= new Version(6, 1); }
        }

        /// <summary>
        /// Windows 10 or later.
        /// </summary>
        public static bool Win10Feature
        {
            get { return _isWindows && _version.Major >= 10; }
        }
    }
}
