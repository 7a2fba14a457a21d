using System;
using System.Drawing;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace CloudStoragePicker
{
    /// <summary>
    /// The picker's standard messages (warning, error, information, confirmation, failure of an
    /// operation) shown through FlatMessageBox with the matching system icon.
    /// </summary>
    public static class FlatMessageWindows
    {
        public static void DisplayWarningMessage(IntPtr owner, string message)
        {
            FlatMessageBox.ShowDialog(owner, message, ToImageSource(SystemIcons.Warning), null, null, false);
        }

        public static void DisplayErrorMessage(IntPtr owner, string message)
        {
            FlatMessageBox.ShowDialog(owner, message, ToImageSource(SystemIcons.Error), null, null, false);
        }

        public static void DisplayInformationMessage(IntPtr owner, string message)
        {
            FlatMessageBox.ShowDialog(owner, message, ToImageSource(SystemIcons.Information), null, null, false);
        }

        /// <summary>
        /// Asks the question with OK and Cancel; true when the user chose OK.
        /// </summary>
        public static bool DisplayConfirmationMessage(IntPtr owner, string message)
        {
            return FlatMessageBox.ShowDialog(owner, message, ToImageSource(SystemIcons.Question));
        }

        /// <summary>
        /// Shows why an operation failed: the message of the exception (of its first inner one for
        /// an AggregateException). With showDetails the exception's full text follows; with
        /// async the message is queued on the dispatcher instead of blocking the caller.
        /// </summary>
        public static void DipsplayExceptionMessage(IntPtr owner, Exception exception, bool showDetails = false, bool async = false)
        {
            var aggregate = exception as AggregateException;
            if (aggregate != null && aggregate.InnerExceptions.Count > 0)
                exception = aggregate.Flatten().InnerExceptions[0];
            string message = showDetails ? exception.Message + Environment.NewLine + exception : exception.Message;
            if (async && Application.Current != null)
                Application.Current.Dispatcher.BeginInvoke(new Action(() => DisplayErrorMessage(owner, message)));
            else
                DisplayErrorMessage(owner, message);
        }

        private static ImageSource ToImageSource(Icon icon)
        {
            return Imaging.CreateBitmapSourceFromHIcon(icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
        }
    }
}
