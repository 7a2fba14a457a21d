/*
 * A modal notification window whose buttons each record a NotificationResult in Result before
 * closing, and NormalNotification reads Result after ShowDialog returns. It shows the data's icon
 * and, when the action has finished, relabels the ignore button.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using GalroVel.View;
using GalroVel.WinForms;

namespace GalroVel.Notifications
{
	/// <summary>
	/// Interaction logic for NotificationWindow.xaml
	/// </summary>
	public partial class NotificationWindow : BaseWindow
	{
		/// <summary>
		/// Starts as Unknown, so closing the window in any way other than the action buttons
		/// reports no choice.
		/// </summary>
		public NotificationResult? Result { get; protected set; } = NotificationResult.Unknown;
		public NotificationWindow(NotificationData data)
		{
			this.DataContext = data;
			InitializeComponent();

			if (null != data.Icon)
			{
				ToolIcon.Source = Imaging.CreateBitmapSourceFromHIcon(data.Icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
			}
			if (data.ActionFinish)
			{
				ignoreButton.Content = Properties.Resources.NOTIFICATION_OK;
			}
		}

		private void notificationWindow_Loaded(object sender, RoutedEventArgs e)
		{
			Keyboard.Focus(takeActionButton);
			var margin = 10;
			var rect = SystemParameters.WorkArea;
			// Places the window at the bottom right of the work area. For example, a 1920-wide
			// area with a 360-wide window and the 10-pixel margin gives Left 1550.
			Left = rect.Width - this.ActualWidth - margin;
			Top = rect.Height - this.ActualHeight - margin;

			Microsoft.Win32.SystemEvents.UserPreferenceChanging += new Microsoft.Win32.UserPreferenceChangingEventHandler(UserPreferenceChanging);
			if (SystemParameters.HighContrast)
			{
				SetHighContrastTheme(SystemParameters.HighContrast);
			}
		}

		private void Close_Click(object sender, RoutedEventArgs e)
		{
			this.DialogResult = false;
			this.Result = NotificationResult.Unknown;
			Close();
		}

		private void TakeAction_Click(object sender, RoutedEventArgs e)
		{
			this.DialogResult = true;
			this.Result = NotificationResult.TakeAction;
			Close();
		}

		private void Ignore_Click(object sender, RoutedEventArgs e)
		{
			this.DialogResult = false;
			this.Result = NotificationResult.Ignore;
			Close();
		}

		private void Disable_Click(object sender, RoutedEventArgs e)
		{
			this.DialogResult = false;
			this.Result = NotificationResult.Disable;
			Close();
		}
	}
}
