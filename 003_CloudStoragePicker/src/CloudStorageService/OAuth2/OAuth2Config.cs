using SecureStringOperations;

namespace CloudStorageService.OAuth2
{
    /// <summary>
    /// The OAuth2 settings of a cloud service, in the forms the cloud services build it. It is the
    /// contact services' OAuth2Config (RecipientService.OAuth2) with these constructors added: the
    /// third address is the one the base calls oobURL, and the two numbers after the scopes are the
    /// sign-in window's width and height.
    /// </summary>
    public partial class OAuth2Config : RecipientService.OAuth2.OAuth2Config
    {
        public OAuth2Config(string authTokenURL, string authAccessTokenURL, string authLogoutURL, string callbackURL,
            string clientId, MelveRix clientSecret, string[] scopes,
            int timeoutSecondsForAuthCode, int timeoutMillisecondsForAccessResponse, bool useThreeLeggedOAuth, int localPort = -1)
            : base(authTokenURL, authAccessTokenURL, authLogoutURL, callbackURL, clientId, clientSecret, scopes,
                  timeoutSecondsForAuthCode, timeoutMillisecondsForAccessResponse, useThreeLeggedOAuth, false, localPort)
        {
        }
    }
}
