/*
 * Talks to the Slack Web API. SlackContactsEntry turns one Slack user profile into the common
 * IRecipientEntry shape, and SlackContactsAPI builds bearer-authorised HttpWebRequests and reads
 * their JSON replies. An account lookup takes two requests in order: auth.test yields the caller's
 * user_id, which then feeds users.info. The user list comes from one users.list call. Every
 * request passes its parameters in the query string and its token in the Authorization header,
 * both set up through CreateHttpWebRequest.
 */
using RecipientService.OAuth2;
using RecipientService.OutlookContacts;
using SecureStringOperations;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Threading.Tasks;

namespace RecipientService.SlackContacts
{
    /// <summary>
    /// Every property is filled in the constructor and never changed afterwards. Fields Slack does
    /// not supply, such as organization, address, IM and company, are set to empty strings rather
    /// than null.
    /// </summary>
    internal class SlackContactsEntry : IRecipientEntry
    {
        public SlackContactsEntry(SlackUserInfo userInfo)
        {
            this.Id = userInfo.id;
            var profile = userInfo.profile;
            this.SetName(profile);
            this.Organization = string.Empty;
            this.Address = string.Empty;
            this.SetEmailItem(profile);
            this.IMItem = new IMItem { displayName = string.Empty, email = string.Empty };
            // The phone is always tagged Work; a null profile or a missing phone gives an empty
            // number.
            this.PhoneItem = new PhoneItem { number = (profile != null ? profile.phone : null) ?? string.Empty, category = PhoneCategory.Work};
            this.CompanyItem = new CompanyItem { displayName = string.Empty, address = string.Empty };
        }
        public string Id { get; private set; }
        public string DisplayName { get; private set; }
        public string FirstName { get; private set; }
        public string LastName { get; private set; }
        public string Organization { get; private set; }
        public string Address { get; private set; }
        public EmailItem EmailItem { get; private set; }
        public IMItem IMItem { get; private set; }
        public PhoneItem PhoneItem { get; private set; }
        public CompanyItem CompanyItem { get; private set; }

        /// <summary>
        /// A null profile leaves all three names empty. When only one name part is present it is
        /// used alone, e.g. only "Ann" gives "Ann"; with neither part the display name is empty.
        /// With both, e.g. "Ann" and "Lee", it becomes "Lee, Ann".
        /// </summary>
        private void SetName(UserProfile profile)
        {
            if (profile == null)
            {
                this.FirstName = string.Empty;
                this.LastName = string.Empty;
                this.DisplayName = string.Empty;
                return;
            }
            this.FirstName = profile.first_name ?? string.Empty;
            this.LastName = profile.last_name ?? string.Empty;
            // when both names are present, display name is last name + ", " + first name.
            if (!string.IsNullOrEmpty(this.LastName) && !string.IsNullOrEmpty(this.FirstName))
            {
                this.DisplayName = this.LastName + ", " + this.FirstName;
            }
            else
            {
                this.DisplayName = this.LastName + this.FirstName;
            }
        }

        /// <summary>
        /// A null profile yields an empty item with category None; any non-null profile yields
        /// category Work, even when its e-mail is empty.
        /// </summary>
        private void SetEmailItem(UserProfile profile)
        {
            if (profile == null)
            {
                this.EmailItem = new EmailItem
                {
                    category = EmailCategory.None, 
                    displayName = string.Empty, 
                    email = string.Empty
                };
                return;
            }
            string email = profile.email ?? string.Empty;

            string displayName = string.Empty;
            if (!string.IsNullOrEmpty(profile.real_name))
            {
                displayName = profile.real_name;
            }
            else
            {
                // when real name is missing, set displayname as the email address
                displayName = email;
            }
            this.EmailItem = new EmailItem
            {
                category = EmailCategory.Work, 
                displayName = displayName, 
                email = email
            };
        }
    }

    static class SlackContactsAPI
    {        
        private static readonly string APIBaseUrl = ServiceEndpoints.Rebase("https://slack.com/api/");

        private static readonly string ContactsURL = ServiceEndpoints.Rebase("https://slack.com/api/users.list");
        private static readonly string AuthTestURL = ServiceEndpoints.Rebase("https://slack.com/api/auth.test");
        private static readonly string AccountInfoURL = ServiceEndpoints.Rebase("https://slack.com/api/users.info");

        private static readonly DataContractJsonSerializer ContactsListSerializer = new DataContractJsonSerializer(typeof(ContactsList));
        private static readonly DataContractJsonSerializer AccountInfoListSerializer = new DataContractJsonSerializer(typeof(SlackAccountInfo));
        private static readonly DataContractJsonSerializer AuthTestResponseSerializer = new DataContractJsonSerializer(typeof(AuthTestResponse));
        private static readonly DataContractJsonSerializer AuthAccessResponseSerializer = new DataContractJsonSerializer(typeof(AuthAccessResponse));

        /// <summary>
        /// Chains two calls: the user_id from the auth.test task is sent to users.info together
        /// with the default scopes, and that reply completes tcs.
        /// </summary>
        public static Task<SlackAccountInfo> GetAccountInfo(OAuth2Service oauth)
        {
            return Task<SlackAccountInfo>.Factory.StartNewTCS<SlackAccountInfo>(tcs =>
            {
                GetUserId(oauth).ContinueWithTCS(tcs, (authResponse) =>
                {
                    // get account info
                    var scope = SlackContactsAPI.GetDefaultScopes();
                    var parameters = new KeyValuePair<string, string>[]
                    {
                        new KeyValuePair<string, string>("scope", scope),
                        new KeyValuePair<string, string>("user", authResponse.user_id)
                    };
                    HttpWebRequest request = SlackContactsAPI.CreateHttpWebRequest(AccountInfoURL, oauth.AccessToken, parameters, "GET");
                    var task = request.GetJsonResponse<SlackAccountInfo>(AccountInfoListSerializer);
                    task.CompleteWithTCS(tcs);
                });
            });
        }

        /// <summary>
        /// Posts to auth.test with no parameters; only the user_id of the reply is used, by
        /// GetAccountInfo.
        /// </summary>
        private static Task<AuthTestResponse> GetUserId(OAuth2Service oauth)
        {
            // get account id
            SecureStringOperations.MelveRix accessToken = oauth.AccessToken;
            var parameters = new KeyValuePair<string, string>[] { };
            HttpWebRequest request = SlackContactsAPI.CreateHttpWebRequest(AuthTestURL, oauth.AccessToken, parameters, "POST");
            return request.GetJsonResponse<AuthTestResponse>(AuthTestResponseSerializer);
        }

        /// <summary>
        /// Reads users.list in a single request with the default scopes; no cursor is passed, so
        /// only what Slack returns for that one call is read.
        /// </summary>
        public static Task<ContactsList> GetContactsList(OAuth2Service oauth)
        {
            var scope = SlackContactsAPI.GetDefaultScopes();
            var parameters = new KeyValuePair<string, string>[]
            {
                new KeyValuePair<string, string>("scope", scope)
            };
            HttpWebRequest request = SlackContactsAPI.CreateHttpWebRequest(ContactsURL, oauth.AccessToken, parameters, "GET");
            var task = request.GetJsonResponse< ContactsList>(SlackContactsAPI.ContactsListSerializer);
            return task;
        }

        /// <summary>
        /// Comma-separated Slack scopes; SlackContactsOAuth2 splits this same string into the scope
        /// list of the OAuth2 config.
        /// </summary>
        public static string GetDefaultScopes()
        {
            return "users:read,users.profile:read,users:read.email";
        }

        /// <summary>
        /// Joins "Bearer" and the token with a space into one MelveRix, copies its string form into
        /// the Authorization header, then calls Clear on the merged value.
        /// </summary>
        private static HttpWebRequest CreateHttpWebRequest(string urlBase, SecureStringOperations.MelveRix accessToken, KeyValuePair<string, string>[] parameters, string requestMethod = "GET")
        {
            Uri uri = GetSlackUri(urlBase, parameters);
            var request = (HttpWebRequest)WebRequest.Create(uri);
            var accessTokenPres = SecureStringOperations.MelveRix.MergeTokens(new MelveRix[] { SecureStringOperations.MelveRix.ToMelveRix("Bearer"), accessToken }, SecureStringOperations.MelveRix.ToMelveRix(" "));
            request.Headers[HttpRequestHeader.Authorization] = accessTokenPres.ToString();
            accessTokenPres.Clear();
            request.Method = requestMethod;
            return request;
        }

        /// <summary>
        /// Adds each parameter with a non-empty value as an escaped key=value pair, joined by
        /// '&amp;', and drops empty values. For example, (user, U1) and (x, "") give base?user=U1;
        /// if no pair is kept, the URL ends in a bare '?'.
        /// </summary>
        private static Uri GetSlackUri(string urlBase, KeyValuePair<string, string>[] getUrlParameters)
        {
            var str = new StringBuilder();
            foreach (var param in getUrlParameters)
            {
                if (!string.IsNullOrEmpty(param.Value))
                {
                    string urlStr = string.Format("{0}={1}", Uri.EscapeDataString(param.Key), Uri.EscapeDataString(param.Value));
                    str.AppendWithDelimiter(urlStr, '&');
                }
            }
            return new Uri(string.Format("{0}?{1}", urlBase, str.ToString()));
        }

        /// <summary>
        /// Puts the delimiter only between items, never before the first.
        /// </summary>
        static void AppendWithDelimiter(this StringBuilder sb, string s, char delim)
        {
            if (sb.Length > 0)
            {
                sb.Append(delim);
            }
            sb.Append(s);
        }
    }
}
