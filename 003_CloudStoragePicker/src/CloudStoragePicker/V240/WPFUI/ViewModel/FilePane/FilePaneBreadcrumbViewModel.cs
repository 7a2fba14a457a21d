/*
 * Maintains the file pane's breadcrumb bar: a list of WpfNavigateEntry items that starts with the
 * shared FilePaneRootEntry, is bound to a ListBox and is summarised in a backslash-joined tooltip.
 * The Create methods clear and rebuild the list, then call RefreshNavigateItems to detach the
 * ListBox and drop the shared CollapsedEntry. After that they reattach the list and rebuild the
 * tooltip. Clicks, Enter and arrow keys become navigation through WpfNavigator, targeting an
 * entry's folder and selecting its source Id. NavigateListBox and WpfNavigator are set from
 * outside and must be assigned before these methods run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using CloudStorageService;
using CloudStoragePicker.PickerEntry;
using CloudStoragePicker.V240.WPFUI.Commands.FilePane;
using CloudStoragePicker.V240.WPFUI.Model;

namespace CloudStoragePicker.V240.WPFUI.ViewModel.FilePane
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    internal class FilePaneBreadcrumbViewModel : ObservableObject, IFilePaneBreadcrumbViewModel
    {
        private WpfCloudNavigator _wpfNavigator;

        private FilePaneBreadcrumbCommandModel _viewModelCommands;

        private ListBox _navigateListBox;

        private WpfNavigateEntries _navigateEntries;

        private string _breadcrumbBarToolTip;

        public FilePaneBreadcrumbViewModel()
        {
            // On construction the backing field is still null, so an empty list is created.
            if (this.NavigateEntries == null)
            {
                this.NavigateEntries = new WpfNavigateEntries();
            }

            this.BreadcrumbBarToolTip = string.Empty;
        }

        public ListBox NavigateListBox { get => this._navigateListBox; set => this._navigateListBox = value; }

        public WpfCloudNavigator WpfNavigator { get => this._wpfNavigator; set => this._wpfNavigator = value; }

        [Obfuscation(Exclude = true)]
        public FilePaneBreadcrumbCommandModel ViewModelCommands
        {
            get
            {
                if (this._viewModelCommands == null)
                {
                    this._viewModelCommands = new FilePaneBreadcrumbCommandModel(this);
                }

                return this._viewModelCommands;
            }
        }

        [Obfuscation(Exclude = true)]
        public WpfNavigateEntries NavigateEntries
        {
            get { return this._navigateEntries; }

            set
            {
                if (this._navigateEntries != value)
                {
                    this._navigateEntries = value;
                    this.Notify(nameof(this.NavigateEntries));
                }
            }
        }

        [Obfuscation(Exclude = true)]
        public string BreadcrumbBarToolTip
        {
            get { return this._breadcrumbBarToolTip; }

            set
            {
                if (this._breadcrumbBarToolTip != value)
                {
                    this._breadcrumbBarToolTip = value;
                    this.Notify(nameof(this.BreadcrumbBarToolTip));
                }
            }
        }

        [Obfuscation(Exclude = true)]
        public IFilePaneCloudContextMenuViewModel ContextMenuViewModel { get; set; }

        public void ClickNavigateItemExecuteAction(WpfNavigateEntry entry)
        {
            // The entry's source Id is passed as the item to select, so the target folder opens
            // with that item selected.
            var selectItem = new[] { entry.NavigateSrcEntryId };
            // With preview on, selection marks are cleared before leaving the current folder, and
            // search is exited in every case.
            if (this.WpfNavigator.RootViewModel.RootContext.IsPreviewEnabled)
            {
                this.ContextMenuViewModel.SetSelectedStatusforEntries(false);
            }

            this.WpfNavigator.OnExitSearch(false);

            this.WpfNavigator.NavigateToFolder(entry.NavigateTargetFolder, null, selectItem, FolderListActionEnum.GotoFolder);
        }

        public void NavigateToPath(WpfCloudFolder wpfFolder, string[] selectItems)
        {
            this.CreateBreadcrumbByWpfCloudFolder(wpfFolder);

            // A FakePickerFolder is replaced by a real child folder created under the target of
            // the last breadcrumb entry, which was built just above from the folder's ancestors.
            if (wpfFolder.PickerFolder is FakePickerFolder)
            {
                wpfFolder = new WpfCloudFolder((this.NavigateEntries[this.NavigateEntries.Count - 1].NavigateTargetFolder.Entry as BasePickerFolder).CreateChildPickerFolder(wpfFolder.Entry.Entry as ICloudFolder), default(CancellationToken));
            }

            // Tree expansion runs through the navigator's executor with its linked cancellation
            // token; the listing continuation has no status condition, so it runs on the UI
            // context however expansion ends.
            this.WpfNavigator.Executor.Invoke(() => wpfFolder.ExpandAllLevelTreeView(this.WpfNavigator.LinkedCts.Token).IgnoreExceptions().ContinueWith(_ =>
                {
                    this.WpfNavigator.FolderListAndFocus(wpfFolder, selectItems, true, true, null, FolderListActionEnum.GotoFolder);
                }, CancellationToken.None, TaskContinuationOptions.None, TaskScheduler.FromCurrentSynchronizationContext()), RetryStrategy.Create(true, 3, 500));
        }

        public void CreateBreadcrumbByWpfCloudFolderArray(WpfCloudFolder[] history)
        {
            // Unlike CreateBreadcrumbByWpfCloudFolder, each history folder is both the target and
            // the source Id of its own entry.
            this.NavigateEntries.Clear();

            this.NavigateEntries.Add(WpfNavigateEntry.FilePaneRootEntry);

            foreach (var item in history)
            {
                this.NavigateEntries.Add(new WpfNavigateEntry(item, item.Entry.Id));
            }

            this.RefreshNavigateItems();

            this.NavigateListBox.ItemsSource = this.NavigateEntries;

            this.UpdateBreadcrumbBarToolTip();
        }

        public void CreateBreadcrumbByWpfCloudFolder(WpfCloudFolder wpfFolder)
        {
            this.NavigateEntries.Clear();

            this.NavigateEntries.Add(WpfNavigateEntry.FilePaneRootEntry);

            var pickerFolder = wpfFolder.PickerFolder;
            // A folder with no entry or no parent gets only the root entry.
            if (pickerFolder.Entry != null && pickerFolder.Entry.Parent != null)
            {
                var tTarget = wpfFolder.GetAllParentAndSelf();

                // Blocks until the ancestors are loaded, so the list is complete before
                // ItemsSource is reattached.
                tTarget.WaitWithMsgPump();

                var targetItems = tTarget.Result;

                // Each entry targets one item and carries the next item's Id as its source, and
                // the final item gets no entry of its own. E.g. items [P, Q, R] give entries (P,
                // Q.Id) and (Q, R.Id) after the root entry.
                for (var i = 0; i < targetItems.Count - 1; ++i)
                {
                    this.NavigateEntries.Add(new WpfNavigateEntry(targetItems[i], targetItems[i + 1].Entry.Id));
                }
            }

            this.RefreshNavigateItems();

            this.NavigateListBox.ItemsSource = this.NavigateEntries;

            this.UpdateBreadcrumbBarToolTip();
        }

        public void RefreshNavigateItems()
        {
            // ItemsSource is reset by the caller once this returns; CollapsedEntry is one shared
            // instance, so Remove drops only its first occurrence.
            this.NavigateListBox.ItemsSource = null;

            // remove collapsedEntry from entries
            var collapsedEntry = this.GetEllipseEntry();
            // remove ellipse
            if (collapsedEntry != null)
            {
                this.NavigateEntries.Remove(collapsedEntry);
            }
        }

        public void UpdateBreadcrumbBarToolTip()
        {
            // Names are joined with a backslash, e.g. A, B, C give A\B\C; a separator is added
            // only once the text is non-empty, so leading empty names add none.
            var toolTipSb = string.Empty;
            foreach (var item in this._navigateEntries)
            {
                if (toolTipSb != string.Empty)
                {
                    toolTipSb += "\\";
                }

                toolTipSb += item.Name;
            }

            this.BreadcrumbBarToolTip = toolTipSb;
        }

        public WpfNavigateEntry GetEllipseEntry()
        {
            // Returns the shared CollapsedEntry only while it is in the list, null otherwise.
            if (!this._navigateEntries.Contains(WpfNavigateEntry.CollapsedEntry))
            {
                return null;
            }
            else
            {
                return WpfNavigateEntry.CollapsedEntry;
            }
        }

        public void AddEllipseEntry(object content)
        {
            WpfNavigateEntry navigateEntry = content as WpfNavigateEntry;
            // If content is not in the list or is not a WpfNavigateEntry, IndexOf gives -1 and the
            // ellipsis goes to index 0.
            var idx = this._navigateEntries.IndexOf(navigateEntry);
            this._navigateEntries.Insert(idx + 1, WpfNavigateEntry.CollapsedEntry);
        }

        public void NavigateListBoxEnterExecuteAction()
        {
            WpfNavigateEntry item = null;

            // Searches from the last index down for the focused container; containers that are not
            // generated come back null and are skipped, and if none is focused nothing happens.
            for (var i = this.NavigateListBox.Items.Count - 1; i >= 0; i--)
            {
                var lbi = this.NavigateListBox.ItemContainerGenerator.ContainerFromIndex(i) as ListBoxItem;
                if (lbi != null && lbi.IsFocused)
                {
                    item = (WpfNavigateEntry)lbi.DataContext;
                    break;
                }
            }

            if (item == null)
            {
                return;
            }

            // Unlike a click, Enter neither exits search nor clears selection marks before
            // navigating.
            var toComeback = new[] { item.NavigateSrcEntryId };
            this.WpfNavigator.NavigateToFolder(item.NavigateTargetFolder, null, toComeback, FolderListActionEnum.GotoFolder);
        }

        public void NavigateListBoxLeftExecuteAction()
        {
            // The arrow key is handed to the BreadcrumbBarStackPanel found inside the ListBox's
            // ItemsPresenter.
            var breadcrumbBarStackPanel = VisualTreeHelperUtils.FindVisualChild<BreadcrumbBarStackPanel>(
                VisualTreeHelperUtils.FindVisualChild<ItemsPresenter>(NavigateListBox, null), null);
            breadcrumbBarStackPanel.DoLeftArrow();
        }

        public void NavigateListBoxRightExecuteAction()
        {
            var breadcrumbBarStackPanel = VisualTreeHelperUtils.FindVisualChild<BreadcrumbBarStackPanel>(
                VisualTreeHelperUtils.FindVisualChild<ItemsPresenter>(NavigateListBox, null), null);
            breadcrumbBarStackPanel.DoRightArrow();
        }
    }
}
