/*
 * Sets up the WPF application object and switches its theme between a high-contrast dictionary and
 * the regular color dictionary to follow the Windows accessibility setting. When loading completes
 * it subscribes to system preference changes and applies high contrast at once if it is on. Each
 * later accessibility change repeats the same switch.
 */
namespace DormeTix
{
	using System;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Navigation;
	using Microsoft.Win32;

	using Win=System.Windows;


	/// <summary>
	/// Interaction logic for App.xaml
	/// </summary>
	public partial class App : Win.Application
	{
		public App()
		{
			InitializeComponent();
		}

		public static void InitApp()
		{
			// WPF allows only one Application per AppDomain, and the constructor makes itself
			// Application.Current. This check therefore builds an App only when none exists and
			// leaves an existing application in place.
			if (Win.Application.Current == null)
			{
				new App();
			}
		}

		#region Event Handle
		private void SetHighContrastTheme(bool isHighContrastMode)
		{
			// Indexing assumes at least one merged dictionary exists. Only its nested dictionaries
			// are cleared and refilled, so exactly one theme dictionary remains after each call.
			Resources.MergedDictionaries[0].MergedDictionaries.Clear();

			if (isHighContrastMode)
				Resources.MergedDictionaries[0].MergedDictionaries
					.Add(new ResourceDictionary()
					{
						Source = new Uri("WPFUI/Themes/HighContrastTheme.xaml"
							, UriKind.RelativeOrAbsolute)
					});
			else
				Resources.MergedDictionaries[0].MergedDictionaries
					.Add(new ResourceDictionary()
					{
						Source = new Uri("WPFUI/Themes/QuavoTorColorTheme.xaml"
							, UriKind.RelativeOrAbsolute)
					});
		}

		void Application_LoadCompleted(object sender, System.Windows.Navigation.NavigationEventArgs e)
		{
			SystemEvents.UserPreferenceChanging += new UserPreferenceChangingEventHandler(UserPreferenceChanging);
			if (SystemParameters.HighContrast)
			{
				SetHighContrastTheme(SystemParameters.HighContrast);
			}
		}


		void UserPreferenceChanging(object sender, UserPreferenceChangingEventArgs e)
		{
			if (e.Category == UserPreferenceCategory.Accessibility)
			{
				SetHighContrastTheme(SystemParameters.HighContrast);
			}
		}
		#endregion event handle
	}
}
