using System.Threading.Tasks;
using System.Collections.Generic;
using System.Reflection;

namespace IMService
{
    /// <summary>
    /// A contact in the friend list. Used to communicate with a friend.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = false)]
    public interface IFriend
	{
		/// <summary>
		/// Contact id used to address messages sent with SendMessage.
		/// </summary>
		string Id { get; }
		string Name { get; }
		string FirstName { get; }
		string LastName { get; }
		string Organization {  get; }
		string Label { get; }
	}

	/// <summary>
	/// Information about the user.
	/// </summary>
	[Obfuscation(Exclude = true, ApplyToMembers = false)]
    public struct AccountInfo
	{
		/// <summary>
		/// Public fields filled from the service reply; any of them may be null.
		/// </summary>
		public string userName;
		public string email;
		public string id;
	}

	/// <summary>
	/// Defines methods for controlling access to IM a IM service using a specific authentication scheme.
	/// </summary>
	[Obfuscation(Exclude = true)]
	public interface IIMService
	{
		/// <summary>
		/// Initializes a new connection to IM service.
		/// </summary>
		Task Connect();

		/// <summary>
		/// Terminates the connection to IM service.
		/// </summary>
		Task DisConnect();

		/// <summary>
		/// Sign-in for the service; how it relates to Connect depends on the implementation.
		/// </summary>
		Task Login();

		Task Logout();

		/// <summary>
		/// Gets the friend list for a given service interface.
		/// </summary>
		List<IFriend> FriendList { get; }

		/// <summary>
		/// Return the maximum length of a single text block supported by the IM service.
		/// </summary>
		/// <returns></returns>
		int GetMaximumMessageLength();

		/// <summary>
		/// Create the markup text for a given text block with attached file and/or clickable link.
		/// There are different markups for markdown, HTML and raw text.
		/// </summary>
		/// <param name="message"></param>
		/// <param name="filename"></param>
		/// <param name="uri"></param>
		/// <returns></returns>
		string MakeMessageText(string message, string filename, string uri);

		/// <summary>
		/// Posts a message to a given recipient.
		/// </summary>
		/// <param name="friend">The operator instance.</param>
		/// <param name="message"></param>
		/// <returns>a task.</returns>
		/// <exception cref="System.ArgumentNullException" />
		/// <exception cref="System.ArgumentException" />
		Task SendMessage(IFriend friend, string message);

		/// <summary>
		/// Basic information about the user that satisfies the scope supplied.
		/// </summary>
		/// <returns>An Account object with basic information about the user.</returns>
		/// <exception cref="System.ArgumentNullException" />
		/// <exception cref="System.InvalidOperationException" />
		Task<AccountInfo> GetAccountInfo();
	}
}
