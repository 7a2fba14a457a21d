/*
 * Maintains the file pane's breadcrumb: an observable list that starts with the file pane root
 * entry and has one entry per folder on the path, shown through NavigateListBox. The list is
 * rebuilt either from a folder's parent chain or from a history array. Each rebuild clears the
 * list, removes the ellipsis entry, rebinds the list box and recomputes the tooltip. A click or
 * Enter navigates through WpfNavigator to an entry's target folder with its source entry selected,
 * and the arrow keys are passed to the BreadcrumbBarStackPanel. NavigateListBox, WpfNavigator and
 * ContextMenuViewModel are set from outside and must be assigned before the methods that use them
 * run.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Linq;
using System.Threading;
using CloudStoragePicker;
using CloudStoragePicker.PickerEntry;
using CloudStoragePickerPaneUI.WPFUI.Commands.FilePane;
using CloudStoragePickerPaneUI.WPFUI.Model;
using CloudStorageService;
using System.Reflection;
using WpfNavigateEntry = CloudStoragePicker.WpfNavigateEntry<CloudStoragePickerPaneUI.WPFUI.Model.WpfCloudFolder>;
using WpfNavigateEntries = CloudStoragePicker.WpfNavigateEntries<CloudStoragePickerPaneUI.WPFUI.Model.WpfCloudFolder>;

namespace CloudStoragePickerPaneUI.WPFUI.ViewModel.FilePane
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    internal class FilePaneBreadcrumbViewModel : ObservableObject, IFilePaneBreadcrumbViewModel
    {
        #region privates

        private FilePaneBreadcrumbCommandModel _viewModelCommands;
        private WpfNavigateEntries _navigateEntries;

        private string _breadcrumbBarToolTip;

        #endregion

        /// <summary>
        /// The backing field always starts null, so a new list is always created here.
        /// </summary>
        public FilePaneBreadcrumbViewModel()
        {
            if (NavigateEntries == null)
            {
                NavigateEntries = new WpfNavigateEntries();
            }

            BreadcrumbBarToolTip = String.Empty;
        }

        public ListBox NavigateListBox { get; set; }

        public WpfCloudNavigator WpfNavigator { get; set; }

        [Obfuscation(Exclude = true)]
        public FilePaneBreadcrumbCommandModel ViewModelCommands =>
            _viewModelCommands ?? (_viewModelCommands = new FilePaneBreadcrumbCommandModel(this));

        #region BindingCommand

        [Obfuscation(Exclude = true)]
        public WpfNavigateEntries NavigateEntries
        {
            get => _navigateEntries;
            set
            {
                if (!ReferenceEquals(_navigateEntries, value))
                {
                    _navigateEntries = value;
                    Notify(nameof(NavigateEntries));
                }
            }
        }

        [Obfuscation(Exclude = true)]
        public string BreadcrumbBarToolTip
        {
            get => _breadcrumbBarToolTip;
            set
            {
                if (_breadcrumbBarToolTip != value)
                {
                    _breadcrumbBarToolTip = value;
                    Notify(nameof(BreadcrumbBarToolTip));
                }
            }
        }

        [Obfuscation(Exclude = true)]
        public IFilePaneCloudContextMenuViewModel ContextMenuViewModel { get; set; }

        public void ClickNavigateItemExecuteAction(WpfNavigateEntry entry)
        {
            // The target folder opens with the entry the user came from selected: for a breadcrumb
            // entry built from a parent chain, that is the child folder one level down.
            var selectItems = new string[] { entry.NavigateSrcEntryId };
            if (WpfNavigator.RootViewModel.RootContext.IsPreviewEnabled)
            {
                // With preview on, any existing selection marks are cleared before the navigation.
                ContextMenuViewModel.SetSelectedStatusforEntries(false);
            }

            WpfNavigator.OnExitSearch(false);
            WpfNavigator.NavigateToFolder(entry.NavigateTargetFolder, null, selectItems, FolderListActionEnum.GotoFolder);
        }

        #endregion BindingCommand

        public void NavigateToPath(WpfCloudFolder wpfFolder, string[] selectItems)
        {
            // The conversion also rebuilds the breadcrumb as a side effect.
            wpfFolder = ConvertFakePickerFolder(wpfFolder);

            // The tree is expanded through every level under the navigator's linked token, and
            // expansion failures are ignored. The listing step then runs on the synchronization
            // context captured at this call, so the method is meant to be called from the UI
            // thread.
            WpfNavigator.Executor.Invoke(() =>
                wpfFolder.ExpandAllLevelTreeView(WpfNavigator.LinkedCts.Token).IgnoreExceptions().ContinueWith(_ =>
                {
                    WpfNavigator.FolderListAndFocus(wpfFolder, selectItems, isNewNavigateFolder:true, isAddToHistory:true, isScrollToSelectedEntry:null, FolderListActionEnum.GotoFolder);
                }, CancellationToken.None, TaskContinuationOptions.None, TaskScheduler.FromCurrentSynchronizationContext()), RetryStrategy.Create(true, 3, 500));
        }

        public WpfCloudFolder ConvertFakePickerFolder(WpfCloudFolder wpfFolder)
        {
            // The breadcrumb is built first because its last entry supplies the parent that the
            // fake folder needs below.
            CreateBreadcrumbByWpfCloudFolder(wpfFolder);
            if (wpfFolder.PickerFolder is FakePickerFolder)
            {
                // The parent chain leaves the folder itself off the breadcrumb, so the last
                // entry's target is its direct parent. A real child folder is then created from
                // that parent for the same cloud folder.
                var parentFolder = NavigateEntries[NavigateEntries.Count - 1].NavigateTargetFolder;
                BasePickerFolder newParentFolder = (BasePickerFolder)parentFolder.Entry;
                wpfFolder = new WpfCloudFolder(newParentFolder.CreateChildPickerFolder(wpfFolder.Entry.Entry as ICloudFolder));
            }

            return wpfFolder;
        }

        #region BreadcrumbBar

        // Restore folder history and create BreadcrumbBar especially for Click Next/Prev button
        public void CreateBreadcrumbByWpfCloudFolderArray(WpfCloudFolder[] history)
        {
            NavigateEntries.Clear();
            NavigateEntries.Add(WpfNavigateEntry.FilePaneRootEntry);

            foreach (var clickedFolder in history)
            {
                // History entries select their own id, whereas entries built from a parent chain
                // select the id of the next folder down.
                NavigateEntries.Add(new WpfNavigateEntry(clickedFolder, clickedFolder.Entry.Id));
            }

            RefreshNavigateItems();

            // RefreshNavigateItems set ItemsSource to null, so rebinding here makes the list box
            // show the rebuilt list.
            NavigateListBox.ItemsSource = NavigateEntries;
            UpdateBreadcrumbBarToolTip();
        }

        // Create BreadcrumbBar by clicked WpfCloudFolder
        public void CreateBreadcrumbByWpfCloudFolder(WpfCloudFolder wpfFolder)
        {
            NavigateEntries.Clear();
            NavigateEntries.Add(WpfNavigateEntry.FilePaneRootEntry);

            var pickerFolder = wpfFolder.PickerFolder;
            // A folder with no parent walks no chain, and the breadcrumb holds only the root
            // entry.
            if (pickerFolder.Entry != null && pickerFolder.Entry.Parent != null)
            {
                var all = wpfFolder.GetAllParentAndSelf();
                // Waits for the asynchronous parent lookup while still pumping messages.
                all.WaitWithMsgPump();
                List<WpfCloudFolder> parents = all.Result;

                // The loop stops one short. For parents [A, B, C], the entries are (A, selecting
                // B's id) and (B, selecting C's id), and C gets no entry of its own.
                for (int i = 0; i < parents.Count - 1; i++)
                {
                    NavigateEntries.Add(new WpfNavigateEntry(parents[i], parents[i + 1].Entry.Id));
                }
            }

            RefreshNavigateItems();

            NavigateListBox.ItemsSource = NavigateEntries;
            UpdateBreadcrumbBarToolTip();
        }

        public void RefreshNavigateItems()
        {
            // Unbinds the list box before the list changes; callers bind it again afterwards.
            NavigateListBox.ItemsSource = null;
            
            // Removes the ellipsis entry so the list holds only path entries; AddEllipseEntry can
            // insert it again.
            var ellipseEntry = GetEllipseEntry();
            if (ellipseEntry != null)
            {
                NavigateEntries.Remove(ellipseEntry);
            }
        }

        public void UpdateBreadcrumbBarToolTip()
        {
            var tip = String.Empty;

            foreach (var entry in _navigateEntries)
            {
                // Names are joined with backslashes; entries named A, B and C give A\B\C.
                if (tip != string.Empty) tip += @"\";
                tip += entry.Name;
            }

            BreadcrumbBarToolTip = tip;
        }

        public WpfNavigateEntry GetEllipseEntry()
        {
            // Contains finds the shared CollapsedEntry instance.
            return !_navigateEntries.Contains(WpfNavigateEntry.CollapsedEntry) ? null : WpfNavigateEntry.CollapsedEntry;
        }

        public void AddEllipseEntry(object content)
        {
            var item = content as WpfNavigateEntry;
            // If content is not in the list, IndexOf returns -1 and the ellipsis is inserted at
            // the front.
            var index = _navigateEntries.IndexOf(item);

            _navigateEntries.Insert(index + 1, WpfNavigateEntry.CollapsedEntry);
        }

        #endregion BreadcrumbBar

        #region KeyDown

        public void NavigateListBoxEnterExecuteAction()
        {
            WpfNavigateEntry clickedEntry = null;
            // Searches from the last item for the focused container; items with no generated
            // container give null and are skipped.
            for (var i = (NavigateListBox.Items.Count - 1); i >= 0; i--)
            {
                ListBoxItem item = NavigateListBox.ItemContainerGenerator.ContainerFromIndex(i) as ListBoxItem;
                if (item != null && item.IsFocused)
                {
                    clickedEntry = (WpfNavigateEntry)item.DataContext;
                    break;
                }
            }

            // If no item has focus, Enter does nothing.
            if (clickedEntry == null)
            {
                return;
            }

            var selectItems = new string[] { clickedEntry.NavigateSrcEntryId };
            // Unlike a click, Enter neither leaves search nor clears preview selection.
            WpfNavigator.NavigateToFolder(clickedEntry.NavigateTargetFolder, null, selectItems, FolderListActionEnum.GotoFolder);
        }

        public void NavigateListBoxLeftExecuteAction()
        {
            // This relies on the list box's template having created an ItemsPresenter that
            // contains a BreadcrumbBarStackPanel.
            var itemsPresenter = NavigateListBox.FindVisualChild<ItemsPresenter>();
            var bcPanel = itemsPresenter.FindVisualChild<BreadcrumbBarStackPanel>();
            bcPanel.DoLeftArrow();
        }

        public void NavigateListBoxRightExecuteAction()
        {
            var itemsPresenter = NavigateListBox.FindVisualChild<ItemsPresenter>();
            var bcPanel = itemsPresenter.FindVisualChild<BreadcrumbBarStackPanel>();
            bcPanel.DoRightArrow();
        }

        #endregion KeyDown
    }
}
