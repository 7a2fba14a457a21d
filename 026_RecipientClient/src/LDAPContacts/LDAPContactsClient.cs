/*
 * Specialises Client for LDAP contacts in the same way as the Exchange client, but it overrides
 * the plain-string login form rather than the secure one. EnterpriseLogin records the predefined
 * enterprise info and then runs the ordinary Login. Any LDAPLoginForm built afterwards is given
 * that stored value together with the global key and the client name.
 */
#region

using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Win32;
using RecipientClient.LDAP;
using RecipientService;
using RecipientService.LDAPContacts;
using Resource = RecipientClient.LDAP.Resource;

#endregion

namespace RecipientClient.LDAPContacts
{
    internal class LDAPContactsClient : Client
    {
        /// <summary>
        /// Starts empty and keeps the last enterprise value. A later plain Login does not reset it.
        /// </summary>
        private string _enterprisePreDefineInfo;

        public LDAPContactsClient(int id, string name, RegistryKey regKey, RegistryKey globalKey) :
            base(id, name, Resource.LDAPCONTACTS_SHORT_DESC, Resource.LDAPCONTACTS_LONG_DESC, Resource.LDAPCONTACTS_ICO,
                regKey,
                globalKey)
        {
            _enterprisePreDefineInfo = String.Empty;
        }

        protected override DialogLoginForm CreateDialogLoginForm(Func<string[], CancellationToken, Task<string>>
            loginAction, string hintAuthData = null)
        {
            return new LDAPLoginForm(loginAction, GlobalKey, Name, _enterprisePreDefineInfo, hintAuthData);
        }

        protected override IRecipientService CreateService(IAuthHandler handler)
        {
            return RecipientService.LDAPContacts.ServiceFactory.Create(handler);
        }

        public override bool EnterpriseLogin(IntPtr owner, string enterprisePreDefineInfo, ref string profile)
        {
            _enterprisePreDefineInfo = enterprisePreDefineInfo;
            return Login(owner, ref profile);
        }
    }
}
