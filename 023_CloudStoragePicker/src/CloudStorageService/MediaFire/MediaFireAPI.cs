/*
 * Wraps each MediaFire call in a method that builds the call's address, sends it and yields one
 * field of the JSON answer. Address and Param build the query string. Execute hands the address to
 * the service's HttpExecute with a callback that, given the request and a completion source, sends
 * it through Send, which unwraps the response envelope; the selector then picks the field that
 * becomes the task's result. GetAccessToken signs in without a service and yields the session
 * token, and Upload and Download stream data instead. Send and Download pass each WebException
 * through HandleException, which maps known statuses to cloud exceptions.
 */
using System;
using System.IO;
using System.Net;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using SecureStringOperations;

namespace CloudStorageService.MediaFire
{
    /// <summary>
    /// Calls of the MediaFire web API (version 1.5): each call is a module/action.php address
    /// answering JSON under "response"; calls after sign-in carry the session token.
    /// </summary>
    internal static class MediaFireAPI
    {
        /// <summary>
        /// Read once, when the class is first used; every address built below starts with it.
        /// </summary>
        public static readonly string URL = ServiceEndpoint.Map("MEDIAFIRE_BASE_URL", "https://www.mediafire.com/api/1.5");

        public const string RootFolderKey = "myfiles";

        /// <summary>
        /// Example: Address("folder/get_content", "&amp;folder_key=myfiles") gives URL +
        /// "/folder/get_content.php?response_format=json&amp;folder_key=myfiles". The query already
        /// contains "?", so every further parameter, the session token included, is appended with
        /// "&amp;".
        /// </summary>
        static string Address(string action, string query = null)
        {
            return URL + "/" + action + ".php?response_format=json" + (query ?? string.Empty);
        }

        /// <summary>
        /// The value is percent-escaped, so "a b&amp;c" becomes "a%20b%26c" and cannot start a new
        /// parameter; a null value makes Uri.EscapeDataString throw.
        /// </summary>
        static string Param(string name, string value)
        {
            return "&" + name + "=" + Uri.EscapeDataString(value);
        }

        public static HttpWebRequest CreateHttp(String prefixUrlString, String accessToken)
        {
            // The token is appended as one more parameter, so prefixUrlString must already contain
            // the query part, as every Address result does.
            return HttpWebRequestExtension.CreateHttpWebRequestWithTimeout(prefixUrlString + Param("session_token", accessToken));
        }

        public static IExternalDownloader CreateExternalDownloader(String downloadUrlString)
        {
            // The download address is used as given, with no session token appended.
            return CloudStorageService.ExternalManager.ExternalTransfer.CreateExternalDownloader(HttpWebRequestExtension.CreateHttpWebRequestWithTimeout(downloadUrlString));
        }

        public static IExternalUploader CreateExternalUploader(String prefixUrlString, String accessToken)
        {
            return CloudStorageService.ExternalManager.ExternalTransfer.CreateExternalUploader(CreateHttp(prefixUrlString, accessToken));
        }

        /// <summary>
        /// Signs in; the task ends with a session token. The password comes Base64-encoded, as the
        /// login form and the kept credentials hold it (or as it is, where it is no Base64).
        /// </summary>
        public static async Task<String> GetAccessToken(String email, MelveRix password, String applicationId, String signature)
        {
            MelveRix plain;
            try
            {
                plain = password.FromBase64();
            }
            catch
            {
                plain = password;
            }
            var req = HttpWebRequestExtension.CreateHttpWebRequestWithTimeout(Address("user/get_session_token"));
            req.Method = "POST";
            req.ContentType = "application/x-www-form-urlencoded";
            // The password goes as form-escaped Base64, so no character of it can end the field.
            var body = StreamOperations.CreateStreamWithSecretData(
                "email=" + Uri.EscapeDataString(email) + "&password=[%]" + Param("application_id", applicationId) + Param("signature", signature),
                new[] { plain.ToBase64().Replace("+", "%2B").Replace("/", "%2F").Replace("=", "%3D") });
            try
            {
                // ZeroStream runs in finally, so it runs even when writing the body throws or is
                // cancelled.
                await req.SetStreamBody(body).ConfigureAwait(false);
            }
            finally
            {
                body.ZeroStream();
            }
            // The sign-in calls Send directly with no cancellation; the token is read from the
            // session_token field of the answer.
            return (await Send(req, CancellationToken.None).ConfigureAwait(false)).session_token;
        }

        public static Task<AccountInfo> GetAccountInfo(MediaFireService service)
        {
            return Execute(service, Address("user/get_info"), response => response.user_info);
        }

        public static Task<SystemLimits> GetSystemLimits(MediaFireService service)
        {
            return Execute(service, Address("system/get_limits"), response => response.limits);
        }

        public static Task EmptyTrash(MediaFireService service)
        {
            // The selector returns the whole body, and the caller only sees success or the mapped
            // failure.
            return Execute(service, Address("device/empty_trash"), response => response);
        }

        public static Task<ResponseBody> GetFolderContent(MediaFireService service, String folderKey, CancellationToken cancellationToken)
        {
            return Execute(service, Address("folder/get_content", Param("folder_key", folderKey)), response => response, cancellationToken);
        }

        public static Task<Item> GetInfo(MediaFireService service, bool isFolder, String key)
        {
            // Folders are addressed by folder_key and files by quick_key, and the answer is read
            // from folder_info or file_info to match.
            return isFolder ? Execute(service, Address("folder/get_info", Param("folder_key", key)), response => response.folder_info)
                            : Execute(service, Address("file/get_info", Param("quick_key", key)), response => response.file_info);
        }

        public static Task<Item> CreateFolder(MediaFireService service, String parentKey, String name, CancellationToken cancellationToken)
        {
            return Execute(service, Address("folder/create", Param("parent_key", parentKey) + Param("foldername", name)), response => response.folder_info, cancellationToken);
        }

        public static Task<Item> Rename(MediaFireService service, bool isFolder, String key, String name)
        {
            return isFolder ? Execute(service, Address("folder/update", Param("folder_key", key) + Param("foldername", name)), response => response.folder_info)
                            : Execute(service, Address("file/update", Param("quick_key", key) + Param("filename", name)), response => response.file_info);
        }

        public static Task<Item> Move(MediaFireService service, bool isFolder, String key, String folderKey)
        {
            // The two kinds name their parameters differently: folder_key_src and folder_key_dst
            // for a folder, quick_key and folder_key for a file.
            return isFolder ? Execute(service, Address("folder/move", Param("folder_key_src", key) + Param("folder_key_dst", folderKey)), response => response.folder_info)
                            : Execute(service, Address("file/move", Param("quick_key", key) + Param("folder_key", folderKey)), response => response.file_info);
        }

        public static Task<Item> CopyFile(MediaFireService service, String key, String folderKey)
        {
            return Execute(service, Address("file/copy", Param("quick_key", key) + Param("folder_key", folderKey)), response => response.file_info);
        }

        /// <summary>
        /// Moves the entry to the trash, or (purge) removes it for good.
        /// </summary>
        public static Task Delete(MediaFireService service, bool isFolder, String key, bool purge, CancellationToken cancellationToken)
        {
            // Example: a folder with purge gives "folder/purge", and a file without purge gives
            // "file/delete".
            string action = (isFolder ? "folder/" : "file/") + (purge ? "purge" : "delete");
            return Execute(service, Address(action, Param(isFolder ? "folder_key" : "quick_key", key)), response => response, cancellationToken);
        }

        public static Task<String> GetDirectLink(MediaFireService service, String key)
        {
            return Execute(service, Address("file/get_links", Param("quick_key", key)), response => response.links.direct_download);
        }

        /// <summary>
        /// The address a new file is sent to; replace overwrites a file of the same name there.
        /// </summary>
        public static String UploadAddress(String folderKey, String name, bool replace)
        {
            // Example: folder "k1", name "a.txt" and replace true give URL +
            // "/upload/simple.php?response_format=json&folder_key=k1&filename=a.txt&action_on_duplicate=replace".
            return Address("upload/simple", Param("folder_key", folderKey) + Param("filename", name) + (replace ? Param("action_on_duplicate", "replace") : string.Empty));
        }

        public static Task<Item> Upload(MediaFireService service, String folderKey, String name, bool replace, Stream stream, CancellationToken cancellationToken, Action<long> progress)
        {
            return service.HttpExecute<Item>(UploadAddress(folderKey, name, replace), (tcs, req) =>
            {
                req.Method = "POST";
                req.ContentType = "application/octet-stream";
                // The response is read only after the whole body has been written, with the token
                // and progress callback passed to SetStreamBody; the continuation then sends the
                // request and completes the task with file_info.
                req.SetStreamBody(stream, cancellationToken, progress)
                    .ContinueWithTCS(tcs, () => Send(req, cancellationToken).ContinueWithTCS(tcs, response => tcs.TrySetResult(response.file_info)));
            });
        }

        public static async Task Download(String directLink, long rangeOffset, long rangeSize, Stream stream, CancellationToken cancellationToken, Action<long> progress)
        {
            var req = HttpWebRequestExtension.CreateHttpWebRequestWithTimeout(directLink);
            try
            {
                // rangeOffset and rangeSize pass straight to GetStreamResponse, and the bytes
                // reach stream through Utils.DownloadAction with the same token and progress
                // callback.
                await req.GetStreamResponse(rangeOffset, rangeSize, Utils.DownloadAction(stream, cancellationToken, progress), cancellationToken).ConfigureAwait(false);
            }
            catch (WebException ex)
            {
                throw HandleException(ex);
            }
        }

        static Task<T> Execute<T>(MediaFireService service, String address, Func<ResponseBody, T> select, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Calls that pass no token get default(CancellationToken), which can never be
            // cancelled.
            return service.HttpExecute<T>(address, (tcs, req) =>
                Send(req, cancellationToken).ContinueWithTCS(tcs, response => tcs.TrySetResult(select(response))));
        }

        internal static async Task<ResponseBody> Send(HttpWebRequest req, CancellationToken cancellationToken)
        {
            try
            {
                // Only the response member of the JSON envelope is returned, and it is null when
                // the answer has no such member.
                return (await req.GetJsonResponse<MediaFireResponse>(null, cancellationToken).ConfigureAwait(false)).response;
            }
            catch (WebException ex)
            {
                throw HandleException(ex);
            }
        }

        internal static Exception HandleException(WebException webException)
        {
            var resp = webException.Response as HttpWebResponse;
            // Without a response the request failed before any HTTP status arrived: only connect
            // failures and timeouts get their own exception type, and every other case returns the
            // original exception.
            if (resp == null)
            {
                if (webException.Status == WebExceptionStatus.ConnectFailure)
                    return new CloudConnectFailureException(webException);
                if (webException.Status == WebExceptionStatus.Timeout)
                    return new CloudTimeOutException(webException);
                return webException;
            }
            // The response is disposed on every path from here, so the body of a returned
            // WebException's response can no longer be read.
            using (resp)
            {
                switch (resp.StatusCode)
                {
                    case HttpStatusCode.Unauthorized:
                    case HttpStatusCode.Forbidden:
                        return new CloudUnauthorizedAccessException(null, webException);
                    case HttpStatusCode.NotFound:
                        return new CloudFileNotFoundException(null, webException);
                    case HttpStatusCode.Conflict:
                        return new CloudDuplicateFileNameException(null, webException);
                    case HttpStatusCode.RequestEntityTooLarge:
                    // 507 is HTTP Insufficient Storage, given as a number; like 413, it maps to
                    // the no-space exception.
                    case (HttpStatusCode)507:
                        return new CloudNoEnoughSpaceException(null, webException);
                    case HttpStatusCode.InternalServerError:
                        return new CloudInternalServerErrorException(webException);
                    case HttpStatusCode.ServiceUnavailable:
                        return new CloudServiceUnavailableException(webException);
                }
            }
            // Any other status, such as 400 or 502, returns the original exception unchanged.
            return webException;
        }
    }

    [DataContract]
    internal class MediaFireResponse
    {
        [DataMember] public ResponseBody response;
    }

    /// <summary>
    /// What the calls answer under "response"; each call fills its own fields.
    /// </summary>
    [DataContract]
    internal class ResponseBody
    {
        [DataMember] public string result;
        [DataMember] public string message;
        [DataMember] public string session_token;
        [DataMember] public AccountInfo user_info;
        [DataMember] public SystemLimits limits;
        [DataMember] public Item folder_info;
        [DataMember] public Item file_info;
        [DataMember] public Item[] folders;
        [DataMember] public Item[] files;
        [DataMember] public Links links;
    }

    [DataContract]
    internal class AccountInfo
    {
        [DataMember] public string displayName;
        [DataMember] public string email;
        [DataMember] public string location;
        [DataMember] public string premium;
        [DataMember] public long storageLimit;
        [DataMember] public long usedStorageSize;
    }

    [DataContract]
    internal class SystemLimits
    {
        [DataMember] public long maxChunkFileSize;
    }

    /// <summary>
    /// A folder (folder key) or a file (quick key).
    /// </summary>
    [DataContract]
    internal class Item
    {
        /// <summary>
        /// key holds a folder key or a quick key depending on the kind, and parentKey lets
        /// MediaFireEntry build its parent on demand; created and modified stay as text until
        /// ParseDate reads them.
        /// </summary>
        [DataMember] public string key;
        [DataMember] public string name;
        [DataMember] public string parentKey;
        [DataMember] public long size;
        [DataMember] public string created;
        [DataMember] public string modified;
    }

    [DataContract]
    internal class Links
    {
        [DataMember] public string direct_download;
    }
}
