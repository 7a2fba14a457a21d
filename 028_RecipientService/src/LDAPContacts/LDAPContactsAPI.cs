/// <summary>
/// LDAP contact API
/// </summary>
using System;
using System.DirectoryServices.Protocols;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace RecipientService.LDAPContacts
{
	internal static class LDAPContactsAPI
	{
		/// <summary>
		/// Gets the LDAP account info.
		/// </summary>
		/// <returns>The LDAP account info.</returns>
		/// <param name="connection">Connection.</param>
		/// <param name="distinguishedName">Distinguished name.</param>
		/// <param name="userName">User name.</param>
		public static Task<SearchResponse> GetLDAPAccountInfo(LdapConnection connection, string distinguishedName, string userName)
		{
			// The result of the returned task is set only in the innermost continuation, after the
			// directory reply arrives; the outer delegate just starts the send.
			return Task<SearchResponse>.Factory.StartNewTCS(tcs =>
			{
				// The user name is escaped first, so characters such as * or ( in it match
				// literally instead of changing the filter; for example "a*b" becomes "a\2ab".
				string searchFilter = string.Format("(&(objectCategory=person)(objectClass=user)(samAccountName={0}))", EscapeFilterValue(userName));
				// Subtree scope searches the base entry and everything below it, and the null
				// attribute list asks for all attributes.
				var searchRequest = new SearchRequest(distinguishedName, searchFilter, SearchScope.Subtree, null);
				connection.SendRequestAsync(searchRequest, PartialResultProcessing.NoPartialResultSupport)
					.ContinueWithTCS(tcs, result =>
					{
						// The cast is needed because SendRequestAsync yields the base
						// DirectoryResponse type.
						tcs.SetResult((SearchResponse)result);
					});
			});
		}

		public static Task<SearchResponse> GetLDAPAccountInfo(LDAPContactsService service)
		{
			return Task<SearchResponse>.Factory.StartNewTCS(tcs =>
			{
				string searchFilter = "(&(objectCategory=person)(objectClass=user))";
				// Only the filter is passed here; the ConnectInfo that comes back carries both the
				// connection and a search request built from this filter.
				service.ConnectServer(searchFilter).ContinueWithTCS(tcs, connectInfo =>
				{
					connectInfo.connection.SendRequestAsync(connectInfo.searchRequest, PartialResultProcessing.NoPartialResultSupport)
						.ContinueWithTCS(tcs, result =>
						{
							tcs.SetResult((SearchResponse)result);
						});
				});
			});
		}

		public static Task<SearchResponse> GetAllContacts(LDAPContactsService service)
		{
			return Task<SearchResponse>.Factory.StartNewTCS(tcs =>
			{
				// Unlike the two user searches, this filter selects contact objects rather than
				// person/user accounts.
				string searchFilter = "(objectCategory=contact)";
				service.ConnectServer(searchFilter).ContinueWithTCS(tcs, connectInfo =>
				{
					connectInfo.connection.SendRequestAsync(connectInfo.searchRequest, PartialResultProcessing.NoPartialResultSupport)
						.ContinueWithTCS(tcs, result =>
						{
							tcs.SetResult((SearchResponse)result);
						});
				});
			});
		}

		/// <summary>
		/// Pairs a connection with a subtree search under distinguishedName for a later send;
		/// nothing is sent here.
		/// </summary>
		public static ConnectInfo CreateSearchRequest(string ldapSearchFilter, LdapConnection connection, string distinguishedName)
		{
			SearchRequest searchRequest = new SearchRequest(distinguishedName, ldapSearchFilter, SearchScope.Subtree, null);
			return new ConnectInfo() { connection = connection, searchRequest = searchRequest };
		}
	
		public static Task<LdapConnection> ConnectLDAP(string[] loginData)
		{
			return Task<LdapConnection>.Factory.StartNewTCS(tcs =>
			{
				// Exactly four fields are required: index 0 is the server, 2 and 3 are user name
				// and password, and index 1 is not read here.
				if (loginData.Length != 4)
				{	
					throw new ArgumentException("Invalid access token", "accessToken");
				}

				// Use credentials to connect
				LdapConnection conn = new LdapConnection(loginData[0]);
				NetworkCredential networkCredential = new NetworkCredential(loginData[2], loginData[3]);
				conn.Credential = networkCredential;

				try
				{
					// Bind authenticates synchronously with the credential, and any failure is
					// translated by HandleExceptionError.
					conn.Bind();
					tcs.TrySetResult(conn);
				}
				catch (Exception exception)
				{
					tcs.SetException(HandleExceptionError(exception));
				}
			});
		}

		/// <summary>
		/// Disposed-connection, LDAP and invalid-operation errors become a bare
		/// UnauthorizedAccessException without the original; any other exception passes through
		/// unchanged.
		/// </summary>
		private static Exception HandleExceptionError(Exception exception)
		{
			if (exception is ObjectDisposedException || exception is LdapException || exception is InvalidOperationException)	
			{
				return new UnauthorizedAccessException();
			}

			return exception;
		}

		private static string EscapeFilterValue(string value)
		{
			// Null or empty input is returned as is, so a null user name puts nothing after
			// "samAccountName=" in the filter.
			if (string.IsNullOrEmpty(value))
			{
				return value;
			}

			StringBuilder builder = new StringBuilder();
			// Each special character becomes a backslash and its two-digit hex code; for example
			// "(admin)" becomes "\28admin\29".
			foreach (char ch in value)
			{
				switch (ch)
				{
					case '\\': builder.Append("\\5c"); break;
					case '*': builder.Append("\\2a"); break;
					case '(': builder.Append("\\28"); break;
					case ')': builder.Append("\\29"); break;
					case '\0': builder.Append("\\00"); break;
					default: builder.Append(ch); break;
				}
			}

			return builder.ToString();
		}
	}
}
