/*
 * Code-behind for a ListView that shows one tool's entries. When an ActionListViewViewModel
 * becomes the DataContext, it reads the tool type, picks a GridView resource, grouping and
 * selection mode for that type, and installs a BGTEntryComparer as the custom sort of the items'
 * default view. Selection changes, cloud-row clicks, checkbox toggles and header clicks go to the
 * view model. For the deduper types, selection also updates the header text and sets Enabled on
 * files by group. The flags _tabFlag and _mouseFlag are shared by the focus, mouse and key
 * handlers, so keyboard entry into the list reports the view model's existing selection once.
 * Loaded and Unloaded attach and detach system-preference and folder-entry handlers, and the theme
 * dictionary is swapped for high contrast.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Win32;
using GalroVel.CommonUtils;
using GalroVel.Model;
using GalroVel.Properties;
using GalroVel.ViewModel;

namespace GalroVel.Controls
{
    /// <summary>
    /// Interaction logic for BGTActionListView.xaml
    /// </summary>
    public partial class BGTActionListView
    {
        /// <summary>
        /// Set from the navigator's GalroVelInfo each time a view model arrives. Init and most
        /// handlers branch on it.
        /// </summary>
        private BGToolType _bgtToolType;
        /// <summary>
        /// Created anew in Init for the current tool type and kept by header clicks. Its sort
        /// property and direction carry over to source updates until the next view model arrives.
        /// </summary>
        private BGTEntryComparer _bGTEntryComparer;
        /// <summary>
        /// Holds the view model's SelectedItems, taken in ListViewGetFocus. The next selection
        /// change passes it to ActionListView_TabSelected, which then sets this field to null.
        /// </summary>
        private List<IBGTEntry> _selectedEntries = new List<IBGTEntry>();
        // this flag to tell if the selection is triggered by a tab action
        private bool _tabFlag;
        // this flag to tell if the focus on listview is cased by mouse clicks
        private bool _mouseFlag;

        public BGTActionListView()
        {
            // Only builds the XAML tree. The view, grouping and sort are set in Init once a view
            // model arrives.
            InitializeComponent();
        }

        /// <summary>
        /// Runs each time the DataContext changes to an ActionListViewViewModel. Event handlers
        /// and the cloud view's group style are added again on every run.
        /// </summary>
        private void Init()
        {
            // Folder-style tools share the file cleaner view, and each other listed type gets its
            // own view. A type not listed here leaves View unchanged.
            if (_bgtToolType == BGToolType.Downloads ||
                _bgtToolType == BGToolType.Documents ||
                _bgtToolType == BGToolType.Pictures || _bgtToolType == BGToolType.Custom || _bgtToolType == BGToolType.CustomCloud ||
                _bgtToolType == BGToolType.ZenlaRoFolder || _bgtToolType == BGToolType.PinnedFolders || _bgtToolType == BGToolType.Organizer)
            {
                View = FindResource("FileCleanerView") as ViewBase;
            }
            else if (_bgtToolType == BGToolType.Temporary)
            {
                View = FindResource("TemporaryCleanerView") as ViewBase;
            }
            else if (_bgtToolType == BGToolType.RecycleBin)
            {
                View = FindResource("RecycleBinCleanerView") as ViewBase;
            }
            else if (_bgtToolType == BGToolType.UnprotectedCloud)
            {
                View = FindResource("CloudView") as ViewBase;
                GroupStyle cloudGroupStyle = new GroupStyle
                {
                    ContainerStyle = FindResource("LVFileCleanerGroupStyle") as Style
                };
                bgtActionListView.GroupStyle.Add(cloudGroupStyle);
            }
            else if (_bgtToolType == BGToolType.Deduper || _bgtToolType == BGToolType.CannedDeduper)
            {
                View = FindResource("DeduperView") as ViewBase;
                // The Contains check stops repeated Init runs from stacking the same resource
                // group style.
                GroupStyle groupStyle = FindResource("DeduperViewGroupStyle") as GroupStyle;
                if (!GroupStyle.Contains(groupStyle))
                    GroupStyle.Add(groupStyle);
                CollectionView cv = CollectionViewSource.GetDefaultView(Items) as CollectionView;
                // Groups rows by each entry's GroupIndex property, so members of one duplicate
                // group appear together. The Any check stops a second description from being added
                // when Init runs again.
                PropertyGroupDescription groupDescription = new PropertyGroupDescription("GroupIndex");
                if (!cv.GroupDescriptions.OfType<PropertyGroupDescription>().Any(g => g.PropertyName == "GroupIndex"))
                    cv.GroupDescriptions.Add(groupDescription);
                // In Multiple mode each click toggles a row instead of replacing the whole
                // selection.
                SelectionMode = SelectionMode.Multiple;
                ((View as GridView).Columns as INotifyCollectionChanged).CollectionChanged += Columns_CollectionChanged;

                // The label-button event re-applies header margins whenever the ignored-files view
                // changes.
                ActionListViewViewModel viewModel = DataContext as ActionListViewViewModel;
                if (viewModel != null)
                    viewModel.BGTViewModels.FilesVisibilityViewModel.NotifyLabelButtonEvent += OnShowIgnoredFilesOnlyChanged;
            }

            // Rebuilding the comparer here resets any sort chosen earlier by header clicks.
            _bGTEntryComparer = new BGTEntryComparer(_bgtToolType);
            // Sorting is applied to the default view of ItemsSource. If that view is not a
            // ListCollectionView, no custom sort is set.
            if (CollectionViewSource.GetDefaultView(ItemsSource) is ListCollectionView view)
                view.CustomSort = _bGTEntryComparer;

            ActionListViewViewModel listViewModel = DataContext as ActionListViewViewModel;
            if (listViewModel != null)
            {
                // Hands this control instance to the view model.
                listViewModel.ActionListView = this;
                // Re-applies the sort each time the current folder's entries change. Unloaded
                // removes this handler from whichever folder is current at that time.
                listViewModel.ListViewNavigator.GalroVelInfo.CurrentFolder.Entries.CollectionChanged += BgtActionListView_SourceUpdated;
            }
        }

        /// <summary>
        /// Shifts header margins by one value: 5 when only ignored files are shown, 58 otherwise.
        /// For example, with 58 the first header gets (2,0,-58,0), middle headers get (58,0,-58,0)
        /// and the last header gets (58,0,0,0).
        /// </summary>
        private void OnShowIgnoredFilesOnlyChanged()
        {
            // The visibility state is read from the main window's view model, not from this
            // list's. Nothing changes if that context is not a BGTActionWindowViewModel.
            BGTActionWindowViewModel bgtWindowViewModel = BGTActionWindow.MainWindow.DataContext as BGTActionWindowViewModel;
            if (bgtWindowViewModel != null && DataContext is ActionListViewViewModel listViewViewModel)
            {
                if (View is GridView gridView && gridView.Columns.Count > 0)
                {
                    int margin = bgtWindowViewModel.FilesVisibilityViewModel.ShowIgnoredFilesOnly ? 5 : 58;
                    (gridView.Columns[0].Header as FrameworkElement).Margin = new Thickness(2, 0, -margin, 0);
                    (gridView.Columns[gridView.Columns.Count - 1].Header as FrameworkElement).Margin = new Thickness(margin, 0, 0, 0);
                    // The loop skips the first and last columns, which were set just above.
                    for (int i = 1; i < gridView.Columns.Count - 1; i++)
                        (gridView.Columns[i].Header as FrameworkElement).Margin = new Thickness(margin, 0, -margin, 0);
                }
            }
        }

        /// <summary>
        /// Reacts to column drags by users. It keeps column 0 in place and keeps the position-based
        /// header margins consistent.
        /// </summary>
        private void Columns_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            GridViewColumnCollection columns = (GridViewColumnCollection)sender;
            if (e.Action == NotifyCollectionChangedAction.Move)
            {
                GridView gridView = View as GridView;
                // A move into or out of index 0 is undone by moving the column back. The handler
                // is detached around that Move so the reverse move does not re-enter this method.
                if (e.NewStartingIndex == 0 || e.OldStartingIndex == 0)
                {
                    ((INotifyCollectionChanged)gridView.Columns).CollectionChanged -= Columns_CollectionChanged;
                    columns.Move(e.NewStartingIndex, e.OldStartingIndex);
                    ((INotifyCollectionChanged)gridView.Columns).CollectionChanged += Columns_CollectionChanged;
                    return;
                }
                // count is the last column's index. Margins depend on position, so when the last
                // column trades places the two margins are swapped. For example, with 5 columns
                // (count 4), moving column 4 to 2 swaps the margins of the headers now at 2 and at
                // 4.
                int count = (gridView.Columns.Count - 1);
                if (e.OldStartingIndex == count)
                {
                    Thickness tmpThinckness = (gridView.Columns[e.NewStartingIndex].Header as FrameworkElement).Margin;
                    (gridView.Columns[e.NewStartingIndex].Header as FrameworkElement).Margin = (gridView.Columns[count].Header as FrameworkElement).Margin;
                    (gridView.Columns[count].Header as FrameworkElement).Margin = tmpThinckness;
                }
                else if (e.NewStartingIndex == count)
                {
                    // When a column moves into the last slot, the former last column now sits at
                    // count - 1, so those two margins are swapped.
                    Thickness tmpThinckness = (gridView.Columns[count - 1].Header as FrameworkElement).Margin;
                    (gridView.Columns[count - 1].Header as FrameworkElement).Margin = (gridView.Columns[count].Header as FrameworkElement).Margin;
                    (gridView.Columns[count].Header as FrameworkElement).Margin = tmpThinckness;
                }
            }
        }

        /// <summary>
        /// Acts only while IsNeedFireSelectedChange is set. It is also called with null arguments
        /// from the focus handler, which is why e is null-checked further down.
        /// </summary>
        private void ActionListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ActionListViewViewModel viewModel = DataContext as ActionListViewViewModel;

            if (viewModel != null && viewModel.IsNeedFireSelectedChange)
            {
                // A pending tab entry reports the saved selection instead of the current one and
                // skips all other work for this change.
                if (_tabFlag)
                {
                    viewModel.ActionListView_TabSelected(_selectedEntries);
                    _tabFlag = false;
                    _selectedEntries = null;
                    return;
                }

                // Exactly one selected item goes to the single-select call. Zero or several go to
                // the multi-select call.
                if (SelectedItems.Count == 1)
                    viewModel.ActionListView_SingleSelected(SelectedItem as IBGTEntry);
                else
                    viewModel.ActionListView_MultiSelected();

                if (_bgtToolType == BGToolType.Deduper || _bgtToolType == BGToolType.CannedDeduper)
                {
                    if (viewModel.BGTViewModels is BGTActionWindowViewModel radioButtonViewModel)
                    {
                        radioButtonViewModel.ShowFiles = string.Empty;
                        // With nothing selected, the header sums up all rows: count and total size
                        // when ShowFilesLastAccessed is on, count only otherwise.
                        if (SelectedItems.Count == 0)
                        {
                            if (viewModel.BGTViewModels.FilesVisibilityViewModel.ShowFilesLastAccessed)
                            {
                                List<BaseBGTFile> items = Items.OfType<BaseBGTFile>().ToList();
                                radioButtonViewModel.ShowFilesHeader = string.Format(Properties.Resources.SHOWING_DUPLICATES_OCCUPYING, Items.Count, Utils.FormatBytes(items.Sum(x => x.Size)));
                            }
                            else
                            {
                                radioButtonViewModel.ShowFilesHeader = string.Format(Properties.Resources.SHOWING_DUPLICATES_IGNORED, Items.Count);
                            }
                        }
                        else
                        {
                            // The count includes every selected item, but the size sums only
                            // BaseBGTFile items.
                            List<BaseBGTFile> selectedFiles = SelectedItems.OfType<BaseBGTFile>().ToList();
                            radioButtonViewModel.ShowFilesHeader = string.Format(Properties.Resources.FILES_SELECTED, SelectedItems.Count, Utils.FormatBytes(selectedFiles.Sum(x => x.Size)));
                        }
                    }

                    // e is null when called from the focus handler, so group enabling runs only
                    // for real selection events.
                    if (e != null && viewModel.BGTViewModels.FilesVisibilityViewModel.ShowFilesLastAccessed)
                    {
                        if (e.AddedItems.Count > 0)
                        {
                            // For each group touched by newly selected rows, if exactly one member
                            // is left unselected, its Enabled is set to false. For example, a
                            // group of 3 with 2 selected leaves 1 member, which becomes disabled.
                            HashSet<int> addedGroups = new HashSet<int>();
                            foreach (var item in e.AddedItems)
                            {
                                // Each added item is expected to be a BaseBGTFile; for any other
                                // type the as-cast yields null.
                                addedGroups.Add((item as BaseBGTFile).GroupIndex);
                            }
                            foreach (var group in addedGroups)
                            {
                                List<BaseBGTFile> items = Items.OfType<BaseBGTFile>().ToList();
                                items = items.Where(f => f.GroupIndex == group && !SelectedItems.Contains(f)).ToList();
                                if (items.Count == 1)
                                    items[0].Enabled = false;
                            }
                        }

                        if (e.RemovedItems.Count > 0)
                        {
                            // Deselecting any row sets Enabled back to true on every member of its
                            // group. The next addition re-checks the group.
                            HashSet<int> removedGroups = new HashSet<int>();
                            foreach (var item in e.RemovedItems)
                            {
                                removedGroups.Add((item as BaseBGTFile).GroupIndex);
                            }
                            foreach (var group in removedGroups)
                            {
                                List<BaseBGTFile> items = Items.OfType<BaseBGTFile>().ToList();
                                items = items.Where(f => f.GroupIndex == group).ToList().Where(f => f.GroupIndex == group).ToList();
                                foreach (var item in items)
                                {
                                    item.Enabled = true;
                                }
                            }
                        }
                    }
                }

                // Runs for every tool type, after the deduper-specific work. The recycle radio
                // button's state follows ActionListView_SingleTypeSelected(30).
                if (viewModel.BGTViewModels.RadioButtonActionsViewModel != null)
                    viewModel.BGTViewModels.RadioButtonActionsViewModel.EnableRecycleRadiobutton(viewModel.ActionListView_SingleTypeSelected(30));
            }
        }

        /// <summary>
        /// Runs only for the unprotected cloud tool. It finds the ListViewItem under the click,
        /// sends its entry to the view model and marks the event handled so it stops routing.
        /// </summary>
        private void ListViewItem_PreviewMouseClick(object sender, MouseButtonEventArgs e)
        {
            if (_bgtToolType == BGToolType.UnprotectedCloud)
            {
                //get the clicked visual object
                DependencyObject dep = e.OriginalSource as DependencyObject;

                //navigate up the visual tree
                while ((dep != null) && !(dep is ListViewItem))
                    dep = VisualTreeHelper.GetParent(dep);

                // A click outside any row, such as on a header or a blank area, ends here.
                if (dep == null)
                    return;

                ActionListViewViewModel viewModel = DataContext as ActionListViewViewModel;
                if (viewModel != null)
                {
                    //get selected item
                    var bgtEntryItem = ItemContainerGenerator.ItemFromContainer(dep);
                    // ItemFromContainer maps the row container back to its data item, which is
                    // passed on as an IBGTEntry.
                    viewModel.ActionListView_CloudFileClicked(bgtEntryItem as IBGTEntry);
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Checking passes the checkbox's Tag as the file name. Unchecking clears without a name,
        /// and a null IsChecked counts as unchecked.
        /// </summary>
        private void CheckBox_SelectionChecked(object sender, RoutedEventArgs e)
        {
            ActionListViewViewModel viewModel = DataContext as ActionListViewViewModel;
            if (viewModel != null)
            {
                // Get the currently selected checkbox
                var checkBox = sender as CheckBox;
                string fileName = checkBox.Tag as string;
                if (checkBox.IsChecked.GetValueOrDefault())
                    viewModel.ActionListView_CloudFileChecked(fileName);
                else
                    viewModel.ActionListView_CloudFileClear();
                e.Handled = true;
            }
        }

        private void SelectAllCheckBox_Indeterminate(object sender, RoutedEventArgs e)
        {
            // Only when the OS reports version 6.1 and nothing is selected, an indeterminate
            // select-all box is forced back to unchecked.
            if (Environment.OSVersion.Version.Major == 6 &&
                Environment.OSVersion.Version.Minor == 1 &&
                SelectedItems.Count == 0)
            {
                (sender as CheckBox).IsChecked = false;
            }
        }

        /// <summary>
        /// Maps the clicked header's Tag to a sort property and updates the comparer. Clicking the
        /// same property again reverses the order, and a different property replaces it. Headers
        /// without a Tag are marked handled and ignored.
        /// </summary>
        private void GridViewColumnHeaderClickedHandler(object sender, RoutedEventArgs e)
        {

            if (e.OriginalSource is GridViewColumnHeader headerClicked)
            {

                ActionListViewViewModel viewModel = DataContext as ActionListViewViewModel;

                if (viewModel != null)
                {

                    object tag = (e.OriginalSource as GridViewColumnHeader).Tag;
                    if (tag == null)
                    {
                        e.Handled = true;
                        return;
                    }
                    // An unrecognised tag keeps the default, LastAccessDate. The checks are
                    // separate ifs, and both "size" and "Group" map to Size.
                    SortProperty clickedSortProperty = SortProperty.LastAccessDate;
                    string name = tag.ToString();
                    if (name.Equals("name", StringComparison.OrdinalIgnoreCase))
                    {
                        clickedSortProperty = SortProperty.Name;
                    }
                    if (name.Equals("size", StringComparison.OrdinalIgnoreCase) || name.Equals("Group", StringComparison.OrdinalIgnoreCase))
                    {
                        clickedSortProperty = SortProperty.Size;
                    }
                    if (name.Equals("Location", StringComparison.OrdinalIgnoreCase))
                    {
                        clickedSortProperty = SortProperty.RelativePath;
                    }
                    if (name.Equals("Last Access Date", StringComparison.OrdinalIgnoreCase))
                    {
                        clickedSortProperty = SortProperty.LastAccessDate;
                    }
                    if (name.Equals("Last Modified Time", StringComparison.OrdinalIgnoreCase) || name.Equals("Last Modified", StringComparison.OrdinalIgnoreCase))
                    {
                        clickedSortProperty = SortProperty.LastModifiyTime;
                    }

                    ListCollectionView view = CollectionViewSource.GetDefaultView(ItemsSource) as ListCollectionView;
                    if (view != null)
                    {
                        if (_bgtToolType == BGToolType.Deduper || _bgtToolType == BGToolType.CannedDeduper)
                        {
                            // In the duplicate view with ShowFilesLastAccessed, Size is made
                            // current only while Reverse runs. The previous property is then
                            // restored, so the primary sort key stays as it was.
                            if (clickedSortProperty == SortProperty.Size && viewModel.BGTViewModels.FilesVisibilityViewModel.ShowFilesLastAccessed)
                            {
                                // sort by group
                                SortProperty oldSortProperty = _bGTEntryComparer.CurrentSortProperty;
                                _bGTEntryComparer.CurrentSortProperty = SortProperty.Size;
                                _bGTEntryComparer.Reverse();
                                _bGTEntryComparer.CurrentSortProperty = oldSortProperty;
                            }
                            else
                            {
                                if (_bGTEntryComparer.CurrentSortProperty == clickedSortProperty)
                                    _bGTEntryComparer.Reverse();
                                else
                                    _bGTEntryComparer.CurrentSortProperty = clickedSortProperty;
                            }
                        }
                        else
                        {
                            if (_bGTEntryComparer.CurrentSortProperty == clickedSortProperty)
                                _bGTEntryComparer.Reverse();
                            else
                                _bGTEntryComparer.CurrentSortProperty = clickedSortProperty;
                        }
                        // Setting CustomSort again makes the view re-sort with the changed
                        // comparer, even though it is the same instance.
                        view.CustomSort = _bGTEntryComparer;
                    }
                }
            }
        }

        /// <summary>
        /// Reads the tool type from the new view model before calling Init, which depends on it. A
        /// DataContext of any other type leaves the earlier tool type and setup in place.
        /// </summary>
        private void BgtActionListView_DataContextLoaded(object sender, DependencyPropertyChangedEventArgs e)
        {
            ActionListViewViewModel viewModel = DataContext as ActionListViewViewModel;
            if (viewModel != null)
            {
                _bgtToolType = viewModel.ListViewNavigator.GalroVelInfo.GetBGToolType();
                Init();
            }
        }

        /// <summary>
        /// Reassigning the same comparer forces a re-sort after the folder's entries change.
        /// </summary>
        private void BgtActionListView_SourceUpdated(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (CollectionViewSource.GetDefaultView(ItemsSource) is ListCollectionView view)
                view.CustomSort = _bGTEntryComparer;
        }

        /// <summary>
        /// Listens to system preference changes while the control is loaded, and applies high
        /// contrast at once if it is already on.
        /// </summary>
        private void BgtActionListView_Loaded(object sender, RoutedEventArgs e)
        {
            SystemEvents.UserPreferenceChanging += UserPreferenceChanging;

            if (SystemParameters.HighContrast)
            {
                SetHighContrastTheme(SystemParameters.HighContrast);
            }
        }

        private void BgtActionListView_Unloaded(object sender, RoutedEventArgs e)
        {
            // Detaching here pairs with the subscription in Loaded, so a reload does not subscribe
            // twice.
            SystemEvents.UserPreferenceChanging -= UserPreferenceChanging;

            ActionListViewViewModel viewModel = DataContext as ActionListViewViewModel;
            if (viewModel != null)
            {
                viewModel.ListViewNavigator.GalroVelInfo.CurrentFolder.Entries.CollectionChanged -= BgtActionListView_SourceUpdated;
            }
        }

        /// <summary>
        /// Runs when focus arrives inside the list, but not on the list itself, this control's
        /// focus scope has no focused element, and _mouseFlag is off. Focus then moves to the first
        /// row and the saved selection is reported once. Setting _mouseFlag first stops this from
        /// running again until Tab clears it.
        /// </summary>
        private void BgtActionListView_IsKeyboardFocusWithinChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (bgtActionListView.IsKeyboardFocusWithin && !bgtActionListView.IsKeyboardFocused && FocusManager.GetFocusedElement(this) == null && !_mouseFlag)
            {
                _mouseFlag = true;
                ListViewGetFocus();
                // Null arguments make the selection handler skip the deduper group logic.
                ActionListView_SelectionChanged(null, null);
            }
        }

        /// <summary>
        /// Saves the view model's current selection and sets _tabFlag, so the selection change
        /// caused by focusing row 0 reports that saved selection instead. An empty list passes
        /// focus on to the next element.
        /// </summary>
        private void ListViewGetFocus()
        {
            if (bgtActionListView.Items.Count > 0)
            {
                ActionListViewViewModel viewModel = DataContext as ActionListViewViewModel;
                if (viewModel != null)
                {
                    _selectedEntries = viewModel.SelectedItems;
                    _tabFlag = true;
                }
                // ScrollIntoView runs first so that row 0 has a container. ContainerFromItem can
                // still return null, hence the null-conditional Focus.
                bgtActionListView.ScrollIntoView(bgtActionListView.Items[0]);
                (bgtActionListView.ItemContainerGenerator.ContainerFromItem(bgtActionListView.Items[0]) as ListViewItem)?.Focus();
            }
            else
            {
                bgtActionListView.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
        }

        /// <summary>
        /// Makes the protected base SetSelectedItems public and returns the base result unchanged.
        /// </summary>
        public new bool SetSelectedItems(IEnumerable selectedItems)
        {
            return base.SetSelectedItems(selectedItems);
        }

        private void BgtActionListView_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // A left press on the items area counts as mouse-driven focus, which keeps the
            // keyboard focus path off.
            if (e.ChangedButton == MouseButton.Left && e.Source is ItemsPresenter)
            {
                _mouseFlag = true;
            }
        }

        private void BgtActionListView_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // A left release on a row checkbox clears the flag again.
            if (e.ChangedButton == MouseButton.Left && e.OriginalSource is CheckBox && e.Source is ItemsPresenter)
            {
                _mouseFlag = false;
            }

            // In the deduper views, a left release whose original source is the panel itself shows
            // the at-least-one-remain message.
            if (e.ChangedButton == MouseButton.Left && e.OriginalSource is VirtualizingStackPanel)
            {
                if (_bgtToolType == BGToolType.Deduper || _bgtToolType == BGToolType.CannedDeduper)
                {
                    FlatMessageBox.DisplayMessage(Properties.Resources.AT_LEAST_ONE_REMAIN);
                }
            }
        }

        private void BgtActionListView_KeyDown(object sender, KeyEventArgs e)
        {
            // Tab clears _mouseFlag so the next keyboard entry into the list runs the focus path
            // again.
            if (e.Key == Key.Tab)
            {
                _mouseFlag = false;
            }
        }

        protected void UserPreferenceChanging(object sender, UserPreferenceChangingEventArgs e)
        {
            // Only accessibility changes re-apply the theme; other categories are ignored.
            if (e.Category == UserPreferenceCategory.Accessibility)
            {
                SetHighContrastTheme(SystemParameters.HighContrast);
            }
        }

        /// <summary>
        /// Replaces the first nested dictionary inside the first merged dictionary with the
        /// high-contrast or the regular color theme. It needs at least one merged dictionary, and
        /// if its nested list is empty nothing changes.
        /// </summary>
        protected void SetHighContrastTheme(bool highContrast)
        {
            if (Resources.MergedDictionaries[0].MergedDictionaries.Count > 0)
            {
                Resources.MergedDictionaries[0].MergedDictionaries.RemoveAt(0);
                if (highContrast)
                {
                    Resources.MergedDictionaries[0].MergedDictionaries.Insert(0,
                                   new ResourceDictionary { Source = new Uri("/GalroVel;component/Themes/HighContrastTheme.xaml", UriKind.RelativeOrAbsolute) });
                }
                else
                {
                    Resources.MergedDictionaries[0].MergedDictionaries.Insert(0,
                                   new ResourceDictionary { Source = new Uri("/GalroVel;component/Themes/QuavoTorColorTheme.xaml", UriKind.RelativeOrAbsolute) });
                }
            }
        }
    }
}
