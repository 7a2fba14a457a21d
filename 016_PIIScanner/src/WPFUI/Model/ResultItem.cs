/*
 * Holds the results shown after a scan as a three-level tree: one ResultItem per scan, one
 * ResultFileItem per flagged file, and ResultInstanceItem entries for what was found in each file.
 * The category properties at the upper two levels are not stored; each read rebuilds them by
 * OR-ing the flags of the level below, so they always match the current lists. ResultItem and
 * ResultFileItem extend ObservableObject so that their IsSelected setters can notify bound views,
 * and IsSelected is excluded from XML serialization.
 */
using PIIScanner.WPFUI.Utils;
using PIIScanner.WPFUI.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace PIIScanner.WPFUI.Model
{
    /// <summary>
    /// One finding inside a file; its PIICategory is merged with the others by
    /// ResultFileItem.Categories.
    /// </summary>
    public class ResultInstanceItem
    {
        public string Instance { get; set; }
        public InfomationCategories PIICategory { get; set; }
        public string PIIType { get; set; }
        public int Occurences { get; set; }
    }
    public class ResultFileItem : ObservableObject
    {
        public static readonly int Level 
            = 
            2;
        bool _isSelected;
        public ResultFileItem()
        {

        }

        public string FileName { get; set; }

        public string FilePath { get; set; }

        public DateTime LastScanTime { get; set; }

        public List<ResultInstanceItem> ResultInstances { get; set; }

        public PIIScanner.WPFUI.ViewModel.InfomationCategories Categories
        {
            get
            {
                InfomationCategories infoCategory = InfomationCategories.None;
                // An empty list yields None. The loop stops early once All is reached, because
                // further OR-ing cannot add a bit. Example: instances tagged Personal, Personal
                // and Financial yield Personal | Financial.
                foreach (ResultInstanceItem resultInstance in ResultInstances)
                {
                    infoCategory |= resultInstance.PIICategory;
                    if (infoCategory == InfomationCategories.All)
                        break;
                }
               
                return infoCategory;
            }
        }

        [XmlIgnore]
        public bool IsSelected
        {
            get { return _isSelected; }
            set {
                // The notification fires only on a real change, so assigning the same value twice
                // raises PropertyChanged once.
                if (_isSelected != value)
                {
                    _isSelected = value;
                   
                    Notify("IsSelected");
                }
            }
        }
    }
    public class ResultItem : ObservableObject
    {
        public static readonly int Level = 1;
        ScanItemType _scanItemType;
        bool _isSelected ;
        public ResultItem()
        {
        }

        /// <summary>
        /// Only this constructor sets _scanItemType, since ScanItemType has no setter; the
        /// parameterless constructor leaves it at the enum's default.
        /// </summary>
        public ResultItem(string name,ScanItemType type, int totalScanFile, List<ResultFileItem> piiFiles, DateTime lastScanTime)
        {
            Name = name;
            LastScanned = lastScanTime;
            // TotalFileCount is whatever the caller passes in, while FoundFileCount is counted
            // from PIIFiles, so the two can differ.
            TotalFileCount = totalScanFile;

            PIIFiles = piiFiles;
            _scanItemType = type;
            _isSelected = false;
        }       

        public string Name { get; set; }

        public DateTime LastScanned { get; set; }
        public List<ResultFileItem> PIIFiles { get; set; }

        public int TotalFileCount { get; set; }

        public ScanItemType ScanItemType 
        { 
            get
            {
                return _scanItemType;
            }
        }

        public int FoundFileCount
        {
            get
            {
                return PIIFiles.Count();
            }
        }

        public InfomationCategories FoundCategories
        {
            get
            {
                InfomationCategories infoCategory = InfomationCategories.None;
                // Merges every file's Categories, which in turn merges that file's instances, so
                // each read walks the tree until All is reached.
                foreach (ResultFileItem resultFile in PIIFiles)
                {
                    infoCategory |= resultFile.Categories;
                    if (infoCategory == InfomationCategories.All)
                    {
                        break;
                    }                        
                }
               
                return infoCategory;
            }
        }

        [XmlIgnore]
        public bool IsSelected
        {
            get { return _isSelected; }
            set {
                if (_isSelected != value)
                {
                    _isSelected = value;
                 
                    Notify("IsSelected");
                }
            }
        }

        public string PIIFoundCount
        {
            get
            {
                // The plural label is used only above one. 3 gives "3 " plus LABLE_FILES, and both
                // 1 and 0 take LABLE_FILE.
                string term = FoundFileCount > 1 ?
                    Properties.Resources.LABLE_FILES :
                    Properties.Resources.LABLE_FILE;
                return String.Format("{0} {1}",FoundFileCount, term);
            }
        }
    }
}
