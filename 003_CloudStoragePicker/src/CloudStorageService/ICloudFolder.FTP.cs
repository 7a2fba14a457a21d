using System.Threading;
using System.Threading.Tasks;

namespace CloudStorageService
{
    /// <summary>
    /// The short form of ICloudFolder.CreateFolder that the FTP folder copy calls: no cancellation.
    /// </summary>
    public static class CloudFolderExtension
    {
        public static Task<ICloudFolder> CreateFolder(this ICloudFolder folder, string name)
        {
            return folder.CreateFolder(name, CancellationToken.None);
        }
    }
}
