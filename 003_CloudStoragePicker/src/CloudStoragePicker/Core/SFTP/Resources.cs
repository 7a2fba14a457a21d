/*
 * The SFTP picker's fixed description texts and its icon, exposed as get-only properties.
 */
using System.Drawing;

namespace CloudStoragePicker.SFTP
{
    /// <summary>
    /// The SFTP picker's texts and icon (code-behind data).
    /// </summary>
    internal static class Resources
    {
        static Icon _icon;

        internal static string SFTP_SHORT_DESC
        {
            get { return "SFTP"; }
        }

        internal static string SFTP_LONG_DESC
        {
            get { return "Files on an SSH server (SFTP)"; }
        }

        internal static Icon SFTP_ICO
        {
            // Cloned from the system icon on first read and cached; every later read returns that
            // same instance.
            get { return _icon ?? (_icon = (Icon)SystemIcons.Application.Clone()); }
        }
    }
}
