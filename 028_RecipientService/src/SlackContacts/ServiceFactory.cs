/*
 * Builds the Slack OAuth2 configuration once, when the class is initialised, from fixed client
 * values. Create hands that same config object to every SlackContactsService it returns.
 */
using RecipientService.OAuth2;

namespace RecipientService.SlackContacts
{
    public static class ServiceFactory
    {
        private static byte[] EncryptedSecretId = new byte[64];

        private const string ClientId = "YOUR_SLACK_CLIENT_ID";
        private const string SuccessURL = "https://www.quavotor.example/cloudservices.htm";
        private const string CallbackURL = "https://www.quavotor.example/cloudloginredirect.htm";
        /// <summary>
        /// Port 50002 matches LocalPort in SlackContactsOAuth2.
        /// </summary>
        private const string LocalURL = "http://localhost:50002/";

        private static readonly OAuth2Config slackConfig = SlackContactsOAuth2.CreateConfig(ClientId, EncryptedSecretId, CallbackURL, SuccessURL, LocalURL);

        public static IRecipientService Create(IAuthHandler handler)
        {
            return new SlackContactsService(handler, ServiceFactory.slackConfig);
        }
    }
}
