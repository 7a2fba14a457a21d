using System.Linq;

namespace PIIScanner.WPFUI.Model
{
    /// <summary>
    /// How a scan item was made. Written into the scan XML (ScanTempFileFormat.ScannerType) and
    /// read back when a toast asks for the results.
    /// </summary>
    public enum ScanItemType
    {
        SingleFileScan,
        FolderScan,
        MultiFileQuickScan,
        ScheduledScan,
        ZipScan,
    }

    public enum ItemStatus
    {
        ReadyToScan,
        Scanning,
        Complete,
    }

    /// <summary>
    /// How a scan is started. Immediate stands for every item type that is scanned at once
    /// (files, folders, an archive), as opposed to a scheduled scan; it compares with a
    /// ScanItemType.
    /// </summary>
    public sealed class ScanType
    {
        public static readonly ScanType Immediate = new ScanType(ScanItemType.SingleFileScan, ScanItemType.FolderScan, ScanItemType.MultiFileQuickScan, ScanItemType.ZipScan);

        private readonly ScanItemType[] _itemTypes;

        private ScanType(params ScanItemType[] itemTypes)
        {
            _itemTypes = itemTypes;
        }

        public static bool operator ==(ScanItemType itemType, ScanType scanType)
        {
            return scanType._itemTypes.Contains(itemType);
        }

        public static bool operator !=(ScanItemType itemType, ScanType scanType)
        {
            return !(itemType == scanType);
        }

        public override bool Equals(object obj)
        {
            return ReferenceEquals(this, obj);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }
}
