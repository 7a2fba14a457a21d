/*
 * Represents a folder shared by another user, shown under the shared-with-me view. It reports only
 * the IsSharedWithMe and Download capabilities and answers true to both shared checks. It builds
 * its id and parent from the item's remote and parent references, with one rule set for personal
 * drives and another for other drive types. Entries it lists are always created as shared entries,
 * and search skips the folder itself.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using CloudStorageService.OAuth2;

namespace CloudStorageService.OneDrive
{
    class OneDriveSharedFolder : OneDriveFolder
    {
        public OneDriveSharedFolder(Item file, OneDriveFolder parentFolder, OAuth2Service oauth)
            : base(file, parentFolder, oauth)
        {
        }

        public OneDriveSharedFolder(string folderId, string foldername, OneDriveFolder parentFolder, OAuth2Service oauth)
            : base(folderId, foldername, parentFolder, oauth)
        {
        }

        public override EntryCapability Capability
        {
            get
            {
                return EntryCapability.IsSharedWithMe | EntryCapability.Download;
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

        /// <summary>
        /// On personal drives the id is the remote item's id if there is one, otherwise the item's
        /// own id, followed by "&lt;" and the shared-item marker. Other drive types add the drive
        /// id and a ':' in front. A parent that is already set is kept.
        /// </summary>
        protected override void SetParentFolder(Item file)
        {
            var onedriveService = _oauth as OneDriveService;

            if (onedriveService.DriveType.Equals("personal"))
            {
                string itemId = file.remoteItem == null ? file.id : file.remoteItem.id;
                _id = itemId + "<" + Utils.CLDID_SHAREDITEM;

                if (_parentFolder == null && file.parentReference != null)
                {
                    // On personal drives, a parent reference without an id places the folder
                    // directly under the shared-with-me folder. Otherwise the parent is a nameless
                    // shared folder built from the parent id. With no parent reference at all, the
                    // parent stays unset.
                    if (file.parentReference.id == null)
                    {
                        _parentFolder = new OneDriveShared2MeFolder(onedriveService.RootId + "<" + Utils.CLDID_SHARED2MEFOLDER, null, null, _oauth);
                    }
                    else
                    {
                        string parentId = file.parentReference.id;
                        _parentFolder = new OneDriveSharedFolder(parentId + "<" + Utils.CLDID_SHAREDITEM, null, null, _oauth);
                    }
                }
            }
            else
            {
                // The drive id comes from the remote item's parent reference when a remote item
                // exists.
                string driveid = file.remoteItem != null ? file.remoteItem.parentReference.driveId : file.parentReference.driveId;
                _id = driveid + ":" + ((file.remoteItem != null) ? file.remoteItem.id : file.id) + "<" + Utils.CLDID_SHAREDITEM;

                if (_parentFolder == null)
                {
                    if (file.parentReference == null || file.parentReference.id == null)
                    {
                        _parentFolder = new OneDriveShared2MeFolder(onedriveService.RootId + "<" + Utils.CLDID_SHARED2MEFOLDER, null, null, _oauth);
                    }
                    else
                    {
                        string parentid = file.parentReference.driveId + ":" + file.parentReference.id;
                        var parentFolder = new OneDriveSharedFolder(parentid + "<" + Utils.CLDID_SHAREDITEM, null, null, _oauth);
                        // The parent is loaded and waited on synchronously, so this call blocks
                        // until Load finishes. A parent named "root", or one that is not found, is
                        // replaced by the shared-with-me folder. Other faults are rethrown and
                        // reach the caller from Wait inside an AggregateException. Cancellation
                        // leaves the parent unset.
                        parentFolder.Load().ContinueWith((task) =>
                        {
                            if (task.Status == TaskStatus.RanToCompletion)
                            {
                                if (parentFolder.Name.Equals("root"))
                                {
                                    _parentFolder = new OneDriveShared2MeFolder(onedriveService.RootId + "<" + Utils.CLDID_SHARED2MEFOLDER, null, null, _oauth);
                                }
                                else
                                {
                                    _parentFolder = parentFolder;
                                }
                            }
                            else if (task.Status == TaskStatus.Faulted)
                            {
                                if (task.Exception.InnerException is CloudFileNotFoundException)
                                {
                                    _parentFolder = new OneDriveShared2MeFolder(onedriveService.RootId + "<" + Utils.CLDID_SHARED2MEFOLDER, null, null, _oauth);
                                }
                                else
                                {
                                    throw task.Exception;
                                }
                            }
                        }).Wait();
                    }
                }
            }
        }

        protected override void RetrieveEntries(List<ICloudEntry> entries, Children fileList, bool isSearch = false)
        {
            foreach (var file in fileList.value)
            {
                // Search skips this folder itself. It matches either the full item id or, for ids
                // of the form driveId:itemId, the part after the first ':'.
                if (isSearch &&
                    (ItemId == file.id || (ItemId.IndexOf(':') != -1 && ItemId.Substring(ItemId.IndexOf(':') + 1) == file.id)))
                {
                    continue;
                }

                // Only search results get a null parent; listed entries take this folder.
                entries.Add(OneDriveEntry.CreateOneDriveSharedEntry(file, isSearch ? null : this, _oauth));
            }
        }
    }
}
