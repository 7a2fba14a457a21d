/*
 * Backs a WPF list of file entries, handling selection, a three-state select-all flag, filtering
 * by size, and preview for the current folder. The view's BGTActionListView goes into
 * ActionListView after construction and must be set before any selection member runs, because
 * nearly every method reads or changes its SelectedItems. Behaviour branches on the tool type from
 * GalroVelInfo. Deduper and CannedDeduper get group bookkeeping from CalculateGroupInfo, and its
 * GroupShownInListView string drives SelectByModifiyTime. UnprotectedCloud selects by group name,
 * and the generic selection handlers return early for it. IsNeedFireSelectedChange is cleared
 * while selection is changed in code and set back to true afterward.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using GalroVel.Model;
using GalroVel.Misc;
using GalroVel.Commands;
using GalroVel.Controls;
using System.IO;
using Win32;
using GalroVel.CommonUtils;
using GalroVel.ViewModel.ComboBoxViewModels;


namespace GalroVel.ViewModel
{
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class ActionListViewViewModel : Model.ControlModel.ControlBaseModel
    {
        private readonly ModelCommand _selectAllCommand;

        private string _selectedName;

        private bool _isPreviewSupported;

        /// <summary>
        /// One character per group index: '1' where the group has entries and '0' otherwise.
        /// CalculateGroupInfo builds it.
        /// </summary>
        private string _groupShownInListView;

        /// <summary>
        /// Size bucket that FilterApplies reads; None lets every item through.
        /// </summary>
        private FileSizeFilterType _fileSizeFilter;
        
        /// <summary>
        /// Three-state flag: true means all entries are selected, false means none, and null means
        /// some but not all.
        /// </summary>
        private Nullable<bool> _isSelectedAll = false;

        private Thickness _thickness = new Thickness(10, 0, 10, 5);

        public ActionListViewViewModel(int rowIndex, ListViewNavigator listViewNavigator, IBGTViewModels bGTViewModels)
            : base(rowIndex, 0, listViewNavigator, bGTViewModels)
        {
            // IsSelectedAll and the selection handlers clear this while they change selection,
            // then set it back to true.
            IsNeedFireSelectedChange = true;
            _selectAllCommand = new ModelCommand(this.ExecuteSelectAllCommandAction, this.CanExecuteSelectAllCommand);
        }


        #region Property

        [System.Reflection.Obfuscation(Exclude = true)]
        public Thickness Margin
        {
            get { return _thickness;}
            set
            {
                if (_thickness != value)
                {
                    _thickness = value;
                    Notify("Margin");
                }
            }
        }

        /// <summary>
        /// Select-all is unavailable for Deduper and CannedDeduper.
        /// </summary>
        private bool CanExecuteSelectAllCommand(Object arg)
        {
            return this.ListViewNavigator.GalroVelInfo.GetBGToolType() != BGToolType.Deduper && this.ListViewNavigator.GalroVelInfo.GetBGToolType() != BGToolType.CannedDeduper;
        }

        /// <summary>
        /// Acts only when the flag is not already true; null and false both count as not set. The
        /// IsSelectedAll setter then selects every entry.
        /// </summary>
        private void ExecuteSelectAllCommandAction(Object obj)
        {
            if (!this.IsSelectedAll.GetValueOrDefault())
                this.IsSelectedAll = true;
        }

        /// <summary>
        /// For each group flagged '1' in GroupShownInListView, selects every file but one. Files
        /// are ordered by LastModifiyTime ascending. older=true leaves out the last (newest) file,
        /// and older=false leaves out the first (oldest). Example: times 3, 1, 2 sort to 1, 2, 3,
        /// so older=true selects the files at 1 and 2.
        /// </summary>
        public void SelectByModifiyTime(bool older)
        {
            // Clears any earlier selection so that only the per-group picks remain.
            this.SetSelectedStatusforEntries(false);

            Predicate<object> filter = null;
            // In the Deduper tools the size filter is lifted so that Items holds every entry and
            // each group's ordering sees all of its files. The filter is restored at the end.
            if (this.ListViewNavigator.GalroVelInfo.GetBGToolType() == BGToolType.Deduper || this.ListViewNavigator.GalroVelInfo.GetBGToolType() == BGToolType.CannedDeduper)
            {
                filter = this.ActionListView.Items.Filter;
                this.ActionListView.Items.Filter = null;
            }

            List<object> selectedItems = new List<object>();
            for (int groupIndex = 0; groupIndex < this.GroupShownInListView.Length; ++groupIndex)
                if (this.GroupShownInListView[groupIndex] == '1')
                {
                    List<BaseBGTFile> fileEntries = this.ActionListView.Items.OfType<BaseBGTFile>().ToList();
                    fileEntries = fileEntries.Where(f => f.GroupIndex == groupIndex).ToList();
                    fileEntries = fileEntries.OrderBy(o => o.LastModifiyTime.Value.Ticks).ToList();
                    fileEntries.RemoveAt(older ? fileEntries.Count - 1 : 0);
                    selectedItems.AddRange(fileEntries);
                }

            this.ActionListView.SetSelectedItems(selectedItems);

            if (this.ListViewNavigator.GalroVelInfo.GetBGToolType() == BGToolType.Deduper || this.ListViewNavigator.GalroVelInfo.GetBGToolType() == BGToolType.CannedDeduper)
            {
                if (filter != null)
                    this.ActionListView.Items.Filter = filter;
            }
        }

        /// <summary>
        /// Acts only for the Deduper kinds. It stores the bucket, clears the selection, recomputes
        /// group flags and Enabled states, then installs FilterApplies as the Items filter, which
        /// makes the view test every item again.
        /// </summary>
        public void FilterFilesBySize(FileSizeFilterType filterType)
        {
            if (this.ListViewNavigator.GalroVelInfo.GetBGToolType() != BGToolType.Deduper && this.ListViewNavigator.GalroVelInfo.GetBGToolType() != BGToolType.CannedDeduper)
                return;

            _fileSizeFilter = filterType;
            this.SetSelectedStatusforEntries(false);
            this.CalculateGroupInfo();
            this.ActionListView.Items.Filter = this.FilterApplies;
        }

        /// <summary>
        /// Sizes are in bytes with decimal units, and both bounds are inclusive, so a file of
        /// exactly 16000 bytes passes both Tiny and Small. An unknown filter value hides the item.
        /// </summary>
        private bool FilterApplies(object item)
        {
            if (_fileSizeFilter == FileSizeFilterType.None)
                return true;

            BaseBGTFile file = item as BaseBGTFile;
            long minSize = 0;
            long maxSize = 0;
            switch (_fileSizeFilter)
            {
                case FileSizeFilterType.Tiny:
                    minSize = 0;
                    maxSize = 16000; //[0,0.016]MB
                    break;
                case FileSizeFilterType.Small:
                    minSize = 16000;
                    maxSize = 1000000; //[0.016,1]MB
                    break;
                case FileSizeFilterType.Medium:
                    minSize = 1000000;
                    maxSize = 128000000;//[1,128]MB
                    break;
                case FileSizeFilterType.Large:
                    minSize = 128000000;
                    maxSize = 1000000000; //[128, 1024]MB
                    break;
                case FileSizeFilterType.Huge:
                    minSize = 1000000000;
                    maxSize = 4000000000; //[1,4]GB
                    break;
                case FileSizeFilterType.Gigantic:
                    minSize = 4000000000;
                    maxSize = long.MaxValue; //4GB and above
                    break;
                default:
                    return false;
            }

            return file.Size >= minSize && file.Size <= maxSize;
        }

        public BGTActionListView ActionListView { get; set; }

        [System.Reflection.Obfuscation(Exclude = true)]
        public Nullable<bool> IsSelectedAll
        {
            get { return _isSelectedAll; }
            set
            {
                // Cleared before the comparison and restored at the end, even when the value does
                // not change.
                this.IsNeedFireSelectedChange = false;
                if (_isSelectedAll != value)
                {
                    // A null assignment is stored as false and clears the selection. Only
                    // ActionListView_MultiSelected and ActionListView_SingleSelected store null,
                    // and they do it by writing the field directly.
                    if (value == null)
                        value = false;
                    this._isSelectedAll = value;

                    this.SetSelectedStatusforEntries(_isSelectedAll);

                    // After the selection changes, the recycle option is enabled only when
                    // ActionListView_SingleTypeSelected(30) holds for every selected entry.
                    if (this.BGTViewModels.RadioButtonActionsViewModel != null)
                        this.BGTViewModels.RadioButtonActionsViewModel.EnableRecycleRadiobutton(this.ActionListView_SingleTypeSelected(30));

                    Notify("IsSelectedAll");
                }

                this.IsNeedFireSelectedChange = true;
            }
        }

        [System.Reflection.Obfuscation(Exclude = true)]
        public string SelectedName
        {
            get { return _selectedName; }
            set
            {
                if (_selectedName != value)
                {
                    _selectedName = value;
                    Notify("SelectedName");
                }
            }
        }

        [System.Reflection.Obfuscation(Exclude = true)]
        public bool IsPreviewSupported
        {
            get { return _isPreviewSupported; }
            set
            {
                if (_isPreviewSupported != value)
                {
                    _isPreviewSupported = value;
                    Notify("IsPreviewSupported");
                }
            }
        }

        [System.Reflection.Obfuscation(Exclude = true)]
        public ModelCommand SelectAllCommand
        {
            get { return _selectAllCommand; }
        }

        [System.Reflection.Obfuscation(Exclude = true)]
        public int SelectedItemsCount
        {
            get { return ActionListView.SelectedItems == null ? 0 : ActionListView.SelectedItems.Count; }
        }

        [System.Reflection.Obfuscation(Exclude = true)]
        public IBGTEntry SelectedItem
        {
            get { return ActionListView.SelectedItem as IBGTEntry; }
        }

        /// <summary>
        /// Builds a new list on each read; selected objects that are not IBGTEntry appear as null.
        /// </summary>
        [System.Reflection.Obfuscation(Exclude = true)]
        public List<IBGTEntry> SelectedItems
        {
            get
            {
                List<IBGTEntry> items = new List<IBGTEntry>();
                foreach (Object o in ActionListView.SelectedItems)
                {
                    items.Add(o as IBGTEntry);
                }
                return items;
            }
        }

        [System.Reflection.Obfuscation(Exclude = true)]
        public bool IsNeedFireSelectedChange { get; set; }

        [System.Reflection.Obfuscation(Exclude = true)]
        public string GroupShownInListView
        {
            // Never returns null. An unset value reads as empty, so SelectByModifiyTime loops zero
            // times before CalculateGroupInfo has run.
            get
            {
                if (this._groupShownInListView == null)
                    return string.Empty;

                return this._groupShownInListView;
            }
            set
            {
                if (this._groupShownInListView != value)
                {
                    this._groupShownInListView = value;
                    Notify("GroupShownInListView");
                }
            }
        }

        /// <summary>
        /// True selects every item, while false or null clears the selection. Preview is always
        /// reset first and is recomputed only when the folder has exactly one entry.
        /// </summary>
        private void SetSelectedStatusforEntries(Nullable<bool> status)
        {
            this.IsPreviewSupported = false;
            if (status == true)
            {
                this.ActionListView.SelectAll();
                if (this.ListViewNavigator.EntriesCount()==1)
                    this.IsPreviewSupported = CanShowPreview(SelectedItem);
            }
            else
                this.ActionListView.SelectedItems.Clear();
        }

        /// <summary>
        /// Recomputes the three-state flag from counts: 0 selected gives false, all entries gives
        /// true, and anything between stays null. It writes the field rather than the property so
        /// the selection is not changed again, then notifies.
        /// </summary>
        public void ActionListView_MultiSelected()
        {
            if (this.ListViewNavigator.GalroVelInfo.GetBGToolType() == BGToolType.UnprotectedCloud)
            {
                return;
            }
            _isSelectedAll = null;
            if (SelectedItemsCount == 0)
                _isSelectedAll = false;
            else if (SelectedItemsCount == this.ListViewNavigator.EntriesCount())
                _isSelectedAll = true;

            Notify("IsSelectedAll");
            this.IsPreviewSupported = false;
        }

        /// <summary>
        /// With one entry in the folder, selecting it means all are selected; otherwise the flag
        /// becomes null (partial).
        /// </summary>
        public void ActionListView_SingleSelected(IBGTEntry selectedItem)
        {
            if (this.ListViewNavigator.GalroVelInfo.GetBGToolType() == BGToolType.UnprotectedCloud)
            {
                return;
            }
            this.IsNeedFireSelectedChange = false;
            if (this.ListViewNavigator.EntriesCount() == 1)
                _isSelectedAll = true;
            else
                _isSelectedAll = null;
            Notify("IsSelectedAll");
            this.IsNeedFireSelectedChange = true;
            this.IsPreviewSupported = CanShowPreview(this.SelectedItem);
        }

        /// <summary>
        /// Makes the list's selection match the supplied list. When the counts differ, it selects
        /// all, clears, or rebuilds by adding each member of Items found in the list, in Items
        /// order. When the counts match, it rebuilds only for a single item that differs from
        /// SelectedItem. Equal counts above one leave the selection as it is.
        /// </summary>
        public void ActionListView_TabSelected(List<IBGTEntry> selectedItemList)
        {
            if (this.ListViewNavigator.GalroVelInfo.GetBGToolType() == BGToolType.UnprotectedCloud)
            {
                return;
            }
            this.IsNeedFireSelectedChange = false;
            if (selectedItemList.Count != ActionListView.SelectedItems.Count)
            {
                if (selectedItemList.Count == ActionListView.Items.Count)
                    ActionListView.SelectAll();
                else if (selectedItemList.Count == 0)
                    ActionListView.SelectedItems.Clear();
                else
                {
                    ActionListView.SelectedItems.Clear();

                    if (selectedItemList.Count > 0)
                        foreach (Object o in ActionListView.Items)
                        {
                            if (selectedItemList.Contains(o as IBGTEntry))
                                ActionListView.SelectedItems.Add(o);
                        }
                }
            }
            else if (selectedItemList.Count == 1 && selectedItemList[0] != ActionListView.SelectedItem)
            {
                ActionListView.SelectedItems.Clear();
                foreach (Object o in ActionListView.Items)
                {
                    if (selectedItemList.Contains(o as IBGTEntry))
                        ActionListView.SelectedItems.Add(o);
                }
            }

            this.IsNeedFireSelectedChange = true;
            if (selectedItemList.Count == 1)
                this.IsPreviewSupported = CanShowPreview(this.SelectedItem);
        }

        /// <summary>
        /// Returns whether a preview applies and sets PreviewViewModel.PreviewImage as a side
        /// effect. A local file that exists gets a shell thumbnail; other files, or a failed
        /// thumbnail, get the file-type icon at size 96. A cloud file whose path's file name
        /// differs from its Name returns false and leaves the image as it was. Anything that is not
        /// a BaseBGTFile returns false.
        /// </summary>
        private bool CanShowPreview(IBGTEntry selectedItem)
        {
            BaseBGTFile file = selectedItem as BaseBGTFile;
            if (file != null)
            {
                bool bDisplayed = false;
                if (file is BGTLocalFile && File.Exists(file.FullPath))
                {
                    try
                    {
                        if (this.BGTViewModels.PreviewViewModel != null)
                            this.BGTViewModels.PreviewViewModel.PreviewImage = Thumbnail.GetBitmapSource(file.FullPath, Thumbnail.ExtraLarge, Win32.SIIGBF.ThumbnailOnly);
                        // Set even when PreviewViewModel is null, so the icon fallback below is
                        // skipped as well.
                        bDisplayed = true;
                    }
                    catch (Exception)
                    {
                    }
                }
                else
                {
                    BGTCloudFile cloudFile = file as BGTCloudFile;
                    if (cloudFile != null && Path.GetFileName(cloudFile.FullPath) != cloudFile.Name)
                        return false;
                }

                if (!bDisplayed && this.BGTViewModels.PreviewViewModel != null)
                    this.BGTViewModels.PreviewViewModel.PreviewImage = this.ListViewNavigator.FileIcon.GetImage(Path.GetFileName(file.FullPath), 96);

                return true;
            }

            return false;
        }

        /// <summary>
        /// In UnprotectedCloud, a click toggles a whole group. A new GroupName selects every entry
        /// in the current folder with that name and records it in SelectedName; clicking the
        /// recorded group again clears both. Every entry is cast to BGTCloudFile.
        /// </summary>
        public void ActionListView_CloudFileClicked(IBGTEntry item)
        {
            if (this.ListViewNavigator.GalroVelInfo.GetBGToolType() == BGToolType.UnprotectedCloud)
            {
                if ((item as BGTCloudFile).GroupName != SelectedName)
                {
                    List<object> selectedItems = new List<object>();
                    foreach (IBGTEntry temp in this.ListViewNavigator.GalroVelInfo.CurrentFolder.Entries)
                        if ((temp as BGTCloudFile).GroupName == (item as BGTCloudFile).GroupName)
                            selectedItems.Add(temp);

                    SelectedName = (item as BGTCloudFile).GroupName;
                    ActionListView.SetSelectedItems(selectedItems);
                }
                else
                {
                    SelectedName = null;
                    ActionListView.SelectedItems.Clear();
                }
            }
        }

        /// <summary>
        /// Selects a group by name without toggling; a null or empty name does nothing.
        /// </summary>
        public void ActionListView_CloudFileChecked(string groupname)
        {
            if (this.ListViewNavigator.GalroVelInfo.GetBGToolType() == BGToolType.UnprotectedCloud)
                if (groupname != null && groupname != string.Empty)
                {
                    List<object> selectedItems = new List<object>();
                    foreach (IBGTEntry temp in this.ListViewNavigator.GalroVelInfo.CurrentFolder.Entries)
                        if ((temp as BGTCloudFile).GroupName == groupname)
                            selectedItems.Add(temp);

                    SelectedName = groupname;
                    ActionListView.SetSelectedItems(selectedItems);
                }
        }

        public void ActionListView_CloudFileClear()
        {
            if (this.ListViewNavigator.GalroVelInfo.GetBGToolType() == BGToolType.UnprotectedCloud)
            {
                SelectedName = null;
                ActionListView.SelectedItems.Clear();
            }
        }

        public IBGTEntry[] GetSelectedEntries()
        {
            // A snapshot array sized to the selection count at the moment of the call.
            IBGTEntry[] entries = new IBGTEntry[ActionListView.SelectedItems.Count];
            ActionListView.SelectedItems.CopyTo(entries, 0);
            return entries;
        }

        /// <summary>
        /// For the Deduper kinds with a non-empty folder, sets GroupShownInListView and each
        /// entry's Enabled flag. Example: group indexes 0, 0, 2 give counts [2,0,1] and flags
        /// "101". Group 0's entries are enabled, the single entry in group 2 is disabled, and the
        /// combo box is enabled because a count exceeds 1. With ShowIgnoredFilesOnly, every entry
        /// is enabled, the counts stay 0, and the combo box is disabled.
        /// </summary>
        public void CalculateGroupInfo()
        {
            if (this.ListViewNavigator.GalroVelInfo.GetBGToolType() != BGToolType.Deduper && this.ListViewNavigator.GalroVelInfo.GetBGToolType() != BGToolType.CannedDeduper || this.ListViewNavigator.GalroVelInfo.CurrentFolder.Entries.Count == 0)
                return;

            BGTEntries entries = this.ListViewNavigator.GalroVelInfo.CurrentFolder.Entries;
            int maxGroupIndex = 0;
            foreach (BaseBGTFile entry in entries.ToList())
                maxGroupIndex = Math.Max(maxGroupIndex, entry.GroupIndex);

            char[] tempgroup = new char[maxGroupIndex + 1];
	     int [] groupNrs =new int[maxGroupIndex + 1];

            // Stops before the last slot; the entry holding maxGroupIndex sets that slot to '1' in
            // the next loop.
            for (int i = 0; i < maxGroupIndex; ++i)
                tempgroup[i] = '0';
            foreach (BaseBGTFile entry in entries.ToList())
            {
              tempgroup[entry.GroupIndex] = '1';
              if (this.BGTViewModels.FilesVisibilityViewModel.ShowIgnoredFilesOnly)
                  entry.Enabled = true;
              else
                  groupNrs[entry.GroupIndex] ++;
            }
            if (!this.BGTViewModels.FilesVisibilityViewModel.ShowIgnoredFilesOnly)
            for (int i = 0; i < groupNrs.Length; ++i) {
                if ( groupNrs[i]>0 )
                  entries.Where(e => (e as BaseBGTFile).GroupIndex == i).ToList().ForEach(e => (e as BaseBGTFile).Enabled = groupNrs[i] == 1 ? false : true);
            }
            this.BGTViewModels.ComboBoxActionsViewModel.Enabled = groupNrs.Any(e => e > 1);
            this.GroupShownInListView = new string(tempgroup);
        }

        /// <summary>
        /// True when every selected item is a file whose Parent has this Spid. An empty selection
        /// gives true, and UnprotectedCloud always gives false.
        /// </summary>
        public bool ActionListView_SingleTypeSelected(int spid)
        {
            if (this.ListViewNavigator.GalroVelInfo.GetBGToolType() == BGToolType.UnprotectedCloud)
            {
                return false;
            }
            foreach (object entry in ActionListView.SelectedItems)
                if ((entry as BaseBGTFile) == null || (entry as BaseBGTFile).Parent == null || (entry as BaseBGTFile).Parent.Spid != spid)
                    return false;

            return true;
        }

        /// <summary>
        /// True only when no entry in Entries or IgnoredFileEntries has a Parent with this Spid.
        /// Any entry that is not a file, or has no Parent, makes it false, and empty collections
        /// give true.
        /// </summary>
        public bool ActionListView_TypeNotListed(int spid)
        {
            if (this.ListViewNavigator.GalroVelInfo.GetBGToolType() == BGToolType.UnprotectedCloud)
            {
                return false;
            }
            foreach (IBGTEntry entry in this.ListViewNavigator.GalroVelInfo.CurrentFolder.Entries)
            {
                BaseBGTFile file = entry as BaseBGTFile;
                if (file == null || file.Parent == null || file.Parent.Spid == spid)
                    return false;
            }
            foreach (IBGTEntry entry in this.ListViewNavigator.GalroVelInfo.CurrentFolder.IgnoredFileEntries)
            {
                BaseBGTFile file = entry as BaseBGTFile;
                if (file == null || file.Parent == null || file.Parent.Spid == spid)
                    return false;
            }
            return true;
        }

        #endregion
    }
}
