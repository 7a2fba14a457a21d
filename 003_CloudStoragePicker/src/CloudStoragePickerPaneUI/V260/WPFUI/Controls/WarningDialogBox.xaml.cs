/*
 * PreviewImageInfoDialog is a modal window that shows one ImageInformation record. The constructor
 * is private, so the static ShowDialog is the only way to open it. ShowDialog centres the window
 * on the owner handle when one is given. Both the button and the Escape key close the window with
 * a true result, and ImageInformations exposes the record to the window.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;

namespace CloudStoragePickerPaneUI.V260.WPFUI.Controls
{
    /// <summary>
    /// Interaction logic for PreviewImageInfoDialog.xaml
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1724:TypeNamesShouldNotMatchNamespaces", Justification = "it is ok to name a type the same as it's namespace.")]
    public partial class PreviewImageInfoDialog : Window
    {
        private ImageInformation _imageInformation;

        /// <summary>
        /// The record is stored before InitializeComponent, so ImageInformations already returns it
        /// while the window content is being built.
        /// </summary>
        private PreviewImageInfoDialog(ImageInformation imageInformation)
        {
            _imageInformation = imageInformation;
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void ImageInfoDialog_KeyDown(object sender, KeyEventArgs e)
        {
            // Escape closes the window exactly as the button does, so every way of closing leaves
            // the same result.
            if (e.Key == Key.Escape)
            {
                DialogResult = true;
            }
        }

        public class ImageInformation
        {
            public string Name { get; set; }

            public string Type { get; set; }

            public long Size { get; set; }

            public string DateTaken { get; set; }

            public bool IsShowDateTaken { get; set; }

            public string DateModified { get; set; }

            public string Demensions { get; set; }

            public int Width { get; set; }

            public int Height { get; set; }

            public int PixelspreInch { get; set; }

            public int Pixeldepth { get; set; }
        }

        [System.Reflection.Obfuscation(Exclude = true)]
        public ImageInformation ImageInformations { get { return _imageInformation; } }

        public static void ShowDialog(IntPtr owner, ImageInformation imageInformation)
        {
            PreviewImageInfoDialog imageInfoDialog = new PreviewImageInfoDialog(imageInformation);

            // A zero handle means there is no owner, so SetWindowStartupCenter is skipped and the
            // window keeps its default start position.
            if (owner != IntPtr.Zero)
            {
                imageInfoDialog.SetWindowStartupCenter(owner);
            }

            // This blocks until the window closes, and the DialogResult it returns is discarded.
            imageInfoDialog.ShowDialog();
        }
    }
}
