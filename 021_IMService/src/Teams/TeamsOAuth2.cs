/*
 * Builds the OAuth2 configuration for signing in to Microsoft Graph through the common login
 * endpoints. It requests the three Graph scopes declared here and adds a resource parameter, whose
 * value is data-escaped, together with a prompt that lets the user pick an account.
 */
using System;
using System.Windows.Forms;
using Newtonsoft.Json;
using SecureStringOperations;

namespace IMService.Teams
{
    static class TeamsOAuth2
    {
        private const string AuthUrl   = "https://login.microsoftonline.com/common/oauth2/authorize";
        private const string TokenUrl  = "https://login.microsoftonline.com/common/oauth2/token";
        private const string Resource  = "https://graph.microsoft.com/";
        
        // https://graph.microsoft.com/groups.readwrite.all
        private const string GroupsReadWriteAll = Resource + "Group.ReadWrite.All";
        // https://portal.azure.com User Configuration Scope
        private const string UserReadAll = Resource + "User.Read.All";
        // https://portal.azure.com ChatMessage Configuration Scope
        private const string ChatReadWrite = Resource + "Chat.ReadWrite";

        public static IMService.OAuth2.OAuth2Config CreateConfig(string clientId, SecureStringOperations.MelveRix secret, string callbackURL)
        {
            // AuthUrl is passed in both the first and third positions. The scopes are combined
            // with the Resource root, so each one is a full Graph scope such as the root followed
            // by "Chat.ReadWrite".
            return new IMService.OAuth2.OAuth2Config(
                AuthUrl,
                TokenUrl,
                AuthUrl,
                callbackURL,
                clientId,
                secret,
                new string[] { GroupsReadWriteAll, UserReadAll, ChatReadWrite },
                "&resource=" + Uri.EscapeDataString(Resource) + "&prompt=select_account",
                520,
                770,
                true,
                true,
                60805);
        }
  }
}
