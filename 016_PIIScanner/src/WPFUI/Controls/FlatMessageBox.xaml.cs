/*
 * Implements a modal themed message window with one or two buttons, plus a static ShowDialog that
 * builds the window, shows it and turns the outcome into a nullable result. The private
 * constructors chain to the public one, which picks an owner or centres the window on screen, and
 * then set the message, the button captions and whether the negative button shows. The button
 * handlers set DialogResult and clear IsCloseButton. ShowDialog reads both after the window
 * closes, which lets it tell a button press from any other way of closing. Loaded and Unloaded
 * track Windows high contrast changes and swap the merged theme dictionary.
 */
using PIIScanner.Properties;
using PIIScanner.WPFUI.Utils;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PIIScanner.WPFUI.Controls
{
    public partial class FlatMessageBox : Window
    {
        public FlatMessageBox()
        {
            InitializeComponent();

            // With no Application the null-conditional gives null, which is not Visible, so the
            // dialog falls to the screen-centred branch; the main window becomes owner only while
            // it is showing.
            if (Application.Current?.MainWindow.Visibility == Visibility.Visible)
            {
                Owner = Application.Current.MainWindow;
            }
            else
            {
                WindowStartupLocation = WindowStartupLocation.CenterScreen;
                // Topmost stops an unowned dialog from opening behind other windows.
                Topmost = true;
            }
        }

        private FlatMessageBox(string content, bool isOneButton = false) : this()
        {
            DialogTitle.Text = content;

            if (isOneButton)
            {
                // Hidden, not Collapsed, so the missing button still keeps its layout space.
                ButtonNegative.Visibility = Visibility.Hidden;
            }
        }

        private FlatMessageBox(string content, string posButtonText, string negButtonText, bool isOneButton) : this(content, isOneButton)
        {
            // A null or empty caption leaves the button's existing content in place.
            if (!string.IsNullOrEmpty(posButtonText))
            {
                ButtonPositive.Content = posButtonText;
            }

            if (!string.IsNullOrEmpty(negButtonText))
            {
                ButtonNegative.Content = negButtonText;
            }
        }

        #region window event

        private void FlatMessageBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                // Escape sets false but leaves IsCloseButton true, so ShowDialog reports it as
                // null, the same as closing the window.
                DialogResult = false;
            }
        }

        private void FlatMessageBox_Loaded(object sender, RoutedEventArgs e)
        {
            // The static event keeps this window referenced until Unloaded removes the handler.
            SystemParameters.StaticPropertyChanged += SystemParameters_StaticPropertyChanged;

            if (SystemParameters.HighContrast)
            {
                SetTheme();
            }
        }

        private void FlatMessageBox_UnLoaded(object sender, RoutedEventArgs e)
        {
            SystemParameters.StaticPropertyChanged -= SystemParameters_StaticPropertyChanged;
        }

        private void SystemParameters_StaticPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "HighContrast")
            {
                SetTheme();
            }
        }

        private void SetTheme()
        {
            // Needs at least one merged dictionary in the window's resources; after the Add,
            // exactly one theme dictionary remains nested in it.
            Resources.MergedDictionaries[0].MergedDictionaries.Clear();

            string themeUri = "pack://application:,,,/WPFUI/Themes/{0}.xaml";

            string themeUriHighContrast = string.Format(themeUri, "HighContrastTheme");
            string themeUriDefault = string.Format(themeUri, "QuavoTorColorTheme");

            Uri sourceUri;

            if (SystemParameters.HighContrast)
            {
                sourceUri = new Uri(themeUriHighContrast, UriKind.RelativeOrAbsolute);
            }
            else
            {
                sourceUri = new Uri(themeUriDefault, UriKind.RelativeOrAbsolute);
            }

            Resources.MergedDictionaries[0].MergedDictionaries.Add(new ResourceDictionary { Source = sourceUri });
        }

        private void ButtonPositive_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the modal window; clearing IsCloseButton tells
            // ShowDialog that a button decided the result.
            DialogResult = true;
            IsCloseButton = false;
        }

        private void ButtonNegative_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            IsCloseButton = false;
        }

        #endregion

        /// <summary>
        /// ShowDialog sets it to true, and only the two button handlers clear it.
        /// </summary>
        public bool IsCloseButton { get; private set; }

        public static bool? ShowDialog(IntPtr owner, string content, string posButtonText, string negButtonText, bool isOneButton, string title)
        {
            // The title is APP_NAME alone, or APP_NAME, " - " and the title; for example, a title
            // Error gives APP_NAME - Error.
            var wndPopup = new FlatMessageBox(content, posButtonText, negButtonText, isOneButton)
            {
                IsCloseButton = true,
                Title = string.IsNullOrEmpty(title) ? PIIScanner.Properties.Resources.APP_NAME : PIIScanner.Properties.Resources.APP_NAME + " - " + title,
            };

            // IntPtr.Zero means there is no native owner, so the constructor's choice of owner or
            // screen centring stands.
            if (owner != IntPtr.Zero)
            {
                wndPopup.SetWindowStartupCenter(owner);
            }

            var dialogResult = wndPopup.ShowDialog();

            // The positive button gives true and the negative button false; Escape or any other
            // close gives null, because IsCloseButton is still true.
            return dialogResult == true ? true : wndPopup.IsCloseButton ? (bool?)null : false;
        }
    }
}
