/*
 * Wraps the Google Drive v3 REST endpoints as static, task-returning operations over an
 * OAuth2Service. Most operations hand OAuth2Service.HttpExecute a URL and a callback, or use its
 * external uploader or downloader. The callback sets the method, content type and optional
 * resource-key header, writes any body, then reads the response into a File, FileList, About,
 * User, Bitmap, stream or string. Failures in the body-write and response-read steps go through
 * HandleException, which turns HTTP status codes, network statuses and Drive error reasons into
 * Cloud* exceptions. The serializers and endpoint strings are static and shared by every call.
 */
using System;
using System.IO;
using System.Net;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Drawing;
using CloudStorageService.OAuth2;
using CloudStoragePicker;
using System.Collections.Generic;
using System.Linq;

namespace CloudStorageService.GoogleDrive {
    internal static class GoogleDriveAPI {
        public const string FileScope = "https://www.googleapis.com/auth/drive.file";
        public const string AllScope = "https://www.googleapis.com/auth/drive";
        public const string AppsScope = "https://www.googleapis.com/auth/drive.apps";
        public const string ReadOnlyScope = "https://www.googleapis.com/auth/drive.readonly";
        public const string ReadOnlyMetadataScope = "https://www.googleapis.com/auth/drive.readonly.metadata";
        /// <summary>
        /// Resolved once, when the type is initialized, through ServiceEndpoint.Map from a key and
        /// a default address; later changes to that source are not seen. The other three Map-based
        /// endpoints below use the same key with different defaults.
        /// </summary>
        public static readonly string URL = ServiceEndpoint.Map("GOOGLEDRIVE_BASE_URL", "https://www.googleapis.com/drive/v3/files");
        public static readonly string UploadURL = ServiceEndpoint.Map("GOOGLEDRIVE_BASE_URL", "https://www.googleapis.com/upload/drive/v3/files");
        public const string SharedReadURL = "https://drive.google.com/open?id=";
        public static readonly string AboutURL = ServiceEndpoint.Map("GOOGLEDRIVE_BASE_URL", "https://www.googleapis.com/drive/v3/about");
        public static readonly string UserInfoURL = ServiceEndpoint.Map("GOOGLEDRIVE_BASE_URL", "https://www.googleapis.com/oauth2/v3/userinfo");
        /// <summary>
        /// Query fragment appended after "?" or "&amp;" so that single-file calls return full
        /// metadata rather than the service's small default field set. Listing uses its own
        /// narrower field list in FormatListQuery.
        /// </summary>
        public const string AllFileProperty = "fields=appProperties,capabilities,contentHints,createdTime,description,explicitlyTrashed,fileExtension,folderColorRgb,fullFileExtension,headRevisionId,iconLink,id,imageMediaMetadata,isAppAuthorized,kind,lastModifyingUser,md5Checksum,mimeType,modifiedByMeTime,modifiedTime,sharedWithMeTime,name,originalFilename,ownedByMe,owners,parents,permissions,properties,quotaBytesUsed,shared,sharedWithMeTime,sharingUser,size,spaces,starred,thumbnailLink,trashed,version,videoMediaMetadata,viewedByMe,viewedByMeTime,copyRequiresWriterPermission,webContentLink,webViewLink,writersCanShare,resourceKey";
        public static readonly string SHARED2MEFOLDERNAME = CloudStoragePicker.Properties.Resources.CLOUDFOLDER_SHARED;
        /// <summary>
        /// One serializer per response type, built once and reused by every request that parses
        /// that type.
        /// </summary>
        private static readonly DataContractJsonSerializer FileSerializer = new DataContractJsonSerializer(typeof(File));
        private static readonly DataContractJsonSerializer FileListSerializer = new DataContractJsonSerializer(typeof(FileList));
        private static readonly DataContractJsonSerializer AboutSerializer = new DataContractJsonSerializer(typeof(About));
        private static readonly DataContractJsonSerializer UserSerializer = new DataContractJsonSerializer(typeof(User));
        private static readonly DataContractJsonSerializer ErrorSerializer = new DataContractJsonSerializer(typeof(Error));
        public const string FolderContentType = "application/vnd.google-apps.folder";

        /// <summary>
        /// Asks for the item addressed as "root" through Get and completes with the id the service
        /// reports for it. A failure in Get is passed on through ContinueWithTCS rather than
        /// through HandleException here.
        /// </summary>
        public static Task<string> GetRootFolderId(OAuth2Service oauth) {
            return Task<string>.Factory.StartNewTCS((tcs) => {
                Get("root", null, oauth).ContinueWithTCS(tcs, (file) => {
                    tcs.SetResult(file.id);
                });
            });
        }

        /// <summary>
        /// A resource key, when given, goes in the X-Goog-Drive-Resource-Keys header. The value is
        /// sent exactly as the caller supplies it, so any required id prefix is the caller's job. A
        /// null or empty key sends no header.
        /// </summary>
        public static Task<File> Get(string fileId, string resourceKey, OAuth2Service oauth, CancellationToken cancellationToken = default(CancellationToken)) {
            return oauth.HttpExecute<File>(URL + "/" + fileId + "?" + AllFileProperty, (tcs, req) => {
                if (!string.IsNullOrEmpty(resourceKey)) {
                    req.Headers.Add("X-Goog-Drive-Resource-Keys", resourceKey);
                }
                req.GetJsonResponse<File>(FileSerializer, cancellationToken)
                    .CompleteWithExceptionHandlerTCS(tcs, HandleException);
            });
        }

        /// <summary>
        /// The metadata JSON is built before the request, so a null name fails at once in
        /// CreateMetadataBody instead of inside the task. Only metadata is sent, so the item is
        /// created with no content; Upload or the resumable path fill it in afterwards.
        /// </summary>
        public static Task<File> Create(string name, string parentFolderId, string contentType, OAuth2Service oauth, CancellationToken cancellationToken) {
            string metadata = CreateMetadataBody(name, parentFolderId, contentType);
            return oauth.HttpExecute<File>(URL + "?" + AllFileProperty, (tcs, req) => {
                req.Method = "POST";
                req.ContentType = "application/json";
                // The body must be fully written before the response is requested; the
                // continuation runs only when the write succeeds, and a failed write goes to
                // HandleException.
                req.SetStringBody(metadata, cancellationToken)
                    .ContinueWithExceptionHandlerTCS(tcs, () => {
                        req.GetJsonResponse<File>(FileSerializer, cancellationToken)
                            .CompleteWithExceptionHandlerTCS(tcs, HandleException);
                    }, HandleException);
            });
        }
        /// <summary>
        /// Fetches one page of at most 1000 entries. Callers page by passing back the nextPageToken
        /// from the previous FileList until the service stops returning one.
        /// </summary>
        public static Task<FileList> List(string nextPageToken, string currentFolderId, string fileName, KnownFolderKey key, OAuth2Service oauth, CancellationToken cancellationToken = default(CancellationToken)) {
            string queryString = FormatListQuery(nextPageToken, currentFolderId, fileName, key);
            return oauth.HttpExecute<FileList>(URL + queryString, (tcs, req) => {
                req.GetJsonResponse<FileList>(FileListSerializer, cancellationToken)
                    .CompleteWithExceptionHandlerTCS(tcs, HandleException);
            });
        }
        public static Task<FileList> Search(string nextPageToken,
                                            string currentFolderId,
                                            string searchName,
                                            SearchOptions searchOptions,
                                            KnownFolderKey key,
                                            OAuth2Service oauth, CancellationToken
                                                  cancellationToken = default(CancellationToken)) {
            // Only IsSearchContent is read from the options; it chooses a full-text match over a
            // name-substring match in FormatSearchQuery.
            string queryString = FormatSearchQuery(nextPageToken, currentFolderId, searchName, searchOptions.IsSearchContent, key);
            return oauth.HttpExecute<FileList>(URL + queryString, (tcs, req) => {
                req.GetJsonResponse<FileList>(FileListSerializer, cancellationToken)
                    .CompleteWithExceptionHandlerTCS(tcs, HandleException);
            });
        }
        /// <summary>
        /// rangeOffset and rangeSize are handed to GetStreamResponse, and streamAction is called
        /// with a length and the response stream. The URL is taken as given, for example from
        /// CreateDownloadURL.
        /// </summary>
        public static Task Download(string url, string resourceKey, long rangeOffset, long rangeSize, Func<long, Stream, Task> streamAction, OAuth2Service oauth, CancellationToken cancellationToken) {
            return oauth.HttpExecute<VoidTaskResult>(url, (tcs, req) => {
                if (!string.IsNullOrEmpty(resourceKey)) {
                    req.Headers.Add("X-Goog-Drive-Resource-Keys", resourceKey);
                }
                req.GetStreamResponse(rangeOffset, rangeSize, streamAction, cancellationToken)
                   .CompleteWithExceptionHandlerTCS(tcs, HandleException);
            });
        }
        /// <summary>
        /// Uses the service's external downloader rather than HttpExecute. Its result goes through
        /// CompleteWithTCS, without HandleException, so errors reach the caller unmapped.
        /// </summary>
        public static Task DownloadExternal(string url, Stream stream, CancellationToken cancellationToken, Action<long> progress, OAuth2Service oauth) {
            return oauth.ExternalDownloaderExecute<VoidTaskResult>(url, (tcs, downloader) => {
                downloader.DownloadToStreamAsync(stream, cancellationToken, progress)
                          .CompleteWithTCS(tcs);
            });
        }
        /// <summary>
        /// Replaces the content of an existing file in one request. uploadType=media sends the raw
        /// bytes with no metadata part, and ExecuteUpload issues it as a PUT.
        /// </summary>
        public static Task<File> Upload(string fileId, string contentType, long length, Func<long, Stream, Task> streamAction, OAuth2Service oauth, CancellationToken cancellationToken) {
            return ExecuteUpload(new Uri(UploadURL + "/" + fileId + "?uploadType=media&" + AllFileProperty), contentType, length, streamAction, oauth, cancellationToken);
        }
        /// <summary>
        /// uri is the session address returned by PrepareResumableUpload. The content is PUT to it
        /// through the same path as Upload.
        /// </summary>
        public static Task<File> ResumableUpload(Uri uri, string contentType, long length, Func<long, Stream, Task> streamAction, OAuth2Service oauth, CancellationToken cancellationToken) {
            return ExecuteUpload(uri, contentType, length, streamAction, oauth, cancellationToken);
        }

        /// <summary>
        /// Opens a resumable upload session and completes with the session URI from the Location
        /// header. With updateFileId null the format call yields ".../files/?uploadType=resumable"
        /// and the request is a POST that carries the name, parent and type metadata. With an id it
        /// becomes ".../files/{id}?uploadType=resumable" and a PATCH with an empty body, so the
        /// existing file keeps its metadata.
        /// </summary>
        public static Task<Uri> PrepareResumableUpload(string name, string parentFolderId, string contentType, long length, OAuth2Service oauth, CancellationToken cancellationToken, string updateFileId = null) {
            var metadata = CreateMetadataBody(name, parentFolderId, contentType);
            var uri = string.Format("{0}/{1}?uploadType=resumable", UploadURL, updateFileId);

            return oauth.HttpExecute<Uri>(uri, (tcs, req) => {
                req.ContentType = "application/json";
                // The two X-Upload-* headers announce the type and total byte count of the content
                // that will be sent later to the session URI; length is written in decimal.
                req.Headers.Add("X-Upload-Content-Type", contentType);
                req.Headers.Add("X-Upload-Content-Length", length.ToString());
                req.Method = (updateFileId == null) ? "POST" : "PATCH";
                req.SetStringBody(req.Method != "PATCH" ? metadata : string.Empty, cancellationToken)
                    .ContinueWithExceptionHandlerTCS(tcs, () => {
                        // The response body is not read. Only the Location header matters, and its
                        // value is parsed as an absolute Uri, so a missing or relative value makes
                        // new Uri throw inside the continuation.
                        req.GetStringResponseHeader("Location", cancellationToken)
                           .ContinueWithExceptionHandlerTCS(tcs, (location) => {
                               tcs.SetResult(new Uri(location));
                           }, HandleException);
                    }, HandleException);
            });
        }
        /// <summary>
        /// Same target as Upload, but sent as a PATCH through the external uploader, which reports
        /// bytes sent through progress. The updated File metadata is parsed from the reply.
        /// </summary>
        public static Task<File> UploadExternal(string fileId, string contentType, Stream stream, CancellationToken cancellationToken, Action<long> progress, OAuth2Service oauth) {
            return oauth.ExternalUploaderExecute<File>(UploadURL + "/" + fileId + "?uploadType=media&" + AllFileProperty, (tcs, uploader) => {
                uploader.SetHeader("Content-Type", contentType);
                uploader.Method = "PATCH";
                uploader.SetStreamBody(stream, cancellationToken, progress)
                        .ContinueWithExceptionHandlerTCS(tcs, () => {
                            uploader.GetJsonResponse<File>(FileSerializer, cancellationToken)
                                    .CompleteWithExceptionHandlerTCS(tcs, HandleException);
                        }, HandleException);
            });
        }
        /// <summary>
        /// Removes the item outright rather than trashing it. GetVoidResponse discards any body, so
        /// success carries no data.
        /// </summary>
        public static Task Delete(string fileId, string resourceKey, OAuth2Service oauth, CancellationToken cancellationToken = default(CancellationToken)) {
            return oauth.HttpExecute<VoidTaskResult>(URL + "/" + fileId, (tcs, req) => {
                req.Method = "DELETE";
                if (!string.IsNullOrEmpty(resourceKey)) {
                    req.Headers.Add("X-Goog-Drive-Resource-Keys", resourceKey);
                }
                req.GetVoidResponse(cancellationToken)
                   .CompleteWithExceptionHandlerTCS(tcs, HandleException);
            });
        }
        /// <summary>
        /// Sets trashed to true with a PATCH. The returned File is parsed but the public Task
        /// exposes no result. Restore below is the same request with false and without a
        /// cancellation token.
        /// </summary>
        public static Task MoveToTrash(string fileId, string resourceKey, OAuth2Service oauth, CancellationToken cancellationToken = default(CancellationToken)) {
            return oauth.HttpExecute<File>(URL + "/" + fileId, (tcs, req) => {
                req.Method = "PATCH";
                req.ContentType = "application/json";
                if (!string.IsNullOrEmpty(resourceKey)) {
                    req.Headers.Add("X-Goog-Drive-Resource-Keys", resourceKey);
                }
                req.SetStringBody("{'trashed':true}", cancellationToken)
                    .ContinueWithExceptionHandlerTCS(tcs, () => {
                        req.GetJsonResponse<File>(FileSerializer, cancellationToken)
                           .CompleteWithExceptionHandlerTCS(tcs, HandleException);
                    }, HandleException);
            });
        }

        public static Task Restore(string fileId, string resourceKey, OAuth2Service oauth) {
            return oauth.HttpExecute<File>(URL + "/" + fileId, (tcs, req) => {
                req.Method = "PATCH";
                req.ContentType = "application/json";
                if (!string.IsNullOrEmpty(resourceKey)) {
                    req.Headers.Add("X-Goog-Drive-Resource-Keys", resourceKey);
                }
                req.SetStringBody("{'trashed':false}")
                    .ContinueWithExceptionHandlerTCS(tcs, () => {
                        req.GetJsonResponse<File>(FileSerializer)
                           .CompleteWithExceptionHandlerTCS(tcs, HandleException);
                    }, HandleException);
            });
        }

        /// <summary>
        /// The new name is escaped for backslash, single quote and double quote before it is placed
        /// between double quotes. For example, a"b becomes {"name":"a\"b"}. The builder is filled
        /// before the request starts, so a null newTitle throws synchronously.
        /// </summary>
        public static Task<File> Rename(string fileId, string resourceKey, string newTitle, OAuth2Service oauth) {
            StringBuilder json = new StringBuilder("{\"name\":\"")
                                             .Append(newTitle.Replace("\\", "\\\\")
                                                             .Replace("'", "\\'")
                                                             .Replace("\"", "\\\""))
                                             .Append('"')
                                             .Append('}');
            return oauth.HttpExecute<File>(URL + "/" + fileId + "?" + AllFileProperty, (tcs, req) => {
                req.Method = "PATCH";
                req.ContentType = "application/json";
                if (!string.IsNullOrEmpty(resourceKey)) {
                    req.Headers.Add("X-Goog-Drive-Resource-Keys", resourceKey);
                }
                req.SetStringBody(json.ToString())
                    .ContinueWithExceptionHandlerTCS(tcs, () => {
                        req.GetJsonResponse<File>(FileSerializer)
                           .CompleteWithExceptionHandlerTCS(tcs, HandleException);
                    }, HandleException);
            });
        }
        /// <summary>
        /// Reparents in one PATCH: addParents names the destination and removeParents names only
        /// file.parents[0], so any further parents stay. The body holds a name only when newName is
        /// non-empty; otherwise it is empty.
        /// </summary>
        public static Task<File> Move(File file, string newName, string destinationFolderId, OAuth2Service oauth) {
            return oauth.HttpExecute<File>(URL + "/" + file.id + "?addParents=" + destinationFolderId + "&removeParents=" + file.parents[0] + "&" + AllFileProperty, (tcs, req) => {
                req.Method = "PATCH";
                req.ContentType = "application/json";
                string json = string.Empty;
                if (!string.IsNullOrEmpty(newName)) {
                    json = "{\"name\": \"" + EscapeJsonString(newName) + "\"}";
                }
                // Unlike the other methods, the header value is built here from the file's id and
                // key joined by a slash, rather than taken from the caller.
                if (!string.IsNullOrEmpty(file.resourceKey)) {
                    req.Headers.Add("X-Goog-Drive-Resource-Keys", file.id + "/" + file.resourceKey);
                }
                req.SetStringBody(json)
                   .ContinueWithExceptionHandlerTCS(tcs, () => {
                       req.GetJsonResponse<File>(FileSerializer)
                          .CompleteWithExceptionHandlerTCS(tcs, HandleException);
                   }, HandleException);
            });
        }
        /// <summary>
        /// The copy goes into destinationFolderId, and the new name is sent only when newName is
        /// given; otherwise the service names the copy. destinationFolderId is inserted without
        /// escaping, so it must already be a plain id.
        /// </summary>
        public static Task<File> Copy(string fileId, string resourceKey, string newName, string destinationFolderId, OAuth2Service oauth) {
            return oauth.HttpExecute<File>(URL + "/" + fileId + "/copy", (tcs, req) => {
                req.Method = "POST";
                req.ContentType = "application/json";
                string json;
                if (string.IsNullOrEmpty(newName)) {
                    json = "{\"parents\":[\"" + destinationFolderId + "\"]}";
                }
                else {
                    json = "{\"name\": \"" + EscapeJsonString(newName) + "\",\"parents\":[\"" + destinationFolderId + "\"]}";
                }
                if (!string.IsNullOrEmpty(resourceKey)) {
                    req.Headers.Add("X-Goog-Drive-Resource-Keys", resourceKey);
                }
                req.SetStringBody(json)
                    .ContinueWithExceptionHandlerTCS(tcs, () => {
                        req.GetJsonResponse<File>(FileSerializer)
                           .CompleteWithExceptionHandlerTCS(tcs, HandleException);
                    }, HandleException);
            });
        }
        /// <summary>
        /// Fetches the thumbnail address with the same OAuth handling as API calls and decodes the
        /// reply into a Bitmap.
        /// </summary>
        public static Task<Bitmap> Thumbnail(Uri thumbnailUri, OAuth2Service oauth, CancellationToken cancellationToken = default(CancellationToken)) {
            return oauth.HttpExecute<Bitmap>(thumbnailUri.AbsoluteUri, (tcs, req) => {
                req.GetBitmapResponse(cancellationToken)
                    .CompleteWithExceptionHandlerTCS(tcs, HandleException);
            });
        }
        /// <summary>
        /// Completes with a browser link for the file. For items shared with the user, no
        /// permission is created; the file's webViewLink is used, or, when that is empty, the
        /// open?id= form with a resourcekey parameter when a key is supplied. For other items it
        /// first grants anyone-with-link read access through ShareWithReadLink and then applies the
        /// same choice to the refreshed file.
        /// </summary>
        public static Task<Uri> ShareReadLink(File file, string resourceKey, OAuth2Service oauth, bool isSharedWithMe) {
            return Task<Uri>.Factory.StartNewTCS((tcs) => {
                if (isSharedWithMe) {
                    if (string.IsNullOrEmpty(file.webViewLink)) {
                        tcs.SetResult(new Uri(SharedReadURL + file.id + (resourceKey != null ? "&resourcekey=" + resourceKey : "")));
                    }
                    else {
                        tcs.TrySetResult(new Uri(file.webViewLink));
                    }
                }
                else {
                    ShareWithReadLink(file.id, resourceKey, oauth)
                        .ContinueWithTCS(tcs, (sharedFile) => {
                            if (string.IsNullOrEmpty(sharedFile.webViewLink)) {
                                tcs.SetResult(new Uri(SharedReadURL + sharedFile.id + (resourceKey != null ? "&resourcekey=" + resourceKey : "")));
                            }
                            else {
                                tcs.TrySetResult(new Uri(sharedFile.webViewLink));
                            }
                        });
                }
            });
        }
        /// <summary>
        /// Creates a permission with role reader, type anyone and allowFileDiscovery false. The
        /// permission response is parsed and then ignored; once it succeeds, the file is fetched
        /// again through Get, so the result holds the full File metadata, including webViewLink,
        /// after sharing.
        /// </summary>
        private static Task<File> ShareWithReadLink(string fileId, string resourceKey, OAuth2Service oauth) {
            return oauth.HttpExecute<File>(URL + "/" + fileId + "/permissions", (tcs, req) => {
                req.Method = "POST";
                req.ContentType = "application/json";

                // allowFileDiscovery is sent as the string "false" inside the JSON rather than as
                // a boolean literal.
                var notifyRequestStr = "{\"role\":\"reader\",\"type\":\"anyone\",\"allowFileDiscovery\":\"false\"}";
                if (!string.IsNullOrEmpty(resourceKey)) {
                    req.Headers.Add("X-Goog-Drive-Resource-Keys", resourceKey);
                }
                req.SetStringBody(notifyRequestStr)
                        .ContinueWithExceptionHandlerTCS(tcs, (() => {
                            req.GetJsonResponse<File>(FileSerializer)
                               .ContinueWithExceptionHandlerTCS(tcs, () => {
                                   Get(fileId, resourceKey, oauth)
                                       .CompleteWithExceptionHandlerTCS(tcs, HandleException);
                               }, HandleException);
                        }), HandleException);
            });
        }
        /// <summary>
        /// The explicit field list is needed because the v3 about endpoint returns nothing useful
        /// without a fields parameter. storageQuota and user are among the fields requested.
        /// </summary>
        public static Task<About> GetAbout(OAuth2Service oauth) {
            return oauth.HttpExecute<About>(AboutURL + "?fields=appInstalled,exportFormats,folderColorPalette,importFormats,kind,maxImportSizes,maxUploadSize,storageQuota,user", (tcs, req) => {
                req.GetJsonResponse<About>(AboutSerializer)
                   .CompleteWithExceptionHandlerTCS(tcs, HandleException);
            });
        }
        public static Task<User> GetUser(OAuth2Service oauth) {
            return oauth.HttpExecute<User>(UserInfoURL, (tcs, req) => {
                req.GetJsonResponse<User>(UserSerializer)
                   .CompleteWithExceptionHandlerTCS(tcs, HandleException);
            });
        }
        /// <summary>
        /// Fetches the signed-in user's email only when parentId is null. Any non-null parent
        /// completes at once with null and makes no request.
        /// </summary>
        public static Task<string> GetUserEmail(string parentId, OAuth2Service oauth) {
            return Task<string>.Factory.StartNewTCS((tcs) => {
                if (parentId == null) {
                    GetUser(oauth).ContinueWithTCS(tcs, (userInfo) => {
                        tcs.SetResult(userInfo.email);
                    });
                }
                else {
                    tcs.SetResult(null);
                }
            });
        }
        /// <summary>
        /// Permanently deletes every trashed item of the user with a single DELETE on the
        /// files/trash collection; the reply has no body.
        /// </summary>
        public static Task EmptyTrash(OAuth2Service oauth) {
            return oauth.HttpExecute<VoidTaskResult>(URL + "/trash", (tcs, req) => {
                req.Method = "DELETE";
                req.GetVoidResponse()
                   .CompleteWithExceptionHandlerTCS(tcs, HandleException);
            });
        }
        /// <summary>
        /// Builds the query string for List. The page token is appended only when present, because
        /// Append(null) adds nothing. The q clause is chosen by key, and the folder and name
        /// filters are then joined with " and ". Example: REGULAR, folder "abc", no name gives
        /// ?pageSize=1000&amp;q=trashed=false and 'abc' in parents&amp;fields=... . For SHARED the
        /// folder id is dropped, so shared items are listed without a parent filter.
        /// </summary>
        private static string FormatListQuery(string nextPageToken, string currentFolderId, string fileName, KnownFolderKey key) {
            StringBuilder sb = new StringBuilder();
            sb.Append("?pageSize=1000");
            sb.Append(nextPageToken != null ? "&pageToken=" + nextPageToken : null);

            if (key == KnownFolderKey.REGULAR || key == KnownFolderKey.None) {
                sb.AppendFormat("&q=trashed=false");
            }
            else if (key == KnownFolderKey.SHARED) {
                sb.AppendFormat("&q=sharedWithMe");
            }
            else if (key == KnownFolderKey.TRASH) {
                sb.AppendFormat("&q=trashed");
            }

            if (currentFolderId != null && key != KnownFolderKey.SHARED) {
                sb.AppendFormat(" and '{0}' in parents", currentFolderId);
            }
            // fileName is first escaped for the Drive query language, with backslash doubled and
            // quotes prefixed by a backslash. It is then percent-encoded so that reserved
            // characters such as & cannot break the URL. The match is exact equality on name.
            if (fileName != null) {
                fileName = fileName.Replace("\\", "\\\\").Replace("'", "\\'").Replace("\"", "\\\"");
                sb.AppendFormat(" and name='{0}'", Uri.EscapeDataString(fileName));
            }
            // Limits each listed entry to the fields the picker reads, including the nested
            // capabilities and image metadata, to keep large pages small.
            sb.Append("&fields=kind,nextPageToken,files(id,name,mimeType,trashed,shared,parents,thumbnailLink,createdTime,modifiedTime,sharedWithMeTime,ownedByMe,copyRequiresWriterPermission,size,capabilities(canEdit,canComment,canShare,canCopy,canReadRevisions),imageMediaMetadata(width,height,time),resourceKey,webViewLink)");
            return sb.ToString();
        }

        /// <summary>
        /// Same structure as FormatListQuery, but name matching uses contains, and searchContent
        /// switches to a fullText contains match over file contents. The fields parameter requests
        /// whole file objects rather than a chosen subset.
        /// </summary>
        private static string FormatSearchQuery(string nextPageToken,
                                               string currentFolderId,
                                               string searchName,
                                               bool searchContent,
                                               KnownFolderKey key) {
            StringBuilder sb = new StringBuilder();
            sb.Append("?pageSize=1000");
            sb.Append(nextPageToken != null ? "&pageToken=" + nextPageToken : null);
            if (key == KnownFolderKey.None) {
                sb.AppendFormat("&q=trashed=false");
            }
            else if (key == KnownFolderKey.REGULAR) {
                sb.AppendFormat("&q=trashed=false");
            }
            else if (key == KnownFolderKey.SHARED) {
                sb.AppendFormat("&q=sharedWithMe");
            }
            else if (key == KnownFolderKey.TRASH) {
                sb.AppendFormat("&q=trashed");
            }
            if (currentFolderId != null && key != KnownFolderKey.SHARED) {
                sb.AppendFormat(" and '{0}' in parents", currentFolderId);
            }
            if (searchName != null) {
                searchName = searchName.Replace("\\", "\\\\").Replace("'", "\\'").Replace("\"", "\\\"");
                if (searchContent) {
                    sb.AppendFormat(" and fullText contains '{0}'", Uri.EscapeDataString(searchName));
                }
                else {
                    sb.AppendFormat(" and name contains '{0}'", Uri.EscapeDataString(searchName));
                }
            }
            sb.Append("&fields=files,kind,nextPageToken");
            return sb.ToString();
        }
        //{'address': '0x17f33de0bf0', 'code': 'rateLimitExceeded', 'domain': 'usageLimits', 'location': 'runaway', 'locationType': 'other', 'message': 'Rate Limit Exceeded', 'reason': 'rateLimitExceeded'}
        static void HandleException<T>(TaskCompletionSource<T> tcs, AggregateException exception) {
            // Only a WebException that carries an HttpWebResponse has a status code to classify. A
            // WebException without a response is classified by its WebExceptionStatus, and any
            // other failure goes to HandleOtherException.
            var webException = exception.InnerException as WebException;
            if (webException != null) {
                HttpWebResponse resp = webException.Response as HttpWebResponse;
                if (resp != null) {
                    var code = resp.StatusCode;
                    // A 403 alone cannot tell a rate limit from other refusals, so the JSON error
                    // body is read asynchronously. The response is disposed inside the
                    // continuation, after the read, not before it.
                    if (code == HttpStatusCode.Forbidden) {
                        resp.GetJsonResponse<Error>(ErrorSerializer)
                            .IgnoreExceptions()
                            .ContinueWith((task) => {
                                resp.Dispose();
                                // Each step is null-checked. A failed or empty body read leaves
                                // reason null and falls through to plain status mapping, so a 403
                                // with an unreadable body still becomes a normal exception.
                                var err = (task.Status == TaskStatus.RanToCompletion && task.Result != null) ? task.Result.error : null;
                                var first = (err != null && err.errors != null) ? err.errors.FirstOrDefault() : null;
                                string reason = first != null ? first.reason : null;
                                // The order of the two checks matters: any reason containing
                                // rateLimitExceeded also contains "Exceeded", so testing the broad
                                // match first would report a rate limit as lack of space. A reason
                                // ending in Exceeded that is not a rate limit reaches the second
                                // branch. err is non-null whenever reason is non-null, so
                                // err.message is safe to read.
                                if (reason != null && reason.IndexOf("rateLimitExceeded", StringComparison.OrdinalIgnoreCase) >= 0) {
                                    tcs.TrySetException(new CloudRateLimitException(err.message, 1, webException));
                                }
                                else if (reason != null && reason.IndexOf("Exceeded", StringComparison.OrdinalIgnoreCase) >= 0) {
                                    tcs.TrySetException(new CloudNoEnoughSpaceException(err.message));
                                }
                                else {
                                    tcs.TrySetException(HandleExceptionResponseStatus(code, webException));
                                }
                            }, CancellationToken.None, TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.Default);
                        // Returns without completing the task source; the continuation above
                        // completes it later.
                        return;
                    }
                    else {
                        // For non-403 responses the body is not needed, so the response is
                        // released before the exception is mapped.
                        resp.Dispose();
                        tcs.TrySetException(HandleExceptionResponseStatus(code, webException));
                    }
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
        /// Maps known HTTP statuses to Cloud* exceptions and keeps the WebException as the inner
        /// cause. BadGateway is treated as a lost connection. Any status not listed, including 403
        /// with no recognized reason, is returned as the original WebException.
        /// </summary>
        static Exception HandleExceptionResponseStatus(HttpStatusCode code, WebException webException) {
            switch (code) {
                case HttpStatusCode.NotModified:
                    return new CloudNotModifiedException(null, webException);
                case HttpStatusCode.NotFound:
                    return new CloudFileNotFoundException(null, webException);
                case HttpStatusCode.InternalServerError:
                    return new CloudInternalServerErrorException(webException);
                case HttpStatusCode.ServiceUnavailable:
                    return new CloudServiceUnavailableException(webException);
                case HttpStatusCode.Unauthorized:
                    return new CloudUnauthorizedAccessException(null, webException);
                case HttpStatusCode.BadGateway:
                    return new CloudNoNetworkConnnectionException(webException);
                case HttpStatusCode.RequestEntityTooLarge:
                    return new CloudRequestEntityTooLargeException(webException);
            }
            return webException;
        }
        /// <summary>
        /// Handles failures that never produced an HTTP response: DNS failure means no network,
        /// then connect failure, then timeout; anything else passes through unchanged.
        /// </summary>
        static Exception HandleWebExceptionStatus(WebExceptionStatus status, WebException webException) {
            if (status == WebExceptionStatus.NameResolutionFailure) {
                return new CloudNoNetworkConnnectionException(webException);
            }
            else if (status == WebExceptionStatus.ConnectFailure) {
                return new CloudConnectFailureException(webException);
            }
            else if (status == WebExceptionStatus.Timeout) {
                return new CloudTimeOutException(webException);
            }
            return webException;
        }
        /// <summary>
        /// IOException is converted by ExceptionHandleHelper; every other exception type is
        /// returned unchanged.
        /// </summary>
        static Exception HandleOtherException(Exception exception) {
            var ioException = exception as IOException;
            if (ioException != null) {
                return ExceptionHandleHelper.HandleIOException(ioException);
            }
            return exception;
        }
        /// <summary>
        /// Escapes only backslash and double quote, enough to keep the value inside a JSON string
        /// in Move and Copy. Control characters such as newlines are left as they are.
        /// </summary>
        static string EscapeJsonString(string value) {
            return value.Replace("\\", "\\\\").Replace("\"", "\\\"");
        }
        /// <summary>
        /// Builds the create or resumable-upload metadata object and includes parents and mimeType
        /// only when they are non-null. Example: name a"b, parent p, type null gives
        /// {"name":"a\"b","parents":["p"]}. Passing FolderContentType as contentType makes Create
        /// produce a folder.
        /// </summary>
        static string CreateMetadataBody(string name, string parentFolderId, string contentType) {
            StringBuilder body = new StringBuilder("{\"name\":\"")
                                        .Append(name.Replace("\\", "\\\\")
                                                    .Replace("'", "\\'")
                                                    .Replace("\"", "\\\""))
                                        .Append('"');
            if (parentFolderId != null) {
                body.Append(",\"parents\":[\"")
                    .Append(parentFolderId)
                    .Append("\"]");
            }
            if (contentType != null) {
                body.Append(",\"mimeType\":\"")
                    .Append(contentType)
                    .Append('"');
            }
            body.Append('}');
            return body.ToString();
        }
        /// <summary>
        /// Shared by Upload and ResumableUpload. The request is always a PUT with the caller's
        /// content type. SetStreamBody receives the declared length and lets streamAction write the
        /// bytes. The File metadata in the reply is the result.
        /// </summary>
        static Task<File> ExecuteUpload(Uri uri, string contentType, long length, Func<long, Stream, Task> streamAction, OAuth2Service oauth, CancellationToken cancellationToken) {
            return oauth.HttpExecute<File>(uri.ToString(), (tcs, req) => {
                req.ContentType = contentType;
                req.Method = "PUT";
                req.SetStreamBody(length, streamAction, cancellationToken)
                    .ContinueWithExceptionHandlerTCS(tcs, () => {
                        req.GetJsonResponse<File>(FileSerializer, cancellationToken)
                           .CompleteWithExceptionHandlerTCS(tcs, HandleException);
                    }, HandleException);
            });
        }
        /// <summary>
        /// alt=media makes the files endpoint return the file's bytes instead of its JSON metadata;
        /// the result is meant for Download.
        /// </summary>
        public static Uri CreateDownloadURL(string id) {
            return new Uri(URL + "/" + id + "?alt=media");
        }
    }
}
