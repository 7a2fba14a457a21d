namespace SbkupStub.WPFUI.View
{
    using System;
    using System.Windows;
    using Microsoft.Win32;

    /// <summary>
    /// SbkupStub.WPFUI.View.BaseWindow is the extended implementation of Window for
    /// App. The class is used to provide the theme programmatically for the message dialogs used in QuavoTor
    /// App.
    /// </summary>
    public class BaseWindow : Window
    {
        /// <summary>
        /// Window closed handler; stops listening for user preference changes.
        /// </summary>
        /// <param name="e">EventArgs.</param>
        protected override void OnClosed(EventArgs e)
        {
            // The subscription is on a static event, and removing a new delegate with the same
            // target and method undoes it. Without this, SystemEvents would keep the closed window
            // alive and keep calling it.
            SystemEvents.UserPreferenceChanging -= new UserPreferenceChangingEventHandler(this.UserPreferenceChanging);
            base.OnClosed(e);
        }

        /// <summary>
        /// Notify event for user preference changed.
        /// </summary>
        /// <param name="sender">Not used.</param>
        /// <param name="e">Not Used.</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2202:DoNotDisposeObjectsMultipleTimes", MessageId = "resourcesPath", Justification = "Legacy code")]
        protected void UserPreferenceChanging(object sender, UserPreferenceChangingEventArgs e)
        {
            // Only the Accessibility category can change high contrast.
            if (e.Category == UserPreferenceCategory.Accessibility)
            {
                this.SetHighContrastTheme(SystemParameters.HighContrast);
            }
        }

        /// <summary>
        /// Set high contrast theme style for Zip Application.
        /// </summary>
        /// <param name="highContrast">high contrast enable value.</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2202:DoNotDisposeObjectsMultipleTimes", MessageId = "resourcesPath", Justification = "Legacy code")]
        protected void SetHighContrastTheme(bool highContrast)
        {
            // to remove current theme resources first
			this.Resources.MergedDictionaries[0].MergedDictionaries.Clear();

            // This assumes the window's Resources hold a wrapper dictionary at index 0, as the
            // dialog XAML declares. After the clear above, exactly one theme is merged. Absolute
            // pack URIs resolve the same for every window.
            if (highContrast == true)
            {
                this.Resources.MergedDictionaries[0].MergedDictionaries.Add(new ResourceDictionary { Source = new Uri("pack://application:,,,/WPFUI/Themes/HighContrastTheme.xaml", UriKind.RelativeOrAbsolute) });
            }
            else
            {
                this.Resources.MergedDictionaries[0].MergedDictionaries.Add(new ResourceDictionary { Source = new Uri("pack://application:,,,/WPFUI/Themes/QuavoTorColorTheme.xaml", UriKind.RelativeOrAbsolute) });
            }
        }
    }
}
