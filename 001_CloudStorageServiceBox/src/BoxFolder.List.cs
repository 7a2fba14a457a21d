/*
 * Implements a folder's listing and creation calls: each one asks the service for Box JSON and
 * wraps the answer in BoxFolder, BoxFile or the type CreateBoxEntry picks, with this folder as the
 * parent.
 */
using System.Threading;
using System.Threading.Tasks;

namespace CloudStorageService.Box
{
    /// <summary>
    /// The ICloudFolder members: listing and creating go through the service like the rest of
    /// the folder's calls.
    /// </summary>
    internal partial class BoxFolder
    {
        public Task<ICloudEntry[]> List(CancellationToken cancellationToken = default(CancellationToken))
        {
            return Task<ICloudEntry[]>.Factory.StartNewTCS(tcs =>
            {
                // Every File in the collection becomes an entry in the same order. Failures go to
                // CloudFileNotFoundHandler instead of passing straight through.
                _service.ListFolder(_id, cancellationToken).ContinueWithExceptionHandlerTCS(tcs, collection =>
                {
                    var entries = new ICloudEntry[collection.files.Length];
                    for (int i = 0; i < entries.Length; i++)
                        entries[i] = BoxEntry.CreateBoxEntry(collection.files[i], this, _service);
                    tcs.TrySetResult(entries);
                }, (ptcs, exception) => CloudFileNotFoundHandler(ptcs, exception));
            });
        }

        public Task<ICloudFolder> CreateFolder(string name, CancellationToken cancellationToken)
        {
            return Task<ICloudFolder>.Factory.StartNewTCS(tcs =>
            {
                // Failures from the service call pass to tcs as they are, with no handler of their
                // own.
                _service.CreateFolder(name, _id, cancellationToken).ContinueWithTCS(tcs, folder =>
                {
                    tcs.TrySetResult(new BoxFolder(folder, this, _service));
                });
            });
        }

        /// <summary>
        /// An empty file; its content is written through the file's WriteStream.
        /// </summary>
        public Task<ICloudFile> CreateFile(string name, CancellationToken cancellationToken)
        {
            return Task<ICloudFile>.Factory.StartNewTCS(tcs =>
            {
                // The upload has length 0 and uses the shared empty write action, so Box receives
                // a file part with no content.
                _service.CreateFile(name, _id, 0, Utils.EmptyDownloadUploadAction, cancellationToken).ContinueWithTCS(tcs, file =>
                {
                    tcs.TrySetResult(new BoxFile(file, this, _service));
                });
            });
        }
    }
}
