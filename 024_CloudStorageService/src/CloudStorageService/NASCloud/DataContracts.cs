/*
 * Plain data classes that DataContractJsonSerializer fills from JSON responses: each DataMember
 * Name is the exact JSON key and the field name is only the C# side. Responses are read by
 * choosing a root type, such as ConfigData, NASDevices, ItemInfos, SearchResult, ShareResponse or
 * AccessToken, and the nested types follow the JSON object tree below it. ResumableUploadContext
 * has no DataContract attribute and is only an in-memory holder for upload position.
 */
using System.Runtime.Serialization;

namespace CloudStorageService.NASCloud
{
    //request and response data structures are mapped with JSON by the DataContractJsonSerializer 
    //model of json format that for responsed data deserialization

    [DataContract]
    internal class ConfigData
    {
        /// <summary>
        /// The key names and type names are offset by one level: the "data" key holds a
        /// ComponentMap, whose "componentMap" key holds a Configuration, whose "cloud.service.urls"
        /// key holds the URL set, so the path is data.componentMap["cloud.service.urls"].
        /// </summary>
        [DataMember(Name = "data")]
        public ComponentMap componentMap;
    }

    [DataContract]
    internal class ComponentMap
    {
        [DataMember(Name = "componentMap")]
        public Configuration configuration;
    }

    [DataContract]
    internal class Configuration
    {
        /// <summary>
        /// The dotted name is one literal JSON key, not a path through nested objects.
        /// </summary>
        [DataMember(Name = "cloud.service.urls")]
        public CloudServiceURLs serviceURLs;
    }

    [DataContract]
    internal class CloudServiceURLs
    {
        /// <summary>
        /// Each URL arrives as a raw string with no parsing or validation here.
        /// </summary>
        [DataMember(Name = "service.auth0.url")]
        public string oauthUrl;
        [DataMember(Name = "service.device.url")]
        public string deviceUrl;
        [DataMember(Name = "service.share.url")]
        public string shareUrl;
    }

    [DataContract]
    public class UserInfo
    {
        [DataMember(Name = "email")]
        public string email;
        [DataMember(Name = "email_verified")]
        public bool isEmailVerified;
        [DataMember(Name = "name")]
        public string name;
        [DataMember(Name = "nickname")]
        public string nickname;
        [DataMember(Name = "picture")]
        public string pictureUrl;
        [DataMember(Name = "sub")]
        public string id;
    }

    [DataContract]
    public class NASDevices
    {
        /// <summary>
        /// The serializer leaves missing members at their defaults, so this array is null when the
        /// response has no "data" key.
        /// </summary>
        [DataMember(Name = "data")]
        public Device[] devices;
    }

    [DataContract]
    public class Device
    {
        [DataMember(Name = "deviceId")]
        public string id;
        [DataMember(Name = "name")]
        public string name;
        [DataMember(Name = "type")]
        public string type;
        [DataMember(Name = "network")]
        public NetWork netWork;
    }

    [DataContract]
    public class NetWork
    {
        [DataMember(Name = "internalDNSName")]
        public string internalDNSName;
        [DataMember(Name = "proxyURL")]
        public string proxyURL;
    }

    [DataContract]
    internal class ItemInfos
    {
        /// <summary>
        /// A listing is read page by page: pageToken comes back with each batch of items for the
        /// caller to send on the next request.
        /// </summary>
        [DataMember(Name = "files")]
        public Item[] items;
        [DataMember(Name = "pageToken")]
        public string pageToken;
    }

    [DataContract]
    internal class Item
    {
        /// <summary>
        /// Both timestamps stay raw strings, so any date parsing is up to the caller.
        /// </summary>
        [DataMember(Name = "cTime")]
        public string createdTime;
        [DataMember(Name = "id")]
        public string id;
        [DataMember(Name = "mimeType")]
        public string mimeType;
        [DataMember(Name = "mTime")]
        public string lastModifiedTime;
        [DataMember(Name = "name")]
        public string name;
        [DataMember(Name = "parentID")]
        public string parentId;
        /// <summary>
        /// A long, so file sizes above int.MaxValue (2,147,483,647 bytes) still fit.
        /// </summary>
        [DataMember(Name = "size")]
        public long size;
        [DataMember(Name = "eTag")]
        public string eTag;
        /// <summary>
        /// Image and Video have the same shape, and either stays null when the item has no such
        /// key.
        /// </summary>
        [DataMember(Name = "image")]
        public Image image;
        [DataMember(Name = "video")]
        public Video video;
    }

    [DataContract]
    internal class Image
    {
        [DataMember(Name = "height")]
        public int height;
        [DataMember(Name = "width")]
        public int width;
    }

    [DataContract]
    internal class Video
    {
        [DataMember(Name = "height")]
        public int height;
        [DataMember(Name = "width")]
        public int width;
    }

    [DataContract]
    internal class Match
    {
        /// <summary>
        /// Each search match wraps its item under a "file" key, so results are read as
        /// matches[i].item.
        /// </summary>
        [DataMember(Name = "file")]
        public Item item;
    }

    [DataContract]
    internal class SearchResult
    {
        [DataMember(Name = "matches")]
        public Match[] matches;
        [DataMember(Name = "pageToken")]
        public string pageToken;
    }

    [DataContract]
    internal class ShareResponse
    {
        /// <summary>
        /// Both members are declared, so callers check which one the response filled.
        /// </summary>
        [DataMember(Name = "data")]
        public ShareItemInfo shareInfo;

        [DataMember(Name = "error")]
        public string error;
    }

    [DataContract]
    internal class ShareItemInfo
    {
        [DataMember(Name = "shareId")]
        public string shareId;

        [DataMember(Name = "url")]
        public string url;

        [DataMember(Name = "userIds")]
        public string[] userIds;

        [DataMember(Name = "authId")]
        public string authId;
    }

    [DataContract]
    internal class AccessToken
    {
        /// <summary>
        /// Both tokens are read straight into MelveRix, so they are never held in a plain string
        /// field here.
        /// </summary>
        [DataMember(Name = "access_token")]
        public SecureStringOperations.MelveRix accessToken;
        /// <summary>
        /// A plain int taken as-is from "expires_in"; no expiry time is computed here.
        /// </summary>
        [DataMember(Name = "expires_in")]
        public int expireTime;
        [DataMember(Name = "refresh_token")]
        public SecureStringOperations.MelveRix refreshToken;
    }

    [DataContract]
    internal class Error
    {
        [DataMember(Name = "label")]
        public string label;
        [DataMember(Name = "message")]
        public string message;
    }

    //resumable upload context to upload resumableUpload
    internal class ResumableUploadContext
    {
        internal string itemId;
        internal long length;
        internal long offset;

        /// <summary>
        /// The parameter order (id, offset, length) differs from the field order, so a call such as
        /// new ResumableUploadContext("a", 0, 100) sets offset 0 and length 100.
        /// </summary>
        public ResumableUploadContext(string id, long offset, long length)
        {
            this.itemId = id;
            this.offset = offset;
            this.length = length;
        }
    }
}
