/*
 * Gives derived dialogs a color theme that follows Windows high-contrast mode. Derived Loaded
 * handlers subscribe UserPreferenceChanging, which reapplies the theme on accessibility changes,
 * and OnClosed removes that subscription.
 */
using System;
using System.ComponentModel;
using System.Windows;
using Microsoft.Win32;

namespace DormeTix.WPFUI.View
{
    public class BaseWindow : Window
    {
        protected override void OnClosed(EventArgs e)
        {
            // A new delegate with the same target and method equals the subscribed one, so this
            // removes it; otherwise the static event would keep the window alive.
            Microsoft.Win32.SystemEvents.UserPreferenceChanging -= new UserPreferenceChangingEventHandler(UserPreferenceChanging);
            base.OnClosed(e);
        }

        protected void UserPreferenceChanging(object sender, Microsoft.Win32.UserPreferenceChangingEventArgs e)
        {
            if (e.Category == Microsoft.Win32.UserPreferenceCategory.Accessibility)
                SetHighContrastTheme(SystemParameters.HighContrast);
        }


        protected void SetHighContrastTheme(bool highContrast)
        {
            // Requires the window's XAML to define at least one merged dictionary. Its nested
            // dictionaries are replaced, so exactly one theme is loaded at a time.
            Resources.MergedDictionaries[0].MergedDictionaries.Clear();

            if (highContrast)
                Resources.MergedDictionaries[0].MergedDictionaries.Add(new ResourceDictionary() { Source = new Uri(@"pack://application:,,,/WPFUI/Themes/HighContrastTheme.xaml", UriKind.RelativeOrAbsolute) });
            else
                Resources.MergedDictionaries[0].MergedDictionaries.Add(new ResourceDictionary() { Source = new Uri(@"pack://application:,,,/WPFUI/Themes/QuavoTorColorTheme.xaml", UriKind.RelativeOrAbsolute) });
        }

    }
}
