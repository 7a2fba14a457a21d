/*
 * Selects the one language-specific home-page arrow icon to show. The constructor reads the
 * current thread's UI culture and sets exactly one of ten flags to true, leaving the rest false.
 * The view binds each icon's visibility to its flag, and every setter raises PropertyChanged only
 * when the value changes.
 */
using System.Threading;

namespace UXNag.UXNagDialogs.WPFUI.ViewModel
{
    /// <summary>
    /// 首页引导语视图模型
    /// </summary>
    class HomePageGuideViewModel : ViewModelBase
    {
        /// <summary>
        /// One flag per localized arrow icon; at most one is true after construction, and the
        /// others keep the default false.
        /// </summary>
        private bool _isShowEnHomeArrowIcon;
        private bool _isShowBrHomeArrowIcon;
        private bool _isShowDeHomeArrowIcon;
        private bool _isShowEsHomeArrowIcon;
        private bool _isShowFrHomeArrowIcon;
        private bool _isShowItHomeArrowIcon;
        private bool _isShowJpHomeArrowIcon;
        private bool _isShowMxHomeArrowIcon;
        private bool _isShowNlHomeArrowIcon;
        private bool _isShowZhHomeArrowIcon;

        public HomePageGuideViewModel()
        {
            // Runs before any view can subscribe, so the notification raised here reaches no
            // handler; bindings read the flag when they attach.
            SetHomeArrowIconLocalization();
        }

        /// <summary>
        /// The ten properties share one pattern: compare, store, then notify with the property's
        /// own name. Setting the same value again raises nothing.
        /// </summary>
        public bool IsShowEnHomeArrowIcon
        {
            get { return _isShowEnHomeArrowIcon; }
            set
            {
                if (value != _isShowEnHomeArrowIcon)
                {
                    _isShowEnHomeArrowIcon = value;
                    Notify("IsShowEnHomeArrowIcon");
                }
            }
        }

        public bool IsShowBrHomeArrowIcon
        {
            get { return _isShowBrHomeArrowIcon; }
            set
            {
                if (value != _isShowBrHomeArrowIcon)
                {
                    _isShowBrHomeArrowIcon = value;
                    Notify("IsShowBrHomeArrowIcon");
                }
            }
        }

        public bool IsShowDeHomeArrowIcon
        {
            get { return _isShowDeHomeArrowIcon; }
            set
            {
                if (value != _isShowDeHomeArrowIcon)
                {
                    _isShowDeHomeArrowIcon = value;
                    Notify("IsShowDeHomeArrowIcon");
                }
            }
        }

        public bool IsShowEsHomeArrowIcon
        {
            get { return _isShowEsHomeArrowIcon; }
            set
            {
                if (value != _isShowEsHomeArrowIcon)
                {
                    _isShowEsHomeArrowIcon = value;
                    Notify("IsShowEsHomeArrowIcon");
                }
            }
        }

        public bool IsShowFrHomeArrowIcon
        {
            get { return _isShowFrHomeArrowIcon; }
            set
            {
                if (value != _isShowFrHomeArrowIcon)
                {
                    _isShowFrHomeArrowIcon = value;
                    Notify("IsShowFrHomeArrowIcon");
                }
            }
        }

        public bool IsShowItHomeArrowIcon
        {
            get { return _isShowItHomeArrowIcon; }
            set
            {
                if (value != _isShowItHomeArrowIcon)
                {
                    _isShowItHomeArrowIcon = value;
                    Notify("IsShowItHomeArrowIcon");
                }
            }
        }

        public bool IsShowJpHomeArrowIcon
        {
            get { return _isShowJpHomeArrowIcon; }
            set
            {
                if (value != _isShowJpHomeArrowIcon)
                {
                    _isShowJpHomeArrowIcon = value;
                    Notify("IsShowJpHomeArrowIcon");
                }
            }
        }

        public bool IsShowMxHomeArrowIcon
        {
            get { return _isShowMxHomeArrowIcon; }
            set
            {
                if (value != _isShowMxHomeArrowIcon)
                {
                    _isShowMxHomeArrowIcon = value;
                    Notify("IsShowMxHomeArrowIcon");
                }
            }
        }

        public bool IsShowNlHomeArrowIcon
        {
            get { return _isShowNlHomeArrowIcon; }
            set
            {
                if (value != _isShowNlHomeArrowIcon)
                {
                    _isShowNlHomeArrowIcon = value;
                    Notify("IsShowNlHomeArrowIcon");
                }
            }
        }

        public bool IsShowZhHomeArrowIcon
        {
            get { return _isShowZhHomeArrowIcon; }
            set
            {
                if (value != _isShowZhHomeArrowIcon)
                {
                    _isShowZhHomeArrowIcon = value;
                    Notify("IsShowZhHomeArrowIcon");
                }
            }
        }


        #region Private Methods
        /// <summary>
        /// 设置首页引导语图标英/法/德/义/日/荷/西/中/巴/墨
        /// </summary>
        private void SetHomeArrowIconLocalization()
        {
            // The match is on the exact LCID, not on the language. Any culture whose LCID is
            // missing from the list, including other regional variants of a listed language, falls
            // to the default branch. For example, LCID 0x0407 sets only IsShowDeHomeArrowIcon.
            switch (Thread.CurrentThread.CurrentUICulture.LCID)
            {
                case 0x0416:     // Brazilian Portuguese
                    IsShowBrHomeArrowIcon = true;
                    break;
                case 0x0407:     // German
                    IsShowDeHomeArrowIcon = true;
                    break;
                case 0x0c0a:     // Spanish (Spain)
                    IsShowEsHomeArrowIcon = true;
                    break;
                case 0x040C:     // French
                    IsShowFrHomeArrowIcon = true;
                    break;
                case 0x0410:     // Italian
                    IsShowItHomeArrowIcon = true;
                    break;
                case 0x0411:     // Japanese
                    IsShowJpHomeArrowIcon = true;
                    break;
                case 0x080A:     // Spanish (Mexico)
                    IsShowMxHomeArrowIcon = true;
                    break;
                case 0x0413:     // Dutch
                    IsShowNlHomeArrowIcon = true;
                    break;
                case 0x0804:     // Chinese (People's Republic of China)
                    IsShowZhHomeArrowIcon = true;
                    break;
                // US English and every unlisted LCID share this branch, so the English icon is
                // always the fallback.
                case 0x0409:     // EN-US
                default:
                    IsShowEnHomeArrowIcon = true;
                    break;
            }
        }

        #endregion
    }
}
