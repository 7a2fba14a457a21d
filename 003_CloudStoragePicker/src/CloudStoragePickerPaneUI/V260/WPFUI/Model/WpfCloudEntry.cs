using System;
using System.Threading.Tasks;
using System.Windows.Media;
using CloudStoragePicker;

namespace CloudStoragePickerPaneUI.V260.WPFUI.Model
{
    /// <summary>
    /// An entry of this version's file pane: V250's entry (names, icons, dates, attributes,
    /// support flags of the picker entry), moved into this version's folders, with the service an
    /// entry shared with the user comes from.
    /// </summary>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public abstract class WpfCloudEntry : V250.WPFUI.Model.WpfCloudEntry
    {
        private string _cloudServiceName;
        private ImageSource _cloudServiceSmallIcon;

        protected WpfCloudEntry()
        {
        }

        protected WpfCloudEntry(IPickerEntry entry)
            : base(entry)
        {
        }

        /// <summary>
        /// The account or service an entry of the Shared with me folder belongs to (empty for the others).
        /// </summary>
        public string CloudServiceName
        {
            get { return _cloudServiceName; }
            set
            {
                _cloudServiceName = value;
                Notify("CloudServiceName");
            }
        }

        public ImageSource CloudServiceSmallIcon
        {
            get { return _cloudServiceSmallIcon; }
            set
            {
                _cloudServiceSmallIcon = value;
                Notify("CloudServiceSmallIcon");
            }
        }

        public virtual Task Move(WpfCloudFolder folder)
        {
            throw new NotSupportedException();
        }
    }
}
