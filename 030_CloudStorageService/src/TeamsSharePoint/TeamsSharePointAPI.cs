/*
 * Wraps the Microsoft Graph calls behind Teams files. It lists teams and channels, browses and
 * edits drive items, copies with polling, downloads, and uploads in resumable parts. Most calls go
 * through service.HttpExecute and end in HandleException, which turns failed requests into the
 * service's cloud exceptions. Copy hands its task to CheckCopyState, which polls a monitor address
 * until the copy finishes. An upload runs CreateUploadSession first, then ResumableUploadMain with
 * the session address and a starting range. RequestUploadStatus can supply that range again after
 * an interruption.
 */
using System;
using System.Drawing;
using System.IO;
using System.Net;
using System.Runtime.Serialization.Json;
using System.Threading;
using System.Threading.Tasks;

namespace CloudStorageService.TeamsSharePoint {
    /// <summary>
    /// Microsoft Graph calls for the files of the teams the user joined: each team's channels,
    /// each channel's files folder, and the drive items of the team's document library.
    /// </summary>
    static class TeamsSharePointAPI {
        #region Fields

        /// <summary>
        /// Every Graph address in this class, ItemURL included, is built from this value, which is
        /// set once when the class is first used.
        /// </summary>
        public static readonly string BaseURL = ServiceEndpoint.Map("TEAMSSHAREPOINT_BASE_URL", "https://graph.microsoft.com/v1.0");

        /// <summary>
        /// One serializer per answer shape, created once and shared by all calls.
        /// </summary>
        static readonly DataContractJsonSerializer UserInfoSerializer = new DataContractJsonSerializer(typeof(UserInfo));
        static readonly DataContractJsonSerializer TeamsSerializer = new DataContractJsonSerializer(typeof(Teams));
        static readonly DataContractJsonSerializer DriveInfoSerializer = new DataContractJsonSerializer(typeof(DriveInfo));
        static readonly DataContractJsonSerializer TeamInfoSerializer = new DataContractJsonSerializer(typeof(TeamInfo));
        static readonly DataContractJsonSerializer ItemInfosSerializer = new DataContractJsonSerializer(typeof(ItemInfos));
        static readonly DataContractJsonSerializer ItemInfoSerializer = new DataContractJsonSerializer(typeof(ItemInfo));
        static readonly DataContractJsonSerializer UploadSessionSerializer = new DataContractJsonSerializer(typeof(UploadSession));
        static readonly DataContractJsonSerializer ShareLinkSerializer = new DataContractJsonSerializer(typeof(ShareLink));
        static readonly DataContractJsonSerializer StatusSerializer = new DataContractJsonSerializer(typeof(Status));
        static readonly DataContractJsonSerializer WebErrorSerializer = new DataContractJsonSerializer(typeof(WebError));

        /// <summary>
        /// 4 × 1024 × 1024 bytes. At most this much goes into one PUT, so a file of 10,000,000
        /// bytes takes three parts.
        /// </summary>
        private const long UNITSIZE = 4194304; // chunk size used for resumable uploads

        #endregion

        #region Teams and channels

        public static Task<UserInfo> GetUserInfo(TeamsSharePointService service) {
            // Runs with CancellationToken.None, so this call cannot be cancelled.
            return GetJson<UserInfo>(BaseURL + "/me", UserInfoSerializer, service, CancellationToken.None);
        }

        public static Task<Teams> GetJoinedTeams(TeamsSharePointService service, CancellationToken cancellationToken = default(CancellationToken)) {
            return GetJson<Teams>(BaseURL + "/me/joinedTeams", TeamsSerializer, service, cancellationToken);
        }

        /// <summary>
        /// The document library of the team's group, with its quota.
        /// </summary>
        public static Task<DriveInfo> GetTeamDriveInfo(string teamId, TeamsSharePointService service) {
            // The team id is used directly as the group id under /groups.
            return GetJson<DriveInfo>(BaseURL + "/groups/" + teamId + "/drive", DriveInfoSerializer, service, CancellationToken.None);
        }

        /// <summary>
        /// The root site of the team's group. The site's siteCollection object is not asked for:
        /// TeamInfo reads it as an array.
        /// </summary>
        public static Task<TeamInfo> LoadTeamInfo(string teamId, TeamsSharePointService service) {
            return GetJson<TeamInfo>(BaseURL + "/groups/" + teamId + "/sites/root?$select=id,name,displayName,webUrl,sharepointIds", TeamInfoSerializer, service, CancellationToken.None);
        }

        public static Task<ItemInfos> ListChannels(string teamId, TeamsSharePointService service, CancellationToken cancellationToken) {
            return GetJson<ItemInfos>(BaseURL + "/teams/" + teamId + "/channels", ItemInfosSerializer, service, cancellationToken);
        }

        /// <summary>
        /// The folder of the team's drive that holds the channel's files.
        /// </summary>
        public static Task<ItemInfo> GetChannelFilesFolder(string teamId, string channelId, TeamsSharePointService service, CancellationToken cancellationToken) {
            // Channel ids can contain characters such as ':' and '@', so the id is escaped. The
            // team id is inserted as given.
            return GetJson<ItemInfo>(BaseURL + "/teams/" + teamId + "/channels/" + Uri.EscapeDataString(channelId) + "/filesFolder", ItemInfoSerializer, service, cancellationToken);
        }

        #endregion

        #region Drive items

        /// <summary>
        /// A non-empty nextPageLink is the full address of the next page, as the previous page
        /// gave it.
        /// </summary>
        public static Task<ItemInfos> ListItems(string driveId, string itemId, string nextPageLink, TeamsSharePointService service, CancellationToken cancellationToken) {
            // Only the first page is built from driveId and itemId. A later page uses the given
            // link exactly as it is and ignores both ids.
            string url = string.IsNullOrEmpty(nextPageLink) ? ItemURL(driveId, itemId) + "/children" : nextPageLink;
            return GetJson<ItemInfos>(url, ItemInfosSerializer, service, cancellationToken);
        }

        public static Task<ItemInfos> Search(string driveId, string itemId, string searchName, string nextPageLink, SearchOptions searchOptions, TeamsSharePointService service, CancellationToken cancellationToken) {
            // A single quote is doubled to stay inside the quoted OData literal before the whole
            // term is URL-escaped, so "Bob's" becomes q='Bob''s'.
            string url = string.IsNullOrEmpty(nextPageLink)
                ? ItemURL(driveId, itemId) + "/search(q='" + Uri.EscapeDataString(searchName.Replace("'", "''")) + "')"
                : nextPageLink;
            return GetJson<ItemInfos>(url, ItemInfosSerializer, service, cancellationToken);
        }

        public static Task<ItemInfo> LoadItem(string driveId, string itemId, TeamsSharePointService service, CancellationToken cancellationToken) {
            return GetJson<ItemInfo>(ItemURL(driveId, itemId), ItemInfoSerializer, service, cancellationToken);
        }

        public static Task<ItemInfo> CreateFolder(string driveId, string parentId, string name, TeamsSharePointService service, CancellationToken cancellationToken) {
            // The empty "folder" object marks the new child as a folder. A name a"b is sent as
            // {"name":"a\"b","folder":{}}.
            return SendJson<ItemInfo>("POST", ItemURL(driveId, parentId) + "/children", "{\"name\":\"" + EscapeJsonString(name) + "\",\"folder\":{}}", ItemInfoSerializer, service, cancellationToken);
        }

        public static Task<ItemInfo> Rename(string driveId, string itemId, string name, TeamsSharePointService service, CancellationToken cancellationToken) {
            return SendJson<ItemInfo>("PATCH", ItemURL(driveId, itemId), "{\"name\":\"" + EscapeJsonString(name) + "\"}", ItemInfoSerializer, service, cancellationToken);
        }

        /// <summary>
        /// Moves the item to another folder of the same drive, under the given name.
        /// </summary>
        public static Task<ItemInfo> Move(string driveId, string itemId, string name, string parentId, TeamsSharePointService service, CancellationToken cancellationToken) {
            // The name and the new parent go in one PATCH, so a move can rename at the same time.
            // The item stays in driveId's drive.
            string json = "{\"name\":\"" + EscapeJsonString(name) + "\",\"parentReference\":{\"id\":\"" + parentId + "\"}}";
            return SendJson<ItemInfo>("PATCH", ItemURL(driveId, itemId), json, ItemInfoSerializer, service, cancellationToken);
        }

        public static Task DeleteItem(string driveId, string itemId, TeamsSharePointService service, CancellationToken cancellationToken) {
            // VoidTaskResult only fills the type parameter. The task just reports success or a
            // mapped failure.
            return service.HttpExecute<VoidTaskResult>(ItemURL(driveId, itemId), (tcs, req) => {
                req.Method = "DELETE";
                req.GetVoidResponse(cancellationToken).CompleteWithExceptionHandlerTCS(tcs, (task, exception) => HandleException(tcs, exception));
            });
        }

        /// <summary>
        /// Copies the item into a folder of any drive. The service answers at once with a monitor
        /// address, which is polled until the copy is done; the result is the new item.
        /// </summary>
        public static Task<ItemInfo> Copy(string driveId, string itemId, string name, string parentId, string parentDriveId, TeamsSharePointService service, CancellationToken cancellationToken) {
            return service.HttpExecute<ItemInfo>(ItemURL(driveId, itemId) + "/copy", (tcs, req) => {
                req.Method = "POST";
                req.ContentType = "application/json";
                // With respond-async the service answers as soon as the copy is accepted and names
                // the monitor in the Location header, instead of waiting for the copy to finish.
                req.Headers.Add("Prefer", "respond-async");
                string json = "{\"parentReference\":{\"driveId\":\"" + parentDriveId + "\",\"id\":\"" + parentId + "\"},\"name\":\"" + EscapeJsonString(name) + "\"}";
                // The body is written first, and only then is the Location header awaited.
                // CheckCopyState receives the same tcs, so Copy's task ends only when polling
                // ends.
                req.SetStringBody(json, cancellationToken)
                    .ContinueWithExceptionHandlerTCS(tcs,
                        () => req.GetStringResponseHeader("Location", cancellationToken)
                            .ContinueWithExceptionHandlerTCS(tcs, monitor => CheckCopyState(tcs, monitor, parentDriveId, service, cancellationToken),
                                (task, exception) => HandleException(tcs, exception)),
                        (task, exception) => HandleException(tcs, exception));
            });
        }

        /// <summary>
        /// The monitor address needs no token. While the copy runs (202, or a status of
        /// inProgress/notStarted) it is asked again every 3 seconds.
        /// </summary>
        static void CheckCopyState(TaskCompletionSource<ItemInfo> tcs, string url, string parentDriveId, TeamsSharePointService service, CancellationToken cancellationToken) {
            // Built directly rather than through service.HttpExecute.
            HttpWebRequest req = HttpWebRequestExtension.CreateHttpWebRequestWithTimeout(new Uri(url));
            // Redirects are off, so a 303 answer is read here as a status body instead of being
            // followed.
            req.AllowAutoRedirect = false;
            req.GetResponseAsync(cancellationToken)
                .ContinueWithExceptionHandlerTCS(tcs, res => {
                    using (res) {
                        var statusCode = ((HttpWebResponse)res).StatusCode;
                        Status status = null;
                        // The body is parsed only for 200, 303 and 202. An empty body
                        // (ContentLength 0) leaves status null.
                        if (statusCode == HttpStatusCode.OK || statusCode == HttpStatusCode.SeeOther || statusCode == HttpStatusCode.Accepted) {
                            using (Stream stream = res.GetResponseStream())
                                status = res.ContentLength == 0 ? null : StatusSerializer.ReadObject(stream) as Status;
                        }
                        // resourceId is the new item's id, and it is loaded from the target drive,
                        // parentDriveId.
                        if (status != null && status.status == "completed") {
                            LoadItem(parentDriveId, status.resourceId, service, cancellationToken).CompleteWithTCS(tcs);
                        }
                        else if (statusCode == HttpStatusCode.Accepted || (status != null && (status.status == "inProgress" || status.status == "notStarted"))) {
                            // If the token is cancelled during the wait, the Copy task ends as
                            // cancelled instead of polling again.
                            Utils.DelayExecute(3000, cancellationToken, () => {
                                CheckCopyState(tcs, url, parentDriveId, service, cancellationToken);
                            }, () => { tcs.TrySetCanceled(); });
                        }
                        else {
                            // Any other state, such as "failed", or a status outside the three
                            // read above ends the copy. The message and code come from the
                            // monitor's error when it sent one; otherwise both are null.
                            tcs.TrySetException(new CloudUnknownException(status != null && status.error != null ? status.error.message : null, status != null && status.error != null ? status.error.code : null, null));
                        }
                    }
                }, (task, exception) => HandleException(tcs, exception));
        }

        public static Task<Uri> GetShareLink(string driveId, string itemId, TeamsSharePointService service) {
            // Asks for a read-only ("view") link scoped to the organisation and returns its
            // webUrl.
            return service.HttpExecute<Uri>(ItemURL(driveId, itemId) + "/createLink", (tcs, req) => {
                req.Method = "POST";
                req.ContentType = "application/json";
                req.SetStringBody("{\"type\":\"view\", \"scope\":\"organization\"}")
                    .ContinueWithExceptionHandlerTCS(tcs,
                        () => req.GetJsonResponse<ShareLink>(ShareLinkSerializer)
                            .ContinueWithExceptionHandlerTCS(tcs, shareLink => tcs.TrySetResult(new Uri(shareLink.link.webUrl)), (task, exception) => HandleException(tcs, exception)),
                        (task, exception) => HandleException(tcs, exception));
            });
        }

        /// <summary>
        /// The item's download address (@microsoft.graph.downloadUrl) is pre-authenticated, so it
        /// is fetched without the token.
        /// </summary>
        public static Task DownloadFile(string downloadUrl, long rangeOffset, long rangeSize, Func<long, Stream, Task> streamAction, TeamsSharePointService service, CancellationToken cancellationToken) {
            return Task.Factory.StartNewTCS(tcs => {
                // A plain request to the given address. The range offset and size are passed on
                // unchanged to GetStreamResponse.
                HttpWebRequest req = HttpWebRequestExtension.CreateHttpWebRequestWithTimeout(downloadUrl);
                req.GetStreamResponse(rangeOffset, rangeSize, streamAction, cancellationToken)
                    .ContinueWithExceptionHandlerTCS(tcs, () => tcs.TrySetResult(), (task, exception) => HandleException(tcs, exception));
            });
        }

        public static Task<Bitmap> GetThumbnail(string driveId, string itemId, TeamsSharePointService service, CancellationToken cancellationToken) {
            // The first thumbnail set (index 0) at medium size, read as a bitmap.
            return service.HttpExecute<Bitmap>(ItemURL(driveId, itemId) + "/thumbnails/0/medium/content", (tcs, req) => {
                req.GetBitmapResponse(cancellationToken).CompleteWithExceptionHandlerTCS(tcs, (task, exception) => HandleException(tcs, exception));
            });
        }

        #endregion

        #region Upload sessions

        public static Task<UploadSession> CreateUploadSession(string driveId, string parentId, string fileName, TeamsSharePointService service, CancellationToken cancellationToken) {
            // The path syntax ":/name:" addresses a child of the parent by name. For parent P and
            // file "a b.txt" this becomes .../items/P:/a%20b.txt:/createUploadSession.
            string url = ItemURL(driveId, parentId) + string.Format(":/{0}:", Uri.EscapeDataString(fileName)) + "/createUploadSession";
            return service.HttpExecute<UploadSession>(url, (tcs, req) => {
                req.Method = "POST";
                // The POST carries no body, so the length is set to 0 explicitly.
                req.ContentLength = 0;
                req.ContentType = "application/json";
                req.GetJsonResponse<UploadSession>(UploadSessionSerializer, cancellationToken)
                    .CompleteWithExceptionHandlerTCS(tcs, (task, exception) => HandleException(tcs, exception));
            });
        }

        /// <summary>
        /// The first range the session still expects ("start-" or "start-end"). The upload
        /// address is pre-authenticated and is asked without the token.
        /// </summary>
        public static Task<string> RequestUploadStatus(string uploadUrl, TeamsSharePointService service, CancellationToken cancellationToken) {
            return Task<string>.Factory.StartNewTCS(tcs => {
                HttpWebRequest req = HttpWebRequestExtension.CreateHttpWebRequestWithTimeout(uploadUrl);
                // Only the first of the expected ranges is returned.
                req.GetJsonResponse<UploadSession>(UploadSessionSerializer, cancellationToken)
                    .ContinueWithExceptionHandlerTCS(tcs, session => tcs.TrySetResult(session.nextExpectedRanges[0]), (task, exception) => HandleException(tcs, exception));
            });
        }

        public static Task RequestUploadCancel(string uploadUrl, TeamsSharePointService service, CancellationToken cancellationToken) {
            return Task.Factory.StartNewTCS(tcs => {
                HttpWebRequest req = HttpWebRequestExtension.CreateHttpWebRequestWithTimeout(uploadUrl);
                // A DELETE on the session address drops the session, sent without the token like
                // the other session calls.
                req.Method = "DELETE";
                req.GetVoidResponse(cancellationToken).CompleteWithExceptionHandlerTCS(tcs, (task, exception) => HandleException(tcs, exception));
            });
        }

        /// <summary>
        /// Sends the stream from nextRange on, in parts of at most 4 MiB, each starting where the
        /// service says it expects the next bytes; the result is the finished item.
        /// </summary>
        public static Task<ItemInfo> ResumableUploadMain(string url, string nextRange, long length, Stream stream, Action<long> progress, TeamsSharePointService service, CancellationToken cancellationToken) {
            return Task<ItemInfo>.Factory.StartNewTCS(tcs => {
                // Each part schedules the next from its own continuation, so every part completes
                // the same tcs.
                ResumableUploadTcs(tcs, url, nextRange, length, stream, progress, service, cancellationToken);
            });
        }

        static void ResumableUploadTcs(TaskCompletionSource<ItemInfo> tcs, string url, string nextRange, long length, Stream stream, Action<long> progress, TeamsSharePointService service, CancellationToken cancellationToken) {
            // Each call sends one part, then decides from the status code whether the upload is
            // done or another part follows.
            ResumableUploadPart(url, nextRange, length, stream, progress, cancellationToken)
                .ContinueWithExceptionHandlerTCS(tcs, res => {
                    using (var webRes = (HttpWebResponse)res)
                    using (Stream respStream = webRes.GetResponseStream())
                        switch (webRes.StatusCode) {
                            // 200 or 201 answers the last part with the finished item.
                            case HttpStatusCode.OK:
                            case HttpStatusCode.Created:
                                tcs.TrySetResult(ItemInfoSerializer.ReadObject(respStream) as ItemInfo);
                                return;
                            // 202 means more bytes are expected. The next part starts at the
                            // service's first expected range, and the stream carries on from where
                            // the previous part stopped.
                            case HttpStatusCode.Accepted:
                                UploadSession session = UploadSessionSerializer.ReadObject(respStream) as UploadSession;
                                ResumableUploadTcs(tcs, url, session.nextExpectedRanges[0], length, stream, progress, service, cancellationToken);
                                return;
                            default:
                                // Any other success code is not expected here. Failed requests
                                // take the HandleException path instead.
                                tcs.TrySetException(new CloudUnknownException(null));
                                return;
                        }
                }, (task, exception) => HandleException(tcs, exception));
        }

        static Task<WebResponse> ResumableUploadPart(string url, string nextRange, long length, Stream stream, Action<long> progress, CancellationToken cancellationToken) {
            // "start-" splits into {start, ""} and "start-end" into {start, end}, the end being
            // inclusive.
            string[] parts = nextRange.Split('-');
            long rangeStart = Convert.ToInt64(parts[0]);
            // For a length of 10,000,000 and "8388608-", this gives min(4194304, 1611392) =
            // 1611392 bytes.
            long rangeLength = Math.Min(UNITSIZE, length - rangeStart);
            if (parts.Length > 1 && !string.IsNullOrEmpty(parts[1])) {
                // An explicit end also limits the part: "0-99" gives min(4194304, 99 − 0 + 1) =
                // 100 bytes.
                rangeLength = Math.Min(rangeLength, Convert.ToInt64(parts[1]) - rangeStart + 1);
            }
            // The position reported within the part is shifted by rangeStart, so progress counts
            // bytes of the whole file.
            Action<long> subProgress = pos => progress?.Invoke(rangeStart + pos);
            // The stream is not repositioned here, so its current position must already equal
            // rangeStart.
            Stream subStream = new Substream(stream, rangeLength);

            return Task<WebResponse>.Factory.StartNewTCS(tcs => {
                HttpWebRequest req = HttpWebRequestExtension.CreateHttpWebRequestWithTimeout(url);
                req.Method = "PUT";
                // The end is inclusive. The second of three parts of a 10,000,000-byte file is
                // sent as "bytes 4194304-8388607/10000000".
                req.Headers[HttpRequestHeader.ContentRange] = string.Format("bytes {0}-{1}/{2}", rangeStart, rangeLength + rangeStart - 1, length);
                req.ContentLength = rangeLength;
                // After the body is written, the raw response is handed back without error
                // mapping. ResumableUploadTcs reads its status and maps any failure.
                req.SetStreamBody(rangeLength, Utils.UploadAction(subStream, cancellationToken, subProgress), cancellationToken)
                    .ContinueWithTCS(tcs, () => req.GetResponseAsync(cancellationToken).CompleteWithTCS(tcs));
            });
        }

        #endregion

        #region Helper

        static string ItemURL(string driveId, string itemId) {
            return BaseURL + "/drives/" + driveId + "/items/" + itemId;
        }

        /// <summary>
        /// A GET (the request's default method) through HttpExecute, with the answer parsed by the
        /// given serializer and failures mapped by HandleException.
        /// </summary>
        static Task<T> GetJson<T>(string url, DataContractJsonSerializer serializer, TeamsSharePointService service, CancellationToken cancellationToken) {
            return service.HttpExecute<T>(url, (tcs, req) => {
                req.GetJsonResponse<T>(serializer, cancellationToken)
                    .CompleteWithExceptionHandlerTCS(tcs, (task, exception) => HandleException(tcs, exception));
            });
        }

        /// <summary>
        /// The method and JSON body are set, and the body is written before the answer is awaited.
        /// Failures in either step are mapped by HandleException.
        /// </summary>
        static Task<T> SendJson<T>(string method, string url, string json, DataContractJsonSerializer serializer, TeamsSharePointService service, CancellationToken cancellationToken) {
            return service.HttpExecute<T>(url, (tcs, req) => {
                req.Method = method;
                req.ContentType = "application/json";
                req.SetStringBody(json, cancellationToken)
                    .ContinueWithExceptionHandlerTCS(tcs,
                        () => req.GetJsonResponse<T>(serializer, cancellationToken)
                            .CompleteWithExceptionHandlerTCS(tcs, (task, exception) => HandleException(tcs, exception)),
                        (task, exception) => HandleException(tcs, exception));
            });
        }

        /// <summary>
        /// Maps a failed request to a cloud exception: by the error body's code where it has one,
        /// else by the HTTP status; failures without a response by their WebExceptionStatus.
        /// A refused token stays an UnauthorizedAccessException, so the token is renewed.
        /// </summary>
        static void HandleException<T>(TaskCompletionSource<T> tcs, AggregateException exception) {
            // Failures without a WebException are not web errors. An IOException is converted by
            // ExceptionHandleHelper, and anything else is passed on unwrapped from the
            // AggregateException.
            WebException webException = exception.InnerException as WebException;
            if (webException == null) {
                IOException ioEx = exception.InnerException as IOException;
                tcs.TrySetException(ioEx != null ? ExceptionHandleHelper.HandleIOException(ioEx) : exception.InnerException);
                return;
            }
            HttpWebResponse errorResponse = webException.Response as HttpWebResponse;
            // No HTTP response, for example when the name does not resolve, so only the
            // WebExceptionStatus can be mapped.
            if (errorResponse == null) {
                tcs.TrySetException(HandleWebExceptionStatus(webException.Status, webException));
                return;
            }
            // The status is kept before the error body is read asynchronously. The continuation
            // runs synchronously on the thread that finishes the read.
            HttpStatusCode statusCode = errorResponse.StatusCode;
            errorResponse.GetJsonResponse<WebError>(WebErrorSerializer).ContinueWith(task => {
                // A 401 never uses the body's code, so it always reaches the Unauthorized branch
                // of HandleExceptionResponseStatus. The same path applies when the body cannot be
                // read or has no error.
                if (task.Status == TaskStatus.RanToCompletion && task.Result != null && task.Result.error != null && statusCode != HttpStatusCode.Unauthorized)
                    tcs.TrySetException(HandleExceptionError(task.Result.error, statusCode, webException));
                else
                    tcs.TrySetException(HandleExceptionResponseStatus(statusCode, webException));
            }, CancellationToken.None, TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default);
        }

        static Exception HandleExceptionError(Error error, HttpStatusCode statusCode, WebException webException) {
            // These known error codes take priority over the HTTP status.
            switch (error.code) {
                case "nameAlreadyExists":
                    return new CloudDuplicateFileNameException(error.message, webException);
                case "accessDenied":
                    return new CloudAccessDeniedException(error.message, webException);
                case "itemNotFound":
                    return new CloudFileNotFoundException(error.message, null, webException);
                case "invalidRequest":
                    // An invalidRequest without the parameterIsTooLong inner code falls through to
                    // the status mapping.
                    if (error.innererror != null && error.innererror.code == "parameterIsTooLong")
                        return new CloudPathTooLongException(error.message, webException);
                    break;
            }
            Exception byStatus = HandleExceptionResponseStatus(statusCode, webException);
            // HandleExceptionResponseStatus returns the WebException itself for unmapped statuses.
            // In that case the body's message and code are kept in a CloudUnknownException, so
            // code "generalException" with a 500 becomes CloudUnknownException("…",
            // "generalException").
            return byStatus != webException ? byStatus : new CloudUnknownException(error.message, error.code, webException);
        }

        /// <summary>
        /// Returning the WebException unchanged in the default case signals "no mapping" to
        /// HandleExceptionError.
        /// </summary>
        static Exception HandleExceptionResponseStatus(HttpStatusCode code, WebException webException) {
            switch (code) {
                case HttpStatusCode.NotModified:
                    return new CloudNotModifiedException(null, webException);
                case HttpStatusCode.NotFound:
                    return new CloudFileNotFoundException(webException);
                case HttpStatusCode.Unauthorized:
                    return new CloudUnauthorizedAccessException(null, webException);
                case HttpStatusCode.Forbidden:
                    return new CloudForbiddenException(webException);
                case HttpStatusCode.Conflict:
                    return new CloudDuplicateFileNameException(webException);
                case HttpStatusCode.BadGateway:
                    return new CloudNoNetworkConnnectionException(webException);
                case HttpStatusCode.RequestEntityTooLarge:
                    return new CloudRequestEntityTooLargeException(webException);
                default:
                    return webException;
            }
        }

        /// <summary>
        /// Failures with no response are mapped by kind. Any other status comes back as the
        /// original WebException.
        /// </summary>
        static Exception HandleWebExceptionStatus(WebExceptionStatus status, WebException webException) {
            switch (status) {
                case WebExceptionStatus.NameResolutionFailure:
                    return new CloudNoNetworkConnnectionException(webException);
                case WebExceptionStatus.ConnectFailure:
                    return new CloudConnectFailureException(webException);
                case WebExceptionStatus.KeepAliveFailure:
                    return new CloudKeepAliveFailureException(webException);
                default:
                    return webException;
            }
        }

        /// <summary>
        /// Backslashes are doubled first so the backslashes added for quotes are not doubled again:
        /// a"b becomes a\"b, and a\b becomes a\\b.
        /// </summary>
        static string EscapeJsonString(string s) {
            return s.Replace("\\", "\\\\").Replace("\"", "\\\"");
        }

        #endregion
    }
}
