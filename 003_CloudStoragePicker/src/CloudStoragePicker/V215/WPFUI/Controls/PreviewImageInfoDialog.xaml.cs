/*
 * A modal WPF window that displays the properties of an image. Callers go through the static
 * ShowDialog method, because the constructor is private. That method builds the window around an
 * ImageInformation object, which the window exposes read-only through ImageInformations. Clicking
 * the button or pressing Escape sets DialogResult to true, which closes the window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CloudStoragePicker.V215.WPFUI.Controls
{
    /// <summary>
    /// PreviewImageInfoDialog.xaml の相互作用ロジック
    /// </summary>
    public partial class PreviewImageInfoDialog : Window
    {
        #region Field
        private PreviewImageInfoDialog.ImageInformation _imageInformation;
        #endregion

        #region Constructor
        private PreviewImageInfoDialog(PreviewImageInfoDialog.ImageInformation imageInformation)
        {
            // The object is stored before InitializeComponent, so it is already set while the XAML
            // content is being built.
            _imageInformation = imageInformation;

            InitializeComponent();
        }
        #endregion
        #region Event
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult on a window opened with ShowDialog closes it.
            this.DialogResult = true;
        }

        private void ImageInfoDialog_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                // Escape closes the window with the same true result as the button; no key
                // produces false.
                this.DialogResult = true;
            }
        }
        #endregion

        #region AccessorMethod
        [System.Reflection.Obfuscation(Exclude = true)]
        public PreviewImageInfoDialog.ImageInformation ImageInformations
        {
            get { return this._imageInformation; }
        }
        #endregion
        #region CommonMethod
        /// <summary>
        /// ダイアログを表示する。
        /// </summary>
        /// <param name="owner">親ウィンドウのハンドル</param>
        /// <param name="imageInformation">表示する情報</param>
        public static void ShowDialog(IntPtr owner, PreviewImageInfoDialog.ImageInformation imageInformation)
        {
            PreviewImageInfoDialog imageInfoDialog = new PreviewImageInfoDialog(imageInformation);
            // A zero handle skips SetWindowStartupCenter, and the window keeps its default startup
            // position.
            if (owner != IntPtr.Zero)
            {
                imageInfoDialog.SetWindowStartupCenter(owner);
            }
            // This call blocks until the window closes, and its result is discarded.
            imageInfoDialog.ShowDialog();
        }

        /// <summary>
        /// A plain property bag with no validation, so any value the caller sets reaches the window
        /// unchanged.
        /// </summary>
        public class ImageInformation
        {
            public string Name
            {
                get;
                set;
            }
            public string Type
            {
                get;
                set;
            }
            public long Size
            {
                get;
                set;
            }
            public string DateModified
            {
                get;
                set;
            }
            public string Demensions
            {
                get;
                set;
            }
            public int Width
            {
                get;
                set;
            }
            public int Height
            {
                get;
                set;
            }
            public int PixelspreInch
            {
                get;
                set;
            }
            public int Pixeldepth
            {
                get;
                set;
            }
        }
        #endregion
    }
}
