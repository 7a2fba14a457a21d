/*
 * Outlook contacts client that passes its own resource descriptions and icon to the base Client.
 * It offers two recipient services from the same service factory: the regular one through the
 * CreateService override and an extract one through IExtractClient.
 */
namespace RecipientClient.OutlookContacts
{
    internal class OutlookContactsClient : Client, IExtractClient
    {
        public OutlookContactsClient(int id, string name, Microsoft.Win32.RegistryKey regKey, Microsoft.Win32.RegistryKey globalKey) :
            base (id, name, Resources.OUTLOOKCONTACTS_SHORT_DESC, Resources.OUTLOOKCONTACTS_LONG_DESC, Resources.OUTLOOKCONTACTS_ICO, regKey, globalKey) { }

        /// <summary>
        /// Returns the factory's extract service for the handler, not the one CreateService gives.
        /// </summary>
        public RecipientService.IRecipientService CreateExtractService(CloudStorageService.IAuthHandler handler)
        {
            return RecipientService.OutlookContacts.ServiceFactory.CreateExtractService(handler);
        }

        protected override RecipientService.IRecipientService CreateService(CloudStorageService.IAuthHandler handler)
        {
            return RecipientService.OutlookContacts.ServiceFactory.Create(handler);
        }
    }
}
