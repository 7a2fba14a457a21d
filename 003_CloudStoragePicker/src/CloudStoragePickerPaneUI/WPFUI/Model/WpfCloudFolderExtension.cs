/*
 * Rebuilds the chain of picker folders from a cloud folder's root down to the folder itself, then
 * lists each level in order so every level above the folder can be shown expanded.
 * GetAllParentAndSelf produces the chain. ListAllFolders walks that chain one ListAsync call at a
 * time through a single shared TaskCompletionSource. ExpandAllLevelTreeView runs the two stages in
 * sequence and returns the chain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using CloudStoragePicker;
using PickerEntry = CloudStoragePicker.PickerEntry;
using CloudStorageService;

namespace CloudStoragePickerPaneUI.WPFUI.Model {
    public static class WpfCloudFolderExtension {
        /// <summary>
        /// The returned task gets the root-first chain only after every level in it has been
        /// listed.
        /// </summary>
        public static Task<List<WpfCloudFolder>> ExpandAllLevelTreeView(this WpfCloudFolder wpfCloudFolder, CancellationToken cancellationToken) {
            return Task<List<WpfCloudFolder>>.Factory.StartNewTCS((tcs) => {
                wpfCloudFolder.GetAllParentAndSelf().ContinueWithTCS(tcs, (parentList) => {
                    parentList.ListAllFolders(cancellationToken).ContinueWithTCS(tcs, () => {
                        tcs.TrySetResult(parentList);
                    });
                });
            });
        }

        public static Task<List<WpfCloudFolder>> GetAllParentAndSelf(this WpfCloudFolder self) {
            var parentList = new List<WpfCloudFolder>();
            IPickerFolder wpfFolder = self.PickerFolder;
            var iconImages = wpfFolder.IconImages;
            // Only cloud folder entries have parents that can be loaded; any other folder yields
            // an already completed one-item chain holding the folder itself.
            if (wpfFolder.Entry != null && wpfFolder.Entry is ICloudFolder) {
                return Task<List<WpfCloudFolder>>.Factory.StartNewTCS((tcs) => {
                    var searchEntry = (ICloudFolder)wpfFolder.Entry;
                    searchEntry.LoadWithAllParent()
                        .IgnoreExceptions()
                        .ContinueWithTCS(tcs, () => {
                            List<ICloudFolder> path = new List<ICloudFolder>();

                            // Walks Parent links upward, inserting at the front so path ends up
                            // root first. For example, Root > A > B gives [Root, A, B], with
                            // searchEntry left pointing at Root.
                            while (searchEntry.Parent != null) {
                                path.Insert(0, searchEntry);
                                searchEntry = searchEntry.Parent;
                            }
                            path.Insert(0, searchEntry);
                            PickerEntry.BaseRootPickerFolder rootPickerFolder = null;
                            // If a parser's root cluster is the combined local folder and that
                            // cluster recognises this root, it is reused as the root. Otherwise a
                            // new root picker folder is created for path[0].
                            var parser = new List<Parser>(PickerEntryParser.WpfParser.Parsers).Find(p => p.RootFolderCluster is PickerEntry.VirtualWpfCombinedLocalPickerFolder);
                            if (parser != null && (parser.RootFolderCluster as PickerEntry.VirtualWpfCombinedLocalPickerFolder).IsCombinedRootFolder(searchEntry)) {
                                rootPickerFolder = parser.RootFolderCluster as PickerEntry.BaseRootPickerFolder;
                            } else {
                                rootPickerFolder = self.Picker.CreateRootFolder(path[0], null, string.Empty, iconImages, false);
                            }
                            IPickerFolder tempParent = rootPickerFolder;
                            IPickerFolder wpfParent = tempParent;
                            // Each pass creates the child picker for path[i] but wraps the
                            // previous level, so parentList trails tempParent by one. For [Root,
                            // A, B], the loop adds Root and A, and the add after the loop adds B,
                            // giving one wrapper per path element.
                            for (int i = 1; i < path.Count; i++) {
                                tempParent = ((PickerEntry.BasePickerFolder)tempParent).CreateChildPickerFolder(path[i]);
                                parentList.Add(new WpfCloudFolder(wpfParent, default(CancellationToken)));
                                wpfParent = tempParent;
                            }
                            parentList.Add(new WpfCloudFolder(wpfParent, default(CancellationToken)));
                            tcs.TrySetResult(parentList);
                        });
                });
            } else {
                parentList.Add(self);
                return Task<List<WpfCloudFolder>>.Factory.CompletedTask(parentList);
            }
        }

        static Task ListAllFolders(this IList<WpfCloudFolder> path, CancellationToken cancellationToken) {
            return Task.Factory.StartNewTCS((tcs) => {
                // If cancellation is already requested, the task is cancelled before any folder is
                // listed; otherwise listing starts at index 0.
                if (cancellationToken.IsCancellationRequested) {
                    tcs.SetCanceled();
                    return;
                }
                path.ListAllFoldersRecursion(tcs, 0, cancellationToken);
            });
        }

        /// <summary>
        /// Lists path[index] and recurses for the next index only in its continuation, so levels
        /// load strictly one after another. The shared tcs completes once the index passes the end,
        /// or is cancelled at whichever step first sees the token.
        /// </summary>
        private static void ListAllFoldersRecursion(this IList<WpfCloudFolder> path, TaskCompletionSource<VoidTaskResult> tcs, int index, CancellationToken cancellationToken) {
            if (cancellationToken.IsCancellationRequested) {
                tcs.SetCanceled();
                return;
            }

            if (index >= path.Count) {
                tcs.SetResult();
                return;
            }
            // The third argument is true only for the last element, the folder the chain was built
            // for.
            path[index]
                .ListAsync(IntPtr.Zero, cancellationToken, (index + 1 == path.Count), false)
                .ContinueWithTCS(tcs, () => {
                    path.ListAllFoldersRecursion(tcs, index + 1, cancellationToken);
                });
        }
    }
}
