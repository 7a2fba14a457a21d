/*
 * JSON shapes of OneDrive replies: items and pages of children, the drive with its owner and
 * quota, upload sessions, permissions and their links, copy status and error bodies. Each
 * DataMember Name is the JSON key, so a field may be renamed in C# only while its Name string
 * still matches the reply. Item nests itself through remoteItem and Error through innererror. The
 * File, Folder, Photo and Root sub-objects are read by whether they are present on an Item.
 */
using System.Runtime.Serialization;

namespace CloudStorageService.OneDrive
{
    /// <summary>
    /// The Microsoft Graph shapes that OneDriveAPI reads with DataContractJsonSerializer; a member
    /// absent from the reply keeps its default.
    /// </summary>
    [DataContract]
    class Item
    {
        [DataMember(Name = "id")] public string id;
        [DataMember(Name = "name")] public string name;
        /// <summary>
        /// A missing size reads as 0, the same as an empty file.
        /// </summary>
        [DataMember(Name = "size")] public long size;
        /// <summary>
        /// Timestamps are kept as the reply's strings and are not parsed here.
        /// </summary>
        [DataMember(Name = "createdDateTime")] public string createdDateTime;
        [DataMember(Name = "lastModifiedDateTime")] public string lastModifiedDateTime;
        [DataMember(Name = "webUrl")] public string webUrl;
        /// <summary>
        /// OneDriveLocalCache.GetLocalPath takes the text after "root:" in path to place the item
        /// below the synced folder.
        /// </summary>
        [DataMember(Name = "parentReference")] public ParentReference parentReference;
        /// <summary>
        /// File is present on files, and folder on folders, so either one tells an item's kind.
        /// </summary>
        [DataMember(Name = "file")] public File file;
        [DataMember(Name = "folder")] public Folder folder;
        [DataMember(Name = "photo")] public Photo photo;
        /// <summary>
        /// Present (empty) only on the drive's root item.
        /// </summary>
        [DataMember(Name = "root")] public Root root;
        /// <summary>
        /// On items shared with the user: the item in its owner's drive.
        /// </summary>
        [DataMember(Name = "remoteItem")] public Item remoteItem;
    }

    [DataContract]
    class Children
    {
        /// <summary>
        /// One page of a folder's children.
        /// </summary>
        [DataMember(Name = "value")] public Item[] value;
        /// <summary>
        /// The key contains "@" and ".", which only the Name attribute can map; it is null when the
        /// reply names no further page.
        /// </summary>
        [DataMember(Name = "@odata.nextLink")] public string nextLink;
    }

    [DataContract]
    class ParentReference
    {
        [DataMember(Name = "driveId")] public string driveId;
        [DataMember(Name = "driveType")] public string driveType;
        [DataMember(Name = "id")] public string id;
        [DataMember(Name = "path")] public string path;
    }

    [DataContract]
    class File
    {
        [DataMember(Name = "mimeType")] public string mimeType;
        /// <summary>
        /// Null when the reply carries no hashes.
        /// </summary>
        [DataMember(Name = "hashes")] public Hashes hashes;
        [DataMember(Name = "processingMetadata")] public string processingMetadata;
    }

    [DataContract]
    class Hashes
    {
        [DataMember(Name = "sha1Hash")] public string sha1Hash;
        [DataMember(Name = "quickXorHash")] public string quickXorHash;
    }

    [DataContract]
    class Folder
    {
        [DataMember(Name = "childCount")] public int childCount;
    }

    [DataContract]
    class Photo
    {
        [DataMember(Name = "takenDateTime")] public string takenDateTime;
    }

    /// <summary>
    /// The class has no members: a present "root": {} still deserializes to a non-null instance,
    /// which is all GetLocalPath tests.
    /// </summary>
    [DataContract]
    class Root
    {
    }

    [DataContract]
    class Drive
    {
        [DataMember(Name = "id")] public string id;
        [DataMember(Name = "driveType")] public string driveType;
        /// <summary>
        /// Owner is reused in ShareLink for each granted identity.
        /// </summary>
        [DataMember(Name = "owner")] public Owner owner;
        [DataMember(Name = "quota")] public Quota quota;
    }

    [DataContract]
    class Owner
    {
        [DataMember(Name = "user")] public User user;
    }

    [DataContract]
    class User
    {
        [DataMember(Name = "id")] public string id;
        [DataMember(Name = "displayName")] public string displayName;
        [DataMember(Name = "email")] public string email;
    }

    [DataContract]
    class Quota
    {
        /// <summary>
        /// Each count reads as 0 when missing, so a zero cannot be told apart from an absent value.
        /// </summary>
        [DataMember(Name = "total")] public long total;
        [DataMember(Name = "used")] public long used;
        [DataMember(Name = "remaining")] public long remaining;
        [DataMember(Name = "deleted")] public long deleted;
        [DataMember(Name = "state")] public string state;
    }

    [DataContract]
    class UploadSession
    {
        [DataMember(Name = "uploadUrl")] public string uploadUrl;
        [DataMember(Name = "expirationDateTime")] public string expirationDateTime;
        /// <summary>
        /// The ranges stay as strings and are not parsed into numbers here.
        /// </summary>
        [DataMember(Name = "nextExpectedRanges")] public string[] nextExpectedRanges;
    }

    /// <summary>
    /// A permission of an item: a sharing link, or a grant to named users.
    /// </summary>
    [DataContract]
    class ShareLink
    {
        [DataMember(Name = "id")] public string id;
        [DataMember(Name = "roles")] public string[] roles;
        [DataMember(Name = "link")] public Link link;
        /// <summary>
        /// Each element wraps one granted user in the same Owner shape as the drive's owner.
        /// </summary>
        [DataMember(Name = "grantedToIdentities")] public Owner[] grantedToIdentities;
    }

    [DataContract]
    class Link
    {
        [DataMember(Name = "type")] public string type;
        [DataMember(Name = "scope")] public string scope;
        [DataMember(Name = "webUrl")] public string webUrl;
    }

    [DataContract]
    class Permissions
    {
        [DataMember(Name = "value")] public ShareLink[] value;
    }

    /// <summary>
    /// The state a copy's monitor address reports.
    /// </summary>
    [DataContract]
    class Status
    {
        [DataMember(Name = "status")] public string status;
        [DataMember(Name = "resourceId")] public string resourceId;
        /// <summary>
        /// A double that stays 0 until the reply reports progress.
        /// </summary>
        [DataMember(Name = "percentageComplete")] public double percentageComplete;
    }

    [DataContract]
    class WebError
    {
        /// <summary>
        /// The wrapper object around the error body of a failed request.
        /// </summary>
        [DataMember(Name = "error")] public Error error;
    }

    [DataContract]
    class Error
    {
        [DataMember(Name = "code")] public string code;
        [DataMember(Name = "message")] public string message;
        /// <summary>
        /// Has the same shape as its parent, so inner errors can nest to any depth.
        /// </summary>
        [DataMember(Name = "innererror")] public Error innererror;
    }
}
