using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using GalroVel.View;
using GalroVel.ViewModel;

namespace GalroVel.Controls
{
    /// <summary>
    /// The action window of a tool run: the sections of the tool's dlg.template around the list of
    /// found files. The view models reach it through MainWindow.
    /// </summary>
    public partial class BGTActionWindow : BaseWindow
    {
        public static BGTActionWindow MainWindow { get; private set; }

        private readonly IntPtr _parentWnd;
        private ItemList _items;

        public BGTActionWindow(IntPtr parentWnd)
        {
            _parentWnd = parentWnd;
            MainWindow = this;
            InitializeComponent();
            WindowInteropHelper interop = new WindowInteropHelper(this);
            if (parentWnd != IntPtr.Zero)
            {
                interop.Owner = parentWnd;
            }
            // The view model takes the window handle when it is built, before the window shows.
            interop.EnsureHandle();
        }

        /// <summary>
        /// Builds the window's view model for the tool and its item list. The upgrade window for
        /// non-Pro users is decided by isProOrEvalProPhaseOrEnterprise inside the view models.
        /// </summary>
        public void InitDataContext(IGalroVelInfo galroVelInfo, ItemList items, int processedFileNumber, bool isProOrEvalProPhaseOrEnterprise, string upgradeOrBuyUri)
        {
            _items = items;
            BGTActionWindowViewModel viewModel = new BGTActionWindowViewModel(_parentWnd, Dispatcher, isProOrEvalProPhaseOrEnterprise, upgradeOrBuyUri);
            viewModel.ProcessedFileNumber = processedFileNumber;
            viewModel.Init(galroVelInfo, AdjustWindowCursor, items);
            DataContext = viewModel;
        }

        private void AdjustWindowCursor(bool normal)
        {
            Dispatcher.Invoke(new Action(() =>
            {
                Cursor = normal ? null : Cursors.Wait;
                IsEnabled = normal;
            }));
        }

        private void BGTActionWindow_Loaded(object sender, RoutedEventArgs e)
        {
            if (SystemParameters.HighContrast)
            {
                SetHighContrastTheme(true);
            }
            Microsoft.Win32.SystemEvents.UserPreferenceChanging += UserPreferenceChanging;
            (DataContext as BGTActionWindowViewModel)?.InitListViewContext(_items, 0);
        }

        private void BGTActionWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            (DataContext as BGTActionWindowViewModel)?.ActionWindow_Closing();
        }
    }
}
