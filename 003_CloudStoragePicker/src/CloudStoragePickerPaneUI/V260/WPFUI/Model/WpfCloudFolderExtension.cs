/*
 * Builds the chain of WpfCloudFolder objects from the root down to a given folder, then lists each
 * level in turn so a tree view can show every ancestor expanded. ExpandAllLevelTreeView waits for
 * GetAllParentAndSelf and then hands its list to ListAllFolders. ListAllFolders walks the list one
 * index at a time through ListAllFoldersRecursion, starting each listing only in the continuation
 * of the previous one. One TaskCompletionSource is passed through the whole recursion and is
 * completed once, either on cancellation or after the last index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CloudStoragePicker;
using CloudStoragePicker.PickerEntry;
using CloudStorageService;

namespace CloudStoragePickerPaneUI.V260.WPFUI.Model
{
    public static class WpfCloudFolderExtension
    {
        /// <summary>
        /// The result is the root-first list from GetAllParentAndSelf, returned only after every
        /// folder in it has been listed.
        /// </summary>
        public static Task<List<WpfCloudFolder>> ExpandAllLevelTreeView(this WpfCloudFolder wpfCloudFolder, CancellationToken cancellationToken)
        {
            return Task<List<WpfCloudFolder>>.Factory.StartNewTCS(tcs =>
            {
                wpfCloudFolder.GetAllParentAndSelf().ContinueWithTCS(tcs, parentList =>
                {
                    parentList.ListAllFolders(cancellationToken).ContinueWithTCS(tcs, () =>
                    {
                        tcs.TrySetResult(parentList);
                    });
                });
            });
        }

        public static Task<List<WpfCloudFolder>> GetAllParentAndSelf(this WpfCloudFolder self)
        {
            List<WpfCloudFolder> resultList = new List<WpfCloudFolder>();

            IPickerFolder selfPickerFolder = self.PickerFolder;
            IconImages selfIconImages = selfPickerFolder.IconImages;

            // A folder whose entry is missing or is not an ICloudFolder has no parent chain to
            // load, so the result is this folder alone, in an already completed task.
            if (selfPickerFolder.Entry == null || !(selfPickerFolder.Entry is ICloudFolder))
            {
                resultList.Add(self);
                return Task<List<WpfCloudFolder>>.Factory.CompletedTask(resultList);
            }

            return Task<List<WpfCloudFolder>>.Factory.StartNewTCS(tcs =>
            {
                ICloudFolder searchEntry = selfPickerFolder.Entry as ICloudFolder;

                // The load goes through IgnoreExceptions before the continuation runs, so the walk
                // below follows whatever Parent links are set at that point.
                searchEntry.LoadWithAllParent().IgnoreExceptions().ContinueWithTCS(tcs, () =>
                {
                    List<ICloudFolder> entryList = new List<ICloudFolder>();

                    // Get entire list
                    while (searchEntry.Parent != null)
                    {
                        // Inserting at the front reverses the upward walk, so the list ends up
                        // ordered root first.
                        entryList.Insert(0, searchEntry);
                        searchEntry = searchEntry.Parent;
                    }
                    // The loop stops on the topmost folder, which has no Parent, so it still has
                    // to be added. For example, starting at B under A under Root gives [Root, A,
                    // B].
                    entryList.Insert(0, searchEntry);

                    BaseRootPickerFolder rootFolder = null;
                    // If a parser's root cluster is the combined local folder and that cluster
                    // recognizes the topmost entry, its shared root is reused instead of a new
                    // root being created.
                    var WpfCombinedLocalParser = new List<Parser>(PickerEntryParser.WpfParser.Parsers).Find(p => p.RootFolderCluster is VirtualWpfCombinedLocalPickerFolder);
                    if (WpfCombinedLocalParser != null && (WpfCombinedLocalParser.RootFolderCluster as VirtualWpfCombinedLocalPickerFolder).IsCombinedRootFolder(searchEntry))
                    {
                        rootFolder = WpfCombinedLocalParser.RootFolderCluster as BaseRootPickerFolder;
                    }
                    else
                    {
                        rootFolder = self.Picker.CreateRootFolder(entryList[0], null, string.Empty, selfIconImages);
                    }
                    IPickerFolder pickerFolder = rootFolder;
                    IPickerFolder parent = pickerFolder;

                    // Each pass creates the child from the previous picker folder and adds the
                    // previous one to the result. After the loop, parent is the deepest folder and
                    // is added last, so [Root, A, B] yields one wrapper each for Root, A and B.
                    for (int i = 1; i < entryList.Count; i++)
                    {
                        pickerFolder = ((BasePickerFolder)pickerFolder).CreateChildPickerFolder(entryList[i]);
                        resultList.Add(new WpfCloudFolder(parent));
                        parent = pickerFolder;
                    }
                    resultList.Add(new WpfCloudFolder(parent));

                    tcs.TrySetResult(resultList);
                });
            });
        }

        /// <summary>
        /// Cancellation is checked before the sequential walk starts at index 0.
        /// </summary>
        private static Task ListAllFolders(this IList<WpfCloudFolder> path, CancellationToken cancellationToken)
        {
            return Task.Factory.StartNewTCS(tcs =>
            {
                if (cancellationToken.IsCancellationRequested)
                {
                    tcs.SetCanceled();
                    return;
                }
                path.ListAllFoldersRecursion(tcs, 0, cancellationToken);
            });
        }

        /// <summary>
        /// Lists path[index] and recurses to index + 1 only in that listing's continuation, so the
        /// listings never overlap. The flag index + 1 == path.Count is true only for the last
        /// folder. Reaching index == path.Count sets the result, while cancellation seen at any
        /// step cancels the shared tcs instead.
        /// </summary>
        private static void ListAllFoldersRecursion(this IList<WpfCloudFolder> path, TaskCompletionSource<VoidTaskResult> tcs, int index, CancellationToken cancellationToken)
        {
            if (cancellationToken.IsCancellationRequested)
            {
                tcs.SetCanceled();
                return;
            }
            if (index >= path.Count)
            {
                tcs.SetResult();
            }
            else
            {
                path[index].ListAsync(IntPtr.Zero, cancellationToken, index + 1 == path.Count, false).ContinueWithTCS(tcs, () =>
                {
                    path.ListAllFoldersRecursion(tcs, index + 1, cancellationToken);
                });
            }
        }
    }
}
