/*
 * Hosts a WPF banner inside a native parent window and relays commands between that window and the
 * banner's pages. The host builds it with a parent handle, a callback and period values, then
 * calls one of the Set…Banner methods before the control loads. Once the control sits in an
 * HwndSource, it calls OnSourceInitialized so that WndProc receives WM_COMMAND messages. Loaded
 * fills the avatar frame and the nag frame from the flags set earlier. Later commands refresh the
 * period, switch the avatar between signed-in and signed-out, or open the update page. When
 * keyboard focus runs off either end of the banner, the callback is told so the native pane can
 * continue tabbing.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using UXNag.UXNagDialogs;
using UXNag.UXNagBanner.WPFUI.ViewModel;
using UXNag.UXNagDialogs.WPFUI.ViewModel;
using System.Windows.Interop;
using UXNag.Utils;
using UXNag.UXNagDialogs.WPFUI.View;

namespace UXNag.UXNagBanner.WPFUI.View
{
    /// <summary>
    /// Interaction logic for NagBannerView.xaml
    /// </summary>
    public partial class NagBannerView : UserControl, IKeyboardInputSite
    {
        /// <summary>
        /// WM_COMMAND is the standard Win32 message ID. The command constants below are compared
        /// with the low word of its wParam, and the pane and traversal values are passed unchanged
        /// to OnPaneTabStops.
        /// </summary>
        private const int WM_COMMAND = 0x0111;
        private const int BannerTabCommand = 9952;
        private const int BannerRefreshCommand = 13022;
        private const int BannerSignInCommand = 13024;
        private const int BannerSignOutCommand = 13025;
        private const int BannerShowUpdateCommand = 13026;
        private const int PaneTabStopsMessage = 9951;
        private const int TabTraversalNext = 8;
        private const int TabTraversalPrevious = 9;

        /// <summary>
        /// Host callback that every page shares. It is used for tab hand-off, user info lookups,
        /// grace data and hiding the banner.
        /// </summary>
        private readonly IWpfCallback _callback;
        /// <summary>
        /// Native parent handle, passed on to each page this control creates.
        /// </summary>
        private IntPtr _parent;
        /// <summary>
        /// Chooses between the grace page and the subscribe page, both in Loaded and in
        /// RefreshNagBanner.
        /// </summary>
        private bool _isShowGraceBanner;
        private bool _isRocIsSignedIn;
        /// <summary>
        /// When set and the user is not signed in, Loaded collapses the nag frame so only the
        /// avatar shows.
        /// </summary>
        private bool _isOnlyShowAvatar;
        /// <summary>
        /// WndProc can set this before Loaded runs; Loaded checks it last so the update page wins
        /// over the other pages.
        /// </summary>
        private bool _isShowUpdateBanner;
        private bool _isShowAvatarBanner;
        /// <summary>
        /// Cast to GracePeriodMode or TrialPeriodMode, depending on which page Loaded builds.
        /// </summary>
        private int _periodIndex;
        private int _daysRemaining;
        private string _buyNowUrl;
        private string _userEmail;
        private string _userName;
        private string _quavotorSuite;
        private SubscribePageView _subscribePage;
        private GracePeriodPageView _gracePeriodPage;
        private UpdateNotifierPageView _updateNotifierPage;
        private UserProfileAvatarPageView _userProfileAvatarPage;

        /// <summary>
        /// Only stores its arguments. No page exists until Loaded runs, so refresh commands that
        /// arrive earlier find null pages and do nothing.
        /// </summary>
        public NagBannerView(IntPtr parent, IWpfCallback callback, int periodIndex, int daysRemaining)
        {
            _parent = parent;
            _callback = callback;

            _periodIndex = periodIndex;
            _daysRemaining = daysRemaining;
            InitializeComponent();
        }

        /// <summary>
        /// Call this only after the control is in an HwndSource. FromVisual returns null when the
        /// control is not connected, and the cast fails for any other presentation source. Software
        /// rendering is chosen before the hook is added.
        /// </summary>
        public void OnSourceInitialized()
        {
            var source = (HwndSource)PresentationSource.FromVisual(this);
            if (RegeditOperationForWPF.GetDisableHWAccelerationValue())
            {
                source.CompositionTarget.RenderMode = RenderMode.SoftwareOnly;
            }
            source.AddHook(WndProc);
        }

        /// <summary>
        /// Read when Loaded runs. A call made after loading only changes which page
        /// RefreshNagBanner updates.
        /// </summary>
        public void SetGraceBanner(string userEmail)
        {
            _isShowGraceBanner = true;
            _userEmail = userEmail;
        }

        /// <summary>
        /// _isShowGraceBanner defaults to false, so the subscribe page is built even if neither
        /// Set… method is called.
        /// </summary>
        public void SetTrailBanner(string buyNowUrl)
        {
            _isShowGraceBanner = false;
            _buyNowUrl = buyNowUrl;
        }

        /// <summary>
        /// Shares _userEmail with SetGraceBanner, so whichever of the two runs last sets the email
        /// that Loaded uses.
        /// </summary>
        public void SetUserProfileAvatarBanner(string userEmail, bool isSignedIn, bool isOnlyShowAvatar)
        {
            _isShowAvatarBanner = true;
            _userEmail = userEmail;
            _isRocIsSignedIn = isSignedIn;
            _isOnlyShowAvatar = isOnlyShowAvatar;
        }

        /// <summary>
        /// Never sets handled and always returns zero, so every message still reaches the native
        /// window procedure.
        /// </summary>
        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wparam, IntPtr lparam, ref bool handled)
        {
            switch (msg)
            {
                case WM_COMMAND:
                    int state = wparam.LOWORD();
                    switch (state)
                    {
                        case BannerTabCommand:
                            {
                                // An lparam of 0 focuses the first tab stop and 1 focuses the
                                // last. Any other value is ignored.
                                if (lparam == IntPtr.Zero)
                                {
                                    (PresentationSource.FromVisual(this) as IKeyboardInputSink).TabInto(new TraversalRequest(FocusNavigationDirection.First));
                                }
                                else if (lparam == new IntPtr(1))
                                {
                                    (PresentationSource.FromVisual(this) as IKeyboardInputSink).TabInto(new TraversalRequest(FocusNavigationDirection.Last));
                                }
                            }
                            break;
                        case BannerRefreshCommand:
                            // The two values LOWORD and HIWORD extract from lparam are passed to
                            // RefreshNagBanner as its period index and days remaining.
                            int width = lparam.LOWORD();
                            int height = lparam.HIWORD();
                            RefreshNagBanner(width, height);
                            break;
                        case BannerSignInCommand:
                            {
                                RefreshAvatarViewToSignedInState();
                            }
                            break;
                        case BannerSignOutCommand:
                            {
                                RefreshAvatarViewToSignedOutState();
                            }
                            break;
                        // The flag is set even before Loaded; if not loaded yet, Loaded opens the
                        // update page.
                        case BannerShowUpdateCommand:
                            {
                                _isShowUpdateBanner = true;
                                if (this.IsLoaded)
                                {
                                    NavigateToUpdateBanner();
                                }
                            }
                            break;
                    }
                    break;
            }
            return IntPtr.Zero;
        }

        /// <summary>
        /// WPF calls this when Tab or Shift+Tab moves past the last or first tab stop. Next and
        /// Previous hand focus to the native pane through the callback; other directions send
        /// nothing. Returning true tells WPF the request was handled.
        /// </summary>
        public bool OnNoMoreTabStops(TraversalRequest request)
        {
            if (request.FocusNavigationDirection == FocusNavigationDirection.Next)
            {
                _callback.OnPaneTabStops(PaneTabStopsMessage, TabTraversalNext);
            }
            else if (request.FocusNavigationDirection == FocusNavigationDirection.Previous)
            {
                _callback.OnPaneTabStops(PaneTabStopsMessage, TabTraversalPrevious);
            }
            return true;
        }

        /// <summary>
        /// HwndSource implements IKeyboardInputSink, so the cast holds whenever the control is
        /// hosted as OnSourceInitialized requires.
        /// </summary>
        IKeyboardInputSink IKeyboardInputSite.Sink
        {
            get { return (IKeyboardInputSink)PresentationSource.FromVisual(this); }
        }

        /// <summary>
        /// Empty: nothing was registered, so there is nothing to release.
        /// </summary>
        void IKeyboardInputSite.Unregister()
        {
        }

        private void NagBannerView_Loaded(object sender, RoutedEventArgs e)
        {
            // The avatar page exists only when the host asked for it through
            // SetUserProfileAvatarBanner; without it sign-in and sign-out refreshes do nothing.
            _userProfileAvatarPage = _isShowAvatarBanner ? new UserProfileAvatarPageView(_parent) : null;
            AvatarBannerFrame.Visibility = _isShowAvatarBanner ? Visibility.Visible : Visibility.Collapsed;
            if (_isShowAvatarBanner)
            {
                _userProfileAvatarPage.InitDataContext(_callback);
                AvatarBannerFrame.Navigate(_userProfileAvatarPage);
            }
            // The subscribe page also needs the HwndSource handle and this control as keyboard
            // site, for its view model.
            if (_isShowGraceBanner)
            {
                _gracePeriodPage = new GracePeriodPageView(_parent, _callback, this);
                _gracePeriodPage.InitDataContext((GracePeriodMode)_periodIndex, _daysRemaining, _userEmail);
                NagBannerFrame.Navigate(_gracePeriodPage);
            }
            else
            {
                _subscribePage = new SubscribePageView(_parent, _callback, this);
                _subscribePage.InitDataContext(((HwndSource)PresentationSource.FromVisual(this)).Handle, this, (TrialPeriodMode)_periodIndex, _daysRemaining, _buyNowUrl);
                NagBannerFrame.Navigate(_subscribePage);
            }
            // A signed-in avatar hides the nag frame through RefreshAvatarViewToSignedInState.
            // Only-avatar mode hides it directly, and only when the user is not signed in.
            if (_isShowAvatarBanner && _isRocIsSignedIn)
            {
                RefreshAvatarViewToSignedInState();
            }
            else if (_isOnlyShowAvatar)
            {
                NagBannerFrame.Visibility = Visibility.Collapsed;
            }
            // An update command that arrived before Loaded opens its page now.
            if (_isShowUpdateBanner)
            {
                NavigateToUpdateBanner();
            }
        }

        /// <summary>
        /// On the grace path the user info is refreshed first, so the page receives the current
        /// email. The null-conditional calls skip pages that have not been built yet.
        /// </summary>
        private void RefreshNagBanner(int periodIndex, int daysRemaining)
        {
            if (_isShowGraceBanner)
            {
                UpdateUserInfo();
                _gracePeriodPage?.SetGracePeriodMode((GracePeriodMode)periodIndex, daysRemaining, _userEmail);
            }
            else
            {
                _subscribePage?.SetTrialPeriodMode((TrialPeriodMode)periodIndex, daysRemaining);
            }
        }

        /// <summary>
        /// Builds a fresh grace page each time and leaves _isShowGraceBanner unchanged, so
        /// RefreshNagBanner keeps following the flag set before loading.
        /// </summary>
        public void NavigateToGraceBanner(int periodIndex, int daysRemaining, string emailAddress)
        {
            _gracePeriodPage = new GracePeriodPageView(_parent, _callback, this);
            _gracePeriodPage.InitDataContext((GracePeriodMode)periodIndex, daysRemaining, emailAddress);
            NagBannerFrame.Navigate(_gracePeriodPage);
        }

        /// <summary>
        /// Makes the nag frame visible even if sign-in, only-avatar mode or a dismissal had
        /// collapsed it.
        /// </summary>
        public void NavigateToUpdateBanner()
        {
            _updateNotifierPage = new UpdateNotifierPageView(this, _callback);
            NagBannerFrame.Navigate(_updateNotifierPage);
            NagBannerFrame.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Does nothing without an avatar page. Otherwise it pulls fresh user info, pushes it to
        /// the view model and hides the nag frame.
        /// </summary>
        public void RefreshAvatarViewToSignedInState()
        {
            if (_userProfileAvatarPage != null)
            {
                UpdateUserInfo();
                UserProfileAvatarPageViewModel userProfileAvatarPageVM = _userProfileAvatarPage.DataContext as UserProfileAvatarPageViewModel;
                userProfileAvatarPageVM.LoggedUserEmail = _userEmail;
                userProfileAvatarPageVM.LoggedUserName = _userName;
                userProfileAvatarPageVM.QuavotorSuite = _quavotorSuite;
                userProfileAvatarPageVM.IsUserLoggedIn = true;

                NagBannerFrame.Visibility = Visibility.Collapsed;
            }

        }

        /// <summary>
        /// Clears the avatar view model, shows the nag frame again and navigates it to the current
        /// subscribe page. Afterwards a subscribe page is created and initialized if none exists
        /// yet, but it is not navigated to.
        /// </summary>
        private void RefreshAvatarViewToSignedOutState()
        {
            if (_userProfileAvatarPage != null)
            {
                UserProfileAvatarPageViewModel userProfileAvatarPageVM = _userProfileAvatarPage.DataContext as UserProfileAvatarPageViewModel;
                userProfileAvatarPageVM.IsUserLoggedIn = false;
                userProfileAvatarPageVM.LoggedUserEmail = string.Empty;
                userProfileAvatarPageVM.LoggedUserName = string.Empty;
                userProfileAvatarPageVM.QuavotorSuite = string.Empty;
                NagBannerFrame.Visibility = Visibility.Visible;
                NagBannerFrame.Navigate(_subscribePage);
            }

            if (_subscribePage == null)
            {
                _subscribePage = new SubscribePageView(_parent, _callback, this);
                _subscribePage.InitDataContext(((HwndSource)PresentationSource.FromVisual(this)).Handle, this, (TrialPeriodMode)_periodIndex, _daysRemaining, _buyNowUrl);
            }
        }

        /// <summary>
        /// Each value is overwritten only when the callback returns a non-empty string, so a
        /// previously known email, name or suite survives an empty reply.
        /// </summary>
        public void UpdateUserInfo()
        {
            _callback.RocGetUserEmail(out string userEmail);
            if (!string.IsNullOrEmpty(userEmail))
            {
                _userEmail = userEmail;
            }
            _callback.RocGetUserName(out string userName);
            if (!string.IsNullOrEmpty(userName))
            {
                _userName = userName;
            }
            _callback.GetQuavoTorSuite(out string quavotorSuite);
            if (!string.IsNullOrEmpty(quavotorSuite))
            {
                _quavotorSuite = quavotorSuite;
            }
        }

        /// <summary>
        /// Supplies a custom peer so UI Automation reports its own control type for this banner.
        /// </summary>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return new NagBannerViewAutomationPeer(this);
        }
    }

    public class NagBannerViewAutomationPeer : System.Windows.Automation.Peers.UserControlAutomationPeer
    {
        public NagBannerViewAutomationPeer(NagBannerView owner) :
            base(owner)
        {
        }

        /// <summary>
        /// The same fixed string is returned whatever the UI culture.
        /// </summary>
        protected override string GetLocalizedControlTypeCore()
        {
            return "NagBannerView";
        }
    }
}
