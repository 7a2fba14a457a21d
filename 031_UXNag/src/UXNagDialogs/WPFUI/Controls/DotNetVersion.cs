using System;

namespace UXNag.UXNagDialogs.WPFUI.Controls
{
    /// <summary>
    /// Helper class to peek at the .Net environment version
    /// </summary>
    internal static class DotNetVersion
    {
        private static readonly Version NetVersion;

        static DotNetVersion()
        {
            NetVersion = Environment.Version;
        }

        /// <summary>
        /// True for any runtime whose major version is 4 or higher. The version is read once, when
        /// the type is initialized.
        /// </summary>
        public static bool DotNet4Version
        {
            get { return NetVersion.Major >= 4; }
        }
    }
}
