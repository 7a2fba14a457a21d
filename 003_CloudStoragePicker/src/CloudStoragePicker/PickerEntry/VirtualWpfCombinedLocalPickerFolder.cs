using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CloudStorageService;

namespace CloudStoragePicker.PickerEntry
{
    /// <summary>
    /// The panes' one root for the computer's own storage: the local picker's top folder, with
    /// the other local roots (drives, libraries...) the pane folds into it listed among its
    /// children.
    /// </summary>
    public class VirtualWpfCombinedLocalPickerFolder : BaseRootPickerFolder
    {
        readonly List<BaseRootPickerFolder> _localRootFolders = new List<BaseRootPickerFolder>();

        public VirtualWpfCombinedLocalPickerFolder(BaseRootPickerFolder localRootFolder, ICloudFolder knownFolder, IconImages iconImages, bool forcedExpanded)
            : base(localRootFolder.ServiceName, localRootFolder.Picker, knownFolder, null, iconImages, localRootFolder.ImageIndex, localRootFolder.HighPriority)
        {
            SortIndex = localRootFolder.SortIndex;
            ForcedExpanded = forcedExpanded;
        }

        public void AddLocalRootPickerFolder(BaseRootPickerFolder rootFolder)
        {
            lock (_localRootFolders)
                _localRootFolders.Add(rootFolder);
        }

        /// <summary>
        /// Whether the service folder is this root's own top folder or one of the roots folded
        /// into it.
        /// </summary>
        public bool IsCombinedRootFolder(ICloudFolder folder)
        {
            if (folder == null)
                return false;
            if (Entry != null && Entry.Id == folder.Id)
                return true;
            lock (_localRootFolders)
                return _localRootFolders.Any(r => r.Entry != null && r.Entry.Id == folder.Id);
        }

        protected override Task<IPickerEntry[]> ListChildren(CancellationToken cancellationToken)
        {
            IPickerEntry[] roots;
            lock (_localRootFolders)
                roots = _localRootFolders.ToArray();
            return Task<IPickerEntry[]>.Factory.StartNewTCS(tcs =>
                base.ListChildren(cancellationToken).ContinueWithTCS(tcs, own => tcs.TrySetResult(own.Concat(roots).ToArray())));
        }

        public override bool SupportLogin { get { return false; } }

        public override bool Loggedin { get { return true; } }

        public override bool HasQuota { get { return false; } }

        public override bool SupportRename { get { return false; } }
    }
}
