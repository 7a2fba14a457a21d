/*
 * Models one entry in the scan list and drives its scan from preparation to result. PrepareForScan
 * copies the chosen files and folders that pass CheckIfFileMeetSettings into the source subfolder
 * of a new temp folder, writes a GUID-named XML description beside it, and stores that XML path in
 * ScanTempFile. StartScanning then launches WzScanner.exe on the XML, waits for it to exit off the
 * calling thread, marks the item Complete and calls GenerateFakeScanResult. That method builds the
 * ResultItem from the files found under the temp folder's dest subfolder. ClearScanTempFolder
 * removes the whole temp folder; all three later steps find that folder as the directory of
 * ScanTempFile, so PrepareForScan must succeed first.
 */
using PIIScanner.WPFUI.Utils;
using PIIScanner.WPFUI.ViewModel;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Serialization;

namespace PIIScanner.WPFUI.Model
{
    /// <summary>
    /// Payload that PrepareForScan serializes with XmlSerializer for the scanner executable;
    /// ScannerXmlPath is written there as an empty string.
    /// </summary>
    public class ScanTempFileFormat
    {
        public ScanItemType ScannerType { get; set; }
        public string ScannerName { get; set; }
        public string ScannerXmlPath { get; set; }
        public int ScannerFileCount { get; set; }
    }
    public class ScanItem : ObservableObject
    {
        /// <summary>
        /// These lists hold lowercase extensions with a leading dot because CheckIfFileMeetSettings
        /// compares them with the lowercased FileInfo.Extension.
        /// </summary>
        public static string[] TextFileType = new string[] { ".txt", ".rtf", ".csv" };
        public static string[] WordFileType = new string[] { ".doc", ".docx" };
        public static string[] PdfFileType = new string[] { ".pdf" };
        public static string[] ExcelFileType = new string[] { ".xls", ".xlsx" };
        public static string[] ImageFileType = new string[] { ".png", ".dcm", ".jpg", ".jpeg", ".gif" };
        string _name;
        List<string> _origFiles;
        int _scanFileCount;
        ItemStatus _itemStatus;
        ScanItemType _scanItemType;
        ResultItem _resultItem;
        public ScanItem()
        {
            // A new item starts as ReadyToScan, which makes Available true, so StartScanning can
            // run once ScanTempFile is set.
            _itemStatus = ItemStatus.ReadyToScan;
        }

        public ScanItem(string name)
        {
            _name = name;
            
            _itemStatus = ItemStatus.ReadyToScan;
        }

        public ScanItem(List<string> files)
        {
            _origFiles = files;
           
            _itemStatus = ItemStatus.ReadyToScan;
           
            // A single path names the item after that file or folder and takes its type from the
            // Directory attribute. Any other count, zero included, becomes a MultiFileQuickScan
            // whose name is LABLE_SCAN_FILES formatted with the count; three paths fill the format
            // with 3.
            if (_origFiles.Count == 1)
            {
                // file scan or folder scan
                Name = System.IO.Path.GetFileName(OrigFiles[0]);
                // File.GetAttributes reads the file system, so the single path must exist when the
                // item is constructed or this call throws.
                _scanItemType = (File.GetAttributes(OrigFiles[0]).HasFlag(FileAttributes.Directory) ?
                        ScanItemType.FolderScan : ScanItemType.SingleFileScan);                
            }
            else
            {
                //quick files scan, name should be “N Files”, “N” is the files quantity
                Name = String.Format(Properties.Resources.LABLE_SCAN_FILES, _origFiles.Count);
                _scanItemType = ScanItemType.MultiFileQuickScan;
            }
            
        }

        /// <summary>
        /// Display name of the scan item.
        /// </summary>
        [XmlElement(ElementName = "Name")]
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                if (_name != value)
                {
                    _name = value;
                    Notify("Name");
                }
            }
        }

        [XmlIgnore]
        public List<string> OrigFiles
        {
            get
            {
                return _origFiles;
            }
            set
            {
                if (_origFiles != value)
                {
                    _origFiles = value;
                }
            }
        }

        /// <summary>
        /// Number of files PrepareForScan copied into the source folder; GenerateFakeScanResult
        /// passes it on as the result's TotalFileCount.
        /// </summary>
        [XmlIgnore]
        public int ScanFileCount
        {
            get
            {
                return _scanFileCount;
            }
            set
            {
                if (_scanFileCount != value)
                {
                    _scanFileCount = value;
                }
            }
        }

        public ResultItem ResultItem
        {
            get
            {
                return _resultItem;
            }
            set
            {
                if (value != _resultItem)
                {
                    _resultItem = value;
                    Notify("ResultItem");
                }
                // This runs even when the value is unchanged, so assigning null always returns the
                // item to ReadyToScan and makes it available for scanning again.
                if (_resultItem == null)
                {
                    ItemStatus = ItemStatus.ReadyToScan;
                }
            }
        }
        [XmlIgnore]
        public string ScanTempFile { get; set;}

        [XmlIgnore]
        public ItemStatus ItemStatus
        {
            get
            {
                return _itemStatus;
            }
            set
            {
                // OnItemStatusChanged runs only on a real change and raises both Available and
                // ItemStatus, because Available is derived from the status.
                if (_itemStatus != value)
                {
                    _itemStatus = value;
                    OnItemStatusChanged();
                }
            }
        }

        [XmlIgnore]
        public ScanItemType ScanItemType
        {
            get
            {
                return _scanItemType;
            }
            set
            {
                if (_scanItemType != value)
                {
                    _scanItemType = value;
                }
            }
        }
        public bool Available
        {
            get
            {
                // Both an unscanned item and a finished one count as available, so a completed
                // item can be scanned again.
                return (_itemStatus == ItemStatus.ReadyToScan || _itemStatus == ItemStatus.Complete);
            }
        }

        public bool NotScanning
        {
            get
            {
                return (_itemStatus != ItemStatus.Scanning);
            }
        }

        protected virtual void OnItemStatusChanged()
        {
            Notify("Available");
            Notify("ItemStatus");
        }

        public async Task StartScanning()
        {
            // When the item is busy, or PrepareForScan has not set ScanTempFile, the method does
            // nothing and returns a completed task.
            if (Available && !string.IsNullOrEmpty(ScanTempFile))
            {
                // The status is set to Scanning before the launch, which turns Available false, so
                // a second call cannot start another process.
                ItemStatus = ItemStatus.Scanning;
                Process process = new Process();
                Process currentProcess = System.Diagnostics.Process.GetCurrentProcess();
                // The scanner is looked up in the directory of the running executable. It receives
                // "/scan" followed by the XML path in double quotes, so paths containing spaces
                // arrive as one argument.
                process.StartInfo.FileName = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(currentProcess.MainModule.FileName), "WzScanner.exe");
                process.StartInfo.Arguments = "/scan " + "\"" + ScanTempFile + "\"";
                process.StartInfo.CreateNoWindow = true;
                process.Start();

                // The wait and the follow-up steps run on a thread-pool task, so the ItemStatus
                // and ResultItem notifications are raised from that thread. Complete is set before
                // the result exists.
                await Task.Run(async () =>
                {
                    await WaitForProcessExitAsync(process);
                    ItemStatus = ItemStatus.Complete;
                    GenerateFakeScanResult();
                });
                
            }
        }

        public void GenerateFakeScanResult()
        {
            List<ResultFileItem> resultFiles = new List<ResultFileItem>();

            // Output is read from a dest folder beside the XML file, inside the temp folder that
            // PrepareForScan created. If that folder is absent, nothing is logged and the result
            // gets an empty file list.
            string destFolderPath = System.IO.Path.Combine(System.IO.Path.GetDirectoryName(ScanTempFile), "dest");
            if (System.IO.Directory.Exists(destFolderPath))
            {
                // Every file under dest, at any depth, becomes one ResultFileItem, and the array
                // length is the file count sent to the usage log.
                String[] desFileNames = System.IO.Directory.GetFiles(destFolderPath, "*.*", System.IO.SearchOption.AllDirectories);
                int totalScannedFileCount = desFileNames.Length;
                int infoCategorytForUMLog = 0;

                HashSet<string> supportFileTypesForUMLog = new HashSet<string>();
                foreach (String filePath in desFileNames)
                {
                    // Extensions are collected into a set without their dot, so each one is logged
                    // once. The default string comparer is case-sensitive, so pdf and PDF are both
                    // kept.
                    string fileExt = System.IO.Path.GetExtension(filePath)?.TrimStart('.');
                    if (!String.IsNullOrEmpty(fileExt))
                    {
                        supportFileTypesForUMLog.Add(fileExt);
                    }
                    System.IO.FileInfo fileInfo = new System.IO.FileInfo(filePath);
                    ResultFileItem resultFileItem = new ResultFileItem()
                        {
                            FileName = fileInfo.Name,
                            FilePath = fileInfo.FullName,
                            LastScanTime = DateTime.Now
                        };
                    // Each file receives the same four instances, two of them Personal. Their
                    // categories are OR-ed into an int for the usage log, which ends up as
                    // Financial | Personal | Government when at least one file exists and stays 0
                    // when none does.
                    resultFileItem.ResultInstances = new List<ResultInstanceItem>();
                    ResultInstanceItem fincancialResult = new ResultInstanceItem() { Instance = "FFFF", Occurences = 5, PIICategory = InfomationCategories.Financial, PIIType = "TYPE F"
                    };
                    infoCategorytForUMLog |= (int)fincancialResult.PIICategory;
                    resultFileItem.ResultInstances.Add(fincancialResult
                        );
                    ResultInstanceItem personalResult = new ResultInstanceItem()
                    {
                        Instance = "PPPP",
                        Occurences = 3,
                        PIICategory = InfomationCategories.Personal,
                        PIIType = "TYPE P"
                    };
                    infoCategorytForUMLog |= (int)personalResult.PIICategory;
                    resultFileItem.ResultInstances.Add(
                      personalResult
                        );
                    ResultInstanceItem governmentResult = new ResultInstanceItem() { Instance = "GGGG", Occurences = 1, PIICategory = InfomationCategories.Government, PIIType = "TYPE G" };
                    infoCategorytForUMLog |= (int)governmentResult.PIICategory;
                    resultFileItem.ResultInstances.Add(governmentResult
                        );

                    ResultInstanceItem resultPersonal = new ResultInstanceItem() { Instance = "XXXX", Occurences = 10, PIICategory = InfomationCategories.Personal, PIIType = "TYPE Personal" };
                    infoCategorytForUMLog |= (int)resultPersonal.PIICategory;
                    resultFileItem.ResultInstances.Add(resultPersonal
                        );

                    resultFiles.Add(resultFileItem);

                }

                // Joins the set with commas and no trailing separator; the set {txt, pdf} gives
                // "txt,pdf" or "pdf,txt", depending on the set's enumeration order.
                StringBuilder supportFileTypesString = new StringBuilder();
                bool isFirstValue = true;
                foreach (string fileExt in supportFileTypesForUMLog)
                {
                    if (!isFirstValue)
                    {
                        supportFileTypesString.Append(",");
                    }
                    supportFileTypesString.Append(fileExt);
                    isFirstValue = false;
                }
                Utils.TrackHelper.LogScanFileEvent(totalScannedFileCount, infoCategorytForUMLog, supportFileTypesString.ToString());
            }
            // Assigning through the property raises the ResultItem notification. The count passed
            // is ScanFileCount from PrepareForScan, not the number of files found under dest.
            ResultItem = new ResultItem(Name, ScanItemType, ScanFileCount, resultFiles, DateTime.Now);
        }


        //multi files, multi folders, single file and single folder
        public virtual bool PrepareForScan()
        {
            string tempFolder = string.Empty;
            try
            {
                // The new temp folder is the anchor for every later step: the XML goes directly
                // inside it, copies go to its source subfolder, and results are read from its dest
                // subfolder.
                tempFolder = FileOperation.CreateTempFolder(Path.GetTempPath());
                //create scanning xml in the temp folder, named by a GUID
                string xmlFileName = System.IO.Path.Combine(tempFolder, Guid.NewGuid().ToString().ToUpper() + ".xml");
                // Reset so that a repeated preparation does not add to the previous count.
                ScanFileCount = 0;
                string tempSrcFolder = Path.Combine(tempFolder, "source");
                // Each path is copied into the shared source subfolder with
                // CheckIfFileMeetSettings as the filter. fileCount restarts at 0 for each path and
                // receives, through ref, the number of files that copy reports.
                foreach (var file in OrigFiles)
                {
                    int fileCount=0;
                    //copy all the selected files to the folder
                    if (File.GetAttributes(file).HasFlag(FileAttributes.Directory))
                    {
                        FileOperation.CopyFolder(file, tempSrcFolder, true,
                            ScanItem.CheckIfFileMeetSettings, ref fileCount);  
                    }
                    else
                    {
                        FileOperation.CopyFile(file, tempSrcFolder, ScanItem.CheckIfFileMeetSettings,
                            ref fileCount);
                    }
                    ScanFileCount += fileCount;
                }
                //if no files copyed to temp folder, no scanning can be performed on it.
                if (Directory.EnumerateFileSystemEntries(tempSrcFolder).Any())
                {
                    // Reached only when the source folder has at least one entry. If every file
                    // was filtered out, no XML is written and the temp folder is deleted below.
                    ScanTempFileFormat scanFileFormat = new ScanTempFileFormat()
                    {
                        ScannerType = this.ScanItemType,
                        ScannerName = this.Name,
                        ScannerFileCount = this.ScanFileCount,
                        ScannerXmlPath = string.Empty
                    };
                    XmlSerializer serializer = new XmlSerializer(typeof(ScanTempFileFormat));
                    using (FileStream fs = File.Create(xmlFileName))
                    {
                        serializer.Serialize(fs, scanFileFormat);
                    }
                    // ScanTempFile is set only on success. The temp folder is kept because the
                    // scanner and GenerateFakeScanResult read from it.
                    ScanTempFile = xmlFileName;
                    return true;
                }
            }
            catch (Exception)
            {
            }
            // Reached on an empty source folder and after any caught exception, such as a selected
            // path that no longer exists. The partly built temp folder is deleted and the item is
            // reported as not ready.
            if (!String.IsNullOrEmpty(tempFolder))
            {
                //try to clean the remaining temp folder
                Directory.Delete(tempFolder,true);
            }
            return false;
        }
        public void ClearScanTempFolder()
        {
            // Deletes the XML's parent folder recursively, which removes the source and dest
            // subfolders with it. ScanTempFile keeps pointing at the removed path.
            if (!String.IsNullOrEmpty(ScanTempFile))
            {
                string directoryName = System.IO.Path.GetDirectoryName(ScanTempFile);
                if (!String.IsNullOrEmpty(directoryName))
                {
                    try
                    {
                        Directory.Delete(directoryName, true);
                    }
                    catch (System.IO.DirectoryNotFoundException)
                    {
                        //temp folder already deleted
                    }
                }
               
            }
        }

        //When user selects files for scanning, exclude any files which are not in settings.
        /* 1)	Step 1: Files are selected by user or by dragging/drop, apply to all cases: single file scan, folder scan, multiple files scan. 
         *   During selecting, exclude following files, no message prompt for these files: a) File type which are not checked in Settings window. 
         *   b) File’s size is over max file size defined in Settings window.
        */
        public static bool CheckIfFileMeetSettings(FileInfo fileInfo)
        {
            // A file that does not exist fails the check.
            if (fileInfo.Exists)
            {
                // check file size
                long fileSize = fileInfo.Length;
                // MaxFileSize is in megabytes: 20 gives 20 * 1024 * 1024 = 20,971,520 bytes, and a
                // file of exactly that size still passes.
                long maxSize = Properties.Settings.Default.MaxFileSize * 1024 * 1024;
                if (fileSize <= maxSize)
                {
                    //check file type if needed
                    ScanFileType fileTypeSetting;
                    // An unreadable FileTypeSetting falls back to ScanFileType.All, so the filter
                    // still runs on size and the extension lists.
                    if (!Enum.TryParse<ScanFileType>(Properties.Settings.Default.FileTypeSetting, out fileTypeSetting))
                    {
                        fileTypeSetting = ScanFileType.All;
                    }
                    // Example: Report.PDF yields ".pdf", which passes only while the PDF flag is
                    // set. A file whose extension is in none of the lists, or that has no
                    // extension, always fails.
                    string fileExt = fileInfo.Extension.ToLower();
                    if ((fileTypeSetting.HasFlag(ScanFileType.TextDoc) && TextFileType.Contains(fileExt))
                        || (fileTypeSetting.HasFlag(ScanFileType.Word) && WordFileType.Contains(fileExt))
                        || (fileTypeSetting.HasFlag(ScanFileType.PDF) && PdfFileType.Contains(fileExt))
                        || (fileTypeSetting.HasFlag(ScanFileType.Excel) && ExcelFileType.Contains(fileExt))
                        || (fileTypeSetting.HasFlag(ScanFileType.Images) && ImageFileType.Contains(fileExt))
                        )
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// The returned task completes when the process raises Exited; Process raises that event
        /// only after EnableRaisingEvents is set to true.
        /// </summary>
        private Task WaitForProcessExitAsync(Process process)
        {
            var tcs = new TaskCompletionSource<object>();
            process.Exited += (sender, args) => tcs.SetResult(null);
            process.EnableRaisingEvents = true;
            return tcs.Task;
        }
    }
}
