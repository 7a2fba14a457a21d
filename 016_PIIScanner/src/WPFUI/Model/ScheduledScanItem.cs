/*
 * Holds one saved scheduled scan: the folders to scan, the subfolder flag, frequency, start date
 * and time, and the enabled and selected flags. Every setter raises a property-change notification
 * for UI binding. Properties marked XmlElement are written by XmlSerializer through SaveScanItem
 * to the file named by ScanFileName, and DeleteScanItem removes that file; IsSelected and
 * ScanFileName are XmlIgnore and are not saved. PrepareForScan copies matching files from every
 * folder into a new temp folder and writes a descriptor XML that becomes ScanTempFile. Selection
 * is tied to Available: both the IsSelected setter and status changes clear it when the item is
 * not available.
 */
using PIIScanner.Properties;
using PIIScanner.WPFUI.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Xml.Serialization;

namespace PIIScanner.WPFUI.Model
{
    public class ScheduledScanItem : ScanItem
    {
        #region Field

        private List<string> _folders = new List<string>();
        private bool _includeSubfolders;
        private int _frequency;
        private DateTime _scanTime;
        private DateTime _startDate;
        private bool _isEnabled;
        private bool _isSelected;

        #endregion Field

        #region Contructor

        /// <summary>
        /// XmlSerializer needs a parameterless constructor to load saved items. ScanItemType is not
        /// saved, so it is set here too.
        /// </summary>
        public ScheduledScanItem()
        {
            this.ScanItemType = ScanItemType.ScheduledScan;
        }

        /// <summary>
        /// Folders is not a constructor argument. It starts as the empty list from its field
        /// initializer and is filled afterwards; both flags start false.
        /// </summary>
        public ScheduledScanItem(string name, bool subfolders, int frequency, DateTime time, DateTime date)
            :base(name)
        {
            _includeSubfolders = subfolders;
            _frequency = frequency;
            _scanTime = time;
            _startDate = date;
            _isSelected = false;
            _isEnabled = false;
            this.ScanItemType = ScanItemType.ScheduledScan;
        }

        #endregion Contructor

        #region Properties Serialization

        /// <summary>
        /// Indicates if it is selected to delete or scan.
        /// </summary>
        [XmlIgnore]
        public bool IsSelected
        {
            get
            {
                return _isSelected;
            }
            set
            {
                if (_isSelected != value)
                {
                    // A request to select is turned into false when Available is false. For
                    // example, if the field is false and a user checks the item while it is
                    // unavailable, check is false and the field stays false. Notify still fires,
                    // so a bound checkbox is refreshed back to unchecked.
                    var check = value && Available;
                    _isSelected = check;
                    Notify("IsSelected");
                }
            }
        }

        /// <summary>
        /// the xml file name.
        /// </summary>
        [XmlIgnore]
        public string ScanFileName { get; set; }

        /// <summary>
        /// indicates if it is enabled.
        /// </summary>
        [XmlElement(ElementName = "IsEnabled")]
        public bool IsEnabled
        {
            get
            {
                return _isEnabled;
            }
            set
            {
                if (_isEnabled != value)
                {
                    _isEnabled = value;
                    Notify("IsEnabled");
                }
            }
        }

        /// <summary>
        /// the folders chose to scan.
        /// </summary>
        [XmlElement(ElementName = "Folders")]
        public List<string> Folders
        {
            get
            {
                return _folders;
            }
            set
            {
                // The comparison is by reference, so adding or removing entries in the existing
                // list raises no notification. Only assigning a different list does.
                if (_folders != value)
                {
                    _folders = value; Notify("Folders");
                }
            }
        }

        /// <summary>
        /// if include the subfolders.
        /// </summary>
        [XmlElement(ElementName = "IncludeSubfolders")]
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
                    _includeSubfolders = value;  Notify("IncludeSubfolders");
                }
            }
        }

        /// <summary>
        /// the day's frequency to scan schedule.
        /// </summary>
        [XmlElement(ElementName = "Frequency")]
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
                    _frequency = value; Notify("Frequency");
                }
            }
        }

        /// <summary>
        /// the scan start date.
        /// </summary>
        [XmlElement(ElementName = "StartDate")]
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
                    _startDate = value; Notify("StartDate");
                }
            }
        }

        /// <summary>
        /// the scan start time.
        /// </summary>
        [XmlElement(ElementName = "ScanTime")]
        public DateTime ScanTime
        {
            get
            {
                return _scanTime;
            }
            set
            {
                if (_scanTime != value)
                {
                    _scanTime = value; Notify("ScanTime");
                }
            }
        }

        #endregion Properties Serialization

        #region Properties
        /// <summary>
        /// the scan status.
        /// </summary>
        public string CurrentStatus
        {
            get
            {
                // The text is chosen from ItemStatus. Scanning joins two resource strings with a
                // space, and any status not listed falls to the default.
                switch (ItemStatus)
                {
                    case ItemStatus.Scanning:
                        return Resources.STATUS_SCANNING + " " + Resources.LABLE_COMPLETE_PERCENT;
                    case ItemStatus.ReadyToScan:
                        return Resources.STATUS_READY;
                    case ItemStatus.Complete:
                        return Resources.STATUS_COMPLETE;
                    default:
                        return "unknow";
                }
            }
        }
        #endregion Properties

        #region Function

        /// <summary>
        /// Runs when the base item's status changes. CurrentStatus is derived from ItemStatus, so
        /// it is notified again, and the selection is then re-checked against Available.
        /// </summary>
        protected override void OnItemStatusChanged()
        {
            base.OnItemStatusChanged();

            Notify("CurrentStatus");
            // For example, a selected item becomes unavailable: check is false, the setter sees a
            // change and clears the flag. If nothing changed, the setter returns without
            // notifying, which is why IsSelected is notified again explicitly below.
            var check = this.IsSelected && Available;
            IsSelected = check;
            Notify("IsSelected");
        }

        public override bool PrepareForScan()
        {
            string tempFolder = string.Empty;
            try
            {
                // The temp folder is created under the system temp path and kept in tempFolder, so
                // the failure path below can delete it.
                tempFolder = FileOperation.CreateTempFolder(System.IO.Path.GetTempPath());
                string tempTmpFilePath = System.IO.Path.Combine(tempFolder, Guid.NewGuid().ToString().ToUpper() + ".xml");
                // The count is reset before the loop, so repeated calls do not add to an earlier
                // total. Each folder's copied-file count comes back through the ref argument and
                // is summed; for example, 3 files from one folder and 5 from another give 8.
                ScanFileCount = 0;
                // All folders copy into the same source subfolder, and
                // ScanItem.CheckIfFileMeetSettings decides which files are copied.
                string destSourceFolder = System.IO.Path.Combine(tempFolder, "source");
                foreach (string f in Folders)
                {
                    int count = 0;
                    FileOperation.CopyFolder(f, destSourceFolder, IncludeSubfolders, new FileOperation.MeetSettingCheck(ScanItem.CheckIfFileMeetSettings), ref count);
                    ScanFileCount = ScanFileCount + count;
                }

                // Success needs at least one entry in the source folder; an empty copy falls
                // through to deletion and returns false. If the folder was never created,
                // enumeration throws and ends in the same cleanup path.
                if (System.IO.Directory.EnumerateFileSystemEntries(destSourceFolder).Any())
                {
                    // The descriptor records the item's type, name, file count and XML path. It is
                    // written to a GUID-named file in the temp folder, next to source rather than
                    // inside it.
                    ScanTempFileFormat scanTempInfo = new ScanTempFileFormat() { ScannerType = ScanItemType, ScannerName = this.Name, ScannerFileCount = ScanFileCount, ScannerXmlPath = ScanFileName };
                    XmlSerializer serializerTempInfo = new XmlSerializer(typeof(ScanTempFileFormat));
                    using (System.IO.FileStream fs = System.IO.File.Create(tempTmpFilePath))
                    {
                        serializerTempInfo.Serialize(fs, scanTempInfo);
                    }
                    ClearScanTempFolder();
                    // On success the temp folder is kept and ScanTempFile now points at the new
                    // descriptor.
                    ScanTempFile = tempTmpFilePath;
                    return true;
                }
            }
            catch (Exception)
            {
            }
            // Reached after any exception or an empty copy. The whole temp tree is removed
            // recursively.
            if (!string.IsNullOrEmpty(tempFolder))
            {
                System.IO.Directory.Delete(tempFolder, true);
            }
            return false;
        }

        public bool SaveScanItem()
        {
            // A new name is assigned only when none is set, so later saves overwrite the same
            // file.
            if (string.IsNullOrEmpty(ScanFileName))
            {
                ScanFileName = FileOperation.GetNewScanFileName();
            }
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(ScheduledScanItem));
                // File.Create truncates an existing file, so every save rewrites the whole item.
                // Any exception returns false, but ScanFileName keeps the newly assigned name even
                // then.
                using (System.IO.FileStream fs = System.IO.File.Create(ScanFileName))
                {
                    serializer.Serialize(fs, this);
                }
                return true;
            }
            catch (Exception)
            {
            }
            return false;
        }

        public bool DeleteScanItem()
        {
            try
            {
                // File.Delete does not throw when the file is missing, so a missing file still
                // returns true. A null or empty ScanFileName throws and gives false.
                System.IO.File.Delete(ScanFileName);
                return true;
            }
            catch (Exception)
            {
            }
            return false;
        }
        #endregion Function

    }
}
