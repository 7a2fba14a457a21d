/*
 * Defines the WPF application object, and lets other code start it on demand through InitApp.
 */
using PIIScanner.Properties;
using PIIScanner.WPFUI.Model;
using System.Windows;

namespace PIIScanner
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        public App()
        {
            InitializeComponent();
        }

        public static void InitApp()
        {
            // The Application constructor sets Application.Current, so repeated calls create at
            // most one App.
            if (Application.Current == null)
            {
                new App();
            }
        }
    }
}
