using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using CloudStorageService.Shared;

namespace CloudStorageService.SFTP
{
    /// <summary>
    /// Represents a file in an SFTP cloud storage service.
    /// </summary>
    internal class SFTPFile : SFTPEntry, ICloudFile, ICloudFileReadWrite
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SFTPFile"/> class.
        /// </summary>
        /// <param name="id">The identifier of the file.</param>
        /// <param name="service">The cloud storage service associated with the file.</param>
        public SFTPFile(String id, SFTPService service)
            : base(id, service)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SFTPFile"/> class.
        /// </summary>
        /// <param name="fileInfo">The SFTP file information object.</param>
        /// <param name="service">The cloud storage service associated with the file.</param>
        public SFTPFile(SFTPFileInfo fileInfo, SFTPService service)
            : base(fileInfo, service)
        {
            // The listing record already carries the size, so this entry starts out loaded and
            // needs no separate metadata fetch.
            this._size = fileInfo.Size;
            this._loaded = true;
        }

        /// <summary>
        /// Set either from a listing record or by OnLoad. It stays 0 until one of them has run.
        /// </summary>
        private long _size;

        /// <summary>
        /// Gets the size of the file in bytes.
        /// </summary>
        public long FileSize
        {
            get
            {
                return _size;
            }
        }

        /// <summary>
        /// Loads the file metadata.
        /// </summary>
        /// <param name="name">The name of the file.</param>
        /// <param name="modifiedDate">The last modified date of the file.</param>
        /// <param name="size">The size of the file in bytes.</param>
        protected override void OnLoad(String name, DateTime modifiedDate, long size)
        {
            base.OnLoad(name, modifiedDate, size);
            // The base class keeps the name and date. The size is kept here because only files
            // carry one.
            this._size = size;
        }

        /// <summary>
        /// Gets the capabilities of the file.
        /// </summary>
        public override EntryCapability Capability
        {
            get
            {
                // Every capability except sharing and thumbnails.
                return (EntryCapability.All & ~(EntryCapability.Share | EntryCapability.Thumbnail));
            }
        }

        /// <summary>
        /// Deletes the file.
        /// </summary>
        /// <param name="cancellationToken">Token to monitor for cancellation requests.</param>
        /// <returns>A task that represents the asynchronous deletion operation.</returns>
        public override Task Delete(CancellationToken cancellationToken = default(CancellationToken))
        {
            // ContinueWith with no options runs after success, fault or cancellation alike, so
            // _loaded is cleared whatever the delete's outcome; that outcome is then handed on.
            return SFTPAPI.DeleteFile(this._id, this._service, cancellationToken).ContinueWith(task =>
            {
                this._loaded = false;
                return task;
            }).Unwrap();
        }

        /// <summary>
        /// Renames the file.
        /// </summary>
        /// <param name="name">The new name of the file.</param>
        /// <returns>A task that represents the asynchronous rename operation.</returns>
        public override Task<ICloudEntry> Rename(string name)
        {
            // Names longer than 255 characters are refused as a faulted task before any server
            // call is made.
            if (name.Length > 255)
            {
                return Task<ICloudEntry>.Factory.FaultedTask(new CloudNameTooLongException(null));
            }

            return Task<ICloudEntry>.Factory.StartNewTCS(tcs =>
            {
                // The new path keeps everything up to and including the last '/' of the current
                // id, then appends the new name. For example, "docs/a.txt" renamed to "b.txt"
                // becomes "docs/b.txt". An id with no '/' gives index -1, so the prefix is empty
                // and the new path is just the name.
                SFTPAPI.Rename(this._id, this._id.Substring(0, this._id.LastIndexOf('/') + 1) + name, this._service).ContinueWithTCS(tcs, () =>
                {
                    // The renamed entry copies the cached name, date and size and is marked
                    // loaded, so callers see it without another metadata request.
                    var entry = new SFTPFile(ChildId(((ICloudEntry)this.Parent).Id, name), this._service);
                    entry._name = name;
                    entry._modified_date = this._modified_date;
                    entry._size = this._size;
                    entry._loaded = true;
                    tcs.TrySetResult(entry);
                });
            });
        }

        /// <summary>
        /// Moves the file to another folder.
        /// </summary>
        /// <param name="folder">The destination folder.</param>
        /// <returns>A task that represents the asynchronous move operation.</returns>
        public override Task<ICloudEntry> Move(ICloudFolder folder)
        {
            return Task<ICloudEntry>.Factory.StartNewTCS(tcs =>
            {
                // Moving keeps the current name. The destination path is the folder id, a '/',
                // then the name (the name alone in the root).
                SFTPAPI.Rename(this._id, ChildId(((ICloudEntry)folder).Id, _name), this._service).ContinueWithTCS(tcs, () =>
                {
                    // This instance no longer names an existing path. The returned entry is built
                    // from the id alone and, unlike Rename, gets no cached metadata.
                    _loaded = false;
                    String folderId = ChildId(((ICloudEntry)folder).Id, _name);
                    tcs.TrySetResult(new SFTPFile(folderId, _service));
                });
            });
        }

        /// <summary>
        /// Copies the file to another folder.
        /// </summary>
        /// <param name="folder">The destination folder.</param>
        /// <returns>A task that represents the asynchronous copy operation.</returns>
        public override Task<ICloudEntry> Copy(ICloudFolder folder)
        {
            return this.Copy(((ICloudEntry)folder).Id);
        }

        /// <summary>
        /// Copies the file to another folder.
        /// </summary>
        /// <param name="destFolderId">The ID of the destination folder.</param>
        /// <returns>A task that represents the asynchronous copy operation.</returns>
        private Task<ICloudEntry> Copy(String destFolderId)
        {
            return Task<ICloudEntry>.Factory.StartNewTCS(tcs =>
            {
                // This overload keeps the original Name at the destination and passes no
                // cancellation token to the copy.
                SFTPAPI.CopyFile(this._id, ChildId(destFolderId, this.Name), this._service).ContinueWithTCS(tcs, () =>
                {
                    tcs.TrySetResult(new SFTPFile(ChildId(destFolderId, this.Name), this._service));
                });
            });
        }

        /// <summary>
        /// Moves the file to another folder with a new name.
        /// </summary>
        /// <param name="folder">The destination folder.</param>
        /// <param name="name">The new name of the file.</param>
        /// <param name="cancellationToken">Token to monitor for cancellation requests.</param>
        /// <returns>A task that represents the asynchronous move operation.</returns>
        public override Task<ICloudEntry> Move(ICloudFolder folder, String name, CancellationToken cancellationToken = default(CancellationToken))
        {
            // A null or empty name keeps the file's current name.
            name = String.IsNullOrEmpty(name) ? this.Name : name;

            return Task<ICloudEntry>.Factory.StartNewTCS(tcs =>
            {
                SFTPAPI.Rename(this._id, ChildId(((ICloudEntry)folder).Id, name), this._service).ContinueWithTCS(tcs, () =>
                {
                    _loaded = false;
                    String folderId = ChildId(((ICloudEntry)folder).Id, name);
                    tcs.TrySetResult(new SFTPFile(folderId, _service));
                });
            });
        }

        /// <summary>
        /// Copies the file to another folder with a new name.
        /// </summary>
        /// <param name="folder">The destination folder.</param>
        /// <param name="name">The new name of the file.</param>
        /// <param name="cancellationToken">Token to monitor for cancellation requests.</param>
        /// <returns>A task that represents the asynchronous copy operation.</returns>
        public override Task<ICloudEntry> Copy(ICloudFolder folder, String name, CancellationToken cancellationToken = default(CancellationToken))
        {
            name = String.IsNullOrEmpty(name) ? this.Name : name;
            return this.Copy(((ICloudEntry)folder).Id, name, cancellationToken);
        }

        /// <summary>
        /// Copies the file to another folder with a new name.
        /// </summary>
        /// <param name="destFolderId">The ID of the destination folder.</param>
        /// <param name="name">The new name of the file.</param>
        /// <param name="cancellationToken">Token to monitor for cancellation requests.</param>
        /// <returns>A task that represents the asynchronous copy operation.</returns>
        private Task<ICloudEntry> Copy(String destFolderId, String name, CancellationToken cancellationToken = default(CancellationToken))
        {
            return Task<ICloudEntry>.Factory.StartNewTCS(tcs =>
            {
                // Only this overload forwards the cancellation token to the server-side copy.
                SFTPAPI.CopyFile(this._id, ChildId(destFolderId, name), this._service, cancellationToken).ContinueWithTCS(tcs, () =>
                {
                    tcs.TrySetResult(new SFTPFile(ChildId(destFolderId, name), this._service));
                });
            });
        }

        /// <summary>
        /// Reads a portion of the file stream.
        /// </summary>
        /// <param name="readAction">The delegate that performs the reading action from the file stream.</param>
        /// <param name="rangeOffset">The offset within the file stream to start reading from.</param>
        /// <param name="rangeSize">The number of bytes to read from the file stream.</param>
        /// <param name="cancellationToken">Token to monitor for cancellation requests.</param>
        /// <returns>A task that represents the asynchronous read operation.</returns>
        public Task ReadStream(Func<long, Stream, Task> readAction, long rangeOffset, long rangeSize, CancellationToken cancellationToken)
        {
            // Offset and size are passed through unchanged. The read delegate is invoked by the
            // download rather than here.
            return SFTPAPI.Download(this._id, rangeOffset, rangeSize, readAction, this._service, cancellationToken);
        }

        /// <summary>
        /// Writes data to the file stream.
        /// </summary>
        /// <param name="length">The total length of the file stream.</param>
        /// <param name="writeAction">The delegate that performs the writing action to the file stream.</param>
        /// <param name="cancellationToken">Token to monitor for cancellation requests.</param>
        /// <returns>A task that represents the asynchronous write operation.</returns>
        public Task<ICloudFile> WriteStream(long length, Func<long, Stream, Task> writeAction, CancellationToken cancellationToken)
        {
            return Task<ICloudFile>.Factory.StartNewTCS(tcs =>
            {
                // The same instance is returned after the upload. Nothing here updates its cached
                // size or date.
                SFTPAPI.Upload(this._id, length, writeAction, this._service, cancellationToken).ContinueWithTCS(tcs, () =>
                {
                    tcs.TrySetResult(this);
                });
            });
        }
    }
}
