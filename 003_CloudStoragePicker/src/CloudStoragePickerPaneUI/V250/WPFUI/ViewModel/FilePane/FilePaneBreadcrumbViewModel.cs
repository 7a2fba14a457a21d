/*
 * Keeps the breadcrumb for the file pane: a list that starts with the root entry and has one entry
 * per folder on the current path. Each entry holds the folder to open and the id of the item to
 * select there. The CreateBreadcrumb methods rebuild the list, detach it from NavigateListBox and
 * remove the collapsed ellipsis entry through RefreshNavigateItems, then reattach it and rebuild
 * the backslash-joined tooltip. Clicking an entry or pressing Enter on it navigates through
 * WpfNavigator. NavigateListBox and WpfNavigator are not set by the constructor and must be
 * assigned before most methods run.
 */
using BreadcrumbBarStackPanel = CloudStoragePickerPaneUI.WPFUI.BreadcrumbBarStackPanel;
using WpfNavigateEntry = CloudStoragePicker.WpfNavigateEntry<CloudStoragePickerPaneUI.V250.WPFUI.Model.WpfCloudFolder>;
using WpfNavigateEntries = CloudStoragePicker.WpfNavigateEntries<CloudStoragePickerPaneUI.V250.WPFUI.Model.WpfCloudFolder>;
namespace CloudStoragePickerPaneUI.V250.WPFUI.ViewModel.FilePane
{
    using CloudStoragePicker;
    using CloudStoragePicker.PickerEntry;
    using CloudStoragePickerPaneUI.V250.WPFUI.Commands.FilePane;
    using CloudStoragePickerPaneUI.V250.WPFUI.Model;
    using CloudStoragePickerPaneUI.V250.WPFUI.View.FilePane;
    using System.Collections.Generic;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Controls;

    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    internal class FilePaneBreadcrumbViewModel : ObservableObject, IFilePaneBreadcrumbViewModel
    {
        private FilePaneBreadcrumbCommandModel _viewModelCommands;
        private WpfNavigateEntries _navigateEntries;
        private string _breadcrumbBarToolTip;

        public FilePaneBreadcrumbViewModel()
        {
            // The field is still null at this point, so a new empty collection is always created
            // here.
            if (NavigateEntries == null)
            {
                NavigateEntries = new WpfNavigateEntries();
            }
            BreadcrumbBarToolTip = string.Empty;
        }


        public ListBox NavigateListBox
        {
            get;
            set;
        }

        public WpfCloudNavigator WpfNavigator
        {
            get;
            set;
        }


        [Obfuscation(Exclude = true)]
        public FilePaneBreadcrumbCommandModel ViewModelCommands
        {
            get
            {
                if (_viewModelCommands == null)
                {
                    _viewModelCommands = new FilePaneBreadcrumbCommandModel(this);
                }

                return _viewModelCommands;
            }
        }

        [Obfuscation(Exclude = true)]
        public WpfNavigateEntries NavigateEntries
        {
            get { return _navigateEntries; }
            set
            {
                if (_navigateEntries != value)
                {
                    _navigateEntries = value;
                    Notify("NavigateEntries");
                }
            }
        }

        [Obfuscation(Exclude = true)]
        public string BreadcrumbBarToolTip
        {
            get { return _breadcrumbBarToolTip; }
            set
            {
                if (_breadcrumbBarToolTip != value)
                {
                    _breadcrumbBarToolTip = value;
                    Notify("BreadcrumbBarToolTip");
                }
            }
        }

        [Obfuscation(Exclude = true)]
        public IFilePaneCloudContextMenuViewModel ContextMenuViewModel
        {
            get;
            set;
        }

        public void ClickNavigateItemExecuteAction(WpfNavigateEntry entry)
        {
            // The item to select in the target folder is the entry's source id.
            string[] selectItems = { entry.NavigateSrcEntryId };

            //Navigate to up-level folder
            //1. clear PreviewPane
            //2. turn off IsSelected property of data item when enabled preview pane
            if (WpfNavigator.RootViewModel.RootContext.IsPreviewEnabled)
            {
                // ContextMenuViewModel must be set whenever preview is enabled, because it is
                // dereferenced here.
                ContextMenuViewModel.SetSelectedStatusforEntries(false);
            }
            //exit searching
            WpfNavigator.OnExitSearch(false);
            //navigate action
            WpfNavigator.NavigateToFolder(entry.NavigateTargetFolder, null, selectItems, FolderListActionEnum.GotoFolder);
        }

        public void NavigateToPath(WpfCloudFolder wpfFolder, string[] selectItems)
        {
            //このkludgeな処理必要だよ
            wpfFolder = ConvertFakePickerFolder(wpfFolder);

            // The breadcrumb has already been rebuilt and any fake folder replaced. Next, every
            // tree level is expanded with exceptions ignored, and only then is the folder listed
            // and focused. The scheduler is taken from the synchronization context that is current
            // when the executor runs this lambda.
            WpfNavigator.Executor.Invoke(() =>
            {
                return wpfFolder.ExpandAllLevelTreeView(WpfNavigator.LinkedCts.Token).IgnoreExceptions()
                    .ContinueWith(_ =>
                    {
                        // This runs whether the expansion succeeded or not, because its exceptions
                        // are discarded and the continuation has no filtering options.
                        WpfNavigator.FolderListAndFocus(
                                        wpfFolder,
                                        selectItems,
                                        true,
                                        true,
                                        null,
                                        FolderListActionEnum.GotoFolder);
                    },
                    System.Threading.CancellationToken.None,
                    System.Threading.Tasks.TaskContinuationOptions.None,
                    System.Threading.Tasks.TaskScheduler.FromCurrentSynchronizationContext()
                );
            }, RetryStrategy.Create(true, 3, 500));
        }

        /// <summary>
        /// Compose all the WPFCloudFolder inLocationEntries into FilePaneBareadcrumb
        /// </summary>
        public void CreateBreadcrumbByWpfCloudFolderArray(WpfCloudFolder[] history)
        {
            NavigateEntries.Clear();
            NavigateEntries.Add(WpfNavigateEntry.FilePaneRootEntry);
            foreach (var value in history)
            {
                // Here each folder's source id is its own id, unlike
                // CreateBreadcrumbByWpfCloudFolder; the folders [A, B] give Root, A selecting A, B
                // selecting B.
                NavigateEntries.Add(new WpfNavigateEntry(value, value.Entry.Id));
            }

            RefreshNavigateItems();
            this.NavigateListBox.ItemsSource = this.NavigateEntries;

            UpdateBreadcrumbBarToolTip();
        }

        public WpfCloudFolder ConvertFakePickerFolder(WpfCloudFolder wpfFolder)
        {
            //このkludgeな処理必要だよ
            CreateBreadcrumbByWpfCloudFolder(wpfFolder);
            // A fake picker folder is rebuilt as a child of the folder in the last breadcrumb
            // entry. That entry was created by the CreateBreadcrumbByWpfCloudFolder call just
            // above, and its target is the next-to-last folder returned by GetAllParentAndSelf.
            if (wpfFolder.PickerFolder is FakePickerFolder)
            {
                wpfFolder = new WpfCloudFolder(
                                ((BasePickerFolder)NavigateEntries[NavigateEntries.Count - 1]
                                    .NavigateTargetFolder.Entry).CreateChildPickerFolder(
                                        wpfFolder.Entry.Entry as ICloudFolder),
                                    default(System.Threading.CancellationToken));
            }

            return wpfFolder;
        }

        /// <summary>
        /// 从WPfcloudFolder转换成节点信息（树状），一个节点为一个CloudFolder
        /// </summary>
        public void CreateBreadcrumbByWpfCloudFolder(WpfCloudFolder wpfFolder)
        {
            NavigateEntries.Clear();
            NavigateEntries.Add(WpfNavigateEntry.FilePaneRootEntry);

            var folder = wpfFolder.PickerFolder;

            // A folder with no entry or no parent leaves the breadcrumb holding only the root
            // entry.
            if (folder.Entry != null && folder.Entry.Parent != null)
            {
                var parentTask = wpfFolder.GetAllParentAndSelf();
                // Blocks while pumping messages, so the UI keeps processing until the parent list
                // is ready.
                parentTask.WaitWithMsgPump();
                var historyFolder = parentTask.Result;
                //add each cloudfolder↓
                for (int i = 0; i < historyFolder.Count - 1; i++)
                {
                    NavigateEntries.Add(new WpfNavigateEntry(historyFolder[i], historyFolder[i + 1].Entry.Id));
                }
            }

            RefreshNavigateItems();
            this.NavigateListBox.ItemsSource = this.NavigateEntries;

            UpdateBreadcrumbBarToolTip();
        }

        /// <summary>
        /// Notify NavigateItems to refresh display
        /// </summary>
        public void RefreshNavigateItems()
        {
            // Leaves the list box detached; both CreateBreadcrumb methods reassign ItemsSource
            // right after this call.
            this.NavigateListBox.ItemsSource = null;

            WpfNavigateEntry ellipseEntry = this.GetEllipseEntry();
            if (ellipseEntry != null)
            {
                // Removes the shared collapsed entry so that rebuilt lists and the tooltip don't
                // contain the ellipsis.
                this.NavigateEntries.Remove(ellipseEntry);
            }
        }

        public void UpdateBreadcrumbBarToolTip()
        {
            string temp = string.Empty;
            // Joins entry names with backslashes, so the entries Root, A and B give Root\A\B; an
            // empty list gives an empty tooltip.
            foreach (var item in _navigateEntries)
            {
                if (temp != string.Empty)
                {
                    temp += "\\";
                }
                temp += item.Name;
            }
            
            BreadcrumbBarToolTip = temp;
        }

        public WpfNavigateEntry GetEllipseEntry()
        {
            // The ellipsis is the single shared CollapsedEntry instance, so a Contains check is
            // enough to find it.
            if (_navigateEntries.Contains(WpfNavigateEntry.CollapsedEntry) == false)
            {
                return null;
            }


            return WpfNavigateEntry.CollapsedEntry;
        }
        public void AddEllipseEntry(object content)
        {
            WpfNavigateEntry currentEntry = content as WpfNavigateEntry;
            // If content is null or not in the list, IndexOf returns -1 and the ellipsis is
            // inserted at index 0.
            int currentIndex = _navigateEntries.IndexOf(currentEntry);

            _navigateEntries.Insert(currentIndex + 1, WpfNavigateEntry.CollapsedEntry);
        }

        public void NavigateListBoxEnterExecuteAction()
        {
            WpfNavigateEntry entry = null;
            // Scans the containers from last to first and stops at the first focused one;
            // containers that have not been generated are null and are skipped.
            for (int i = NavigateListBox.Items.Count - 1; i >= 0; i--)
            {
                ListBoxItem lbItem = this.NavigateListBox.ItemContainerGenerator.ContainerFromIndex(i) as ListBoxItem;
                if (lbItem != null && lbItem.IsFocused)
                {
                    entry = (WpfNavigateEntry)lbItem.DataContext;
                    break;
                }
            }
            if (entry == null)
            {
                return;
            }
            string[] selectItems = { entry.NavigateSrcEntryId };
            // Unlike a click, this does not exit search or clear the preview selection before
            // navigating.
            WpfNavigator.NavigateToFolder(entry.NavigateTargetFolder, null, selectItems, FolderListActionEnum.GotoFolder);
        }

        public void NavigateListBoxLeftExecuteAction()
        {
            // Arrow keys are passed to the BreadcrumbBarStackPanel found inside the list box's
            // items presenter.
            ItemsPresenter itemsPresenter = VisualTreeHelperUtils.FindVisualChild<ItemsPresenter>(NavigateListBox);
            BreadcrumbBarStackPanel icDisplayer = VisualTreeHelperUtils.FindVisualChild<BreadcrumbBarStackPanel>(itemsPresenter);
            icDisplayer.DoLeftArrow();
        }

        public void NavigateListBoxRightExecuteAction()
        {
            ItemsPresenter itemsPresenter = VisualTreeHelperUtils.FindVisualChild<ItemsPresenter>(NavigateListBox);
            BreadcrumbBarStackPanel icDisplayer = VisualTreeHelperUtils.FindVisualChild<BreadcrumbBarStackPanel>(itemsPresenter);
            icDisplayer.DoRightArrow();
        }
    }
}
