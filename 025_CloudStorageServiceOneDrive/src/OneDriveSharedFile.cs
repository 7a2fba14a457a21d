/*
 * Represents a file shared with the user, built on OneDriveFile. On load it fetches the item's
 * permissions and waits for them, so Capability can report Upload only when the user may write. It
 * also takes the file size from remoteItem when one exists. SetParentFolder builds a composite id
 * and parent, one way for "personal" drives and another for other drive types. Upload targets the
 * item itself, rather than its parent, when the parent is the shared-with-me folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using CloudStorageService;
using CloudStorageService.Exceptions;
using CloudStorageService.OAuth2;

namespace CloudStorageService.OneDrive
{
    /// <summary>
    /// Represents a file shared with the user in OneDrive
    /// </summary>
    internal class OneDriveSharedFile : OneDriveFile
    {
        /// <summary>
        /// Set only in OnLoad from GetPermissions, so before a load it stays false and Capability
        /// reports no Upload.
        /// </summary>
        private bool _canEdit;

        public OneDriveSharedFile(Item file, OneDriveFolder parentFolder, OAuth2Service oauth) : base(file, parentFolder, oauth)
        {
        }

        public OneDriveSharedFile(string fileId, string filename, OneDriveFolder parentFolder, OAuth2Service oauth) : base(fileId, filename, parentFolder, oauth)
        {
        }

        /// <summary>
        /// Unlike the base class, this does not OR in base.Capability; the result is ImageDateTaken
        /// alone, plus Upload when the user can edit.
        /// </summary>
        public override EntryCapability Capability
        {
            get
            {
                if (this._canEdit == false)
                    return EntryCapability.ImageDateTaken;

                return EntryCapability.ImageDateTaken | EntryCapability.Upload;
            }
        }

        public override bool IsSharedWithMeFile()
        {
            return true;
        }

        public override bool IsSharedWithMeItem()
        {
            return true;
        }

        protected override void OnLoad(Item file)
        {
            base.OnLoad(file);
            // GetPermissions waits on a network call, so OnLoad blocks until the permission
            // request finishes; a failed request leaves the file read-only.
            this._canEdit = GetPermissions();

            // in shared with me There are two sizes listed: one under the remoteItem and one under the main driveItem.
            // The size listed in remoteItem the real actual size of the item on One Drive.
           
            // Update size with remote item configuration.
            _fileSize = (file.remoteItem != null) ? file.remoteItem.size : _fileSize;
        }

        protected override void SetParentFolder(Item file)
        {
            OneDriveSharedFolder res;

            // The "personal" branch builds ids without a drive prefix; every other DriveType value
            // takes the drive-qualified branch.
            OneDriveService oneDriveOauth = _oauth as OneDriveService;
            if (oneDriveOauth.DriveType == "personal")
            {
                // Prefers the remote item's id over the listing's own id. For example, remote id
                // "ABC" gives "ABC<" followed by Utils.CLDID_SHAREDITEM.
                string upperId = (file.remoteItem == null) ? file.id : file.remoteItem.id;
                _id = upperId + "<" + Utils.CLDID_SHAREDITEM;

                // A parent passed to the constructor is kept; one is only created here when absent
                // and the item has a parentReference.
                if(_parentFolder == null && file.parentReference != null)
                {
                    if(file.parentReference.id == null)
                    {
                        // A parent reference without an id maps to the shared-with-me folder keyed
                        // by the account's RootId.
                        _parentFolder = new OneDriveShared2MeFolder(oneDriveOauth.RootId + "<" + Utils.CLDID_SHARED2MEFOLDER, null,null, _oauth);
                    }
                    else
                    {
                        _parentFolder = new OneDriveSharedFolder(file.parentReference.id + "<" + Utils.CLDID_SHAREDITEM, null, null, _oauth);
                    }
                }
            }
            else
            {
                string driveId = (file.remoteItem != null) ? file.remoteItem.parentReference.driveId : file.parentReference.driveId;
                // Drive and item ids are joined with ":" before the marker. For example, drive
                // "d1" and item "i1" give "d1:i1<" followed by Utils.CLDID_SHAREDITEM.
                _id = driveId + ":" + ((file.remoteItem != null) ? file.remoteItem.id : file.id) + "<" + Utils.CLDID_SHAREDITEM;

                if (_parentFolder == null)
                {
                    if(file.parentReference == null || file.parentReference.id == null)
                    {
                        _parentFolder = new OneDriveShared2MeFolder(oneDriveOauth.RootId + "<" + Utils.CLDID_SHARED2MEFOLDER, null, null, _oauth);
                    }
                    else
                    {
                        string parentId = file.parentReference.driveId + ":" + file.parentReference.id;
                        res = new OneDriveSharedFolder(parentId + "<" + Utils.CLDID_SHAREDITEM, null, null, _oauth);
                        // Loads the candidate parent and blocks until it finishes. If the load is
                        // cancelled, _parentFolder stays null.
                        res.Load().ContinueWith(task =>
                        {
                            if (task.Status == TaskStatus.RanToCompletion)
                            {
                                // A parent named "root" is the owner's drive root, which the user
                                // cannot browse, so the shared-with-me folder stands in as parent.
                                if (res.Name.Equals("root"))
                                {
                                    _parentFolder = new OneDriveShared2MeFolder(oneDriveOauth.RootId + "<" + Utils.CLDID_SHARED2MEFOLDER, null, null, _oauth);
                                }
                                else
                                {
                                    _parentFolder = res;
                                }
                            }
                            else if(task.Status == TaskStatus.Faulted)
                            {
                                var aex = task.Exception.InnerException;

                                // A missing parent folder falls back to the shared-with-me folder.
                                // Any other fault is rethrown inside the continuation and surfaces
                                // from Wait as an AggregateException.
                                if (aex is CloudFileNotFoundException)
                                {
                                    _parentFolder = new OneDriveShared2MeFolder(oneDriveOauth.RootId + "<" + Utils.CLDID_SHARED2MEFOLDER, null, null, _oauth);
                                }
                                else
                                    throw task.Exception;
                            }
                        }).Wait();

                    }
                }
            }
        }
           

        /// <summary>
        /// Uploads the file from stream object to cloud storage, with an optional argument that hold the cloud-specific data for resumable upload. 
        /// It must throw CloudFileNotFoundException when parent folder not found, or other exceptions.
        /// The implementation must be cancellable with cancellationToken. Use ContinueWithTCS method for task management.
        /// </summary>
        public override Task<ICloudFile> Upload(Stream stream, CancellationToken cancellationToken, Action<long> progress, object extraResumableData = null)
        {
            return Task<ICloudFile>.Factory.StartNewTCS<ICloudFile>(tcs =>
            {
                Task load = Task.Factory.CompletedTask();
                if (this.Parent == null || this.ParentId == null)
                    load = this.Load();

                load.ContinueWithTCS(tcs, () =>
                {
                    // Unlike the base Upload, extraResumableData is ignored here and a new upload
                    // session is always created.
                    bool isShared = this.Parent is OneDriveShared2MeFolder;
                    // For a top-level shared file, the session is created against the file's own
                    // ItemId, with isShared passed on. Otherwise ParentId is used as in the base
                    // class.
                    OneDriveAPI.CreateUploadSession(Name, isShared == true ? this.ItemId : ParentId, this._oauth, cancellationToken, isShared).ContinueWithTCS(tcs, (session) =>
                    {
                        OneDriveAPI.ResumableUploadMain(session.uploadUrl, session.nextExpectedRanges[0], stream.Length, stream, progress, this._oauth, cancellationToken)
                            .ContinueWithExceptionHandlerTCS(tcs, (item) =>
                            {
                                // The uploaded file is wrapped as a new OneDriveSharedFile with no
                                // parent. SetParentFolder can set one later from the returned
                                // item.
                                tcs.TrySetResult((ICloudFile)new OneDriveSharedFile(item, null, this._oauth));
                            }, ResumableUploadExceptionHandler<ICloudFile>, session.uploadUrl);
                    });
                });
            });
        }


        /// <summary>
        /// Returns true if any permission grants the "write" role through a sharing link, or names
        /// the current UserId among grantedToIdentities. A failed or cancelled request returns
        /// false.
        /// </summary>
        private bool GetPermissions()
        {
            bool canEdit = false;

            OneDriveAPI.GetPermissions(this.ItemId, this._oauth).ContinueWith(task =>
            {
                if (task.Status != TaskStatus.RanToCompletion)
                    return;

                var result = task.Result;

                OneDriveService oneDriveOauth = _oauth as OneDriveService;

                foreach (ShareLink sLink in result.value)
                {
                    foreach (string item in sLink.roles)
                    {
                        if (item == "write" && sLink.link != null)
                        {
                            canEdit = true;
                            // Leaves only the roles loop; the check after it stops the outer loop
                            // once canEdit is set.
                            break;
                        }
                        else if (item == "write" && sLink.grantedToIdentities != null)
                        {
                            foreach (Owner owner in sLink.grantedToIdentities)
                            {
                                if (owner.user.id == oneDriveOauth.UserId)
                                {
                                    canEdit = true;
                                    // Leaves only the owners loop. The roles loop keeps running,
                                    // but the outer check still stops on canEdit.
                                    break;
                                }
                            }
                        }
                    }

                    if (canEdit == true)
                        break;
                }
            }).Wait();
                return canEdit;
        }
    }
}
