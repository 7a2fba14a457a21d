/*
 * Turns Ctrl plus the mouse wheel into a view-size zoom for the file pane instead of scrolling.
 * The view model is injected through a write-only property. Each Ctrl+wheel notch reads the
 * current view mode from the root context and steps one level: up goes from Icon to Table to
 * Tall_Rows, down goes back the other way, and the two ends do nothing.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CloudStoragePickerPaneUI.WPFUI.ViewModel.FilePane;


namespace CloudStoragePickerPaneUI.WPFUI.Controls
{
    public class FilePaneCloudContextMenuScrollViewer : AdornedScrollViewer
    {
        private IFilePaneCloudContextMenuViewModel _contextMenuViewModel;
        /// <summary>
        /// Setter only; until it is set, Ctrl+wheel is swallowed with no view change.
        /// </summary>
        public IFilePaneCloudContextMenuViewModel ContextMenuViewModel
        {
            set
            {
                if (!ReferenceEquals(_contextMenuViewModel, value))
                {
                    _contextMenuViewModel = value;
                }
            }
        }
        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            // With Ctrl held, the event never reaches the base scroll handling, even when no view
            // model is set or Delta is 0. So Ctrl+wheel never scrolls.
            if ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
            {
                if (_contextMenuViewModel != null)
                {
                    var currentViewMode = _contextMenuViewModel.WpfNavigator.RootViewModel.RootContext.ViewPropertyName;
                    if (e.Delta > 0)
                    {
                        if (currentViewMode == ViewPropertyName.Icon)
                        {
                            _contextMenuViewModel.ViewByTableExcuteAction();
                        }
                        else if (currentViewMode == ViewPropertyName.Table)
                        {
                            _contextMenuViewModel.ViewByTallRowsExcuteAction();
                        }
                    }
                    else if (e.Delta < 0)
                    {
                        if (currentViewMode == ViewPropertyName.Tall_Rows)
                        {
                            _contextMenuViewModel.ViewByTableExcuteAction();
                        }
                        else if (currentViewMode == ViewPropertyName.Table)
                        {
                            _contextMenuViewModel.ViewByIconExcuteAction();
                        }
                    }
                }
                return;
            }
            base.OnMouseWheel(e);
        }
    }
}
