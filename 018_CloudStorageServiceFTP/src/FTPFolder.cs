/*
 * Represents a directory on an FTP server whose id is its slash-separated path, with the empty id
 * standing for the root. Listing turns FTPAPI.ListDetails records into entries through
 * FTPEntry.CreateFTPEntry. Creating files and folders, renaming and moving each issue one FTPAPI
 * call and return a new entry built from the destination path. Copying has no single server call:
 * it creates the destination folder, lists this folder, copies files with FTPAPI.CopyFile and
 * recurses into subfolders, then completes once every child task has finished.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using CloudStorageService.FTP.API;
using System.Collections.Generic;

namespace CloudStorageService.FTP
{
   internal class FTPFolder : FTPEntry, ICloudFolder, ICloudFolderCreateFileWrite
   {
      public FTPFolder(string id, FTPService service)
         : base(id, service)
      {
         // The empty id is the root. It gets the display name "FTP" and is marked loaded, because
         // no server entry exists to supply its metadata.
         if (id == string.Empty)
         {
            _name = "FTP";
            _loaded = true;
            return;
         }
         // Trailing slashes are trimmed before the check, so "pub/" counts as top-level just like
         // "pub". Only this local copy changes, since the base already received the original id.
         id = id.TrimEnd('/');
         // A path with no remaining slash is a top-level folder and is marked loaded without
         // fetching metadata. Nested paths leave _loaded as the base set it.
         if (id.LastIndexOf('/') == -1)
         {
            _loaded = true;
            return;
         }
      }

      public FTPFolder(FTPFileInfo fileInfo, FTPService service)
         : base(fileInfo, service)
      {
      }

      public Task<ICloudEntry[]> List(CancellationToken cancellationToken = default(CancellationToken))
      {
         return Task<ICloudEntry[]>.Factory.StartNewTCS<ICloudEntry[]>(tcs =>
         {
            // Each listing record becomes a file or folder entry in the same order; an empty
            // listing yields an empty array.
            FTPAPI.ListDetails(_id, _service, cancellationToken).ContinueWithTCS(tcs, records =>
            {
               var entries = new ICloudEntry[records.Length];

               for (int i = 0; i < entries.Length; ++i)
               {
                  entries[i] = FTPEntry.CreateFTPEntry(records[i], _service);
               }

               tcs.TrySetResult(entries);
            });
         });
      }

      public override EntryCapability Capability
      {
         get
         {
            // A null or empty id is the root, which gets only Folder and Root. Every other folder
            // also gets Create, ListFolder and Child.
            if (string.IsNullOrEmpty(_id))
            {
               return EntryCapability.Folder | EntryCapability.Root;
            }
            return EntryCapability.Create | EntryCapability.Folder
               | EntryCapability.ListFolder | EntryCapability.Child | EntryCapability.Root;
         }
      }

      public Task<ICloudFile> CreateFile(string name, CancellationToken cancellationToken)
      {
         // An empty file is created by uploading zero bytes through the shared write path, with a
         // no-op write callback.
         return CreateFileWriteStream(name, 0, Utils.EmptyDownloadUploadAction, cancellationToken);
      }

      public Task<ICloudFolder> CreateFolder(string name, CancellationToken cancellationToken)
      {
         return Task<ICloudFolder>.Factory.StartNewTCS<ICloudFolder>(tcs =>
         {
            // At the root the new path is just the name; otherwise it is this path, a slash and
            // the name, e.g. id "pub" and name "new" give "pub/new".
            var subId = _id.Length == 0 ? name : _id + "/" + name;

            FTPAPI.Createfolder(subId, _service).ContinueWithTCS(tcs, () =>
            {
               ICloudFolder subFolder = new FTPFolder(subId, _service);
               // The new folder is loaded before it is handed back, so its metadata is already
               // present for the caller.
               subFolder.Load().ContinueWithTCS(tcs, () =>
               {
                  tcs.TrySetResult(subFolder);
               });
            });
         });
      }

      public override Task Delete(CancellationToken cancellationToken = default(CancellationToken))
      {
         return FTPAPI.RemoveDirectory(_id, _service, cancellationToken);
      }

      public override Task<ICloudEntry> Rename(string name)
      {
         // Names longer than 255 characters are rejected before any server call.
         if (name.Length > 255)
         {
            return Task<ICloudEntry>.Factory.FaultedTask<ICloudEntry>(new CloudNameTooLongException());
         }

         return Task<ICloudEntry>.Factory.StartNewTCS<ICloudEntry>(tcs =>
         {
            FTPAPI.Rename(this._id, name, _service).ContinueWithTCS(tcs, () =>
            {
               // The renamed path is the parent id plus the new name, or the bare name under the
               // root.
               var folder = Parent;
               var folderPath = name;
               if (folder != null && folder.Id.Length > 0)
               {
                  folderPath = folder.Id + "/" + name;
               }
               var ftpFolder = new FTPFolder(folderPath, _service);
               ftpFolder._name = name;
               ftpFolder._modified_date = _modified_date;
               // Only the name changes, so the modified date is carried over and the folder is
               // returned already loaded.
               ftpFolder._loaded = true;

               tcs.TrySetResult(ftpFolder);
            });
         });
      }

      public override Task<ICloudEntry> Move(ICloudFolder folder)
      {
         return Task<ICloudEntry>.Factory.StartNewTCS<ICloudEntry>(tcs =>
         {
            // The server gets a destination with a leading slash, while the returned folder's id
            // omits it.
            FTPAPI.Rename(this._id, "/" + folder.Id + "/" + this._name, _service).ContinueWithTCS(tcs, () =>
            {
               this._loaded = false;

               var ftpFolder = new FTPFolder(folder.Id + "/" + this._name, _service);

               tcs.TrySetResult(ftpFolder);
            });
         });
      }

      public override Task<ICloudEntry> Copy(ICloudFolder folder)
      {
         return Copy(folder.Id);
      }

      public override Task<ICloudEntry> Copy(string destFolderId)
      {
         return Task<ICloudEntry>.Factory.StartNewTCS<ICloudEntry>(tcs =>
         {
            // The destination must resolve through the service. If it does not, the task fails
            // with CloudFileNotFoundException carrying the id, and nothing is created.
            var destFolder = _service.GetFolderById(destFolderId);
            if (destFolder != null)
            {
               // The steps run strictly in order: create a folder of the same name under the
               // destination, list this folder, then start one copy task per child.
               destFolder.CreateFolder(this.Name).ContinueWithTCS(tcs, createdFolder =>
               {
                  var copyTasks = new List<Task>();
                  this.List().ContinueWithTCS(tcs, childEntries =>
                  {
                     foreach (var entry in childEntries)
                     {
                        // Files are copied on the server into the new folder, and subfolders
                        // recurse with the created folder as destination. All child copies are
                        // started before any is awaited.
                        if (entry is ICloudFile)
                           copyTasks.Add(FTPAPI.CopyFile(entry.Id, createdFolder.Id + "/" + entry.Name, _service));
                        else
                           copyTasks.Add(((FTPFolder)entry).Copy(createdFolder.Id));
                     }
                     // An empty folder completes at once, because there are no child tasks to wait
                     // on.
                     if (copyTasks.Count > 0)
                     {
                        // Runs once every child copy has finished; the first failed child fails
                        // the whole copy.
                        Task.Factory.ContinueWhenAllTCS(copyTasks.ToArray(), tcs, () =>
                        {
                           // The result id joins destFolderId and the name rather than using
                           // createdFolder.Id.
                           tcs.TrySetResult(new FTPFolder(destFolderId + "/" + this.Name, _service));
                        });
                     }
                     else
                     {
                        tcs.TrySetResult(new FTPFolder(destFolderId + "/" + this.Name, _service));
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

      public override Task<ICloudEntry> Move(ICloudFolder folder, string name)
      {
         name = string.IsNullOrEmpty(name) ? this.Name : name;

         return Task<ICloudEntry>.Factory.StartNewTCS<ICloudEntry>(tcs =>
         {
            FTPAPI.Rename(this._id, "/" + folder.Id + "/" + name, _service).ContinueWithTCS(tcs, () =>
            {
               this._loaded = false;

               var ftpFolder = new FTPFolder(folder.Id + "/" + name, _service);

               tcs.TrySetResult(ftpFolder);
            });
         });
      }

      public override Task<ICloudEntry> Copy(ICloudFolder folder, string name)
      {
         name = string.IsNullOrEmpty(name) ? this.Name : name;

         return Copy(folder.Id, name);
      }

      public override Task<ICloudEntry> Copy(string destFolderId, string name)
      {
         return Task<ICloudEntry>.Factory.StartNewTCS<ICloudEntry>(tcs =>
         {
            var destFolder = _service.GetFolderById(destFolderId);
            if (destFolder != null)
            {
               // The top-level folder is created under the given name. Nested subfolders keep
               // their own names, because the recursive call uses Copy(string).
               destFolder.CreateFolder(name).ContinueWithTCS(tcs, createdFolder =>
               {
                  var copyTasks = new List<Task>();
                  this.List().ContinueWithTCS(tcs, childEntries =>
                  {
                     foreach (var entry in childEntries)
                     {
                        if (entry is ICloudFile)
                           copyTasks.Add(FTPAPI.CopyFile(entry.Id, createdFolder.Id + "/" + entry.Name, _service));
                        else
                           copyTasks.Add(((FTPFolder)entry).Copy(createdFolder.Id));
                     }
                     if (copyTasks.Count > 0)
                     {
                        Task.Factory.ContinueWhenAllTCS(copyTasks.ToArray(), tcs, () =>
                        {
                           tcs.TrySetResult(new FTPFolder(destFolderId + "/" + name, _service));
                        });
                     }
                     else
                     {
                        tcs.TrySetResult(new FTPFolder(destFolderId + "/" + name, _service));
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

      public Task<ICloudFile> CreateFileWriteStream(string name, long length, Func<long, Stream, Task> writeAction, CancellationToken cancellationToken)
      {
         return Task<ICloudFile>.Factory.StartNewTCS<ICloudFile>(tcs =>
         {
            // The file path follows the same root rule as CreateFolder, and the returned FTPFile
            // is built from that path alone, without loaded metadata.
            var fileID = _id.Length == 0 ? name : _id + "/" + name;
            FTPAPI.Upload(fileID, length, writeAction, _service, cancellationToken).ContinueWithTCS(tcs, () =>
            {
               var writtenFile = new FTPFile(fileID, _service);
               tcs.TrySetResult(writtenFile);
            });
         });
      }
   }
}
