/*
 * Declares the data-contract types that a serializer fills from Microsoft Graph JSON replies about
 * users, drives, teams, sites, drive items, sharing links, upload sessions, operation status and
 * errors. Each DataMember Name fixes the JSON key, so a C# field can be renamed freely but the
 * Name string must match the service exactly. Nested objects and arrays point to the other types
 * here. Keys missing from a reply leave their fields at the default: null for references and 0 for
 * numbers.
 */
using System.Runtime.Serialization;

namespace CloudStorageService.TeamsSharePoint {
    [DataContract]
    class UserInfo {
        [DataMember(Name = "id")] public string id;
        [DataMember(Name = "mail")] public string mail;
        [DataMember(Name = "givenName")] public string givenName;
        [DataMember(Name = "surname")] public string surname;
        [DataMember(Name = "displayName")] public string displayName;
    }
    [DataContract]
    class DriveInfo {
        [DataMember(Name = "id")] public string id;
        [DataMember(Name = "name")] public string name;
        /// <summary>
        /// Holds the nested quota object, or null when the reply has no quota key.
        /// </summary>
        [DataMember(Name = "quota")] public Quota quota;
    }
    [DataContract]
    class Quota {
        /// <summary>
        /// These fields are long because drive sizes can pass the int range, and each stays 0 if
        /// its key is absent.
        /// </summary>
        [DataMember(Name = "deleted")] public long deleted;
        [DataMember(Name = "remaining")] public long remaining;
        [DataMember(Name = "state")] public string state;
        [DataMember(Name = "total")] public long total;
        [DataMember(Name = "used")] public long used;
    }
    [DataContract]
    class Teams {
        /// <summary>
        /// Graph wraps collections in a "value" array, so this wrapper is deserialized first and
        /// then teams is read. The field is null, not empty, when the key is missing.
        /// </summary>
        [DataMember(Name = "value")] public Team[] teams;
    }
    [DataContract]
    class Team {
        [DataMember(Name = "id")] public string id;
        [DataMember(Name = "displayName")] public string displayName;
        [DataMember(Name = "description")] public string description;
        [DataMember(Name = "visibility")] public string visibility;
    }
    [DataContract]
    class TeamSiteInfos {
        /// <summary>
        /// Same "value" wrapper shape as Teams, but each element carries site data.
        /// </summary>
        [DataMember(Name = "value")] public TeamInfo[] teamInfos;
    }
    [DataContract]
    class TeamInfo {
        [DataMember(Name = "id")] public string id;
        [DataMember(Name = "name")] public string name;
        [DataMember(Name = "displayName")] public string displayName;
        [DataMember(Name = "webUrl")] public string webUrl;
        [DataMember(Name = "visibility")] public string visibility;
        [DataMember(Name = "sharepointIds")] public SharepointIds sharepointIds;
        /// <summary>
        /// The singular JSON key "siteCollection" is mapped onto an array field here as it stands.
        /// </summary>
        [DataMember(Name = "siteCollection")] public SiteCollection[] siteCollections;
    }
    [DataContract]
    class SharepointIds {
        [DataMember(Name = "siteId")] public string siteId;
        [DataMember(Name = "siteUrl")] public string siteUrl;
        [DataMember(Name = "webId")] public string webId;
    }
    [DataContract]
    class SiteCollection {
        [DataMember(Name = "hostname")] public string hostname;
    }
    /// <summary>
    /// One page of a listing: when nextLink is non-null, a request to that address returns the next
    /// page in the same shape.
    /// </summary>
    [DataContract]
    class ItemInfos {
        [DataMember(Name = "@odata.context")] public string context;
        [DataMember(Name = "@odata.nextLink")] public string nextLink;
        [DataMember(Name = "@odata.count")] public string count;
        [DataMember(Name = "value")] public ItemInfo[] itemInfos;
    }
    [DataContract]
    class ItemInfo {
        /// <summary>
        /// An instance annotation from Graph, not a normal property, so its key keeps the "@"
        /// prefix.
        /// </summary>
        [DataMember(Name = "@microsoft.graph.downloadUrl")] public string downloadUrl;
        [DataMember(Name = "id")] public string id;
        [DataMember(Name = "name")] public string name;
        [DataMember(Name = "displayName")] public string displayName;
        [DataMember(Name = "description")] public string description;
        [DataMember(Name = "email")] public string email;
        [DataMember(Name = "webUrl")] public string webUrl;
        [DataMember(Name = "size")] public long size;
        /// <summary>
        /// Timestamps stay as the raw strings from the reply, and any parsing happens elsewhere.
        /// </summary>
        [DataMember(Name = "createdDateTime")] public string createdDateTime;
        [DataMember(Name = "lastModifiedDateTime")] public string lastModifiedDateTime;
        [DataMember(Name = "parentReference")] public ParentReference parentReference;
        /// <summary>
        /// The folder and file facets let callers tell folders from files by checking which one is
        /// non-null.
        /// </summary>
        [DataMember(Name = "folder")] public Folder folder;
        [DataMember(Name = "file")] public File file;
    }
    [DataContract]
    class ParentReference {
        [DataMember(Name = "driveId")] public string driveId;
        [DataMember(Name = "driveType")] public string driveType;
        [DataMember(Name = "id")] public string id;
        [DataMember(Name = "path")] public string path;
    }
    [DataContract]
    public class Folder {
        [DataMember(Name = "childCount")] public int childCount;
    }
    [DataContract]
    class File {
        [DataMember(Name = "hashes")] public Hashes hashes;
        [DataMember(Name = "mimeType")] public string mimeType;
    }
    [DataContract]
    class Hashes {
        /// <summary>
        /// The file hash is kept as the encoded string from the reply.
        /// </summary>
        [DataMember(Name = "quickXorHash")] public string quickXorHash;
    }
    [DataContract]
    class ShareLink {
        [DataMember(Name = "id")] public string id;
        [DataMember(Name = "roles")] public string[] roles;
        [DataMember(Name = "link")] public Link link;
    }
    [DataContract]
    class Link {
        [DataMember(Name = "type")] public string type;
        [DataMember(Name = "webUrl")] public string webUrl;
    }
    /// <summary>
    /// Describes a resumable upload: data chunks go to uploadUrl, and nextExpectedRanges lists the
    /// byte ranges the service still needs.
    /// </summary>
    [DataContract]
    class UploadSession {
        [DataMember(Name = "uploadUrl")] public string uploadUrl;
        [DataMember(Name = "expirationDateTime")] public string expirationDateTime;
        [DataMember(Name = "nextExpectedRanges")] public string[] nextExpectedRanges;
    }
    [DataContract]
    class Status {
        [DataMember(Name = "id")] public string id;
        [DataMember(Name = "error")] public Error error;
        [DataMember(Name = "createdDateTime")] public string createdDateTime;
        [DataMember(Name = "lastActionDateTime")] public string lastActionDateTime;
        /// <summary>
        /// Both spellings are mapped, so whichever key a reply uses is filled and the other stays
        /// 0.
        /// </summary>
        [DataMember(Name = "percentageComplete")] public double percentageComplete;
        [DataMember(Name = "percentComplete")] public double percentComplete;
        [DataMember(Name = "resourceId")] public string resourceId;
        [DataMember(Name = "resourceLocation")] public string resourceLocation;
        [DataMember(Name = "status")] public string status;
    }
    [DataContract]
    class WebError {
        /// <summary>
        /// The body of a failed request, with the details in error.
        /// </summary>
        [DataMember(Name = "error")] public Error error;
        [DataMember(Name = "status")] public string status;
    }
    [DataContract]
    class Error {
        [DataMember(Name = "code")] public string code;
        [DataMember(Name = "message")] public string message;
        /// <summary>
        /// Errors nest through innererror, and the chain ends where this field is null.
        /// </summary>
        [DataMember(Name = "innererror")] public Error innererror;
    }
}
