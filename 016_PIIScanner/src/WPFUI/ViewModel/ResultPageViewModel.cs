/*
 * Drives the Results tab as a three-level view: the list of scan results, the PII files of one
 * result, and one file in detail. The navigation methods set the current result and file, clear
 * selections and call SetLevel, which rebuilds the breadcrumbs and notifies the level flags. At
 * the two list levels, the view is also told which item template and list to show. Selections from
 * the view arrive through UpdateSelectedResultList, and the dismiss methods remove items and move
 * back up a level.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using PIIScanner.WPFUI.Controls;
using PIIScanner.WPFUI.Model;
using PIIScanner.WPFUI.Utils;

namespace PIIScanner.WPFUI.ViewModel
{
    /// <summary>
    /// Results tab: the list of scan results (root), the PII files of one result, and the
    /// instances of one file with its preview. The breadcrumbs follow these three levels.
    /// </summary>
    internal class ResultPageViewModel : ViewModelBase
    {
        public const string ScannerResultItemTemplate = "ScannerResultItemTemplate";
        public const string ResultFileItemTemplate = "ResultFileItemTemplate";

        private PIIScannerViewModel _pIIScannerViewModel;
        private ScanItem _currentScanItem;
        private ResultItem _currentResultItem;
        private ResultFileItem _currentResultFile;
        private bool _isScanning;
        private bool _isReviewing;
        private bool _isPreviewing;
        /// <summary>
        /// 0 is the result root, and ResultItem.Level and ResultFileItem.Level mark the other two
        /// levels; it changes only through SetLevel.
        /// </summary>
        private int _level;

        /// <summary>
        /// The collections are created once here and have private setters, so bindings keep the
        /// same instances for the life of the view model; the methods clear and refill them.
        /// </summary>
        public ResultPageViewModel(PIIScannerViewModel pIIScannerViewModel, Action<bool> adjustPaneCursor)
            : base(pIIScannerViewModel.Owner, adjustPaneCursor)
        {
            _pIIScannerViewModel = pIIScannerViewModel;
            ScannerResultList = new ObservableCollection<ResultItem>();
            SelectedResultList = new List<ResultItem>();
            ScannerResultFileList = new ObservableCollection<ResultFileItem>();
            SelectedResultFileList = new List<ResultFileItem>();
            Breadcrumbs = new ObservableCollection<Breadcrumb>();
        }

        /// <summary>
        /// Shows the exception message in a warning box over the scanner window and returns true.
        /// </summary>
        protected override bool HandleException(Exception ex)
        {
            FlatMessageWindows.DisplayWarningMessage(_pIIScannerViewModel.PIIScannerView.WindowHandle, ex.Message);
            return true;
        }

        public ObservableCollection<ResultItem> ScannerResultList { get; private set; }
        public List<ResultItem> SelectedResultList { get; private set; }
        public ObservableCollection<ResultFileItem> ScannerResultFileList { get; private set; }
        public List<ResultFileItem> SelectedResultFileList { get; private set; }
        public ObservableCollection<Breadcrumb> Breadcrumbs { get; private set; }

        public ScanItem CurrentScanItem
        {
            get { return _currentScanItem; }
            set { _currentScanItem = value; Notify("CurrentScanItem"); }
        }

        /// <summary>
        /// Notifies only on a real change, as IsReviewing and IsPreviewing do, whereas
        /// CurrentScanItem notifies on every set.
        /// </summary>
        public bool IsScanning
        {
            get { return _isScanning; }
            set { if (_isScanning != value) { _isScanning = value; Notify("IsScanning"); } }
        }

        /// <summary>
        /// Set when a result or file is opened; LoadScanResult then keeps the level instead of
        /// returning to the root.
        /// </summary>
        public bool IsReviewing
        {
            get { return _isReviewing; }
            set { if (_isReviewing != value) { _isReviewing = value; Notify("IsReviewing"); } }
        }

        public bool IsPreviewing
        {
            get { return _isPreviewing; }
            private set { if (_isPreviewing != value) { _isPreviewing = value; Notify("IsPreviewing"); } }
        }

        /// <summary>
        /// These three flags depend on _level alone, so SetLevel raises their notifications.
        /// </summary>
        public bool ShowRoot { get { return _level == 0; } }
        public bool ReviewScannerResult { get { return _level == ResultItem.Level; } }
        public bool ReviewFileDetail { get { return _level == ResultFileItem.Level; } }

        public ResultItem CurrentResultItem
        {
            get { return _currentResultItem; }
            private set { _currentResultItem = value; Notify("CurrentResultItem"); }
        }

        public ResultFileItem CurrentResultFile
        {
            get { return _currentResultFile; }
            private set { _currentResultFile = value; Notify("CurrentResultFile"); }
        }

        /// <summary>
        /// Gathers the results of the scheduled and quick scans that have one.
        /// </summary>
        public void LoadScanResult()
        {
            // IsScanning follows the status of the current scan item each time results are loaded,
            // and it is false when there is no current item.
            IsScanning = CurrentScanItem != null && CurrentScanItem.ItemStatus == ItemStatus.Scanning;

            ScannerResultList.Clear();
            // Scheduled scans come first and quick scans after, so the results keep that order in
            // the list.
            IEnumerable<ScanItem> items = _pIIScannerViewModel.ScanPageViewModel.ScheduledScanList.Cast<ScanItem>()
                .Concat(_pIIScannerViewModel.ScanPageViewModel.QuickScanList);
            foreach (ScanItem item in items)
            {
                // Scans without a result are skipped, and a result shared by two scans is listed
                // once.
                if (item.ResultItem != null && !ScannerResultList.Contains(item.ResultItem))
                {
                    ScannerResultList.Add(item.ResultItem);
                }
            }

            // While reviewing, only the root list is rebuilt, and the view stays on the result or
            // file being reviewed.
            if (!IsReviewing)
            {
                GoToResultRoot();
            }
        }

        public void GoToResultRoot()
        {
            IsReviewing = false;
            IsPreviewing = false;
            CurrentResultItem = null;
            CurrentResultFile = null;
            SelectedResultList.Clear();
            SelectedResultFileList.Clear();
            SetLevel(0);
            // Points the view back at the result list with its item template.
            _pIIScannerViewModel.PIIScannerView.SwitchResultListItemTemplate(ScannerResultItemTemplate, ScannerResultList);
        }

        public void ReviewScannerResults(ResultItem item)
        {
            // A null result leads to the root instead.
            if (item == null)
            {
                GoToResultRoot();
                return;
            }

            IsPreviewing = false;
            CurrentResultItem = item;
            CurrentResultFile = null;
            SelectedResultList.Clear();
            SelectedResultFileList.Clear();
            ScannerResultFileList.Clear();
            // Each file's selection flag is reset so no file shows as selected from an earlier
            // visit.
            foreach (ResultFileItem file in item.PIIFiles)
            {
                file.IsSelected = false;
                ScannerResultFileList.Add(file);
            }
            // SetLevel runs after CurrentResultItem is set, because the breadcrumbs take the
            // result's name from it.
            SetLevel(ResultItem.Level);
            _pIIScannerViewModel.PIIScannerView.SwitchResultListItemTemplate(ResultFileItemTemplate, ScannerResultFileList);
        }

        /// <summary>
        /// Only the current file and the level change here; the file list behind it is left as it
        /// is.
        /// </summary>
        public void ReviewFileDetails(ResultFileItem item)
        {
            CurrentResultFile = item;
            SetLevel(ResultFileItem.Level);
        }

        public void PreviewFile(bool preview)
        {
            IsPreviewing = preview;
        }

        /// <summary>
        /// Removes the files from the current result; the last one gone leaves an empty list.
        /// </summary>
        public void DismissFile(List<ResultFileItem> files)
        {
            // A copy is iterated so the caller can pass SelectedResultFileList itself, which the
            // loop removes from.
            foreach (ResultFileItem file in files.ToList())
            {
                // With no current result, the files are removed from the view lists only.
                CurrentResultItem?.PIIFiles.Remove(file);
                ScannerResultFileList.Remove(file);
                SelectedResultFileList.Remove(file);
            }

            // In the detail view, the tab returns to the current result's file list, rebuilt from
            // its remaining files.
            if (ReviewFileDetail)
            {
                ReviewScannerResults(CurrentResultItem);
            }
        }

        /// <summary>
        /// The current result was dismissed as a whole: back to the remaining results.
        /// </summary>
        public void DismissAllFile()
        {
            ScannerResultFileList.Clear();
            SelectedResultFileList.Clear();
            // Clearing IsReviewing makes LoadScanResult rebuild the results and return to the
            // root.
            IsReviewing = false;
            LoadScanResult();
        }

        public void DismissAllScannerResult()
        {
            // The results leave this list only; the scans that hold them are not changed here, so
            // a later LoadScanResult lists them again.
            ScannerResultList.Clear();
            GoToResultRoot();
        }

        /// <summary>
        /// Names of the selected files as the archive holds them: the path below the scanner's
        /// dest folder. In the detail view it is the file shown.
        /// </summary>
        public List<string> GetSelectedFileList()
        {
            // The detail view uses the file shown and the list views use the selected files; a
            // null current file is dropped below.
            IEnumerable<ResultFileItem> files = ReviewFileDetail ?
                new List<ResultFileItem> { CurrentResultFile } : SelectedResultFileList.ToList();
            return files.Where(f => f != null).Select(f => GetNameInArchive(f.FilePath)).ToList();
        }

        private static string GetNameInArchive(string filePath)
        {
            DirectoryInfo directory = new FileInfo(filePath).Directory;
            // Walks up the folder chain to the nearest folder named dest, in any letter case.
            while (directory != null && !directory.Name.Equals("dest", StringComparison.OrdinalIgnoreCase))
            {
                directory = directory.Parent;
            }
            // Example: a file at dest\a\b.docx gives a\b.docx once the separator after the dest
            // path is trimmed. With no dest folder above it, the result is only b.docx.
            return directory == null ? Path.GetFileName(filePath) : filePath.Substring(directory.FullName.Length).TrimStart('\\', '/');
        }

        public void UpdateSelectedResultList(IList addedItems, IList removedItems)
        {
            // Items that are already selected are not added twice, and each change sets the item's
            // IsSelected flag to match.
            foreach (object added in addedItems)
            {
                if (added is ResultItem resultItem && !SelectedResultList.Contains(resultItem))
                {
                    resultItem.IsSelected = true;
                    SelectedResultList.Add(resultItem);
                }
                else if (added is ResultFileItem fileItem && !SelectedResultFileList.Contains(fileItem))
                {
                    fileItem.IsSelected = true;
                    SelectedResultFileList.Add(fileItem);
                }
            }

            // Removed items get their flag cleared whether or not they were in the list.
            foreach (object removed in removedItems)
            {
                if (removed is ResultItem resultItem)
                {
                    resultItem.IsSelected = false;
                    SelectedResultList.Remove(resultItem);
                }
                else if (removed is ResultFileItem fileItem)
                {
                    fileItem.IsSelected = false;
                    SelectedResultFileList.Remove(fileItem);
                }
            }
            // HasSelection depends on these lists, so it is notified after every update.
            Notify("HasSelection");
        }

        public bool HasSelection
        {
            // At the root this means any result is selected, at the file list any file is
            // selected, and in the detail view a file is shown.
            get { return ShowRoot ? SelectedResultList.Count > 0 : ReviewScannerResult ? SelectedResultFileList.Count > 0 : CurrentResultFile != null; }
        }

        private void SetLevel(int level)
        {
            _level = level;
            // The breadcrumbs are rebuilt from scratch: the Results crumb always, then the current
            // result and the current file when the level reaches theirs and they are set.
            Breadcrumbs.Clear();
            Breadcrumbs.Add(new Breadcrumb { Title = Properties.Resources.LABLE_RESULT, Level = 0 });
            if (level >= ResultItem.Level && CurrentResultItem != null)
            {
                Breadcrumbs.Add(new Breadcrumb { Title = CurrentResultItem.Name, Level = ResultItem.Level });
            }
            if (level >= ResultFileItem.Level && CurrentResultFile != null)
            {
                Breadcrumbs.Add(new Breadcrumb { Title = CurrentResultFile.FileName, Level = ResultFileItem.Level });
            }
            Notify("ShowRoot");
            Notify("ReviewScannerResult");
            Notify("ReviewFileDetail");
            Notify("HasSelection");
        }
    }
}
