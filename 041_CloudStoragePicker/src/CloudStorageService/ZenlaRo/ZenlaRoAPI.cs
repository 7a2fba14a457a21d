/*
 * Wraps each ZenlaRo server call as a task and defines the JSON shapes of its answers. Calls made
 * before a token exists (server info, login) build their request directly. Calls that need a token
 * go through Execute into service.HttpExecute, which gets the full URL and a callback that fills
 * the request and completes the TaskCompletionSource. Send writes the body and Receive reads and
 * deserializes the answer. Both turn a WebException into one of the Cloud* exceptions in
 * HandleException, so callers see the same error types for every call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace CloudStorageService.ZenlaRo
{
    /// <summary>
    /// Calls of the ZenlaRo file-share server (API v3). Bodies and answers are JSON; calls after
    /// sign-in carry the access token as a bearer token.
    /// </summary>
    static class ZenlaRoAPI
    {
        /// <summary>
        /// Every path in this class is appended to this base, so a path must start with a slash.
        /// </summary>
        public static readonly string URL = ServiceEndpoint.Map("ZENLARO_BASE_URL", "https://www.fileshare.example/api/v3");

        /// <summary>
        /// Escapes one path or query value, with null sent as empty. For example "a b/c" becomes
        /// "a%20b%2Fc", so an id with a slash stays one path segment.
        /// </summary>
        static string Q(string value)
        {
            return Uri.EscapeDataString(value ?? string.Empty);
        }

        /// <summary>
        /// Adds the bearer header to a request with the library's timeout, for calls that hold a
        /// raw access token instead of a service.
        /// </summary>
        public static HttpWebRequest CreateHttp(string prefixUrlString, string accessToken)
        {
            HttpWebRequest req = HttpWebRequestExtension.CreateHttpWebRequestWithTimeout(prefixUrlString);
            req.Headers[HttpRequestHeader.Authorization] = "Bearer " + accessToken;
            return req;
        }

        /// <summary>
        /// The server's time (the auth key is tied to its minute) and, when asked for, the texts
        /// of the given release and build.
        /// </summary>
        public static Task<ServerInfo> GetServerInfo(string src, string srcId, bool isRequestStringList = false, string release = null, string build = null)
        {
            // For example src "app" and srcId "42" give URL + "/serverinfo?src=app&srcId=42".
            string url = URL + "/serverinfo?src=" + Q(src) + "&srcId=" + Q(srcId);
            // release and build are escaped like the other values, so a null one is sent as an
            // empty value.
            if (isRequestStringList)
                url += "&stringList=true&release=" + Q(release) + "&build=" + Q(build);
            // No Authorization header is set, because this call is made before sign-in.
            return Send<ServerInfo>(HttpWebRequestExtension.CreateHttpWebRequestWithTimeout(url), "GET", null, CancellationToken.None);
        }

        public static Task<AuthorizationInfo> Login(string src, string srcId, string authKey, string email, string appVersion)
        {
            // The anonymous object serializes with its member names as JSON keys, e.g.
            // {"src":…,"srcId":…,"authKey":…,"email":…,"appVersion":…}.
            return Send<AuthorizationInfo>(HttpWebRequestExtension.CreateHttpWebRequestWithTimeout(URL + "/auth/login"), "POST",
                new { src, srcId, authKey, email, appVersion }, CancellationToken.None);
        }

        public static Task Logout(ZenlaRoService service)
        {
            // The body is null, so Send sets Content-Length 0 for this POST.
            return Execute<object>(service, "POST", "/auth/logout", null);
        }

        public static Task<UserInfo> GetUserInfo(string accessToken)
        {
            // Checks a token directly, without going through a service.
            return Send<UserInfo>(CreateHttp(URL + "/user", accessToken), "GET", null, CancellationToken.None);
        }

        public static Task<UserInfo> GetUserInfo(ZenlaRoService service)
        {
            // Same call as the overload above, but through the service's HttpExecute.
            return Execute<UserInfo>(service, "GET", "/user", null);
        }

        public static Task<Item> GetItem(ZenlaRoService service, string id)
        {
            return Execute<Item>(service, "GET", "/item/" + Q(id), null);
        }

        public static async Task<Item[]> List(ZenlaRoService service, string folderId, CancellationToken cancellationToken)
        {
            // An answer without an items array gives an empty array, so callers never get null.
            return (await Execute<ItemList>(service, "GET", "/folder/" + Q(folderId) + "/items", null, cancellationToken).ConfigureAwait(false)).items ?? new Item[0];
        }

        public static Task<Item> CreateFolder(ZenlaRoService service, string parentId, string name, CancellationToken cancellationToken)
        {
            return Execute<Item>(service, "POST", "/folder/" + Q(parentId) + "/folders", new { name }, cancellationToken);
        }

        /// <summary>
        /// Sends a new file into a folder, or (folderId null) new content of the file fileId.
        /// </summary>
        public static Task<Item> Upload(ZenlaRoService service, string folderId, string name, string fileId, Stream stream, CancellationToken cancellationToken, Action<long> progress)
        {
            // A null fileId makes a new file, e.g. POST /item/upload?folderId=F&name=a.txt. Any
            // other fileId replaces content with PUT /item/{fileId}/content, where folderId and
            // name are not sent.
            string path = fileId == null ? "/item/upload?folderId=" + Q(folderId) + "&name=" + Q(name) : "/item/" + Q(fileId) + "/content";
            return service.HttpExecute<Item>(URL + path, (tcs, req) =>
            {
                req.Method = fileId == null ? "POST" : "PUT";
                req.ContentType = "application/octet-stream";
                // The stream is written first, and only when that task ends is the answer read as
                // an Item and handed to tcs.
                req.SetStreamBody(stream, cancellationToken, progress)
                    .ContinueWithTCS(tcs, () => Receive<Item>(req, cancellationToken).CompleteWithTCS(tcs));
            });
        }

        public static Task<VoidTaskResult> Download(ZenlaRoService service, string fileId, long rangeOffset, long rangeSize, Stream stream, CancellationToken cancellationToken, Action<long> progress)
        {
            // The body is streamed into the caller's stream for the given byte range. Success
            // gives a VoidTaskResult, and a fault goes through the AggregateException form of
            // HandleException.
            return service.HttpExecute<VoidTaskResult>(URL + "/item/" + Q(fileId) + "/content", (tcs, req) =>
                req.GetStreamResponse(rangeOffset, rangeSize, Utils.DownloadAction(stream, cancellationToken, progress), cancellationToken)
                    .ContinueWithExceptionHandlerTCS(tcs, () => tcs.TrySetResult(), HandleException));
        }

        public static Task<Item> Rename(ZenlaRoService service, string id, string name)
        {
            return Execute<Item>(service, "POST", "/item/" + Q(id) + "/rename", new { name });
        }

        /// <summary>
        /// Moves or copies (action "move" or "copy") an item into a folder, under a new name where
        /// one is given.
        /// </summary>
        public static Task<Item> Transfer(ZenlaRoService service, string action, string id, string folderId, string name)
        {
            // action goes into the path unescaped. A null name is still sent, as JSON null,
            // because the serializer's default keeps null members.
            return Execute<Item>(service, "POST", "/item/" + Q(id) + "/" + action, new { folderId, name });
        }

        public static Task Delete(ZenlaRoService service, string id, CancellationToken cancellationToken)
        {
            return Execute<object>(service, "DELETE", "/item/" + Q(id), null, cancellationToken);
        }

        /// <summary>
        /// A link that anyone may open the item with.
        /// </summary>
        public static async Task<Uri> GetSharedLink(ZenlaRoService service, string id)
        {
            // The answer's url is parsed as an absolute Uri, so a missing or relative url makes
            // the Uri constructor throw.
            return new Uri((await Execute<LinkInfo>(service, "POST", "/item/" + Q(id) + "/share", null).ConfigureAwait(false)).url);
        }

        public static async Task<Uri> ShortenUrl(ZenlaRoService service, string originalUrl)
        {
            return new Uri((await Execute<LinkInfo>(service, "POST", "/shorten", new { url = originalUrl }).ConfigureAwait(false)).url);
        }

        /// <summary>
        /// Tells the server that the file at uri was shared from another service (picker id and
        /// user); the task ends with the link the share is tracked under.
        /// </summary>
        public static async Task<Uri> TrackingShared(ZenlaRoService service, string src, Uri uri, PickerId id, string userId, string fileId, string createdTime, string modifiedTime, string name, long size, string appName, string typeName)
        {
            // The picker id is sent as its number and the uri as its absolute form.
            var body = new { src, url = uri.AbsoluteUri, pickerId = (int)id, userId, fileId, createdTime, modifiedTime, name, size, appName, typeName };
            return new Uri((await Execute<LinkInfo>(service, "POST", "/tracking/shared", body).ConfigureAwait(false)).url);
        }

        static Task<T> Execute<T>(ZenlaRoService service, string method, string path, object body, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Common path of every call made after sign-in: HttpExecute supplies the request, and
            // the result or fault of Send completes tcs.
            return service.HttpExecute<T>(URL + path, (tcs, req) => Send<T>(req, method, body, cancellationToken).CompleteWithTCS(tcs));
        }

        static async Task<T> Send<T>(HttpWebRequest req, string method, object body, CancellationToken cancellationToken)
        {
            // The method must be set before any body is written.
            req.Method = method;
            try
            {
                // A body is written as JSON. A POST or PUT without one gets an explicit
                // Content-Length of 0, so an empty body still goes out with a length.
                if (body != null)
                {
                    req.ContentType = "application/json";
                    await req.SetStringBody(JsonConvert.SerializeObject(body), cancellationToken).ConfigureAwait(false);
                }
                else if (method == "POST" || method == "PUT")
                    req.ContentLength = 0;
            }
            catch (WebException ex)
            {
                // Only a WebException raised while writing the body is translated here. Any other
                // exception passes through unchanged.
                throw HandleException(ex);
            }
            return await Receive<T>(req, cancellationToken).ConfigureAwait(false);
        }

        static async Task<T> Receive<T>(HttpWebRequest req, CancellationToken cancellationToken)
        {
            try
            {
                // Reads the whole answer as text and deserializes it into T. A WebException from
                // an error status is translated the same way as in Send.
                string json = await req.GetStringResponse(cancellationToken).ConfigureAwait(false);
                return JsonConvert.DeserializeObject<T>(json);
            }
            catch (WebException ex)
            {
                throw HandleException(ex);
            }
        }

        /// <summary>
        /// Used by Download, whose continuation hands over an AggregateException. Only its first
        /// inner exception is looked at, and it is translated when it is a WebException.
        /// </summary>
        static void HandleException<T>(TaskCompletionSource<T> tcs, AggregateException exception)
        {
            var webException = exception.InnerException as WebException;
            tcs.TrySetException(webException != null ? HandleException(webException) : exception.InnerException);
        }

        static Exception HandleException(WebException webException)
        {
            // With no HTTP answer, only connect failures and timeouts get their own types. For
            // example, a name-resolution failure comes back as the original WebException.
            var resp = webException.Response as HttpWebResponse;
            if (resp == null)
            {
                if (webException.Status == WebExceptionStatus.ConnectFailure)
                    return new CloudConnectFailureException(webException);
                if (webException.Status == WebExceptionStatus.Timeout)
                    return new CloudTimeOutException(webException);
                return webException;
            }
            // The error response is disposed once its status has been read.
            using (resp)
            {
                switch (resp.StatusCode)
                {
                    case HttpStatusCode.Unauthorized:
                        return new CloudUnauthorizedAccessException(null, webException);
                    case HttpStatusCode.Forbidden:
                        return new CloudForbiddenException(webException);
                    case HttpStatusCode.NotFound:
                        return new CloudFileNotFoundException(null, webException);
                    case HttpStatusCode.Conflict:
                        return new CloudDuplicateFileNameException(null, webException);
                    case HttpStatusCode.RequestEntityTooLarge:
                    // 507 is the HTTP Insufficient Storage status. It is treated like 413 as a
                    // lack of space.
                    case (HttpStatusCode)507:
                        return new CloudNoEnoughSpaceException(null, webException);
                    case HttpStatusCode.InternalServerError:
                        return new CloudInternalServerErrorException(webException);
                    case HttpStatusCode.ServiceUnavailable:
                        return new CloudServiceUnavailableException(webException);
                }
            }
            // Any other status, e.g. 400, is given back as the original WebException.
            return webException;
        }
    }

    /// <summary>
    /// These answer classes are filled by Newtonsoft from JSON keys matching their field names.
    /// </summary>
    class ServerInfo
    {
        public string serverTime;
        public Dictionary<string, string> stringList;
    }

    class AuthorizationInfo
    {
        public string accessToken;
        public string expiresTimestamp;
    }

    class UserInfo
    {
        public string email;
        public string accountType;
        public long totalSpace;
        public long usedSpace;
        public long maxUpload;
        public CloudStorage cloudStorage;
    }

    class CloudStorage
    {
        /// <summary>
        /// Empty when the answer has no services key.
        /// </summary>
        public List<Service> services = new List<Service>();
    }

    /// <summary>
    /// Another storage service the account is joined to, whose space ZenlaRo can share from.
    /// </summary>
    class Service
    {
        public string name;
        public bool sharingEnabled;
        public long totalSpace;
        public long usedSpace;
    }

    class ItemList
    {
        public Item[] items;
    }

    class Item
    {
        public string id;
        public string name;
        public bool isFolder;
        public string parentId;
        public long size;
        /// <summary>
        /// The server's time texts are parsed into DateTime by the deserializer.
        /// </summary>
        public DateTime createdTime;
        public DateTime modifiedTime;
    }

    class LinkInfo
    {
        public string url;
    }
}
