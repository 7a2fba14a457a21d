using System;
using SecureStringOperations;

namespace CloudStorageService.OAuth2
{
    /// <summary>
    /// The OneDrive form of the config: after the scopes come the file rights the sign-in asks
    /// for, whether the browser is an external one, and the local callback port.
    /// </summary>
    public partial class OAuth2Config
    {
        public readonly UploadScope uploadScope;
        public readonly DownloadScope downloadScope;

        /// <summary>
        /// The sign-in window keeps the handler's own size (0 x 0).
        /// </summary>
        public OAuth2Config(string authTokenURL, string authAccessTokenURL, string authLogoutURL, string callbackURL,
            string clientId, MelveRix clientSecret, string[] scopes,
            UploadScope uploadScope, DownloadScope downloadScope, bool external, int localPort)
            : this(authTokenURL, authAccessTokenURL, authLogoutURL, callbackURL, clientId, clientSecret, scopes,
                  0, 0, external, localPort)
        {
            this.uploadScope = uploadScope;
            this.downloadScope = downloadScope;
        }
    }

    /// <summary>
    /// What a signed-in service may change in the files.
    /// </summary>
    [Flags]
    public enum UploadScope
    {
        None = 0,
        UpdateAccessScope = 1 << 0,
        UpdateContentScope = 1 << 1,
        UpdateCreationScope = 1 << 2,
    }

    /// <summary>
    /// What a signed-in service may read of the files.
    /// </summary>
    [Flags]
    public enum DownloadScope
    {
        None = 0,
        ReadAccessScope = 1 << 0,
        ReadContentScope = 1 << 1,
        ReadMetadataScope = 1 << 2,
    }
}
