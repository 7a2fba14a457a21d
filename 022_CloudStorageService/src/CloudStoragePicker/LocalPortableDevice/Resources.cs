/*
 * Fixed English texts and one icon for the portable-device picker; the icon is built on first read
 * and reused afterwards.
 */
using System.Drawing;

namespace CloudStoragePicker.LocalPortableDevice
{
    /// <summary>
    /// The portable-device picker's texts and icon (code-behind data).
    /// </summary>
    internal static class Resources
    {
        static Icon _phone;

        internal static string PORTABLE_DEVICE_SHORT_DESC
        {
            get { return "Portable Devices"; }
        }

        internal static string PORTABLE_DEVICE_LONG_DESC
        {
            get { return "Files on phones, cameras and players connected to this computer"; }
        }

        internal static Icon phone
        {
            // A clone of the system application icon, so this class holds its own Icon instance
            // rather than the shared SystemIcons one.
            get { return _phone ?? (_phone = (Icon)SystemIcons.Application.Clone()); }
        }
    }
}
