using System;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using CloudStorageService;

namespace CloudStoragePicker.PickerEntry
{
    /// <summary>
    /// The file pane's Shared Files root: the files shared through the sharing service's account
    /// (provider SharingCreatorId). Opening it first asks the host to set the service up when no
    /// account exists (the delegate shows the host's dialog).
    /// </summary>
    public class VirtualSharedFilesFolder : BaseRootPickerFolder, IParserRootFolderCluster
    {
        /// <summary>
        /// The sharing service's provider (the panes check for its accounts by this id).
        /// </summary>
        public const int SharingCreatorId = 21;

        readonly string _id;
        readonly Func<VirtualSharedFilesFolder, bool> _showSharedFilesDialog;

        public VirtualSharedFilesFolder(string name, Picker localPicker, Icon icon, string sortIndex, IconImages iconImages, Func<VirtualSharedFilesFolder, bool> showSharedFilesDialog)
            : base(name, localPicker, null, null, iconImages, iconImages == null || icon == null ? -1 : iconImages.RegisterCustomIcon(icon), false)
        {
            _id = "Virtual|" + sortIndex + "|" + name;
            SortIndex = sortIndex;
            _showSharedFilesDialog = showSharedFilesDialog;
        }

        public override string Id { get { return _id; } }

        public override string DisplayName { get { return Name; } }

        public override bool SupportLogin { get { return false; } }

        public override bool Loggedin { get { return true; } }

        public override bool HasQuota { get { return false; } }

        public override bool SupportRename { get { return false; } }

        public override bool CanbePin { get { return false; } }

        /// <summary>
        /// Whether an account of the sharing service is signed in.
        /// </summary>
        public bool HasZenlaRoAccount
        {
            get { return PickerManager.Instance.GetPickers(SharingCreatorId).Length > 0; }
        }

        /// <summary>
        /// Lets the host set the sharing service up (its dialog); false when the user declines.
        /// </summary>
        public bool ShowSharedFilesDlg()
        {
            return _showSharedFilesDialog == null || _showSharedFilesDialog(this);
        }

        /// <summary>
        /// What to download for a shared item of this folder: the item in the sharing account,
        /// under the given source path; null when no sharing account is signed in any more.
        /// </summary>
        public static DownloadItem CreateDownloadItem(IPickerEntry entry, string path, string readablePath, bool loadRealFullPath)
        {
            var picker = PickerManager.Instance.GetPickers(SharingCreatorId).FirstOrDefault();
            if (picker == null)
                return null;
            if (loadRealFullPath && entry.Entry != null && !entry.Entry.Loaded)
                entry.Entry.Load().Wait();
            return new DownloadItem(picker, entry.Entry, path, readablePath, false);
        }

        /// <summary>
        /// The name of the service a shared item is kept in (for "signed out of ..." messages).
        /// </summary>
        public static string GetDownLoadItemCloudName(IPickerEntry entry)
        {
            var creator = PickerManager.Instance.GetPickerCreator(SharingCreatorId);
            return creator != null ? creator.Name : entry.Picker.ShortDesc;
        }

        /// <summary>
        /// The sharing account's root folder.
        /// </summary>
        protected override Task<ICloudFolder> GetFolder()
        {
            var picker = PickerManager.Instance.GetPickers(SharingCreatorId).FirstOrDefault();
            if (picker == null)
                return Task<ICloudFolder>.Factory.FaultedTask(new CloudUnauthorizedAccessException());
            return picker.Service.GetKnownFolder(KnownFolderKey.Root);
        }
    }
}
