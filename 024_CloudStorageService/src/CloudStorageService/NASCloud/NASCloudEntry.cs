/*
 * Shared base for NAS cloud files and folders. It holds an entry's metadata and device connection,
 * and it implements delete, move, rename, share-link and reload by calling NASCloudAPI and
 * completing a TaskCompletionSource from the continuation. An entry built from an Item is filled
 * at once through the virtual OnLoad, which also works out the parent folder. An entry built from
 * an id and a name stays unloaded until Load runs. The id carries a suffix after '>', and ItemId
 * strips it before each API call. Move and Rename return a fresh entry from CreateNASCloudEntry
 * instead of changing this one's name.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace CloudStorageService.NASCloud
{
    /// <summary>
    /// Represents an entry (file, folder) in Western Digital cloud storage.
    /// </summary>
    internal class NASCloudEntry : ICloudEntry
    {
        /// <summary>
        /// Local id in the form "&lt;item id&gt;&gt;suffix", for example "abc&gt;item"; only the
        /// part before '&gt;' is sent to the API.
        /// </summary>
        protected string _id = null;

        protected string _name = null;

        protected string _parentId = null;

        protected Boolean _isFolder = false;

        protected DateTime _modifiedDate;

        protected DateTime _createdDate;

        /// <summary>
        /// These are filled from the device only when one is given; an entry without a device keeps
        /// null here and in _deviceId.
        /// </summary>
        protected string _proxyURL = null;
        protected string _deviceId = null;
        protected Device _device = null;

        /// <summary>
        /// OnLoad sets this and Delete clears it; in the file subclass, Upload and GetThumbnail
        /// call Load first when it is false.
        /// </summary>
        protected Boolean _loaded = false;
        protected NASCloudFolder _parentFolder = null;
        protected NASCloudService _service = null;

        /// <summary>
        /// OnLoad is virtual and runs here, in the base constructor, so a subclass override runs
        /// before the subclass constructor body.
        /// </summary>
        protected NASCloudEntry(Item item, NASCloudFolder parentFolder, Device device, NASCloudService service)
        {
            _parentFolder = parentFolder;
            if (device != null)
            {
                _device = device;
                _deviceId = device.id;
                _proxyURL = device.netWork.proxyURL;
            }
            _service = service;

            if (item != null)
            {
                _id = item.id + ">item";
                OnLoad(item);
            }
        }

        /// <summary>
        /// Chains with a null item, so OnLoad is skipped; the given id is used exactly as passed,
        /// suffix included.
        /// </summary>
        protected NASCloudEntry(string id, string name, NASCloudFolder parentFolder, Device device, NASCloudService service) : this((Item)null, parentFolder, device, service)
        {
            _id = id;
            _name = name;
            _loaded = false;
        }

        public string Id
        {
            get { return _id; }
        }

        /// <summary>
        /// For example, "abc&gt;device" and "abc&gt;item" both give "abc", and an id without '&gt;'
        /// is returned whole.
        /// </summary>
        protected string ItemId
        {
            get { return _id.Split('>')[0]; }
        }

        public bool Loaded
        {
            get { return _loaded; }
        }

        public string Name
        {
            get { return _name; }
        }

        public ICloudFolder Parent
        {
            get { return _parentFolder; }
        }

        public DateTime CreateDate
        {
            get { return _createdDate; }
        }

        public DateTime ModifiedDate
        {
            get { return _modifiedDate; }
        }

        /// <summary>
        /// Virtual so that folder types can narrow it; the multi-device root returns NA.
        /// </summary>
        public virtual EntryCapability Capability
        {
            get { return EntryCapability.Rename 
                    | EntryCapability.Delete 
                    | EntryCapability.Move
                    | EntryCapability.MoveToRecycleBin
                    | EntryCapability.SharedLink; }
        }

        /// <summary>
        /// WD's REST API doesn't support copying files, we need to implement it in client side.
        /// </summary>
        public Task<ICloudEntry> Copy(ICloudFolder folder)
        {
            // Thrown synchronously, so callers get the exception from the call itself and not from
            // a returned task.
            throw new NotSupportedException();
        }

        /// <summary>
        /// WD's REST API doesn't support copying files, we need to implement it in client side.
        /// </summary>
        public Task<ICloudEntry> Copy(ICloudFolder folder, string name)
        {
            throw new NotSupportedException();
        }

        public Task Delete(CancellationToken cancellationToken = default)
        {
            return Task.Factory.StartNewTCS((tcs) => 
            {
                // Failures go through CloudFileNotFoundHandler, so a not-found error names this
                // entry.
                NASCloudAPI
                .DeleteItem(_service, _proxyURL, ItemId, cancellationToken)
                .ContinueWithExceptionHandlerTCS(tcs: tcs, 
                    () =>  
                    {
                        // After a successful delete, the entry counts as unloaded.
                        _loaded = false;
                        tcs.SetResult();
                    },
                    (tcs, exception) => CloudFileNotFoundHandler(tcs, exception));
            });
        }

        public Task<Uri> GetSharedLink()
        {
            return Task<Uri>.Factory.StartNewTCS(tcs =>
            {
                // Create share link first
                NASCloudAPI.GetSharelink(_service, _deviceId, ItemId)
                .ContinueWithTCS(tcs: tcs, t =>
                {
                    // The share's authId and url come from this first response, so the permission
                    // grant can start only after it completes, and the link is returned only after
                    // the grant succeeds.
                    ShareResponse shareInfo = t;
                    // Grant the share's auth id permission on the item.
                    NASCloudAPI.GrantShareItemPermission(_service, _proxyURL, ItemId,
                        shareInfo.shareInfo.authId)
                    .ContinueWithTCS(tcs: tcs, () =>
                    {
                        tcs.TrySetResult(new Uri(shareInfo.shareInfo.url));
                    });
                });

            });
        }

        public Task Load()
        {
            return Task.Factory.StartNewTCS((tcs) =>
            {
                // Fetches current metadata over the device proxy and applies it through OnLoad.
                NASCloudAPI.GetItemInfo(_service, _proxyURL, ItemId)
                .ContinueWithTCS(tcs: tcs, t =>
                {
                    var finfo = t;
                    OnLoad(finfo);
                    tcs.TrySetResult();
                });
            });
        }

        protected virtual void OnLoad(Item item)
        {
            if (item != null)
            {
                _name = item.name;
                _parentId = item.parentId;
                _modifiedDate = Convert.ToDateTime(item.lastModifiedTime);
                _createdDate = Convert.ToDateTime(item.createdTime);
                // Only this MIME type marks a folder; _isFolder stays false for an entry that was
                // never loaded.
                _isFolder = item.mimeType == "application/x.wd.dir";
            }

            // Parent resolution runs only when no parent was supplied. An empty parentId means a
            // root item, which gets a new multi-device root folder in multi-device mode and
            // otherwise keeps a null parent.
            if (_parentFolder == null)
            {
                if (string.IsNullOrEmpty(item.parentId))
                {
                    if (_service.IsMultiDevices)
                    {
                        _parentFolder = new NASCloudMultiDeviceRootFolder(_service);
                    }
                }
                else 
                {
                    // A parent that is the device's root item reuses the service's device folder;
                    // any other parent becomes a new, unloaded placeholder folder with an empty
                    // name and no parent of its own.
                    NASCloudDeviceFolder devicefolder = _service .GetDeviceFolder(_deviceId) as NASCloudDeviceFolder;
                    if (item.parentId == devicefolder.ItemId)
                    {
                        _parentFolder = devicefolder;
                    }
                    else
                    {
                        _parentFolder = new NASCloudFolder(item.parentId + ">item", "", null, _device, _service);
                    }
                }
            }

            _loaded = true;
        }

        protected NASCloudEntry CreateNASCloudEntry(string name = null)
        {
            // Builds an unloaded entry with the same id and parent but the given name; without a
            // prior load, _isFolder is false, so a file is built.
            if (_isFolder)
            {
                return new NASCloudFolder(_id, name, _parentFolder, _device, _service);
            }
            return new NASCloudFile(_id, name, _parentFolder, _device, _service);
        }

        public Task<ICloudEntry> Move(ICloudFolder folder)
        {
            // Passes an empty name.
            return Move(folder, "");
        }

        public Task<ICloudEntry> Move(ICloudFolder folder, string name)
        {
            return Task<ICloudEntry>.Factory.StartNewTCS((tcs) =>
            {
                // The destination's suffix is dropped, so "xyz>device" becomes "xyz".
                var folderParentId = folder.Id.Split('>')[0];

                NASCloudAPI.MoveItem(_service, _proxyURL, ItemId, name, folderParentId)
                .ContinueWithTCS(tcs: tcs, () =>
                {
                    // This entry's parent is updated; a destination that is not a NASCloudFolder
                    // leaves it null.
                    _parentFolder = folder as NASCloudFolder;
                    tcs.TrySetResult(CreateNASCloudEntry(name));
                });
            });
        }

        /// <summary>
        /// WD's cloud storage REST API doesn't seem to provide functionality of sending item to recycle-bin
        /// instead of outright deletion.
        /// </summary>
        public Task MoveToRecycleBin(nint owner, CancellationToken cancellationToken = default)
        {
            // owner is not used, and the item is deleted outright.
            return Delete(cancellationToken);
        }

        public Task<ICloudEntry> Rename(string name)
        {
            return Task<ICloudEntry>.Factory.StartNewTCS((tcs) =>
            {
                NASCloudAPI.RenameItem(_service, _proxyURL, ItemId, name)
                .ContinueWithTCS(tcs: tcs, () =>
                {
                    // The new entry is loaded by blocking on Load, so the returned entry carries
                    // the server's metadata for the renamed item.
                    NASCloudEntry cloudEntry = CreateNASCloudEntry(name);
                    if (!cloudEntry.Loaded)
                    {
                        cloudEntry.Load().Wait();
                    }
                    tcs.TrySetResult(cloudEntry);
                });
            });
        }


        /// <summary>
        /// WD's REST API doesn't support restoring items.
        /// </summary>
        public Task<ICloudEntry> Restore()
        {
            throw new NotSupportedException();
        }

        public Task TrashDelete(CancellationToken cancellationToken = default)
        {
            return Task.Factory.StartNewTCS((tcs) =>
            {
                // Sends the same request as Delete, but without the not-found rewrapping and
                // without clearing _loaded.
                NASCloudAPI.DeleteItem(_service, _proxyURL, ItemId, cancellationToken)
                    .ContinueWithTCS(tcs: tcs, () =>
                    {
                        tcs.TrySetResult();
                    });
            });
        }
       
        protected void CloudFileNotFoundHandler<T>(TaskCompletionSource<T> tcs, AggregateException exception)
        {
            // Only the first inner exception is checked. A not-found error is replaced by one that
            // names this entry and keeps the original's inner exception; anything else faults tcs
            // with all inner exceptions.
            CloudFileNotFoundException notFoundException = exception.InnerException as CloudFileNotFoundException;
            if (notFoundException != null)
            {
                tcs.TrySetException(new CloudFileNotFoundException(Name, notFoundException.InnerException));
            }
            else
            {
                tcs.TrySetException(exception.InnerExceptions);
            }
        }

    }
}
