using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;

namespace UXNag.UXNagBanner.WPFUI.Controls
{
    /// <summary>
    /// The page's Resources must already hold at least one merged dictionary. The theme is swapped
    /// inside slot 0, and an empty list would throw ArgumentOutOfRangeException.
    /// </summary>
    public class BasePage : Page
    {
        protected void UserPreferenceChanging(object sender, UserPreferenceChangingEventArgs e)
        {
            // Only accessibility changes matter here; other preference categories are ignored.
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
                // Clearing first leaves exactly one theme nested in slot 0. DynamicResource
                // references pick up the new values, but StaticResource ones don't.
                Resources.MergedDictionaries[0].MergedDictionaries.Add(
                    new ResourceDictionary
                    {
                        Source = new Uri("/UXNag;component/UXNagBanner/WPFUI/Themes/HighContrastTheme.xaml",
                            UriKind.RelativeOrAbsolute)
                    });
            }
            else
            {
                Resources.MergedDictionaries[0].MergedDictionaries.Add(
                    new ResourceDictionary
                    {
                        Source = new Uri("/UXNag;component/UXNagBanner/WPFUI/Themes/ColorTheme.xaml",
                            UriKind.RelativeOrAbsolute)
                    });
            }
        }
    }
}
