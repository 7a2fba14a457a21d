/*
 * Declares the data-contract classes that Drive's JSON responses are read into, with each
 * DataMember name matching a JSON key. It also declares a lookup table that picks the export
 * format for Google-native documents. File carries the fields GoogleDriveEntry caches, FileList
 * wraps a page of them, and Error, ErrorInfo and SpecificError hold the nested error body.
 * GoogleDriveDocExportLinksConfig chains three dictionaries: native MIME type to ordered format
 * names, format name to file extension, and format name to export MIME type. Only the first format
 * in each list is used.
 */
using CloudStorageService.OAuth2;
using System;
using System.Runtime.Serialization;
using System.Collections.Generic;

namespace CloudStorageService.GoogleDrive
{
    /// <summary>
    /// Permission flags the server reports for the current user on one file.
    /// </summary>
    [DataContract]
    class Capabilities
    {
        [DataMember(Name = "canEdit")]
        public bool canEdit;

        [DataMember(Name = "canComment")]
        public bool canComment;

        [DataMember(Name = "canShare")]
        public bool canShare;

        [DataMember(Name = "canCopy")]
        public bool canCopy;

        [DataMember(Name = "canReadRevisions")]
        public bool canReadRevisions;
    }

    /// <summary>
    /// One Drive item. Missing JSON keys leave the bools false, size at 0 and the references null.
    /// </summary>
    [DataContract]
    class File
    {
        [DataMember(Name = "id")]
        public string id;

        [DataMember(Name = "name")]
        public string name;
        
        [DataMember(Name = "mimeType")]
        public string mimeType;

        /// <summary>
        /// Load treats a true value as "not found".
        /// </summary>
        [DataMember(Name = "trashed")]
        public bool trashed;

        /// <summary>
        /// Parent folder ids. Only the first is used when an entry's missing parent is filled in.
        /// </summary>
        [DataMember(Name = "parents")]
        public string[] parents;

        [DataMember(Name = "thumbnailLink")]
        public Uri thumbnailLink;

        /// <summary>
        /// Timestamps stay as strings and are parsed with Convert.ToDateTime in GoogleDriveEntry.
        /// </summary>
        [DataMember(Name = "createdTime")]
        public string createdTime;

        [DataMember(Name = "modifiedTime")]
        public string modifiedTime;
        
        [DataMember(Name = "sharedWithMeTime")]
        public string sharedWithMeTime;

        /// <summary>
        /// When false, the shared link is requested as for a file owned by someone else.
        /// </summary>
        [DataMember(Name = "ownedByMe")]
        public bool ownedByMe;

        [DataMember(Name = "copyRequiresWriterPermission")]
        public bool copyRequiresWriterPermission;
        
        [DataMember(Name = "size")]
        public long size;

        [DataMember(Name = "capabilities")]
        public Capabilities capabilities;

        [DataMember(Name = "imageMediaMetadata")]
        public ImageMediaMetadata imageMediaMetadata;

        [DataMember(Name = "shared")]
        public bool shared;

        /// <summary>
        /// Combined with id as "id/key" for later requests; null when the server sends none.
        /// </summary>
        [DataMember(Name = "resourceKey")]
        public string resourceKey;

        [DataMember(Name = "webViewLink")]
        public string webViewLink;
    }

    [DataContract]
    class FileList
    {
        [DataMember(Name = "kind")]
        public string kind;

        /// <summary>
        /// Token for the next page of results; absent on the last page.
        /// </summary>
        [DataMember(Name = "nextPageToken")]
        public string nextPageToken;

        [DataMember(Name = "files")]
        public File[] files;
    }
    
    [DataContract]
    class ImageMediaMetadata
    {
        [DataMember(Name = "width")]
        public int width;

        [DataMember(Name = "height")]
        public int height;

        /// <summary>
        /// Photo time text, which GetDateTaken splits on a space and then on colons.
        /// </summary>
        [DataMember(Name = "time")]
        public string time;
    }

    [DataContract]
    class Error
    {
        /// <summary>
        /// The error body nests everything under the "error" key, hence this wrapper.
        /// </summary>
        [DataMember(Name = "error")]
        public ErrorInfo error;
    }

    [DataContract]
    class ErrorInfo
    {
        [DataMember(Name = "code")]
        public int code;

        [DataMember(Name = "message")]
        public string message;

        [DataMember(Name = "errors")]
        public SpecificError[] errors;
    }

    [DataContract]
    class SpecificError
    {
        [DataMember(Name = "domain")]
        public string domain;

        [DataMember(Name = "reason")]
        public string reason;

        [DataMember(Name = "message")]
        public string message;
    }

    /// <summary>
    /// Maps a Google-native document type to the format it is downloaded as.
    /// </summary>
    internal class GoogleDriveDocExportLinksConfig
    {
        /// <summary>
        /// Native MIME type to export format names. Order matters, because only index 0 is ever
        /// used.
        /// </summary>
        private Dictionary<string, string[]> _exportLinksConfig;
        /// <summary>
        /// Format name to the file extension for the download.
        /// </summary>
        private Dictionary<string, string> _exportDocumentType;
        /// <summary>
        /// Format name to the MIME type requested from the export endpoint.
        /// </summary>
        private Dictionary<string, string> _exportConvert;

        public GoogleDriveDocExportLinksConfig()
        {
            // Forms and spreadsheets share the same list, so both export as xlsx.
            _exportLinksConfig = new Dictionary<string, string[]>()
            {
                {
                    @"application/vnd.google-apps.document",new[] { "MicrosoftWord", "OpenDocument", "HTML", "RTF", "TEXT","PDF" }
                },
                {
                    @"application/vnd.google-apps.presentation",new[] { "PowerPoint", "TEXT","PDF" }
                },
                {
                    @"application/vnd.google-apps.drawing",new[] { "PNG", "JPEG","SVG","PDF" }
                },
                {
                    @"application/vnd.google-apps.form",new[] { "MicrosoftExcel", "OpenOfficeSpreadsheet","PDF" }
                },
                {
                    @"application/vnd.google-apps.spreadsheet",new[] { "MicrosoftExcel", "OpenOfficeSpreadsheet","PDF" }
                },
            };
            _exportDocumentType = new Dictionary<string, string>()
            {
                { "MicrosoftWord", "docx"},
                { "MicrosoftExcel", "xlsx"},
                { "PowerPoint", "pptx"},
                { "OpenDocument", "odt"},
                { "OpenOfficeSpreadsheet", "ods"},
                { "TEXT", "txt"},
                { "RTF", "rtf"},
                { "HTML", "html"},
                { "PDF", "pdf"},
                { "PNG", "png"},
                { "JPEG", "jpeg"},
                { "SVG", "svg"},
            };
            _exportConvert = new Dictionary<string, string>()
            {
                { "MicrosoftWord", "application/vnd.openxmlformats-officedocument.wordprocessingml.document"},
                { "MicrosoftExcel", "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet"},
                { "PowerPoint", "application/vnd.openxmlformats-officedocument.presentationml.presentation"},
                { "OpenDocument", "application/vnd.oasis.opendocument.text"},
                { "OpenOfficeSpreadsheet", "application/x-vnd.oasis.opendocument.spreadsheet"},
                { "TEXT", "text/plain"},
                { "RTF", "application/rtf"},
                { "HTML", "text/html"},
                { "PDF", "application/pdf"},
                { "PNG", "image/png"},
                { "JPEG", "image/jpeg"},
                { "SVG", "image/svg+xml"},
            };
        }

        /// <summary>
        /// Callers can check this first, because the lookups below index into a null array for any
        /// type that isn't listed.
        /// </summary>
        public bool ValidateMimeType(string mimeType)
        {
            return _exportLinksConfig.ContainsKey(mimeType);
        }

        /// <summary>
        /// Extension of the first export format. For example, a spreadsheet maps to MicrosoftExcel
        /// and so to "xlsx". An unlisted type leaves exportTypes null, and the index below throws.
        /// </summary>
        public string GetDocumentType(string mineType)
        {
            string documentType = null;
            var exportTypes = GetExportTypes(mineType);
            _exportDocumentType.TryGetValue(exportTypes[0], out documentType);

            return documentType;
        }

        /// <summary>
        /// Builds the export URL for the first format: a document with id "abc" gives URL +
        /// "/abc/export?mimeType=" followed by the Word MIME type.
        /// </summary>
        public string GetDownloadUrlForGoogleDoc(string mineType, string id)
        {
            string convert = null;
            var exportTypes = GetExportTypes(mineType);
            _exportConvert.TryGetValue(exportTypes[0], out convert);
            return GoogleDriveAPI.URL + "/" + id + "/export?mimeType=" + convert;
        }

        /// <summary>
        /// Returns null for a type that isn't listed.
        /// </summary>
        private string[] GetExportTypes(string mineType)
        {
            string[] exportTypes = null;
            _exportLinksConfig.TryGetValue(mineType, out exportTypes);
            return exportTypes;
        }
    }

}
