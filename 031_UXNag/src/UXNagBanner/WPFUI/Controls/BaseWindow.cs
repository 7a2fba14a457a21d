/*
 * Base window that swaps its theme dictionary between a high-contrast theme and a colour theme,
 * and shows itself as a modal dialog over a disabled owner. UserPreferenceChanging passes the
 * current system high-contrast setting to SetHighContrastTheme, which rebuilds the children of the
 * first merged dictionary.
 */
using System;
using System.Windows;
using Microsoft.Win32;

namespace UXNag.UXNagBanner.WPFUI.Controls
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

        /// <summary>
        /// Loads the proper theme based on the High Contrast theme setting.
        /// </summary>
        /// <param name="highContrast">Set to true if the high contrast theme is being used.</param>
        protected void SetHighContrastTheme(bool highContrast)
        {
            // Clear the theme
            Resources.MergedDictionaries[0].MergedDictionaries.Clear();

            // Add the new theme
            if (highContrast)
            {
                // Resources.MergedDictionaries must hold at least one entry, and index 0 is the
                // theme container. It was emptied just before, so exactly one theme remains after
                // either Add.
                Resources.MergedDictionaries[0].MergedDictionaries.Add(
                    new ResourceDictionary { Source = new Uri("/UXNag;component/UXNagBanner/WPFUI/Themes/HighContrastTheme.xaml", UriKind.RelativeOrAbsolute) });
            }
            else
            {
                Resources.MergedDictionaries[0].MergedDictionaries.Add(
                    new ResourceDictionary { Source = new Uri("/UXNag;component/UXNagBanner/WPFUI/Themes/ColorTheme.xaml", UriKind.RelativeOrAbsolute) });
            }
        }

        protected bool BaseShowWindow()
        {
            // The owner's earlier IsEnabled is saved and restored rather than forced to true, so
            // an owner that was already disabled stays disabled.
            bool oldValue=false;
            if(this.Owner!=null)
            {
                oldValue=this.Owner.IsEnabled;
                this.Owner.IsEnabled=false;
            }
            ShowDialog();
            if(this.Owner!=null)
            {
                this.Owner.IsEnabled = oldValue;
                this.Owner.Focus();
            }
            
            // ShowDialog has returned, so DialogResult is final. Null, meaning the window closed
            // without it being set, reads as false.
            return DialogResult.GetValueOrDefault();
        }
    }
}
