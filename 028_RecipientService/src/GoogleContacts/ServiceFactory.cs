/*
 * Chooses which of two OAuth client configurations a new GoogleContactsService receives, based on
 * the authentication modes the handler reports. Create and CreateExtractService apply the same
 * test and return the same kind of service. Both configurations are built once, in static
 * initializers, from char-array secrets.
 */
using RecipientService.OAuth2;
using RecipientService.Utility;
using SecureStringOperations;
namespace RecipientService.GoogleContacts
{
    public static class ServiceFactory
    {
        public static IRecipientService Create(IAuthHandler handler)
        {
            var mode = handler.SupportedWebAuthenticationMode;
            // The first config is used when EmbedTitle is set, or when EmbedURL and LocalCallback
            // are both set. For example, a handler reporting only EmbedURL masks to EmbedURL,
            // which does not equal the two-flag value, so it gets the second config.
            if ((mode & WebAuthenticationMode.EmbedTitle) != 0 || ((mode & (WebAuthenticationMode.EmbedURL | WebAuthenticationMode.LocalCallback)) == (WebAuthenticationMode.EmbedURL | WebAuthenticationMode.LocalCallback)))
            {
                return new GoogleContactsService(handler, googleDriveConfig);
            }
            else
            {
                return new GoogleContactsService(handler, googleDriveConfig2);
            }
        }

        public static IRecipientService CreateExtractService(IAuthHandler handler)
        {
            var mode = handler.SupportedWebAuthenticationMode;
            if ((mode & WebAuthenticationMode.EmbedTitle) != 0 || ((mode & (WebAuthenticationMode.EmbedURL | WebAuthenticationMode.LocalCallback)) == (WebAuthenticationMode.EmbedURL | WebAuthenticationMode.LocalCallback)))
            {
                return new GoogleContactsService(handler, googleDriveConfig);
            }
            else
            {
                return new GoogleContactsService(handler, googleDriveConfig2);
            }
        }

        /// <summary>
        /// Kept as char arrays so CreateConfig can turn them into MelveRix values.
        /// </summary>
        private static char[] googleDriveSecret = "YOUR_GOOGLE_CLIENT_SECRET_1".ToCharArray();

        private static char[] googleDriveSecret1 = "YOUR_GOOGLE_CLIENT_SECRET_2".ToCharArray();

        /// <summary>
        /// Static field initializers run in textual order, so both secret arrays are assigned
        /// before these configs read them. Moving these fields above the arrays would pass null
        /// secrets into CreateConfig.
        /// </summary>
        private static readonly OAuth2Config googleDriveConfig = GoogleContactsOAuth2.CreateConfig("YOUR_GOOGLE_CLIENT_ID_1.apps.googleusercontent.com", googleDriveSecret, "https://www.vendor.example/cloudservices.htm");
        private static readonly OAuth2Config googleDriveConfig2 = GoogleContactsOAuth2.CreateConfig("YOUR_GOOGLE_CLIENT_ID_2.apps.googleusercontent.com", googleDriveSecret1, "https://www.vendor.example/cloudservices.htm");
    }
}
