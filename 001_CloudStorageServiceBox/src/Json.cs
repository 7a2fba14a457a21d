using System.Runtime.Serialization;

namespace CloudStorageService.Box.API.Json
{
    /// <summary>
    /// A file or folder as the Box 2.0 API describes it (type "file" or "folder"); the parent is
    /// the folder's short form.
    /// </summary>
    [DataContract]
    internal class File
    {
        [DataMember(Name = "type")]
        public string type;
        [DataMember(Name = "id")]
        public string id;
        [DataMember(Name = "name")]
        public string name;
        [DataMember(Name = "created_at")]
        public string createAt;
        [DataMember(Name = "modified_at")]
        public string modifiedAt;
        [DataMember(Name = "content_modified_at")]
        public string contentModifiedAt;
        [DataMember(Name = "parent")]
        public File parent;
        [DataMember(Name = "size")]
        public long size;
        [DataMember(Name = "sha1")]
        public string sha1;
        [DataMember(Name = "shared_link")]
        public SharedLink sharedLink;
    }

    [DataContract]
    internal class SharedLink
    {
        [DataMember(Name = "url")]
        public string url;
    }

    /// <summary>
    /// The body of a Box error answer.
    /// </summary>
    [DataContract]
    internal class Error
    {
        [DataMember(Name = "status")]
        public int status;
        [DataMember(Name = "code")]
        public string code;
        [DataMember(Name = "message")]
        public string message;
    }
}

namespace CloudStorageService.Box
{
    /// <summary>
    /// A page of folder items, trashed items or uploaded files.
    /// </summary>
    [DataContract]
    internal class FileCollection
    {
        [DataMember(Name = "total_count")]
        public long totalCount;
        [DataMember(Name = "entries")]
        public API.Json.File[] files;
        [DataMember(Name = "offset")]
        public long offset;
        [DataMember(Name = "limit")]
        public long limit;
    }

    /// <summary>
    /// The signed-in user with the account's storage figures.
    /// </summary>
    [DataContract]
    internal class UserStatus
    {
        [DataMember(Name = "type")]
        public string type;
        [DataMember(Name = "id")]
        public string id;
        [DataMember(Name = "name")]
        public string name;
        [DataMember(Name = "login")]
        public string email;
        [DataMember(Name = "timezone")]
        public string timezone;
        [DataMember(Name = "role")]
        public string role;
        [DataMember(Name = "space_amount")]
        public long spaceAmount;
        [DataMember(Name = "space_used")]
        public long spaceUsed;
        [DataMember(Name = "max_upload_size")]
        public long maxUploadSize;
    }
}
