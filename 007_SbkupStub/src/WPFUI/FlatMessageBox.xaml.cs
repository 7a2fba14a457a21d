/*
 * Shows a themed modal message box and turns the user's answer into a bool. Each static ShowDialog
 * overload builds the box through a constructor chain: the public constructor picks owner and
 * placement, the middle one sets message, icon and whether No is shown, and the outer ones, when
 * used, swap in non-empty button captions. A non-zero owner handle then re-centres the box over
 * that native window. Enter and Escape answer Yes and No, and the box follows the high-contrast
 * setting through BaseWindow.
 */
namespace SbkupStub.WPFUI
{
    using System;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Interop;
    using System.Windows.Media;
    using Microsoft.Win32;

    /// <summary>
    /// Themed message box with an icon, a message and yes/no buttons.
    /// </summary>
    public partial class FlatMessageBox : WPFUI.View.BaseWindow
    {
        #region Constructors
        /// <summary>
        /// Every private constructor chains here first, so owner and startup location are decided
        /// before text, icon and buttons are set.
        /// </summary>
        public FlatMessageBox()
        {
            this.InitializeComponent();
            // WPF rejects an Owner that has never been shown, so the main window becomes owner
            // only once loaded.
            if(Application.Current != null && Application.Current.MainWindow != null && Application.Current.MainWindow.IsLoaded)
            {
                this.Owner = Application.Current.MainWindow;
                this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            else
            {
                // With no application, no main window, or one not yet loaded, the box centres on
                // the screen; a non-zero owner handle passed to ShowDialog later replaces this
                // placement.
                this.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
        }
        #endregion

        #region Private Create functions
        /// <summary>
        /// Plain variant: the message goes into DialogTitle. With yesnoButtons false the No button
        /// is collapsed, leaving Yes as the only button that answers.
        /// </summary>
        private FlatMessageBox(string content, ImageSource icon, bool yesnoButtons = true) : this()
        {
            this.DialogTitle.Text = content;
            this.DialogIcon.Source = icon;
            if (!yesnoButtons)
            {
                this.ButtonNo.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Header variant: hides DialogTitle and shows DialogTitle2 for the message, with the
        /// header text in DialogHeader; the six-argument constructor is the one that makes
        /// DialogHeader visible.
        /// </summary>
        private FlatMessageBox(string header, string content, ImageSource icon, bool yesnoButtons = true) : this()
        {
            this.DialogTitle.Visibility = Visibility.Collapsed;//普通的Title隐藏
            this.DialogTitle2.Visibility = Visibility.Visible; //可以打开超链接的Title显示出来
            this.DialogTitle2.Text = content;
            this.DialogHeader.Text = header;
            this.DialogIcon.Source = icon;
            if (!yesnoButtons)
            {
                this.ButtonNo.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// A null or empty caption keeps that button's existing content, so a caller can rename
        /// only Yes or only No.
        /// </summary>
        private FlatMessageBox(string title, ImageSource icon, string acceptButtonText, string cancelButtonText, bool yesnoButtons) : this(title, icon, yesnoButtons)
        {
            if (!string.IsNullOrEmpty(acceptButtonText))
            {
                this.ButtonYes.Content = acceptButtonText;
            }

            if (!string.IsNullOrEmpty(cancelButtonText))
            {
                this.ButtonNo.Content = cancelButtonText;
            }
        }

        private FlatMessageBox(string header, string title, ImageSource icon, string acceptButtonText, string cancelButtonText, bool yesnoButtons) : this(header, title, icon, yesnoButtons)
        {
            this.DialogHeader.Visibility = Visibility.Visible;//要显示header，ProvideSummary
            if (!string.IsNullOrEmpty(acceptButtonText))
            {
                this.ButtonYes.Content = acceptButtonText;
            }

            if (!string.IsNullOrEmpty(cancelButtonText))
            {
                this.ButtonNo.Content = cancelButtonText;
            }
        }
        #endregion
        #region Button Event Handlers
        /// <summary>
        /// Setting DialogResult on a modally shown window closes it and becomes the value
        /// ShowDialog returns.
        /// </summary>
        private void ButtonYes_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        private void ButtonNo_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }

        #endregion

        #region Key Events Handlers
        /// <summary>
        /// Enter and Escape answer Yes and No through the click handlers, which ignore their
        /// arguments; Escape still answers false when the No button is collapsed.
        /// </summary>
        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Enter:
                    {
                        this.ButtonYes_Click(null, null);
                        break;
                    }

                case Key.Escape:
                    {
                        this.ButtonNo_Click(null, null);
                        break;
                    }
            }
        }
        #endregion

        #region Show Functions
        /// <summary>
        /// 显示图片，信息和yes，no button
        /// </summary>
        /// <returns>点的yes则返回true，点的no则返回false</returns>
        public static bool ShowDialog(IntPtr owner, string title, ImageSource icon)
        {
            FlatMessageBox fmb = new FlatMessageBox(title, icon, true);//默认有yes no button
            // IntPtr.Zero means no native owner, so the placement chosen by the public constructor
            // stands.
            if (owner != IntPtr.Zero)
            {
                 fmb.SetWindowStartupCenter(owner);//当open send extract时都无owner
            }

            // ShowDialog yields null when the box is closed by other means, such as the window's
            // close button; GetValueOrDefault reports that as false.
            return fmb.ShowDialog().GetValueOrDefault();
        }

        /// <summary>
        /// 定制yes和no button
        /// </summary>
        /// <param name="acceptButtonText">yes button显示的文本</param>
        /// <param name="cancelButtonText">no button显示的文本</param>
        /// <param name="yesnoButtons">是否显示yes no button</param>
        /// <returns>点的yes则返回true，点的no则返回false</returns>
        public static bool ShowDialog(IntPtr owner, string title, ImageSource icon, string acceptButtonText, string cancelButtonText, bool yesnoButtons)
        {
            // Captions and the button flag pass through the constructor chain; with yesnoButtons
            // false a cancel caption still lands on the collapsed No button.
            FlatMessageBox fmb = new FlatMessageBox(title, icon, acceptButtonText, cancelButtonText, yesnoButtons);
            if (owner != IntPtr.Zero)
            {
                fmb.SetWindowStartupCenter(owner);//当open send extract时都无owner
            }
            return fmb.ShowDialog().GetValueOrDefault();
        }


        /// <summary>
        /// 显示标题，图片，信息和yes，no button。点击内容可以打开指定的超链接
        /// </summary>
        /// <param name="acceptButtonText">yes button显示的文本</param>
        /// <param name="cancelButtonText">no button显示的文本</param>
        /// <param name="yesnoButtons">是否显示yes no button</param>
        /// <returns>点的yes则返回true，点的no则返回false</returns>
        public static bool ShowDialog(IntPtr owner, string header, string title, 
                            ImageSource icon, string acceptButtonText, string cancelButtonText, bool yesnoButtons)
        {
            FlatMessageBox fmb = new FlatMessageBox(header, title, icon, acceptButtonText, cancelButtonText, yesnoButtons);
            if (owner != IntPtr.Zero)
            {
                fmb.SetWindowStartupCenter(owner);//当open send extract时都无owner
            }
            return fmb.ShowDialog().GetValueOrDefault();
        }
        #endregion

        #region Object Interface for Theming

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1804:RemoveUnusedLocals", MessageId = "theme")]
        private void FlatMessageBox_Loaded(object sender, RoutedEventArgs e)
        {
            // The handler sits on a static event; BaseWindow.OnClosed unsubscribes it so later
            // accessibility changes no longer reach this window.
            SystemEvents.UserPreferenceChanging += new UserPreferenceChangingEventHandler(this.UserPreferenceChanging);
            if (SystemParameters.HighContrast == true)
            {
                this.SetHighContrastTheme(SystemParameters.HighContrast);
            }
        }
        #endregion

    }
}
