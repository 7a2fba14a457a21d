using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CloudStorageService.Shared;

namespace CloudStorageService.SFTP
{
    /// <summary>
    /// Represents a folder in an SFTP cloud storage service.
    /// </summary>
    internal class SFTPFolder : SFTPEntry, ICloudFolder, ICloudFolderCreateFileWrite, ICloudFolderSearchFiles
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SFTPFolder"/> class.
        /// </summary>
        /// <param name="id">The identifier of the folder.</param>
        /// <param name="service">The cloud storage service associated with the folder.</param>
        public SFTPFolder(String id, SFTPService service)
            : base(id, service)
        {
            // An empty id denotes the root, which has no metadata to load.
            if (id == String.Empty)
            {
                // The root folder
                _loaded = true;
            }
            // Only the local copy is trimmed; the base constructor already received the untrimmed
            // id. After trimming trailing slashes, an id with no '/' at all, such as "home" or
            // "home/", is also treated as top level and marked loaded. "/home" still contains a
            // '/' and is not.
            id = id.TrimEnd('/');
            if (id.LastIndexOf('/') == -1)
            {
                // This folder is root folder
                _loaded = true;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SFTPFolder"/> class.
        /// </summary>
        /// <param name="fileInfo">The SFTP file information object.</param>
        /// <param name="service">The cloud storage service associated with the folder.</param>
        public SFTPFolder(SFTPFileInfo fileInfo, SFTPService service)
            : base(fileInfo, service)
        {
        }

        /// <summary>
        /// Lists the contents of the folder.
        /// </summary>
        /// <param name="cancellationToken">Token to monitor for cancellation requests.</param>
        /// <returns>A task that represents the asynchronous list operation.</returns>
        public Task<ICloudEntry[]> List(CancellationToken cancellationToken = default(CancellationToken))
        {
            return Task<ICloudEntry[]>.Factory.StartNewTCS(tcs =>
            {
                // One entry per record, in listing order. An empty listing yields an empty array.
                SFTPAPI.ListDetails(this._id, this._service, cancellationToken).ContinueWithTCS(tcs, records =>
                {
                    var result = new ICloudEntry[records.Length];
                    for (int x = 0; x < result.Length; x++)
                    {
                        var record = records[x];
                        result[x] = CreateSFTPEntry(record, this._service);
                    }
                    tcs.TrySetResult(result);
                });
            });
        }

        /// <summary>
        /// Gets the capabilities of the folder.
        /// </summary>
        public override EntryCapability Capability
        {
            get
            {
                // A null or empty id is the root. It may only create, create files, copy and
                // paste.
                if (String.IsNullOrEmpty(this._id))
                {
                    // This folder is root folder
                    return EntryCapability.Create | EntryCapability.CreateFile | EntryCapability.Copy | EntryCapability.Paste;
                }
                else
                {
                    // Any non-root folder gets every capability except sharing.
                    return (EntryCapability.All & ~EntryCapability.Share);
                }
            }
        }

        /// <summary>
        /// Gets the search capability of the folder.
        /// </summary>
        public SearchCapability SearchCapability
        {
            get
            {
                // Only name matching is offered, which is all SearchFiles implements.
                return SearchCapability.Name;
            }
        }

        /// <summary>
        /// Creates a new file in the folder.
        /// </summary>
        /// <param name="name">The name of the file.</param>
        /// <param name="cancellationToken">Token to monitor for cancellation requests.</param>
        /// <returns>A task that represents the asynchronous file creation operation.</returns>
        public Task<ICloudFile> CreateFile(String name, CancellationToken cancellationToken)
        {
            return Task<ICloudFile>.Factory.StartNewTCS(tcs =>
            {
                // The child path is the folder id, a '/', then the name (the name alone in the root).
                var subId = ChildId(this._id, name);
                SFTPAPI.CreateFile(subId, this._service).ContinueWithTCS(tcs, () =>
                {
                    ICloudFile file = new SFTPFile(subId, this._service);
                    // The new file is loaded before it is returned, so the caller receives its
                    // metadata. The task completes only after both the create and the load.
                    file.Load().ContinueWithTCS(tcs, () =>
                    {
                        tcs.TrySetResult(file);
                    });
                });
            });
        }

        /// <summary>
        /// Creates a new folder in the current folder.
        /// </summary>
        /// <param name="name">The name of the new folder.</param>
        /// <param name="cancellationToken">Token to monitor for cancellation requests.</param>
        /// <returns>A task that represents the asynchronous operation. The task result contains the created folder.</returns>
        public Task<ICloudFolder> CreateFolder(String name, CancellationToken cancellationToken)
        {
            return Task<ICloudFolder>.Factory.StartNewTCS(tcs =>
            {
                // The child path is the folder id, a '/', then the name (the name alone in the root).
                var subId = ChildId(this._id, name);
                SFTPAPI.Createfolder(subId, this._service).ContinueWithTCS(tcs, () =>
                {
                    ICloudFolder folder = new SFTPFolder(subId, this._service);
                    // As with CreateFile, the folder is loaded before being handed back.
                    folder.Load().ContinueWithTCS(tcs, () =>
                    {
                        tcs.TrySetResult(folder);
                    });
                });
            });
        }

        /// <summary>
        /// Deletes the folder.
        /// </summary>
        /// <param name="cancellationToken">Token to monitor for cancellation requests.</param>
        /// <returns>A task that represents the asynchronous deletion operation.</returns>
        public override Task Delete(CancellationToken cancellationToken = default(CancellationToken))
        {
            // The continuation runs whether or not the removal succeeded, so _loaded is cleared in
            // every case; the removal's own outcome is then handed on.
            return SFTPAPI.RemoveDirectory(this._id, this._service, cancellationToken).ContinueWith(task =>
            {
                this._loaded = false;
                return task;
            }).Unwrap();
        }

        /// <summary>
        /// Renames the folder.
        /// </summary>
        /// <param name="name">The new name of the folder.</param>
        /// <returns>A task that represents the asynchronous rename operation.</returns>
        public override Task<ICloudEntry> Rename(string name)
        {
            // Same 255-character limit as files, checked before any server call.
            if (name.Length > 255)
            {
                return Task<ICloudEntry>.Factory.FaultedTask(new CloudNameTooLongException(null));
            }

            return Task<ICloudEntry>.Factory.StartNewTCS(tcs =>
            {
                // Same path rule as file rename: the prefix up to the last '/' is kept and the new
                // name is appended.
                SFTPAPI.Rename(this._id, this._id.Substring(0, this._id.LastIndexOf('/') + 1) + name, this._service).ContinueWithTCS(tcs, () =>
                {
                    // Folders carry no size, so only the name and date are copied onto the renamed
                    // entry.
                    var entry = new SFTPFolder(ChildId(((ICloudEntry)this.Parent).Id, name), this._service);
                    entry._name = name;
                    entry._modified_date = this._modified_date;
                    entry._loaded = true;
                    tcs.TrySetResult(entry);
                });
            });
        }

        /// <summary>
        /// Moves the folder to another folder.
        /// </summary>
        /// <param name="folder">The destination folder.</param>
        /// <returns>A task that represents the asynchronous move operation.</returns>
        public override Task<ICloudEntry> Move(ICloudFolder folder)
        {
            return Task<ICloudEntry>.Factory.StartNewTCS(tcs =>
            {
                SFTPAPI.Rename(this._id, ChildId(((ICloudEntry)folder).Id, _name), this._service).ContinueWithTCS(tcs, () =>
                {
                    // After the move this instance is stale. The returned folder is built from the
                    // new path alone.
                    _loaded = false;
                    String folderId = ChildId(((ICloudEntry)folder).Id, _name);
                    tcs.TrySetResult(new SFTPFolder(folderId, _service));
                });
            });
        }

        /// <summary>
        /// Copies the folder to another folder.
        /// </summary>
        /// <param name="folder">The destination folder.</param>
        /// <returns>A task that represents the asynchronous copy operation.</returns>
        public override Task<ICloudEntry> Copy(ICloudFolder folder)
        {
            return this.Copy(((ICloudEntry)folder).Id);
        }

        /// <summary>
        /// Copies the folder to another folder.
        /// </summary>
        /// <param name="destFolderId">The ID of the destination folder.</param>
        /// <returns>A task that represents the asynchronous copy operation.</returns>
        private Task<ICloudEntry> Copy(String destFolderId)
        {
            return Task<ICloudEntry>.Factory.StartNewTCS(tcs =>
            {
                var sftpService = this._service;
                // The destination is resolved through the service first. A null result ends the
                // task with CloudFileNotFoundException, and nothing is created.
                var destFolder = sftpService.GetFolderById(destFolderId, null);
                if (destFolder != null)
                {
                    // The target subfolder must exist before any child can be copied into it.
                    // Files then go through CopyFile, and subfolders recurse through this
                    // overload, which keeps each child's own name.
                    destFolder.CreateFolder(this.Name, default(CancellationToken)).ContinueWithTCS(tcs, createdFolder =>
                    {
                        List<Task> copyTasks = new List<Task>();
                        this.List().ContinueWithTCS(tcs, childEntries =>
                        {
                            foreach (var childEntry in childEntries)
                            {
                                if (childEntry is ICloudFile)
                                {
                                    copyTasks.Add(SFTPAPI.CopyFile(childEntry.Id, createdFolder.Id + "/" + childEntry.Name, this._service));
                                }
                                else
                                {
                                    copyTasks.Add(((SFTPFolder)childEntry).Copy(createdFolder.Id));
                                }
                            }
                            // ContinueWhenAll rejects an empty task array, so an empty folder
                            // resolves straight away.
                            if (copyTasks.Count > 0)
                            {
                                // Fires once every child copy has finished; the first failed child
                                // fails the whole copy.
                                Task.Factory.ContinueWhenAllTCS(copyTasks.ToArray(), tcs, () =>
                                {
                                    tcs.TrySetResult(new SFTPFolder(ChildId(destFolderId, this.Name), this._service));
                                });
                            }
                            else
                            {
                                tcs.TrySetResult(new SFTPFolder(ChildId(destFolderId, this.Name), this._service));
                            }
                        });
                    });
                }
                else
                {
                    tcs.TrySetException(new CloudFileNotFoundException(destFolderId));
                }
            });
        }

        /// <summary>
        /// Moves the folder to another folder with a new name.
        /// </summary>
        /// <param name="folder">The destination folder.</param>
        /// <param name="name">The new name of the folder.</param>
        /// <returns>A task that represents the asynchronous move operation.</returns>
        public override Task<ICloudEntry> Move(ICloudFolder folder, String name)
        {
            // A null or empty name keeps the folder's current name.
            name = String.IsNullOrEmpty(name) ? this.Name : name;

            return Task<ICloudEntry>.Factory.StartNewTCS(tcs =>
            {
                SFTPAPI.Rename(this._id, ChildId(((ICloudEntry)folder).Id, name), this._service).ContinueWithTCS(tcs, () =>
                {
                    _loaded = false;
                    String folderId = ChildId(((ICloudEntry)folder).Id, name);
                    tcs.TrySetResult(new SFTPFolder(folderId, _service));
                });
            });
        }

        /// <summary>
        /// Copies the folder to another folder with a new name.
        /// </summary>
        /// <param name="folder">The destination folder.</param>
        /// <param name="name">The new name of the folder.</param>
        /// <returns>A task that represents the asynchronous copy operation.</returns>
        public override Task<ICloudEntry> Copy(ICloudFolder folder, String name)
        {
            // The new name applies only to the top folder. Nested subfolders are copied through
            // the single-argument overload and keep their names.
            name = String.IsNullOrEmpty(name) ? this.Name : name;
            return this.Copy(((ICloudEntry)folder).Id, name);
        }

        /// <summary>
        /// Copies the folder to another folder with a new name.
        /// </summary>
        /// <param name="destFolderId">The ID of the destination folder.</param>
        /// <param name="name">The new name of the folder.</param>
        /// <returns>A task that represents the asynchronous copy operation.</returns>
        private Task<ICloudEntry> Copy(String destFolderId, String name)
        {
            return Task<ICloudEntry>.Factory.StartNewTCS(tcs =>
            {
                var sftpService = this._service;
                var destFolder = sftpService.GetFolderById(destFolderId, null);
                if (destFolder != null)
                {
                    destFolder.CreateFolder(name, default(CancellationToken)).ContinueWithTCS(tcs, createdFolder =>
                    {
                        List<Task> copyTasks = new List<Task>();
                        this.List().ContinueWithTCS(tcs, childEntries =>
                        {
                            foreach (var childEntry in childEntries)
                            {
                                if (childEntry is ICloudFile)
                                {
                                    copyTasks.Add(SFTPAPI.CopyFile(childEntry.Id, createdFolder.Id + "/" + childEntry.Name, this._service));
                                }
                                else
                                {
                                    copyTasks.Add(((SFTPFolder)childEntry).Copy(createdFolder.Id));
                                }
                            }
                            if (copyTasks.Count > 0)
                            {
                                Task.Factory.ContinueWhenAllTCS(copyTasks.ToArray(), tcs, () =>
                                {
                                    tcs.TrySetResult(new SFTPFolder(ChildId(destFolderId, name), this._service));
                                });
                            }
                            else
                            {
                                tcs.TrySetResult(new SFTPFolder(ChildId(destFolderId, name), this._service));
                            }
                        });
                    });
                }
                else
                {
                    tcs.TrySetException(new CloudFileNotFoundException(destFolderId));
                }
            });
        }

        /// <summary>
        /// Creates a new file in the folder and writes the initial data to it.
        /// </summary>
        /// <param name="name">The name of the file to create.</param>
        /// <param name="length">The length of the initial data to write.</param>
        /// <param name="writeAction">The action to write the initial data to the file stream.</param>
        /// <param name="cancellationToken">Token to monitor for cancellation requests.</param>
        /// <returns>A task that represents the asynchronous create file and write operation.</returns>
        public Task<ICloudFile> CreateFileWriteStream(string name, long length, Func<long, Stream, Task> writeAction, CancellationToken cancellationToken)
        {
            return Task<ICloudFile>.Factory.StartNewTCS(tcs =>
            {
                // At the root (empty id) the name is used alone, so the path gets no leading '/'.
                var fileID = (this._id.Length == 0) ? name : this._id + "/" + name;
                SFTPAPI.Upload(fileID, length, writeAction, this._service, cancellationToken).ContinueWithTCS(tcs, () =>
                {
                    // The result is built from the path only and carries no loaded metadata.
                    tcs.TrySetResult(new SFTPFile(fileID, this._service));
                });
            });
        }

        /// <summary>
        /// Asynchronously searches for files in the folder.
        /// </summary>
        /// <param name="name">The name of the file to search for.</param>
        /// <param name="searchOptions">The options for the file search.</param>
        /// <param name="enumCloudEntryVirtualizationAction">The action to perform for UI virtualization of the found entries.</param>
        /// <param name="cancellationToken">Token to monitor for cancellation requests.</param>
        /// <returns>A task that represents the asynchronous search operation. The task result contains an array of found entries.</returns>
        public Task<ICloudEntry[]> SearchFiles(String name, SearchOptions searchOptions, Action<ICloudEntry[]> enumCloudEntryVirtualizationAction,
            CancellationToken cancellationToken = default(CancellationToken))
        {
            // Only the direct children returned by List are searched. Subfolders are not descended
            // into.
            return Task<ICloudEntry[]>.Factory.StartNewTCS(tcs =>
            {
                this.List(cancellationToken).ContinueWithTCS(tcs, list =>
                {
                    List<ICloudEntry> res = new List<ICloudEntry>();
                    foreach (var item in list)
                    {
                        // Case-insensitive substring match, so "report" finds "Q1 Report.TXT". An
                        // empty search name matches every entry.
                        if (item.Name.ToLower().Contains(name.ToLower()))
                        {
                            res.Add(item);
                        }
                    }
                    // When given, the callback receives the matches before the task completes. A
                    // null callback is skipped.
                    enumCloudEntryVirtualizationAction?.Invoke(res.ToArray());
                    tcs.TrySetResult(res.ToArray());
                });
            });
        }
    }
}
