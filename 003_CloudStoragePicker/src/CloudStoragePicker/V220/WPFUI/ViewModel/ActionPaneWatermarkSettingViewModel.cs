/*
 * Keeps the font for the watermark's text on the action pane's settings page. The font starts as
 * the system's default font. The font button opens the Windows Forms font dialog on the current
 * font and takes the picked font only when the dialog ends with OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using CloudStoragePicker.V220.WPFUI.Commands;
using CloudStoragePicker.V220.WPFUI.Controls;

namespace CloudStoragePicker.V220.WPFUI.ViewModel
{
    /// <summary>
    /// The action pane's watermark settings page: the font of the watermark's text, picked in the
    /// font dialog.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    internal class ActionPaneWatermarkSettingViewModel : CloudStoragePickerPaneUI.ActionPaneSettingViewModelCore<ActionPaneWatermarkSettingViewCommandModel>
    {
        /// <summary>
        /// Starts at the system default, so the first time the dialog opens it has a font to show.
        /// </summary>
        private Font _font = SystemFonts.DefaultFont;

        /// <summary>
        /// No host callback is passed (null); the base builds the page's command model from the
        /// factory given here.
        /// </summary>
        public ActionPaneWatermarkSettingViewModel(IntPtr owner, Action<bool> adjustPaneCursor, bool isAnimation, Action<bool, EventHandler, bool> slideAnimation, ToggleSlider toggleButton)
            : base(owner, null, adjustPaneCursor, isAnimation, slideAnimation, toggleButton, viewModel => new ActionPaneWatermarkSettingViewCommandModel(viewModel))
        {
        }

        public Font Font
        {
            get { return _font; }
            // Private, so only the dialog's result sets it; each set notifies bindings, even when
            // the font is the same.
            private set
            {
                _font = value;
                Notify("Font");
            }
        }

        public void ClickFontButtonAction()
        {
            // The dialog opens on the font in use, and the using block disposes it once it closes.
            using (var dialog = new FontDialog { Font = _font })
            {
                // The pane's owner handle is wrapped so the dialog is owned by the host's window.
                // Cancel leaves the font as it was.
                if (dialog.ShowDialog(new Win32Window(_owner)) == DialogResult.OK)
                    Font = dialog.Font;
            }
        }
    }
}
