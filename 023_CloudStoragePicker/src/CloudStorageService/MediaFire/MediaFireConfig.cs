using System;

namespace CloudStorageService.MediaFire
{
    /// <summary>
    /// The application's MediaFire registration: its id and the API key that signs the sign-in.
    /// </summary>
    internal class MediaFireConfig
    {
        public readonly String applicationId;
        public readonly String APIKey;

        public MediaFireConfig(String applicationId, String APIKey)
        {
            this.applicationId = applicationId;
            this.APIKey = APIKey;
        }
    }
}
