/*
 * Builds and sends the HTTP requests of the CloudMe web API and converts failed responses into the
 * service's own exceptions. Entry operations go through Call and Send, which set the method, write
 * or empty the body, read the JSON answer into the matching envelope type and rethrow mapped
 * WebExceptions. Requests either take a credential directly, as in Login, or are built
 * asynchronously by CloudMeService. The data-contract classes at the end mirror the answer
 * envelopes: a body holding a user, a user entry, one entry or a list of entries.
 */
using System;
using System.IO;
using System.Net;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using SecureStringOperations;

namespace CloudStorageService.CloudMe
{
    /// <summary>
    /// Calls of the CloudMe web API. Every request signs in with the account's "user:password"
    /// credential (basic authentication), and every answer is an envelope whose "body" holds the
    /// result.
    /// </summary>
    static class CloudMeAPI
    {
        /// <summary>
        /// Every request address in this class starts with this base address.
        /// </summary>
        public static readonly string URL = ServiceEndpoint.Map("CLOUDME_BASE_URL", "https://www.cloudme.com/v1");

        /// <summary>
        /// Kind strings are the first path segment of entry calls, so "folders/{id}" and
        /// "files/{id}" choose how the server treats the id.
        /// </summary>
        internal const string FolderKind = "folders";
        internal const string FileKind = "files";

        /// <summary>
        /// Puts the credential into the Authorization header of this one request; each call carries
        /// it again because no session is kept.
        /// </summary>
        public static HttpWebRequest CreateHttp(string url, MelveRix accessToken)
        {
            HttpWebRequest req = HttpWebRequestExtension.CreateHttpWebRequestWithTimeout(url);
            req.Headers[HttpRequestHeader.Authorization] = "Basic " + accessToken.ToBase64().ToString();
            return req;
        }

        public static IExternalDownloader CreateExternalDownloader(string uri, MelveRix accessToken)
        {
            return CloudStorageService.ExternalManager.ExternalTransfer.CreateExternalDownloader(CreateHttp(uri, accessToken));
        }

        public static IExternalUploader CreateExternalUploader(string uri, MelveRix accessToken)
        {
            return CloudStorageService.ExternalManager.ExternalTransfer.CreateExternalUploader(CreateHttp(uri, accessToken));
        }

        /// <summary>
        /// Checks a credential: the task ends with the account's user when the server takes it.
        /// </summary>
        public static Task<UserResponse> Login(MelveRix accessToken)
        {
            return Send<UserResponse>(CreateHttp(URL + "/user", accessToken), "GET", CancellationToken.None);
        }

        /// <summary>
        /// The service builds the request asynchronously, so the request is awaited before it is
        /// sent.
        /// </summary>
        public static async Task<UserResponse> GetUserInfo(CloudMeService service)
        {
            return await Send<UserResponse>(await service.CreateHttp(URL + "/user").ConfigureAwait(false), "GET", CancellationToken.None).ConfigureAwait(false);
        }

        public static async Task<UserEntryResponse> GetAccountInfo(string userId, CloudMeService service)
        {
            // The user id is escaped, so characters such as "/" cannot change the path.
            var req = await service.CreateHttp(URL + "/users/" + Uri.EscapeDataString(userId) + "/entry").ConfigureAwait(false);
            return await Send<UserEntryResponse>(req, "GET", CancellationToken.None).ConfigureAwait(false);
        }

        public static async Task<Entry> GetEntry(CloudMeService service, string kind, string id)
        {
            return (await Call(service, "GET", kind + "/" + Uri.EscapeDataString(id), CancellationToken.None).ConfigureAwait(false)).body.entry;
        }

        public static async Task<Entry[]> List(CloudMeService service, string folderId, CancellationToken cancellationToken)
        {
            // An answer without an entries field gives an empty array instead of null, so callers
            // can enumerate an empty folder directly.
            return (await Call(service, "GET", FolderKind + "/" + Uri.EscapeDataString(folderId) + "/entries", cancellationToken).ConfigureAwait(false)).body.entries ?? new Entry[0];
        }

        public static async Task<Entry> CreateFolder(CloudMeService service, string parentId, string name, CancellationToken cancellationToken)
        {
            // The folder name goes into the query string, escaped, so a name "a b" is sent as
            // "a%20b".
            return (await Call(service, "POST", FolderKind + "/" + Uri.EscapeDataString(parentId) + "/folders?name=" + Uri.EscapeDataString(name), cancellationToken).ConfigureAwait(false)).body.entry;
        }

        /// <summary>
        /// Puts a new file into the folder (a file of the same name there is replaced).
        /// </summary>
        public static Task<Entry> UploadFile(CloudMeService service, string folderId, string name, Stream stream, CancellationToken cancellationToken, Action<long> progress)
        {
            return Upload(service, FolderKind + "/" + Uri.EscapeDataString(folderId) + "/files?name=" + Uri.EscapeDataString(name), stream, cancellationToken, progress);
        }

        /// <summary>
        /// Replaces the content of a file.
        /// </summary>
        public static Task<Entry> UpdateFile(CloudMeService service, string fileId, Stream stream, CancellationToken cancellationToken, Action<long> progress)
        {
            return Upload(service, FileKind + "/" + Uri.EscapeDataString(fileId) + "/content", stream, cancellationToken, progress);
        }

        /// <summary>
        /// Sends both new files and replaced content with PUT as raw bytes. The body writer passed
        /// to Send streams the data, so Send does not set a zero length.
        /// </summary>
        static async Task<Entry> Upload(CloudMeService service, string path, Stream stream, CancellationToken cancellationToken, Action<long> progress)
        {
            var req = await service.CreateHttp(URL + "/" + path).ConfigureAwait(false);
            req.ContentType = "application/octet-stream";
            return (await Send<EntryResponse>(req, "PUT", cancellationToken, r => r.SetStreamBody(stream, cancellationToken, progress)).ConfigureAwait(false)).body.entry;
        }

        public static async Task Download(CloudMeService service, string fileId, long rangeOffset, long rangeSize, Stream stream, CancellationToken cancellationToken, Action<long> progress)
        {
            var req = await service.CreateHttp(DownloadURL(fileId)).ConfigureAwait(false);
            try
            {
                // The range offset and size are passed through with the request, and the response
                // body is copied into the caller's stream, reporting progress along the way.
                await req.GetStreamResponse(rangeOffset, rangeSize, Utils.DownloadAction(stream, cancellationToken, progress), cancellationToken).ConfigureAwait(false);
            }
            catch (WebException ex)
            {
                throw HandleException(ex);
            }
        }

        /// <summary>
        /// The content address of a file; UpdateFile uses the same path, and CloudMeFile uses this
        /// for external downloads and uploads.
        /// </summary>
        public static string DownloadURL(string fileId)
        {
            return URL + "/" + FileKind + "/" + Uri.EscapeDataString(fileId) + "/content";
        }

        public static async Task<Entry> Rename(CloudMeService service, string kind, string id, string name)
        {
            return (await Call(service, "POST", kind + "/" + Uri.EscapeDataString(id) + "/rename?name=" + Uri.EscapeDataString(name), CancellationToken.None).ConfigureAwait(false)).body.entry;
        }

        /// <summary>
        /// Moves or copies (action "move" or "copy") an entry into a folder, under a new name
        /// where one is given.
        /// </summary>
        public static async Task<Entry> Transfer(CloudMeService service, string action, string kind, string id, string folderId, string name)
        {
            // For example, kind "files", id "42", action "move", folder "7" and name "b.txt" give
            // "files/42/move?to=7&name=b.txt"; with name null the "&name=" part is left out.
            string path = kind + "/" + Uri.EscapeDataString(id) + "/" + action + "?to=" + Uri.EscapeDataString(folderId);
            if (name != null)
                path += "&name=" + Uri.EscapeDataString(name);
            return (await Call(service, "POST", path, CancellationToken.None).ConfigureAwait(false)).body.entry;
        }

        /// <summary>
        /// The answer body is not read into an entry; the task ends once the request succeeds.
        /// </summary>
        public static Task Delete(CloudMeService service, string kind, string id, CancellationToken cancellationToken)
        {
            return Call(service, "DELETE", kind + "/" + Uri.EscapeDataString(id), cancellationToken);
        }

        /// <summary>
        /// Every entry call goes through here, answering with the entry envelope; path is relative
        /// to URL and has its ids and names already escaped.
        /// </summary>
        static async Task<EntryResponse> Call(CloudMeService service, string method, string path, CancellationToken cancellationToken)
        {
            return await Send<EntryResponse>(await service.CreateHttp(URL + "/" + path).ConfigureAwait(false), method, cancellationToken).ConfigureAwait(false);
        }

        static async Task<T> Send<T>(HttpWebRequest req, string method, CancellationToken cancellationToken, Func<HttpWebRequest, Task> writeBody = null)
        {
            // The method is set before any body is written, because the body writer opens the
            // request stream.
            req.Method = method;
            try
            {
                if (writeBody != null)
                    await writeBody(req).ConfigureAwait(false);
                else if (method == "POST" || method == "PUT")
                    req.ContentLength = 0;
                // The answer is read as JSON into T. Only WebException is translated; any other
                // exception reaches the caller unchanged.
                return await req.GetJsonResponse<T>(null, cancellationToken).ConfigureAwait(false);
            }
            catch (WebException ex)
            {
                throw HandleException(ex);
            }
        }

        /// <summary>
        /// Returns the exception instead of throwing it, so the caller's throw keeps one place for
        /// the mapping.
        /// </summary>
        static Exception HandleException(WebException webException)
        {
            var resp = webException.Response as HttpWebResponse;
            // Without a response, only connection failures and timeouts get their own types; any
            // other status returns the original exception.
            if (resp == null)
            {
                if (webException.Status == WebExceptionStatus.ConnectFailure)
                    return new CloudConnectFailureException(webException);
                if (webException.Status == WebExceptionStatus.Timeout)
                    return new CloudTimeOutException(webException);
                return webException;
            }
            // The response is disposed here because only its status code is needed.
            using (resp)
            {
                switch (resp.StatusCode)
                {
                    case HttpStatusCode.Unauthorized:
                        return new CloudUnauthorizedAccessException(null, webException);
                    case HttpStatusCode.NotFound:
                        return new CloudFileNotFoundException(null, webException);
                    case HttpStatusCode.Conflict:
                        return new CloudDuplicateFileNameException(null, webException);
                    // 413 and 507 both mean the upload does not fit, so both map to the
                    // not-enough-space exception.
                    case HttpStatusCode.RequestEntityTooLarge:
                    case (HttpStatusCode)507:
                        return new CloudNoEnoughSpaceException(null, webException);
                    case HttpStatusCode.InternalServerError:
                        return new CloudInternalServerErrorException(webException);
                    case HttpStatusCode.ServiceUnavailable:
                        return new CloudServiceUnavailableException(webException);
                }
            }
            // Statuses not listed above, such as 400 or 403, keep the original WebException.
            return webException;
        }
    }

    /// <summary>
    /// Data members carry no Name, so each field name must match the JSON key exactly.
    /// </summary>
    [DataContract]
    class UserResponse
    {
        [DataMember] public UserBody body;
    }

    [DataContract]
    class UserBody
    {
        [DataMember] public User user;
    }

    [DataContract]
    class User
    {
        /// <summary>
        /// rootId is the id of the account's top folder.
        /// </summary>
        [DataMember] public string userId;
        [DataMember] public string username;
        [DataMember] public string rootId;
        /// <summary>
        /// Each drive holds the quota limit, current size and largest file size.
        /// </summary>
        [DataMember] public Drive[] drives;
    }

    [DataContract]
    class Drive
    {
        [DataMember] public long quotaLimit;
        [DataMember] public long currentSize;
        [DataMember] public long maxFileSize;
    }

    [DataContract]
    class UserEntryResponse
    {
        [DataMember] public UserEntryBody body;
    }

    [DataContract]
    class UserEntryBody
    {
        [DataMember] public GetUserEntryResponse getUserEntryResponse;
    }

    [DataContract]
    class GetUserEntryResponse
    {
        [DataMember] public UserEntry entry;
    }

    [DataContract]
    class EntryResponse
    {
        [DataMember] public EntryBody body;
    }

    [DataContract]
    class EntryBody
    {
        [DataMember] public Entry entry;
        [DataMember] public Entry[] entries;
    }

    /// <summary>
    /// A folder or file as the server tells it; folderType is a FolderType name.
    /// </summary>
    [DataContract]
    class Entry
    {
        [DataMember] public string id;
        [DataMember] public string name;
        [DataMember] public string type;
        [DataMember] public string folderType;
        [DataMember] public string parentId;
        [DataMember] public long size;
        [DataMember] public string created;
        [DataMember] public string modified;

        /// <summary>
        /// Only the exact value "folder" counts; any other type, including null, is treated as a
        /// file by CloudMeEntry.FromEntry.
        /// </summary>
        public bool IsFolder { get { return type == "folder"; } }
    }
}
