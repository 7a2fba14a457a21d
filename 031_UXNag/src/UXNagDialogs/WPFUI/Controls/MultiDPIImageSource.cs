/*
 * Serves as a checkbox image source that stores a checked flag and overrides two loaders. Each
 * loader maps a requested pixel size to the matching checked or unchecked bitmap from the project
 * resources.
 */
using System.Drawing;
using UXNag.Properties;
using UXNag.Utils;

namespace UXNag.UXNagDialogs.WPFUI.Controls
{
    public class MultiDPIImageSource : BaseMultiDPIImageSource
    {
        public MultiDPIImageSource(bool isChecked)
        {
            // _isChecked is a field of the base class that records which state this source
            // represents.
            _isChecked = isChecked;
        }

        protected override Image LoadCheckedImage(int select)
        {
            // Bitmaps exist only for the eight sizes 16, 20, 24, 32, 40, 48, 64 and 80. Any other
            // value, such as 28, returns null rather than the nearest size.
            switch (select)
            {
                case 16:
                    return UXNag.Properties.Resources.CheckBoxChecked16;
                case 20:
                    return UXNag.Properties.Resources.CheckBoxChecked20;
                case 24:
                    return UXNag.Properties.Resources.CheckBoxChecked24;
                case 32:
                    return UXNag.Properties.Resources.CheckBoxChecked32;
                case 40:
                    return UXNag.Properties.Resources.CheckBoxChecked40;
                case 48:
                    return UXNag.Properties.Resources.CheckBoxChecked48;
                case 64:
                    return UXNag.Properties.Resources.CheckBoxChecked64;
                case 80:
                    return UXNag.Properties.Resources.CheckBoxChecked80;
                default:
                    return null;
            }
        }

        protected override Image LoadUnCheckedImage(int select)
        {
            // This uses the same size table as the checked images, so both states exist at
            // identical sizes and an unsupported size yields null for both.
            switch (select)
            {
                case 16:
                    return UXNag.Properties.Resources.CheckBoxUnchecked16;
                case 20:
                    return UXNag.Properties.Resources.CheckBoxUnchecked20;
                case 24:
                    return UXNag.Properties.Resources.CheckBoxUnchecked24;
                case 32:
                    return UXNag.Properties.Resources.CheckBoxUnchecked32;
                case 40:
                    return UXNag.Properties.Resources.CheckBoxUnchecked40;
                case 48:
                    return UXNag.Properties.Resources.CheckBoxUnchecked48;
                case 64:
                    return UXNag.Properties.Resources.CheckBoxUnchecked64;
                case 80:
                    return UXNag.Properties.Resources.CheckBoxUnchecked80;
                default:
                    return null;
            }
        }
    }
}
