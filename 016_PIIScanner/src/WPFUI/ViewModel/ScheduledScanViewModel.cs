/*
 * Backs the dialog that creates or edits a scheduled scan, holding the name, folders, subfolder
 * flag, start date, frequency and a time of day split into three combo-box indices. Every editable
 * setter calls CheckSaveEnabled, which enables saving only when all fields are filled; -1 and the
 * default DateTime mean unset. LoadScanItem fills the fields from an existing item. SaveScanItem
 * builds a fresh ScheduledScanItem from them, converting the indices back to a clock time.
 */
using System;
using System.Collections.ObjectModel;
using PIIScanner.WPFUI.Model;
using PIIScanner.WPFUI.View;

namespace PIIScanner.WPFUI.ViewModel
{
    class ScheduledScanViewModel : ObservableObject
    {
        /// <summary>
        /// Edits go through AddFolder and RemoveFolder so the Save state is rechecked; adding to
        /// the collection directly skips that check.
        /// </summary>
        private ObservableCollection<string> _folderList = new ObservableCollection<string>();
        private ScheduledScanView _ScheduledScanView;

        /// <summary>
        /// When false, SaveScanItem marks the new item enabled; when true, the enabled state is
        /// left as the ScheduledScanItem constructor sets it.
        /// </summary>
        private bool _isModify;
        private bool _isSaveEnabled;
        private bool _isRemoveFolderEnabled;

        private string _scanName;
        private bool _includeSubfolders;
        /// <summary>
        /// DateTime's default value stands for no date chosen, and CheckSaveEnabled treats it that
        /// way.
        /// </summary>
        private DateTime _startDate;
        /// <summary>
        /// Hour index 0 to 11 stands for 1 to 12 o'clock, the minute index counts 30-minute steps,
        /// and the AM index is 0 for AM and 1 for PM. A value of -1 in any of them means nothing is
        /// selected.
        /// </summary>
        private int _hourSelectionIndex;
        private int _minuteSelectionIndex;
        private int _isAMSelectionIndex;
        private int _frequency;

        public ScheduledScanViewModel(ScheduledScanView view)
        {
            _ScheduledScanView = view;
            _includeSubfolders = true;
            _startDate = new DateTime();
            _hourSelectionIndex = -1;
            _minuteSelectionIndex = -1;
            _isAMSelectionIndex = -1;
            _frequency = 10;
        }

        public bool IsModify
        {
            get
            {
                return _isModify;
            }
            set
            {
                if (_isModify != value)
                {
                    _isModify = value;
                    Notify("IsModify");
                }
            }
        }

        public string ScanName
        {
            get
            {
                return _scanName;
            }
            set
            {
                if (_scanName != value)
                {
                    _scanName = value;
                    Notify("ScanName");
                    CheckSaveEnabled();
                }
            }
        }

        public ObservableCollection<string> FolderList
        {
            get
            {
                return _folderList;
            }
        }

        public bool IsRemoveFolderEnabled
        {
            get
            {
                return _isRemoveFolderEnabled;
            }
            set
            {
                if (_isRemoveFolderEnabled != value)
                {
                    _isRemoveFolderEnabled = value;
                    Notify("IsRemoveFolderEnabled");
                }
            }
        }

        public bool IncludeSubfolders
        {
            get
            {
                return _includeSubfolders;
            }
            set
            {
                if (_includeSubfolders != value)
                {
                    _includeSubfolders = value;
                    Notify("IncludeSubfolders");
                    CheckSaveEnabled();
                }
            }
        }

        public DateTime StartDate
        {
            get
            {
                return _startDate;
            }
            set
            {
                if (_startDate != value)
                {
                    _startDate = value;
                    Notify("StartDate");
                    CheckSaveEnabled();
                }
            }
        }

        public int HourSelectionIndex
        {
            get
            {
                return _hourSelectionIndex;
            }
            set
            {
                if (_hourSelectionIndex != value)
                {
                    _hourSelectionIndex = value;
                    Notify("HourSelectionIndex");
                    CheckSaveEnabled();
                }
            }
        }

        public int MinuteSelectionIndex
        {
            get
            {
                return _minuteSelectionIndex;
            }
            set
            {
                if (_minuteSelectionIndex != value)
                {
                    _minuteSelectionIndex = value;
                    Notify("MinuteSelectionIndex");
                    CheckSaveEnabled();
                }
            }
        }

        public int IsAMSelectionIndex
        {
            get
            {
                return _isAMSelectionIndex;
            }
            set
            {
                if (_isAMSelectionIndex != value)
                {
                    _isAMSelectionIndex = value;
                    Notify("IsAMSelectionIndex");
                    CheckSaveEnabled();
                }
            }
        }

        public int Frequency
        {
            get
            {
                return _frequency;
            }
            set
            {
                if (_frequency != value)
                {
                    _frequency = value;
                    Notify("Frequency");
                    CheckSaveEnabled();
                }
            }
        }

        public bool IsSaveEnabled
        {
            get
            {
                return _isSaveEnabled;
            }
            set
            {
                if (_isSaveEnabled != value)
                {
                    _isSaveEnabled = value;
                    Notify("IsSaveEnabled");
                }
            }
        }

        /// <summary>
        /// Copies an existing item into the fields through the property setters, then forces
        /// IsSaveEnabled to false so Save stays off until something changes. Folders are appended
        /// to whatever FolderList already holds, so this expects a fresh view model. A null item
        /// leaves everything as it was.
        /// </summary>
        public void LoadScanItem(ScheduledScanItem item)
        {
            if (item != null)
            {
                ScanName = item.Name;
                IncludeSubfolders = item.IncludeSubfolders;

                foreach(var folder in item.Folders)
                {
                    FolderList.Add(folder);
                }

                StartDate = item.StartDate;
                Frequency = item.Frequency;

                var minuteOfDay = item.ScanTime.TimeOfDay.Minutes;
                var hourOfDay = item.ScanTime.TimeOfDay.Hours;
                // Times round down to the half hour. For 14:45 the minute index is 1, the hour
                // index is (14 + 11) % 12 = 1 (2 o'clock) and the AM index is 1 (PM). Midnight
                // gives hour index 11 with AM index 0; noon gives 11 with 1.
                MinuteSelectionIndex = minuteOfDay / 30;
                HourSelectionIndex = (hourOfDay + 12 - 1) % 12;
                IsAMSelectionIndex = hourOfDay / 12;

                IsSaveEnabled = false;
            }
        }

        /// <summary>
        /// Builds a new item rather than updating the loaded one; it is dated today at the chosen
        /// time, with the folders copied over.
        /// </summary>
        public ScheduledScanItem SaveScanItem()
        {
            // Index 11 means 12 o'clock, which must add 0 hours before the AM/PM offset; -1 makes
            // the +1 below cancel out.
            if (_hourSelectionIndex == 11)
            {
                _hourSelectionIndex = -1;
            }

            // Hour index 0 with PM gives 1 + 12 = 13:00. Hour index 11 gives 00:00 with AM and
            // 12:00 with PM. Minute index 1 adds 30 minutes.
            DateTime scanTime = DateTime.Today + new TimeSpan(_hourSelectionIndex + 1 + (_isAMSelectionIndex * 12), _minuteSelectionIndex * 30, 0);

            ScheduledScanItem scanItem = new ScheduledScanItem(ScanName, IncludeSubfolders, Frequency, scanTime, StartDate);
            foreach (string folder in this.FolderList)
            {
                scanItem.Folders.Add(folder);
            }

            if (!IsModify)
            {
                scanItem.IsEnabled = true;
            }
            
            return scanItem;
        }

        /// <summary>
        /// A duplicate folder path is ignored and Save is not rechecked.
        /// </summary>
        public void AddFolder(string folder)
        {
            if (!FolderList.Contains(folder))
            {
                FolderList.Add(folder);
                CheckSaveEnabled();
            }
        }

        /// <summary>
        /// Paths not in the list are skipped. Save is rechecked once at the end, so removing the
        /// last folder disables it.
        /// </summary>
        public void RemoveFolder(string[] selectedFolders)
        {
            foreach (string folder in selectedFolders)
            {
                if (FolderList.Contains(folder))
                {
                    FolderList.Remove(folder);
                }
            }

            CheckSaveEnabled();
        }

        /// <summary>
        /// Save needs a name that is not blank after trimming, at least one folder, a chosen start
        /// date, a frequency other than -1 and all three time indices chosen; IsModify plays no
        /// part. The setter notifies only on change, so repeated calls raise nothing extra.
        /// </summary>
        public void CheckSaveEnabled()
        {
            if (string.IsNullOrEmpty(_scanName) || string.IsNullOrEmpty(_scanName.Trim()) || 
            (_folderList.Count == 0) || StartDate == new DateTime() || (Frequency == -1) || (HourSelectionIndex == -1) || 
            (MinuteSelectionIndex == -1) || (IsAMSelectionIndex == -1))
            {
                IsSaveEnabled = false;
            }
            else
            {
                IsSaveEnabled = true;
            }
        }
    }
}
