using System;

namespace CloudStorageService
{
    /// <summary>
    /// What an entry allows. The providers name the same right in their own words; each spelling
    /// is a member with the same value.
    /// </summary>
    [Flags]
    public enum EntryCapability : long
    {
        None = 0,
        NA = None,

        Copy = 1L << 0,
        CopyTo = Copy,
        COPY = Copy,
        Copiable = Copy,

        Move = 1L << 1,
        MoveTo = Move,
        MOVE = Move,
        Moveable = Move,

        Rename = 1L << 2,
        RENAME = Rename,
        Renamable = Rename,

        Delete = 1L << 3,
        DELETE = Delete,
        DirectDelete = Delete,

        MoveToRecycleBin = 1L << 4,
        RECYCLE_BIN = MoveToRecycleBin,
        DeleteToRecycleBin = MoveToRecycleBin,

        SharedLink = 1L << 5,
        SHARED_LINK = SharedLink,
        GetSharedLink = SharedLink,
        Share = SharedLink,
        Sharing = SharedLink,

        AnonymousSharedLink = 1L << 6,

        Thumbnail = 1L << 7,
        ImageDateTaken = 1L << 8,
        LOCAL_CACHE = 1L << 9,

        MkFolder = 1L << 10,
        Create = MkFolder,

        MkFile = 1L << 11,
        CreateFile = MkFile,

        ReadFile = 1L << 12,
        OpenRead = ReadFile,
        OpenFile = ReadFile,

        OpenWrite = 1L << 13,
        OpenAppend = 1L << 14,

        Download = 1L << 15,
        DownloadFile = Download,
        CanDownload = Download,

        Upload = 1L << 16,
        UploadFile = Upload,

        Paste = 1L << 17,

        Restore = 1L << 18,
        TrashDelete = 1L << 19,
        TrashCapability = 1L << 20,

        Shared2Me = 1L << 21,
        SHARED_WITH_ME = 1L << 22,
        IsSharedWithMe = SHARED_WITH_ME,
        DirectlySharedWithMeFile = 1L << 23,
        SharedWithMeAvailable = 1L << 24,
        IsSharedWithMeWith = 1L << 25,

        ListFile = 1L << 26,
        ListFolder = 1L << 27,
        Load = 1L << 28,
        Child = 1L << 29,

        Add = 1L << 30,
        Edit = 1L << 31,
        DownloadMoveCopyRestore = 1L << 32,
        UploadMoveCopyRestore = 1L << 33,
        Relationship = 1L << 34,
        Root = 1L << 35,
        File = 1L << 36,
        Folder = 1L << 37,
        AllowContentSearch = 1L << 38,
        CanCopyMoveRename = 1L << 39,
        CanFolderMemberMove = 1L << 40,
        CanMemberMove = 1L << 41,
        DeleteFromParent = 1L << 42,
        DenySpaceUsage = 1L << 43,
        PreventRefresh = 1L << 44,
        MoveFile = 1L << 45,
        MoveFolder = 1L << 46,

        All = (1L << 47) - 1,
    }

    /// <summary>
    /// Folders a service can hand out by key. The names for a service's own top folder share a value.
    /// </summary>
    [Flags]
    public enum KnownFolderKey
    {
        None = 0,
        Nil = None,

        Root = 1 << 0,
        Default = Root,
        REGULAR = Root,
        Toplevel = Root,
        UserRoot = Root,
        Mine = Root,
        Home = 1 << 17,
        InternalRootFolder = Root,

        Shared2MeFolder = 1 << 1,
        Shared2Me = Shared2MeFolder,
        SHARED = Shared2MeFolder,

        Trash = 1 << 2,
        TRASH = Trash,

        DeviceRoot = 1 << 3,
        Sync = 1 << 4,
        CameraRoll = 1 << 5,
        Photos = 1 << 6,
        Documents = 1 << 7,
        MyDocuments = Documents,
        Desktop = 1 << 8,
        Music = 1 << 9,
        Other = 1 << 10,
        Custom = 1 << 11,
        CloudFolder = 1 << 12,
        Computer = 1 << 13,
        ComputerDevicesDrives = 1 << 14,
        UserFiles = 1 << 15,
        Unknown = 1 << 16,
    }

    /// <summary>
    /// What a service as a whole supports.
    /// </summary>
    [Flags]
    public enum CloudCapability : long
    {
        None = 0,
        CopyFile = 1L << 0,
        CopyFolder = 1L << 1,
        CreateNewFolder = 1L << 2,
        SUPPORT_ADD_FOLDER = CreateNewFolder,
        DeleteFolder = 1L << 3,
        DirectUpload = 1L << 4,
        DirectoryMove = 1L << 5,
        MoveFolder = DirectoryMove,
        DirectoryRename = 1L << 6,
        EDPDownload = 1L << 7,
        EntryName = 1L << 8,
        FileDownload = 1L << 9,
        FreeSpace = 1L << 10,
        GetAccount = 1L << 11,
        GetFolder = 1L << 12,
        MoveFile = 1L << 13,
        SUPPORT_ALBUM = 1L << 14,
        SUPPORT_MULTI_DIRECTORY = 1L << 15,
        SUPPORT_YUNOS_DOC = 1L << 16,
        Scope_Normal_File = 1L << 17,
        Scope_Normal_Folder = 1L << 18,
        Seek = 1L << 19,
        Share = 1L << 20,
        SharingEnabled = Share,
        Shared2MeFile = 1L << 21,
        Shared2MeFolder = 1L << 22,
        UpdateFile = 1L << 23,
        UpdateFolder = 1L << 24,
    }

    /// <summary>
    /// How a folder can be searched.
    /// </summary>
    [Flags]
    public enum SearchCapability
    {
        None = 0,
        Search = 1 << 0,
        Name = Search,
        FileName = Search,
        NameContains = Search,
        KeyWord = Search,
        SearchCurrentFolder = Search,
        SearchContent = 1 << 1,
        CONTENT = SearchContent,
        SearchAllSubfolders = 1 << 2,
        Recursive = SearchAllSubfolders,
        SearchAll = 1 << 3,
        GlobalSearch = SearchAll,
        DefaultWhenNoParent = 1 << 4,
        LocalItemWillSearchContent = 1 << 5,
        SearchByDateModified = 1 << 6,
        SearchByFileKind = 1 << 7,
        SearchBySize = 1 << 8,
        THUMBNAIL = 1 << 9,
    }

    /// <summary>
    /// The ways a host can show a sign-in page. The cloud services' names share values with the
    /// names the IM and contact services use.
    /// </summary>
    [Flags]
    public enum WebAuthenticationMode
    {
        None = 0,
        EmbedURL = 1 << 0,
        EmbeddedBrowser = EmbedURL,
        EmbedTitle = 1 << 1,
        External = 1 << 2,
        ExternalBrowser = External,
        LocalCallback = 1 << 3,
        AuthenticationBrokerRedirect = LocalCallback,
        Silent = 1 << 4,
    }
}
