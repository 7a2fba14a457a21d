/*
 * Models a folder shared directly with the user. Its id carries the suffix '<' plus
 * Utils.CLDID_SHAREDITEM, and GoogleDriveService.GetFolderById splits on that suffix to choose
 * this class again. The File-based constructor appends the suffix; the id-based constructor
 * expects it to be present already. Parent resolution places a shared folder with no listed parent
 * under the virtual shared-to-me folder. Listing filters out files whose copying is restricted.
 */
namespace CloudStorageService.GoogleDrive
{
    class GoogleDriveSharedFolder : GoogleDriveFolder
    {
        public GoogleDriveSharedFolder(File file, GoogleDriveFolder parentFolder, OAuth2.OAuth2Service oauth)
            : base(file, parentFolder, oauth, KnownFolderKey.None)
        {
            // For example, Drive id "abc" becomes "abc<" followed by the shared-item marker.
            _id = _id + "<" + Utils.CLDID_SHAREDITEM;
        }

        public GoogleDriveSharedFolder(string folderId, string foldername, GoogleDriveFolder parentFolder, OAuth2.OAuth2Service oauth) : base(folderId, foldername, parentFolder, oauth) { }

        public override EntryCapability Capability
        {
            get
            {
                return EntryCapability.DirectlySharedWithMeFile | EntryCapability.SharedWithMeAvailable;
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

        protected override void SetParentFolder(File file)
        {
            if (_parentFolder == null)
            {
                // With no parent listed, the folder is attached to a shared-to-me folder whose id
                // is built from the service's root id.
                if (file.parents == null || file.parents.Length == 0)
                {
                    // Casts _oauth to GoogleDriveService to read RootId, which may fetch the root
                    // id synchronously on first use.
                    GoogleDriveService gds = _oauth as GoogleDriveService;
                    _parentFolder = new GoogleDriveShared2MeFolder(gds.RootId + "<" + Utils.CLDID_SHARED2MEFOLDER,
                        GoogleDriveAPI.SHARED2MEFOLDERNAME, null, _oauth);
                }
                else
                {
                    // Only the first parent is used. It is also marked as a shared item, so it is
                    // rebuilt as a GoogleDriveSharedFolder with the same filtering.
                    _parentFolder = new GoogleDriveSharedFolder(file.parents[0] + "<" + Utils.CLDID_SHAREDITEM, null, null, _oauth);
                }
            }
        }

        protected override void RetrieveEntries(System.Collections.Generic.List<ICloudEntry> entries, FileList fileList, bool isSearch = false)
        {
            foreach (File file in fileList.files)
            {
                // Uses the same rule as the shared-to-me folder: restricted-copy files are kept
                // only when they are editable.
                if (!file.copyRequiresWriterPermission || file.capabilities.canEdit)
                {
                    if (isSearch)
                    {
                        entries.Add(GoogleDriveEntry.CreateGoogleDriveSharedEntry(file, _oauth));
                    }
                    else
                    {
                        entries.Add(GoogleDriveEntry.CreateGoogleDriveSharedEntry(file, this, _oauth));
                    }
                }
            }
        }
    }
}
