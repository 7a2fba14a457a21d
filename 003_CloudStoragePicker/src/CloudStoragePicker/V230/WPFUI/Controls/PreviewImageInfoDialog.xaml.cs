/*
 * Shows a modal window describing one image. Callers go through the static ShowDialog, because the
 * constructor is private. It stores the data first, centres the window on the given owner handle
 * when there is one, and then blocks until the window closes. Both the button handler and the
 * Escape key close it by setting DialogResult to true.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Reflection;
namespace CloudStoragePicker.V230.WPFUI.Controls
{
    public partial class PreviewImageInfoDialog : Window
    {
        #region Variable declaration
        private ImageInformation _imageInformation;
        #endregion
        #region Constructors
        private PreviewImageInfoDialog(ImageInformation imageInformation)
        {
            // Stored before InitializeComponent runs, so the property already holds the data while
            // the window's markup loads.
            _imageInformation = imageInformation;
            InitializeComponent();
        }
        #endregion
        #region Private Methodss
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult on a window opened with ShowDialog closes it.
            this.DialogResult = true;
        }
        private void ImageInfoDialog_KeyDown(object sender, KeyEventArgs e)
        {
            // Escape closes the window exactly as the button does, so both ways of leaving give
            // the same result.
            if (e.Key == Key.Escape)
            {
                this.DialogResult = true;
            }
        }
        #endregion
        #region Public Property
        [Obfuscation(Exclude=true)]
        public ImageInformation ImageInformations
        {
            get
            {
                return _imageInformation;
            }
        }
        #endregion
        #region Public Methods
        /// <summary>
        /// Show the image information dialog
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="imageInformation"></param>
        public static void ShowDialog(IntPtr owner, ImageInformation imageInformation)
        {
            PreviewImageInfoDialog dlg = new PreviewImageInfoDialog(imageInformation);
            // IntPtr.Zero means no owner, and then the window keeps its default startup position.
            if(owner != IntPtr.Zero)
            {
                SetWindowStartupCenterExtension.SetWindowStartupCenter(dlg, owner);
            }
            // This blocks until the window closes, and its result is discarded because this method
            // returns nothing.
            dlg.ShowDialog();
        }
        #endregion
        #region CLASS ImageInformation
        /// <summary>
        /// Holds the values with no checks. Demensions is a string next to the separate Width and
        /// Height, and nothing here keeps them in agreement.
        /// </summary>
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
        #endregion
    }
}
