/*
 * View model for the grace-period banner. It keeps a mode, a day count and an e-mail address taken
 * at construction, and derives the banner text, the button caption, the two visibility flags and
 * the background brush from them. Brushes exist only after InitThemeColorList has read them from a
 * view; before that the background is null. UpdatePeriodAndDays and UpdateUserEmail replace the
 * state and then call Notify for every property built from it, so bound controls read the new
 * values.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using UXNag.UXNagDialogs.WPFUI.ViewModel;

namespace UXNag.UXNagBanner.WPFUI.ViewModel
{
    /// <summary>
    /// State of the grace-period banner: which text, button and colour a grace mode and day count
    /// give. BlueLogin is the state after a successful sign-in, where the button dismisses.
    /// </summary>
    public class GracePeriodPageViewModel : ViewModelBase
    {
        private IWpfCallback _callback;
        private GracePeriodMode _gracePeriod;
        private int _graceDaysRemaining;
        private string _userEmail;
        /// <summary>
        /// Holds Brush values; typed object so that the state above is usable where no WPF
        /// assembly loads.
        /// </summary>
        private Dictionary<GracePeriodMode, object> _bgColorList;

        public GracePeriodPageViewModel(IWpfCallback callback, GracePeriodMode gracePeriod, int daysRemaining, string email)
        {
            _callback = callback;
            _gracePeriod = gracePeriod;
            _graceDaysRemaining = daysRemaining;
            _userEmail = email;
        }

        public GracePeriodMode GracePeriod => _gracePeriod;

        public int GraceDaysRemaining => _graceDaysRemaining;

        public string UserEmail => _userEmail;

        /// <summary>
        /// Only BlueLogin counts as success; every other mode, including ones added later, shows
        /// the sign-in button.
        /// </summary>
        public bool IsLoginSuccess => _gracePeriod == GracePeriodMode.BlueLogin;

        /// <summary>
        /// Always the opposite of IsLoginSuccess, so the learn-more link and the success state
        /// never show together.
        /// </summary>
        public bool IsShowLearnMore => !IsLoginSuccess;

        public string GracePeriodText
        {
            get
            {
                switch (_gracePeriod)
                {
                    case GracePeriodMode.BlueLogin:
                        return Properties.Resources.LOGSIGN_SUCESS;
                    case GracePeriodMode.RedGracePeriod:
                        return Properties.Resources.GRACE_EXPRIED_TITLE;
                    default:
                        // The default branch serves BlueGracePeriod, OrangeGracePeriod and any
                        // other mode. The day count is the only format argument, so 5 days puts 5
                        // into the resource text.
                        return string.Format(Properties.Resources.GRACE_REMAIN_TITLE, _graceDaysRemaining);
                }
            }
        }

        /// <summary>
        /// Returns only the e-mail address, or an empty string when it is null; the day count never
        /// appears here.
        /// </summary>
        public string RemainDaysOrEmailText => _userEmail ?? string.Empty;

        public string LogSignOrDismissText => IsLoginSuccess ? Properties.Resources.DISMISS_BUTTON_TITLE : Properties.Resources.LOG_SIGN_BUTTON_TITLE;

        private bool _isShowTopSplitLine;
        public bool IsShowTopSplitLine
        {
            get { return _isShowTopSplitLine; }
            set
            {
                // Notify is called only on a real change, so setting the same value twice raises
                // nothing.
                if (value != _isShowTopSplitLine)
                {
                    _isShowTopSplitLine = value;
                    Notify("IsShowTopSplitLine");
                }
            }
        }

        /// <summary>
        /// Null until InitThemeColorList has read the theme brushes from the view.
        /// </summary>
        public Brush PeriodBackgroudColor
        {
            get
            {
                object brush = null;
                // With no list yet the null-conditional skips the lookup and brush stays null; a
                // mode that is not a key also leaves it null.
                _bgColorList?.TryGetValue(_gracePeriod, out brush);
                return brush as Brush;
            }
        }

        public void InitThemeColorList(FrameworkElement view)
        {
            // Each call builds a new dictionary, so repeated calls with another view replace every
            // brush and Add never meets a duplicate key. TryFindResource gives null for a missing
            // key, and that null is stored.
            _bgColorList = new Dictionary<GracePeriodMode, object>();
            _bgColorList.Add(GracePeriodMode.BlueGracePeriod, view.TryFindResource("Brush.Background.GraceBlue") as Brush);
            _bgColorList.Add(GracePeriodMode.OrangeGracePeriod, view.TryFindResource("Brush.Background.GraceOrange") as Brush);
            _bgColorList.Add(GracePeriodMode.RedGracePeriod, view.TryFindResource("Brush.Background.GraceRed") as Brush);
            // BlueLogin shares the blue brush of BlueGracePeriod.
            _bgColorList.Add(GracePeriodMode.BlueLogin, view.TryFindResource("Brush.Background.GraceBlue") as Brush);
            // The getter now returns a different value, so bindings that read null before must be
            // told.
            Notify("PeriodBackgroudColor");
        }

        public void UpdatePeriodAndDays(GracePeriodMode mode, int daysRemaining)
        {
            _gracePeriod = mode;
            _graceDaysRemaining = daysRemaining;
            // Every property that reads the mode or the day count is notified. A new derived
            // property needs its own Notify here, or its binding stays stale.
            Notify("GracePeriod");
            Notify("GraceDaysRemaining");
            Notify("IsLoginSuccess");
            Notify("IsShowLearnMore");
            Notify("GracePeriodText");
            Notify("LogSignOrDismissText");
            Notify("PeriodBackgroudColor");
        }

        public void UpdateUserEmail(string userEmail)
        {
            _userEmail = userEmail;
            // RemainDaysOrEmailText depends on the address as well, so both names are notified.
            Notify("UserEmail");
            Notify("RemainDaysOrEmailText");
        }
    }
}
