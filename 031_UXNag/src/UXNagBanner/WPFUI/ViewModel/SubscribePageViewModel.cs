/*
 * View model exposing one change-notifying flag, IsShowTopSplitLine, for a subscribe page.
 */
using System;
using System.Windows;
using System.Windows.Ink;
using System.Windows.Interop;
using System.Windows.Threading;
using UXNag.UXNagBanner.WPFUI.Controls;

namespace UXNag.UXNagBanner.WPFUI.ViewModel
{
    public class SubscribePageViewModel : ViewModelBase
    {
        /// <summary>
        /// All three constructor arguments are ignored and nothing is stored.
        /// </summary>
        public SubscribePageViewModel(IntPtr owner, Dispatcher dispatcher, IKeyboardInputSite keyboardInputSite)
        {
        }

        private bool _isShowTopSplitLine;
        public bool IsShowTopSplitLine
        {
            get
            {
                return _isShowTopSplitLine;
            }
            set
            {
                // Notify fires only on a real change, so assigning the same value again raises no
                // PropertyChanged.
                if (value != _isShowTopSplitLine)
                {

                    _isShowTopSplitLine = value;
                    Notify("IsShowTopSplitLine");
                }
            }
        }
        
    }

}
