/*
 * Holds fixed text and the title bar icon read by the forms and the error handling. Each string
 * property returns a literal: some are dialog captions or status messages, one is a format filled
 * with an exception's message, and one is the HTML page returned to the browser after the local
 * callback.
 */
using System.Drawing;

namespace IMClient.Properties
{
    /// <summary>
    /// The provider's strings and title bar icon, as code-behind data. The product's own icon is
    /// not in the repository; the system application icon stands in for it.
    /// </summary>
    internal static class Resources
    {
        /// <summary>
        /// Used as the caption of the link prompt dialog.
        /// </summary>
        internal static string ERROR_TITLE { get { return "Instant Messaging"; } }

        internal static string SLACK_SHORT_DESC { get { return "Slack"; } }

        internal static string SLACK_OPT_IN_MESSAGE
        {
            get { return "Sharing to Slack sends the message, the file name and the link to the Slack members you choose. Do you want to sign in to Slack?"; }
        }

        internal static string FACEBOOK_DEPRECATED_API_DESC
        {
            get { return "Facebook no longer offers the chat interface this program uses. Sharing to Facebook is not available."; }
        }

        internal static string GTALK_DEPRECATED_API_DESC
        {
            get { return "Google no longer offers the Google Talk chat interface this program uses. Sharing to Google Talk is not available."; }
        }

        internal static string GOOGLESERVICEWEB_UPGRADE_IE_VERSION
        {
            get { return "Signing in to GTalk needs Internet Explorer 9.0 or later. Please upgrade Internet Explorer and try again."; }
        }

        /// <summary>
        /// ConvertException returns this for the three upgrade exceptions. The framework version
        /// check also shows it, with ".NET Framework" linked because that key occurs in the text.
        /// </summary>
        internal static string UPGRADE_NET_VERSION
        {
            get { return "A secure connection needs .NET Framework 4.6 or later (or the TLS update). Please update .NET Framework and try again."; }
        }

        internal static string IM_NO_SELECTED_CONTACTS { get { return "Please select at least one contact to share with."; } }

        /// <summary>
        /// Shown both as ConvertException's text for UnauthorizedAccessException and as the XMPP
        /// dialog's status when a sign-in is refused.
        /// </summary>
        internal static string ERROR_UNAUTHORIZED { get { return "The sign-in was refused or has expired. Please sign in again."; } }

        internal static string ERROR_CANCELED { get { return "The operation was canceled."; } }

        internal static string ERROR_NETWORK { get { return "Could not connect to the service. Please check your network connection and try again."; } }

        /// <summary>
        /// ConvertException fills {0} with the exception's message, e.g. a message of "Timeout"
        /// gives "An error occurred: Timeout".
        /// </summary>
        internal static string ERROR_UNKNOWN { get { return "An error occurred: {0}"; } }

        internal static string OFFICE365_ACCOUNT_NOT_SUPPORTED { get { return "Your organization does not allow this program to use your Office 365 account."; } }

        internal static string OFFICE365_LACK_PERMISSIONS { get { return "Your Office 365 account does not have the permissions needed to share to groups."; } }

        /// <summary>
        /// The local callback server encodes this as UTF-8 and sends it with a Content-Length equal
        /// to its byte count.
        /// </summary>
        internal static string AUTH_CALLBACK_PAGE
        {
            get { return "<!DOCTYPE html><html><head><title>Signed in</title></head><body><p>The sign-in is complete. You can close this window and return to the program.</p></body></html>"; }
        }

        internal static string XMPP_LOGIN_TITLE { get { return "Sign in to an XMPP account"; } }

        /// <summary>
        /// The twelve field labels of the XMPP sign-in dialog, '|' between them.
        /// </summary>
        internal static string XMPP_LOGIN_FIELDS
        {
            // The order must follow the field positions the XMPP dialog uses, because the label at
            // index i is placed beside input i.
            get { return "User name:|Password:|Domain:|Server:|Port:|Resource:|Use SSL:|Proxy type:|Proxy host:|Proxy port:|Proxy user:|Proxy password:"; }
        }

        /// <summary>
        /// Returns the system's application icon.
        /// </summary>
        internal static Icon titlebar { get { return SystemIcons.Application; } }
    }
}
