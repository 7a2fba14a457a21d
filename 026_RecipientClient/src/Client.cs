using System;
using System.Collections.Generic;
using System.Drawing;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Win32;
using RecipientService;
using SecureStringOperations;

namespace RecipientClient
{
    /// <summary>
    /// A contact source as the host sees it: created by its ClientFactory with the host's registry
    /// keys, it signs in to profiles (kept under regKey\Profiles\name), lists their recipients,
    /// tells their account and signs them out.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public abstract class Client
    {
        private const string ProfilesKeyName = "Profiles";
        protected IntPtr _owner;

        protected Client(int id, string name, string shortDescription, string longDescription, Icon icon, RegistryKey regKey, RegistryKey globalKey)
        {
            Id = id;
            Name = name;
            ShortDescription = shortDescription;
            LongDescription = longDescription;
            Icon = icon;
            RegKey = regKey;
            GlobalKey = globalKey;
        }

        public int Id { get; private set; }
        public string Name { get; private set; }
        public string ShortDescription { get; private set; }
        public string LongDescription { get; private set; }
        public Icon Icon { get; private set; }
        public RegistryKey RegKey { get; private set; }
        public RegistryKey GlobalKey { get; private set; }

        /// <summary>
        /// The profiles signed in so far.
        /// </summary>
        public List<string> Profiles { get; private set; }

        /// <summary>
        /// Init must run before Login, Logout or Profiles are used. The list starts from the
        /// profile keys already in the registry.
        /// </summary>
        public void Init()
        {
            Profiles = new List<string>();
            using (var profiles = RegKey.OpenSubKey(ProfilesKeyName))
            {
                if (profiles != null)
                    Profiles.AddRange(profiles.GetSubKeyNames());
            }
        }

        protected abstract IRecipientService CreateService(IAuthHandler handler);

        /// <summary>
        /// Signs in (with the stored tokens of profile, when given); on success profile names the
        /// signed-in account, whose tokens are stored.
        /// </summary>
        public bool Login(IntPtr owner, ref string profile)
        {
            // The owner window is kept for the later calls that take no owner parameter.
            _owner = owner;
            // An empty or missing profile gives a null key, and therefore a handler with no stored
            // tokens: a fresh sign-in.
            var handler = new AuthHandler(this, owner, OpenProfile(profile));
            if (!Login(owner, CreateService(handler)))
                return false;
            // The handler may name the signed-in account. If it reports none, the name passed in
            // is kept.
            profile = string.IsNullOrEmpty(handler.Profile) ? profile : handler.Profile;
            // Tokens are written only after a successful sign-in.
            SaveProfile(profile, handler);
            return true;
        }

        public virtual bool Login(IntPtr owner, IRecipientService service)
        {
            try
            {
                service.Login().WaitWithMsgPump();
                return true;
            }
            catch (AggregateException exception)
            {
                // A user cancellation ends quietly, while any other failure is shown. Both return
                // false.
                if (!(exception.InnerException is OperationCanceledException))
                    DisplayErrorMessage(owner, string.Format(Resources.LOGIN_FAILED, exception.InnerException.Message));
                return false;
            }
        }

        /// <summary>
        /// Sign-in with details the administrator set beforehand; sources without such details
        /// sign in as usual.
        /// </summary>
        public virtual bool EnterpriseLogin(IntPtr owner, string enterprisePreDefineInfo, ref string profile)
        {
            return Login(owner, ref profile);
        }

        public List<IRecipientEntry> GetRecipientList(string profile, CancellationToken cancellationToken = default(CancellationToken))
        {
            // This blocks on .Result, so a failure reaches the caller as an AggregateException.
            return CreateService(new AuthHandler(this, _owner, OpenProfile(profile))).GetRecipientList(cancellationToken).Result;
        }

        public AccountInfo GetAccountInfo(string profile)
        {
            var service = CreateService(new AuthHandler(this, _owner, OpenProfile(profile)));
            // Unlike Login, nothing from this sign-in is written back to the profile key.
            service.Login().WaitWithMsgPump();
            return service.GetAccountInfo().Result;
        }

        /// <summary>
        /// Signs the profile out at the source (revoking its token where offered) and forgets it.
        /// </summary>
        public void Logout(string profile)
        {
            var handler = new AuthHandler(this, _owner, OpenProfile(profile));
            // The source sign-out runs first. If it throws, the local profile and its tokens are
            // kept.
            CreateService(handler).Logout().Wait();
            using (var profiles = RegKey.CreateSubKey(ProfilesKeyName))
                profiles.DeleteSubKeyTree(profile, false);
            Profiles.Remove(profile);
        }

        protected virtual DialogLoginForm CreateDialogLoginForm(Func<string[], CancellationToken, Task<string>> loginAction, string hintAuthData = null)
        {
            return null;
        }

        protected virtual DialogLoginForm CreateDialogLoginFormSecure(Func<MelveRix[], CancellationToken, Task<MelveRix>> loginAction, MelveRix hintAuthData = null)
        {
            return null;
        }

        internal DialogLoginForm GetDialogLoginForm(Func<string[], CancellationToken, Task<string>> loginAction, string hintAuthData)
        {
            return CreateDialogLoginForm(loginAction, hintAuthData);
        }

        internal DialogLoginForm GetDialogLoginFormSecure(Func<MelveRix[], CancellationToken, Task<MelveRix>> loginAction, MelveRix hintAuthData)
        {
            return CreateDialogLoginFormSecure(loginAction, hintAuthData);
        }

        private RegistryKey OpenProfile(string profile)
        {
            // No profile name means there are no stored tokens to load.
            if (string.IsNullOrEmpty(profile))
                return null;
            return RegKey.OpenSubKey(ProfilesKeyName + "\\" + profile);
        }

        private void SaveProfile(string profile, AuthHandler handler)
        {
            // CreateSubKey opens an existing profile key or creates it, so signing in again
            // overwrites the old tokens.
            using (var key = RegKey.CreateSubKey(ProfilesKeyName + "\\" + profile))
                handler.Save(key);
            // This keeps Profiles free of duplicates when an existing profile signs in again.
            if (!Profiles.Contains(profile))
                Profiles.Add(profile);
        }

        protected static void DisplayErrorMessage(IntPtr owner, string message)
        {
            // Without an owner handle, the message box is shown unowned.
            if (owner == IntPtr.Zero)
                MessageBox.Show(message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
            else
                MessageBox.Show(new OwnerWindow(owner), message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Google sign-in pages need Internet Explorer 9 or later when IE is the default browser.
        /// </summary>
        protected static bool GoogleServicesWithWebJudgeIeVersionIfSupportIe9(IntPtr owner, Client client, string description)
        {
            using (var choice = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\Shell\Associations\UrlAssociations\http\UserChoice"))
            {
                string progId = choice?.GetValue("Progid") as string;
                // Only a default browser whose ProgId starts with "IE." needs the version check;
                // any other returns true.
                if (progId == null || !progId.StartsWith("IE.", StringComparison.OrdinalIgnoreCase))
                    return true;
            }
            using (var ie = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Internet Explorer"))
            {
                Version version;
                // svcVersion is read first, and Version only when svcVersion is absent.
                string text = (ie?.GetValue("svcVersion") ?? ie?.GetValue("Version")) as string;
                // Example: "11.0.9600.19000" has Major 11 and passes. A missing or unparsable
                // value fails and shows the message.
                if (text != null && Version.TryParse(text, out version) && version.Major >= 9)
                    return true;
            }
            DisplayErrorMessage(owner, string.Format(Resources.IE9_REQUIRED, description));
            return false;
        }

        /// <summary>
        /// TLS 1.2 exists from .NET Framework 4.5 on; it is switched on for the sign-in.
        /// </summary>
        protected static bool JudgeNetVersionIfSupportTls12(IntPtr owner, Client client)
        {
            // The check asks the running framework whether SecurityProtocolType defines this value
            // before casting to it, so a runtime without it is refused with a message.
            if (!Enum.IsDefined(typeof(SecurityProtocolType), 3072))
            {
                DisplayErrorMessage(owner, string.Format(Resources.TLS12_UNSUPPORTED, client.ShortDescription));
                return false;
            }
            // |= adds the protocol while keeping those already enabled. The setting applies to the
            // whole AppDomain, not only this sign-in.
            ServicePointManager.SecurityProtocol |= (SecurityProtocolType)3072;
            return true;
        }

        private sealed class OwnerWindow : IWin32Window
        {
            public OwnerWindow(IntPtr handle) { Handle = handle; }
            public IntPtr Handle { get; private set; }
        }
    }

    /// <summary>
    /// Sources that also serve a second service for Extract.
    /// </summary>
    public interface IExtractClient
    {
        IRecipientService CreateExtractService(IAuthHandler handler);
    }
}
