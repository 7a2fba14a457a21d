using Microsoft.Win32;
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;

namespace CloudStoragePickerPaneUI.WPFUI.Controls
{
	/// <summary>
	/// HotKeyMessageBox.xaml 的互動邏輯
	/// </summary>
	public partial class HotKeyMessageBox : Window
	{
		// Registry
		private const string WzKey = @"Software\QuavoTor Computing\Quavotor\caution";

		private string _registerName = string.Empty;

		/// <summary>
		/// Starts true. Only the Yes/No buttons and Enter clear it, so closing by Esc or the title
		/// bar leaves the stored choice unchanged.
		/// </summary>
		private bool _isCancel = true;

		public HotKeyMessageBox()
		{
			InitializeComponent();
		}

		/// <summary>
		/// An empty title, checkbox text or registry name keeps the XAML default. The checkbox is
		/// Hidden, not Collapsed, so its row keeps its space.
		/// </summary>
		public HotKeyMessageBox(IntPtr owner, string content, SystemIcons icon, string title, bool isCheckBoxVis, string dontAskAgainText, string registerName) : this()
		{
			this.SetWindowStartupCenter(owner);
			contentText.Text = content;
			iconImage.Source = IconToImageConvert(icon);
			if (!string.IsNullOrEmpty(title))
				this.Title = title;
			askCheckBox.Visibility = isCheckBoxVis ? Visibility.Visible : Visibility.Hidden;
			if (!string.IsNullOrEmpty(dontAskAgainText))
				askCheckBox.Content = dontAskAgainText;
			if (!string.IsNullOrEmpty(registerName))
				_registerName = registerName;
		}

		#region Icon convert
		/// <summary>
		/// Maps this project's icon enum onto the System.Drawing icons. Any other value gives null
		/// and an empty image.
		/// </summary>
		private ImageSource IconToImageConvert(SystemIcons icon)
		{
			switch (icon)
			{
				case SystemIcons.Application:
					return IconToImageSource(System.Drawing.SystemIcons.Application);
				case SystemIcons.Asterisk:
					return IconToImageSource(System.Drawing.SystemIcons.Asterisk);
				case SystemIcons.Error:
					return IconToImageSource(System.Drawing.SystemIcons.Error);
				case SystemIcons.Exclamation:
					return IconToImageSource(System.Drawing.SystemIcons.Exclamation);
				case SystemIcons.Hand:
					return IconToImageSource(System.Drawing.SystemIcons.Hand);
				case SystemIcons.Information:
					return IconToImageSource(System.Drawing.SystemIcons.Information);
				case SystemIcons.Question:
					return IconToImageSource(System.Drawing.SystemIcons.Question);
				case SystemIcons.Warning:
					return IconToImageSource(System.Drawing.SystemIcons.Warning);
				case SystemIcons.WinLogo:
					return IconToImageSource(System.Drawing.SystemIcons.WinLogo);
				case SystemIcons.Shield:
					return IconToImageSource(System.Drawing.SystemIcons.Shield);
				default:
					return null;
			}
		}

		private ImageSource IconToImageSource(Icon icon)
		{
			var bitmapSource = System.Windows.Interop.Imaging.CreateBitmapSourceFromHIcon(icon.Handle, System.Windows.Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
			return bitmapSource;
		}
		#endregion

		#region Button event
		private void YesButton_Click(object sender, RoutedEventArgs e)
		{
			this._isCancel = false;
			DialogResult = true;
		}

		private void NoButton_Click(object sender, RoutedEventArgs e)
		{
			this._isCancel = false;
			DialogResult = false;
		}
		#endregion

		#region Static Show
		/// <summary>
		/// Create a message box which has check if the user sends the same message before (don’t ask again)
		/// </summary>
		/// <param name="content">Content string</param>
		/// <param name="icon">An icon that is showed at the upper left corner of the message box</param>
		/// <returns>DialogResult, Yes or No</returns>
		public static bool Show(IntPtr owner, string content, SystemIcons icon)
		{
			// The checkbox stays hidden and so unchecked, so answering here writes 0.
			var msgBox = new HotKeyMessageBox(owner, content, icon, null, false, null, null);

			// A stored nonzero value skips the dialog and returns false, whatever was answered
			// before.
			if (msgBox.CheckRegisterValue())
				return false;

			msgBox.ShowDialog();

			// Saves the checkbox state, not the Yes/No answer.
			msgBox.SetRegisterValue();

			return msgBox.DialogResult.GetValueOrDefault();
		}

		/// <summary>
		/// Create a message box which has check if the user sends the same message before (don’t ask again)
		/// </summary>
		/// <param name="content">Content string</param>
		/// <param name="icon">An icon that is showed at the upper left corner of the message box</param>
		/// <param name="registerName">Just for internal use. it records Register path of "don't show again"</param>
		/// <returns>DialogResult, Yes or No</returns>
		public static bool Show(IntPtr owner, string content, SystemIcons icon, string registerName, string dontAskAgainText = null, string title = null)
		{
			var msgBox = new HotKeyMessageBox(owner, content, icon, title, true, dontAskAgainText, registerName);

			if (msgBox.CheckRegisterValue())
				return false;

			msgBox.ShowDialog();

			msgBox.SetRegisterValue();

			return msgBox.DialogResult.GetValueOrDefault();
		}
		#endregion

		/// <summary>
		/// True only when the key exists and the value parses to an int other than 0 or -1. A
		/// missing or non-numeric value reads as 0, because TryParse zeroes its output on failure.
		/// </summary>
		private bool CheckRegisterValue()
		{
			bool retVal = false;
			using (RegistryKey rk = Registry.CurrentUser.OpenSubKey(WzKey, true))
			{
				if (rk != null)
				{
					int result = -1;
					int.TryParse(rk.GetValue(_registerName) as string, out result);
					if (result != -1)
						retVal = Convert.ToBoolean(result);
				}
			}

			return retVal;
		}

		private void SetRegisterValue()
		{
			if (this._isCancel) // The user canceled the message. Thus, registry must not be changed
				return;

			// The key is never created here. If it is absent, the choice is not saved.
			using (RegistryKey rk = Registry.CurrentUser.OpenSubKey(WzKey, true))
			{
				if (rk != null)
				{
					// Checked writes "1". Unchecked or indeterminate writes "0".
					rk.SetValue(_registerName, Convert.ToInt32((bool?)this.askCheckBox.IsChecked).ToString());
				}
			}
		}

		#region Hot key support
		private void Window_KeyDown(object sender, KeyEventArgs e)
		{
			// With Alt held, WPF reports Key.System and puts the real key in SystemKey.
			Key key = e.Key == Key.System ? e.SystemKey : e.Key;

			// Esc leaves _isCancel set, so it counts as a cancel and nothing is written.
			if (key == Key.Escape) // Esc
			{
				DialogResult = false;
				Close();
			}
			else if (key == Key.Return) // Enter
			{
				this._isCancel = false;
				DialogResult = true;
				Close();
			}

			e.Handled = true;
		}

		private void Window_Loaded(object sender, RoutedEventArgs e)
		{
			// Set default button focus to YES button
			yesBtn.Focus();
		}
		#endregion
	}
}
