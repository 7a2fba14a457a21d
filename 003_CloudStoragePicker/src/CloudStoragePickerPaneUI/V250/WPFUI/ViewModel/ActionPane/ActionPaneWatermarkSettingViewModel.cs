/*
 * Keeps the watermark's font, chosen in the Windows Forms font dialog owned by the pane's window
 * handle, and publishes it through the Font property. Save only goes back to the previous page,
 * and the chosen font stays on this view model.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using CloudStoragePickerPaneUI.V250.WPFUI.Commands.ActionPane;

namespace CloudStoragePickerPaneUI.V250.WPFUI.ViewModel.ActionPane
{
    /// <summary>
    /// The action pane's watermark settings page: the font of the watermark's text, chosen in the
    /// font dialog; Save and Back return to the root page.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    internal class ActionPaneWatermarkSettingViewModel : ActionPaneViewModelBase
    {
        private ActionPaneWatermarkSettingViewCommandModel _viewModelCommands;
        /// <summary>
        /// Starts as the system default font and changes only when the dialog returns OK.
        /// </summary>
        private Font _font = SystemFonts.DefaultFont;

        public ActionPaneWatermarkSettingViewModel(IntPtr owner, Action<bool> adjustPaneCursor, bool isAnimation)
            : base(owner, null, adjustPaneCursor, isAnimation, null)
        {
        }

        public ActionPaneWatermarkSettingViewCommandModel ViewModelCommands
        {
            // Created on first read and reused after that.
            get { return _viewModelCommands ?? (_viewModelCommands = new ActionPaneWatermarkSettingViewCommandModel(this)); }
        }

        public Font Font
        {
            get { return _font; }
            private set
            {
                _font = value;
                Notify("Font");
            }
        }

        public void ClickSaveButtonAction()
        {
            ClickBackButtonAction();
        }

        public void ClickFontButtonAction()
        {
            using (var dialog = new FontDialog { Font = _font })
            {
                // A canceled dialog leaves the font as it was. The using block disposes the dialog
                // either way.
                if (dialog.ShowDialog(new CloudStoragePicker.Win32Window(_owner)) == DialogResult.OK)
                    Font = dialog.Font;
            }
        }
    }
}
