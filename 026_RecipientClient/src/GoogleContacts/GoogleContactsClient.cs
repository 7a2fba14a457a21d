/*
 * Specialises Client for Google contacts and also implements IExtractClient. One auth handler can
 * therefore yield two services from the Google contacts factory: the ordinary one and an extract
 * service. Login first runs a browser capability check and returns false without reaching
 * base.Login if that check fails.
 */
#region

using System;
using Microsoft.Win32;
using RecipientService;
using RecipientService.GoogleContacts;

#endregion

namespace RecipientClient.GoogleContacts
{
    internal class GoogleContactsClient : Client, IExtractClient
    {
        public GoogleContactsClient(int id, string name, RegistryKey regKey, RegistryKey globalKey) :
            base(
                id, name, Resources.GOOGLECONTACTS_SHORT_DESC, Resources.GOOGLECONTACTS_LONG_DESC,
                Resources.GOOGLECONTACTS_ICO, regKey, globalKey)
        {
        }

        /// <summary>
        /// Serves the IExtractClient contract. It uses the factory's extract-specific method rather
        /// than Create.
        /// </summary>
        public IRecipientService CreateExtractService(IAuthHandler handler)
        {
            return RecipientService.GoogleContacts.ServiceFactory.CreateExtractService(handler);
        }

        protected override IRecipientService CreateService(IAuthHandler handler)
        {
            return RecipientService.GoogleContacts.ServiceFactory.Create(handler);
        }

        public override bool Login(IntPtr owner, IRecipientService service)
        {
            if (!GoogleServicesWithWebJudgeIeVersionIfSupportIe9(owner, this, Resources.GOOGLECONTACTS_SHORT_DESC))
            {
                return false;
            }
            return base.Login(owner, service);
        }
    }
}
