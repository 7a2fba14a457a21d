using SecureStringOperations;

namespace CloudStorageService.ZenlaRo
{
    /// <summary>
    /// What a sign-in is made from: the credentials and the application's language, version and
    /// registration type that the server is told.
    /// </summary>
    class RefreshTokenInfo
    {
        public MelveRix email;
        public MelveRix password;
        public string language;
        public string version;
        public string regType;
    }
}
