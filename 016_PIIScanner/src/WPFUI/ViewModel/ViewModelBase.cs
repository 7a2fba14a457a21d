using System;
using System.Threading.Tasks;
using System.Windows.Threading;

namespace PIIScanner.WPFUI.ViewModel
{
    /// <summary>
    /// Base of the page view models: the owner window handle for messages, the dispatcher of the
    /// view, and Execute/ExecuteAsync that run a command with the pane disabled and hand any
    /// exception to HandleException.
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
            AdjustPaneCursor(false);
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
            finally
            {
                AdjustPaneCursor(true);
            }
        }

        public async Task<bool> ExecuteAsync(Func<Task<bool>> command)
        {
            AdjustPaneCursor(false);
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
            finally
            {
                AdjustPaneCursor(true);
            }
        }

        /// <summary>
        /// Returns true when the exception was dealt with; false lets it propagate.
        /// </summary>
        protected virtual bool HandleException(Exception ex)
        {
            return false;
        }

        private void AdjustPaneCursor(bool enable)
        {
            _adjustPaneCursor?.Invoke(enable);
        }
    }
}
