/*
 * Wraps a NAS cloud REST service as static asynchronous calls, each returning a Task completed
 * through a TaskCompletionSource. A call builds its URL either from EndpointURLs, which the static
 * constructor loads from a config endpoint, or from a proxyURL argument. It then passes a lambda
 * to service.HttpExecute that sets the method, content type and body and reads the response. Any
 * failure is routed through HandleException, which converts web and IO errors into the cloud
 * exception types. Large uploads follow a fixed sequence: create a resumable file, PUT the data in
 * parts of at most UNITSIZE bytes, then send a done request.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Serialization.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Text;

using CloudStorageService;
using CloudStorageService.Exceptions;
using CloudStorageService.OAuth2;

using Path = System.IO.Path;
using SecureStringOperations;
using OAuth2Data = RecipientService.OAuth2.OAuth2Data;
using OAuth2Secret = RecipientService.OAuth2.OAuth2Secret;

namespace CloudStorageService.NASCloud {
    /// <summary>
    /// Provides access to the WD NAS cloud.
    /// </summary>
    internal static class NASCloudAPI {

        // Resumable file upload unit size
        private const long UNITSIZE = 4L*1024*1024;

        // Folder item Mime type
        public const string FolderMimeType = "application/x.wd.dir";

        // Deleted NAS item move to trash folder name
        public const string TrashFolderName = "~~DAD40B1B-E185-4384-B0E8-D2AB3447E624";

        #region Serializers

        /// <summary>
        /// One JSON serializer per response type, built once in the static constructor and shared
        /// by every call that reads that type.
        /// </summary>
        private static readonly DataContractJsonSerializer ConfigDataSerializer;
        private static readonly DataContractJsonSerializer UserInfoSerializer;
        private static readonly DataContractJsonSerializer DeviceInfoSerializer;
        private static readonly DataContractJsonSerializer ItemSerializer;
        private static readonly DataContractJsonSerializer ItemInfosSerializer;
        private static readonly DataContractJsonSerializer SearchResultSerializer;
        private static readonly DataContractJsonSerializer ShareResponseSerializer;
        private static readonly DataContractJsonSerializer AccessTokenSerializer;
        /// <summary>
        /// Used only by HandleException to read the error body a failed request returns.
        /// </summary>
        private static readonly DataContractJsonSerializer ErrorSerializer;

        #endregion

        /// <summary>
        /// The URLs of the endpoints are served by.
        /// </summary>
        public static CloudServiceURLs EndpointURLs;


        /// <summary>
        /// Fills every serializer, picks the multipart boundary and loads EndpointURLs before any
        /// method can run. The config load blocks the first use of the class until that request
        /// finishes.
        /// </summary>
        static NASCloudAPI() {
            // Create serializer used to interpret service responses
            ConfigDataSerializer     = new DataContractJsonSerializer(typeof(ConfigData));
            UserInfoSerializer       = new DataContractJsonSerializer(typeof(UserInfo));
            DeviceInfoSerializer     = new DataContractJsonSerializer(typeof(NASDevices));
            ItemSerializer           = new DataContractJsonSerializer(typeof(Item));
            ItemInfosSerializer      = new DataContractJsonSerializer(typeof(ItemInfos));
            SearchResultSerializer   = new DataContractJsonSerializer(typeof(SearchResult));
            ShareResponseSerializer  = new DataContractJsonSerializer(typeof(ShareResponse));
            AccessTokenSerializer    = new DataContractJsonSerializer(typeof(AccessToken));
            ErrorSerializer          = new DataContractJsonSerializer(typeof(Error));
            // A random GUID in "N" format (32 hex digits, no dashes) gives a boundary string that
            // is very unlikely to appear in the JSON part it delimits.
            Boundary = Guid.NewGuid().ToString("N");

            // EndpointURLs must be set here because GetUserInfo, GetDevices and GetSharelink build
            // their URLs from it, not from a proxyURL.
            RefreshConfig();
        }

        #region Simple Cloud API Calls
        
        public static void RefreshConfig() {
           // Waits on the config task with .Result. A failed load therefore surfaces as an
           // AggregateException at this point and leaves EndpointURLs unchanged. Only the
           // serviceURLs part of the config is kept.
           EndpointURLs = LoadConfigData().Result.componentMap.configuration.serviceURLs;
        }

        /// <summary>
        /// Loads the data from the config url.
        /// </summary>
        public static Task<ConfigData> LoadConfigData() {
            // The config URL goes through ServiceEndpoint.Map with the key "NASCLOUD_BASE_URL" and
            // the literal as the value to use when there is no mapping.
            HttpWebRequest req = HttpWebRequestExtension.CreateHttpWebRequestWithTimeout(ServiceEndpoint.Map("NASCLOUD_BASE_URL", "https://config.mycloud.com/config/v1/config"));
            return Task<ConfigData>.Factory.StartNewTCS(tcs => 
                req.GetJsonResponse<ConfigData>(ConfigDataSerializer)
                    .ContinueWithTCSTask(tcs, task1 => 
                    {
                        // A faulted load passes its whole AggregateException to tcs, not a
                        // HandleException translation. Callers of RefreshConfig therefore see raw
                        // web errors.
                        if (task1.Status == TaskStatus.Faulted) {
                            tcs.SetException(task1.Exception);
                        }
                        else {
                            // Covers the success and cancel cases by copying the inner task's
                            // outcome onto tcs.
                            task1.TransferToTCS(tcs);
                        }
                    }));
        }

        /// <summary>
        /// Retrieves an access token for a given tokenURL, code, client id, secret and redirect url
        /// by using the NAS cloud api.
        /// </summary>
        public static Task<AccessToken> GetAccessToken(NASCloudService service, string tokenURL, string code, 
            string clientId, MelveRix secret, string redirectUrl, CancellationToken cancellation = default(CancellationToken)) {

            // Builds a JSON authorization_code grant body and POSTs it to tokenURL. The reply is
            // read as two parts: token strings from the OAuth2Secret part and the expiry from the
            // OAuth2Data part.
            return Task<AccessToken>.Factory.StartNewTCS(tcs => {
                // Doubled braces are format escapes for literal JSON braces. Only client id, code
                // and redirect URL are formatted in. The client_secret value keeps the literal
                // "[%]" marker.
                string oauthTemplate = @"{{""audience"":""mycloud.com"",""client_id"":""{0}"",""client_secret"":""[%]"",""code"":""{1}"",""grant_type"":""authorization_code"",""redirect_uri"":""{2}""}}";

                string oauthBody = string.Format(oauthTemplate, clientId, code, redirectUrl);
                // The secret is never formatted into the string. It goes with the body to
                // CreateStreamWithSecretData, and the stream is zeroed once the token reply has
                // been read.
                Stream stream = StreamOperations.CreateStreamWithSecretData(oauthBody, secret);

                HttpWebRequest req = HttpWebRequestExtension.CreateHttpWebRequestWithTimeout(tokenURL);
                req.Method = "POST";
                req.ContentType = "application/json";
                req.SetStreamBody(stream)
                    .ContinueWithExceptionHandlerTCS(tcs,async () =>{
                        try{
                            // Item1 supplies only expiresIn. The access and refresh tokens come
                            // from Item2.
                            var result = await req.GetJsonResponse<OAuth2Data,OAuth2Secret>();
                            AccessToken ac = new AccessToken();
                                        ac.accessToken = result.Item2.accessToken;
                                        ac.refreshToken = result.Item2.refreshToken;
                                        ac.expireTime = result.Item1.expiresIn;

                                        // Rewinds before ZeroStream so the overwrite starts at the
                                        // beginning of the body just sent. This runs only on the
                                        // success path.
                                        stream.Seek(0, SeekOrigin.Begin);
                                        stream.ZeroStream();
                            tcs.SetResult(ac);
                        }catch(AggregateException ie){
                            // Errors thrown while awaiting the token reply are caught here. Errors
                            // from writing the body go to the HandleException handler passed as
                            // the last argument.
                            HandleException(tcs, ie);
                        }
                           
                        }, HandleException<AccessToken>);
            });
        }

        /// <summary>
        /// Retrieves the userinfo for the current user since the access token depends on the user itself.
        /// </summary>
        public static Task<UserInfo> GetUserInfo(NASCloudService service, CancellationToken cancellationToken = default(CancellationToken)) {
            // Uses the oauthUrl from the loaded config, so it fails if RefreshConfig never
            // succeeded.
            string url = EndpointURLs.oauthUrl + "/userinfo";

            // GET request. The parsed UserInfo becomes the task result, and failures are
            // translated by HandleException.
            return service.HttpExecute<UserInfo>(url, (tcs, req) => req.GetJsonResponse<UserInfo>(UserInfoSerializer, cancellationToken).CompleteWithExceptionHandlerTCS(tcs, HandleException));
        }

        /// <summary>
        /// Retrieves the devices for a given user.
        /// </summary>
        public static Task<Device[]> GetDevices(NASCloudService service, string userId, CancellationToken cancellationToken = default(CancellationToken)) {
            // userId is appended without encoding, so it must already be safe inside a URL path.
            string url = EndpointURLs.deviceUrl + "/device/v1/user/" + userId;

            // The service wraps the list in a NASDevices object. Only its devices array is
            // returned.
            return service.HttpExecute<Device[]>(url, (tcs, req) => req.GetJsonResponse<NASDevices>(DeviceInfoSerializer, cancellationToken)
                .ContinueWithExceptionHandlerTCS(tcs, devices => tcs.TrySetResult(devices.devices), HandleException));
        }
        
        /// <summary>
        /// Upload a new item to the NAS cloud.
        /// </summary>
        public static Task<string> CreateItem(NASCloudService service, string proxyURL, string name, string parentId, 
            string mimeType, string hidden = null, CancellationToken cancellationToken = default(CancellationToken)) {
            // Creates an item's metadata only, with no content, through a multipart/related POST.
            // It returns the new item's id, taken from the Location header.
            string url = proxyURL + "/sdk/v2/files";
            return service.HttpExecute<string>(url, (tcs, req) => {
                // hidden is written into the JSON only when it is non-empty. CreateTrashFolder
                // passes null, so it is left out.
                string json = CreateItemJsonBody(name, parentId, mimeType, hidden);
                // The multipart body holds one part with no part headers, so a blank line follows
                // the opening boundary. The closing delimiter is the boundary followed by "--".
                string body = "\r\n--" + Boundary + "\r\n\r\n" + json + "\r\n--" + Boundary + "--";
                req.Method = "POST";
                req.ContentType = "multipart/related; boundary=" + Boundary;
                req.SetStringBody(body, cancellationToken).ContinueWithExceptionHandlerTCS(tcs, () => {
                    req.GetResponseAsync(cancellationToken).ContinueWithExceptionHandlerTCS(tcs, resp => {
                        // The item id is whatever follows "/files/" in the Location header. Adding
                        // 7, the length of "/files/", skips the marker. For example,
                        // ".../sdk/v2/files/abc123" yields "abc123".
                        string itemLocation = resp.Headers["Location"].ToString();
                        tcs.TrySetResult(itemLocation.Substring(itemLocation.IndexOf("/files/") + 7));
                    }, HandleException);
                }, HandleException);
            });
        }

        /// <summary>
        /// Queries whether the item with the given id exists.
        /// </summary>
        public static Task<Item> GetItemInfo(NASCloudService service, string proxyURL, string fileId, CancellationToken cancellation = default(CancellationToken)) {
            // Returns the item's metadata. A missing item arrives as a faulted task, mapped by
            // status or error body in HandleException.
            string url = proxyURL + "/sdk/v2/files/" + fileId;
            return service.HttpExecute<Item>(url, (tcs, req) => req.GetJsonResponse<Item>(ItemSerializer, cancellation).CompleteWithExceptionHandlerTCS(tcs, HandleException));
        }

        /// <summary>
        /// Alters the attributes of a NAS cloud item.
        /// </summary>
        public static Task<VoidTaskResult> PatchItem(NASCloudService service, string proxyURL, string fileId, 
            string newName, string newParentId, CancellationToken cancellation = default(CancellationToken)) {

            // Updates name, parent or both in one PATCH. RenameItem and MoveItem are thin wrappers
            // that pick which values to pass.
            string url = proxyURL + "/sdk/v2/files/" + fileId;
            return service.HttpExecute<VoidTaskResult>(url, (tcs, req) => {
                string body = string.Empty;
                // An empty string means "leave unchanged". Only the non-empty values become JSON
                // keys. If both are empty, the PATCH is sent with an empty body.
                if (!string.IsNullOrEmpty(newName) && !string.IsNullOrEmpty(newParentId)) {
                    // Values are inserted without escaping, unlike CreateItemJsonBody, which
                    // escapes the name.
                    body = string.Format("{{\"name\":\"{0}\",\"parentID\":\"{1}\"}}", newName, newParentId);
                }
                else if (!string.IsNullOrEmpty(newName)) {
                    body = string.Format("{{\"name\":\"{0}\"}}", newName);
                }
                else if (!string.IsNullOrEmpty(newParentId)) {
                    body = string.Format("{{\"parentID\":\"{0}\"}}", newParentId);
                }

                req.Method = "PATCH";
                req.ContentType = "application/json";
                req.SetStringBody(body).ContinueWithExceptionHandlerTCS(tcs, () => 
                    req.GetVoidResponse(cancellation).CompleteWithExceptionHandlerTCS(tcs, HandleException), HandleException);
            });
        }

        /// <summary>
        /// Renames an item in the NAS cloud.
        /// </summary>
        public static Task<VoidTaskResult> RenameItem(NASCloudService service, string proxyURL, string fileId, 
            string newName, CancellationToken cancellation = default(CancellationToken)) {

            // An empty parent id makes PatchItem send only the "name" key.
            return PatchItem(service, proxyURL, fileId, newName, string.Empty, cancellation);
        }

        /// <summary>
        /// Moves an item in the NAS cloud.
        /// </summary>
        public static Task<VoidTaskResult> MoveItem(NASCloudService service, string proxyURL, string fileId, 
            string newName, string newParentId, CancellationToken cancellation = default(CancellationToken)) {

            // If newName is empty, only "parentID" is sent, so the item keeps its name. If both
            // are given, it is moved and renamed at once.
            return PatchItem(service, proxyURL, fileId, newName, newParentId, cancellation);
        }

        /// <summary>
        /// Delete an item in the NAS cloud.
        /// </summary>
        public static Task<VoidTaskResult> DeleteItem(NASCloudService service, string proxyURL, 
            string fileId, CancellationToken cancellation = default(CancellationToken)) {

            // Same resource URL as GetItemInfo and PatchItem, with the DELETE verb. No body is
            // read from the response.
            string url = proxyURL + "/sdk/v2/files/" + fileId;
            return service.HttpExecute<VoidTaskResult>(url, (tcs, req) => {
                req.Method = "DELETE";
                req.GetVoidResponse(cancellation).CompleteWithExceptionHandlerTCS(tcs, HandleException);
            });
        }

        /// <summary>
        /// Lists the children of a given directory in the NAS cloud.
        /// </summary>
        public static Task<ItemInfos> ListItems(NASCloudService service, string proxyURL, string parentId, 
            string pageToken, CancellationToken cancellationToken = default(CancellationToken)) {

            // Lists children of one parent, at most 1000 per page. parentId is put into the query
            // string without encoding.
            string url = proxyURL + "/sdk/v2/filesSearch/parents?ids=" + parentId + "&limit=1000";
            // A null or empty token asks for the first page. Callers pass back the token from the
            // previous ItemInfos to get the next page.
            if (!string.IsNullOrEmpty(pageToken)) {
                url += "&pageToken=" + pageToken;
            }
            return service.HttpExecute<ItemInfos>(url, (tcs, req) => req.GetJsonResponse<ItemInfos>(ItemInfosSerializer, cancellationToken).CompleteWithExceptionHandlerTCS(tcs, HandleException));
        }

        /// <summary>
        /// Create resumable file.
        /// </summary>
        public static Task<string> CreateResumableFile(NASCloudService service, string proxyURL,
            string name, string parentId, string itemId, CancellationToken cancellation = default(CancellationToken)) {

            // Without an itemId, a new resumable file is created. With one, the existing item is
            // reopened for a resumable upload, and truncate=true asks for its content to be
            // replaced.
            var url = proxyURL + "/sdk/v2/files/resumable";
            if (!string.IsNullOrEmpty(itemId)) {
                url = proxyURL + "/sdk/v2/files/" + itemId + "/resumable?truncate=true";
            }
            return service.HttpExecute<string>(url, (tcs, req) => {
                // The existing-item case sends a POST with no body. Only the new-item case needs
                // the multipart metadata part.
                if (!string.IsNullOrEmpty(itemId)) {
                    req.Method = "POST";
                    req.ContentType = "application/x-www-form-urlencoded";
                    req.GetStringResponseHeader("Location", cancellation).ContinueWithExceptionHandlerTCS(tcs, location => {
                        // Takes the text between "/files/" and "/resumable". For example,
                        // "/sdk/v2/files/abc123/resumable" gives idx just past "/files/", e at
                        // "/resumable", and the id "abc123". If "/resumable" is absent, everything
                        // after "/files/" is used.
                        var idx = location.IndexOf("/files/") + 7;
                        var e = location.IndexOf("/resumable");
                        if (e != -1) {
                            tcs.TrySetResult(location.Substring(idx, e - idx));
                        }
                        else {
                            tcs.TrySetResult(location.Substring(idx));
                        }
                    }, HandleException);
                }
                else {
                    // mimeType is passed as empty, so CreateItemJsonBody leaves the mimeType key
                    // out of the metadata.
                    string body = "--" + Boundary + "\r\n\r\n" + CreateItemJsonBody(name, parentId, string.Empty) + "\r\n" + "--" + Boundary + "--";
                    req.Method = "POST";
                    // Unlike CreateItem, this body starts directly with the boundary and has no
                    // space after the semicolon in the content type.
                    req.ContentType = "multipart/related;boundary=" + Boundary;
                    req.SetStringBody(body, cancellation).ContinueWithExceptionHandlerTCS(tcs, () => {
                        req.GetStringResponseHeader("Location", cancellation).ContinueWithExceptionHandlerTCS(tcs, location => {
                            var idx = location.IndexOf("/files/") + 7;
                            var e = location.IndexOf("/resumable");
                            if (e != -1) {
                                tcs.TrySetResult(location.Substring(idx, e - idx));
                            }
                            else {
                                tcs.TrySetResult(location.Substring(idx));
                            }
                        }, HandleException);
                     }, HandleException);
                  }
            });
        }

        /// <summary>
        /// Delete resumable file.
        /// </summary>
        public static Task<WebResponse> DeleteResumableFile(NASCloudService service, string proxyURL,
           string fileId,CancellationToken cancellation = default(CancellationToken)) {
           // Cancels a resumable upload on the server. The raw WebResponse is returned so the
           // caller can check for 204 No Content.
           var url = proxyURL + "/sdk/v2/files/" + fileId + "/resumable";
           return service.HttpExecute<WebResponse>(url, (tcs, req) => {
               req.Method = "DELETE";
               req.GetResponseAsync(cancellation).CompleteWithExceptionHandlerTCS(tcs, HandleException);
           });
        }

        /// <summary>
        /// Upload item in resumable way.
        /// </summary>
        public static Task<string> ResumableUpload(NASCloudService service, string proxyURL,
            string name, string parentId, Stream stream, string fileId, Action<long> progress, Object extraResumableData,CancellationToken cancellation = default(CancellationToken)) {

            // Returns the item id once all parts and the done request have finished. A null or
            // non-context extraResumableData starts a new upload; a ResumableUploadContext
            // continues one.
            return Task<string>.Factory.StartNewTCS(tcs => {
                // The context to resume with is the one that ResumableUploadTcs attaches to an
                // ICloudResumableException when a part fails.
                var context = extraResumableData as ResumableUploadContext;
                if (context == null) {
                    CreateResumableFile(service, proxyURL, name, parentId, fileId, cancellation).ContinueWithTCS(tcs, itemId => {
                        // A new upload starts at offset 0 with the full stream length. The stream
                        // is read from its current position, so it must be positioned at the
                        // start.
                        ResumableUploadMain(service, proxyURL, new ResumableUploadContext(itemId, 0, stream.Length), stream, progress, cancellation).ContinueWithTCSTask(tcs, task => {
                            switch (task.Status) {
                            case TaskStatus.RanToCompletion:
                                tcs.TrySetResult(itemId);
                                break;
                            case TaskStatus.Canceled:
                                tcs.TrySetCanceled();
                                break;
                            case TaskStatus.Faulted:
                                // Only the first inner exception is forwarded, so callers see the
                                // mapped cloud exception rather than an AggregateException.
                                tcs.TrySetException(task.Exception.InnerException);
                                break;
                            }
                        });
                    });
                }
                else {
                    // On resume, the stream must already be positioned at context.offset, because
                    // parts are read from the current position.
                    ResumableUploadMain(service, proxyURL, context, stream, progress, cancellation).ContinueWithTCSTask(tcs, task => {
                        switch (task.Status) {
                            case TaskStatus.RanToCompletion:
                                // The id comes from the saved context, because no new file is
                                // created when resuming.
                                tcs.TrySetResult(context.itemId);
                                break;
                            case TaskStatus.Canceled:
                                tcs.TrySetCanceled();
                                break;
                            case TaskStatus.Faulted:
                                tcs.TrySetException(task.Exception.InnerException);
                                break;
                            }
                        });
                }
            });
        }

        /// <summary>
        /// Upload item in resumable way,main function of "Upload item in resumable way".
        /// </summary>
        public static Task ResumableUploadMain(NASCloudService service, string proxyURL, ResumableUploadContext context, Stream stream, Action<long> progress,CancellationToken cancellation = default(CancellationToken)) {
            // Runs the part loop on one shared tcs. ResumableUploadTcs calls itself from
            // continuations until the whole length is sent, a part fails, or the upload is
            // cancelled.
            return Task.Factory.StartNewTCS(tcs => {
                ResumableUploadTcs(tcs, service, proxyURL, context, stream, progress, cancellation);
            });
        }

        /// <summary>
        /// Sends one part of at most UNITSIZE (4194304 bytes) starting at context.offset, and
        /// advances context.offset only after a 204 reply. For example, a length of 10000000 gives
        /// parts of 4194304, 4194304 and 1611392 bytes, followed by the done request. A length of 0
        /// sends one empty part and then completes.
        /// </summary>
        public static void ResumableUploadTcs(TaskCompletionSource<VoidTaskResult> tcs, NASCloudService service, string proxyURL, ResumableUploadContext context, Stream stream, Action<long> progress,CancellationToken cancellation = default(CancellationToken)) {
            var range = Math.Min(UNITSIZE, context.length - context.offset);
            ResumableUploadPart(service, proxyURL, context.itemId, range, context.offset, stream, progress, cancellation).ContinueWithTCSTask(tcs, task => {
                switch (task.Status) {
                    case TaskStatus.RanToCompletion:
                        // 204 No Content is the only status counted as a stored part. Any other
                        // successful status counts as not stored, and the part is retried.
                        if ((task.Result as HttpWebResponse).StatusCode == HttpStatusCode.NoContent) {
                            context.offset += range;
                            // When offset reaches length, the final request marks the upload
                            // finished. Otherwise the next part is sent with the same context and
                            // stream.
                            if (context.offset >= context.length) {
                                ResumableUploadcomplete(service, proxyURL, context.itemId, cancellation).ContinueWithTCS(tcs, res1 => {
                                    // If the done request does not return 204, it is sent once
                                    // more after 3000 ms, and tcs then succeeds whatever that
                                    // second status is.
                                    if ((res1 as HttpWebResponse).StatusCode == HttpStatusCode.NoContent) {
                                        tcs.TrySetResult();
                                    }
                                    else {
                                        // Here the "done" request is re-sent after 3000 ms, and
                                        // its result completes tcs. The upload task also ends if
                                        // cancellation fires during the delay.
                                        Utils.DelayExecute(3000, cancellation, () => {
                                            ResumableUploadcomplete(service, proxyURL, context.itemId, cancellation).ContinueWithTCS(tcs, res2 => tcs.TrySetResult());
                                        }, () => {
                                            tcs.TrySetCanceled();
                                        });
                                    }
                                });
                            }
                            else {
                                ResumableUploadTcs(tcs, service, proxyURL, context, stream, progress, cancellation);
                            }
                        }
                        else {
                            // Rewinds the stream by the part size so the retried part re-reads the
                            // same bytes. The stream must therefore be seekable.
                            stream.Seek(-range, SeekOrigin.Current);
                            // Retries the same offset after 3000 ms with no retry limit.
                            // Cancellation during the wait cancels the upload.
                            Utils.DelayExecute(3000, cancellation, () => {
                                ResumableUploadTcs(tcs, service, proxyURL, context, stream, progress, cancellation);
                            }, () => {
                                tcs.TrySetCanceled();
                            });
                        }
                        break;
                    case TaskStatus.Faulted:
                        // Attaching the context lets a caller resume with ResumableUpload, passing
                        // the exception's ResumableData as extraResumableData.
                        var resumableException = task.Exception.InnerException as ICloudResumableException;
                        if (resumableException != null) {
                            resumableException.ResumableData = context;
                        }
                        tcs.TrySetException(task.Exception.InnerException);
                        break;
                    case TaskStatus.Canceled:
                        // On cancel, asks the server to drop the resumable file. tcs is cancelled
                        // when that returns 204, or when cancellation fires during the 3000 ms
                        // wait before the second attempt.
                        DeleteResumableFile(service, proxyURL, context.itemId, cancellation).ContinueWithTCS(tcs, res => {
                            if ((res as HttpWebResponse).StatusCode == HttpStatusCode.NoContent) {
                                tcs.TrySetCanceled();
                            }
                            else {
                                Utils.DelayExecute(3000, cancellation, () => {
                                    // The result of this second delete is not observed.
                                    DeleteResumableFile(service, proxyURL, context.itemId, cancellation);
                                }, () => {
                                    tcs.TrySetCanceled();
                                });
                            }
                        });
                        break;
                    }
                });
        }

        /// <summary>
        /// Upload item in resumable way, the part of "Upload item in resumable way", used to write data.
        /// </summary>
        private static Task<WebResponse> ResumableUploadPart(NASCloudService service, string proxyURL,
          string fileId, long range, long offset, Stream stream, Action<long> progress,CancellationToken cancellation = default(CancellationToken)) {
            // The offset query tells the server where this part's bytes belong in the file.
            var url = string.Format("{0}/sdk/v2/files/{1}/resumable/content?offset={2}", proxyURL, fileId, offset);
            // Progress is reported as an absolute file position by adding the part's start offset
            // to the position inside the part.
            Action<long> subProgress = pos => progress.Invoke(offset + pos);
            // The part is sent through a Substream over the shared stream, of length range.
            // ContentLength below is set to the same value.
            var subStream = new Substream(stream, range);
            return service.HttpExecute<WebResponse>(url, (tcs, req) => {
                req.Method = "PUT";
                req.ContentType = "application/x-www-form-urlencoded";
                req.ContentLength = range;
                req.SetBody(subStream, cancellation, subProgress).ContinueWithExceptionHandlerTCS(tcs, () => {
                    req.GetResponseAsync(cancellation).CompleteWithExceptionHandlerTCS(tcs, HandleException);
                }, HandleException);
            });
        }

        /// <summary>
        /// Upload item in resumable way, the part of "Upload item in resumable way", used to mark upload finished.
        /// </summary>
        private static Task<WebResponse> ResumableUploadcomplete(NASCloudService service, string proxyURL, 
            string fileId, CancellationToken cancellation = default(CancellationToken)) {
            // Sends no body. The done=true flag closes the resumable upload, and a 204 reply means
            // it was accepted.
            var url = proxyURL + "/sdk/v2/files/" + fileId + "/resumable/content?done=true";
            return service.HttpExecute<WebResponse>(url, (tcs, req) => {
                req.Method = "PUT";
                req.ContentType = "application/x-www-form-urlencoded";
                req.GetResponseAsync(cancellation).CompleteWithExceptionHandlerTCS(tcs, HandleException);
            });
        }

        /// <summary>
        /// Streams an item's content from the v3 API for the given offset and size. Each chunk goes
        /// to streamAction, together with a long value that GetStreamResponse supplies.
        /// </summary>
        public static Task DownloadItem(NASCloudService service, string proxyURL, string fileId,
            long rangeOffset, long rangeSize, Func<long, Stream, Task> streamAction, CancellationToken cancellationToken = default(CancellationToken)) {

            string url = proxyURL + "/sdk/v3/files/" + fileId + "/content";
            return service.HttpExecute<VoidTaskResult>(url, (tcs, req) => {
                req.GetStreamResponse(rangeOffset, rangeSize, streamAction, cancellationToken).CompleteWithExceptionHandlerTCS(tcs, HandleException);
            });
        }

        /// <summary>
        /// Downloads the thumbnail of a given NAS cloud item. If the minWidth/minHeight properties are set
        /// to values > 0, the thumbnail's resolution will be aspect preservingly scaled to at least the given resolution.
        /// </summary>
        public static Task<Bitmap> GetThumbnail(NASCloudService service, string proxyURL, string fileId, int width, int height,
            CancellationToken cancellation = default(CancellationToken)) {

            // Thumbnails use the same content URL as a download. A size hint is added only when
            // requested.
            string url = proxyURL + "/sdk/v2/files/" + fileId + "/content";
            // Both dimensions must be non-zero. With width 200 and height 0, the plain content URL
            // is requested.
            if (width != 0 && height != 0) {
                url += string.Format("?minWidth={0}&minHeight={1}", width, height);
            }
            return service.HttpExecute<Bitmap>(url, (tcs, req) => req.GetBitmapResponse(cancellation).CompleteWithExceptionHandlerTCS(tcs, HandleException));
        }

        public static Task<Item> SearchInFolder(NASCloudService service, string proxyURL, string parentId, string filename, CancellationToken cancellation = default(CancellationToken)) {
            // Looks up one child by exact parent and name. Neither value is URL-encoded, so names
            // containing "&" or "#" change the query.
            string url = proxyURL + "/sdk/v2/filesSearch/parentAndName?parentID=" + parentId + "&name=" + filename;
            return service.HttpExecute<Item>(url, (tcs, req) => req.GetJsonResponse<Item>(ItemSerializer, cancellation).CompleteWithExceptionHandlerTCS(tcs, HandleException));
        }

        public static Task<SearchResult> SearchInMetadata(NASCloudService service, string proxyURL, string text, string pageToken, CancellationToken cancellation = default(CancellationToken)) {
            // Text search over metadata, 1000 results per page. It pages with pageToken the same
            // way ListItems does.
            string url = proxyURL + "/sdk/v2/filesSearch/text?q=" + text + "&limit=1000";
            if (!string.IsNullOrEmpty(pageToken)) {
                url += "&pageToken=" + pageToken;
            }
            return service.HttpExecute<SearchResult>(url, (tcs, req) => req.GetJsonResponse<SearchResult>(SearchResultSerializer, cancellation).CompleteWithExceptionHandlerTCS(tcs, HandleException));
        }

        /// <summary>
        /// Get share link.
        /// </summary>
        public static Task<ShareResponse> GetSharelink(NASCloudService service, string deviceId, string fileId, CancellationToken cancellation = default(CancellationToken)) {
            // Uses the config's shareUrl, not the device proxy.
            string url = EndpointURLs.shareUrl + "/v1/shares";
            return service.HttpExecute<ShareResponse>(url, (tcs, req) => {
                // Reads service.UserInfo.id, so GetUserInfo's result must already be stored on the
                // service before a share link is requested.
                string body = string.Format("{{\"ownerId\":\"{0}\",\"deviceId\":\"{1}\",\"fileIds\":[\"{2}\"]}}", service.UserInfo.id, deviceId, fileId);
                req.Method = "POST";
                req.ContentType = "application/json";
                req.SetStringBody(body, cancellation).ContinueWithExceptionHandlerTCS(tcs, () => {
                    req.GetJsonResponse<ShareResponse>(ShareResponseSerializer, cancellation).CompleteWithExceptionHandlerTCS(tcs, HandleException);
                }, HandleException);
            });
        }

        /// <summary>
        /// Grants the share entity permission on an item.
        /// </summary>
        public static Task GrantShareItemPermission(NASCloudService service, string proxyURL, string fileId, string entityId, CancellationToken cancellation = default(CancellationToken)) {
            // Gives the cloudShare entity with entityId the "FileOwner" value on the item. It is
            // used together with the ids from a share response.
            string url = proxyURL + "/sdk/v1/filePerms";
            return service.HttpExecute<VoidTaskResult>(url, (tcs, req) => {
                // Doubled braces produce the literal braces of the nested "entity" object.
                string body = string.Format("{{\"fileID\":\"{0}\",\"entity\":{{\"id\":\"{1}\",\"type\":\"cloudShare\"}},\"value\":\"FileOwner\"}}", fileId, entityId);
                req.Method = "POST";
                req.ContentType = "application/json";
                req.SetStringBody(body, cancellation).ContinueWithExceptionHandlerTCS(tcs, () => {
                    req.GetVoidResponse(cancellation).CompleteWithExceptionHandlerTCS(tcs, HandleException);
                }, HandleException);
            });
        }

        /// <summary>
        /// Create trash folder.
        /// </summary>
        public static Task<string> CreateTrashFolder(NASCloudService service, string proxyURL, CancellationToken cancellation = default(CancellationToken)) {
            // Creates a folder with the fixed TrashFolderName under "root" and returns its id. It
            // does not check whether that folder already exists.
            return Task<string>.Factory.StartNewTCS(tcs => {
                // FolderMimeType is what marks the new item as a directory rather than a file.
                CreateItem(service, proxyURL, TrashFolderName, "root", FolderMimeType, null, cancellation).ContinueWithTCS(tcs, folderId => {
                    tcs.TrySetResult(folderId);
                });
            });
        }

        #endregion


        #region Helper Methods
        
        /// <summary>
        /// Creates an http query json body to call the service method.
        /// </summary>
        static string CreateItemJsonBody(string name, string parentId, string mimeType, string hidden = null) {
            var body = new StringBuilder("{\"name\":\"")
                .Append(name.Replace("\\", "\\\\").Replace("'", "\\u0027").Replace("\"", "\\\""))
                .Append('"');
            // parentId, mimeType and hidden are appended unescaped. Only the name is escaped.
            body.Append(", \"parentID\":\"").Append(parentId).Append('"');
            // An empty mimeType drops the key, as CreateResumableFile relies on.
            if (!string.IsNullOrEmpty(mimeType)) {
                body.Append(", \"mimeType\":\"").Append(mimeType).Append('"');
            }
            if (!string.IsNullOrEmpty(hidden)) {
                body.Append(", \"hidden\":\"").Append(hidden).Append('"');
            }
            body.Append('}');
            return body.ToString();
        }

        /// <summary>
        /// Set once in the static constructor and shared by every multipart request, both in the
        /// content type header and in the body delimiters.
        /// </summary>
        static readonly string Boundary;

        #endregion

        /// <summary>
        /// Converts a failed task into a cloud exception on tcs. A WebException with a response is
        /// mapped first by its JSON error message, and by HTTP status if the body cannot be parsed.
        /// A WebException without a response is mapped by its WebExceptionStatus. Any other
        /// exception goes through HandleOtherException.
        /// </summary>
        private static void HandleException<T>(TaskCompletionSource<T> tcs, AggregateException exception) {
            HttpStatusCode statusCode;
            WebException webException = exception.InnerException as WebException;
            if (webException != null) {
                HttpWebResponse webResponse = webException.Response as HttpWebResponse;
                if (webResponse != null) {
                    // The status is captured before the asynchronous body read, so the fallback in
                    // the continuation can still use it.
                    statusCode = webResponse.StatusCode;
                    // The error body is parsed asynchronously. ExecuteSynchronously with
                    // TaskScheduler.Default completes tcs on the thread that finishes the read.
                    webResponse.GetJsonResponse<Error>(ErrorSerializer).ContinueWith(task => {
                        if (task.Status == TaskStatus.RanToCompletion) {
                            tcs.TrySetException(HandleExceptionError(task.Result, webException));
                        }
                        else {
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
        /// Just a little helper function to avoid nested if's.
        /// </summary>
        private static Exception HandleExceptionError(Error error, WebException webException) {
            // Matches exact message text. Any other message, including a differently worded one,
            // becomes CloudUnknownException carrying that message.
            if (error.message == "Unsupported type to resize") {
                return new UnsupportedTypeToResizeException(error.message);
            }
            if (error.message == "Service Unavailable") {
                return new CloudServiceUnavailableException(webException);
            }
            return new CloudUnknownException(error.message, webException);
        }

        /// <summary>
        /// Just a little helper function to avoid nested if's.
        /// </summary>
        private static Exception HandleExceptionResponseStatus(HttpStatusCode code, WebException webException) {
            // Unlisted status codes return the original WebException unchanged.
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
                case HttpStatusCode.ServiceUnavailable:
                    return new CloudServiceUnavailableException(webException);
                // 429 has no named member in this HttpStatusCode enum, so the number is cast. The
                // value 2 is passed to CloudRateLimitException as given.
                case (HttpStatusCode)429: // Too many requests
                    return new CloudRateLimitException(webException.Message, 2, webException);
                default:
                    return webException;
            }
        }

        /// <summary>
        /// Just a little helper function to avoid nested if's.
        /// </summary>
        private static Exception HandleWebExceptionStatus(WebExceptionStatus status, WebException webException) {
            // NameResolutionFailure is treated the same way as a 502 from the service: both become
            // CloudNoNetworkConnnectionException.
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
        /// Just a little helper function to avoid nested if's.
        /// </summary>
        private static Exception HandleOtherException(Exception exception) {
            // IO errors are converted by ExceptionHandleHelper. Every other exception is passed
            // through unchanged.
            IOException ioExeption = exception as IOException;
            if (ioExeption != null) {
                return ExceptionHandleHelper.HandleIOException(ioExeption);
            }
            return exception;
        }

    }
}
