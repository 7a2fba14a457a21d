using Microsoft.Win32;
using System;
using System.Windows;

namespace GalroVel.View
{
    /// <summary>
    /// This class is used to implemente UserPreferenceChanging for WPF.
    /// </summary>
    public class BaseWindow : Window
    {
        /// <summary>
        /// SystemEvents is static and keeps a reference to this handler, so it is removed on close
        /// to stop the closed window from staying alive. Removing a handler that was never added
        /// has no effect.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            SystemEvents.UserPreferenceChanging -= UserPreferenceChanging;
            base.OnClosed(e);
        }

        /// <summary>
        /// Reapplies the theme when the accessibility settings change.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void UserPreferenceChanging(object sender, UserPreferenceChangingEventArgs e)
        {
            // A high-contrast switch is reported under the Accessibility category, so only that
            // category re-applies the theme.
            if (e.Category == UserPreferenceCategory.Accessibility)
            {
                SetHighContrastTheme(SystemParameters.HighContrast);
            }
        }

        /// <summary>
        /// Seting up the high contrast theme or the default theme.
        /// </summary>
        /// <param name="highContrast"></param>
        protected void SetHighContrastTheme(bool highContrast)
        {
            // Needs at least one merged dictionary in Resources. Its nested dictionaries are
            // replaced, so exactly one theme stays active.
            Resources.MergedDictionaries[0].MergedDictionaries.Clear();
            if (highContrast)
            {
                Resources.MergedDictionaries[0].MergedDictionaries.Add(new ResourceDictionary { Source = new Uri("/GalroVel;component/Themes/HighContrastTheme.xaml", UriKind.RelativeOrAbsolute) });
            }
            else
            {
                Resources.MergedDictionaries[0].MergedDictionaries.Add(new ResourceDictionary { Source = new Uri("/GalroVel;component/Themes/QuavoTorColorTheme.xaml", UriKind.RelativeOrAbsolute) });
            }
        }
    }
}
