using System;
using System.IO;

namespace CloudStorageService.NASCloud
{
    /// <summary>
    /// The device cannot scale this item to a thumbnail (yet); the thumbnail is asked for again.
    /// </summary>
    public class UnsupportedTypeToResizeException : IOException, ICloudException
    {
        public UnsupportedTypeToResizeException(string message) : base(message) { }
    }

    /// <summary>
    /// The account has no WD device connected to it; the message names the account.
    /// </summary>
    public class NasNoDeviceConnectedException : IOException, ICloudException
    {
        public NasNoDeviceConnectedException(string email) : base(email) { }
    }
}
