/*
 * Represents a Box folder entry whose server calls go through BoxService methods rather than
 * BoxAPI. It follows the BoxFile pattern. Load and rename refresh this instance through the base
 * OnLoad. Move and copy return a new BoxFolder with an unloaded stub parent. Delete loads first
 * and retries after a precondition failure. Restore and trash only mark the folder unloaded so
 * that its record is fetched again.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using CloudStorageService.Box.API.Json;

namespace CloudStorageService.Box
{
    internal partial class BoxFolder : BoxEntry, ICloudFolder
    {
        // internal use only
        internal const string API_FOLDER_ID = "0";
        
        // an un-loaded folder
        // note: id will be 0 if it's the root folder
        public BoxFolder(string id, string name, BoxFolder parentFolder, BoxService service)
            : base(id, parentFolder, service)
        {
            // Stubs made from parent ids pass a null name, so such folders report a null Name
            // until they are loaded.
            _name = name;
        }

        public BoxFolder(File file, BoxFolder parentFolder, BoxService service)
            : base(file.id, parentFolder, service)
        {
            // The folder is loaded at once from the record, and the parent is replaced by a stub
            // when the record reports a different one.
            OnLoad(file);
        }

        public override Task Load()
        {
            return Task.Factory.StartNewTCS((tcs) =>
            {
                // BoxFolder has no OnLoad of its own, so the record is copied by the base OnLoad.
                // A not-found failure is rewrapped with this folder's name.
                _service.GetFolder(_id).ContinueWithExceptionHandlerTCS(tcs, (folder) =>
                    {
                        OnLoad(folder);
                        tcs.TrySetResult();
                    }, (ptcs, exception) => CloudFileNotFoundHandler(ptcs, exception)
                );
            }
            );
        }

        public override Task<ICloudEntry> Rename(string name)
        {
            return Task<ICloudEntry>.Factory.StartNewTCS(tcs =>
            {
                // The renamed record refreshes this instance, which is then returned.
                _service.RenameFolder(_id, name)
                    .ContinueWithTCS(tcs, (folder) =>
                    {
                        OnLoad(folder);
                        tcs.TrySetResult(this);
                    }
                );
            }
            );
        }

        public override Task<ICloudEntry> Move(ICloudFolder folder)
        {
            return Task<ICloudEntry>.Factory.StartNewTCS(tcs =>
            {
                _service.MoveFolder(this._id, null, folder.Id)
                    .ContinueWithTCS(tcs, (folderJson) =>
                    {
                        // When no parent is reported, null is passed. OnLoad then sets a root "0"
                        // stub, unless the moved folder is the root itself.
                        BoxFolder folder_inner = folderJson.parent == null ? null : new BoxFolder(folderJson.parent.id, null, null, _service);
                        tcs.TrySetResult(new BoxFolder(folderJson, folder_inner, _service));
                    }
                );
            }
            );
        }

        public override Task<ICloudEntry> Copy(ICloudFolder folder)
        {
            return Task<ICloudEntry>.Factory.StartNewTCS(tcs =>
            {
                _service.CopyFolder(this._id, null, folder.Id)
                    .ContinueWithTCS(tcs, (folderJson) =>
                    {
                        // The copy comes back as a new folder entry with its own id. This instance
                        // is left unchanged.
                        BoxFolder pfolder = folderJson.parent == null ? null : new BoxFolder(folderJson.parent.id, null, null, _service);
                        tcs.TrySetResult(new BoxFolder(folderJson, pfolder, _service));
                    }
                );
            }
            );
        }

        public override Task<ICloudEntry> Move(ICloudFolder folder, string name)
        {
            return Task<ICloudEntry>.Factory.StartNewTCS(tcs =>
            {
                // This is the same as Move(folder), with the new name passed through to
                // BoxService.MoveFolder.
                _service.MoveFolder(this._id, name, folder.Id)
                    .ContinueWithTCS(tcs, (folderJson) =>
                    {
                        BoxFolder pfolder = folderJson.parent == null ? null : new BoxFolder(folderJson.parent.id, null, null, _service);
                        tcs.TrySetResult(new BoxFolder(folderJson, pfolder, _service));
                    }
                );
            }
            );
        }

        public override Task<ICloudEntry> Copy(ICloudFolder folder, string name)
        {
            return Task<ICloudEntry>.Factory.StartNewTCS(tcs =>
            {
                // This is the same as Copy(folder), with the new name passed through to
                // BoxService.CopyFolder.
                _service.CopyFolder(_id, name, folder.Id)
                    .ContinueWithTCS(tcs, (folderJson) =>
                    {
                        BoxFolder pfolder = folderJson.parent == null ? null : new BoxFolder(folderJson.parent.id, null, null, _service);
                        tcs.TrySetResult(new BoxFolder(folderJson, pfolder, _service));
                    }
                );
            }
            );
        }

        public override Task Delete(CancellationToken cancellationToken = default(CancellationToken))
        {
            return Task.Factory.StartNewTCS(tcs =>
            {
                // An unloaded folder is loaded before deletion and the call re-enters itself, as
                // in BoxFile.Delete.
                if (!_loaded)
                {
                    Load().ContinueWithTCS(tcs, () => Delete(cancellationToken).CompleteWithTCS(tcs));
                    return;
                }

                // Unlike BoxFile.Delete, no sha1 is sent here. A precondition failure from the
                // service still causes a reload and a full retry.
                _service.DeleteFolder(_id, false, cancellationToken)
                    .ContinueWithExceptionHandlerTCS(tcs, () =>
                    {
                        // After a delete the folder is marked unloaded, so the next use fetches
                        // its record again.
                        _loaded = false;
                        tcs.TrySetResult();
                    }, (ptcs, ex) =>
                    {
                        var PCFExcp = ex.InnerException as CloudPreconditionFailedException;
                        if (PCFExcp != null)
                        {
                            Load().ContinueWithTCS(ptcs, () => Delete(cancellationToken).CompleteWithTCS(ptcs));
                        }
                        else
                            ptcs.TrySetException(ex.InnerExceptions);
                    }
                    );
            }
            );
        }

        public override Task<ICloudEntry> Restore()
        {
            return Task<ICloudEntry>.Factory.StartNewTCS(tcs =>
            {
                // The same instance is returned, still holding its old fields until a reload.
                _service.RestoreFolder(_id).ContinueWithTCS(tcs,()=>
                {
                    _loaded = false; // To force a reload next time on rename
                    tcs.TrySetResult(this);
                });
            }
            );
        }

        public override Task<Uri> GetSharedLink()
        {
            // The folder id is handed to the service, and its task is returned unchanged.
            return _service.GetFolderSharedLink(_id);
        }

        public override Task TrashDelete(CancellationToken cancellationToken = default(CancellationToken))
        {
            return Task.Factory.StartNewTCS(tcs =>
            {
                // Only the folder id is sent: the cancellation token is not passed to TrashFolder.
                _service.TrashFolder(_id).ContinueWithTCS(tcs, () =>
                {
                    _loaded = false; // To force a reload next time on rename
                    tcs.SetResult();
                });
            }
            );
        }
    }
}
