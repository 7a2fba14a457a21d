/*
 * A password entry control that switches between a masked PasswordBox and a plain TextBox when a
 * show button is checked or unchecked. On check, the masked box's secure password is wrapped in
 * MelveRix and its string form is copied into the text box. On uncheck, that text is turned back
 * into a SecureString, written into the masked box, and the text box is emptied. SecurePassword
 * reads whichever box is visible, so callers get the current value in either mode.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace RecipientClient.WPFControls
{
     public partial class WPFPasswordBox : UserControl
    {
        public WPFPasswordBox()
        {
            InitializeComponent();
        }

        public SecureStringOperations.MelveRix SecurePassword
        {
            get
            {
                // IsVisible is also false when the control itself is not displayed, so in that
                // case the masked box is read even if unmasked mode was last chosen.
                if (unmaskedPassword.IsVisible == true)
                {
                    return SecureStringOperations.MelveRix.ToMelveRix(unmaskedPassword.Text);
                }
                else
                {
                    return new SecureStringOperations.MelveRix(passwordBox.SecurePassword);
                }
            }
        }

        /// <summary>
        /// Only the masked box is enabled or disabled here; the text box keeps its own state.
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                return passwordBox.IsEnabled;
            }

            set
            {
                passwordBox.IsEnabled = value;
            }
        }

        public void Clear()
        {
            passwordBox.Clear();
            unmaskedPassword.Clear();
        }

        public void Focus()
        {
            if (passwordBox.IsVisible == true)
            {
                passwordBox.Focus();
            }
            if (unmaskedPassword.IsVisible == true)
            {
                unmaskedPassword.Focus();
            }
        }

        private void ShowButton_Checked(object sender, RoutedEventArgs e)
        {
            passwordBox.Visibility = Visibility.Hidden;
            unmaskedPassword.Visibility = Visibility.Visible;
            var pass = new SecureStringOperations.MelveRix(passwordBox.SecurePassword);
            unmaskedPassword.Text = pass.ToString();
            unmaskedPassword.CaretIndex = unmaskedPassword.Text.Length;
            unmaskedPassword.Focus();
        }

        private void SetPassword(System.Security.SecureString securePassword)
        {
            passwordBox.Clear();
            // Starting at Zero lets the finally block run even if the conversion throws before any
            // memory is allocated.
            IntPtr valuePtr = IntPtr.Zero;
            try
            {
                valuePtr = System.Runtime.InteropServices.Marshal.SecureStringToGlobalAllocUnicode(securePassword);
                passwordBox.Password = System.Runtime.InteropServices.Marshal.PtrToStringUni(valuePtr);
            }
            finally
            {
                // Zeroes and frees the unmanaged plain copy made from the SecureString.
                System.Runtime.InteropServices.Marshal.ZeroFreeGlobalAllocUnicode(valuePtr);
            }
        }

        private void SetSelection(PasswordBox passwordBox, int start, int length)
        {
            // The nonpublic instance method named Select is looked up by reflection; if none is
            // found, the selection is left unchanged.
            var passwordSelectionMethod = passwordBox.GetType().GetMethod("Select", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            if (passwordSelectionMethod != null)
            {
                passwordSelectionMethod.Invoke(passwordBox, new object[] { start, length });
            }
        }

        private void ShowButton_Unchecked(object sender, RoutedEventArgs e)
        {
            passwordBox.Visibility = Visibility.Visible;
            unmaskedPassword.Visibility = Visibility.Hidden;
            passwordBox.Clear();
            SetPassword(SecureStringOperations.MelveRix.ToMelveRix(unmaskedPassword.Text).ToSecureString());
            unmaskedPassword.Text = "";
            //force the above clears onto the garbage collector
            GC.Collect();
            // A start equal to the length and a length of 0 puts the caret at the end, e.g. after
            // the eighth character of an eight-character password.
            SetSelection(passwordBox, passwordBox.SecurePassword.Length, 0);
            passwordBox.Focus();
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            unmaskedPassword.Text = "";
            //force the above clears onto the garbage collector
            GC.Collect();
        }
    }
}
