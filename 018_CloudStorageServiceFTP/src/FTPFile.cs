/*
 * Represents one file on an FTP server, identified by its slash-separated path in _id, and maps
 * each entry operation onto one FTPAPI call made with _service. Each async method wraps that call
 * in a task-completion source through StartNewTCS and ContinueWithTCS, and sets the result in the
 * success continuation. Operations that end at a new location return a fresh FTPFile built from
 * the destination path instead of changing this one. Size comes either from a listing record at
 * construction or later from OnLoad.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using CloudStorageService.FTP.API;

namespace CloudStorageService.FTP
{
   internal class FTPFile : FTPEntry, ICloudFile, ICloudFileReadWrite
   {
      /// <summary>
      /// Only the path is known here; this constructor sets neither _size nor _loaded, so size and
      /// date must arrive later through OnLoad.
      /// </summary>
      public FTPFile(string id, FTPService service)
         : base(id, service)
      {
      }

      /// <summary>
      /// Built from a listing record, so the size is available at once and the entry is marked
      /// loaded without another server query.
      /// </summary>
      public FTPFile(FTPFileInfo fileInfo, FTPService service)
         : base(fileInfo, service)
      {
         _size = fileInfo.Size;
         _loaded = true;
      }

      private long _size;
      public long FileSize { get { return _size; } }

      /// <summary>
      /// The base stores name and date; this override also keeps _size in step so FileSize reflects
      /// the fetched metadata.
      /// </summary>
      protected override void OnLoad(string name, DateTime modifiedDate, long size)
      {
         base.OnLoad(name, modifiedDate, size);
         _size = size;
      }

      public override EntryCapability Capability
      {
         get
         {
            return EntryCapability.ListFile | EntryCapability.Child |
               EntryCapability.Download | EntryCapability.Upload;
         }
      }

      public override Task Delete(CancellationToken cancellationToken = default(CancellationToken))
      {
         return FTPAPI.DeleteFile(_id, _service, cancellationToken);
      }

      public override Task<ICloudEntry> Rename(string name)
      {
         // Names longer than 255 characters are rejected before any server call, by returning an
         // already faulted task.
         if (name.Length > 255)
         {
            return Task<ICloudEntry>.Factory.FaultedTask<ICloudEntry>(new CloudNameTooLongException());
         }

         return Task<ICloudEntry>.Factory.StartNewTCS<ICloudEntry>(tcs =>
         {
            FTPAPI.Rename(this._id, name, _service).ContinueWithTCS(tcs, () =>
            {
               // The new path is the parent's id plus the new name, or the bare name when there is
               // no parent or the parent is the root with an empty id; e.g. parent "docs" and name
               // "a.txt" give "docs/a.txt".
               var folder = Parent;
               var filePath = name;
               if (folder != null && folder.Id.Length > 0)
               {
                  filePath = folder.Id + "/" + name;
               }
               // A rename changes only the name, so date and size are copied from this instance
               // and the result is marked loaded.
               var file = new FTPFile(filePath, _service);
               file._name = name;
               file._modified_date = _modified_date;
               file._size = _size;
               file._loaded = true;

               tcs.TrySetResult(file);
            });
         });
      }

      public override Task<ICloudEntry> Move(ICloudFolder folder)
      {
         return Task<ICloudEntry>.Factory.StartNewTCS<ICloudEntry>(tcs =>
         {
            // The server gets a destination rooted with a leading slash, while the returned
            // entry's id omits it; e.g. folder "docs" and name "a.txt" send "/docs/a.txt" and
            // return id "docs/a.txt".
            FTPAPI.Rename(this._id, "/" + folder.Id + "/" + this._name, _service).ContinueWithTCS(tcs, () =>
            {
               // This instance's loaded flag is cleared, and the returned FTPFile carries only the
               // new path, with no loaded metadata.
               this._loaded = false;

               var ftpFile = new FTPFile(folder.Id + "/" + this._name, _service);

               tcs.TrySetResult(ftpFile);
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
            // The copy keeps the current Name under destFolderId, joined with a single slash.
            FTPAPI.CopyFile(this._id, destFolderId + "/" + Name, _service).ContinueWithTCS(tcs, () =>
            {
               tcs.TrySetResult(new FTPFile(destFolderId + "/" + Name, _service));
            });
         });
      }

      public override Task<ICloudEntry> Move(ICloudFolder folder, string name)
      {
         // A null or empty name falls back to the current name, which makes this behave like the
         // single-argument Move.
         name = string.IsNullOrEmpty(name) ? this.Name : name;

         return Task<ICloudEntry>.Factory.StartNewTCS<ICloudEntry>(tcs =>
         {
            FTPAPI.Rename(this._id, "/" + folder.Id + "/" + name, _service).ContinueWithTCS(tcs, () =>
            {
               this._loaded = false;

               var ftpFile = new FTPFile(folder.Id + "/" + name, _service);

               tcs.TrySetResult(ftpFile);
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
            FTPAPI.CopyFile(this._id, destFolderId + "/" + name, _service).ContinueWithTCS(tcs, () =>
            {
               tcs.TrySetResult(new FTPFile(destFolderId + "/" + name, _service));
            });
         });
      }

      public Task ReadStream(Func<long, System.IO.Stream, Task> readAction, long rangeOffset, long rangeSize, CancellationToken cancellationToken)
      {
         // The byte range and readAction go straight to FTPAPI.Download, so range handling and
         // stream use are decided there.
         return FTPAPI.Download(_id, rangeOffset, rangeSize, readAction, _service, cancellationToken);
      }

      public Task<ICloudFile> WriteStream(long length, Func<long, System.IO.Stream, Task> writeAction, CancellationToken cancellationToken)
      {
         return Task<ICloudFile>.Factory.StartNewTCS<ICloudFile>(tcs =>
         {
            // Uploads length bytes produced by writeAction to this file's own path and completes
            // with this same instance; _size is not updated here.
            FTPAPI.Upload(_id, length, writeAction, _service, cancellationToken).ContinueWithTCS(tcs, () =>
            {
               tcs.TrySetResult(this);
            });
         });
      }
   }
}
