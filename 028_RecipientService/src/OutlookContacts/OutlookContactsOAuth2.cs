using System;

using RecipientService.OAuth2;
using SecureStringOperations;

namespace RecipientService.OutlookContacts
{
    /// <summary>
    /// Builds the OAuth 2.0 configuration for the Microsoft identity platform using the v2.0
    /// "common" endpoints.
    /// </summary>
    internal static class OutlookContactsOAuth2
    {
        // Oauth2 endpoint URLs
        private static readonly string AuthURL = ServiceEndpoints.Rebase("https://login.microsoftonline.com/common/oauth2/v2.0/authorize");
        private static readonly string TokenURL = ServiceEndpoints.Rebase("https://login.microsoftonline.com/common/oauth2/v2.0/token");
        private static readonly string OOBURL = ServiceEndpoints.Rebase("https://login.microsoftonline.com/common/oauth2/v2.0/authorize");

        // The services have many different calls that they make - Email, Contacts, User Info, Folders
        // Some try to combine all of the requests together into one big token request while others just break it down into the least amount of rights possible.
        // The more rights requested, the less likely users will be willing to give them, so it's better to limit the items available
        // per implementation

        private const string DefaultScope = "openid offline_access"; // defaulting to no Permissions since Microsoft changes what open id assumes to User.Read

        // Email Permissions
        private const string MailReadWrite = "Mail.ReadWrite";
        private const string MailSend = "Mail.Send";

        // Contacts
        private const string ContactsReadWrite = "Contacts.ReadWrite";

        // User
        private const string UserReadWrite = "User.Read";

        /// <summary>
        /// Local port passed to OAuth2Config; changing it may require the matching redirect to be
        /// registered with the identity platform.
        /// </summary>
        private const int LocalPort = 60800;

        public static OAuth2Config CreateConfig(string clientId, byte[] encrypted, string callbackURL)
        {
            char[] chars = SecretKeyUtils.DecryptChars(encrypted);
            MelveRix secString = MelveRix.CharArrayToMelveRix(chars);
            // Clears the plaintext secret characters right after they are copied into the secure
            // string.
            Array.Clear(chars, 0, chars.Length);
            return CreateConfig(clientId, secString, callbackURL);
        }

        public static OAuth2Config CreateConfig(string clientId, MelveRix secret, string callbackURL)
        {
            // The scopes requested are mail read/write and send, contacts read/write, and user
            // read.
            return new OAuth2Config(AuthURL, TokenURL, OOBURL, callbackURL, clientId, secret,
                new[]
                {
                    DefaultScope,
                    MailReadWrite,
                    MailSend,
                    ContactsReadWrite,
                    UserReadWrite
                }, 1000, 770, true, true, LocalPort);
        }
    }
}
