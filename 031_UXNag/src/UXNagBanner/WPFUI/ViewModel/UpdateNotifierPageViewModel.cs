/*
 * View model for an update-notifier page that holds the callback it is given and one
 * change-notifying flag, IsShowTopSplitLine.
 */
using System.Windows;
using System.Windows.Ink;
namespace UXNag.UXNagBanner.WPFUI.ViewModel
{
    class UpdateNotifierPageViewModel:ViewModelBase
    {
        private IWpfCallback _callback;

        public UpdateNotifierPageViewModel(IWpfCallback callback)
        {
            _callback = callback;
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
                // Equal values are skipped, so bindings see PropertyChanged only when the flag
                // flips.
                if (value != _isShowTopSplitLine)
               {

                    _isShowTopSplitLine = value;
                    Notify("IsShowTopSplitLine");
               }
          }
        }

    }
}
