/*
 * Wraps Box 2.0 REST calls as tasks over OAuth2Service. Each public method builds a URL, and a
 * JSON or multipart body where one is needed, then hands a callback to HttpExecute or to the
 * external downloader or uploader, which completes a TaskCompletionSource. Metadata calls share
 * GetJson, listings page through GetAllPages and NextPage, and uploads go through Upload or
 * UpdateFileExternal with a MultipartForm. Most failure paths end in HandleException, which turns
 * web, IO and HTTP status errors into the Cloud* exception types. The serializers are built once
 * and shared by every call.
 */
using System;
using System.Drawing;
using System.IO;
using System.Net;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using CloudStorageService.OAuth2;
using File = CloudStorageService.Box.API.Json.File;

namespace CloudStorageService.Box
{
    /// <summary>
    /// The Box 2.0 file calls. Every request carries the service's access token (OAuth2Service
    /// HttpExecute); failures are mapped to the Cloud* exceptions by HandleException. The
    /// BOX_BASE_URL setting points the API and upload addresses elsewhere.
    /// </summary>
    internal static class BoxAPI
    {
        /// <summary>
        /// URL and UploadURL are looked up under the same setting name, each with its own default
        /// host for API and upload calls.
        /// </summary>
        internal static readonly string URL = ServiceEndpoint.Map("BOX_BASE_URL", "https://api.box.com/2.0");
        internal static readonly string UploadURL = ServiceEndpoint.Map("BOX_BASE_URL", "https://upload.box.com/api/2.0");
        /// <summary>
        /// The fields every file or folder answer carries.
        /// </summary>
        internal const string Fields = "fields=type,id,name,created_at,modified_at,content_modified_at,parent,size,sha1";
        /// <summary>
        /// These are internal so that BoxService's folder calls can reuse the same serializer
        /// instances instead of building their own.
        /// </summary>
        internal static readonly DataContractJsonSerializer FileSerializer = new DataContractJsonSerializer(typeof(File));
        internal static readonly DataContractJsonSerializer FileCollectionSerializer = new DataContractJsonSerializer(typeof(FileCollection));
        private static readonly DataContractJsonSerializer UserStatusSerializer = new DataContractJsonSerializer(typeof(UserStatus));
        private static readonly DataContractJsonSerializer ErrorSerializer = new DataContractJsonSerializer(typeof(API.Json.Error));

        public static Task<File> File(string fileId, OAuth2Service oauth, CancellationToken cancellationToken = default(CancellationToken))
        {
            // A plain GET through GetJson; the Fields query decides which members of File the
            // answer fills.
            return GetJson<File>(URL + "/files/" + fileId + "?" + Fields, "GET", null, FileSerializer, oauth, cancellationToken);
        }

        /// <summary>
        /// A 256-pixel thumbnail. Box answers 202 with Retry-After while it makes one
        /// (CloudThumbnailRetryException), and 302 or 404 where it makes none
        /// (CloudThumbnailNotFoundException).
        /// </summary>
        public static Task<Bitmap> Thumbnail(string fileId, OAuth2Service oauth, CancellationToken cancellationToken)
        {
            return oauth.HttpExecute<Bitmap>(URL + "/files/" + fileId + "/thumbnail.png?min_height=256&min_width=256", (tcs, req) =>
            {
                // Redirects are turned off so that a 302 reaches the status check below and is
                // reported as no thumbnail instead of being followed.
                req.AllowAutoRedirect = false;
                req.GetResponseAsync(cancellationToken).ContinueWithExceptionHandlerTCS(tcs, response =>
                {
                    using (var resp = (HttpWebResponse)response)
                    {
                        if (resp.StatusCode == HttpStatusCode.Accepted)
                        {
                            int delay;
                            // A missing or non-numeric Retry-After header gives a delay of 1; for
                            // example, a header of "5" gives 5.
                            tcs.TrySetException(new CloudThumbnailRetryException("Thumbnail not ready", int.TryParse(resp.Headers["Retry-After"], out delay) ? delay : 1, null));
                        }
                        else if (resp.StatusCode != HttpStatusCode.OK)
                            tcs.TrySetException(new CloudThumbnailNotFoundException());
                        else
                        {
                            // The body is copied into memory so the response can be disposed at
                            // the end of the using block. The MemoryStream is left open because a
                            // GDI+ Bitmap keeps reading its source stream for as long as it lives.
                            var mem = new MemoryStream();
                            using (var body = resp.GetResponseStream())
                                body.CopyTo(mem);
                            mem.Position = 0;
                            tcs.TrySetResult(new Bitmap(mem));
                        }
                    }
                }, (ptcs, ex) =>
                {
                    // A 404 arrives as a faulted GetResponseAsync whose WebException holds the
                    // response. Only that case becomes CloudThumbnailNotFoundException, and its
                    // response is disposed here because HandleException, which would otherwise
                    // consume it, is skipped.
                    var resp = (ex.InnerException as WebException)?.Response as HttpWebResponse;
                    if (resp != null && resp.StatusCode == HttpStatusCode.NotFound)
                    {
                        resp.Dispose();
                        ptcs.TrySetException(new CloudThumbnailNotFoundException(ex.InnerException));
                    }
                    else
                        HandleException(ptcs, ex);
                });
            });
        }

        public static Task Download(string fileId, Func<long, Stream, Task> readAction, long rangeOffset, long rangeSize, OAuth2Service oauth, CancellationToken cancellationToken)
        {
            return oauth.HttpExecute<VoidTaskResult>(URL + "/files/" + fileId + "/content", (tcs, req) =>
            {
                // The byte range and readAction are handed to GetStreamResponse; the task carries
                // no value and only reports completion or the mapped failure.
                req.GetStreamResponse(rangeOffset, rangeSize, readAction, cancellationToken)
                    .ContinueWithExceptionHandlerTCS(tcs, () => tcs.TrySetResult(), HandleException);
            });
        }

        public static Task DownloadExternal(string fileId, Stream stream, CancellationToken cancellationToken, Action<long> progress, OAuth2Service oauth)
        {
            return oauth.ExternalDownloaderExecute<VoidTaskResult>(URL + "/files/" + fileId + "/content", (tcs, downloader) =>
            {
                // The downloader's result and errors go to tcs through CompleteWithTCS, without
                // HandleException's mapping.
                downloader.DownloadToStreamAsync(stream, cancellationToken, progress).CompleteWithTCS(tcs);
            });
        }

        /// <summary>
        /// Uploads a new version of the file; sha1 is the content the caller last saw, and Box
        /// refuses the version (CloudPreconditionFailedException) when the file changed since.
        /// </summary>
        public static Task<File> UpdateFile(string name, string fileId, string sha1, long length, Func<long, Stream, Task> writeAction, OAuth2Service oauth, CancellationToken cancellationToken)
        {
            // The attributes part carries only the new name. The file is chosen by fileId in the
            // URL, and sha1 is passed on to become the If-Match header.
            return Upload(UploadURL + "/files/" + fileId + "/content?" + Fields, "{\"name\":\"" + EscapeJson(name) + "\"}", name, sha1, length, writeAction, oauth, cancellationToken);
        }

        /// <summary>
        /// Uploads a new file into the folder.
        /// </summary>
        public static Task<File> CreateFile(string name, string parentFolderId, long length, Func<long, Stream, Task> writeAction, OAuth2Service oauth, CancellationToken cancellationToken)
        {
            // Here the attributes also name the parent folder, and sha1 is null, so no If-Match
            // header is sent.
            return Upload(UploadURL + "/files/content?" + Fields, "{\"name\":\"" + EscapeJson(name) + "\",\"parent\":{\"id\":\"" + parentFolderId + "\"}}", name, null, length, writeAction, oauth, cancellationToken);
        }

        public static Task<File> UpdateFileExternal(string name, string fileId, string sha1, Stream stream, CancellationToken cancellationToken, Action<long> progress, OAuth2Service oauth)
        {
            return oauth.ExternalUploaderExecute<File>(UploadURL + "/files/" + fileId + "/content?" + Fields, (tcs, uploader) =>
            {
                // Unlike Upload, no body length is computed here: Wrap joins Head, stream and Tail
                // into one stream that the uploader reads through.
                var form = new MultipartForm("{\"name\":\"" + EscapeJson(name) + "\"}", name);
                uploader.Method = "POST";
                uploader.SetHeader("Content-Type", form.ContentType);
                if (sha1 != null)
                    uploader.SetHeader("If-Match", sha1);
                uploader.SetStreamBody(form.Wrap(stream), cancellationToken, progress).ContinueWithExceptionHandlerTCS(tcs, () =>
                {
                    // Box answers an upload with a collection of entries, and the first entry is
                    // taken as the uploaded file.
                    uploader.GetJsonResponse<FileCollection>(FileCollectionSerializer, cancellationToken)
                        .ContinueWithExceptionHandlerTCS(tcs, files => tcs.TrySetResult(files.files[0]), HandleException);
                }, HandleException);
            });
        }

        /// <summary>
        /// Shared by CreateFile and UpdateFile: it posts a multipart body whose file part is
        /// written by writeAction, then reads the answer. The MultipartForm is made inside the
        /// callback, so the boundary in ContentType matches the one in Head and Tail.
        /// </summary>
        static Task<File> Upload(string url, string attributes, string name, string sha1, long length, Func<long, Stream, Task> writeAction, OAuth2Service oauth, CancellationToken cancellationToken)
        {
            return oauth.HttpExecute<File>(url, (tcs, req) =>
            {
                var form = new MultipartForm(attributes, name);
                req.Method = "POST";
                req.ContentType = form.ContentType;
                if (sha1 != null)
                    req.Headers["If-Match"] = sha1;
                // The declared length is the form framing plus the content; for example, a Head of
                // 300 bytes, a length of 1000 and a Tail of 50 give 1350. A negative length passes
                // -1 to SetStreamBody instead of a total.
                req.SetStreamBody(length < 0 ? -1 : form.Head.Length + length + form.Tail.Length, async (total, body) =>
                {
                    // Head, content and Tail must be written in this order for the multipart body
                    // to parse. writeAction receives the content length, not the total.
                    await body.WriteAsync(form.Head, 0, form.Head.Length, cancellationToken).ConfigureAwait(false);
                    await writeAction(length, body).ConfigureAwait(false);
                    await body.WriteAsync(form.Tail, 0, form.Tail.Length, cancellationToken).ConfigureAwait(false);
                }, cancellationToken).ContinueWithExceptionHandlerTCS(tcs, () =>
                {
                    // The answer is read only after the body write has completed. A write failure
                    // goes to HandleException, and no answer is read.
                    req.GetJsonResponse<FileCollection>(FileCollectionSerializer, cancellationToken)
                        .ContinueWithExceptionHandlerTCS(tcs, files => tcs.TrySetResult(files.files[0]), HandleException);
                }, HandleException);
            });
        }

        public static Task<File> RenameFile(string fileId, string name, OAuth2Service oauth)
        {
            // The name is escaped so that quotes, backslashes or control characters in it cannot
            // break the JSON body.
            return GetJson<File>(URL + "/files/" + fileId + "?" + Fields, "PUT", "{\"name\":\"" + EscapeJson(name) + "\"}", FileSerializer, oauth);
        }

        /// <summary>
        /// Moves the file into the folder, under a new name when name is given.
        /// </summary>
        public static Task<File> MoveFile(string fileId, string name, string folderId, OAuth2Service oauth)
        {
            return GetJson<File>(URL + "/files/" + fileId + "?" + Fields, "PUT", ParentBody(name, folderId), FileSerializer, oauth);
        }

        public static Task<File> CopyFile(string fileId, string name, string folderId, OAuth2Service oauth)
        {
            // The body is the same as MoveFile's, but it is posted to /copy, so the answer
            // describes the new copy.
            return GetJson<File>(URL + "/files/" + fileId + "/copy?" + Fields, "POST", ParentBody(name, folderId), FileSerializer, oauth);
        }

        /// <summary>
        /// Moves the file to the trash; with sha1 only while the file still has that content.
        /// </summary>
        public static Task DeleteFile(string fileId, string sha1, OAuth2Service oauth, CancellationToken cancellationToken = default(CancellationToken))
        {
            // Unlike Delete, this adds If-Match when sha1 is given, so a changed file gives a 412,
            // which HandleException maps to CloudPreconditionFailedException.
            return oauth.HttpExecute<VoidTaskResult>(URL + "/files/" + fileId, (tcs, req) =>
            {
                req.Method = "DELETE";
                if (sha1 != null)
                    req.Headers["If-Match"] = sha1;
                req.GetVoidResponse(cancellationToken).CompleteWithExceptionHandlerTCS(tcs, HandleException);
            });
        }

        /// <summary>
        /// Brings a trashed file back to its folder.
        /// </summary>
        public static Task<File> RestoreFile(string fileId, OAuth2Service oauth)
        {
            // An empty JSON object is posted; the id in the URL alone selects what is brought
            // back.
            return GetJson<File>(URL + "/files/" + fileId + "?" + Fields, "POST", "{}", FileSerializer, oauth);
        }

        /// <summary>
        /// Deletes a trashed file for good.
        /// </summary>
        public static Task TrashFile(string fileId, OAuth2Service oauth)
        {
            return Delete(URL + "/files/" + fileId + "/trash", oauth);
        }

        /// <summary>
        /// Deletes a trashed folder for good.
        /// </summary>
        public static Task TrashFolder(string folderId, OAuth2Service oauth)
        {
            return Delete(URL + "/folders/" + folderId + "/trash", oauth);
        }

        /// <summary>
        /// The items in the trash, all pages.
        /// </summary>
        public static Task<FileCollection> GetTrashedItems(OAuth2Service oauth, CancellationToken cancellationToken = default(CancellationToken))
        {
            // The trash listing goes through the same offset paging as a folder listing.
            return GetAllPages(URL + "/folders/trash/items?" + Fields, oauth, cancellationToken);
        }

        public static Task<UserStatus> GetAccountInfo(OAuth2Service oauth)
        {
            return GetJson<UserStatus>(URL + "/users/me?fields=type,id,name,login,timezone,role,space_amount,space_used,max_upload_size", "GET", null, UserStatusSerializer, oauth);
        }

        /// <summary>
        /// An open shared link of the file (made when it has none).
        /// </summary>
        public static Task<Uri> GetFileSharedLink(string fileId, OAuth2Service oauth)
        {
            return SharedLink(URL + "/files/" + fileId, oauth);
        }

        internal static Task<Uri> SharedLink(string itemURL, OAuth2Service oauth)
        {
            return Task<Uri>.Factory.StartNewTCS(tcs =>
            {
                // Only fields=shared_link is asked for, so the returned File is read just for
                // sharedLink.url. GetJson's failures arrive already mapped by HandleException.
                GetJson<File>(itemURL + "?fields=shared_link", "PUT", "{\"shared_link\":{\"access\":\"open\"}}", FileSerializer, oauth)
                    .ContinueWithTCS(tcs, file => tcs.TrySetResult(new Uri(file.sharedLink.url)));
            });
        }

        internal static Task Delete(string url, OAuth2Service oauth, CancellationToken cancellationToken = default(CancellationToken))
        {
            return oauth.HttpExecute<VoidTaskResult>(url, (tcs, req) =>
            {
                req.Method = "DELETE";
                req.GetVoidResponse(cancellationToken).CompleteWithExceptionHandlerTCS(tcs, HandleException);
            });
        }

        /// <summary>
        /// Reads a listing page after page (offset/limit) until total_count items are in.
        /// </summary>
        internal static Task<FileCollection> GetAllPages(string url, OAuth2Service oauth, CancellationToken cancellationToken)
        {
            // Each call gets its own list, which gathers every page; NextPage derives each offset
            // from the list's count.
            var all = new System.Collections.Generic.List<File>();
            return Task<FileCollection>.Factory.StartNewTCS(tcs => NextPage(url, all, tcs, oauth, cancellationToken));
        }

        static void NextPage(string url, System.Collections.Generic.List<File> all, TaskCompletionSource<FileCollection> tcs, OAuth2Service oauth, CancellationToken cancellationToken)
        {
            // The offset is the number of items gathered so far. For example, with a total_count
            // of 2500 the requests use offsets 0, 1000 and 2000, and the third page brings the
            // count to 2500, which ends the loop.
            GetJson<FileCollection>(url + "&limit=1000&offset=" + all.Count, "GET", null, FileCollectionSerializer, oauth, cancellationToken).ContinueWithTCS(tcs, page =>
            {
                all.AddRange(page.files);
                // An empty page also ends the loop, so a total_count larger than what Box returns
                // does not keep requesting. The result's totalCount is the number actually
                // gathered, not the figure Box reported.
                if (page.files.Length == 0 || all.Count >= page.totalCount)
                    tcs.TrySetResult(new FileCollection { files = all.ToArray(), totalCount = all.Count });
                else
                    NextPage(url, all, tcs, oauth, cancellationToken);
            });
        }

        /// <summary>
        /// Sends method to url with the JSON body (none when null) and reads the JSON answer.
        /// </summary>
        internal static Task<T> GetJson<T>(string url, string method, string body, DataContractJsonSerializer serializer, OAuth2Service oauth, CancellationToken cancellationToken = default(CancellationToken))
        {
            // With no body the answer is requested at once. With a body, the content type is set
            // and the string is written first, because the response is requested only after the
            // request body is done.
            return oauth.HttpExecute<T>(url, (tcs, req) =>
            {
                req.Method = method;
                if (body == null)
                {
                    req.GetJsonResponse<T>(serializer, cancellationToken).CompleteWithExceptionHandlerTCS(tcs, HandleException);
                    return;
                }
                req.ContentType = "application/json";
                req.SetStringBody(body, cancellationToken).ContinueWithExceptionHandlerTCS(tcs, () =>
                {
                    req.GetJsonResponse<T>(serializer, cancellationToken).CompleteWithExceptionHandlerTCS(tcs, HandleException);
                }, HandleException);
            });
        }

        /// <summary>
        /// {"parent":{"id":folderId}} with "name" when one is given.
        /// </summary>
        internal static string ParentBody(string name, string folderId)
        {
            // For example, folderId "12" and name "a" give {"parent":{"id":"12"},"name":"a"}; a
            // null or empty name leaves the name member out.
            var body = new StringBuilder("{\"parent\":{\"id\":\"").Append(EscapeJson(folderId)).Append("\"}");
            if (!string.IsNullOrEmpty(name))
                body.Append(",\"name\":\"").Append(EscapeJson(name)).Append('"');
            return body.Append('}').ToString();
        }

        internal static string EscapeJson(string value)
        {
            var sb = new StringBuilder();
            foreach (var c in value)
            {
                if (c == '"' || c == '\\')
                    sb.Append('\\').Append(c);
                else if (c < ' ')
                    sb.AppendFormat("\\u{0:x4}", (int)c);
                else
                    sb.Append(c);
            }
            return sb.ToString();
        }

        internal static void HandleException<T>(TaskCompletionSource<T> tcs, AggregateException exception)
        {
            // For failures that are not web errors, IOExceptions go through ExceptionHandleHelper,
            // and any other inner exception is passed on unchanged.
            var webException = exception.InnerException as WebException;
            if (webException == null)
            {
                var ioException = exception.InnerException as IOException;
                tcs.TrySetException(ioException != null ? ExceptionHandleHelper.HandleIOException(ioException) : exception.InnerException);
                return;
            }
            var resp = webException.Response as HttpWebResponse;
            // Without an HTTP response the request got no answer at all, so the WebExceptionStatus
            // picks the exception, and any other status keeps the raw WebException.
            if (resp == null)
            {
                if (webException.Status == WebExceptionStatus.NameResolutionFailure)
                    tcs.TrySetException(new CloudNoNetworkConnnectionException(webException));
                else if (webException.Status == WebExceptionStatus.ConnectFailure)
                    tcs.TrySetException(new CloudConnectFailureException(webException));
                else if (webException.Status == WebExceptionStatus.Timeout)
                    tcs.TrySetException(new CloudTimeOutException(webException));
                else
                    tcs.TrySetException(webException);
                return;
            }
            var code = resp.StatusCode;
            API.Json.Error error = null;
            // The error body is read for Box's message and code. Any failure to read or parse it
            // is swallowed so that the status code still decides the exception, and the using
            // disposes the response.
            try
            {
                using (resp)
                using (var stream = resp.GetResponseStream())
                    error = (API.Json.Error)ErrorSerializer.ReadObject(stream);
            }
            catch (Exception)
            {
            }
            // Box's own message is preferred; without one, the WebException's message is used.
            string message = error != null && error.message != null ? error.message : webException.Message;
            switch ((int)code)
            {
                case 401:
                    tcs.TrySetException(new CloudUnauthorizedAccessException(message, webException));
                    return;
                case 403:
                    // A 403 is split by Box's error code: storage_limit_exceeded becomes
                    // CloudNoEnoughSpaceException, and any other code means access denied.
                    if (error != null && error.code == "storage_limit_exceeded")
                        tcs.TrySetException(new CloudNoEnoughSpaceException(message, webException));
                    else
                        tcs.TrySetException(new CloudAccessDeniedException(message, webException));
                    return;
                case 404:
                    tcs.TrySetException(new CloudFileNotFoundException(message, null, webException));
                    return;
                case 409:
                    tcs.TrySetException(new CloudDuplicateFileNameException(message, webException));
                    return;
                case 412:
                    tcs.TrySetException(new CloudPreconditionFailedException("Precondition failed (412)", webException));
                    return;
                case 413:
                    tcs.TrySetException(new CloudRequestEntityTooLargeException(webException));
                    return;
                case 429:
                    int delay;
                    // As with thumbnails, a missing or non-numeric Retry-After gives 1.
                    tcs.TrySetException(new CloudRateLimitException(message, int.TryParse(resp.Headers["Retry-After"], out delay) ? delay : 1, webException));
                    return;
                case 500:
                    tcs.TrySetException(new CloudInternalServerErrorException(webException));
                    return;
                case 503:
                    tcs.TrySetException(new CloudServiceUnavailableException(webException));
                    return;
            }
            // Any other status, such as 400 or 502, becomes CloudUnknownException, which carries
            // Box's error code when one was read.
            tcs.TrySetException(new CloudUnknownException(message, error != null ? error.code : null, webException));
        }

        /// <summary>
        /// The multipart/form-data body of an upload: the "attributes" JSON part, then the "file"
        /// part whose content goes between Head and Tail.
        /// </summary>
        class MultipartForm
        {
            /// <summary>
            /// Each form gets a new random boundary, so a form's ContentType only fits its own Head
            /// and Tail.
            /// </summary>
            readonly string _boundary = "----BoxUpload" + Guid.NewGuid().ToString("N");
            public readonly byte[] Head;
            public readonly byte[] Tail;

            public MultipartForm(string attributes, string fileName)
            {
                // Head holds the whole attributes part plus the headers of the file part. The file
                // name is escaped before it goes inside the quoted filename, and the part's
                // Content-Type comes from CloudMimeTypeMapping for that name.
                Head = Encoding.UTF8.GetBytes("--" + _boundary + "\r\nContent-Disposition: form-data; name=\"attributes\"\r\n\r\n" + attributes + "\r\n" +
                    "--" + _boundary + "\r\nContent-Disposition: form-data; name=\"file\"; filename=\"" + EscapeJson(fileName) + "\"\r\nContent-Type: " + CloudMimeTypeMapping.GetMimeType(fileName) + "\r\n\r\n");
                // Tail ends the file content with CRLF, followed by the closing boundary with its
                // trailing dashes.
                Tail = Encoding.UTF8.GetBytes("\r\n--" + _boundary + "--\r\n");
            }

            public string ContentType
            {
                get { return "multipart/form-data; boundary=" + _boundary; }
            }

            /// <summary>
            /// The whole body as one stream that reads the content from stream.
            /// </summary>
            public Stream Wrap(Stream stream)
            {
                // Each call wraps Head and Tail in new MemoryStreams, so the byte arrays
                // themselves are only read, never used up.
                return new ConcatStream(new MemoryStream(Head), stream, new MemoryStream(Tail));
            }
        }

        /// <summary>
        /// Reads its streams one after another.
        /// </summary>
        class ConcatStream : Stream
        {
            /// <summary>
            /// _current only moves forward, so a stream that has returned 0 is never read again.
            /// </summary>
            readonly Stream[] _streams;
            int _current;

            public ConcatStream(params Stream[] streams)
            {
                _streams = streams;
            }

            public override int Read(byte[] buffer, int offset, int count)
            {
                while (_current < _streams.Length)
                {
                    // One call reads from one stream only, so a read can return fewer than count
                    // bytes even when later streams have data. Callers must keep reading until 0,
                    // as the Stream contract expects.
                    int read = _streams[_current].Read(buffer, offset, count);
                    if (read > 0)
                        return read;
                    _current++;
                }
                return 0;
            }

            public override bool CanRead { get { return true; } }
            public override bool CanSeek { get { return false; } }
            public override bool CanWrite { get { return false; } }
            /// <summary>
            /// Length and seeking are unsupported, so the joined body can only be read forward.
            /// </summary>
            public override long Length { get { throw new NotSupportedException(); } }
            public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
            public override void Flush() { }
            public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
            public override void SetLength(long value) { throw new NotSupportedException(); }
            public override void Write(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }
        }
    }
}
