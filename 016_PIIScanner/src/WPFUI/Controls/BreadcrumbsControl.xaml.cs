/*
 * Code-behind for a breadcrumb bar that exposes a bindable collection of Breadcrumb items and a
 * navigation command as dependency properties, and swaps its theme resources to follow the Windows
 * high contrast setting. While the control is loaded, it listens to the static SystemParameters
 * change event. Each HighContrast change reloads the nested theme dictionary through
 * SetHighContrastTheme, which picks the theme from the current setting.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;

namespace PIIScanner.WPFUI.Controls
{
    public partial class BreadcrumbsControl
    {
        public ObservableCollection<Breadcrumb> Breadcrumbs
        {
            get { return (ObservableCollection<Breadcrumb>)GetValue(BreadcrumbsProperty); }
            set { SetValue(BreadcrumbsProperty, value); }
        }

        /// <summary>
        /// Registered as a dependency property so XAML bindings can supply the breadcrumb list,
        /// with an empty collection as its default.
        /// </summary>
        public static readonly DependencyProperty BreadcrumbsProperty =
            DependencyProperty.Register("Breadcrumbs", typeof(ObservableCollection<Breadcrumb>), typeof(BreadcrumbsControl), new PropertyMetadata(new ObservableCollection<Breadcrumb>()));


        public ICommand NavigateCommand
        {
            get { return (ICommand)GetValue(NavigateCommandProperty); }
            set { SetValue(NavigateCommandProperty, value); }
        }

        /// <summary>
        /// Null by default until a command is bound.
        /// </summary>
        public static readonly DependencyProperty NavigateCommandProperty =
            DependencyProperty.Register("NavigateCommand", typeof(ICommand), typeof(BreadcrumbsControl), new PropertyMetadata(null));


        public BreadcrumbsControl()
        {
            InitializeComponent();
        }


        private void BreadcrumbsView_Loaded(object sender, RoutedEventArgs e)
        {
            // Subscribe to SystemParameters static property changes.
            SystemParameters.StaticPropertyChanged += SystemParameters_StaticPropertyChanged;

            // At load only the high-contrast case is applied; otherwise the resources are left as
            // they are.
            if (SystemParameters.HighContrast)
            {
                SetHighContrastTheme();
            }
        }


        private void BreadcrumbsView_Unloaded(object sender, RoutedEventArgs e)
        {
            // The static event would otherwise keep a reference to this control after unloading
            // and keep calling its handler.
            SystemParameters.StaticPropertyChanged -= SystemParameters_StaticPropertyChanged;
        }


        private void SystemParameters_StaticPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Other system settings raise the same event, so only HighContrast changes trigger a
            // reload.
            if (e.PropertyName == nameof(SystemParameters.HighContrast))
            {
                SetHighContrastTheme();
            }
        }


        private void SetHighContrastTheme()
        {
            // Clearing first leaves exactly one theme nested in the first merged dictionary, so
            // repeated toggles don't stack themes.
            Resources.MergedDictionaries[0].MergedDictionaries.Clear();

            // Reads the current value, so the same method handles switching high contrast both on
            // and off.
            if (SystemParameters.HighContrast)
            {
                Resources.MergedDictionaries[0].MergedDictionaries.Add(new
                    ResourceDictionary { Source = new Uri("pack://application:,,,/WPFUI/Themes/HighContrastTheme.xaml", UriKind.RelativeOrAbsolute) });
            }
            else
            {
                Resources.MergedDictionaries[0].MergedDictionaries.Add(new
                    ResourceDictionary { Source = new Uri("pack://application:,,,/WPFUI/Themes/QuavoTorColorTheme.xaml", UriKind.RelativeOrAbsolute) });
            }
        }
    }
}
