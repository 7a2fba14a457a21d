using System.Reflection;

namespace CloudStoragePicker.V220.WPFUI.Model
{
    using System.Windows;
    using System.Windows.Interop;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;

    /// <summary>
    /// Row for a pinned file; its name and account text are fixed when it is created.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    class WpfPinEntry : ModelBase
    {

        private readonly CloudStoragePicker.PickerEntry.PinFileInfo _pinInfo;
        private readonly string _secondaryName;

        private ImageSource _icon;
        public ImageSource Icon
        {
            get
            {
                return _icon;
            }
            protected set
            {
                if (_icon != value)
                {
                    _icon = value;
                    Notify("Icon");
                }
            }
        }

        public WpfPinEntry(CloudStoragePicker.PickerEntry.PinFileInfo pinInfo)
        {
            _pinInfo = pinInfo;
            // Only pickers that allow multiple accounts get the bracketed account text, so
            // SecondaryName stays null otherwise.
            PickerCreator creator = PickerManager.Instance.GetPickerCreator(pinInfo.PickerCreatorId);
            if (creator != null && creator.SupportMultiAccount)
            {
                _secondaryName = string.Format("({0})", PickerManager.Instance.GetPickerDisplayInfo(pinInfo.PickerCreatorId, pinInfo.PickerAuthId, pinInfo.AuthNickName));
            }
            LoadIcon();
        }



        public string Name
        {
            get { return _pinInfo.Name; }
        }

        public string SecondaryName
        {
            get { return _secondaryName; }
        }

        public CloudStoragePicker.PickerEntry.PinFileInfo PinInfo
        {
            get { return _pinInfo; }
        }


        /// <summary>
        /// The icon comes from the picker type, not from the file, so all pins of one picker share
        /// an image.
        /// </summary>
        private void LoadIcon()
        {
            Icon = Imaging.CreateBitmapSourceFromHIcon(
                IconImages.GetPinnedIconFromPickerId(PinInfo.PickerCreatorId).Handle,
                Int32Rect.Empty,
                BitmapSizeOptions.FromEmptyOptions());
        }
    }
}
