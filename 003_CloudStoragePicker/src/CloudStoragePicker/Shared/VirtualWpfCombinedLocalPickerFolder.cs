using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CloudStorageService;

namespace CloudStoragePicker.PickerEntry
{
    /// <summary>
    /// The file pane's one local root: the local picker's desktop root, with the other local
    /// roots (network, shares, libraries) folded in and listed before the desktop's entries.
    /// </summary>
    public class VirtualWpfCombinedLocalPickerFolder : BaseRootPickerFolder, IParserRootFolderCluster, IPickerFolder
    {
        readonly BaseRootPickerFolder _localRootFolder;
        readonly List<BaseRootPickerFolder> _localRootFolders = new List<BaseRootPickerFolder>();

        public VirtualWpfCombinedLocalPickerFolder(BaseRootPickerFolder localRootFolder, ICloudFolder desktopFolder, IconImages iconImages, bool forcedExpanded)
            : base(localRootFolder.Name, localRootFolder.Picker, desktopFolder, null, iconImages, localRootFolder.ImageIndex, localRootFolder.HighPriority)
        {
            _localRootFolder = localRootFolder;
            SortIndex = localRootFolder.SortIndex;
            ForcedExpanded = forcedExpanded;
        }

        public BaseRootPickerFolder[] LocalRootFolders
        {
            get { return _localRootFolders.ToArray(); }
        }

        public override bool SupportLogin { get { return false; } }

        public override bool HasQuota { get { return false; } }

        public override bool SupportRename { get { return false; } }

        public void AddLocalRootPickerFolder(BaseRootPickerFolder localRootFolder)
        {
            _localRootFolders.Add(localRootFolder);
        }

        /// <summary>
        /// The folded-in local roots, then the desktop's entries.
        /// </summary>
        public new Task<IPickerEntry[]> List(IntPtr owner, Action<IPickerEntry[], TaskCompletionSource<IPickerEntry[]>, CancellationToken> enumAction, CancellationToken cancellationToken, bool refresh = false)
        {
            var roots = _localRootFolders.Cast<IPickerEntry>().ToArray();
            return base.List(owner, null, cancellationToken, refresh).ContinueWith(task =>
            {
                var entries = roots.Concat(task.Result).ToArray();
                if (enumAction == null)
                    return Task<IPickerEntry[]>.Factory.CompletedTask(entries);
                var batch = new TaskCompletionSource<IPickerEntry[]>();
                enumAction(entries, batch, cancellationToken);
                return batch.Task.ContinueWith(t => entries, TaskContinuationOptions.ExecuteSynchronously);
            }, TaskContinuationOptions.OnlyOnRanToCompletion).Unwrap();
        }
    }
}
