/*
 * Issues Microsoft Graph requests for the signed-in account, its contact folders, its contacts and
 * the directory's users, and turns each JSON reply into a data-contract object. Each endpoint goes
 * through ServiceEndpoints.Rebase once, when the class is initialised, and each reply type has one
 * shared serializer. Most calls hand a URL to OAuth2Service.HttpExecute, whose callback reads the
 * JSON reply and completes the task source it supplies. One GetAccountInfo overload instead builds
 * the request itself from a bare access token. The list calls ask for 500 items per page and
 * accept a follow-up page URL in place of the built one.
 */
using RecipientService.OAuth2;
using SecureStringOperations;
using System;
using System.Net;
using System.Runtime.Serialization.Json;
using System.Threading;
using System.Threading.Tasks;

namespace RecipientService.OutlookContacts
{
    static class OutlookContactsAPI
    {
        private static readonly string BaseURL = ServiceEndpoints.Rebase("https://graph.microsoft.com/v1.0/me");
        private static readonly string UsersURL = ServiceEndpoints.Rebase("https://graph.microsoft.com/v1.0/users");

        private static readonly DataContractJsonSerializer ContactsListSerializer = new DataContractJsonSerializer(typeof(ContactsList));
        private static readonly DataContractJsonSerializer AccountInfoListSerializer = new DataContractJsonSerializer(typeof(OlAccountInfo));
        private static readonly DataContractJsonSerializer UsersListSerializer = new DataContractJsonSerializer(typeof(UsersList));
        private static readonly DataContractJsonSerializer FoldersListSerializer = new DataContractJsonSerializer(typeof(FoldersList));

        public static Task<OlAccountInfo> GetAccountInfo(OAuth2Service oauth)
        {
            return oauth.HttpExecute<OlAccountInfo>(BaseURL, (tcs, req) =>
            {
                req.GetJsonResponse<OlAccountInfo>(AccountInfoListSerializer).CompleteWithTCS(tcs);
            });
        }

        /// <summary>
        /// Skips OAuth2Service and builds the authorised request directly with
        /// OAuth2API.CreateHttp, so only an access token is needed.
        /// </summary>
        public static Task<OlAccountInfo> GetAccountInfo(SecureStringOperations.MelveRix accessToken)
        {
            HttpWebRequest req = OAuth2API.CreateHttp(new Uri(BaseURL), accessToken);
            return Task<OlAccountInfo>.Factory.StartNewTCS<OlAccountInfo>(tcs => req.GetJsonResponse<OlAccountInfo>(AccountInfoListSerializer).CompleteWithTCS(tcs));
        }

        public static Task<ContactsList> GetAllContacts(OAuth2Service oauth, string id, string skiptoken, CancellationToken cancellationToken = default(CancellationToken))
        {
            var uri = BaseURL;
            // A null or empty id reads the default contacts collection; otherwise the folder's
            // contacts are read, e.g. id "F1" gives .../me/contactfolders/F1/contacts?$top=500.
            if (string.IsNullOrEmpty(id))
            {
                uri += "/contacts";
            }
            else
            {
                uri += "/contactfolders/" + id + "/contacts";
            }
            uri += "?$top=500";
            
            // A non-empty skiptoken replaces the whole URL, so it must be a complete page link
            // such as a prior reply's nextLink; the folder id and $top are then ignored.
            if (!string.IsNullOrEmpty(skiptoken))
            {
                uri = skiptoken;
            }
            return oauth.HttpExecute<ContactsList>(uri, (tcs, req) =>
            {
                req.GetJsonResponse<ContactsList>(ContactsListSerializer, cancellationToken).CompleteWithTCS(tcs);
            });
        }

        public static Task<FoldersList> GetAllContactsFolder(OAuth2Service oauth, CancellationToken cancellationToken = default(CancellationToken))
        {
            var uri = BaseURL + "/contactfolders";
            
            return oauth.HttpExecute<FoldersList>(uri, (tcs, req) =>
            {
                req.GetJsonResponse<FoldersList>(FoldersListSerializer, cancellationToken).CompleteWithTCS(tcs);
            });
        }

        public static Task<UsersList> GetAllUsers(OAuth2Service oauth, string skiptoken, CancellationToken cancellationToken = default(CancellationToken))
        {
            var uri = UsersURL + "?$top=500";
            if (!string.IsNullOrEmpty(skiptoken))
            {
                uri = skiptoken;
            }

            return oauth.HttpExecute<UsersList>(uri, (tcs, req) =>
            {
                req.GetJsonResponse<UsersList>(UsersListSerializer, cancellationToken).CompleteWithTCS(tcs);
            });
        }
    }
}
