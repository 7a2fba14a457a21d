/*
 * Turns Ctrl plus the mouse wheel on the file pane into view-mode steps instead of scrolling. With
 * a view model set, wheel up steps Icon to Table to TallRows, and wheel down steps back from
 * TallRows to Table to Icon. The current mode is read from the navigator's root context, and at
 * either end of the range the wheel does nothing. Without Ctrl, scrolling works as normal.
 */
using ViewPropertyName = CloudStoragePickerPaneUI.V250.WPFUI.ViewPropertyName;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using CloudStoragePickerPaneUI.V260.WPFUI.ViewModel.FilePane;

namespace CloudStoragePickerPaneUI.V260.WPFUI.Controls
{
    public class FilePaneCloudContextMenuScrollViewer : AdornedScrollViewer
    {
        private IFilePaneCloudContextMenuViewModel _contextMenuViewModel;

        /// <summary>
        /// The property is write-only. Until it is set, Ctrl plus the wheel is swallowed and
        /// nothing happens.
        /// </summary>
        public IFilePaneCloudContextMenuViewModel ContextMenuViewModel
        {
            set
            {
                if (_contextMenuViewModel != value)
                {
                    _contextMenuViewModel = value;
                }
            }
        }

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
            {
                if (_contextMenuViewModel != null)
                {
                    ViewPropertyName viewPropertyName = _contextMenuViewModel.WpfNavigator.RootViewModel.RootContext.ViewPropertyName;
                    // Delta is positive when the wheel turns away from the user. A delta of zero
                    // matches neither branch.
                    if (e.Delta > 0)
                    {
                        if (viewPropertyName == ViewPropertyName.Icon)
                        {
                            _contextMenuViewModel.ViewByTableExcuteAction();
                        }
                        else if (viewPropertyName == ViewPropertyName.Table)
                        {
                            _contextMenuViewModel.ViewByTallRowsExcuteAction();
                        }
                    }
                    else if (e.Delta < 0)
                    {
                        if (viewPropertyName == ViewPropertyName.TallRows)
                        {
                            _contextMenuViewModel.ViewByTableExcuteAction();
                        }
                        else if (viewPropertyName == ViewPropertyName.Table)
                        {
                            _contextMenuViewModel.ViewByIconExcuteAction();
                        }
                    }
                }
                // Returning here without calling the base means a Ctrl wheel never scrolls, even
                // when there is no view model or the mode is already at an end.
                return;
            }
            base.OnMouseWheel(e);
        }
    }
}
