/*
 * Finds, selects and returns the TreeViewItem that shows a given cloud folder in the folder tree,
 * and declares a flags enum of link-sharing methods. If the folder is not listed yet, the nearest
 * listed ancestor is filled through the picker service. The item is then found later, when the
 * tree's container generator raises its status events, and handed back through a
 * TaskCompletionSource. If the folder is listed, SelectedItemChain is built as a path from the
 * cloud root down to the target. That path is then walked one container at a time, expanding each
 * level. Service tasks are waited on inside Task.Run, so the blocking Wait happens on a pool
 * thread.
 */
using CloudStoragePicker.V220.WPFUI.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows;
using CloudStorageService;
using Microsoft.Win32;
using CloudStoragePicker.V220.WPFUI.View;
using System.Reflection;
using System.Runtime.InteropServices;

namespace CloudStoragePicker.V220.WPFUI.ViewModel
{
    /// <summary>
    /// 云盘面板，一个CloudStorage存储实例相对应一个该对象，左侧文件夹树型结构；
    /// 每个文件夹节点下包含一个FolderItemList，包含该节点的所有子文件夹及文件；
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public partial class FilePaneCloudViewModel : FilePaneViewModelBase
    {
        /// <summary>
        /// Each value is a distinct bit, so several methods can be combined in one value, e.g.
        /// Email | Clipboard gives 9.
        /// </summary>
        [Flags]
        enum ShareCloudLinkMethods
        {
            Email=1,
            InstantMessaging=2,
            SocialMedia=4,
            Clipboard=8
        }
        /// <summary>
        /// 选中某个文件（夹）项，通过定位将其显示，若当前节点超出窗口范围则进行滚动显示，使其对用户可见；
        /// </summary>
        /// <returns></returns>
        public override async Task<bool> SetSelectedItemVisible()
        {
            // Adds no behaviour of its own; the scrolling and locating are done entirely by the
            // base class.
            return await base.SetSelectedItemVisible();
        }

        //4/7/2022 added for case of redundant clicks to top folder, etc.
        /// <summary>
        /// Sets the item to the selected item asynchronously.
        /// </summary>
        /// <param name="target">The target.</param>
        /// <returns>Task&lt;TreeViewItem&gt;.</returns>
        private async Task<TreeViewItem> SetItemToSelected(WpfCloudFolder target)
        {
            var parent = FolderTreeView;
            // This one source is completed by whichever branch finishes. It is used both by the
            // unlisted path and by the generator handler in the chain walk.
            var tcs = new TaskCompletionSource<TreeViewItem>();
            if (target == null)
                return null;
            // An unlisted folder has no children in the view yet, so its container cannot exist
            // until an ancestor's contents have been added.
            if (!target.IsListed)
            {
                // Climbs the Parent links to the closest listed ancestor. If none is found, the
                // method returns null without changing the view.
                var newTarget = target.Parent;
                while (newTarget != null && !newTarget.IsListed)
                    newTarget = newTarget.Parent;
                if (newTarget != null)
                {
                    await CSStorage.CSStoragePickerService.AddFolderSubToCloudViewAsync(newTarget as WpfCloudFolder);
                    var handler = (EventHandler)null;
                    // The handler is declared as null first so that the lambda can refer to itself
                    // and unsubscribe from StatusChanged once it has produced a result.
                    handler = (sender, e) =>
                    {
                        if (parent.ItemContainerGenerator.Status == System.Windows.Controls.Primitives.GeneratorStatus.Error
                            || parent.ItemContainerGenerator.Status == System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
                        {
                            // Error is treated like ContainersGenerated, so a failed generation
                            // still ends the wait, with whatever container can be found.
                            var result = VisualTreeHelperUtils.FindVisualChildWithBFS<TreeViewItem>(parent, 
                                o => o.DataContext == target);

                            // A null result means the container for the target is virtualized
                            // away, e.g. when the already selected top folder is clicked again.
                            if(result==null)//fix case of clicking selected top folder entry again, etc.
                            {
                                int index = parent.Items.IndexOf(target);
                                if (index != -1)
                                {
                                    var virtualItemsControl = VisualTreeHelperUtils.FindVisualChild<VirtualizingPanel>(parent);
                                    if (virtualItemsControl != null)
                                    {
                                        // BringIndexIntoView is looked up through reflection with
                                        // non-public flags, because it is not part of the public
                                        // panel API.
                                        var bringIntoViewMethod = virtualItemsControl.GetType().GetMethod("BringIndexIntoView",
                                            BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);

                                        if (bringIntoViewMethod == null)
                                        {
                                            tcs.SetResult(null);
                                            parent.ItemContainerGenerator.StatusChanged -= handler;
                                            return;
                                        }
                                        // Returns without completing tcs and keeps the handler
                                        // attached. Scrolling the index into view makes the
                                        // generator create the container, and the next status
                                        // change runs this handler again.
                                        bringIntoViewMethod.Invoke(virtualItemsControl, new object[] { index });
                                        return;
                                    }
                                }
                            }

                            tcs.SetResult(result);  // 返回找到的 TreeViewItem
                            parent.ItemContainerGenerator.StatusChanged -= handler;
                        }
                    };
                    // Waits 100 ms, which gives the view time to react to
                    // AddFolderSubToCloudViewAsync before the generator status is checked.
                    var delayTask = Task.Delay(100).ContinueWith(_ => target);
                    delayTask.ContinueWith(task =>
                    {
                        var listedFolder = task.Result;
                        if (listedFolder != null)
                        {
                            // The handler is attached only if the target is still unlisted or
                            // generation has already begun. Otherwise tcs is completed with null.
                            if (!listedFolder.IsListed
                                || parent.ItemContainerGenerator.Status != System.Windows.Controls.Primitives.GeneratorStatus.NotStarted)
                            {
                                parent.ItemContainerGenerator.StatusChanged += handler;
                                // If generation has already finished, no further StatusChanged may
                                // come. The handler is therefore run once on the UI thread, unless
                                // a result has already been set.
                                if (parent.ItemContainerGenerator.Status == System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated
                                    || parent.ItemContainerGenerator.Status == System.Windows.Controls.Primitives.GeneratorStatus.Error)
                                    parent.Dispatcher.BeginInvoke(new Action(() =>
                                    {
                                        if (!tcs.Task.IsCompleted)
                                            handler(parent.ItemContainerGenerator, EventArgs.Empty);
                                    }));
                                return;
                            }
                        }
                        tcs.SetResult(null);
                    });

                    return await tcs.Task;
                }

                return null;
            }
            else
            {
                // The label lets the code run again after SelectedItemChain has been built, so the
                // walk below always starts with a chain in place.
                repeat:
                if (target == null)
                    return null;
                if (SelectedItemChain == null || SelectedItemChain.FirstOrDefault(x => x is WpfCloudFolder) == null)
                {
                    // Task.Run unwraps the returned Task, so awaiting it yields the root folder
                    // itself rather than a task.
                    var taskGetRootFolder = Task.Run( () =>
                    {
                        var rootSetTask = CSStorage.CSStoragePickerService.GetRootFolderAsync();//放在外面，确实能避免互锁现象发生
                        rootSetTask.Wait();
                        return rootSetTask;
                    });
                    var cloudRootFolder = await taskGetRootFolder;

                    // When the target is the root, the chain has a single element and the walk
                    // loop does nothing.
                    if (target == cloudRootFolder)
                    {
                        SelectedItemChain = new List<WpfCloudFolder>() { target };
                    }
                    else
                    {
                        var taskGetTargetParent = Task.Run( () =>
                        {
                            var getTargetParentTask = CSStorage.CSStoragePickerService.GetParentOfTargetAsync(target, cloudRootFolder);//放在外面，确实能避免互锁现象发生
                            getTargetParentTask.Wait();
                            return (WpfCloudFolder)getTargetParentTask.Result;
                        });
                        var parentFolder = await taskGetTargetParent;

                        // Since only client generated folder is converted, folder cannot possibly be virtual folder.
                        // Therefore FilePaneCloudViewModel is the most proper place to set SelectedItemChain.
                        // Even if the event of selection change is overrided in CloudTreeViewItem, the virtual folder's child cannot be normally obtained
                        // (Operation), it will just break the behavior of this method, so  we cannot just override it ,simply call base here.
                        SelectedItemChain = target.GetParent(rootFolder);
                        // The parent is listed before the walk, so that the target's container can
                        // be generated beneath it.
                        if (!parentFolder.IsListed)
                            await CSStorage.CSStoragePickerService.AddFolderSubToCloudViewAsync(parentFolder);
                        // The walk below expects the chain to start with the root, which is
                        // container index 0. For example, the chain [A, B] becomes [root, A, B].
                        if (((List<WpfCloudFolder>)SelectedItemChain)[0].MName != "/")
                            ((List<WpfCloudFolder>)(SelectedItemChain)).Insert(0, cloudRootFolder);

                    }

                    // After the chain is set, control jumps back. This time the check finds a
                    // WpfCloudFolder in the chain and moves on to the walk.
                    goto repeat;
                }

                // Selects the first top-level entry, which is taken to be the root. It is expanded
                // only when it has subfolders, because a childless item has nothing to generate.
                parent.SelectedIndex = 0;
                var item = (TreeViewItem)parent.ItemContainerGenerator.ContainerFromIndex(0);
                if (rootFolder.ChildFolders.Count > 0)
                    item.IsExpanded = true;
                // Step i matches SelectedItemChain[i] among the children of the container from
                // step i-1. With [root, A, B], step 1 finds A under the root and step 2 finds B
                // under A.
                var step = 1;
                for (; step < SelectedItemChain.Count; step++)
                {
                    // If this level's children have not been generated yet, the method waits for
                    // the StatusChanged event instead of walking further. The event searches this
                    // level for the target and completes tcs.
                    if (item.ItemContainerGenerator.Status != System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
                    {
                        item.ItemContainerGenerator.StatusChanged += (sender, e) =>
                        {
                            if (item.ItemContainerGenerator.Status == System.Windows.Controls.Primitives.GeneratorStatus.ContainersGenerated)
                            {
                                var result = VisualTreeHelperUtils.FindVisualChildWithBFS<TreeViewItem>(item,
                          o => o.DataContext == target);  // 自定义条件判断
                                item.IsExpanded = true;
                                tcs.TrySetResult(result);  // 返回找到的 TreeViewItem
                            }
                        };
                        return await tcs.Task;
                    }
                    var childIndex = item.Items.IndexOf(SelectedItemChain[step]);
                    if (((WpfCloudFolder)SelectedItemChain[step]).ChildFolders.Count > 0)
                        item.IsExpanded = true;
                    // ContainerFromIndex returns null for a child with no container, for example
                    // one that has been virtualized, and the method then gives up and returns
                    // null.
                    item = (TreeViewItem)item.ItemContainerGenerator.ContainerFromIndex(childIndex);
                    if (item == null)
                        return null;

                }
                // Searches inside the last container reached for the item whose DataContext is the
                // target.
                return VisualTreeHelperUtils.FindVisualChildWithBFS<TreeViewItem>(item, o => o.DataContext == target);
            }

        }
    }
}
