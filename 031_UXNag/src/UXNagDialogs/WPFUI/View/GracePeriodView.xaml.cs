/*
 * Runs a modal grace-period dialog whose owner is a native window given as a raw handle. The
 * caller constructs the window, can repoint the owner with UpdateParent, must call InitDataContext
 * to create the view model, and then calls ShowNagDialog. ShowNagDialog disables the owner for the
 * life of the dialog, and the Closed handler enables it again. Button and key handlers end the
 * dialog by setting DialogResult, which is true only after a successful sign-in through the view
 * model.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using UXNag.UXNagDialogs.WPFUI.Controls;
using UXNag.UXNagDialogs.WPFUI.ViewModel;
using UXNag.Utils;
using Microsoft.Win32;
using UXNag;

namespace UXNag.UXNagDialogs.WPFUI.View
{
    /// <summary>
    /// GracePeriodView.xaml 的交互逻辑
    /// </summary>
    public partial class GracePeriodView : BaseWindow
    {
        /// <summary>
        /// Built once from ServiceEndpoints.VendorWeb plus "/support" and opened by
        /// HelpTextHyperlink_Click.
        /// </summary>
        private static readonly string quavotorHelpUrl = ServiceEndpoints.VendorWeb + "/support";
        /// <summary>
        /// Set only by InitDataContext, while the Loaded and button handlers dereference it, so
        /// InitDataContext has to run before the window is shown.
        /// </summary>
        private GracePeriodViewModel _viewModel;

        public GracePeriodView(IntPtr parent, bool forceShowCenterScreen = false)
        {
            InitializeComponent();
            // A zero handle leaves no native owner, so the window centres on the screen;
            // forceShowCenterScreen does the same even when a handle exists, and then no owner is
            // set.
            if (forceShowCenterScreen || parent == IntPtr.Zero)
            {
                WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
            else if (parent != IntPtr.Zero)
            {
                // WindowInteropHelper is needed because the Owner property accepts only a WPF
                // Window, not an HWND.
                var noOwnerHelper = new WindowInteropHelper(this);
                noOwnerHelper.Owner = parent;
                this.SetWindowStartupCenter(parent);
                ShowInTaskbar = false;
            }
        }

        /// <summary>
        /// Unlike the constructor, this neither checks for a zero handle nor changes ShowInTaskbar.
        /// </summary>
        public void UpdateParent(IntPtr parent)
        {
            var noOwnerHelper = new WindowInteropHelper(this);
            noOwnerHelper.Owner = parent;
            this.SetWindowStartupCenter(parent);
        }

        public void InitDataContext(IWpfCallback callback, int mode, int trialDaysRemaining, string email)
        {
            // The int is cast to GracePeriodMode without a range check, so a value outside the
            // enum is passed on as it is.
            _viewModel = new GracePeriodViewModel(callback, (GracePeriodMode)mode, trialDaysRemaining, email);
            this.DataContext = _viewModel;
        }
   
        public bool? ShowNagDialog()
        {
            // Reads the owner back from the interop helper, so it sees whatever the constructor or
            // UpdateParent last set.
            var noOwnerHelper = new WindowInteropHelper(this);
            IntPtr parent = noOwnerHelper.Owner;
            if(parent != IntPtr.Zero)
                NativeMethods.EnableWindow(parent, false);
            
            // Returns true only from a successful sign-in; Close and Escape return false.
            return ShowDialog();
        }

        # region WindowEvent
        private void GracePeriodView_Loaded(object sender, RoutedEventArgs e)
        {
            SystemEvents.UserPreferenceChanging += UserPreferenceChanging;
            // This only covers high contrast that is already on at load; later changes reach the
            // inherited UserPreferenceChanging handler.
            if (SystemParameters.HighContrast)
            {
                SetHighContrastTheme(SystemParameters.HighContrast);
            }

            _viewModel.InitThemeColorList(this);
        }

        private void GracePeriodView_Unloaded(object sender, RoutedEventArgs e)
        {
            // SystemEvents is static and holds its subscribers, so removing the handler here keeps
            // the closed window from being referenced.
            SystemEvents.UserPreferenceChanging -= UserPreferenceChanging;
        }

        private void GracePeriodView_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            DragMove();
        }
        private void GracePeriodView_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Rebuilt on every resize so the rounded corners, radius 9, follow the new size.
            var clipGeometry = new RectangleGeometry(new Rect(e.NewSize), 9, 9);
            ((UIElement)sender).Clip = clipGeometry;
        }

        private void GracePeriodView_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
                this.DialogResult = false;
        }

        private void GracePeriodView_Closed(object sender, EventArgs e)
        {
            var noOwnerHelper = new WindowInteropHelper(this);
            IntPtr parent = noOwnerHelper.Owner;
            // Closed fires however the dialog ends, so the owner disabled in ShowNagDialog is
            // always re-enabled here.
            if (parent != IntPtr.Zero)
                NativeMethods.EnableWindow(parent, true);
        }
        #endregion

        #region Button Events
        private void LogSignButton_Click(object sender, RoutedEventArgs e)
        {
            // A false return from SignIn leaves the dialog open for another try.
            if (_viewModel.SignIn())
                DialogResult = true;
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        private void CopyButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The clipboard throws when another process holds it or when the email is null.
                Clipboard.SetDataObject(_viewModel.UsersEmail);
            }
            catch (Exception)
            {
                // ignored
            }
        }
        #endregion

        #region hyperlink event
        private void HelpTextHyperlink_Click(object sender, RoutedEventArgs e)
        {
            // The URL string is given to Process.Start as the file to open.
            ProcessStartInfo psi = new ProcessStartInfo(quavotorHelpUrl);
            Process.Start(psi);
        }
        #endregion
    }
}
