using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using CloudStoragePicker;

namespace CloudStoragePickerPaneUI.V250.WPFUI.Model
{
    /// <summary>
    /// A folder's chain from its root down to itself (see PickerFolderChain), as this version's
    /// folders.
    /// </summary>
    public static class WpfCloudFolderExtension
    {
        /// <summary>
        /// The chain, root first, once each of its folders has been listed.
        /// </summary>
        public static Task<List<WpfCloudFolder>> ExpandAllLevelTreeView(this WpfCloudFolder wpfCloudFolder, CancellationToken cancellationToken)
        {
            return Task<List<WpfCloudFolder>>.Factory.StartNewTCS(tcs =>
                wpfCloudFolder.GetAllParentAndSelf().ContinueWithTCS(tcs, chain =>
                    PickerFolderChain.ListAll(chain, (folder, isLast) => folder.ListAsync(IntPtr.Zero, cancellationToken, isLast), cancellationToken)
                        .ContinueWithTCS(tcs, () => tcs.TrySetResult(chain))));
        }

        public static Task<List<WpfCloudFolder>> GetAllParentAndSelf(this WpfCloudFolder self)
        {
            if (!(self.PickerFolder.Entry is CloudStorageService.ICloudFolder))
                return Task<List<WpfCloudFolder>>.Factory.CompletedTask(new List<WpfCloudFolder> { self });
            return Task<List<WpfCloudFolder>>.Factory.StartNewTCS(tcs =>
                PickerFolderChain.GetAllParentAndSelf(self.PickerFolder).ContinueWithTCS(tcs, chain =>
                    tcs.TrySetResult(chain.ConvertAll(folder => new WpfCloudFolder(folder)))));
        }
    }
}
