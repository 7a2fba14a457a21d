/*
 * Wraps the Microsoft Graph drive endpoints in static calls that return tasks. Each public call
 * builds a URL from BaseURL and GetProperUrl, then hands it to oauth.HttpExecute with a callback
 * that sets up the request and completes the supplied TaskCompletionSource from the deserialized
 * JSON reply. Every failure path goes through HandleException, which turns web and IO errors into
 * the Cloud* exception types. Longer operations chain continuations: Copy polls a monitor URL
 * every 3 seconds, downloads read a Location header and then fetch from that address, and
 * resumable uploads send parts of at most UNITSIZE bytes, with each reply naming the next range to
 * send.
 */
using System;
using System.Drawing;
using System.Runtime.Serialization.Json;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using CloudStorageService.OAuth2;
using CloudStoragePicker;
using CloudStorageService.GoogleDrive;

namespace CloudStorageService.OneDrive {
    /// <summary>
    /// https://msdn.microsoft.com/en-us/library/hh826524.aspx
    /// </summary>
    static class OneDriveAPI {
        #region Const

        /// <summary>
        /// Drive type strings for personal and business accounts.
        /// </summary>
        public const string PersonalDriveType = "personal";
        public const string BusinessDriveType = "business";

        /// <summary>
        /// Permission scope names used when requesting access.
        /// </summary>
        public const string ContactsSkyDriveScope = "wl.contacts_skydrive";
        public const string SkyDriveScope = "wl.skydrive";
        public const string SkyDriveUpdateScope = "wl.skydrive_update";

        #endregion

        #region Fields

        /// <summary>
        /// Display name for the shared-with-me folder, read from the picker's localized resources.
        /// </summary>
        public static readonly string SHARED2MEFOLDERNAME = CloudStoragePicker.Properties.Resources.CLOUDFOLDER_SHARED;

        /// <summary>
        /// ServiceEndpoint.Map picks the endpoint for this key, with the Graph "me" address as the
        /// fallback. Every request URL starts with this value, so each path appended to it begins
        /// with "/".
        /// </summary>
        public static readonly string BaseURL = ServiceEndpoint.Map("ONEDRIVE_BASE_URL", "https://graph.microsoft.com/v1.0/me");

        /// <summary>
        /// One serializer per response type, built once when the class loads and reused by every
        /// request instead of being created per call.
        /// </summary>
        static readonly DataContractJsonSerializer DriveSerializer = new DataContractJsonSerializer(typeof(Drive));
        static readonly DataContractJsonSerializer ItemSerializer = new DataContractJsonSerializer(typeof(Item));
        static readonly DataContractJsonSerializer ChildrenSerializer = new DataContractJsonSerializer(typeof(Children));
        static readonly DataContractJsonSerializer UploadSessionSerializer = new DataContractJsonSerializer(typeof(UploadSession));
        static readonly DataContractJsonSerializer ShareLinkSerializer = new DataContractJsonSerializer(typeof(ShareLink));
        static readonly DataContractJsonSerializer WebErrorSerializer = new DataContractJsonSerializer(typeof(WebError));
        static readonly DataContractJsonSerializer PermissionSerializer = new DataContractJsonSerializer(typeof(Permissions));
        static readonly DataContractJsonSerializer StatusSerializer = new DataContractJsonSerializer(typeof(Status));

        /// <summary>
        /// 4 * 1024 * 1024 bytes. ResumableUploadPart caps each PUT at this size, so a 10 MiB file
        /// goes up as parts of 4, 4 and 2 MiB.
        /// </summary>
        private const long UNITSIZE = 4194304; // chunk size used for resumable uploads

        #endregion

        #region Public methods

        /// <summary>
        /// Reads the same /drive resource as Drive and Quota, but completes with only the owner's
        /// user object.
        /// </summary>
        public static Task<User> User(OAuth2Service oauth) {
            return oauth.HttpExecute<User>(BaseURL + "/drive", (tcs, req) => {
                req.GetJsonResponse<Drive>(DriveSerializer)
                    .ContinueWithExceptionHandlerTCS(tcs, drive => tcs.TrySetResult(drive.owner.user), (task, exception) => HandleException(tcs, exception));
            });
        }
        /// <summary>
        /// Completes with the whole /drive resource as deserialized.
        /// </summary>
        public static Task<Drive> Drive(OAuth2Service oauth) {
            return oauth.HttpExecute<Drive>(BaseURL + "/drive", (tcs, req) => {
                req.GetJsonResponse<Drive>(DriveSerializer)
                    .ContinueWithExceptionHandlerTCS(tcs, drive => tcs.TrySetResult(drive), (task, exception) => HandleException(tcs, exception));
            });
        }

        /// <summary>
        /// "root" has neither ':' nor '!', so GetProperUrl maps it to /drive/items/root.
        /// </summary>
        public static Task<Item> Root(OAuth2Service oauth) {
            return Get("root", oauth);
        }

        /// <summary>
        /// The deserialized item becomes the task's result as it is. The token is passed to the
        /// response read, and any failure is translated by HandleException.
        /// </summary>
        public static Task<Item> Get(string id, OAuth2Service oauth, CancellationToken cancellationToken = default(CancellationToken)) {
            return oauth.HttpExecute<Item>(BaseURL + GetProperUrl(id), (tcs, req) => {
                req.GetJsonResponse<Item>(ItemSerializer, cancellationToken)
                    .CompleteWithExceptionHandlerTCS(tcs, (task, exception) => HandleException(tcs, exception));
            });
        }

        public static Task<Item> CameraRoll(OAuth2Service oauth) {
            return GetSpecialItem("cameraroll", oauth);
        }
        public static Task<Item> MyDocuments(OAuth2Service oauth) {
            return GetSpecialItem("documents", oauth);
        }
        public static Task<Item> MyPhotos(OAuth2Service oauth) {
            return GetSpecialItem("photos", oauth);
        }
        public static Task<Item> MyMusic(OAuth2Service oauth) {
            return GetSpecialItem("music", oauth);
        }

        /// <summary>
        /// Well-known folders are addressed by name under /drive/special/ instead of by item id. No
        /// cancellation token is passed here.
        /// </summary>
        static Task<Item> GetSpecialItem(string folderName, OAuth2Service oauth) {
            return oauth.HttpExecute<Item>(BaseURL + "/drive/special/" + folderName, (tcs, req) => {
                req.GetJsonResponse<Item>(ItemSerializer)
                    .CompleteWithExceptionHandlerTCS(tcs, (task, exception) => HandleException(tcs, exception));
            });
        }

        /// <summary>
        /// Returns one page of children. A null or empty skiptoken asks for the first page; a token
        /// taken from the previous page is appended as $skiptoken to continue from there.
        /// </summary>
        public static Task<Children> List(string id, OAuth2Service oauth, string skiptoken, CancellationToken cancellationToken = default(CancellationToken)) {
            string url = BaseURL + GetProperUrl(id) + "/children";
            if (!string.IsNullOrEmpty(skiptoken)) {
                url += "?$skiptoken=" + skiptoken;
            }
            return oauth.HttpExecute<Children>(url, (tcs, req) => {
                req.GetJsonResponse<Children>(ChildrenSerializer, cancellationToken)
                    .CompleteWithExceptionHandlerTCS(tcs, (task, exception) => HandleException(tcs, exception));
            });
        }

        /// <summary>
        /// Lists items other users have shared with the signed-in account, with the same $skiptoken
        /// paging as List.
        /// </summary>
        public static Task<Children> ListShared2MeItems(OAuth2Service oauth, string skiptoken, CancellationToken cancellationToken = default(CancellationToken)) {
            string url = BaseURL + "/drive/sharedWithMe";
            if (!string.IsNullOrEmpty(skiptoken)) {
                url += "?$skiptoken=" + skiptoken;
            }
            return oauth.HttpExecute<Children>(url, (tcs, req) => {
                req.GetJsonResponse<Children>(ChildrenSerializer, cancellationToken)
                    .CompleteWithExceptionHandlerTCS(tcs, (task, exception) => HandleException(tcs, exception));
            });
        }

        /// <summary>
        /// Single quotes are doubled, which is the OData rule for a quote inside a string literal,
        /// and the term is then percent-encoded. For example, Bob's becomes Bob''s before encoding.
        /// A null or empty id searches from the root.
        /// </summary>
        public static Task<Children> Search(string id, string searchName, SearchOptions searchOptions, OAuth2Service oauth, string skiptoken, CancellationToken cancellationToken = default(CancellationToken)) {
            string url = BaseURL + GetProperUrl(string.IsNullOrEmpty(id) ? "root" : id) + "/search(q='" + Uri.EscapeDataString(searchName.Replace("'", "''")) + "')";
            if (!string.IsNullOrEmpty(skiptoken)) {
                url += "?$skiptoken=" + skiptoken;
            }
            return oauth.HttpExecute<Children>(url, (tcs, req) => {
                req.GetJsonResponse<Children>(ChildrenSerializer, cancellationToken)
                    .CompleteWithExceptionHandlerTCS(tcs, (task, exception) => HandleException(tcs, exception));
            });
        }

        /// <summary>
        /// Same query form as Search, but run against the whole drive rather than under one item.
        /// </summary>
        public static Task<Children> SearchForAllFiles(string searchName, SearchOptions searchOptions, OAuth2Service oauth, string skiptoken, CancellationToken cancellationToken = default(CancellationToken)) {
            string url = BaseURL + "/drive/search(q='" + Uri.EscapeDataString(searchName.Replace("'", "''")) + "')";
            if (!string.IsNullOrEmpty(skiptoken)) {
                url += "?$skiptoken=" + skiptoken;
            }
            return oauth.HttpExecute<Children>(url, (tcs, req) => {
                req.GetJsonResponse<Children>(ChildrenSerializer, cancellationToken)
                    .CompleteWithExceptionHandlerTCS(tcs, (task, exception) => HandleException(tcs, exception));
            });
        }

        /// <summary>
        /// Sends a POST to the parent's children collection. The empty "folder" object in the body
        /// marks the new item as a folder. The body must be written before the response is read,
        /// which is why the read sits in the continuation of SetStringBody.
        /// </summary>
        public static Task<Item> CreateFolder(string name, string parentId, OAuth2Service oauth, CancellationToken cancellationToken) {
            return oauth.HttpExecute<Item>(BaseURL + GetProperUrl(string.IsNullOrEmpty(parentId) ? "root" : parentId) + "/children", (tcs, req) => {
                req.Method = "POST";
                req.ContentType = "application/json";
              
                // The name goes through EscapeJsonString so that quotes or backslashes in it
                // cannot break the JSON body.
                req.SetStringBody("{\"name\":\"" + EscapeJsonString(name) + "\",\"folder\":{}}", cancellationToken)
                    .ContinueWithExceptionHandlerTCS(tcs,
                        () => req.GetJsonResponse<Item>(ItemSerializer, cancellationToken)
                            .CompleteWithExceptionHandlerTCS(tcs, (task, exception) => HandleException(tcs, exception)),
                        (task, exception) => HandleException(tcs, exception));
            });
        }

        /// <summary>
        /// VoidTaskResult only fills the generic slot of HttpExecute. The task completes with no
        /// value once the DELETE succeeds.
        /// </summary>
        public static Task Delete(string id, OAuth2Service oauth, CancellationToken cancellationToken = default(CancellationToken)) {
            return oauth.HttpExecute<VoidTaskResult>(BaseURL + GetProperUrl(id), (tcs, req) => {
                req.Method = "DELETE";
                req.GetVoidResponse(cancellationToken).CompleteWithExceptionHandlerTCS(tcs, (task, exception) => HandleException(tcs, exception));
            });
        }

        /// <summary>
        /// With a null parentId, Update sends only the new name.
        /// </summary>
        public static Task<Item> Rename(string name, string id, OAuth2Service oauth) {
            return Update(name, id, null, oauth);
        }

        /// <summary>
        /// Passing both a name and a parentId moves the item and renames it in one PATCH.
        /// </summary>
        public static Task<Item> Move(string name, string id, string parentId, OAuth2Service oauth) {
            return Update(name, id, parentId, oauth);
        }

        /// <summary>
        /// Builds a PATCH body from whichever of name and parentId are set. Each branch also writes
        /// the closing brace, because "{{" and "}}" in AppendFormat are literal braces. For
        /// example, name "a" with parent "p" gives {"name":"a","parentReference":{"id":"p"}}.
        /// </summary>
        static Task<Item> Update(string name, string id, string parentId, OAuth2Service oauth) {
            return oauth.HttpExecute<Item>(BaseURL + GetProperUrl(id), (tcs, req) => {
                StringBuilder jsonStr = new StringBuilder("{");
                if (!string.IsNullOrEmpty(name) && !string.IsNullOrEmpty(parentId))
                    jsonStr.AppendFormat("\"name\":\"{0}\",\"parentReference\":{{\"id\":\"{1}\"}}}}", EscapeJsonString(name), parentId);
                if (!string.IsNullOrEmpty(name) && string.IsNullOrEmpty(parentId))
                    jsonStr.AppendFormat("\"name\":\"{0}\"}}", EscapeJsonString(name));
                if (string.IsNullOrEmpty(name) && !string.IsNullOrEmpty(parentId))
                    jsonStr.AppendFormat("\"parentReference\":{{\"id\":\"{0}\"}}}}", parentId);

                req.Method = "PATCH";
                req.ContentType = "application/json";
                
                req.SetStringBody(jsonStr.ToString())
                    .ContinueWithExceptionHandlerTCS(tcs,
                        () => req.GetJsonResponse<Item>(ItemSerializer)
                            .CompleteWithExceptionHandlerTCS(tcs, (task, exception) => HandleException(tcs, exception)),
                        (task, exception) => HandleException(tcs, exception));
            });
        }

        /// <summary>
        /// The "Prefer: respond-async" header asks the server to run the copy in the background.
        /// Its Location header is a monitor URL, which CheckCopyState polls until the new item can
        /// be fetched and returned.
        /// </summary>
        public static Task<Item> Copy(string id, string newName, string parentId, OAuth2Service oauth, CancellationToken cancellationToken = default(CancellationToken)) {
            return oauth.HttpExecute<Item>(BaseURL + GetProperUrl(id) + "/copy", (tcs, req) => {
                req.Method = "POST";
                string json = "{\"parentReference\":{\"id\":\"" + parentId + "\"},\"name\":\"" + newName + "\"}";

                req.ContentType = "application/json";
                req.Headers.Add("Prefer", "respond-async");

                req.SetStringBody(json, cancellationToken)
                    .ContinueWithExceptionHandlerTCS(tcs,
                    () => req.GetStringResponseHeader("Location", cancellationToken)
                        .ContinueWithExceptionHandlerTCS(tcs, head => CheckCopyState(tcs, head, oauth, cancellationToken),
                        (task, exception) => HandleException(tcs, exception)),
                    (task, exception) => HandleException(tcs, exception));
            });
        }

        public static Task<Permissions> GetPermissions(string id, OAuth2Service oauth, CancellationToken cancellationToken = default(CancellationToken)) {
            return oauth.HttpExecute<Permissions>(BaseURL + GetProperUrl(id) + "/permissions", (tcs, req) => {
                req.GetJsonResponse<Permissions>(PermissionSerializer, cancellationToken)
                    .CompleteWithExceptionHandlerTCS(tcs, (task, exception) => HandleException(tcs, exception));
            });
        }

        /// <summary>
        /// Polling to check copy process.
        /// </summary>
        static void CheckCopyState(TaskCompletionSource<Item> tcs, string url, OAuth2Service oauth, CancellationToken cancellationToken) {
            // The monitor request is built directly rather than through oauth.HttpExecute. Its
            // replies are handled here instead of by the shared request path.
            HttpWebRequest req = HttpWebRequestExtension.CreateHttpWebRequestWithTimeout(new Uri(url));
            // With auto-redirect off, a 303 See Other reaches the switch below instead of being
            // followed.
            req.AllowAutoRedirect = false;
            req.GetResponseAsync()
                .ContinueWithExceptionHandlerTCS(tcs, res => {
                    using (res) {
                        switch (((HttpWebResponse)res).StatusCode) {
                            // 202 means the copy is still running. Polling resumes after 3000 ms
                            // through a delayed callback, so the stack does not deepen. A
                            // cancellation during the wait cancels the task.
                            case HttpStatusCode.Accepted:
                                Utils.DelayExecute(3000, cancellationToken, () => {
                                    CheckCopyState(tcs, url, oauth, cancellationToken);
                                }, () => { tcs.TrySetCanceled(); });
                                return;
                            case HttpStatusCode.OK:
                            case HttpStatusCode.SeeOther:
                                using (Stream stream = res.GetResponseStream()) {
                                    // The status body is read both for 200 and for 303.
                                    var status = StatusSerializer.ReadObject(stream) as Status;
                                    // If the body does not deserialize, or its status is neither
                                    // completed, inProgress nor notStarted, the copy ends with
                                    // an unknown cloud error.
                                    if (status != null) {
                                        if (status.status == "completed") {
                                            // resourceId names the new copy. GetResultWithMsgPump
                                            // waits for Get to finish, so the task completes with
                                            // the full item rather than only its id.
                                            tcs.TrySetResult(Get(status.resourceId, oauth).GetResultWithMsgPump());
                                        }
                                        else if (status.status == "inProgress" || status.status == "notStarted") { // https://msdn.microsoft.com/en-us/library/office/dn479613.aspx
                                            Utils.DelayExecute(3000, cancellationToken, () => {
                                                CheckCopyState(tcs, url, oauth, cancellationToken);
                                            }, () => { tcs.TrySetCanceled(); });
                                        }
                                        else {
                                            tcs.TrySetException(new CloudUnknownException(null));
                                        }
                                    }
                                    else {
                                        tcs.TrySetException(new CloudUnknownException(null));
                                    }
                                }
                                return;
                        }
                        // Any other status code ends the copy with an unknown cloud error.
                        tcs.TrySetException(new CloudUnknownException(null));
                    }
                }, (task, exception) => HandleException(tcs, exception));
        }

        /// <summary>
        /// Makes two requests. The first asks /content with redirects off, only to read the
        /// Location header that points at the file bytes. The second, in Download(Uri), fetches the
        /// requested range from that address.
        /// </summary>
        public static Task Download(string fileId, long rangeOffset, long rangeSize, Func<long, Stream, Task> streamAction, OAuth2Service oauth, CancellationToken cancellationToken) {
            return oauth.HttpExecute<VoidTaskResult>(BaseURL + GetProperUrl(fileId) + "/content", (tcs, req) => {
                req.AllowAutoRedirect = false;
                // No cancellation token is passed to this first request; the token reaches only
                // the second one.
                req.GetStringResponseHeader("Location")
                    .ContinueWithExceptionHandlerTCS(tcs, head => {
                        Download(new Uri(head), rangeOffset, rangeSize, streamAction, cancellationToken)
                            .CompleteWithExceptionHandlerTCS(tcs, (task, exception) => HandleException(tcs, exception));
                    }, (task, exception) => HandleException(tcs, exception));
            });
        }

        /// <summary>
        /// Follows the same Location step as Download, then gives the resolved address to the
        /// external downloader, which writes the whole file into stream and reports progress.
        /// </summary>
        public static Task DownloadExternal(string fileId, Stream stream, CancellationToken cancellationToken, Action<long> progress, OAuth2Service oauth) {
            return oauth.HttpExecute<VoidTaskResult>(BaseURL + GetProperUrl(fileId) + "/content", (tcs, req) => {
                req.AllowAutoRedirect = false;
                req.GetStringResponseHeader("Location")
                    .ContinueWithExceptionHandlerTCS(tcs, head => {
                        DownloadExternal(new Uri(head), stream, cancellationToken, progress)
                            .CompleteWithExceptionHandlerTCS(tcs, (task, exception) => HandleException(tcs, exception));
                    }, (task, exception) => HandleException(tcs, exception));
            });
        }

        /// <summary>
        /// Adds the AVoverride=1 parameter to the download address. The getter of UriBuilder.Query
        /// includes the leading "?", so Substring(1) removes it before the query is assigned back.
        /// This avoids a doubled "?"; for example, "?a=1" becomes "a=1&amp;AVoverride=1".
        /// </summary>
        static Task Download(Uri uri, long rangeOffset, long rangeSize, Func<long, Stream, Task> streamAction, CancellationToken cancellationToken) {
            UriBuilder uriBuilder = new UriBuilder(uri);
            string query = uriBuilder.Query;
            if (query.Length == 0) {
                uriBuilder.Query = "AVoverride=1";
            }
            else {
                uriBuilder.Query = query.Substring(1) + "&AVoverride=1";
            }
            HttpWebRequest req = HttpWebRequestExtension.CreateHttpWebRequestWithTimeout(uriBuilder.Uri);

            // GetStreamResponse asks for rangeSize bytes starting at rangeOffset and hands the
            // response stream to streamAction.
            return req.GetStreamResponse(rangeOffset, rangeSize, streamAction, cancellationToken);
        }
        /// <summary>
        /// Adds AVoverride=1 with the same query handling as Download(Uri), then streams the whole
        /// file through the external downloader instead of a range request.
        /// </summary>
        static Task DownloadExternal(Uri uri, Stream stream, CancellationToken cancellationToken, Action<long> progress) {
            UriBuilder uriBuilder = new UriBuilder(uri);
            string query = uriBuilder.Query;
            if (query.Length == 0) {
                uriBuilder.Query = "AVoverride=1";
            }
            else {
                uriBuilder.Query = query.Substring(1) + "&AVoverride=1";
            }

            return ExternalManager.ExternalTransfer.CreateExternalDownloader(uriBuilder.Uri.ToString()).DownloadToStreamAsync(stream, cancellationToken, progress);
        }

        // https://msdn.microsoft.com/en-us/library/hh826531.aspx#upload
        public static Task<UploadSession> CreateUploadSession(string fileName, string Id, OAuth2Service oauth, CancellationToken cancellationToken, bool isParentShared2MeFolder = false) {
            // Normally the ":/name:" path form places the new file under parent Id. For example,
            // Id "abc" and "a b.txt" give /drive/items/abc:/a%20b.txt:/createUploadSession. When
            // isParentShared2MeFolder is true, the null adds nothing, so the session is created on
            // Id itself.
            string url = BaseURL + GetProperUrl(Id) + (isParentShared2MeFolder ? null : string.Format(":/{0}:", Uri.EscapeDataString(fileName))) + "/createUploadSession";
            return oauth.HttpExecute<UploadSession>(url, (tcs, req) => {
                req.Method = "POST";
                req.ContentLength = 0; // must explicit set to 0 after .NET 4.6.2
                req.ContentType = "application/json"; // GD has this, but OD maybe not
                req.GetJsonResponse<UploadSession>(UploadSessionSerializer)
                    .CompleteWithExceptionHandlerTCS(tcs, (task, exception) => HandleException(tcs, exception));
            });
        }

        /// <summary>
        /// Asks the upload URL where a session stands and completes with the first entry of
        /// nextExpectedRanges. That entry is a "start-end" or "start-" string, which
        /// ResumableUploadPart parses.
        /// </summary>
        public static Task<string> RequestUploadStatus(string uploadUrl, OAuth2Service oauth, CancellationToken cancellationToken) {
            return oauth.HttpExecute<string>(uploadUrl, (tcs, req) => {
                req.Method = "Get";
                req.ContentLength = 0;
                req.GetJsonResponse<UploadSession>(UploadSessionSerializer, cancellationToken)
                    .ContinueWithExceptionHandlerTCS(tcs, session => {
                        tcs.TrySetResult(session.nextExpectedRanges[0]);
                    }, (task, exception) => HandleException(tcs, exception));
            });
        }

        /// <summary>
        /// url is the session's upload URL, and nextRange is the first range the server still
        /// expects. This class never seeks stream, so each part reads the next rangeLength bytes
        /// through Substream, and the stream's position must match nextRange.
        /// </summary>
        public static Task<Item> ResumableUploadMain(string url, string nextRange, long length, Stream stream, Action<long> progress, OAuth2Service oauth, CancellationToken cancellationToken) {
            return Task<Item>.Factory.StartNewTCS(tcs => {
                OneDriveAPI.ResumableUploadTcs(tcs, url, nextRange, length, stream, progress, oauth, cancellationToken);
            });
        }

        /// <summary>
        /// Sends one part and branches on the reply. 200 or 201 means the final part was accepted
        /// and the body is the finished item. 202 means more data is needed; that body carries the
        /// next expected range, and this method calls itself with it. The finished item is returned
        /// only after a 3000 ms delay, and a cancellation during that delay cancels the task.
        /// </summary>
        static void ResumableUploadTcs(TaskCompletionSource<Item> tcs, string url, string nextRange, long length, Stream stream, Action<long> progress, OAuth2Service oauth, CancellationToken cancellationToken) {
            ResumableUploadPart(url, nextRange, length, stream, progress, oauth, cancellationToken)
                .ContinueWithTCS(tcs, res => {
                    var webRes = (HttpWebResponse)res;
                    using (Stream respStream = webRes.GetResponseStream())
                        switch (webRes.StatusCode) {
                            case HttpStatusCode.OK:
                            case HttpStatusCode.Created:
                                Item item = ItemSerializer.ReadObject(respStream) as Item;
                                Utils.DelayExecute(3000, cancellationToken, () => {
                                    tcs.TrySetResult(item);
                                }, () => { tcs.TrySetCanceled(); });
                                return;
                            case HttpStatusCode.Accepted:
                                UploadSession session = UploadSessionSerializer.ReadObject(respStream) as UploadSession;
                                OneDriveAPI.ResumableUploadTcs(tcs, url, session.nextExpectedRanges[0], length, stream, progress, oauth, cancellationToken);
                                return;
                            default:
                                tcs.TrySetException(new CloudUnknownException(null));
                                return;
                        }
                });
        }

        /// <summary>
        /// Works out the part to send from nextRange. For a 10,000,000-byte file and "4194304-":
        /// rangeStart is 4194304 and rangeLength is min(4194304, 5805696) = 4194304. If the range
        /// were "4194304-5000000", the closed end would cut it to 5000000 - 4194304 + 1 = 805697
        /// bytes.
        /// </summary>
        static Task<WebResponse> ResumableUploadPart(string url, string nextRange, long length, Stream stream, Action<long> progress, OAuth2Service oauth, CancellationToken cancellationToken) {
            String[] parts = nextRange.Split('-');

            long rangeStart = Convert.ToInt64(parts[0]);
            long rangeLength = Math.Min(UNITSIZE, length - rangeStart);
            if(!string.IsNullOrEmpty(parts[1])) {
                rangeLength = Math.Min(rangeLength, Convert.ToInt64(parts[1]) - rangeStart + 1);
            }

            // The part's own byte count is offset by rangeStart, so progress reports positions
            // within the whole file.
            Action<long> subProgress = pos => {
                progress(rangeStart + pos);
            };
            Stream subStream = new Substream(stream, rangeLength);

            return oauth.HttpExecute<WebResponse>(url, (tcs, req) => {
                req.Method = "PUT";
                // The end of Content-Range is inclusive, hence the -1. The first 4 MiB part of
                // that file is sent as "bytes 0-4194303/10000000".
                req.Headers[HttpRequestHeader.ContentRange] = string.Format("bytes {0}-{1}/{2}", rangeStart, rangeLength + rangeStart - 1, length);
                req.ContentLength = rangeLength;
                // The PUT body is fully written before GetResponseAsync is called. The raw
                // response goes back to ResumableUploadTcs, which reads the status code.
                req.SetBody(subStream, cancellationToken, subProgress)
                    .ContinueWithExceptionHandlerTCS(tcs, () => {
                        req.GetResponseAsync(cancellationToken).CompleteWithExceptionHandlerTCS(tcs, (task, exception) => HandleException(tcs, exception));
                    }, (task, exception) => HandleException(tcs, exception));
            });
        }
        #endregion

        /// <summary>
        /// Asks for an anonymous view-only link and completes with its webUrl as a Uri.
        /// </summary>
        public static Task<Uri> ShareReadLink(string fileId, OAuth2Service oauth) {
            return oauth.HttpExecute<Uri>(BaseURL + GetProperUrl(fileId) + "/createLink", (tcs, req) => {
                req.Method = "POST";
                req.ContentType = "application/json";
                req.SetStringBody("{\"type\":\"view\", \"scope\":\"anonymous\"}")
                    .ContinueWithExceptionHandlerTCS(tcs,
                        () => req.GetJsonResponse<ShareLink>(ShareLinkSerializer)
                            .ContinueWithExceptionHandlerTCS(tcs, shareLink => tcs.TrySetResult(new Uri(shareLink.link.webUrl)), (task, exception) => HandleException(tcs, exception)),
                        (task, exception) => HandleException(tcs, exception));
            });
        }

        /// <summary>
        /// Reads /drive and completes with only its quota part.
        /// </summary>
        public static Task<Quota> Quota(OAuth2Service oauth) {
            return oauth.HttpExecute<Quota>(BaseURL + "/drive", (tcs, req) => {
                req.GetJsonResponse<Drive>(DriveSerializer)
                    .ContinueWithExceptionHandlerTCS(tcs, drive => tcs.TrySetResult(drive.quota), (task, exception) => HandleException(tcs, exception));
            });
        }

        /// <summary>
        /// Requests the medium-size image of the item's first thumbnail set (index 0) and decodes
        /// it into a Bitmap.
        /// </summary>
        public static Task<Bitmap> Thumbnail(string fileId, OAuth2Service oauth, CancellationToken cancellationToken = default(CancellationToken)) {
            return oauth.HttpExecute<Bitmap>(BaseURL + GetProperUrl(fileId) + "/thumbnails/0/medium/content", (tcs, req) => {
                req.GetBitmapResponse(cancellationToken).CompleteWithExceptionHandlerTCS(tcs, (task, exception) => HandleException(tcs, exception));
            });
        }

        /// <summary>
        /// Maps a failed request onto tcs using only exception.InnerException. For an HTTP error
        /// reply, it first tries to parse the JSON error body: if that works, the error code
        /// decides the exception; if not, the status code does. A WebException without a reply,
        /// such as a DNS or connect failure, maps by WebExceptionStatus. Other exceptions go to
        /// HandleOtherException. In the first case tcs completes later, from the continuation.
        /// </summary>
        private static void HandleException<T>(TaskCompletionSource<T> tcs, AggregateException exception) {
            HttpStatusCode statusCode;
            WebException webException;
            if ((webException = exception.InnerException as WebException) != null) {
                HttpWebResponse errorResponse;
                if ((errorResponse = webException.Response as HttpWebResponse) != null) {
                    // The status code is captured before the body is read so the continuation can
                    // still use it if parsing fails.
                    statusCode = errorResponse.StatusCode;
                    errorResponse
                        .GetJsonResponse<WebError>(WebErrorSerializer)
                        .ContinueWith(task => {
                            if (task.Status == TaskStatus.RanToCompletion) {
                                WebError errorObject = task.Result;
                                tcs.TrySetException(HandleExceptionError(errorObject, webException));
                            }
                            else {
                                var exp = task.Exception;
                                tcs.TrySetException(HandleExceptionResponseStatus(statusCode, webException));
                            }
                        }, CancellationToken.None, TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default);
                }
                else {
                    tcs.TrySetException(HandleWebExceptionStatus(webException.Status, webException));
                }
            }
            else {
                tcs.TrySetException(HandleOtherException(exception.InnerException));
            }
        }

        /// <summary>
        /// Checks the service error codes in a fixed order. An "invalidRequest" is narrowed first
        /// by the inner code "parameterIsTooLong", then by an exact match on the message text. Any
        /// other error becomes CloudUnknownException, carrying both message and code.
        /// </summary>
        private static Exception HandleExceptionError(WebError error, WebException webException) {
            if (error.error.code == "nameAlreadyExists") {
                return new CloudDuplicateFileNameException(error.error.message, webException);
            }
            if (error.error.code == "pathContainsInvalidCharacters") {
                return new CloudInvaildFileNameException(error.error.message, webException);
            }
            if (error.error.code == "InvalidAuthenticationToken") {
                return new CloudUnauthorizedAccessException(error.error.message, webException);
            }
            if (error.error.code == "itemNotFound") {
                return new CloudFileNotFoundException(error.error.message, null, webException);
            }
            if (error.error.code == "invalidRequest" && error.error.innererror != null && error.error.innererror.code == "parameterIsTooLong") {
                return new CloudPathTooLongException(error.error.message, webException);
            }
            if (error.error.code == "invalidRequest" && error.error.message == "The payload of the request was too large") {
                return new CloudRequestEntityTooLargeException(webException);
            }
            return new CloudUnknownException(error.error.message, error.error.code, webException);
        }

        /// <summary>
        /// Used only when the error body could not be parsed. A 502 is treated as having no
        /// network. Codes not listed return the original WebException unchanged.
        /// </summary>
        private static Exception HandleExceptionResponseStatus(HttpStatusCode code, WebException webException) {
            switch (code) {
                case HttpStatusCode.NotModified:
                    return new CloudNotModifiedException(null, webException);
                case HttpStatusCode.NotFound:
                    return new CloudFileNotFoundException(webException);
                case HttpStatusCode.Unauthorized:
                    return new CloudUnauthorizedAccessException(null, webException);
                case HttpStatusCode.BadGateway:
                    return new CloudNoNetworkConnnectionException(webException);
                case HttpStatusCode.RequestEntityTooLarge:
                    return new CloudRequestEntityTooLargeException(webException);
                default:
                    return webException;
            }
        }

        /// <summary>
        /// Covers failures that produced no HTTP reply. Statuses not listed return the original
        /// WebException.
        /// </summary>
        private static Exception HandleWebExceptionStatus(WebExceptionStatus status, WebException webException) {
            if (status == WebExceptionStatus.NameResolutionFailure) {
                return new CloudNoNetworkConnnectionException(webException);
            }
            if (status == WebExceptionStatus.ConnectFailure) {
                return new CloudConnectFailureException(webException);
            }
            if (status == WebExceptionStatus.KeepAliveFailure) {
                return new CloudKeepAliveFailureException(webException);
            }

            return webException;
        }

        /// <summary>
        /// IO errors are translated by ExceptionHandleHelper; anything else passes through as it
        /// is.
        /// </summary>
        private static Exception HandleOtherException(Exception exception) {
            IOException ioEx;
            if ((ioEx = exception as IOException) != null) {
                return ExceptionHandleHelper.HandleIOException(ioEx);
            }
            return exception;
        }

        /// <summary>
        /// Backslashes are doubled before quotes are escaped, so the backslashes added for quotes
        /// are not doubled again. For example, a"b\c becomes a\"b\\c.
        /// </summary>
        private static string EscapeJsonString(string s) {
            return s.Replace("\\", "\\\\").Replace("\"", "\\\"");
        }

        #region Helper

        /// <summary>
        /// Turns an item id into a URL path in one of three ways. "d1:i9" becomes
        /// /drives/d1/items/i9. "AB!12" becomes /drives/AB/items/AB!12, with the whole id kept as
        /// the item part. Any other id becomes /drive/items/id, and a null or empty id means the
        /// root. IndexOf &gt; 0 means a separator at position 0 does not count.
        /// </summary>
        private static string GetProperUrl(string id) {
            String resultUrl = string.Empty;
            if (!string.IsNullOrEmpty(id)) {
                if (id.IndexOf(':') > 0) {
                    resultUrl = "/drives/" + id.Substring(0, id.IndexOf(':')) + "/items/" + id.Substring(id.IndexOf(':') + 1);
                }
                else if (id.IndexOf('!') > 0) {
                    resultUrl = "/drives/" + id.Substring(0, id.IndexOf('!')) + "/items/" + id;
                }
                else {
                    resultUrl = "/drive/items/" + id;
                }
            }
            else {
                resultUrl = "/drive/items/root";
            }

            return resultUrl;
        }
        #endregion Helper
    }
}
