/*
 * Data contracts for the JSON replies from the Drive about endpoint and the user-info endpoint.
 * Each DataMember Name must match the JSON key exactly, because the serializer maps by that name
 * and not by the C# field name.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Net.Http;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Net.Http.Headers;
using System.Runtime.ExceptionServices;

namespace CloudStorageService.GoogleDrive
{
    [DataContract]
    struct StorageQuota
    {
        /// <summary>
        /// GoogleDriveService.GetQuota treats a limit of zero or less as having no fixed total.
        /// When usage exceeds the limit, it clamps usage down to the limit.
        /// </summary>
        [DataMember(Name = "limit")]
        public long limit;
        [DataMember(Name = "usage")]
        public long usage;
        [DataMember(Name = "usageInDrive")]
        public long usageInDrive;
        [DataMember(Name = "usageInDriveTrash")]
        public long usageInDriveTrash;
    }

    [DataContract]
    struct About
    {
        [DataMember(Name = "storageQuota")]
        public StorageQuota storageQuota;
        [DataMember(Name = "maxImportSizes")]
        public Dictionary<string, long> maxImportSizes;
        [DataMember(Name = "maxUploadSize")]
        public long maxUploadSize;
    }

    [DataContract]
    struct User
    {
        /// <summary>
        /// GetAccountInfo maps sub to userId, name to userName and locale to countryId.
        /// </summary>
        [DataMember(Name = "sub")]
        public string sub;
        [DataMember(Name = "email")]
        public string email;
        [DataMember(Name = "name")]
        public string name;
        [DataMember(Name = "locale")]
        public string locale;
    }
}
