/*
 * Plain data that the services hand back or take in: an empty value for tasks that carry no
 * result, account details, storage quota figures, and the settings for a folder search.
 */
namespace CloudStorageService
{
    /// <summary>
    /// Result type of the tasks that carry no value.
    /// </summary>
    public struct VoidTaskResult
    {
    }

    public struct CloudAccountInfo
    {
        public string userName;
        public string email;
        public string countryId;
        public string groupName;
        public string accountType;
        public string userId;
        public string displayName;
    }

    public struct CloudQuota
    {
        /// <summary>
        /// Null where the service sets no limit.
        /// </summary>
        public long? total;
        public long available;
        public long used;
    }

    /// <summary>
    /// This is a class with properties, unlike the structs above. Its switches match the
    /// SearchCapability flags a folder reports: content, all subfolders, date modified, file kind
    /// and size.
    /// </summary>
    public class SearchOptions
    {
        public bool IsSearchContent { get; set; }
        public bool IsAllSubfolders { get; set; }
        public bool IsSearchSystemFiles { get; set; }
        public bool IsSearchZippedFolders { get; set; }
        public SearchFileDateModified SearchFileDateModified { get; set; }
        public SearchFileKind SearchFileKind { get; set; }
        public SearchFileSize SearchFileSize { get; set; }
    }
}
