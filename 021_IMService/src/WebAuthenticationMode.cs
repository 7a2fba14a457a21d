using System;
using System.Reflection.Emit;
using System.Reflection;

namespace IMService
{

	/// <summary>
	/// Values that represent modes for AuthHandler.WebAuthentication.
	/// </summary>
    [Flags]
    [Obfuscation(Exclude = true, ApplyToMembers = false)]
    public enum WebAuthenticationMode : int
	{
		/// <summary>
		/// Indicates that the web browser URL shall be visible in the request dialog. In general.
		/// Not in combination with <b>Silent</b>.
		/// </summary>
		EmbedURL = 0x01,

		/// <summary>
		/// Indicates that the web browser page title shall be visible in the request dialog.
		/// Not in combination with <b>Silent</b>.
		/// </summary>
		EmbedTitle = 0x02,

		/// <summary>
		/// The web browser occupies a top level window in default state.
		/// </summary>
		External = 0x04,

		/// <summary>
		/// The response callback shall be a HTTP server started by OAuth when AuthHandler.WebAuthentication is called.
		/// Supported by Gmail, G Chat, Office 365.
		/// Otherwise, use the Loopback method for limited input devices.
		/// <see href="https://tools.ietf.org/html/rfc8252"/>
		/// </summary>
		LocalCallback = 0x08,

		/// <summary>
		/// Indicates that no window will be shown if the dialog can complete without any user interaction.
		/// If the user interaction is necessary, then a window will be shown.
		/// Not working for G Chat a.k.a. hybrid authentication provider.
		/// </summary>
		Silent = 0x10
	}
}
