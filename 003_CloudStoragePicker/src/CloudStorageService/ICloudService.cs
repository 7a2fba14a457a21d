/*
 * Contracts between the picker and the storage providers. ICloudService covers an account as a
 * whole, ICloudEntry with its ICloudFolder and ICloudFile subtypes covers items, and the smaller
 * interfaces are optional extras an entry or folder can also implement for streaming, transfers,
 * thumbnails, search and shared items. Capabilities are reported as flags from Enums.cs:
 * CloudCapability for the service, EntryCapability for each entry, and KnownFolderKey for the
 * folders a service names. The external downloader and uploader are what
 * ExternalManager.ExternalTransfer hands out, from host factories or from its own request-based
 * classes.
 */
using System;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace CloudStorageService
{
    /// <summary>
    /// A signed-in connection to one storage account. Services are made by each provider's
    /// ServiceFactory.Create(IAuthHandler).
    /// </summary>
    public interface ICloudService
    {
        Task Login();
        Task Logout();
        /// <summary>
        /// Test a feature with a bitwise AND. Names that share a value, such as SUPPORT_ADD_FOLDER
        /// and CreateNewFolder, are the same bit.
        /// </summary>
        CloudCapability GetCapability();
        /// <summary>
        /// A KnownFolderKey mask of the keys GetKnownFolder is offered. Root and its aliases are
        /// one bit; Home and Toplevel are another.
        /// </summary>
        KnownFolderKey SupportedFolders { get; }
        bool IsEmptyTrashSupport { get; }
        Task EmptyTrash();
        bool SupportGetTrashedItems { get; }
        Task<ICloudEntry[]> GetTrashedItems(CancellationToken cancellationToken = default(CancellationToken));
        Task<CloudAccountInfo> GetAccountInfo();
        Task<ICloudFolder> GetKnownFolder(KnownFolderKey key);
        /// <summary>
        /// Unlike most members, these two return an entry directly rather than a task; the optional
        /// name defaults to null.
        /// </summary>
        ICloudFile GetFileById(string id, string name = null);
        ICloudFolder GetFolderById(string id, string name = null);
        /// <summary>
        /// CloudQuota.total is null where the service sets no limit, so code that computes with it
        /// must handle the null.
        /// </summary>
        Task<CloudQuota> GetQuota();
        Task<long> GetMaxUploadSize();
    }

    /// <summary>
    /// The data-protection domain that a service's content comes from.
    /// </summary>
    public interface IEDPService
    {
        string GetDomain(ICloudEntry entry);
    }

    public interface ICloudEntry
    {
        string Id { get; }
        bool Loaded { get; }
        string Name { get; }
        ICloudFolder Parent { get; }
        DateTime CreateDate { get; }
        DateTime ModifiedDate { get; }
        /// <summary>
        /// An EntryCapability mask, in which the providers' different spellings of one right share
        /// a bit.
        /// </summary>
        EntryCapability Capability { get; }
        Task Load();
        Task<ICloudEntry> Rename(string name);
        Task<ICloudEntry> Move(ICloudFolder folder);
        Task<ICloudEntry> Move(ICloudFolder folder, string name);
        Task<ICloudEntry> Copy(ICloudFolder folder);
        Task<ICloudEntry> Copy(ICloudFolder folder, string name);
        Task Delete(CancellationToken cancellationToken = default(CancellationToken));
        Task MoveToRecycleBin(IntPtr owner, CancellationToken cancellationToken = default(CancellationToken));
        Task<ICloudEntry> Restore();
        Task<Uri> GetSharedLink();
        Task TrashDelete(CancellationToken cancellationToken = default(CancellationToken));
    }

    public interface ICloudFolder : ICloudEntry
    {
        Task<ICloudEntry[]> List(CancellationToken cancellationToken = default(CancellationToken));
        Task<ICloudFile> CreateFile(string name, CancellationToken cancellationToken);
        Task<ICloudFolder> CreateFolder(string name, CancellationToken cancellationToken);
    }

    public interface ICloudFile : ICloudEntry
    {
        long FileSize { get; }
    }

    public interface ICloudFileReadWrite
    {
        /// <summary>
        /// This has the same shape as HttpWebRequestExtension.GetStreamResponse: rangeOffset and
        /// rangeSize pick the bytes, and readAction receives the body's length and stream.
        /// </summary>
        Task ReadStream(Func<long, Stream, Task> readAction, long rangeOffset, long rangeSize, CancellationToken cancellationToken);
        /// <summary>
        /// This has the same shape as the SetStreamBody overload that takes a length and a
        /// writeAction, where a negative length means the size is unknown.
        /// </summary>
        Task<ICloudFile> WriteStream(long length, Func<long, Stream, Task> writeAction, CancellationToken cancellationToken);
    }

    public interface ICloudFileDownloadUpload
    {
        Task Download(long rangeOffset, long rangeSize, Stream stream, CancellationToken cancellationToken, Action<long> progress);
        /// <summary>
        /// resumableData is an object of the same type that ICloudResumableException.ResumableData
        /// carries. It defaults to null.
        /// </summary>
        Task<ICloudFile> Upload(Stream stream, CancellationToken cancellationToken, Action<long> progress, object resumableData = null);
    }

    public interface ICloudFileDownloadUploadExternal
    {
        Task DownloadExternal(Stream stream, CancellationToken cancellationToken, Action<long> progress);
        Task<ICloudFile> UploadExternal(Stream stream, CancellationToken cancellationToken, Action<long> progress);
    }

    public interface ICloudFileThumbnail
    {
        Task<Bitmap> GetThumbnail(CancellationToken cancellationToken = default(CancellationToken));
    }

    public interface ICloudFileImageDateTaken
    {
        Task<DateTime?> GetImageDateTaken(CancellationToken cancellationToken = default(CancellationToken));
    }

    /// <summary>
    /// A file that a desktop sync client of the same service keeps on this computer.
    /// </summary>
    public interface ICloudFileLocalCache
    {
        Task<string> GetLocalCachePath(CancellationToken cancellationToken);
    }

    public interface ICloudFolderCreateFileWrite
    {
        Task<ICloudFile> CreateFileWriteStream(string name, long length, Func<long, Stream, Task> writeAction, CancellationToken cancellationToken);
    }

    public interface ICloudFolderCreateFileUpload
    {
        Task<ICloudFile> CreateFileUpload(string name, Stream stream, CancellationToken cancellationToken, Action<long> progress, object resumableData = null);
    }

    public interface ICloudFolderCreateFileUploadExternal
    {
        Task<ICloudFile> CreateFileUploadExternal(string name, Stream stream, CancellationToken cancellationToken, Action<long> progress);
    }

    public interface ICloudFolderSearchFiles
    {
        /// <summary>
        /// The callback takes arrays of entries, alongside the array that the task ends with.
        /// </summary>
        Task<ICloudEntry[]> SearchFiles(string name, SearchOptions searchOptions, Action<ICloudEntry[]> enumCloudEntryVirtualizationAction, CancellationToken cancellationToken = default(CancellationToken));
    }

    /// <summary>
    /// Entries of services that show the items others shared with the user in a folder of their own.
    /// </summary>
    public interface ISharedWithMeEntry
    {
        ICloudFolder GetShared2MeFolder();
        ICloudFolder GetShared2MeFolder(string name, CancellationToken cancellationToken = default(CancellationToken));
        bool IsSharedWithMeFile();
        bool IsSharedWithMeItem();
        bool IsShared2MeFolder();
        bool IsShared2MeFolderShowInRoot();
        bool ShowShared2MeFolderInThisFolder();
        void RefreshShared2MeFolderCache();
        void SetShared2MeFolderName(string name);
    }

    public interface ICloudEntryCheckSameDrive
    {
        bool CheckIfInTheSameDrive(ICloudEntry entry);
    }

    /// <summary>
    /// Marks entries whose data is fetched only when first asked for.
    /// </summary>
    public interface ILazyCloudIO
    {
    }

    /// <summary>
    /// An exception that carries what is needed to resume the failed transfer.
    /// </summary>
    public interface ICloudResumableException
    {
        /// <summary>
        /// Settable, so the exception can be given its resume state after it has been created.
        /// </summary>
        object ResumableData { get; set; }
    }

    /// <summary>
    /// A download that the host carries out.
    /// </summary>
    public interface IExternalDownloader
    {
        /// <summary>
        /// With RequestDownloader, progress receives CopyStream's running byte total.
        /// </summary>
        Task DownloadToStreamAsync(Stream stream, CancellationToken cancellationToken, Action<long> progress);
    }

    /// <summary>
    /// An upload request that the host carries out.
    /// </summary>
    public interface IExternalUploader
    {
        /// <summary>
        /// RequestUploader maps Method onto the request, and SetHeader routes Content-Type to the
        /// ContentType property.
        /// </summary>
        string Method { get; set; }
        void SetHeader(string key, string value);
        Task SetStreamBody(Stream stream, CancellationToken cancellationToken, Action<long> progress);
        /// <summary>
        /// The serializer is named with its full namespace because this file does not import
        /// System.Runtime.Serialization.Json.
        /// </summary>
        Task<T> GetJsonResponse<T>(System.Runtime.Serialization.Json.DataContractJsonSerializer serializer, CancellationToken cancellationToken);
    }
}
