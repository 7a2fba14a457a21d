/*
 * A scroll viewer that turns Ctrl plus mouse wheel into view-mode switching through the
 * context-menu view model. Wheel up steps Icon to Table to TallRows, and wheel down steps back the
 * other way. A plain wheel scrolls as usual. The view model is set through a write-only property,
 * and until it is set Ctrl plus wheel does nothing.
 */
namespace CloudStoragePickerPaneUI.V250.WPFUI.Controls
{
    using System.Windows;
    using System.Windows.Input;
    using CloudStoragePickerPaneUI.V250.WPFUI.ViewModel.FilePane;

    public class FilePaneCloudContextMenuScrollViewer : AdornedScrollViewer
    {
        private IFilePaneCloudContextMenuViewModel _contextMenuViewModel;
        public IFilePaneCloudContextMenuViewModel ContextMenuViewModel
        {
            set
            {
                if(_contextMenuViewModel != value)
                {
                    _contextMenuViewModel = value;
                }
            }
        }

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            // With Ctrl held the event never reaches the base handler, so the content does not
            // scroll, even when no view model is set.
            if((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control)
            {
                if (_contextMenuViewModel != null)
                {
                    var viewPropertyName = _contextMenuViewModel.WpfNavigator.RootViewModel.RootContext.ViewPropertyName;
                    // A Delta of zero matches neither branch. TallRows on wheel up and Icon on
                    // wheel down are the ends of the cycle and also do nothing.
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
            }
            else
            {
                // Without Ctrl the base scroll viewer handles the wheel as normal.
                base.OnMouseWheel(e);
            }
        }
    }
}
