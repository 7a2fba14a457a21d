/*
 * Wraps Google Chat and People REST endpoints as static methods that each return a Task of a
 * data-contract type. Each method follows the same chain: build a URL, have the OAuth2Service
 * create an authorized request, read the JSON response with a shared serializer, and complete a
 * TaskCompletionSource with the result. Failures at any stage are routed to HandleException.
 * SendMessage adds a POST body step between creating the request and reading the response, and the
 * two contact methods take a page token so callers can walk result pages.
 */
using IMService.OAuth2;
using System;
using System.Runtime.Serialization.Json;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using System.Web;

namespace IMService.GoogleChat
{
    internal class GoogleChatAPI
    {
        private const string Version = "v1";
        private const string RootURL = "https://chat.googleapis.com/{0}/";
        private const string UserInfoURL = "https://www.googleapis.com/oauth2/v3/userinfo";
        private const string PeopleInfoURL = "https://people.googleapis.com/v1/people/{0}?personFields=emailAddresses,names";
        /// <summary>
        /// Both contact URLs already carry a query string, so the paging methods append pageToken
        /// with &amp; rather than ?. Each page holds at most the pageSize given in its URL.
        /// </summary>
        private const string ContactsURL = "https://people.googleapis.com/v1/people/me/connections?pageSize=1000&personFields=emailAddresses,metadata,names&sources=READ_SOURCE_TYPE_CONTACT&sources=READ_SOURCE_TYPE_PROFILE";
        private const string OtherContactsURL = "https://people.googleapis.com/v1/otherContacts?pageSize=500&readMask=emailAddresses,metadata,names&sources=READ_SOURCE_TYPE_CONTACT&sources=READ_SOURCE_TYPE_PROFILE";

        public const string SpaceType = "SPACE";
        public const string GroupChatType = "GROUP_CHAT";
        public const string DirectMessageType = "DIRECT_MESSAGE";

        /// <summary>
        /// One serializer per response type, built once and reused by every call.
        /// </summary>
        private static readonly DataContractJsonSerializer UserSerializer = new DataContractJsonSerializer(typeof(User));
        private static readonly DataContractJsonSerializer SpaceSerializer = new DataContractJsonSerializer(typeof(Space));
        private static readonly DataContractJsonSerializer SpaceListSerializer = new DataContractJsonSerializer(typeof(SpaceList));
        private static readonly DataContractJsonSerializer MembershipListSerializer = new DataContractJsonSerializer(typeof(MembershipList));
        private static readonly DataContractJsonSerializer MembershipSerializer = new DataContractJsonSerializer(typeof(Membership));
        private static readonly DataContractJsonSerializer MessageSerializer = new DataContractJsonSerializer(typeof(Message));
        private static readonly DataContractJsonSerializer ConnectionsSerializer = new DataContractJsonSerializer(typeof(Connections));
        private static readonly DataContractJsonSerializer OtherContactsSerializer = new DataContractJsonSerializer(typeof(OtherContacts));
        private static readonly DataContractJsonSerializer PersonSerializer = new DataContractJsonSerializer(typeof(Person));

        /// <summary>
        /// Queries the OAuth2 userinfo endpoint rather than a Chat URL, and deserializes the reply
        /// as User.
        /// </summary>
        public static Task<User> GetUser(OAuth2Service oauth)
        {
            return Task<User>.Factory.StartNewTCS<User>(tcs =>
            {
                // HandleException is passed at both stages, so a fault while creating the request
                // and a fault while reading the response both end in the same tcs.
                oauth.CreateHttp(UserInfoURL).ContinueWithExceptionHandlerTCS(tcs, req =>
                {
                    req.GetJsonResponse<User>(UserSerializer)
                        .CompleteWithExceptionHandlerTCS(tcs, HandleException);
                }, HandleException);
            });
        }

        /// <summary>
        /// No pageToken is sent, so the result is the single page the API returns first.
        /// </summary>
        public static Task<SpaceList> ListSpaces(OAuth2Service oauth)
        {
            return Task<SpaceList>.Factory.StartNewTCS<SpaceList>(tcs =>
            {
                string url = string.Format(RootURL, Version) + "spaces";
                oauth.CreateHttp(url).ContinueWithExceptionHandlerTCS(tcs, req =>
                {
                    req.GetJsonResponse<SpaceList>(SpaceListSerializer)
                        .CompleteWithExceptionHandlerTCS(tcs, HandleException);
                }, HandleException);
            });
        }
        /// <summary>
        /// name must be a full resource name such as spaces/abc, because it is appended directly to
        /// the root URL.
        /// </summary>
        public static Task<Space> GetSpace(OAuth2Service oauth, string name)
        {
            return Task<Space>.Factory.StartNewTCS<Space>(tcs =>
            {
                string url = string.Format(RootURL, Version) + name;
                oauth.CreateHttp(url).ContinueWithExceptionHandlerTCS(tcs, req =>
                {
                    req.GetJsonResponse<Space>(SpaceSerializer)
                        .CompleteWithExceptionHandlerTCS(tcs, HandleException);
                }, HandleException);
            });
        }
        public static Task<MembershipList> ListMembers(OAuth2Service oauth, string space)
        {
            return Task<MembershipList>.Factory.StartNewTCS<MembershipList>(tcs =>
            {
                string url = string.Format(RootURL, Version) + space + "/members";
                oauth.CreateHttp(url).ContinueWithExceptionHandlerTCS(tcs, req =>
                {
                    req.GetJsonResponse<MembershipList>(MembershipListSerializer)
                        .CompleteWithExceptionHandlerTCS(tcs, HandleException);
                }, HandleException);
            });
        }
        public static Task<Membership> GetMember(OAuth2Service oauth, string space, string member)
        {
            return Task<Membership>.Factory.StartNewTCS<Membership>(tcs =>
            {
                // For space spaces/abc and member 123 the URL ends in /v1/spaces/abc/members/123.
                string url = string.Format(RootURL, Version) + space + "/members/" + member;
                oauth.CreateHttp(url).ContinueWithExceptionHandlerTCS(tcs, req =>
                {
                    req.GetJsonResponse<Membership>(MembershipSerializer)
                        .CompleteWithExceptionHandlerTCS(tcs, HandleException);
                }, HandleException);
            });
        }
        //メッセージの送信
        public static Task<Message> SendMessage(OAuth2Service oauth, string space, string message)
        {
            return Task<Message>.Factory.StartNewTCS<Message>(tcs =>
            {
                string url = string.Format(RootURL, Version) + space + "/messages";
                oauth.CreateHttp(url).ContinueWithExceptionHandlerTCS(tcs, req =>
                {
                    // Method and content type are set before SetStringBody, and the response is
                    // requested only after the body task finishes, so the POST goes out with its
                    // JSON body.
                    req.Method = "POST";
                    req.ContentType = "application/json";
                    // JavaScriptStringEncode escapes quotes, backslashes and control characters so
                    // the text stays a valid JSON string: He said "hi" becomes {"text": "He said
                    // \"hi\""}. The doubled braces are literal braces in string.Format.
                    string body = string.Format("{{\"text\": \"{0}\"}}", HttpUtility.JavaScriptStringEncode(message));
                    req.SetStringBody(body)
                       .ContinueWithExceptionHandlerTCS(tcs, () =>
                       {
                           req.GetJsonResponse<Message>(MessageSerializer)
                                .CompleteWithExceptionHandlerTCS(tcs, HandleException);
                       }, HandleException);
                }, HandleException);
            });
        }
        public static Task<Person> GetPeople(OAuth2Service oauth, string peopleId)
        {
            return Task<Person>.Factory.StartNewTCS<Person>(tcs =>
            {
                string url = string.Format(PeopleInfoURL, peopleId);
                oauth.CreateHttp(url).ContinueWithExceptionHandlerTCS(tcs, req =>
                {
                    req.GetJsonResponse<Person>(PersonSerializer)
                        .CompleteWithExceptionHandlerTCS(tcs, HandleException);
                }, HandleException);
            });
        }
        public static Task<Connections> GetConnections(OAuth2Service oauth, string pageToken)
        {
            // A null or empty pageToken requests the first page. Otherwise the token, normally the
            // nextPageToken of the previous page, is appended to the URL.
            string url = ContactsURL;
            if (!string.IsNullOrEmpty(pageToken))
            {
                url = url + "&pageToken=" + pageToken;
            }

            return Task<Connections>.Factory.StartNewTCS<Connections>(tcs =>
            {
                oauth.CreateHttp(url).ContinueWithExceptionHandlerTCS(tcs, req =>
                {
                    req.GetJsonResponse<Connections>(ConnectionsSerializer)
                        .CompleteWithExceptionHandlerTCS(tcs, HandleException);
                }, HandleException);
            });
        }
        public static Task<OtherContacts> ListOtherContacts(OAuth2Service oauth, string pageToken)
        {
            string url = OtherContactsURL;
            if (!string.IsNullOrEmpty(pageToken))
            {
                url = url + "&pageToken=" + pageToken;
            }

            return Task<OtherContacts>.Factory.StartNewTCS<OtherContacts>(tcs =>
            {
                oauth.CreateHttp(url).ContinueWithExceptionHandlerTCS(tcs, req =>
                {
                    req.GetJsonResponse<OtherContacts>(OtherContactsSerializer)
                        .CompleteWithExceptionHandlerTCS(tcs, HandleException);
                }, HandleException);
            });
        }

        /// <summary>
        /// Faults the tcs with the aggregate's inner exceptions rather than the wrapper, so
        /// awaiting code sees the original errors. TrySetException leaves an already completed tcs
        /// unchanged instead of throwing.
        /// </summary>
        private static void HandleException<T>(TaskCompletionSource<T> tcs, AggregateException exception)
        {
            tcs.TrySetException(exception.InnerExceptions);
        }
    }

    /// <summary>
    /// Mirrors one page of the connections response. Keys absent from the JSON leave a field at its
    /// default, so persons and nextPageToken are null when the reply has none and totalItems is 0.
    /// </summary>
    [DataContract]
    public class Connections
    {
        [DataMember(Name = "connections")]
        public Person[] persons;
        [DataMember(Name = "nextPageToken")]
        public string nextPageToken;
        [DataMember(Name = "totalItems")]
        public int totalItems;
    }


    /// <summary>
    /// Same shape for the otherContacts response, where the count arrives as totalSize.
    /// </summary>
    [DataContract]
    public class OtherContacts
    {
        [DataMember(Name = "otherContacts")]
        public Person[] persons;
        [DataMember(Name = "nextPageToken")]
        public string nextPageToken;
        [DataMember(Name = "totalSize")]
        public int totleSize;
    }

    /// <summary>
    /// Holds one contact. emails and names are arrays because a person can have several of each,
    /// and either may be null if the response omits it.
    /// </summary>
    [DataContract]
    public class Person
    {
        [DataMember(Name = "resourceName")]
        public string resourceName;
        [DataMember(Name = "metadata")]
        public Metadata metadata;
        [DataMember(Name = "emailAddresses")]
        public Email[] emails;
        [DataMember(Name = "names")]
        public Name[] names;
    }

    [DataContract]
    public class Email
    {
        [DataMember(Name = "value")]
        public string value;
    }

    [DataContract]
    public class Source
    {
        [DataMember(Name = "type")]
        public string type;
        [DataMember(Name = "id")]
        public string id;
    }

    [DataContract]
    public class Metadata
    {
        [DataMember(Name = "sources")]
        public Source[] sources;
        [DataMember(Name = "objectType")]
        public string objectType;
    }

    [DataContract]
    public class Name
    {
        [DataMember(Name = "displayName")]
        public string displayName;
        [DataMember(Name = "displayNameLastFirst")]
        public string displayNameLastFirst;
        [DataMember(Name = "familyName")]
        public string familyName;
        [DataMember(Name = "givenName")]
        public string givenName;
    }
}
