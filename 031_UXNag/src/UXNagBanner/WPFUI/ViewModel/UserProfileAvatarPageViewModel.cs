/*
 * View model behind the profile avatar page. It pulls the suite name and the signed-in user name
 * from the callback at construction and exposes them as change-notifying properties. Its commands
 * hide the open profile card on the view and then open a web page, start a callback action or show
 * the sign-out confirmation dialog. Each command is created on first access and cached, and every
 * CanExecute returns true, so bound buttons are always enabled.
 */
using Microsoft.Win32;
using System;
using System.Diagnostics;
using UXNag.UXNagBanner.WPFUI.View;
using UXNag.Utils;

namespace UXNag.UXNagBanner.WPFUI.ViewModel
{
    public class UserProfileAvatarPageViewModel : ViewModelBase
    {
        private UserProfileAvatarPageView _userProfileAvatarPageView;
        private IWpfCallback _callback;

        private ModelCommand _manageAccount;
        private ModelCommand _switchAccounts;
        private ModelCommand _logOut;
        private ModelCommand _signinOrSignup;
        private ModelCommand _helpAndResources;
        private ModelCommand _showProfileCard;

        public UserProfileAvatarPageViewModel(UserProfileAvatarPageView view, IWpfCallback callback)
        {
            // _callback is assigned before the two Refresh calls because both read from it; a null
            // callback makes them throw.
            IsUserLoggedIn = false;
            _userProfileAvatarPageView = view;
            _callback = callback;
            RefreshQuavotorSuite();
            RefreshLoggedUserName();
        }

        /// <summary>
        /// Plain auto-property without Notify, so bindings are not told when it changes.
        /// ShowProfileCardCommand reads it at execution time to pick which card to show.
        /// </summary>
        public bool IsUserLoggedIn { get; set; }

        private string _loggedUserName = string.Empty;
        public string LoggedUserName
        {
            get
            {
                return _loggedUserName;
            }
            set
            {
                if (_loggedUserName != value)
                {
                    _loggedUserName = value;
                    Notify("LoggedUserName");
                }
            }
        }

        private string _loggedUserEmail = string.Empty;
        public string LoggedUserEmail
        {
            get
            {
                return _loggedUserEmail;
            }
            set
            {
                if (_loggedUserEmail != value)
                {
                    _loggedUserEmail = value;
                    Notify("LoggedUserEmail");
                }
            }
        }

        private string _quavotorSuite = string.Empty;
        public string QuavotorSuite
        {
            get
            {
                return _quavotorSuite;
            }
            set
            {
                if (_quavotorSuite != value)
                {
                    _quavotorSuite = value;
                    Notify("QuavotorSuite");
                }
            }
        }

        public ModelCommand ManageAccountCommand
        {
            get
            {
                return _manageAccount ?? (_manageAccount = new ModelCommand(
                    param => this.ExecuteManageAccountCommand(param),
                    (p) => { return true; }));
            }
        }

        public ModelCommand SwitchAccountsCommand
        {
            get
            {
                return _switchAccounts ?? (_switchAccounts = new ModelCommand(
                    param => this.ExecuteSwitchAccountsCommand(param),
                    (p) => { return true; }));
            }
        }

        public ModelCommand LogOutCommand
        {
            get
            {
                return _logOut ?? (_logOut = new ModelCommand(
                    param => this.ExecuteLogOutCommand(param),
                    (p) => { return true; }));
            }
        }

        public ModelCommand SigninOrSignupCommand
        {
            get
            {
                return _signinOrSignup ?? (_signinOrSignup = new ModelCommand(
                    param => ExecuteSigninOrSignupCommand(param), (p) => true));
            }
        }

        public ModelCommand HelpAndResourcesCommand
        {
            get
            {
                return _helpAndResources ?? (_helpAndResources = new ModelCommand(
                    param => ExecuteHelpAndResourcesCommand(param), (p) => true));
            }
        }

        public ModelCommand ShowProfileCardCommand
        {
            get
            {
                return _showProfileCard ?? (_showProfileCard = new ModelCommand(
                    param => ExecuteShowProfileCardCommand(param),
                    (p) => { return true; }));
            }
        }

        private void ExecuteManageAccountCommand(object parameter)
        {
            // The signed-in card is hidden before the page opens. Registry.GetValue returns the
            // empty default when the value is missing and null when the key is missing, and both
            // take the default branch. A non-string value would fail the cast.
            _userProfileAvatarPageView.ForceHideLoggedProfileAvatarCard();
            var registryValue = (string)Registry.GetValue(@"HKEY_CURRENT_USER\Software\QuadaLia\QuavoTor", "RocServer", "");
            // Only the exact strings test and dev select the matching test or development account
            // site. Any other value opens ServiceEndpoints.AccountWeb.
            switch (registryValue)
            {
                case "test":
                    Process.Start("https://account.roc.test.vendor.example");
                    break;
                case "dev":
                    Process.Start("https://account.roc.dev.vendor.example");
                    break;
                default:
                    Process.Start(ServiceEndpoints.AccountWeb);
                    break;
            }
        }

        private void ExecuteSwitchAccountsCommand(object parameter)
        {
            _callback.RocSwitchAccounts();
        }

        private void ExecuteLogOutCommand(object parameter)
        {
            // The confirmation dialog is owned by and centred over the view's parent window. It
            // receives the same callback through InitDatacontext before it is shown, and
            // ShowDialog blocks this command until the dialog closes.
            var window = new LogoutConfirmView(_userProfileAvatarPageView.GetParent);
            SetWindowStartupCenterExtension.SetWindowStartupCenter(window, _userProfileAvatarPageView.GetParent, false);
            window.InitDatacontext(_callback);
            window.ShowDialog();
        }

        private void ExecuteSigninOrSignupCommand(object parameter)
        {
            // Sign-in and help close the login card, while manage-account closes the signed-in
            // card. IntPtr.Zero is passed as RocSignIn's pointer argument.
            _userProfileAvatarPageView.ForceHideLoginProfileAvatarCard();
            _callback.RocSignIn(IntPtr.Zero);
        }

        private void ExecuteHelpAndResourcesCommand(object parameter)
        {
            _userProfileAvatarPageView.ForceHideLoginProfileAvatarCard();
            Process.Start(ServiceEndpoints.VendorWeb + "/support");
        }

        private void ExecuteShowProfileCardCommand(object parameter)
        {
            // The view chooses between the signed-in card and the login card from the current
            // IsUserLoggedIn value.
            _userProfileAvatarPageView.ShowProfileAvatarCard(IsUserLoggedIn);
        }

        public void RefreshQuavotorSuite()
        {
            string suite = string.Empty;
            // The callback fills the out parameter. The result goes through the QuavotorSuite
            // setter, so Notify fires only if the text differs from the current value.
            _callback.GetQuavoTorSuite(out suite);
            QuavotorSuite = suite;
        }

        public void RefreshLoggedUserName()
        {
            string userName = string.Empty;
            // Same pattern as the suite refresh: the setter raises LoggedUserName only when the
            // fetched name differs.
            _callback.RocGetUserName(out userName);
            LoggedUserName = userName;
        }
    }
}
