using System;
using PIIScanner.WPFUI.Controls;

namespace PIIScanner.WPFUI.Utils
{
    /// <summary>
    /// The program's message boxes, shown as FlatMessageBox dialogs.
    /// </summary>
    internal static class FlatMessageWindows
    {
        public static void DisplayWarningMessage(IntPtr owner, string message)
        {
            FlatMessageBox.ShowDialog(owner, message, null, null, true, null);
        }

        /// <summary>
        /// OK/Cancel question; true only for OK.
        /// </summary>
        public static bool DisplayConfirmationMessage(IntPtr owner, string message, string title)
        {
            return FlatMessageBox.ShowDialog(owner, message, null, null, false, title) == true;
        }

        /// <summary>
        /// Two-answer question: true for the positive button, false for the negative one, null
        /// when the box is closed without an answer.
        /// </summary>
        public static bool? DisplayConfirmationMessage(IntPtr owner, string message, string positiveText, string negativeText, string title)
        {
            return FlatMessageBox.ShowDialog(owner, message, positiveText, negativeText, false, title);
        }
    }
}
