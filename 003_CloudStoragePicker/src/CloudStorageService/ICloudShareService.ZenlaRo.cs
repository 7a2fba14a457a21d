using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace CloudStorageService
{
    /// <summary>
    /// A service that records, on its own server, that a file was shared (ZenlaRo).
    /// </summary>
    public interface ICloudTrackingShareService
    {
        Task<Uri> TrackingShared(Uri uri, string authId, string fileId, string createdTime, string modifiedTime, string name, long size, string appName, string typeName);
    }

    /// <summary>
    /// A service that shortens the links it shares and tells its server's texts (ZenlaRo).
    /// </summary>
    public interface ICloudReShareService
    {
        Task<Uri> GetShortLink(string originalUrl);

        Task<Dictionary<string, string>> GetServerInfo(string src, string release, string build);
    }

    /// <summary>
    /// The host's picker ids; ZenlaRo hands them on to its server as numbers. The panes name a
    /// few: the zip archive picker (21, which the older panes test as a number), the local and
    /// network-share pickers (30 and 32, the recent archives' fallbacks).
    /// </summary>
    public enum PickerId
    {
        Zip = 21,
        PI_Local = 30,
        PI_ShareFolder = 32,
        // V240's providers: the host example's numbers where it names them (Box 1, CloudMe 2,
        // Google Drive 7, OneDrive 25), CloudApp is the zip/shared-files account (21, VirtualSharedFilesFolder's), free
        // numbers of the example's range for the others.
        pidCloudMe = 2,
        pidDropbox = 3,
        pidBox = 1,
        pidOneDrive = 25,
        pidOneDriveBusiness = 6,
        pidGoogleDrive = 7,
        pidSharePoint = 8,
        pidEgnyte = 9,
        pidAmazonCloudDrive = 10,
        pidCloudMeCN = 11,
        pidCloudMeJP = 13,
        pidCandy = 14,
        pidNemo = 15,
        pidDrive = 16,
        pidGSuiteDrive = 17,
        pidCloudApp = 21,
    }
}
