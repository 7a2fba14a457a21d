/*
 * Provides a recipient service that needs no sign-in. Login writes fixed profile and token strings
 * into the shared auth handler, and Logout sets both back to null. Account info completes with a
 * default value, and listing recipients is not supported.
 */
using RecipientService.OAuth2;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace RecipientService.OutlookPOContacts
{
    public static class ServiceFactory
    {
        public static IRecipientService Create(IAuthHandler handler)
        {
            return new OutlookPOContactsService(handler);
        }
    }

    /// <summary>
    /// This service class is for Outlook Private network version. No authorization required
    /// </summary>
    internal class OutlookPOContactsService : IRecipientService
    {
        private IAuthHandler _handler;

        private const string DefaultString = "DEFAULT";
        private const string DefaultProfileString = "NOAUTHORIZATIONPROFILE";

        public OutlookPOContactsService(IAuthHandler handler)
        {
            _handler = handler;
        }

        public Task Login()
        {
            // Fixed profile and token strings mark the handler as logged in without contacting any
            // server.
            _handler.Profile = DefaultProfileString;
            _handler.RefreshToken = DefaultString;   // any token would do to pass service check
            return Task.Factory.CompletedTask();
        }

        public Task Logout()
        {
            _handler.RefreshToken = null;
            _handler.Profile = null;
            return Task.Factory.CompletedTask();
        }
        //not supported for now
        public Task<AccountInfo> GetAccountInfo()
        {
            // Completes with the default AccountInfo value instead of querying an account.
            return Task<AccountInfo>.Factory.CompletedTask(default(AccountInfo));
        }

        public Task<List<IRecipientEntry>> GetRecipientList(CancellationToken cancellationToken = default(CancellationToken))
        {
            // Always throws, so callers must not request a recipient list from this service.
            throw new System.NotSupportedException();
        }
    }
}
