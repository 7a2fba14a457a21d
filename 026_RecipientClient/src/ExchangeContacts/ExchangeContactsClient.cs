/*
 * Specialises the shared Client for Exchange contacts. It passes its resource descriptions and
 * icon to the base, builds its service through the Exchange contacts service factory, and supplies
 * an ExchangeLoginForm. EnterpriseLogin stores the predefined enterprise info before it delegates
 * to the ordinary Login, so any form created afterwards is given that value.
 */
#region

using System;
using System.Security;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Win32;
using RecipientService;
using RecipientService.ExchangeContacts;
using SecureStringOperations;

#endregion

namespace RecipientClient.ExchangeContacts
{
    internal class ExchangeContactsClient : Client
    {
        /// <summary>
        /// Stays empty until EnterpriseLogin sets it. A later plain Login does not reset it, so the
        /// last enterprise value is kept.
        /// </summary>
        private string _enterprisePreDefineInfo;
        public ExchangeContactsClient(int id, string name, RegistryKey regKey, RegistryKey globalKey) :
            base(
                id, name, Resource.EXCHANGECONTACTS_SHORT_DESC, Resource.EXCHANGECONTACTS_LONG_DESC,
                Resource.EXCHANGECONTACTS_ICO, regKey, globalKey)
        {
            _enterprisePreDefineInfo = String.Empty;
        }

        /// <summary>
        /// Overrides the secure form variant, so login data travels as MelveRix values rather than
        /// plain strings.
        /// </summary>
        protected override DialogLoginForm CreateDialogLoginFormSecure(
            Func<MelveRix[], CancellationToken, Task<MelveRix>> loginAction,
            MelveRix hintAuthData = null)
        {
            return new ExchangeLoginForm(loginAction, GlobalKey, Name, _enterprisePreDefineInfo, hintAuthData);
        }

        protected override IRecipientService CreateService(IAuthHandler handler)
        {
            return RecipientService.ExchangeContacts.ServiceFactory.Create(handler);
        }

        public override bool EnterpriseLogin(IntPtr owner, string enterprisePreDefineInfo, ref string profile)
        {
            // This is stored before Login is called, so that a login form created during that
            // login receives the value.
            _enterprisePreDefineInfo = enterprisePreDefineInfo;
            return Login(owner, ref profile);
        }
    }
}
