/*
 * Builds the OAuth2Config for signing in to Microsoft Graph through the common login endpoints,
 * asking for group and user read scopes.
 */
using System;
using IMService.OAuth2;
using IMService.Util;
using SecureStringOperations;
using static IMService.Util.Crypto;

namespace IMService.Office365
{
  static class Office365OAuth2
  {
    const string AuthUrl = "https://login.microsoftonline.com/common/oauth2/authorize";
    const string TokenUrl = "https://login.microsoftonline.com/common/oauth2/token";

    const string Resource = "https://graph.microsoft.com/";

    const string GroupsReadAll = "https://graph.microsoft.com/Group.Read.All";
    const string UserReadAll = "https://graph.microsoft.com/User.Read.All";

    public static OAuth2Config CreateConfig(string clientId, MelveRix secret, string callbackURL)
    {
      var scopes = new string[] { GroupsReadAll, UserReadAll };
      // Appended to the authorization request: the Graph resource URL is escaped, and
      // prompt=select_account makes the sign-in page ask which account to use.
      string extraAuthTokenParameters = "&resource=" + Uri.EscapeDataString(Resource) + "&prompt=select_account";
      return new OAuth2Config(AuthUrl, TokenUrl, AuthUrl, callbackURL, clientId, secret, scopes, extraAuthTokenParameters, 520, 770, true, true, 60804);
    }
  }
}
