using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Win32;
using IMClient.Login;
using IMClient.Properties;
using IMService;

namespace IMClient
{
    /// <summary>
    /// One IM share provider as the host's notification manager drives it: sign in an account
    /// (IMLogin), list the contacts of every signed-in account (GetIMContactsList), share to
    /// chosen contacts of one account (IMShare) and sign out. Accounts are kept per profile (the
    /// account's address) under the provider's registry key: the refresh token under DPAPI, the
    /// nickname, the account id and the contacts last chosen.
    /// </summary>
    [Obfuscation(Exclude = true)]
    public abstract class Client
    {
        protected IntPtr _owner;
        private AuthHandler _authHandler;
        private GlobalOptionsData _options;

        protected Client()
        {
        }

        public int Id { get; private set; }

        public string Name { get; private set; }

        public RegistryKey GlobalKey { get; private set; }

        /// <summary>
        /// The provider's options store: accounts, tokens and chosen contacts.
        /// </summary>
        public GlobalOptionsData Options
        {
            get { return _options; }
        }

        /// <summary>
        /// Called once by the factory with what the host hands in.
        /// </summary>
        public void Init(int id, string name, RegistryKey regKey, RegistryKey globalKey)
        {
            Id = id;
            Name = name;
            GlobalKey = globalKey;
            _options = new CommonGlobalOptionsData(regKey);
        }

        public abstract void DisplayErrorMessage(Exception ex);

        protected abstract IIMService CreateService(IAuthHandler handler);

        /// <summary>
        /// True when at least one account is signed in.
        /// </summary>
        public bool IsAuthorized()
        {
            return _options.GetAllAuthorizedProfiles().Any(profile => _options.GetRefreshToken(profile) != null);
        }

        /// <summary>
        /// Fills profileList with the signed-in accounts and returns their number.
        /// </summary>
        public int GetUserProfiles(List<string> profileList)
        {
            var profiles = _options.GetAllAuthorizedProfiles();
            profileList.AddRange(profiles);
            return profiles.Length;
        }

        /// <summary>
        /// Signs in a new account through the service's own sign-in.
        /// </summary>
        public bool Login(IntPtr owner)
        {
            _authHandler = new AuthHandler(owner);
            return Login(owner, CreateService(_authHandler));
        }

        /// <summary>
        /// Runs the service's sign-in, then keeps the account under its address (its name where
        /// it has none) as the default profile. An error is shown and gives false.
        /// </summary>
        public virtual bool Login(IntPtr owner, IIMService service)
        {
            _owner = owner;
            try
            {
                service.Login().WaitWithMsgPump();
                var info = service.GetAccountInfo().GetResultWithMsgPump();
                string profile = string.IsNullOrEmpty(info.email) ? info.userName : info.email;
                _authHandler.Profile = profile;
                _authHandler.Nickname = info.userName ?? string.Empty;
                _authHandler.AuthId = info.id ?? string.Empty;
                Save(profile, _authHandler);
                _options.RegSaveProfile(profile);
                return true;
            }
            catch (Exception ex)
            {
                DisplayErrorMessage(ex);
                return false;
            }
        }

        /// <summary>
        /// Signs the account out (the service revokes its token where it can) and forgets it.
        /// </summary>
        public bool Logout(string profile)
        {
            try
            {
                CreateService(Load(profile)).Logout().WaitWithMsgPump();
                return true;
            }
            catch (Exception ex)
            {
                DisplayErrorMessage(ex);
                return false;
            }
            finally
            {
                _options.SetRefreshToken(profile, null);
                if (_options.RegGetProfile() == profile)
                {
                    _options.RegSaveProfile(string.Empty);
                }
            }
        }

        /// <summary>
        /// Adds four strings per contact of every signed-in account: profile, nickname, contact
        /// name, contact id.
        /// </summary>
        public bool GetContactsList(List<string> contactList)
        {
            try
            {
                foreach (var profile in _options.GetAllAuthorizedProfiles())
                {
                    var handler = Load(profile);
                    var service = CreateService(handler);
                    service.Connect().WaitWithMsgPump();
                    try
                    {
                        foreach (var friend in service.FriendList ?? new List<IFriend>())
                        {
                            contactList.Add(profile);
                            contactList.Add(handler.Nickname);
                            contactList.Add(friend.Name);
                            contactList.Add(friend.Id);
                        }
                    }
                    finally
                    {
                        Save(profile, handler);
                        service.DisConnect().WaitWithMsgPump();
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                DisplayErrorMessage(ex);
                return false;
            }
        }

        /// <summary>
        /// Sends "message | file name | link" to each chosen contact of the account, and keeps
        /// the choice. No chosen contact is an error (IMNoSelectedContacts).
        /// </summary>
        public bool Share(string profile, List<string> contactIds, string message, string fileName, string link)
        {
            try
            {
                if (contactIds == null || contactIds.Count == 0)
                {
                    throw new IMNoSelectedContacts();
                }
                var handler = Load(profile);
                var service = CreateService(handler);
                service.Connect().WaitWithMsgPump();
                try
                {
                    var text = service.MakeMessageText(message, fileName, link);
                    foreach (var friend in (service.FriendList ?? new List<IFriend>()).Where(f => contactIds.Contains(f.Id)))
                    {
                        service.SendMessage(friend, text).WaitWithMsgPump();
                    }
                    _options.SetSelectedContacts(profile, contactIds.ToArray());
                }
                finally
                {
                    Save(profile, handler);
                    service.DisConnect().WaitWithMsgPump();
                }
                return true;
            }
            catch (Exception ex)
            {
                DisplayErrorMessage(ex);
                return false;
            }
        }

        AuthHandler Load(string profile)
        {
            return new AuthHandler(_owner)
            {
                Profile = profile,
                RefreshToken = _options.GetRefreshToken(profile),
                Nickname = _options.GetNickname(profile),
                AuthId = _options.GetAuthId(profile),
            };
        }

        /// <summary>
        /// Writes back what the service may have renewed; a token the service dropped is not
        /// written (signing out is Logout's).
        /// </summary>
        void Save(string profile, AuthHandler handler)
        {
            if (handler.RefreshToken != null)
            {
                _options.SetRefreshToken(profile, handler.RefreshToken);
                _options.SetNickname(profile, handler.Nickname ?? string.Empty);
                _options.SetAuthId(profile, handler.AuthId ?? string.Empty);
            }
        }

        /// <summary>
        /// The message shown for an error of the sign-in, contacts or share steps.
        /// </summary>
        public static string ConvertException(Exception ex)
        {
            if (ex is IMNoSelectedContacts)
                return Resources.IM_NO_SELECTED_CONTACTS;
            if (ex is CloudOffice365AccountNoSupportLoginException)
                return Resources.OFFICE365_ACCOUNT_NOT_SUPPORTED;
            if (ex is CloudOffice365LackPermissionsException)
                return Resources.OFFICE365_LACK_PERMISSIONS;
            if (ex is XMPPUpgradeNetVersionAndDownLoadPatch || ex is XMPPUpgradeNetVersion || ex is XMPPDownLoadPatch)
                return Resources.UPGRADE_NET_VERSION;
            if (ex is UnauthorizedAccessException)
                return Resources.ERROR_UNAUTHORIZED;
            if (ex is OperationCanceledException)
                return Resources.ERROR_CANCELED;
            if (ex is WebException || ex is System.IO.IOException || ex is XMPPConnectionException)
                return Resources.ERROR_NETWORK;
            return string.Format(Resources.ERROR_UNKNOWN, ex.Message);
        }

        public static string Ie9DownloadPath
        {
            get { return "https://support.microsoft.com/help/17621/internet-explorer-downloads"; }
        }

        /// <summary>
        /// True when the user's default web browser is Internet Explorer.
        /// </summary>
        public static bool CheckIEDefaultWebBrowser()
        {
            using (var key = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\Shell\Associations\UrlAssociations\http\UserChoice"))
            {
                var progId = key?.GetValue("ProgId") as string;
                return progId != null && progId.StartsWith("IE.", StringComparison.OrdinalIgnoreCase);
            }
        }

        /// <summary>
        /// Shows message with each key of links that has a target made a link to it.
        /// </summary>
        public static void ShowPromptWithLinkDialogForm(IntPtr owner, string message, Dictionary<string, string> links)
        {
            using (var form = new PromptWithLinkDialogForm(message, links))
            {
                form.ShowDialog(owner == IntPtr.Zero ? null : new OwnerWindow(owner));
            }
        }

        /// <summary>
        /// TLS 1.2 needs framework 4.5 or later: below it the user is told to upgrade and false is
        /// returned; otherwise TLS 1.2 is turned on for the process.
        /// </summary>
        public static bool JudgeNetVersionIfSupportTls12(IntPtr owner, Client client)
        {
            if (Utils.GetNetVersion() < 4.5)
            {
                ShowPromptWithLinkDialogForm(owner, Resources.UPGRADE_NET_VERSION,
                    new Dictionary<string, string> { { ".NET Framework", "https://dotnet.microsoft.com/download/dotnet-framework" } });
                return false;
            }
            HttpUriParserPatch.Patch();
            return true;
        }
    }

    /// <summary>
    /// A native window handle as a WinForms owner.
    /// </summary>
    class OwnerWindow : IWin32Window
    {
        public OwnerWindow(IntPtr handle) { Handle = handle; }
        public IntPtr Handle { get; private set; }
    }

    static class ErrorMessageBox
    {
        public static DialogResult Show(IntPtr owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return owner == IntPtr.Zero
                ? MessageBox.Show(text, caption, buttons, icon)
                : MessageBox.Show(new OwnerWindow(owner), text, caption, buttons, icon);
        }
    }
}
