/*
 * Serves as a base window for the dialogs. It replaces the theme resource dictionary to switch
 * between high-contrast and normal colors. It also offers a modal show that disables its WPF owner
 * and restores it afterwards. Windows that subscribe UserPreferenceChanging get a theme swap only
 * for accessibility changes.
 */
using Microsoft.Win32;
using System;
using System.Windows;

namespace UXNag.UXNagDialogs.WPFUI.Controls
{
    public class BaseWindow : Window
    {
        protected void UserPreferenceChanging(object sender, UserPreferenceChangingEventArgs e)
        {
            if (e.Category == UserPreferenceCategory.Accessibility)
            {
                SetHighContrastTheme(SystemParameters.HighContrast);
            }
        }

        protected void SetHighContrastTheme(bool highContrast)
        {
            // Assumes the window's resources already hold at least one merged dictionary. Its
            // nested dictionaries are cleared, so exactly one theme is present after each call.
            Resources.MergedDictionaries[0].MergedDictionaries.Clear();
            if (highContrast)
            {
                Resources.MergedDictionaries[0].MergedDictionaries.Add(
                    new ResourceDictionary()
                    {
                        Source = new Uri(
                            "/UXNag;component/UXNagDialogs/WPFUI/Themes/HighContrastTheme.xaml",
                            UriKind.RelativeOrAbsolute)
                    });
            }
            else
            {
                Resources.MergedDictionaries[0].MergedDictionaries.Add(
                   new ResourceDictionary()
                   {
                       Source = new Uri(
                           "/UXNag;component/UXNagDialogs/WPFUI/Themes/ColorTheme.xaml",
                           UriKind.RelativeOrAbsolute)
                   });
            }
        }

        protected bool BaseShowWindow()
        {
            // Remembering the owner's earlier state keeps an owner that was already disabled
            // disabled after the dialog closes.
            var isEnabled = false;
            if (Owner != null)
            {
                isEnabled = Owner.IsEnabled;
                Owner.IsEnabled = false;
            }

            ShowDialog();
            if (Owner != null)
            {
                Owner.IsEnabled = isEnabled;
                Owner.Focus();
            }

            // A null DialogResult, as when the window is closed without setting one, becomes
            // false.
            return DialogResult.GetValueOrDefault();
        }
    }
}
