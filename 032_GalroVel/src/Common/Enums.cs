/*
 * Flag sets and plain enumerations shared by the background tools. Most plain enums number their
 * members implicitly from 0, so their order sets their values.
 */
using System;

namespace GalroVel
{
    /// <summary>
    /// Command flags of the command line handed to the main program (see Utils.CreateWzBGTCommand).
    /// </summary>
    [Flags]
    public enum WzBGTCommand
    {
        Default = 0,
        /// <summary>
        /// Each flag uses its own bit, so flags combine with OR. For example, Delete | Wipe = 0x5.
        /// </summary>
        Delete = 0x1,
        Recycle = 0x2,
        Wipe = 0x4,
        Move = 0x8,
        Organize = 0x10,
        ScheduleDelete = 0x20,
        ScheduleWipe = 0x40,
        Resotre = 0x80,
        /// <summary>
        /// Restore is an alias with the same bit as Resotre, so either name sets 0x80 and setting
        /// both still gives that one bit.
        /// </summary>
        Restore = Resotre,
        Add = 0x100,
        AddAndEncrypt = 0x200,
        CType_LC = 0x400,
        CType_BM = 0x800,
        NotCombine = 0x1000,
        Shortcut = 0x2000,
        MoveOutOfSandbox = 0x4000,
        ShowAction = 0x8000,
        Disable = 0x10000,
        Track = 0x20000,
        Track_Zero = 0x40000,
        NoServer = 0x80000,
        Window = 0x100000,
        WindowHandle = 0x200000,
        FullController = 0x400000,
        Ignore_Bgtss = 0x800000,
    }

    /// <summary>
    /// Values are implicit, running from UnDefined = 0 to Organizer = 13. Inserting a member would
    /// shift every later value.
    /// </summary>
    public enum BGToolType
    {
        UnDefined = 0,
        Temporary,
        Downloads,
        Documents,
        Pictures,
        RecycleBin,
        PinnedFolders,
        ZenlaRoFolder,
        UnprotectedCloud,
        Custom,
        CustomCloud,
        Deduper,
        CannedDeduper,
        Organizer,
    }

    public enum BGTClass
    {
        Canned = 0,
        Custom = 1,
    }

    public enum BGTUICategory
    {
        UnDefined = 0,
        Cleaner,
        Deduplicator,
        Organizer,
    }

    public enum BGTListRule
    {
        ListAll = 0,
        /// <summary>
        /// preseved has the implicit value 1.
        /// </summary>
        preseved,
    }

    public enum BGTFolderType
    {
        Normal = 0,
        NormalRoot,
        SystemTempRoot,
        EnvTempRoot,
        RecycleBin,
        VirtualTemporary,
        VirtualQuickAccess,
        VirtualDeduplicator,
    }

    public enum BGTFilterType
    {
        FileDate = 0,
        FileName,
    }

    public enum BGTAppendType
    {
        None = 0,
        Year,
        YearMonth,
        YearMonthDay,
    }

    public enum DlgContorlsGroupType
    {
        ControlGroup = 0,
        FillGroup,
    }

    public enum SortProperty
    {
        Name = 0,
        FullPath,
        RelativePath,
        Size,
        LastAccessDate,
        LastModifiyTime,
    }

    public enum FileSizeFilterType
    {
        None = 0,
        All,
        Tiny,
        Small,
        Medium,
        Large,
        Huge,
        Gigantic,
    }

    /// <summary>
    /// The order is the index into the command array stored by RegeditOperation.SetBGTComServer.
    /// </summary>
    public enum NotificationResult
    {
        /// <summary>
        /// Values are fixed because they index a stored array. Unknown follows implicitly as 3.
        /// </summary>
        TakeAction = 0,
        Ignore = 1,
        Disable = 2,
        Unknown,
    }

    public static class GalroVelProps
    {
        /// <summary>
        /// Tool property bits; they live in the low 15 bits of the iid GUID.
        /// </summary>
        [Flags]
        public enum BGToolProps
        {
            /// <summary>
            /// Bits run from 0x1 to 0x1000, which is bit 12, within the 15-bit field. For example,
            /// RequiresPro | SupportsAutomate = 0x1001.
            /// </summary>
            None = 0,
            RequiresPro = 0x1,
            SupportsDateFilter = 0x2,
            SupportsFileNameFilter = 0x4,
            UserModifiableDateFilter = 0x8,
            UserModifiableFileNameFilter = 0x10,
            UserModifiableToolName = 0x20,
            UserModifiableDescription = 0x40,
            UserModifiableSourceFolders = 0x80,
            SupportsExcludedFolders = 0x100,
            SupportsMultipleSourceFolders = 0x200,
            SupportsLookInsideZip = 0x400,
            SupportsAppendToDestFolder = 0x800,
            SupportsAutomate = 0x1000,
        }
    }
}
