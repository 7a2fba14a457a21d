using System;

namespace IMService
{
    /// <summary>
    /// The XMPP stream could not be opened or negotiated, or the server broke the stream.
    /// </summary>
    public class XMPPConnectionException : Exception
    {
        public XMPPConnectionException() { }
        public XMPPConnectionException(string message) : base(message) { }
        public XMPPConnectionException(Exception innerException) : base(null, innerException) { }
    }

    /// <summary>
    /// The XMPP server refused the credentials (SASL failure).
    /// </summary>
    public class XMPPUnauthorizedAccessException : UnauthorizedAccessException
    {
        public XMPPUnauthorizedAccessException() { }
    }

    /// <summary>
    /// TLS failed on a framework older than 4.6 without the TLS update package installed.
    /// </summary>
    public class XMPPUpgradeNetVersionAndDownLoadPatch : XMPPConnectionException
    {
        public XMPPUpgradeNetVersionAndDownLoadPatch() { }
    }

    /// <summary>
    /// TLS failed on a framework older than 4.6.
    /// </summary>
    public class XMPPUpgradeNetVersion : XMPPConnectionException
    {
        public XMPPUpgradeNetVersion() { }
    }

    /// <summary>
    /// TLS failed without the TLS update package installed.
    /// </summary>
    public class XMPPDownLoadPatch : XMPPConnectionException
    {
        public XMPPDownLoadPatch() { }
    }

    /// <summary>
    /// The account's organisation does not allow the app (AADSTS65001).
    /// </summary>
    public class CloudOffice365AccountNoSupportLoginException : UnauthorizedAccessException, ICloudException
    {
        public CloudOffice365AccountNoSupportLoginException() { }
    }

    /// <summary>
    /// Graph refused the user (ErrorInvalidUser): the account lacks the permissions.
    /// </summary>
    public class CloudOffice365LackPermissionsException : UnauthorizedAccessException, ICloudException
    {
        public CloudOffice365LackPermissionsException() { }
    }
}
