using System;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace PIIScanner.WPFUI.ViewModel
{
    /// <summary>
    /// Base of the page view models: the owner window handle for messages, the dispatcher of the
    /// view, and Execute/ExecuteAsync that run a command and hand any exception to
    /// HandleException. The pane is left as it is: the licence gate keeps it disabled until it
    /// has passed (PIIScannerViewModel.SetLoadQuavotorSharedService).
    /// </summary>
    internal abstract class ViewModelBase : ObservableObject
    {
        private readonly Action<bool> _adjustPaneCursor;

        protected ViewModelBase(IntPtr owner, Action<bool> adjustPaneCursor)
        {
            Owner = owner;
            _adjustPaneCursor = adjustPaneCursor;
        }

        public IntPtr Owner { get; private set; }

        public Dispatcher Dispatcher { get; set; }

        public bool Execute(Func<bool> command)
        {
            try
            {
                return command();
            }
            catch (Exception ex)
            {
                if (!HandleException(ex))
                {
                    throw;
                }
                return false;
            }
        }

        public async Task<bool> ExecuteAsync(Func<Task<bool>> command)
        {
            try
            {
                return await command();
            }
            catch (Exception ex)
            {
                if (!HandleException(ex))
                {
                    throw;
                }
                return false;
            }
        }

        /// <summary>
        /// Returns true when the exception was dealt with; false lets it propagate.
        /// </summary>
        protected virtual bool HandleException(Exception ex)
        {
            return false;
        }

        protected void AdjustPaneCursor(bool enable)
        {
            _adjustPaneCursor?.Invoke(enable);
        }
    }
}
