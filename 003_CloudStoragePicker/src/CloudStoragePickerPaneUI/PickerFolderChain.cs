using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using CloudStoragePicker;
using CloudStoragePicker.PickerEntry;
using CloudStorageService;

namespace CloudStoragePickerPaneUI
{
    /// <summary>
    /// A folder's chain of folders from its root down to itself, as the panes expand their tree
    /// to a folder: the picker folders of the chain, and each of them listed in turn.
    /// </summary>
    internal static class PickerFolderChain
    {
        /// <summary>
        /// The picker folders from the root down to the folder (the combined local root when it
        /// claims the top folder); just the folder when it is no cloud folder. Parents that fail
        /// to load end the chain where they are.
        /// </summary>
        public static Task<List<IPickerFolder>> GetAllParentAndSelf(IPickerFolder folder)
        {
            var cloudFolder = folder.Entry as ICloudFolder;
            if (cloudFolder == null)
                return Task<List<IPickerFolder>>.Factory.CompletedTask(new List<IPickerFolder> { folder });
            return Task<List<IPickerFolder>>.Factory.StartNewTCS(tcs =>
                cloudFolder.LoadWithAllParent().IgnoreExceptions().ContinueWithTCS(tcs, () =>
                {
                    var entries = new List<ICloudFolder>();
                    for (ICloudFolder entry = cloudFolder; entry != null; entry = entry.Parent)
                        entries.Insert(0, entry);
                    var combinedLocal = new List<Parser>(PickerEntryParser.WpfParser.Parsers).Find(parser => parser.RootFolderCluster is VirtualWpfCombinedLocalPickerFolder);
                    IPickerFolder current = combinedLocal != null && ((VirtualWpfCombinedLocalPickerFolder)combinedLocal.RootFolderCluster).IsCombinedRootFolder(entries[0])
                        ? (IPickerFolder)combinedLocal.RootFolderCluster
                        : folder.Picker.CreateRootFolder(entries[0], null, string.Empty, folder.IconImages);
                    var chain = new List<IPickerFolder> { current };
                    for (int i = 1; i < entries.Count; i++)
                        chain.Add(current = ((BasePickerFolder)current).CreateChildPickerFolder(entries[i]));
                    tcs.TrySetResult(chain);
                }));
        }

        /// <summary>
        /// Lists the chain's folders one after the other, root first (list(folder, isLast));
        /// cancelled between two folders when asked.
        /// </summary>
        public static Task ListAll<TFolder>(IList<TFolder> chain, Func<TFolder, bool, Task> list, CancellationToken cancellationToken)
        {
            return Task.Factory.StartNewTCS(tcs => ListFrom(chain, 0, list, tcs, cancellationToken));
        }

        private static void ListFrom<TFolder>(IList<TFolder> chain, int index, Func<TFolder, bool, Task> list, TaskCompletionSource<VoidTaskResult> tcs, CancellationToken cancellationToken)
        {
            if (cancellationToken.IsCancellationRequested)
                tcs.SetCanceled();
            else if (index >= chain.Count)
                tcs.SetResult();
            else
                list(chain[index], index + 1 == chain.Count).ContinueWithTCS(tcs, () => ListFrom(chain, index + 1, list, tcs, cancellationToken));
        }
    }
}
