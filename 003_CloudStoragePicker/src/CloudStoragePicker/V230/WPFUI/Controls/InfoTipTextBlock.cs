/*
 * Builds an item's tooltip text only when the tooltip opens, reading the entry from the sender's
 * DataContext. CurrentFolder decides whether the shared-files folder rules apply. Pickers that are
 * not file-open pickers take the text from the item's own info tip. In file-open pickers, files
 * get text composed from name, type, formatted size, time and a service path.
 */
using System.Text;
using System.Windows;
using System.Windows.Controls;
using CloudStoragePicker.V230.WPFUI.Model;

namespace CloudStoragePicker.V230.WPFUI.Controls
{
    public class InfoTipTextBlock : ToolTipTextBlock
    {
        public static readonly DependencyProperty CurrentFolderProperty =
            DependencyProperty.Register("CurrentFolder", typeof (object), typeof (InfoTipTextBlock));

        private readonly string PathFormat = @"{0}\";

        /// <summary>
        /// Cached tooltip text. It stays null when no text could be produced, and then it is
        /// rebuilt on the next opening.
        /// </summary>
        private string _infoTip;

        public InfoTipTextBlock()
        {
            ToolTipOpening += InfoTipTextBlock_ToolTipOpening;
        }

        public object CurrentFolder
        {
            get { return GetValue(CurrentFolderProperty); }
            set { SetValue(CurrentFolderProperty, value); }
        }

        private void InfoTipTextBlock_ToolTipOpening(object sender, ToolTipEventArgs e)
        {
            WpfCloudEntry geiEntry = (sender as FrameworkElement).DataContext as WpfCloudEntry;
            bool isSharedFolder = ((WpfCloudEntry)CurrentFolder).Entry is CloudStoragePicker.PickerEntry.VirtualSharedFilesFolder;
            // Tooltips are built only for entries outside file-open pickers, or for any entry
            // while the current folder is the shared-files folder.
            if (geiEntry != null &&
                (geiEntry.Picker.Type != PickerType.FileOpenPicker || isSharedFolder))
            {
                if (_infoTip == null)
                {
                    if (geiEntry.Picker.Type != PickerType.FileOpenPicker)
                    {
                        CloudStorageService.ILocalItem localItem = geiEntry.Entry.Entry as CloudStorageService.ILocalItem;
                        _infoTip = localItem != null ? localItem.InfoTip : null;
                    }
                    else
                    {
                        // Entries that are not WpfCloudFile get no composed text.
                        WpfCloudFile file = geiEntry as WpfCloudFile;
                        if (file != null)
                        {
                            _infoTip = string.Format(CloudStoragePickerPaneUI.Properties.Resources.TOOLTIP_INFORMATION,
                                                     geiEntry.Name,
                                                     geiEntry.Type,
                                                     StrFormatByteSize(file.Size),
                                                     geiEntry.Time,
                                                     StrEntryPath(geiEntry));
                        }
                    }
                }

                if (_infoTip != null)
                    UpdateToolTip(TextWrapped && !isSharedFolder ? (Text + "\n" + _infoTip) : _infoTip);
            }
        }

        private string StrEntryPath(WpfCloudEntry entry)
        {
            Picker picker = entry.Picker;
            return string.Format(PathFormat,
                                 PickerManager.Instance.GetPickers(picker.PickerCreatorId).Length > 1
                                     ? picker.AuthNickName
                                     : entry.Entry.ServiceName);
        }

        private string StrFormatByteSize(long size)
        {
            StringBuilder sb = new StringBuilder(24);
            try
            {
                // Formats the magnitude and treats a zero return as success. A negative size then
                // gets its minus sign put back in front.
                if (NativeMethods.StrFormatByteSizeEx((size < 0) ? -size : size, 1, sb, 24) == 0)
                {
                    if (size < 0)
                        sb.Insert(0, '-');

                    return sb.ToString();
                }
            }
            catch
            {
                // Runs only when the first call throws. A nonzero return without an exception
                // skips this and yields null.
                if (NativeMethods.StrFormatByteSize(size, sb, 24))
                    return sb.ToString();
            }

            return null;
        }
    }
}
