/*
 * Switches the control's theme between a high-contrast and a normal color resource dictionary when
 * Windows accessibility settings change. UserPreferenceChanging narrows preference events to the
 * Accessibility category and passes SystemParameters.HighContrast to SetHighContrastTheme, which
 * replaces the theme slot in the control's resources.
 */
using Microsoft.Win32;
using System;
using System.Windows;
using System.Windows.Controls;

namespace GalroVel.Controls
{
    public class BaseUserControl : UserControl
    {
        #region User Accessibility Setting        
        /// <summary>
        /// User preference changing.
        /// </summary>
        /// <param name="sender">The original sender of the event.</param>
        /// <param name="e">The winform event arguments.</param>
        protected void UserPreferenceChanging(object sender, UserPreferenceChangingEventArgs e)
        {
            // Other preference categories are ignored, so the theme is re-read only when
            // accessibility options change.
            if (e.Category == UserPreferenceCategory.Accessibility)
            {
                this.SetHighContrastTheme(SystemParameters.HighContrast);
            }
        }

	    /// <summary>
        /// Sets the high contrast theme.
        /// </summary>
        /// <param name="highContrast">if set to <c>true</c> [high contrast].</param>
        protected void SetHighContrastTheme(bool highContrast)
        {
			// Resources must already hold at least one merged dictionary, or indexing [0] throws;
			// with no nested dictionaries inside it, nothing is swapped.
			if (this.Resources.MergedDictionaries[0].MergedDictionaries.Count > 0)
			{
				// Removing and re-inserting at index 0 keeps the theme first, so the nested
				// dictionaries after it still override it in resource lookup.
				this.Resources.MergedDictionaries[0].MergedDictionaries.RemoveAt(0);
                if (highContrast)
                {
                    this.Resources.MergedDictionaries[0].MergedDictionaries.Insert(0, new ResourceDictionary() { Source = new Uri(@"/GalroVel;component/Themes/HighContrastTheme.xaml", UriKind.RelativeOrAbsolute) });
                }
                else
                {
                    this.Resources.MergedDictionaries[0].MergedDictionaries.Insert(0, new ResourceDictionary() { Source = new Uri(@"/GalroVel;component/Themes/QuavoTorColorTheme.xaml", UriKind.RelativeOrAbsolute) });
                }
			}
        }
		#endregion
	}
}
