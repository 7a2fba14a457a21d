/*
 * A Drive file shared with the user. When built from metadata its id gains "<" and a shared-item
 * suffix. Its capabilities follow the file's canEdit flag. A missing parent is filled with either
 * the virtual shared-with-me folder or the first listed parent.
 */
using CloudStorageService.OAuth2;

namespace CloudStorageService.GoogleDrive
{
    internal class GoogleDriveSharedFile : GoogleDriveFile
    {
        public GoogleDriveSharedFile(File file, GoogleDriveFolder parentFolder, OAuth2Service oauth) : base(file, parentFolder, oauth)
        {
            // Only this metadata constructor tags the id; the id-and-name constructor keeps the id
            // as given.
            _id += "<" + Utils.CLDID_SHAREDITEM;
        }

        public GoogleDriveSharedFile(string fileId, string filename, GoogleDriveFolder parentFolder, OAuth2Service oauth) : base(fileId, filename, parentFolder, oauth)
        {
        }

        public override EntryCapability Capability
        {
            // A non-editable file gets Delete only, and an editable one gets ReadFile and Delete.
            // The base capabilities are not consulted.
            get { if (_file.capabilities.canEdit == false) return EntryCapability.Delete; return EntryCapability.ReadFile| EntryCapability.Delete; }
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
        /// Acts only when no parent is set yet. A non-empty parents list makes the first parent a
        /// shared folder with a tagged id. An empty list leaves the parent null.
        /// </summary>
        protected override void SetParentFolder(File file)
        {
            if (_parentFolder == null)
            {
                if (file.parents == null)//Shared with me. no parent
                {
                    GoogleDriveService service = _oauth as GoogleDriveService;

                    // The virtual folder's id is built from the service's root id, not from any
                    // parent of the file.
                    _parentFolder = new GoogleDriveShared2MeFolder(service.RootId + "<" + Utils.CLDID_SHARED2MEFOLDER, GoogleDriveAPI.SHARED2MEFOLDERNAME, null, _oauth);
                }
                else if (file.parents.Length != 0)
                {
                    _parentFolder = new GoogleDriveSharedFolder(file.parents[0] + "<" + Utils.CLDID_SHAREDITEM, null, null, _oauth);
                }
            }
        }
    }
}
