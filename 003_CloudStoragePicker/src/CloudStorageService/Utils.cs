using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;

namespace CloudStorageService
{
    /// <summary>
    /// Small helpers the services share.
    /// </summary>
    public static class Utils
    {
        /// <summary>
        /// Id suffixes (after a '&lt;') that mark an item reached through the shared-with-me view
        /// and the shared-with-me folder itself.
        /// </summary>
        public const string CLDID_SHAREDITEM = "SHAREDITEM";
        /// <summary>
        /// The shell's parsing name of the computer folder ("This PC"), the id the local picker
        /// gives it.
        /// </summary>
        public const string CLSID_MY_COMPUTER = "::{20D04FE0-3AEA-1069-A2D8-08002B30309D}";
        public const string CLDID_SHARED2MEFOLDER = "SHARED2MEFOLDER";
        /// <summary>
        /// The Shared with me root's choice that lists every account's shared items at once.
        /// </summary>
        public const string ID_ALLCLOUDSERVICES = "ALLCLOUDSERVICES";
        public const char SPLITTERCHAR = '<';

        /// <summary>
        /// Runs action after millisecondsDelay, or cancelAction when the token is cancelled first.
        /// </summary>
        public static void DelayExecute(int millisecondsDelay, CancellationToken cancellationToken, Action action, Action cancelAction = null)
        {
            Task.Delay(millisecondsDelay, cancellationToken).ContinueWith(task =>
            {
                if (task.IsCanceled)
                    cancelAction?.Invoke();
                else
                    action();
            }, TaskScheduler.Default);
        }

        /// <summary>
        /// A body writer that copies stream into the request body.
        /// </summary>
        public static Func<long, Stream, Task> UploadAction(Stream stream, CancellationToken cancellationToken, Action<long> progress)
        {
            return (length, body) => HttpWebRequestExtension.CopyStream(stream, body, length, cancellationToken, progress);
        }

        /// <summary>
        /// A body reader that copies size bytes of the response (all of it when size is negative
        /// or not given) into stream.
        /// </summary>
        public static Func<long, Stream, Task> DownloadAction(Stream stream, CancellationToken cancellationToken, Action<long> progress, long size)
        {
            return (length, body) => HttpWebRequestExtension.CopyStream(body, stream, size, cancellationToken, progress);
        }

        public static Func<long, Stream, Task> DownloadAction(Stream stream, CancellationToken cancellationToken, Action<long> progress)
        {
            return DownloadAction(stream, cancellationToken, progress, -1L);
        }

        /// <summary>
        /// A body action that moves no data.
        /// </summary>
        public static Task EmptyDownloadUploadAction(long length, Stream stream)
        {
            return Task.Factory.CompletedTask();
        }
    }

    /// <summary>
    /// Maps an IOException to the cloud exception that tells what failed.
    /// </summary>
    public static class ExceptionHandleHelper
    {
        public static Exception HandleIOException(IOException exception)
        {
            if (exception is ICloudException)
                return exception;
            if (exception is FileNotFoundException || exception is DirectoryNotFoundException)
                return new CloudFileNotFoundException(exception);
            if (exception is PathTooLongException)
                return new CloudPathTooLongException(exception);
            var webException = exception.InnerException as WebException;
            if (webException != null && webException.Status == WebExceptionStatus.Timeout)
                return new CloudTimeOutException(exception);
            return new CloudConnectionClosedException(exception);
        }
    }

    /// <summary>
    /// The MIME type of a file name's extension.
    /// </summary>
    public static class CloudMimeTypeMapping
    {
        const string DefaultMimeType = "application/octet-stream";

        static readonly Dictionary<string, string> MimeTypes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { ".txt", "text/plain" }, { ".htm", "text/html" }, { ".html", "text/html" }, { ".csv", "text/csv" },
            { ".xml", "text/xml" }, { ".json", "application/json" }, { ".pdf", "application/pdf" },
            { ".zip", "application/zip" }, { ".zipx", "application/zip" }, { ".7z", "application/x-7z-compressed" },
            { ".rar", "application/x-rar-compressed" }, { ".gz", "application/gzip" }, { ".tar", "application/x-tar" },
            { ".jpg", "image/jpeg" }, { ".jpeg", "image/jpeg" }, { ".png", "image/png" }, { ".gif", "image/gif" },
            { ".bmp", "image/bmp" }, { ".tif", "image/tiff" }, { ".tiff", "image/tiff" }, { ".ico", "image/x-icon" },
            { ".mp3", "audio/mpeg" }, { ".wav", "audio/wav" }, { ".mp4", "video/mp4" }, { ".avi", "video/x-msvideo" },
            { ".doc", "application/msword" }, { ".dot", "application/msword" },
            { ".docx", "application/vnd.openxmlformats-officedocument.wordprocessingml.document" },
            { ".xls", "application/vnd.ms-excel" },
            { ".xlsx", "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet" },
            { ".ppt", "application/vnd.ms-powerpoint" },
            { ".pptx", "application/vnd.openxmlformats-officedocument.presentationml.presentation" },
            { ".rtf", "application/rtf" }, { ".exe", "application/octet-stream" },
        };

        public static string GetMimeType(string fileName)
        {
            string mimeType;
            return MimeTypes.TryGetValue(Path.GetExtension(fileName ?? string.Empty), out mimeType) ? mimeType : DefaultMimeType;
        }
    }

    /// <summary>
    /// The entries of shared-with-me folders, kept for a while after they were listed.
    /// </summary>
    public class Shared2MeFileCacheDict
    {
        readonly TimeSpan _lifetime;
        readonly Dictionary<string, Tuple<DateTime, List<ICloudEntry>>> _entries = new Dictionary<string, Tuple<DateTime, List<ICloudEntry>>>();

        public Shared2MeFileCacheDict() : this(TimeSpan.FromMinutes(5))
        {
        }

        public Shared2MeFileCacheDict(TimeSpan lifetime)
        {
            _lifetime = lifetime;
        }

        /// <summary>
        /// True when nothing is kept for id or it was kept longer than the lifetime.
        /// </summary>
        public bool IsTimeExceed(string id)
        {
            lock (_entries)
            {
                Tuple<DateTime, List<ICloudEntry>> kept;
                return !_entries.TryGetValue(id, out kept) || DateTime.UtcNow - kept.Item1 > _lifetime;
            }
        }

        public List<ICloudEntry> GetEntries(string id)
        {
            lock (_entries)
            {
                Tuple<DateTime, List<ICloudEntry>> kept;
                return _entries.TryGetValue(id, out kept) ? new List<ICloudEntry>(kept.Item2) : new List<ICloudEntry>();
            }
        }

        public void UpdateEntry(string id, IEnumerable<ICloudEntry> entries)
        {
            lock (_entries)
                _entries[id] = Tuple.Create(DateTime.UtcNow, new List<ICloudEntry>(entries));
        }

        public void ClearEntry(string id)
        {
            lock (_entries)
                _entries.Remove(id);
        }
    }
}

// Namespaces the services name in using directives; their members live in CloudStorageService.
namespace CloudStorageService.Local.Exceptions { }
namespace CloudStorageService.OAuth2.Utilities { }
namespace CloudStorageService.Utility { }
namespace CloudStorageService.Shared { }
