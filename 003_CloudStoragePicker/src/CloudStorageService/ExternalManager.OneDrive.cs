namespace CloudStorageService
{
    public static partial class ExternalManager
    {
        public static partial class ExternalTransfer
        {
            /// <summary>
            /// A download of the given address (OneDrive's pre-authenticated download links).
            /// </summary>
            public static IExternalDownloader CreateExternalDownloader(string url)
            {
                return CreateExternalDownloader(url.CreateHttpWebRequestWithTimeout());
            }
        }
    }
}
