using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CloudStoragePickerPaneUI
{
    /// <summary>
    /// Base of the V250/V260 root pages: the name boxes of their rows (a recent archive renamed,
    /// a place's nickname edited) take the focus when shown; Enter keeps the name, Escape drops
    /// it, and leaving a box that still edits keeps the name typed.
    /// </summary>
    public abstract class FilePaneRootViewBase : Page
    {
        protected abstract void EscapeEditBox(TextBox box);

        protected abstract void ReturnEditBox(TextBox box);

        protected abstract void CommitEditBox(TextBox box);

        protected void EditBox_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var box = (TextBox)sender;
            if (!box.IsVisible)
                return;
            box.Focus();
            box.SelectAll();
        }

        protected void EditBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
                EscapeEditBox((TextBox)sender);
            else if (e.Key == Key.Enter)
                ReturnEditBox((TextBox)sender);
            else
                return;
            e.Handled = true;
        }

        protected void EditBox_LostFocus(object sender, RoutedEventArgs e)
        {
            CommitEditBox((TextBox)sender);
        }
    }
}
