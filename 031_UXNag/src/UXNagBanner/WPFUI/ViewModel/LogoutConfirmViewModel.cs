/*
 * View model for the sign-out confirmation dialog. Its two commands end the dialog by setting the
 * view's DialogResult, and only the log-out path calls the callback's RocSignOut.
 */
using UXNag.UXNagBanner.WPFUI.View;
using UXNag.Utils;

namespace UXNag.UXNagBanner.WPFUI.ViewModel
{
    public class LogoutConfirmViewModel
    {
        private LogoutConfirmView _logoutConfirmView;
        private IWpfCallback _callback;

        private ModelCommand _continueToUse;
        private ModelCommand _logOut;

        public LogoutConfirmViewModel(LogoutConfirmView view, IWpfCallback callback)
        {
            _logoutConfirmView = view;
            _callback = callback;
        }

        public ModelCommand ContinueToUseCommand
        {
            get
            {
                return _continueToUse ?? (_continueToUse = new ModelCommand(
                    param => this.ExecuteContinueToUseCommand(param),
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

        private void ExecuteContinueToUseCommand(object parameter)
        {
            // Setting DialogResult on a window opened with ShowDialog closes it, here with a false
            // result.
            _logoutConfirmView.DialogResult = false;
        }

        private void ExecuteLogOutCommand(object parameter)
        {
            // When IsSubscription64 returns false nothing happens and the dialog stays open.
            // Otherwise the dialog is closed with true before RocSignOut is called.
            if (NativeMethods.IsSubscription64())
            {
                _logoutConfirmView.DialogResult = true;
                _callback.RocSignOut();
            }
        }
    }
}
