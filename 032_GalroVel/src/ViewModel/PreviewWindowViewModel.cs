/*
 * Holds the bindable state of the preview window: whether a preview is ready, supported or an
 * image, plus the item title and the window title. Each property raises a change notification
 * through Notify only when its value actually changes. PreviewViewModel sets IsPreviewSupported to
 * true each time it opens the window and sets IsPreviewReady to false before a cloud download.
 */
using System.Reflection;
using System.Windows;

using GalroVel.Model;
using GalroVel.Commands;
using GalroVel.Properties;

namespace GalroVel.ViewModel
{
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class PreviewWindowViewModel : ModelBase
    {
        ///
        /// Indicates whether the selected item is ready for preview.
        /// 
        [Obfuscation(Exclude = true)]
        public bool IsPreviewReady
        {
            get
            {
                return _isPreparingPreview;
            }
            set
            {
                if (_isPreparingPreview != value)
                {
                    _isPreparingPreview = value;
                    Notify("IsPreviewReady");
                }
            }
        }

        /// <summary>
        /// Backing field of IsPreviewReady despite its name. It is false by default, so a new
        /// window starts as not ready.
        /// </summary>
        private bool _isPreparingPreview = false;

        ///
        /// Indicates whether the selected item can be previewed.
        /// 
        [Obfuscation(Exclude = true)]
        public bool IsPreviewSupported
        {
            get
            {
                return _isPreviewable;
            }
            set
            {
                if (_isPreviewable != value)
                {
                    _isPreviewable = value;
                    Notify("IsPreviewSupported");
                }
            }
        }

        /// <summary>
        /// Backing field of IsPreviewSupported; it stays false until the preview button sets it.
        /// </summary>
        private bool _isPreviewable = false;

        ///
        /// True if the selected item is an image
        /// 
        [Obfuscation(Exclude = true)]
        public bool IsPreviewingImage
        {
            get
            {
                return _isPreviewingImage;
            }
            set
            {

                if (_isPreviewingImage != value)
                {
                    _isPreviewingImage = value;
                    Notify("IsPreviewingImage");
                }
            }
        }

        /// <summary>
        /// Backing field of IsPreviewingImage; it starts false because a bool field defaults to
        /// false.
        /// </summary>
        private bool _isPreviewingImage;

        [Obfuscation(Exclude = true)]
        public string PreviewTitle
        {
            get
            {
                return _previewTitle;
            }
            // PreviewViewModel sets this to the selected entry's Name before a cloud download.
            set
            {
                if (_previewTitle != value)
                {
                    _previewTitle = value;
                    Notify("PreviewTitle");
                }
            }
        }

        private string _previewTitle;

        /// <summary>
        /// Title of the window itself, kept separate from PreviewTitle.
        /// </summary>
        [Obfuscation(Exclude = true)]
        public string PreviewWindowTitle
        {
            get
            {
                return _previewWindowTitle;
            }
            set
            {
                if (_previewWindowTitle != value)
                {
                    _previewWindowTitle = value;
                    Notify("PreviewWindowTitle");
                }
            }
        }

        private string _previewWindowTitle;
    }
}
