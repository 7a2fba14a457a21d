namespace SbkupStub
{
    using System;
    using System.Windows;
    using System.Windows.Navigation;
    using Microsoft.Win32;

    /// <summary>
    /// SBKupALMStubinstaller.App : As the name of class suggests, this class 
    /// is user override to System.Windows.Application class. The 
    /// class is created only to update the high contrast setttings.
    /// </summary>
    public partial class App : System.Windows.Application
    {
        /// <summary>
        /// Initializes a new instance of the SbkupStub.App class.
        /// This class ensures that we always get a valid handle to 
        /// System.Windows.Application.
        /// </summary>
        public App()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Only one Application may exist per AppDomain, so a new App is built only when Current is
        /// null. Constructing it makes it Current, so later calls do nothing.
        /// </summary>
        public static void InitApp()
        {
            if (Current == null)
            {
                new App();
            }
        }

        private void SetHighContrastTheme(bool isHighContrastMode)
        {
            // Index 0 is the wrapper dictionary declared in App.xaml. Clearing its inner list
            // before adding keeps exactly one theme dictionary active.
            Application.Current.Resources.MergedDictionaries[0].MergedDictionaries.Clear();
            if (isHighContrastMode == true)
            {   
                Application.Current.Resources.MergedDictionaries[0].MergedDictionaries.Add(new ResourceDictionary { Source = new Uri("WPFUI/Themes/HighContrastTheme.xaml", UriKind.RelativeOrAbsolute) });
            }
            else
            {
                Application.Current.Resources.MergedDictionaries[0].MergedDictionaries.Add(new ResourceDictionary { Source = new Uri("WPFUI/Themes/QuavoTorColorTheme.xaml", UriKind.RelativeOrAbsolute) });
            }
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1804:RemoveUnusedLocals", MessageId = "theme")]
        private void Application_LoadCompleted(object sender, NavigationEventArgs e)
        {
            SystemEvents.UserPreferenceChanging += new UserPreferenceChangingEventHandler(this.UserPreferenceChanging);
            // The default theme is already merged from App.xaml, so a swap is needed only when
            // high contrast is on at load.
            if (SystemParameters.HighContrast == true)
            {
                this.SetHighContrastTheme(SystemParameters.HighContrast);
            }
        }

        private void UserPreferenceChanging(object sender, UserPreferenceChangingEventArgs e)
        {
            // Only the Accessibility category can toggle high contrast; other preference changes
            // are ignored.
            if (e.Category == UserPreferenceCategory.Accessibility)
            {
                this.SetHighContrastTheme(SystemParameters.HighContrast);
            }
        }
    }
}
