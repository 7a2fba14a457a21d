using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using CloudStorageService;

namespace CloudStoragePicker.PickerEntry
{
    /// <summary>
    /// The file pane's Shared with me root: what others shared with the signed-in accounts of the
    /// services that keep such a folder (a service whose SupportedFolders has Shared2MeFolder).
    /// It lists every account's shared folder (SelectedCloudServiceId = Utils.ID_ALLCLOUDSERVICES)
    /// or the chosen account's only.
    /// </summary>
    public class VirtualShared2MeRootFolder : BaseRootPickerFolder, IParserRootFolderCluster
    {
        /// <summary>
        /// The root's id, the same whatever its place among the roots.
        /// </summary>
        public const string FolderId = "Virtual|Shared2Me";

        Picker[] _pickers = new Picker[0];
        // Untyped, so that the root loads where WPF is absent (its listing names no WPF type).
        readonly Dictionary<int, object> _smallIcons = new Dictionary<int, object>();
        readonly Dictionary<string, IPickerFolder> _sharedFolders = new Dictionary<string, IPickerFolder>();

        public VirtualShared2MeRootFolder(string name, Picker localPicker, Icon icon, string sortIndex, IconImages iconImages)
            : base(name, localPicker, null, null, iconImages, iconImages == null || icon == null ? -1 : iconImages.RegisterCustomIcon(icon), false)
        {
            SortIndex = sortIndex;
            SelectedCloudServiceId = Utils.ID_ALLCLOUDSERVICES;
            RefreshCloudServicePicker();
        }

        /// <summary>
        /// The providers whose accounts keep a Shared with me folder (the registered accounts'
        /// providers, read from their services).
        /// </summary>
        public static PickerId[] SharedToMeSupportedPickers
        {
            get
            {
                return PickerManager.Instance.GetPickerCreators()
                    .Where(c => c.GetPickers().Any(SupportsShared2Me))
                    .Select(c => (PickerId)c.Id).ToArray();
            }
        }

        static bool SupportsShared2Me(Picker picker)
        {
            return (picker.Service.SupportedFolders & KnownFolderKey.Shared2MeFolder) == KnownFolderKey.Shared2MeFolder;
        }

        public override string Id { get { return FolderId; } }

        public override string DisplayName { get { return Name; } }

        public override bool SupportLogin { get { return false; } }

        public override bool Loggedin { get { return true; } }

        public override bool HasQuota { get { return false; } }

        public override bool SupportRename { get { return false; } }

        public override bool CanbePin { get { return false; } }

        /// <summary>
        /// The account listed alone (its PickerAuthId), or Utils.ID_ALLCLOUDSERVICES for all.
        /// </summary>
        public string SelectedCloudServiceId { get; set; }

        /// <summary>
        /// The signed-in accounts whose service keeps a shared folder, in the order listed.
        /// </summary>
        public Picker[] CloudServicePickers { get { return _pickers; } }

        public void RefreshCloudServicePicker()
        {
            _pickers = PickerManager.Instance.GetPickers().Where(SupportsShared2Me).ToArray();
            if (SelectedCloudServiceId != Utils.ID_ALLCLOUDSERVICES && !_pickers.Any(p => p.PickerAuthId == SelectedCloudServiceId))
                SelectedCloudServiceId = Utils.ID_ALLCLOUDSERVICES;
        }

        public void RefreshCloudServiceIcon()
        {
            _smallIcons.Clear();
        }

        /// <summary>
        /// Lists the services' shared folders anew on the next listing.
        /// </summary>
        public void RefreshCloudServiceShared2MeFolder()
        {
            _sharedFolders.Clear();
        }

        public int GetLoginCloudServiceCount()
        {
            return _pickers.Length;
        }

        /// <summary>
        /// The provider's small icon, shown beside each shared item; null for an unknown provider.
        /// </summary>
        public ImageSource GetCloudServiceSmallIcon(PickerId pickerId)
        {
            object cached;
            if (_smallIcons.TryGetValue((int)pickerId, out cached))
                return (ImageSource)cached;
            var creator = PickerManager.Instance.GetPickerCreator((int)pickerId);
            if (creator == null || creator.Icon == null)
                return null;
            ImageSource icon;
            using (var small = new Icon(creator.Icon, 16, 16))
                icon = Imaging.CreateBitmapSourceFromHIcon(small.Handle, Int32Rect.Empty, BitmapSizeOptions.FromWidthAndHeight(16, 16));
            _smallIcons[(int)pickerId] = icon;
            return icon;
        }

        /// <summary>
        /// The shared folder of the index-th account (in CloudServicePickers' order).
        /// </summary>
        Task<IPickerFolder> GetSharedFolder(int index)
        {
            var picker = _pickers[index];
            IPickerFolder folder;
            if (_sharedFolders.TryGetValue(picker.PickerAuthId, out folder))
                return Task<IPickerFolder>.Factory.CompletedTask(folder);
            return Task<IPickerFolder>.Factory.StartNewTCS(tcs =>
                picker.Service.GetKnownFolder(KnownFolderKey.Shared2MeFolder).ContinueWithTCS(tcs, cloudFolder =>
                {
                    folder = picker.CreatePickerFolder(cloudFolder, this, _iconImages);
                    _sharedFolders[picker.PickerAuthId] = folder;
                    tcs.TrySetResult(folder);
                }));
        }

        public Task<IPickerEntry[]> ListCloudSharedFolderByIndex(IntPtr owner, int index, bool refresh, CancellationToken cancellationToken)
        {
            return Task<IPickerEntry[]>.Factory.StartNewTCS(tcs =>
                GetSharedFolder(index).ContinueWithTCS(tcs, folder =>
                    folder.List(owner, null, cancellationToken, refresh).TransferToTCS(tcs)));
        }

        public Task<IPickerEntry[]> SearchCloudSharedFolderByIndex(int index, string name, SearchOptions searchOptions, Action<IPickerEntry[], TaskCompletionSource<IPickerEntry[]>, bool, CancellationToken> enumAction, CancellationToken cancellationToken)
        {
            return Task<IPickerEntry[]>.Factory.StartNewTCS(tcs =>
                GetSharedFolder(index).ContinueWithTCS(tcs, folder =>
                    folder.SearchFiles(name, searchOptions, enumAction, cancellationToken).TransferToTCS(tcs)));
        }

        /// <summary>
        /// Listed alone, the root is the chosen account's shared folder.
        /// </summary>
        protected override Task<ICloudFolder> GetFolder()
        {
            var picker = _pickers.FirstOrDefault(p => p.PickerAuthId == SelectedCloudServiceId);
            if (picker == null)
                return Task<ICloudFolder>.Factory.FaultedTask(new CloudUnauthorizedAccessException());
            return picker.Service.GetKnownFolder(KnownFolderKey.Shared2MeFolder);
        }
    }
}
