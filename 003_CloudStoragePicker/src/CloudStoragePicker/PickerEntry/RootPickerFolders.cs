using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CloudStorageService;

namespace CloudStoragePicker.PickerEntry
{
    /// <summary>
    /// The top folder of one account, as the panes list it among their roots. It may be made
    /// before the account's top folder is known (a root made at sign-in): it then asks the
    /// service for it on first use. Its name is the account's nickname where one is set, else the
    /// account's name once read; renaming it sets the nickname. It finds the entries below it by
    /// their readable path for the pane's parser.
    /// </summary>
    public abstract class BaseRootPickerFolder : BasePickerFolder, IParserRootFolderCluster
    {
        protected readonly int _imageIndex;
        protected readonly bool _highPriority;

        protected BaseRootPickerFolder(string serviceName, Picker picker, ICloudFolder cloudFolder, IPickerFolder parent, IconImages iconImages, int imageIndex, bool highPriority)
            : base(serviceName, picker, cloudFolder, parent, iconImages)
        {
            _imageIndex = imageIndex;
            _highPriority = highPriority;
        }

        public int ImageIndex { get { return _imageIndex; } }

        public bool HighPriority { get { return _highPriority; } }

        /// <summary>
        /// Where the root sorts among the pane's roots.
        /// </summary>
        public string SortIndex { get; set; }

        /// <summary>
        /// Whether the pane's tree shows the root expanded from the start.
        /// </summary>
        public bool ForcedExpanded { get; set; }

        public override string Id
        {
            get { return _entry != null ? _entry.Id : _picker.PickerCreatorId + "|" + _picker.PickerAuthId; }
        }

        public override string Name { get { return _serviceName; } }

        /// <summary>
        /// The account's own name, once read from the service.
        /// </summary>
        protected string _accountName;

        public override string DisplayName
        {
            get
            {
                var nickName = _picker == null ? null : _picker.AuthNickName;
                if (!string.IsNullOrEmpty(nickName))
                    return nickName;
                return string.IsNullOrEmpty(_accountName) ? Name : _accountName;
            }
        }

        /// <summary>
        /// The entry at a readable path below this root (this root's display name, then the
        /// names down to the entry); null for a path that is not below it or names no entry.
        /// </summary>
        public Task<IPickerEntry> Parse(IntPtr owner, string path)
        {
            var separators = new[] { '\\', '/' };
            var names = path.Split(separators, StringSplitOptions.RemoveEmptyEntries);
            var own = FullPath.Split(separators, StringSplitOptions.RemoveEmptyEntries);
            if (names.Length < own.Length || !own.SequenceEqual(names.Take(own.Length), StringComparer.OrdinalIgnoreCase))
                return Task<IPickerEntry>.Factory.CompletedTask(null);
            return Task<IPickerEntry>.Factory.StartNewTCS(tcs => Walk(this, names, own.Length, owner, tcs));
        }

        static void Walk(IPickerEntry entry, string[] names, int index, IntPtr owner, TaskCompletionSource<IPickerEntry> tcs)
        {
            var folder = entry as IPickerFolder;
            if (index == names.Length || folder == null)
            {
                tcs.TrySetResult(index == names.Length ? entry : null);
                return;
            }
            folder.List(owner, null, CancellationToken.None).ContinueWithTCS(tcs, children =>
            {
                var child = children.FirstOrDefault(c => string.Equals(c.Name, names[index], StringComparison.OrdinalIgnoreCase));
                if (child == null)
                    tcs.TrySetResult(null);
                else
                    Walk(child, names, index + 1, owner, tcs);
            });
        }

        public override string FullPath { get { return DisplayName; } }

        public override bool Loaded { get { return _entry != null && _entry.Loaded; } }

        /// <summary>
        /// Loads the account's top folder; one the service hands over loaded (NAS's multi-device
        /// root, which has nothing to fetch) is not loaded again.
        /// </summary>
        public override Task Load()
        {
            return Task.Factory.StartNewTCS(tcs => GetFolder().ContinueWithTCS(tcs, folder => (folder.Loaded ? Task.Factory.CompletedTask() : folder.Load()).TransferToTCS(tcs)));
        }

        protected override Task<ICloudFolder> GetFolder()
        {
            var folder = Folder;
            if (folder != null)
                return Task<ICloudFolder>.Factory.CompletedTask(folder);
            return Task<ICloudFolder>.Factory.StartNewTCS(tcs =>
                _picker.Service.GetKnownFolder(KnownFolderKey.Root).ContinueWithTCS(tcs, root =>
                {
                    if (root == null)
                    {
                        tcs.TrySetException(new CloudFolderNotFoundException());
                        return;
                    }
                    _entry = root;
                    tcs.TrySetResult(root);
                }));
        }

        public override bool SupportLogin { get { return true; } }

        public override bool Loggedin { get { return _picker.IsAuthorized; } }

        public override bool HasQuota { get { return true; } }

        public override bool SupportRename { get { return true; } }

        /// <summary>
        /// Sets the account's nickname; the root stays itself.
        /// </summary>
        public override Task<IPickerEntry> Rename(string newName)
        {
            _picker.AuthNickName = newName;
            return Task<IPickerEntry>.Factory.CompletedTask(this);
        }

        public override bool SupportCopy { get { return false; } }

        public override bool SupportMove { get { return false; } }

        public override bool SupportDelete { get { return false; } }

        public override bool SupportMoveToRecycleBin { get { return false; } }

        public override bool SupportShareLink { get { return false; } }
    }

    /// <summary>
    /// The root of a cloud account, over the account's service.
    /// </summary>
    public class CloudRootPickerFolder : BaseRootPickerFolder
    {
        protected readonly ICloudService _service;

        public CloudRootPickerFolder(ICloudService service, Picker picker, ICloudFolder cloudFolder, string serviceName, IPickerFolder parent, IconImages iconImages, int imageIndex, bool highPriority)
            : base(serviceName, picker, cloudFolder, parent, iconImages, imageIndex, highPriority)
        {
            _service = service;
        }

        public ICloudService Service { get { return _service; } }

        /// <summary>
        /// Reads the account's name from the service again (after a sign-in); the root shows it
        /// where the account has no nickname.
        /// </summary>
        public void RefreshDisplayInfo()
        {
            _service.GetAccountInfo().ContinueWith(task =>
            {
                if (task.Status != TaskStatus.RanToCompletion)
                    return;
                var info = task.Result;
                _accountName = info.email ?? info.userName ?? info.displayName;
            }, TaskContinuationOptions.ExecuteSynchronously);
        }
    }

    /// <summary>
    /// The place of a provider that has no signed-in account: it names the provider, offers
    /// sign-in, and holds nothing until then.
    /// </summary>
    public class NotAuthPickerFolder : BaseRootPickerFolder
    {
        readonly PickerCreator _creator;

        public NotAuthPickerFolder(IPickerFolder parent, PickerCreator creator, IconImages iconImages)
            : base(creator.ShortDesc, null, null, parent, iconImages,
                   iconImages == null || creator.Icon == null ? -1 : iconImages.RegisterCustomIcon(creator.Icon), creator.HighPriority)
        {
            _creator = creator;
        }

        public PickerCreator Creator { get { return _creator; } }

        public override string Id { get { return "NotAuth|" + _creator.Id; } }

        public override bool Loggedin { get { return false; } }

        public override bool HasQuota { get { return false; } }

        public override bool SupportRename { get { return false; } }

        protected override Task<ICloudFolder> GetFolder()
        {
            return Task<ICloudFolder>.Factory.FaultedTask(new CloudUnauthorizedAccessException());
        }

        public override Task GetQuota()
        {
            return Task.Factory.FaultedTask(new CloudUnauthorizedAccessException());
        }

        public override Task<IPickerEntry> Rename(string newName)
        {
            return Task<IPickerEntry>.Factory.FaultedTask(new CloudRenameNotSupportException());
        }
    }
}
