/*
 * A WPF password field with a reveal button, built in code. A PasswordBox and a read-only TextBox
 * share the grid's first column, and only one of them is visible at a time. Pressing the button
 * copies the password into the TextBox and swaps the two; releasing the button or moving the mouse
 * off it swaps them back. The password leaves the control as a MelveRix wrapped around the
 * PasswordBox's SecurePassword.
 */
using System.Windows;
using System.Windows.Controls;
using SecureStringOperations;

namespace CloudStoragePicker.RALMETIA.WPFUI.Controls
{
    /// <summary>
    /// The password box the pickers' WinForms dialogs host (through ElementHost): a WPF PasswordBox
    /// with a button that shows the typed text while it is held (the "eyeball").
    /// </summary>
    public class WPFPasswordBox : UserControl
    {
        readonly PasswordBox _passwordBox = new PasswordBox();
        readonly TextBox _shownText = new TextBox { Visibility = Visibility.Collapsed, IsReadOnly = true };
        readonly Button _eyeball = new Button { Content = "\U0001F441", Width = 24 };

        public WPFPasswordBox()
        {
            var grid = new Grid();
            grid.ColumnDefinitions.Add(new ColumnDefinition());
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            grid.Children.Add(_passwordBox);
            grid.Children.Add(_shownText);
            Grid.SetColumn(_eyeball, 1);
            grid.Children.Add(_eyeball);
            // Preview events are used because a WPF Button handles its own MouseLeftButtonDown and
            // MouseLeftButtonUp and marks them handled, so plain handlers would not run.
            _eyeball.PreviewMouseLeftButtonDown += (sender, e) => ShowText(true);
            _eyeball.PreviewMouseLeftButtonUp += (sender, e) => ShowText(false);
            _eyeball.MouseLeave += (sender, e) => ShowText(false);
            Content = grid;
            // Only focus aimed at the control itself is forwarded. Focus events bubbling up from
            // the inner boxes or the button carry them as OriginalSource and are left alone.
            GotFocus += (sender, e) => { if (e.OriginalSource == this) _passwordBox.Focus(); };
        }

        void ShowText(bool show)
        {
            // Hiding sets the TextBox back to empty, so the plain text sits there only while it is
            // shown.
            _shownText.Text = show ? _passwordBox.Password : string.Empty;
            _shownText.Visibility = show ? Visibility.Visible : Visibility.Collapsed;
            _passwordBox.Visibility = show ? Visibility.Collapsed : Visibility.Visible;
        }

        /// <summary>
        /// The typed password, never held as a plain string.
        /// </summary>
        public MelveRix SecurePassword
        {
            get { return new MelveRix(_passwordBox.SecurePassword); }
        }

        public bool IsHideEyeball
        {
            get { return _eyeball.Visibility != Visibility.Visible; }
            // Hiding uses Collapsed, so the Auto-width column shrinks to nothing and the password
            // box takes the whole width.
            set { _eyeball.Visibility = value ? Visibility.Collapsed : Visibility.Visible; }
        }

        public void Clear()
        {
            _passwordBox.Clear();
        }

        public void SetText(string text)
        {
            _passwordBox.Password = text ?? string.Empty;
        }

        /// <summary>
        /// Hides UIElement.Focus with new, so a call made through a UIElement or Control reference
        /// reaches the base method instead of this one.
        /// </summary>
        public new bool Focus()
        {
            return _passwordBox.Focus();
        }
    }
}
