namespace CloudStorageService.TeamsSharePoint
{
    using CloudStorageService.OAuth2;

    /// <summary>
    /// Sign-in settings for Teams files. The service asks for its token by resource (Graph, see
    /// TeamsSharePointService.GetExtraAuthParam), which the organisation sign-in endpoints take.
    /// </summary>
    internal static class TeamsSharePointOAuth2
    {
        private static readonly string AuthURL = ServiceEndpoint.Map("TEAMSSHAREPOINT_BASE_URL", "https://login.microsoftonline.com/common/oauth2/authorize");
        private static readonly string TokenURL = ServiceEndpoint.Map("TEAMSSHAREPOINT_BASE_URL", "https://login.microsoftonline.com/common/oauth2/token");

        /// <summary>
        /// A refresh token is returned only with offline access; the files of the joined teams
        /// need read/write access to every file the user can reach and read access to the groups.
        /// </summary>
        private static readonly string[] Scopes = { "offline_access", "files.readwrite.all", "group.read.all" };

        public static OAuth2Config CreateConfig(string clientId, char[] secret, string callbackURL)
        {
            var secString = SecureStringOperations.MelveRix.CharArrayToMelveRix(secret);
            // The sign-in endpoint also serves as the logout address; the browser is an external
            // one and the handler picks the local callback port.
            return new OAuth2Config(AuthURL, TokenURL, AuthURL, callbackURL, clientId, secString, Scopes,
                UploadScope.UpdateAccessScope | UploadScope.UpdateContentScope | UploadScope.UpdateCreationScope,
                DownloadScope.ReadAccessScope | DownloadScope.ReadContentScope | DownloadScope.ReadMetadataScope,
                true, -1);
        }
    }
}
