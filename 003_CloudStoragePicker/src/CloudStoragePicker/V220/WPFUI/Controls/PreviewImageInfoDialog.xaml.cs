/*
 * Shows a modal window holding one image's metadata: the static ShowDialog builds it, the private
 * constructor stores the ImageInformation that the ImageInformations property returns, and
 * clicking the button or pressing Escape closes it.
 */
#nullable disable
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CloudStoragePicker.V220.WPFUI.Controls
{
	public partial class PreviewImageInfoDialog : Window
	{
		#region Variables

		private PreviewImageInfoDialog.ImageInformation _imageInformation;

		#endregion

		#region Constructor

		private PreviewImageInfoDialog(PreviewImageInfoDialog.ImageInformation imageInformation)
		{
			// The field is set before InitializeComponent, so ImageInformations already returns
			// the value while the components are being built.
			this._imageInformation = imageInformation;
			this.InitializeComponent();
		}

		#endregion

		#region Events

		private void Button_Click(object sender, RoutedEventArgs e)
		{
			// Setting DialogResult on a window opened with ShowDialog closes it; both close paths
			// use true.
			this.DialogResult = true;
		}

		private void ImageInfoDialog_KeyDown(object sender, KeyEventArgs e)
		{
			// Keys other than Escape are ignored.
			if (e.Key == Key.Escape)
			{
				this.DialogResult = true;
			}
		}
		#endregion

		#region Properties

		[System.Reflection.Obfuscation(Exclude = true)]
		public PreviewImageInfoDialog.ImageInformation ImageInformations
		{
			get { return this._imageInformation; }
		}

		#endregion

		#region Public Methods

		public static void ShowDialog(IntPtr owner, PreviewImageInfoDialog.ImageInformation imageInformation)
		{
			PreviewImageInfoDialog dialog = new PreviewImageInfoDialog(imageInformation);
			// With a zero handle no centering call is made, and the window keeps its default
			// startup position.
			if (owner != IntPtr.Zero)
			{
				dialog.SetWindowStartupCenter(owner);
			}

			// Blocks until the window closes; the returned result is discarded.
			dialog.ShowDialog();
		}

		#endregion

		#region Classes

		public class ImageInformation
		{
			public string Name { get; set; }
			public string Type { get; set; }
			public long Size { get; set; }
			public string DateModified { get; set; }
			public string Demensions { get; set; }
			public int Width { get; set; }
			public int Height { get; set; }
			public int PixelspreInch { get; set; }
			public int Pixeldepth { get; set; }
		}

		#endregion
	}
}
