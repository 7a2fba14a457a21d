using RecipientService.OAuth2;

namespace RecipientService.OutlookContacts
{
    /// <summary>
    /// Both factory methods give a service with the same shared OAuth configuration.
    /// </summary>
    public static class ServiceFactory
    {
        /// <summary>
        /// Returns an instance of the Outlook Contacts service
        /// </summary>
        /// <param name="handler"></param>
        /// <returns></returns>
        public static IRecipientService Create(IAuthHandler handler)
        {
            return new OutlookContactsService(handler, OutlookConfig);
        }

        /// <summary>
        /// Returns an instance of the Outlook Contacts service used for Extract
        /// </summary>
        /// <param name="handler"></param>
        /// <returns></returns>
        public static IRecipientService CreateExtractService(IAuthHandler handler)
        {
            return new OutlookContactsService(handler, OutlookConfig);
        }

        // Placeholder: supply the encrypted client secret here.
        private static readonly byte[] EncryptedSecretKey =
        {
            0x00
        };

        private const string ClientId = "YOUR_CLIENT_ID";
        private const string CallbackURL = "https://www.vendor.example/cloudservices.htm";

        //Same for all apps
        private static readonly OAuth2Config OutlookConfig = OutlookContactsOAuth2.CreateConfig(
            ClientId, EncryptedSecretKey, CallbackURL);
    }
}
