/*
 * Wraps LdapConnection's BeginSendRequest/EndSendRequest pair in a Task through FromAsync, so that
 * LDAP requests can be chained as continuations or awaited.
 */
using System.DirectoryServices.Protocols;
using System.Threading.Tasks;

namespace RecipientService.LDAPContacts
{
	internal static class LdapConnectionExtension
	{
		public static Task<DirectoryResponse> SendRequestAsync(this LdapConnection c, DirectoryRequest request, PartialResultProcessing partialMode)
		{
			return Task<DirectoryResponse>.Factory.FromAsync(c.BeginSendRequest, c.EndSendRequest, request, partialMode, null);
		}
	}
}
