/*
 * Supplies Google's OAuth2 settings for this service and a way to revoke a refresh token.
 * CreateConfig bundles the Google authorization and token endpoints with the scopes that the
 * GoogleChatAPI calls rely on. RevokeRefreshToken calls Google's revoke endpoint.
 */
using System;
using IMService.OAuth2;
using System.Net;
using System.Web;
using System.Threading.Tasks;
using System.Windows;
using System.Runtime.Serialization.Json;
using System.IO;

namespace IMService.GoogleChat
{
    //https://developers.google.com/api-client-library/dotnet/guide/authorization_code_flow
    internal class GoogleChatOAuth2
    {
        private const string AuthURL = "https://accounts.google.com/o/oauth2/auth";
        private const string TokenURL = "https://accounts.google.com/o/oauth2/token";

        private const string EmailScope = "https://www.googleapis.com/auth/userinfo.email";
        private const string ProfileScope = "https://www.googleapis.com/auth/userinfo.profile";
        private const string ChatMessagesScope = "https://www.googleapis.com/auth/chat.messages";
        private const string ChatSpacesScope = "https://www.googleapis.com/auth/chat.spaces.readonly";
        private const string ChatMembershipScope = "https://www.googleapis.com/auth/chat.memberships.readonly";
        private const string ContactsReadonlyScope = "https://www.googleapis.com/auth/contacts.readonly";
        private const string OtherContactsReadonlyScope = "https://www.googleapis.com/auth/contacts.other.readonly";

        public static OAuth2Config CreateConfig(string clientId, SecureStringOperations.MelveRix secret, string callbackURL)
        {
            // The seven scopes cover the userinfo lookup, sending messages, read-only space and
            // membership listing, and read-only access to contacts and other contacts.
            return new OAuth2Config(AuthURL, TokenURL, AuthURL, callbackURL, clientId, secret,
                new string[] { EmailScope, ProfileScope, ChatMessagesScope, ChatSpacesScope, ChatMembershipScope, ContactsReadonlyScope, OtherContactsReadonlyScope }, "", 630, 470, true, false);
        }

        public static Task RevokeRefreshToken(string refreshToken)
        {
            // EscapeDataString keeps characters such as / or + in the token from breaking the
            // query. The request is a plain GET with no authorization header set here.
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create("https://accounts.google.com/o/oauth2/revoke?token=" + Uri.EscapeDataString(refreshToken));
            return Task.Factory.StartNewTCS(tcs =>
            {
                req.GetResponseAsync().ContinueWithTCS(tcs, resp =>
                {
                    // The response is disposed unread to release the connection, then the task
                    // completes without a value.
                    resp.Dispose();
                    tcs.SetResult();
                });
            });
        }
    }
}
