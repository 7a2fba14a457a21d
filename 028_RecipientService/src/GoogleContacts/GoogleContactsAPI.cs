/*
 * Declares the JSON data contracts for Google People API responses and the static calls that fetch
 * them: the signed-in account, pages of saved contacts, and pages of other contacts. Each call
 * comes in two forms. One hands the URL and a request-configuring callback to
 * OAuth2Service.HttpExecute. The other builds the request itself from a raw access token through
 * OAuth2API.CreateHttp and runs it inside Task.Factory.StartNewTCS. Both forms send a GET that
 * asks for JSON, parse the body with a shared static DataContractJsonSerializer, and complete the
 * task with the parsed object. Paging works by passing a response's nextPageToken into the next
 * call.
 */
using RecipientService.OAuth2;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using static RecipientService.GoogleContacts.GoogleContactsAPI;

namespace RecipientService.GoogleContacts
{
    /// <summary>
    /// One page from the connections endpoint. To get the page after this one, pass nextPageToken
    /// to GetConnections; a null or empty token there asks for the first page again.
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
    /// One page from the otherContacts endpoint, paged the same way as Connections. The JSON key
    /// totalSize is read into totleSize.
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
    /// Members whose keys are missing from the JSON stay null after deserialization. For example,
    /// the other-contacts read mask never asks for addresses, imClients or organizations, so those
    /// arrays are null on every Person returned by GetOtherContacts.
    /// </summary>
    [DataContract]
    public class Person
    {
        [DataMember(Name = "resourceName")]
        public string resourceName;
        [DataMember(Name = "addresses")]
        public Address[] addresses;
        [DataMember(Name = "emailAddresses")]
        public Email[] emails;
        [DataMember(Name = "imClients")]
        public ImClient[] imClients;
        [DataMember(Name = "names")]
        public Name[] names;
        [DataMember(Name = "organizations")]
        public Organization[] organizations;
        [DataMember(Name = "phoneNumbers")]
        public PhoneNumber[] phoneNumbers;
    }
    [DataContract]
    public class Address
    {
        [DataMember(Name = "metadata")]
        public FieldMetadata metadata;
        [DataMember(Name = "formattedValue")]
        public string formattedValue;
    }
    [DataContract]
    public class Email
    {
        [DataMember(Name = "value")]
        public string value;
        [DataMember(Name = "type")]
        public string type;
        [DataMember(Name = "displayName")]
        public string displayName;
    }
    [DataContract]
    public class ImClient
    {
        [DataMember(Name = "metadata")]
        public FieldMetadata metadata;
        [DataMember(Name = "username")]
        public string username;
        [DataMember(Name = "type")]
        public string type;
        [DataMember(Name = "formattedType")]
        public string formattedType;
        [DataMember(Name = "protocol")]
        public string protocol;
        [DataMember(Name = "formattedProtocol")]
        public string formattedProtocol;
    }
    [DataContract]
    public class Name
    {
        [DataMember(Name = "metadata")]
        public FieldMetadata metadata;
        [DataMember(Name = "displayName")]
        public string displayName;
        [DataMember(Name = "displayNameLastFirst")]
        public string displayNameLastFirst;
        [DataMember(Name = "familyName")]
        public string familyName;
        [DataMember(Name = "givenName")]
        public string givenName;
        [DataMember(Name = "middleName")]
        public string middleName;
    }
    [DataContract]
    public class Organization
    {
        [DataMember(Name = "metadata")]
        public FieldMetadata metadata;
        [DataMember(Name = "name")]
        public string name;
        [DataMember(Name = "location")]
        public string location;
    }
    [DataContract]
    public class PhoneNumber
    {
        [DataMember(Name = "metadata")]
        public FieldMetadata metadata;
        [DataMember(Name = "value")]
        public string value;
        [DataMember(Name = "type")]
        public string type;
        [DataMember(Name = "formattedType")]
        public string formattedType;
    }
    /// <summary>
    /// Only the primary flag is mapped; any other metadata keys in the JSON are ignored.
    /// </summary>
    [DataContract]
    public class FieldMetadata
    {
        [DataMember(Name = "primary")]
        public bool primary;
    }

    static class GoogleContactsAPI
    {
        /// <summary>
        /// Asks only for emailAddresses and names, so the other Person arrays come back null from
        /// either GetAccountInfo overload.
        /// </summary>
        private static readonly string AccountInfoUrl = ServiceEndpoints.Rebase("https://people.googleapis.com/v1/people/me?personFields=emailAddresses,names");
        /// <summary>
        /// Each serializer is created once per result type and shared by both overloads of the
        /// matching call.
        /// </summary>
        private static readonly System.Runtime.Serialization.Json.DataContractJsonSerializer PersonSerializer = new System.Runtime.Serialization.Json.DataContractJsonSerializer(typeof(Person));

        /// <summary>
        /// Gets up to 1000 contacts per page, only from the contact source, with the person fields
        /// that Person maps.
        /// </summary>
        private static readonly string ConnectionsUrl = ServiceEndpoints.Rebase("https://people.googleapis.com/v1/people/me/connections?pageSize=1000&personFields=addresses,emailAddresses,imClients,locations,names,organizations,phoneNumbers&sources=READ_SOURCE_TYPE_CONTACT");
        private static readonly System.Runtime.Serialization.Json.DataContractJsonSerializer ConnectionsSerializer = new System.Runtime.Serialization.Json.DataContractJsonSerializer(typeof(Connections));

        /// <summary>
        /// Other contacts use readMask rather than personFields, with a page size of 500.
        /// </summary>
        private static readonly string OtherContactsUrl = ServiceEndpoints.Rebase("https://people.googleapis.com/v1/otherContacts?pageSize=500&readMask=emailAddresses,metadata,names,phoneNumbers");
        private static readonly System.Runtime.Serialization.Json.DataContractJsonSerializer OtherContactsSerializer = new System.Runtime.Serialization.Json.DataContractJsonSerializer(typeof(OtherContacts));

        /// <summary>
        /// HttpExecute receives the URL and a callback taking the completion source and request;
        /// the callback sets the verb and Accept header, then completes the task from the parsed
        /// response.
        /// </summary>
        public static Task<Person> GetAccountInfo(OAuth2Service oauth, CancellationToken cancellation = default(CancellationToken))
        {
            return oauth.HttpExecute<Person>(AccountInfoUrl, (tcs, req) =>
            {
                req.Method = "GET";
                req.Accept = "application/json";
                req.GetJsonResponse<Person>(PersonSerializer, cancellation).CompleteWithTCS(tcs);
            });
        }

        public static Task<Connections> GetConnections(OAuth2Service oauth, string pageToken, CancellationToken cancellation = default(CancellationToken))
        {
            string url = ConnectionsUrl;
            // A null or empty token leaves the URL unchanged, which returns the first page;
            // otherwise the token is appended as a query parameter.
            if (!string.IsNullOrEmpty(pageToken))
            {
                url += "&pageToken=" + pageToken;
            }
            return oauth.HttpExecute<Connections>(url, (tcs, req) =>
            {
                req.Method = "GET";
                req.Accept = "application/json";
                req.GetJsonResponse<Connections>(ConnectionsSerializer, cancellation).CompleteWithTCS(tcs);
            });
        }

        /// <summary>
        /// Same request pattern as GetConnections, but against the other-contacts URL and parsed as
        /// OtherContacts.
        /// </summary>
        public static Task<OtherContacts> GetOtherContacts(OAuth2Service oauth, string pageToken, CancellationToken cancellation = default(CancellationToken))
        {
            string url = OtherContactsUrl;
            if (!string.IsNullOrEmpty(pageToken))
            {
                url += "&pageToken=" + pageToken;
            }
            return oauth.HttpExecute<OtherContacts>(url, (tcs, req) =>
            {
                req.Method = "GET";
                req.Accept = "application/json";
                req.GetJsonResponse<OtherContacts>(OtherContactsSerializer, cancellation).CompleteWithTCS(tcs);
            });
        }

        /// <summary>
        /// Overload for callers that hold an access token rather than an OAuth2Service; it creates
        /// the request directly.
        /// </summary>
        public static Task<Person> GetAccountInfo(SecureStringOperations.MelveRix accessToken, CancellationToken cancellation = default(CancellationToken))
        {
            // The request is created before StartNewTCS is called, so problems building the URI
            // surface in the caller and not in the returned task.
            var req = OAuth2API.CreateHttp(new System.Uri(AccountInfoUrl), accessToken);

            return Task<Person>.Factory.StartNewTCS(tcs =>
            {
                req.Method = "GET";
                req.Accept = "application/json";
                req.GetJsonResponse<Person>(PersonSerializer, cancellation).CompleteWithTCS(tcs);
            });
        }

        /// <summary>
        /// The page token comes first here; it is appended exactly as in the OAuth2Service overload
        /// before the request is created.
        /// </summary>
        public static Task<Connections> GetConnections(string pageToken, SecureStringOperations.MelveRix accessToken, CancellationToken cancellation = default(CancellationToken))
        {
            string url = ConnectionsUrl;
            if (!string.IsNullOrEmpty(pageToken))
            {
                url += "&pageToken=" + pageToken;
            }
            var req = OAuth2API.CreateHttp(new System.Uri(url), accessToken);

            return Task<Connections>.Factory.StartNewTCS(tcs =>
            {
                req.Method = "GET";
                req.Accept = "application/json";
                req.GetJsonResponse<Connections>(ConnectionsSerializer, cancellation).CompleteWithTCS(tcs);
            });
        }

        public static Task<OtherContacts> GetOtherContacts(string pageToken, SecureStringOperations.MelveRix accessToken, CancellationToken cancellation = default(CancellationToken))
        {
            string url = OtherContactsUrl;
            if (!string.IsNullOrEmpty(pageToken))
            {
                url += "&pageToken=" + pageToken;
            }
            var req = OAuth2API.CreateHttp(new System.Uri(url), accessToken);

            return Task<OtherContacts>.Factory.StartNewTCS(tcs =>
            {
                req.Method = "GET";
                req.Accept = "application/json";
                req.GetJsonResponse<OtherContacts>(OtherContactsSerializer, cancellation).CompleteWithTCS(tcs);
            });
        }
    }
}
