using System;
using System.Windows.Controls;
using System.Windows.Input;

namespace CloudStoragePicker
{
    /// <summary>
    /// A name edited in place on a root page (a recent archive's, a place's nickname): its box
    /// takes the focus when shown; Enter keeps the name (the box gives up the focus, and the page
    /// takes the name when it loses it), Escape drops it.
    /// </summary>
    public static class NameEditBox
    {
        public static void Shown(object sender)
        {
            var box = (TextBox)sender;
            if (box.IsVisible)
            {
                box.Focus();
                box.SelectAll();
            }
        }

        public static void KeyDown(object sender, KeyEventArgs e, Action<TextBox> drop)
        {
            if (e.Key == Key.Enter)
                Keyboard.ClearFocus();
            else if (e.Key == Key.Escape)
                drop((TextBox)sender);
            else
                return;
            e.Handled = true;
        }
    }
}
