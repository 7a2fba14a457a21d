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
    }
}
