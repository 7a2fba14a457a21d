/*
 * Supplies, as static read-only properties, the fixed English texts the MediaFire picker shows in
 * its account labels and login messages, and the icon it uses.
 */
using System.Drawing;

namespace CloudStoragePicker.MediaFire
{
    /// <summary>
    /// The MediaFire picker's texts and icon (code-behind data).
    /// </summary>
    internal static class Resources
    {
        static Icon _icon;

        internal static string MEDIAFIRE_SHORT_DESC
        {
            get { return "MediaFire"; }
        }

        internal static string MEDIAFIRE_LONG_DESC
        {
            get { return "Files in your MediaFire account"; }
        }

        internal static Icon MEDIAFIRE_ICO
        {
            // On the first read, _icon is filled with a clone of the system application icon, and
            // every later read returns that same Icon object, so disposing it affects every user.
            get { return _icon ?? (_icon = (Icon)SystemIcons.Application.Clone()); }
        }

        internal static string MEDIAFIRE_PRO_ACCOUNT
        {
            get { return "MediaFire Pro"; }
        }

        internal static string MEDIAFIRE_FREE_ACCOUNT
        {
            get { return "MediaFire Basic"; }
        }

        internal static string DIALOGLOGIN_INVALID_USERNAME_OR_PASSWORD
        {
            get { return "The e-mail address or the password is wrong."; }
        }

        internal static string DIALOGLOGIN_REQUIRE_USERNAME
        {
            get { return "Enter your e-mail address."; }
        }

        internal static string DIALOGLOGIN_REQUIRE_PASSWORD
        {
            get { return "Enter your password."; }
        }
    }
}
