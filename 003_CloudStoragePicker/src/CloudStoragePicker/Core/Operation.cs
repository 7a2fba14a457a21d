namespace CloudStoragePicker
{
    /// <summary>
    /// What changed the pane's root list, as the panes' data managers are told it: a full rebuild
    /// (Refresh), or one account's roots patched after a sign-in, a sign-out or a new nickname, or
    /// the shared-files root shown. The pane versions spell each kind in their own way; the
    /// spellings of one kind share its value.
    /// </summary>
    public enum Operation
    {
        None = 0,
        Null = None,
        Unknown = None,

        /// <summary>
        /// The pane builds its roots for the first time.
        /// </summary>
        Init = 1,
        UISetting = Init,
        Undefine = Init,

        Refresh = 2,
        CreateFolder = Refresh,

        /// <summary>
        /// An account signed in (or was added): its root comes first among its provider's roots.
        /// </summary>
        Login = 3,
        SignIn = Login,
        Authenticate = Login,
        AddCloudStorage = Login,
        SaveAs = Login,

        Logout = 4,
        LogOut = Logout,
        SignOut = Logout,
        Deauthenticate = Logout,

        /// <summary>
        /// An account's nickname changed.
        /// </summary>
        Rename = 5,
        EditNickName = Rename,
        EditNickname = Rename,
        SetName = Rename,

        /// <summary>
        /// The shared-files root is shown or hidden; no account is named.
        /// </summary>
        ShowSharedFiles = 6,
        SharedFolders = ShowSharedFiles,
        ShowSharedFolder = ShowSharedFiles,
        LogoutAll = ShowSharedFiles,
    }
}
