namespace CloudStorageService
{
    /// <summary>
    /// Kind filter of the folder search. Off adds no filter; Archived, LHA, Compressed and
    /// DiskImage become extension filters; every other member is passed by its name as a Windows
    /// Search System.Kind value, so those names are the Windows Search kind names.
    /// </summary>
    public enum SearchFileKind
    {
        SearchFileKindOff = 0,
        Archived,
        LHA,
        Compressed,
        DiskImage,
        Calendar,
        Communication,
        Contact,
        Document,
        Email,
        Folder,
        Link,
        Music,
        Picture,
        Program,
        Video,
    }

    /// <summary>
    /// Date filter of the folder search; every member but Off is passed by its name as a Windows
    /// Search System.DateModified value.
    /// </summary>
    public enum SearchFileDateModified
    {
        SearchFileDateModifiedOff = 0,
        Today,
        Yesterday,
        ThisWeek,
        LastWeek,
        ThisMonth,
        LastMonth,
        ThisYear,
        LastYear,
    }

    /// <summary>
    /// Size filter of the folder search (the ranges of Windows Search's size groups).
    /// </summary>
    public enum SearchFileSize
    {
        SearchFileSizeOff = 0,
        Empty,
        Tiny,
        Small,
        Medium,
        Large,
        Huge,
        Gigantic,
    }
}
