/*
 * Runs FTP commands through a fixed chain. A public call passes its path and method to Run, which
 * gets a request from the service (which may sign in silently first). Execute then runs the work,
 * ties cancellation to Abort, and hands any failure to HandleException, which turns it into a
 * Cloud* exception. ListDetails parses the server's listing into FTPFileInfo records. Rename and
 * CopyFile first check through ListDetails that the destination is free. RemoveDirectory recurses
 * through the tree.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;

namespace CloudStorageService.FTP
{
    /// <summary>
    /// The FTP calls of the service, over FtpWebRequest. Paths are relative to the login folder
    /// ("" is that folder, "a/b" a child of "a"); each call signs in on a control connection of
    /// its own. Failures are mapped to the Cloud* exceptions.
    /// </summary>
    internal static class FTPAPI
    {
        /// <summary>
        /// Unix "ls -l" records (type, size, date, name) and DOS/IIS records (date, time, size or
        /// &lt;DIR&gt;, name), the two forms servers answer LIST with.
        /// </summary>
        private static readonly Regex UnixRecord = new Regex(@"^([d\-lbcps])\S{9}\S*\s+\d+\s+\S+\s+\S+\s+(\d+)\s+(\w{3}\s+\d{1,2}\s+(?:\d{1,2}:\d{2}|\d{4}))\s(.+)$");
        /// <summary>
        /// Unix example: "drwxr-xr-x 2 u g 4096 Dec 13 11:30 docs" gives type "d", size 4096, date
        /// "Dec 13 11:30" and name "docs". DOS example: "12-13-24  11:30AM  &lt;DIR&gt;  docs"
        /// gives date, time, "&lt;DIR&gt;" and name. In both forms the name is the rest of the
        /// line, so names with spaces survive.
        /// </summary>
        private static readonly Regex DosRecord = new Regex(@"^(\d{2}-\d{2}-\d{2,4})\s+(\d{1,2}:\d{2}[AaPp][Mm])\s+(<DIR>|\d+)\s+(.+)$");

        internal static FtpWebRequest CreateRequest(FTPService service, string path, string method)
        {
            var uri = new Uri("ftp://" + service.Host + ":" + service._port + "/" + EscapePath(path));
            var req = (FtpWebRequest)WebRequest.Create(uri);
            req.Method = method;
            // The password is held Base64-encoded and is decoded each time a request is built.
            req.Credentials = new NetworkCredential(service._username, service._password.FromBase64().ToString());
            req.UseBinary = true;
            req.UsePassive = true;
            // With KeepAlive off, the control connection closes after each request, so every call
            // signs in again.
            req.KeepAlive = false;
            req.Timeout = HttpWebRequestExtension.DefaultTimeout;
            req.ReadWriteTimeout = HttpWebRequestExtension.DefaultTimeout;
            // A proxy is used only when a type is set and a host is given. Otherwise a null Proxy
            // stops the system default proxy from being applied.
            if (service._proxyType != 0 && !string.IsNullOrEmpty(service._proxyHost))
                req.Proxy = new WebProxy(service._proxyHost, service._proxyPort) { Credentials = new NetworkCredential(service._proxyUserName, service._proxyPassword.FromBase64().ToString()) };
            else
                req.Proxy = null;
            return req;
        }

        static string EscapePath(string path)
        {
            // Escaping each segment keeps the "/" separators while encoding characters such as
            // spaces, "#" or "%" in names. For example, "a b/c#d" becomes "a%20b/c%23d".
            var segments = path.Split('/');
            for (int i = 0; i < segments.Length; i++)
                segments[i] = Uri.EscapeDataString(segments[i]);
            return string.Join("/", segments);
        }

        /// <summary>
        /// Checks the service's site and credentials: the server must accept the sign-in.
        /// </summary>
        public static Task Login(FTPService service)
        {
            // This sends PWD to prove that the sign-in works. It calls Execute with
            // FTPAPI.CreateRequest directly, not Run, so it never triggers the service's silent
            // sign-in. A rejected login reaches HandleException as NotLoggedIn.
            return Execute<VoidTaskResult>(FTPAPI.CreateRequest(service, string.Empty, WebRequestMethods.Ftp.PrintWorkingDirectory), CancellationToken.None, async req =>
            {
                using (await req.GetResponseAsync().ConfigureAwait(false))
                    return default(VoidTaskResult);
            });
        }

        public static Task<FTPFileInfo[]> ListDetails(string folderId, FTPService service, CancellationToken cancellationToken = default(CancellationToken))
        {
            // The trailing "/" makes the server list the folder's contents; "a" becomes "a/". The
            // login folder stays "".
            return Run<FTPFileInfo[]>(service, folderId.Length == 0 ? string.Empty : folderId + "/", WebRequestMethods.Ftp.ListDirectoryDetails, cancellationToken, async req =>
            {
                string listing;
                using (var resp = await req.GetResponseAsync().ConfigureAwait(false))
                using (var reader = new StreamReader(resp.GetResponseStream(), Encoding.UTF8))
                    listing = await reader.ReadToEndAsync().ConfigureAwait(false);
                var results = new List<FTPFileInfo>();
                // Splitting on both CR and LF with empty entries removed means CRLF line endings
                // give no blank records.
                foreach (var line in listing.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    // Lines matching neither form, such as a "total 8" header, come back null and
                    // are dropped.
                    var info = ParseRecord(folderId, line);
                    if (info != null)
                        results.Add(info);
                }
                return results.ToArray();
            });
        }

        /// <summary>
        /// One listing record; null for ".", "..", links and special files, which are not shown.
        /// </summary>
        static FTPFileInfo ParseRecord(string folderId, string line)
        {
            bool isDir;
            long size;
            string name;
            DateTime modified;
            var m = UnixRecord.Match(line);
            if (m.Success)
            {
                // Types other than "d" and "-" (l, b, c, p, s) are links or special files, so they
                // are skipped.
                if (m.Groups[1].Value != "d" && m.Groups[1].Value != "-")
                    return null;
                isDir = m.Groups[1].Value == "d";
                size = long.Parse(m.Groups[2].Value);
                name = m.Groups[4].Value;
                // Runs of spaces are collapsed so the format patterns match; "Dec  3 11:30"
                // becomes "Dec 3 11:30".
                modified = ParseUnixDate(Regex.Replace(m.Groups[3].Value, @"\s+", " "));
            }
            else if ((m = DosRecord.Match(line)).Success)
            {
                isDir = m.Groups[3].Value == "<DIR>";
                size = isDir ? 0 : long.Parse(m.Groups[3].Value);
                name = m.Groups[4].Value;
                // AssumeUniversal without AdjustToUniversal yields local time, like ParseUnixDate.
                // If parsing fails, modified stays default(DateTime).
                DateTime.TryParse(m.Groups[1].Value + " " + m.Groups[2].Value, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out modified);
            }
            else
                return null;
            if (name == "." || name == "..")
                return null;
            // In folder "a", the name "b.txt" gets the id "a/b.txt". In the login folder the id is
            // just "b.txt".
            var id = folderId.Length == 0 ? name : folderId + "/" + name;
            return new FTPFileInfo(isDir, id, name, modified, size);
        }

        /// <summary>
        /// "Dec 13 11:30" is within the last half year (a date ahead of today belongs to last
        /// year); "Dec 13 2025" gives its year. Servers list times in UTC.
        /// </summary>
        static DateTime ParseUnixDate(string text)
        {
            DateTime date;
            var styles = DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal;
            // The year form parses as UTC midnight and is then converted to local time.
            if (DateTime.TryParseExact(text, "MMM d yyyy", CultureInfo.InvariantCulture, styles, out date))
                return date.ToLocalTime();
            var now = DateTime.UtcNow;
            // The current UTC year is prepended: "Dec 13 11:30" becomes "<year> Dec 13 11:30".
            // Unparsable text gives default(DateTime).
            if (!DateTime.TryParseExact(now.Year + " " + text, "yyyy MMM d H:mm", CultureInfo.InvariantCulture, styles, out date))
                return default(DateTime);
            // One day of slack absorbs clock and zone differences. On Jan 5, "Dec 13 11:30" first
            // parses as this December, which is ahead, so it becomes last year's Dec 13.
            if (date > now.AddDays(1))
                date = date.AddYears(-1);
            return date.ToLocalTime();
        }

        public static Task Createfolder(string folderId, FTPService service)
        {
            return Run<VoidTaskResult>(service, folderId, WebRequestMethods.Ftp.MakeDirectory, CancellationToken.None, GetVoidResponse);
        }

        /// <summary>
        /// newName is a name in the same folder, or a path from the login folder starting with "/".
        /// </summary>
        public static Task Rename(string oldname, string newName, FTPService service)
        {
            // oldname "a/b.txt" with newName "c.txt" gives target "a/c.txt", while newName
            // "/x/c.txt" gives "x/c.txt". When oldname has no "/", LastIndexOf returns -1, so the
            // prefix is empty.
            string target = newName.StartsWith("/") ? newName.TrimStart('/') : oldname.Substring(0, oldname.LastIndexOf('/') + 1) + newName;
            // oldname is passed as the exception, so renaming an entry to its own path is not
            // refused.
            return Task.Factory.StartNewTCS(tcs => IfFree(target, oldname, service, tcs, () =>
                Run<VoidTaskResult>(service, oldname, WebRequestMethods.Ftp.Rename, CancellationToken.None, req =>
                {
                    // RenameTo gets newName unchanged; target serves only the free-name check.
                    req.RenameTo = newName;
                    return GetVoidResponse(req);
                }).CompleteWithTCS(tcs)));
        }

        /// <summary>
        /// Runs free where the folder of target (a path from the login folder) holds no entry of
        /// that path but except; else a taken name is refused (the server would replace that
        /// entry), as the other services refuse it.
        /// </summary>
        static void IfFree(string target, string except, FTPService service, TaskCompletionSource<VoidTaskResult> tcs, Action free)
        {
            // Target "a/b/c" lists folder "a/b", and target "c" lists the login folder.
            int slash = target.LastIndexOf('/');
            ListDetails(slash < 0 ? string.Empty : target.Substring(0, slash), service).ContinueWithTCS(tcs, entries =>
            {
                // Entry ids are compared with ordinal string equality, so a name differing only in
                // letter case counts as free.
                if (target != except && Array.Exists(entries, e => e.Id == target))
                    tcs.TrySetException(new CloudDuplicateFileNameException());
                else
                    free();
            });
        }

        public static Task DeleteFile(string fileId, FTPService service, CancellationToken cancellationToken = default(CancellationToken))
        {
            return Run<VoidTaskResult>(service, fileId, WebRequestMethods.Ftp.DeleteFile, cancellationToken, GetVoidResponse);
        }

        /// <summary>
        /// Removes the folder with everything in it: the children go first, then the folder.
        /// </summary>
        public static Task RemoveDirectory(string folderId, FTPService service, CancellationToken cancellationToken = default(CancellationToken))
        {
            return Task.Factory.StartNewTCS(tcs =>
            {
                // Each child gets its own task, and all of them run at once.
                ListDetails(folderId, service, cancellationToken).ContinueWithTCS(tcs, children =>
                {
                    var tasks = new List<Task>();
                    foreach (var child in children)
                        tasks.Add(child.IsDir ? RemoveDirectory(child.Id, service, cancellationToken) : DeleteFile(child.Id, service, cancellationToken));
                    Action removeFolder = () => Run<VoidTaskResult>(service, folderId, WebRequestMethods.Ftp.RemoveDirectory, cancellationToken, GetVoidResponse).CompleteWithTCS(tcs);
                    // An empty folder is removed at once, since there is nothing to wait for.
                    if (tasks.Count == 0)
                        removeFolder();
                    else
                        Task.Factory.ContinueWhenAllTCSTask(tasks.ToArray(), tcs, done =>
                        {
                            // The first child task in array order that did not complete is handed
                            // to tcs, and the folder itself is then left in place.
                            foreach (var task in done)
                            {
                                if (task.Status != TaskStatus.RanToCompletion)
                                {
                                    task.TransferToTCS(tcs);
                                    return;
                                }
                            }
                            removeFolder();
                        });
                });
            });
        }

        /// <summary>
        /// FTP has no copy command: the file is downloaded to a temporary file and uploaded to
        /// destFileId, which must be free.
        /// </summary>
        public static Task CopyFile(string fileId, string destFileId, FTPService service, CancellationToken cancellationToken = default(CancellationToken))
        {
            // The leading "/" is trimmed for the free check. A null exception means any entry at
            // that path refuses the copy.
            return Task.Factory.StartNewTCS(tcs => IfFree(destFileId.TrimStart('/'), null, service, tcs, () =>
            {
                // FileMode.Open is used because GetTempFileName already created the empty file.
                // DeleteOnClose removes it whenever temp is disposed.
                var temp = new FileStream(Path.GetTempFileName(), FileMode.Open, FileAccess.ReadWrite, FileShare.None, 81920, FileOptions.DeleteOnClose);
                Download(fileId, 0, -1, (length, stream) => stream.CopyToAsync(temp, 81920, cancellationToken), service, cancellationToken).ContinueWithTCSTask(tcs, downloaded =>
                {
                    // If the download fails, the temp file is deleted and the failure is passed on
                    // without attempting an upload.
                    if (downloaded.Status != TaskStatus.RanToCompletion)
                    {
                        temp.Dispose();
                        downloaded.TransferToTCS(tcs);
                        return;
                    }
                    // The stream is rewound because the download left it at its end, where
                    // CopyToAsync would read nothing.
                    temp.Position = 0;
                    // Passing temp.Length lets Upload set ContentLength.
                    Upload(destFileId, temp.Length, (length, stream) => temp.CopyToAsync(stream, 81920, cancellationToken), service, cancellationToken).ContinueWithTCSTask(tcs, uploaded =>
                    {
                        // The temp file is disposed after the upload whether it succeeded or not.
                        temp.Dispose();
                        uploaded.TransferToTCS(tcs);
                    });
                });
            }));
        }

        /// <summary>
        /// Stores length bytes that streamAction writes as fileId, replacing a file of that name.
        /// </summary>
        public static Task Upload(string fileId, long length, Func<long, Stream, Task> streamAction, FTPService service, CancellationToken cancellationToken = default(CancellationToken))
        {
            return Run<VoidTaskResult>(service, fileId, WebRequestMethods.Ftp.UploadFile, cancellationToken, async req =>
            {
                // A negative length leaves ContentLength unset.
                if (length >= 0)
                    req.ContentLength = length;
                // Disposing the request stream ends the upload; only then is the server's final
                // reply read.
                using (var body = await req.GetRequestStreamAsync().ConfigureAwait(false))
                    await streamAction(length, body).ConfigureAwait(false);
                return await GetVoidResponse(req).ConfigureAwait(false);
            });
        }

        /// <summary>
        /// Hands streamAction the file from rangeOffset, rangeSize bytes long (to the end when
        /// rangeSize is negative).
        /// </summary>
        public static Task Download(string fileId, long rangeOffset, long rangeSize, Func<long, Stream, Task> streamAction, FTPService service, CancellationToken cancellationToken = default(CancellationToken))
        {
            return Run<VoidTaskResult>(service, fileId, WebRequestMethods.Ftp.DownloadFile, cancellationToken, async req =>
            {
                // ContentOffset makes the server start the transfer at that byte (REST).
                req.ContentOffset = rangeOffset;
                using (var resp = await req.GetResponseAsync().ConfigureAwait(false))
                using (var body = resp.GetResponseStream())
                {
                    // For a 1000-byte file at offset 200 with rangeSize -1, length is 800. If the
                    // server gives no size, length is -1.
                    long length = rangeSize >= 0 ? rangeSize : (resp.ContentLength >= 0 ? Math.Max(0, resp.ContentLength - rangeOffset) : -1);
                    await streamAction(length, body).ConfigureAwait(false);
                    // For a bounded range, Abort ends the transfer so the bytes past the range are
                    // not fetched.
                    if (rangeSize >= 0)
                        req.Abort();
                }
                return default(VoidTaskResult);
            });
        }

        /// <summary>
        /// The entry's ftp:// address (without credentials).
        /// </summary>
        public static Task<Uri> GetShareLink(string fileId, FTPService service)
        {
            return Task<Uri>.Factory.StartNewTCS(tcs =>
            {
                // The request is only built, to read its RequestUri, and is never sent.
                // Credentials sit in req.Credentials, not in the URI.
                service.CreateRequest(fileId, WebRequestMethods.Ftp.GetDateTimestamp).ContinueWithExceptionHandlerTCS(tcs, req => tcs.TrySetResult(req.RequestUri), (ptcs, ex) => HandleException(ptcs, ex));
            });
        }

        /// <summary>
        /// The reply is disposed at once. An error reply surfaces as a WebException from
        /// GetResponseAsync.
        /// </summary>
        static async Task<VoidTaskResult> GetVoidResponse(FtpWebRequest req)
        {
            using (await req.GetResponseAsync().ConfigureAwait(false))
                return default(VoidTaskResult);
        }

        /// <summary>
        /// Failures from either stage go to HandleException: building the request (including a
        /// silent sign-in) or running the work.
        /// </summary>
        static Task<T> Run<T>(FTPService service, string path, string method, CancellationToken cancellationToken, Func<FtpWebRequest, Task<T>> work)
        {
            return Task<T>.Factory.StartNewTCS(tcs =>
            {
                service.CreateRequest(path, method).ContinueWithExceptionHandlerTCS(tcs,
                    req => Execute(req, cancellationToken, work).CompleteWithTCS(tcs),
                    (ptcs, ex) => HandleException(ptcs, ex));
            });
        }

        static Task<T> Execute<T>(FtpWebRequest req, CancellationToken cancellationToken, Func<FtpWebRequest, Task<T>> work)
        {
            return Task<T>.Factory.StartNewTCS(tcs =>
            {
                // An already-cancelled token ends the call as canceled without touching the
                // server.
                if (cancellationToken.IsCancellationRequested)
                {
                    tcs.TrySetCanceled();
                    return;
                }
                // Cancellation aborts the request, which fails its pending I/O. The registration
                // is disposed once the work ends.
                var registration = cancellationToken.Register(() => req.Abort());
                Task<T> task;
                try
                {
                    task = work(req);
                }
                catch (Exception ex)
                {
                    // A synchronous throw is wrapped as a faulted task so it follows the same
                    // mapping as an asynchronous failure.
                    task = Task<T>.Factory.FaultedTask(ex);
                }
                task.ContinueWithTCSTask(tcs, done =>
                {
                    registration.Dispose();
                    // A failure that happens while cancellation is requested usually comes from
                    // Abort, so it is reported as canceled rather than mapped as a WebException.
                    if (done.Status == TaskStatus.RanToCompletion)
                        tcs.TrySetResult(done.Result);
                    else if (done.IsCanceled || cancellationToken.IsCancellationRequested)
                        tcs.TrySetCanceled();
                    else
                        HandleException(tcs, done.Exception);
                });
            });
        }

        private static void HandleException<T>(TaskCompletionSource<T> tcs, Exception exception)
        {
            // A faulted task's exception is an AggregateException, so its first inner exception is
            // the one mapped.
            if (exception is AggregateException aggregateException)
                exception = aggregateException.InnerException;
            // Exceptions that are already mapped, and cancellations, pass through unchanged.
            if (exception is ICloudException || exception is UnauthorizedAccessException || exception is OperationCanceledException)
            {
                tcs.TrySetException(exception);
                return;
            }
            var webException = exception as WebException;
            if (webException == null)
            {
                tcs.TrySetException(exception is IOException ? ExceptionHandleHelper.HandleIOException((IOException)exception) : exception);
                return;
            }
            // Without an FTP reply, the failure happened on the transport, so the WebException
            // status decides the mapping.
            var resp = webException.Response as FtpWebResponse;
            if (resp == null)
            {
                switch (webException.Status)
                {
                    case WebExceptionStatus.NameResolutionFailure:
                        tcs.TrySetException(new CloudNoNetworkConnnectionException(webException));
                        return;
                    case WebExceptionStatus.ConnectFailure:
                        tcs.TrySetException(new CloudConnectFailureException(webException));
                        return;
                    case WebExceptionStatus.Timeout:
                        tcs.TrySetException(new CloudTimeOutException(webException));
                        return;
                }
                // Any other transport status becomes CloudUnknownException carrying the
                // WebException message.
                tcs.TrySetException(new CloudUnknownException(webException.Message, webException));
                return;
            }
            // The status and description are read before the response is disposed.
            var status = resp.StatusCode;
            var description = resp.StatusDescription;
            resp.Dispose();
            switch (status)
            {
                case FtpStatusCode.NotLoggedIn:
                    tcs.TrySetException(new CloudUnauthorizedAccessException(description, webException));
                    return;
                // Reply codes 550 and 450 both mean the entry could not be used, and both map to
                // not found.
                case FtpStatusCode.ActionNotTakenFileUnavailable:
                case FtpStatusCode.ActionNotTakenFileUnavailableOrBusy:
                    tcs.TrySetException(new CloudFileNotFoundException(description, null, webException));
                    return;
                case FtpStatusCode.ActionNotTakenFilenameNotAllowed:
                    tcs.TrySetException(new CloudInvaildFileNameException(description, webException));
                    return;
                case FtpStatusCode.ActionNotTakenInsufficientSpace:
                case (FtpStatusCode)552: // exceeded storage allocation
                    tcs.TrySetException(new CloudNoEnoughSpaceException(description, webException));
                    return;
            }
            // Any other reply code becomes CloudUnknownException carrying the server's own
            // description.
            tcs.TrySetException(new CloudUnknownException(description, webException));
        }
    }
}

// FTPFile and FTPFolder name this namespace; the calls live in CloudStorageService.FTP.
namespace CloudStorageService.FTP.API { }
