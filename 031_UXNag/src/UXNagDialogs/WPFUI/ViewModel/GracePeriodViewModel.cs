/*
 * Holds the state of a grace-period view: the mode, the remaining days and the user's email. Each
 * brush property looks up the current mode in one of three dictionaries. These dictionaries are
 * empty until InitThemeColorList fills them from the view's resources. Setters raise change
 * notifications only when the value actually changes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;

namespace UXNag.UXNagDialogs.WPFUI.ViewModel
{
    public class GracePeriodViewModel : ViewModelBase
    {
        private IWpfCallback _callback;
        private GracePeriodMode _gracePeriod;
        private int _graceDaysRemaining;
        private string _userEmail;
        /// <summary>
        /// Each dictionary is keyed by the blue, orange and red modes. Before InitThemeColorList
        /// runs, or for any other mode, the brush getters throw KeyNotFoundException.
        /// </summary>
        private Dictionary<GracePeriodMode, SolidColorBrush> _themeColorList;
        private Dictionary<GracePeriodMode, SolidColorBrush> _bgColorList; // 背景颜色
        private Dictionary<GracePeriodMode, SolidColorBrush> _hoverColorList;

        public GracePeriodViewModel(IWpfCallback callback, GracePeriodMode gracePeriod, int daysRemaining, string email)
        {
            _callback = callback;
            _userEmail = email;
            _gracePeriod = gracePeriod;
            _graceDaysRemaining = daysRemaining;
            _themeColorList = new Dictionary<GracePeriodMode, SolidColorBrush>();
            _bgColorList = new Dictionary<GracePeriodMode, SolidColorBrush>();
            _hoverColorList = new Dictionary<GracePeriodMode, SolidColorBrush>();
        }

        /// <summary>
        /// A null or empty email hides the address.
        /// </summary>
        public bool IsShowEmailAddress => !String.IsNullOrEmpty(_userEmail);

        public string UsersEmail => _userEmail;

        public GracePeriodMode GracePeriod
        {
            get { return _gracePeriod; }
            set
            {
                if (_gracePeriod != value)
                {
                    _gracePeriod = value;
                    // These derived properties depend on the mode, so their bindings are refreshed
                    // here.
                    Notify("IsShowGraceRemainDays");
                    Notify("PeriodThemeColor");
                    Notify("PeriodBackgroudColor");
                }
            }
        }

        public int GraceDaysRemaining
        {
            get { return _graceDaysRemaining; }
            set
            {
                if (_graceDaysRemaining != value)
                {
                    _graceDaysRemaining = value;
                    // RemainDays is derived from the day count, so its binding is refreshed here.
                    Notify("RemainDays");
                }
            }
        }

        /// <summary>
        /// True when the mode's underlying value is 0 or the mode is orange; any other mode hides
        /// the count.
        /// </summary>
        public bool IsShowGraceRemainDays => (int)_gracePeriod == 0 || _gracePeriod == GracePeriodMode.OrangeGracePeriod;


        /// <summary>
        /// Returns an empty string when the count is hidden. For example, red mode with 5 days
        /// gives "" and orange mode with 5 days gives "5".
        /// </summary>
        public string RemainDays
        {
            get
            {
                if (IsShowGraceRemainDays)
                {
                    return _graceDaysRemaining.ToString();
                }
                else
                {
                    return string.Empty;
                }
            }
        }

        public Brush PeriodBackgroudColor => _bgColorList[GracePeriod];

        public Brush PeriodThemeColor => _themeColorList[GracePeriod];


        public Brush HoverColor => _hoverColorList[GracePeriod];

        /// <summary>
        /// Clears the dictionaries before adding, so repeated calls do not throw on duplicate keys.
        /// TryFindResource returns null for a missing key, and that null is stored as the brush.
        /// The final notifications refresh bindings that read the brushes earlier.
        /// </summary>
        public void InitThemeColorList(System.Windows.FrameworkElement view)
        {
            _themeColorList.Clear();
            _bgColorList.Clear();
            _hoverColorList.Clear();

            _themeColorList.Add(GracePeriodMode.BlueGracePeriod, view.TryFindResource("Brush.Background.GraceBlue") as SolidColorBrush);
            _themeColorList.Add(GracePeriodMode.OrangeGracePeriod, view.TryFindResource("Brush.Background.GraceOrange") as SolidColorBrush);
            _themeColorList.Add(GracePeriodMode.RedGracePeriod, view.TryFindResource("Brush.Background.GraceRed") as SolidColorBrush);


            _bgColorList.Add(GracePeriodMode.BlueGracePeriod, view.TryFindResource("Brush.Background.GraceLightBlue") as SolidColorBrush);
            _bgColorList.Add(GracePeriodMode.OrangeGracePeriod, view.TryFindResource("Brush.Background.GraceLightOrange") as SolidColorBrush);
            _bgColorList.Add(GracePeriodMode.RedGracePeriod, view.TryFindResource("Brush.Background.GraceLightRed") as SolidColorBrush);

            _hoverColorList.Add(GracePeriodMode.BlueGracePeriod, view.TryFindResource("Brush.Background.GraceBlue.Hover") as SolidColorBrush);
            _hoverColorList.Add(GracePeriodMode.OrangeGracePeriod, view.TryFindResource("Brush.Background.GraceOrange.Hover") as SolidColorBrush);
            _hoverColorList.Add(GracePeriodMode.RedGracePeriod, view.TryFindResource("Brush.Background.GraceRed.Hover") as SolidColorBrush);

            Notify("PeriodThemeColor");
            Notify("PeriodBackgroudColor");
            Notify("HoverColor");
        }

        public bool SignIn()
        {
            // Passes a zero handle as the owner, then reports whether the user is signed in after
            // the callback returns.
            _callback.RocSignIn(IntPtr.Zero);
            return _callback.RocIsSignedIn();
        }
    }
}
