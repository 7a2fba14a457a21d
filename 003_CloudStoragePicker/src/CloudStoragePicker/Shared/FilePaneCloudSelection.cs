using System;
using System.Linq;
using CloudStoragePicker.PickerEntry;

namespace CloudStoragePicker
{
    /// <summary>
    /// What the selection on a file pane's cloud page allows: the items its menu shows and the
    /// buttons it enables, from the entries selected in the folder shown, the host's ways to share
    /// a link (ShareCloudLinkMethods bits) and the DisableTransform policy. Names no WPF type.
    /// </summary>
    public class FilePaneCloudSelection
    {
        internal const int ShareByEmail = 1, ShareByIM = 2, ShareBySM = 4, ShareToClipboard = 8;

        /// <param name="folder">The folder the page shows.</param>
        /// <param name="selected">The selected entries.</param>
        /// <param name="isArchive">Whether a name is an archive the host opens as a zip.</param>
        /// <param name="shareMethods">The host's share methods (asked only when links can be shared).</param>
        /// <param name="canEdit">Whether the single selected file has an edit verb.</param>
        /// <param name="canPrint">Whether the single selected file has a print verb.</param>
        public FilePaneCloudSelection(IPickerEntry folder, IPickerEntry[] selected, Func<string, bool> isArchive, Func<int> shareMethods, bool canEdit, bool canPrint)
        {
            Selected = selected;
            var files = selected.OfType<IPickerFile>().ToArray();
            HasItemSelected = selected.Length > 0;
            IsSingleSelected = selected.Length == 1;
            FolderSelected = selected.Any(entry => entry is IPickerFolder);
            OnlyFiles = HasItemSelected && files.Length == selected.Length;
            IsSingleZipSelected = IsSingleSelected && OnlyFiles && isArchive(selected[0].Name);
            bool local = HasItemSelected && selected.All(entry => !string.IsNullOrEmpty(entry.SystemPath));
            ReplaceFilesWithZippedFiles = local && OnlyFiles && !files.Any(file => isArchive(file.Name));
            ReplaceZipsWithFileContent = local && OnlyFiles && files.All(file => isArchive(file.Name));
            AddTargetToZip = IsSingleSelected && OnlyFiles && !string.IsNullOrEmpty(files[0].TargetSystemPath);
            OpenWith = IsSingleSelected && OnlyFiles;
            Edit = OpenWith && canEdit;
            Print = OpenWith && canPrint;
            int share = HasItemSelected && selected.All(entry => entry.SupportShareLink) ? shareMethods() : 0;
            ShareCloudLinkToEmail = (share & ShareByEmail) != 0;
            ShareCloudLinkToIM = (share & ShareByIM) != 0;
            ShareCloudLinkToSM = (share & ShareBySM) != 0;
            CopyCloudLinkToClipboard = (share & ShareToClipboard) != 0;
            CopyMoveTo = HasItemSelected && selected.All(entry => entry.SupportCopy || entry.SupportMove);
            Rename = IsSingleSelected && selected[0].SupportRename;
            Delete = HasItemSelected && selected.All(entry => entry.SupportDelete || entry.SupportMoveToRecycleBin);
            RemoveFromFrequentFolders = HasItemSelected && folder is VirtualFrequentPickerFolder;
            StopSharing = folder is VirtualSharedFilesFolder;
            PinToRoot = IsSingleSelected && selected[0].CanbePin;
            MapAsDrive = IsSingleSelected && FolderSelected && !string.IsNullOrEmpty(selected[0].SystemPath);
            var pickerFolder = folder as IPickerFolder;
            NewFolder = !HasItemSelected && pickerFolder != null && pickerFolder.SupportCreateFolder;
            int disabled = OnlyFiles ? PickerRegeditOperationForWPF.GetDisableTransform() : 0;
            ConvertToPDF = OnlyFiles && (disabled & (int)TransformControlMenuItem.ConvertToPDF) == 0;
            ResizePhotos = OnlyFiles && (disabled & (int)TransformControlMenuItem.ResizePhotos) == 0;
            ConvertPhotos = OnlyFiles && (disabled & (int)TransformControlMenuItem.ConvertPhotos) == 0;
            RemovePersonalData = OnlyFiles && (disabled & (int)TransformControlMenuItem.RemovePersonalData) == 0;
        }

        public IPickerEntry[] Selected { get; private set; }
        public bool HasItemSelected { get; private set; }
        public bool IsSingleSelected { get; private set; }
        public bool FolderSelected { get; private set; }
        public bool OnlyFiles { get; private set; }
        public bool IsSingleZipSelected { get; private set; }
        public bool Open { get { return HasItemSelected; } }
        public bool OpenAsZip { get { return IsSingleZipSelected; } }
        public bool OpenWith { get; private set; }
        public bool Edit { get; private set; }
        public bool Print { get; private set; }
        public bool AddToZip { get { return HasItemSelected; } }
        public bool AddTargetToZip { get; private set; }
        public bool ReplaceFilesWithZippedFiles { get; private set; }
        public bool ReplaceZipsWithFileContent { get; private set; }
        public bool ZipAndShare { get { return HasItemSelected; } }
        public bool ShareCloudLink { get { return ShareCloudLinkToEmail || ShareCloudLinkToIM || ShareCloudLinkToSM || CopyCloudLinkToClipboard; } }
        public bool ShareCloudLinkToEmail { get; private set; }
        public bool ShareCloudLinkToIM { get; private set; }
        public bool ShareCloudLinkToSM { get; private set; }
        public bool CopyCloudLinkToClipboard { get; private set; }
        public bool CopyMoveTo { get; private set; }
        public bool Rename { get; private set; }
        public bool Delete { get; private set; }
        public bool RemoveFromFrequentFolders { get; private set; }
        public bool StopSharing { get; private set; }
        public bool PinToRoot { get; private set; }
        public bool MapAsDrive { get; private set; }

        /// <summary>
        /// The single selected folder is mapped as a drive already (asked of the system when read).
        /// </summary>
        public bool UnmapAsDrive
        {
            get { return MapAsDrive && MappedDrive(Selected[0].SystemPath) != null; }
        }

        public bool NewFolder { get; private set; }
        public bool Properties { get { return IsSingleSelected || !HasItemSelected; } }
        public bool ConvertToPDF { get; private set; }
        public bool ResizePhotos { get; private set; }
        public bool ConvertPhotos { get; private set; }
        public bool RemovePersonalData { get; private set; }

        /// <summary>
        /// The drive the folder is mapped as, null when none.
        /// </summary>
        public static string MappedDrive(string path)
        {
            return DriveMapper.AllDrives.FirstOrDefault(drive => string.Equals(DriveMapper.MappedFolder(drive), path, StringComparison.OrdinalIgnoreCase));
        }
    }
}
