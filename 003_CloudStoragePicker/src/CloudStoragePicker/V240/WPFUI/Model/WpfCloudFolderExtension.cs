/*
 * Extension methods that rebuild the picker folder chain from the root down to a given folder,
 * then list every folder in that chain one after another. ExpandAllLevelTreeView runs
 * GetAllParentAndSelf, feeds its root-first path to ListAllFolders, and returns that same path
 * once the last listing has finished. Each step is attached as a continuation on one shared
 * TaskCompletionSource. A folder is listed only after the one above it has completed.
 */
using CloudStorageService;
using CloudStoragePicker;
using CloudStoragePicker.PickerEntry;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace CloudStoragePicker.V240.WPFUI.Model
{
    public static class WpfCloudFolderExtension
    {
        public static Task<List<WpfCloudFolder>> ExpandAllLevelTreeView(this WpfCloudFolder wpfCloudFolder, CancellationToken cancellationToken)
        {
            return Task<List<WpfCloudFolder>>.Factory.StartNewTCS(tcs =>
               {
                   wpfCloudFolder.GetAllParentAndSelf().ContinueWithTCS(tcs, parentList =>
                   {
                       ListAllFolders(parentList, cancellationToken).ContinueWithTCS(tcs, () =>
                        {
                            // The result is the path built earlier, root first, now with each
                            // folder listed.
                            tcs.TrySetResult(parentList);
                        });
                   });
               });
        }

        public static Task<List<WpfCloudFolder>> GetAllParentAndSelf(this WpfCloudFolder self)
        {
            List<WpfCloudFolder> folderList = new List<WpfCloudFolder>();

            IPickerFolder thisFolder = self.PickerFolder;
            var icons = thisFolder.IconImages;
            // An entry that is not a cloud folder has no parent chain to load, so the path is just
            // this folder, returned as an already completed task.
            if (thisFolder.Entry == null || !(thisFolder.Entry is ICloudFolder))
            {
                folderList.Add(self);
                return Task<List<WpfCloudFolder>>.Factory.CompletedTask(folderList);
            }

            return Task<List<WpfCloudFolder>>.Factory.StartNewTCS(tcs =>
            {
                // Make sure all the parent folders are loaded.
                ICloudFolder searchEntry = thisFolder.Entry as ICloudFolder;
                // Errors from loading the parents are ignored, and the walk below uses whatever
                // Parent links are set.
                searchEntry.LoadWithAllParent().IgnoreExceptions().ContinueWithTCS(tcs, () =>
                {
                    List<ICloudFolder> cloudFolderList = new List<ICloudFolder>();
                    // Inserting at the front keeps the list root first: starting at B in Root > A
                    // > B gives [Root, A, B]. The loop stops at the root, which is added after it.
                    while (searchEntry.Parent != null)
                    {
                        cloudFolderList.Insert(0, searchEntry);
                        searchEntry = searchEntry.Parent;
                    }
                    cloudFolderList.Insert(0, searchEntry);
                    BaseRootPickerFolder root = null;

                    // The parser list is copied and searched for one whose root cluster is the
                    // combined local folder. If that cluster claims this root, its shared root is
                    // reused instead of creating a new one.
                    Parser combinedRootParser = new List<Parser>(PickerEntryParser.WpfParser.Parsers).Find(p => p.RootFolderCluster is VirtualWpfCombinedLocalPickerFolder);
                    if (combinedRootParser != null && (combinedRootParser.RootFolderCluster as VirtualWpfCombinedLocalPickerFolder).IsCombinedRootFolder(searchEntry))
                    {
                        root = combinedRootParser.RootFolderCluster as BaseRootPickerFolder;
                    }
                    else
                    {
                        root = self.Picker.CreateRootFolder(cloudFolderList[0], null, String.Empty, icons, false);
                    }

                    IPickerFolder rootFolder = root;
                    IPickerFolder loopParentFolder = rootFolder;
                    // Each pass creates the child picker folder for the next cloud entry and wraps
                    // the previous one. The add after the loop wraps the deepest folder, so
                    // folderList gets one entry per cloud folder. A single-folder chain gets only
                    // the root.
                    for (int i = 1; i < cloudFolderList.Count; ++i)
                    {
                        rootFolder = ((BasePickerFolder)rootFolder).CreateChildPickerFolder(cloudFolderList[i]);
                        folderList.Add(new WpfCloudFolder(loopParentFolder));
                        loopParentFolder = rootFolder;
                    }
                    folderList.Add(new WpfCloudFolder(loopParentFolder));
                    tcs.TrySetResult(folderList);
                });
            });
        }

        private static Task ListAllFolders(IList<WpfCloudFolder> path, CancellationToken cancellationToken)
        {
            return Task.Factory.StartNewTCS(tcs =>
            {
                // A token that is already cancelled ends the task before any folder is listed.
                if (cancellationToken.IsCancellationRequested)
                {
                    tcs.SetCanceled();
                    return;
                }

                ListAllFoldersRecursion(tcs, path, 0, cancellationToken);
            });
        }

        private static void ListAllFoldersRecursion(TaskCompletionSource<VoidTaskResult> tcs, IList<WpfCloudFolder> path, int index, CancellationToken cancellationToken)
        {
            if (cancellationToken.IsCancellationRequested)
            {
                tcs.SetCanceled();
                return;
            }

            // Past the last folder every listing is done, so the shared task completes.
            if (index >= path.Count)
            {
                tcs.SetResult();
                return;
            }

            // Recursion happens only inside the continuation, so folder index+1 is listed after
            // folder index finishes, and the token is checked again between folders.
            path[index].ListAsync(IntPtr.Zero, cancellationToken).ContinueWithTCS(tcs, () =>
            {
                ListAllFoldersRecursion(tcs, path, index + 1, cancellationToken);
            });
        }
    }
}
