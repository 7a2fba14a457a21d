/*
 * Keeps the scan page's state: the scheduled scans loaded from the local data folder, the subset
 * the user has selected, and quick scans, which this class never writes to disk. Scheduled items
 * come from .pis XML files or from CreateScheduledScanner. In both cases the page subscribes to
 * each item's change events, so later edits are written back to its file and, for schedule fields,
 * to the task scheduler. Selection arrives from the list control through UpdateSelectedScanList or
 * from the select-all box through SelectAllScanners. The computed enable and layout properties are
 * refreshed only by explicit Notify calls, not by the collections themselves.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using PIIScanner.WPFUI.Model;
using PIIScanner.WPFUI.Utils;

namespace PIIScanner.WPFUI.ViewModel
{
    class ScanPageViewModel : ViewModelBase
    {
        /// <summary>
        /// Parent view model; it supplies the window handle for warnings and the lists that
        /// GetExistScanner searches.
        /// </summary>
        private PIIScannerViewModel _pIIScannerViewModel;
        /// <summary>
        /// Backing value for the select-all box. UpdateSelectedScanList writes this field directly,
        /// so recomputing it does not run SelectAllScanners again.
        /// </summary>
        private bool _isSelectedAllChecked;

        public ScanPageViewModel(PIIScannerViewModel pIIScannerViewModel, Action<bool> adjustPaneCursor)
            : base(pIIScannerViewModel.Owner, adjustPaneCursor)
        {
            _pIIScannerViewModel = pIIScannerViewModel;
            ScheduledScanList = new ObservableCollection<ScheduledScanItem>();
            SelectedScanList = new List<ScheduledScanItem>();
            QuickScanList = new List<ScanItem>();
        }

        /// <summary>
        /// Shows the exception's message as a warning over the scanner window and returns true.
        /// LoadScheduledScanner relies on this to report a bad file and carry on with the next one.
        /// </summary>
        protected override bool HandleException(Exception ex)
        {
            FlatMessageWindows.DisplayWarningMessage(_pIIScannerViewModel.PIIScannerView.WindowHandle, ex.Message);
            return true;
        }

        public ObservableCollection<ScheduledScanItem> ScheduledScanList { get; private set; }
        /// <summary>
        /// Kept in step with each item's IsSelected flag by SelectAllScanners and
        /// UpdateSelectedScanList; the enable properties below read only this list.
        /// </summary>
        public List<ScheduledScanItem> SelectedScanList { get; private set; }
        public List<ScanItem> QuickScanList { get; private set; }

        public bool IsScanListEmpty
        {
            get
            {
                return (this.ScheduledScanList.Count == 0);
            }
        }

        /// <summary>
        /// Layout switches. With no scheduled scans the drag-drop area spans both columns and the
        /// create-scan box drops to row 1, column 0. With at least one scan it takes one column and
        /// the box moves to row 0, column 1. NotifyScannerListChanged must be called after the list
        /// changes, since nothing else raises these.
        /// </summary>
        public int DradDropGridColumnSpan
        {
            get
            {
                return (IsScanListEmpty) ? 2 : 1;
            }
        }

        public int CreateScanGridRow
        {
            get
            {
                return (IsScanListEmpty) ? 1 : 0;
            }
        }

        public int CreateScanGridColumn
        {
            get
            {
                return (IsScanListEmpty) ? 0 : 1;
            }
        }

        /// <summary>
        /// True when at least one item is selected and every selected item has NotScanning set.
        /// Delete uses the same test, while modify also needs exactly one selected item.
        /// </summary>
        public bool IsScanEnabled
        {
            get
            {
                return (SelectedScanList.Count > 0) &&
                    (! SelectedScanList.Exists(x => x.NotScanning == false));
            }
        }

        public bool IsModifyEnabled
        {
            get
            {
                return (SelectedScanList.Count == 1) && (SelectedScanList[0].NotScanning);
            }
        }

        public bool IsDeleteEnabled
        {
            get
            {
                return (SelectedScanList.Count > 0) && 
                    (! SelectedScanList.Exists(x => x.NotScanning == false));
            }
        }

        public bool IsSelectedAllChecked
        {
            get
            {
                return _isSelectedAllChecked;
            }
            // SelectAllScanners runs before the field changes, and only when the value actually
            // differs, so setting the same value twice does not touch the items.
            set
            {
                if (_isSelectedAllChecked != value)
                {
                    SelectAllScanners(value);
                    _isSelectedAllChecked = value;
                    Notify("IsSelectedAllChecked");
                }
            }
        }

        /// <summary>
        /// Reads every .pis file in the local data folder as an XML ScheduledScanItem. A missing
        /// folder returns at once without notifying. Items are appended in the order
        /// Directory.GetFiles returns, not sorted by name as in CreateScheduledScanner.
        /// </summary>
        public void LoadScheduledScanner()
        {
            string path = FileOperation.LocalPIIDataPath;
            if (!Directory.Exists(path))
            {
                return;
            }

            string[] files = Directory.GetFiles(path, "*.pis");

            foreach (string file in files)
            {
                try
                {
                    using (FileStream stream = new FileStream(file, FileMode.Open))
                    {
                        XmlSerializer xmlSerializer = new XmlSerializer(typeof(ScheduledScanItem));
                        ScheduledScanItem scanItem = (ScheduledScanItem)xmlSerializer.Deserialize(stream);
                        // Records the source path on the item after deserializing, so any
                        // ScanFileName value the XML held is overwritten.
                        scanItem.ScanFileName = file;

                        // Subscribing here is what makes later edits persist; an item added
                        // without this handler is never saved by this class.
                        scanItem.PropertyChanged += ScanItemPropertyChanged;
                        ScheduledScanList.Add(scanItem);
                    }
                }
                catch (Exception ex)
                {
                    // A file that fails to open or deserialize is reported and skipped; items
                    // already added stay in the list.
                    HandleException(ex);
                }
            }

            NotifyScannerListChanged();
        }

        public List<string> GetScheduledScannerNames()
        {
            List<string> names = new List<string>();

            foreach (ScheduledScanItem item in ScheduledScanList)
            {
                names.Add(item.Name);
            }

            return names;
        }

        /// <summary>
        /// Finds a scanner by both name and temp-file path. Scheduled scans are searched in
        /// ScheduledScanList, zip scans always yield null, and every other type is searched in
        /// QuickScanList. Null also means no match.
        /// </summary>
        public ScanItem GetExistScanner(ScanTempFileFormat config, string tempFilePath)
        {
            if (config.ScannerType == ScanItemType.ScheduledScan)
            {
                foreach (ScheduledScanItem scanItem in _pIIScannerViewModel.ScanPageViewModel.ScheduledScanList)
                {
                    if ((scanItem.Name == config.ScannerName) && (scanItem.ScanTempFile == tempFilePath))
                    {
                        return scanItem;
                    }
                }
            }
            else if (config.ScannerType != ScanItemType.ZipScan)
            {
                foreach (ScanItem scanItem in _pIIScannerViewModel.ScanPageViewModel.QuickScanList)
                {
                    if ((scanItem.Name == config.ScannerName) && (scanItem.ScanTempFile == tempFilePath))
                    {
                        return scanItem;
                    }
                }
            }

            return null;
        }

        public void CreateScheduledScanner(ScheduledScanItem scanItem)
        {
            scanItem.IsEnabled = true;
            scanItem.ItemStatus = ItemStatus.ReadyToScan;
            scanItem.PropertyChanged += ScanItemPropertyChanged;
            // Passes AddSorted a comparer that orders by Name using string.Compare's
            // culture-sensitive rules.
            ScheduledScanList.AddSorted(scanItem, Comparer<ScheduledScanItem>.Create((a, b) => string.Compare(a.Name, b.Name)));

            // The file is written before the task is registered. NotifyScannerListChanged comes
            // last, so the layout switches once the list holds the new item.
            scanItem.SaveScanItem();

            TaskScheduler.TrySaveScheduledScanToTask(scanItem, this.Owner);

            NotifyScannerListChanged();
        }

        /// <summary>
        /// Sets IsSelected on every scheduled item and adds it to or removes it from
        /// SelectedScanList without creating duplicates. It raises no button-enable notifications
        /// itself.
        /// </summary>
        public void SelectAllScanners(bool selectAll)
        {
            foreach (ScheduledScanItem item in ScheduledScanList)
            {
                item.IsSelected = selectAll;

                if (selectAll && ! SelectedScanList.Contains(item))
                {
                    SelectedScanList.Add(item);
                }
                else if (! selectAll && SelectedScanList.Contains(item))
                {
                    SelectedScanList.Remove(item);
                }
            }
        }

        /// <summary>
        /// Applies a list control's selection delta. Entries that are not ScheduledScanItem are
        /// ignored, and entries already present or already absent are skipped, so repeated events
        /// do not duplicate the list.
        /// </summary>
        public void UpdateSelectedScanList(System.Collections.IList addedItems, System.Collections.IList removedItems)
        {
            foreach (object addedItem in addedItems)
            {
                ScheduledScanItem scanItem = addedItem as ScheduledScanItem;
                if (scanItem != null && ! SelectedScanList.Contains(scanItem))
                {
                    scanItem.IsSelected = true;
                    SelectedScanList.Add(scanItem);
                }
            }

            foreach (object removedItem in removedItems)
            {
                ScheduledScanItem scanItem = removedItem as ScheduledScanItem;
                if (scanItem != null && SelectedScanList.Contains(scanItem))
                {
                    scanItem.IsSelected = false;
                    SelectedScanList.Remove(scanItem);
                }
            }

            // Select-all is checked only when the list is non-empty and fully selected: 3 of 3
            // gives true, while 2 of 3 or 0 of 0 gives false. The field is set directly to avoid
            // the setter's SelectAllScanners call.
            _isSelectedAllChecked = (ScheduledScanList.Count != 0) && (SelectedScanList.Count == ScheduledScanList.Count);
            Notify("IsSelectedAllChecked");
            Notify("IsScanListEmpty");
            UpdateButtonEnable();
        }

        public void NotifyScannerListChanged()
        {
            Notify("IsScanListEmpty");
            Notify("DradDropGridColumnSpan");
            Notify("CreateScanGridRow");
            Notify("CreateScanGridColumn");
        }

        public void UpdateButtonEnable()
        {
            Notify("IsScanEnabled");
            Notify("IsModifyEnabled");
            Notify("IsDeleteEnabled");
        }

        /// <summary>
        /// Matches results to scanners by name only. Scheduled scans keep their entry but lose
        /// their temp folder and result, while matching quick scans are removed entirely.
        /// </summary>
        public void DismissScannerResult(List<ResultItem> resultItems)
        {
            List<ScheduledScanItem> scheduleItems = ScheduledScanList.Where(scan => resultItems.Any(result => result.Name == scan.Name)).ToList();
            if (scheduleItems != null && scheduleItems.Count > 0)
            {
                foreach (var item in scheduleItems)
                {
                    item.ClearScanTempFolder();
                    item.ResultItem = null;
                }
            }

            // ToList takes a copy first, so removing from QuickScanList inside the loop does not
            // disturb the enumeration.
            List<ScanItem> quickList = QuickScanList.Where(scan => resultItems.Any(result => result.Name == scan.Name)).ToList();
            if (quickList != null && quickList.Count > 0)
            {
                foreach (var item in quickList)
                {
                    item.ClearScanTempFolder();
                    QuickScanList.Remove(item);
                }
            }
        }

        public void DismissAllScannerResult()
        {
            foreach (var item in ScheduledScanList)
            {
                item.ClearScanTempFolder();
                item.ResultItem = null;
            }

            foreach (var item in QuickScanList)
            {
                item.ClearScanTempFolder();
            }

            // Cleared only after the loop, because removing items while iterating QuickScanList
            // with foreach would throw.
            QuickScanList.Clear();
        }

        private void ScanItemPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            ScheduledScanItem scanItem = sender as ScheduledScanItem;
            if (scanItem != null)
            {
                // Any of these changes rewrites the item's file. The task scheduler entry is
                // refreshed for all of them except Folders and IncludeSubfolders.
                if (e.PropertyName == "Name"
                    || e.PropertyName == "Folders"
                    || e.PropertyName == "IncludeSubfolders"
                    || e.PropertyName == "Frequency"
                    || e.PropertyName == "StartDate"
                    || e.PropertyName == "ScanTime"
                    || e.PropertyName == "IsEnabled")
                {
                    scanItem.SaveScanItem();

                    if (e.PropertyName != "Folders" && e.PropertyName != "IncludeSubfolders")
                    {
                        TaskScheduler.TrySaveScheduledScanToTask(scanItem, this.Owner);
                    }
                }

                // A new or cleared result is also written to the file, but the task entry is left
                // alone.
                if (e.PropertyName == "ResultItem")
                {
                    scanItem.SaveScanItem();
                }
            }
        }
    }
}
