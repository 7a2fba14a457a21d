/*
 * Shows the profile avatar button with two popups, one for a signed-in user and one for signing
 * in. InitDataContext gives the view model this page and the host callback. Leaving the avatar
 * icon starts a 600 ms timer; when it fires, the popup for the current login state closes unless
 * the mouse is over that popup or the icon. Leaving a popup closes it at once. Loaded and Unloaded
 * attach and detach the high-contrast handling.
 */
using System;
using System.Windows;
using System.Windows.Automation;
using Microsoft.Win32;
using System.Windows.Interop;
using System.Windows.Threading;
using UXNag.UXNagBanner.WPFUI.Controls;
using UXNag.UXNagBanner.WPFUI.ViewModel;
using UXNag.UXNagDialogs;
using UXNag.UXNagDialogs.WPFUI.ViewModel;
using UXNag.Utils;
using UXNag.UXNagDialogs.WPFUI.View;

namespace UXNag.UXNagBanner.WPFUI.View
{
    /// <summary>
    /// Interaction logic for UserProfileAvatarPageView.xaml
    /// </summary>
    public partial class UserProfileAvatarPageView : BasePage
    {
        /// <summary>
        /// At most one pending timer exists; each mouse-leave replaces it.
        /// </summary>
        private DispatcherTimer _timer;
        private IntPtr _parent;
        public UserProfileAvatarPageView(IntPtr parent)
        {
            _parent = parent;
            InitializeComponent();
        }

        public void InitDataContext(IWpfCallback callback)
        {
            UserProfileAvatarPageViewModel _userProfileAvatarPageViewModel = new UserProfileAvatarPageViewModel(this, callback);
            DataContext = _userProfileAvatarPageViewModel;
        }

        /// <summary>
        /// Exposes the native parent handle; only this class can change it.
        /// </summary>
        public IntPtr GetParent
        {
            get { return _parent; }
            private set { _parent = value; }
        }
        private void UserProfileAvatarPage_Loaded(object sender, RoutedEventArgs e)
        {
            SystemEvents.UserPreferenceChanging += UserPreferenceChanging;
            if (System.Windows.SystemParameters.HighContrast)
            {
                SetHighContrastTheme(System.Windows.SystemParameters.HighContrast);
            }
        }

        private void UserProfileAvatarPage_Unloaded(object sender, RoutedEventArgs e)
        {
            SystemEvents.UserPreferenceChanging -= UserPreferenceChanging;
        }

        /// <summary>
        /// Restarting the timer debounces the leave. If the mouse leaves at 0 ms and again at 400
        /// ms, the first timer is stopped and the check runs at 1000 ms.
        /// </summary>
        private void ProfileAvatarIconButton_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (_timer != null)
            {
                _timer.Stop();
                _timer = null;
            }
            _timer = new DispatcherTimer();
            _timer.Interval = TimeSpan.FromMilliseconds(600);
            _timer.Tick += new EventHandler((obj, arg) =>
            {
                _timer.Stop();
                _timer = null;
                // The login state is read when the timer fires, not when the mouse left.
                UserProfileAvatarPageViewModel userProfileAvatarPageViewModel = DataContext as UserProfileAvatarPageViewModel;
                HideProfileAvatarCard(userProfileAvatarPageViewModel.IsUserLoggedIn);
            });
            _timer.Start();
        }

        public void ShowProfileAvatarCard(bool isLogged)
        {
            if (isLogged)
            {
                LoggedPopup.IsOpen = true;
            }
            else
            {
                LoginPopup.IsOpen = true;
            }
        }

        /// <summary>
        /// The card closes only when the mouse is over neither the card nor the icon, so moving
        /// from the icon into the card keeps it open.
        /// </summary>
        public void HideProfileAvatarCard(bool isLogged)
        {
            if (isLogged)
            {
                if (LoggedPopup.IsOpen && !LoggedPopup.IsMouseOver && !ProfileAvatarIconButton.IsMouseOver)
                {
                    LoggedPopup.IsOpen = false;
                }
            }
            else
            {
                if (LoginPopup.IsOpen && !LoginPopup.IsMouseOver && !ProfileAvatarIconButton.IsMouseOver)
                {
                    LoginPopup.IsOpen = false;
                }
            }

        }

        /// <summary>
        /// Closes the card unconditionally, regardless of mouse position.
        /// </summary>
        public void ForceHideLoginProfileAvatarCard()
        {
            LoginPopup.IsOpen = false;
        }

        public void ForceHideLoggedProfileAvatarCard()
        {
            LoggedPopup.IsOpen = false;
        }

        private void LoginPopup_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            LoginPopup.IsOpen = false;
        }

        private void LoggedPopup_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            LoggedPopup.IsOpen = false;
        }
    }
}
