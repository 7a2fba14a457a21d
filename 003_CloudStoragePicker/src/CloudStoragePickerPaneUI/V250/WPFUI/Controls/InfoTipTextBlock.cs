/*
 * Shows a tooltip for a cloud picker entry, extending ToolTipTextBlock. The constructor hooks
 * ToolTipOpening. Its handler reads the entry from the sender's DataContext and the folder from
 * the CurrentFolder dependency property, then picks the text: either a local item's own info tip
 * or a formatted summary of name, type, size, time and path. The text is built at most once per
 * control, kept in _infoTip and passed to UpdateToolTip. StrFormatByteSize and StrEntryPath supply
 * the size and location parts of that summary.
 */
using System.Text;
using System.Windows;
using System.Windows.Controls;
using CloudStoragePicker;
using CloudStorageService;
using CloudStoragePickerPaneUI.Properties;
using CloudStoragePickerPaneUI.V250.WPFUI.Model;
using System;
using ToolTipTextBlock = CloudStoragePickerPaneUI.V260.WPFUI.Controls.ToolTipTextBlock;
using PickerEntry = CloudStoragePicker.PickerEntry;

namespace CloudStoragePickerPaneUI.V250.WPFUI.Controls
{
    public class InfoTipTextBlock : ToolTipTextBlock
    {
        /// <summary>
        /// Appends a backslash to a location name, so a service named Files becomes Files\.
        /// </summary>
        private readonly string PathFormat = @"{0}\";

        public InfoTipTextBlock()
        {
            ToolTipOpening += InfoTipTextBlock_ToolTipOpening;
        }

        public object CurrentFolder
        {
            get => GetValue(CurrentFolderProperty);
            set => SetValue(CurrentFolderProperty, value);
        }

        public static readonly DependencyProperty CurrentFolderProperty =
            DependencyProperty.Register("CurrentFolder", typeof(object),
                typeof(InfoTipTextBlock));

        /// <summary>
        /// Cached tooltip text. Once it is non-null it is reused on every later opening of this
        /// control and never rebuilt.
        /// </summary>
        private string _infoTip;

        private void InfoTipTextBlock_ToolTipOpening(object sender, ToolTipEventArgs e)
        {
            var entry = ((FrameworkElement) sender).DataContext as WpfCloudEntry;
            // CurrentFolder is read with direct casts, so it must be set before any tooltip opens.
            var isSharedFilesFolder =
                ((WpfCloudEntry) CurrentFolder).Entry is PickerEntry.VirtualSharedFilesFolder;
            var isSearchFolder = ((WpfCloudFolder) CurrentFolder).IsSearchFolder;
            if (entry != null && (entry.Picker.Type != PickerType.SearchPicker || isSharedFilesFolder))
            {
                if (_infoTip == null)
                {
                    if (entry.Picker.Type != PickerType.SearchPicker)
                    {
                        _infoTip = entry.Entry.Entry is ILocalItem localItem
                            ? localItem.InfoTip
                            : null;
                        if (isSearchFolder)
                        {
                            // String concatenation treats a null info tip as empty, so in that
                            // case the text starts with the newline before the path line.
                            _infoTip = _infoTip + "\n" + Properties.Resources.TOOLTIP_PATH + entry.FullPath;
                        }
                    }
                    else
                    {
                        // Folders in the shared-files view get no text here, so their tooltip is
                        // left as it was.
                        if (entry is WpfCloudFile file)
                        {
                            _infoTip = string.Format(Properties.Resources.TOOLTIP_INFORMATION,
                                entry.Name,
                                entry.Type,
                                StrFormatByteSize(file.Size),
                                entry.Time,
                                StrEntryPath(entry)
                            );
                        }
                    }
                }

                if (_infoTip != null)
                {
                    // When the block's text is wrapped, the visible text is repeated above the
                    // info tip, except in the shared-files folder.
                    UpdateToolTip(TextWrapped && !isSharedFilesFolder
                        ? Text + "\n" + _infoTip
                        : _infoTip);
                }
            }

            // Search results inside a search folder show the entry's full path rather than the
            // picker location used above.
            if (entry != null && entry.Picker.Type == PickerType.SearchPicker && isSearchFolder)
            {
                if (_infoTip == null)
                {
                    if (entry is WpfCloudFile file)
                    {
                        _infoTip = string.Format(Properties.Resources.TOOLTIP_INFORMATION, entry.Name, entry.Type,
                            StrFormatByteSize(file.Size), entry.Time, entry.FullPath);
                    }
                    else if (entry is WpfCloudFolder)
                    {
                        _infoTip = string.Format(Properties.Resources.TOOLTIP_FOLDER_INFORMATION, entry.Name, entry.FullPath);
                    }
                }

                if (_infoTip != null)
                    UpdateToolTip(_infoTip);
            }
        }

        private string StrEntryPath(WpfCloudEntry entry)
        {
            var picker = entry.Picker;
            // The account nickname is used only when more than one picker comes from the same
            // creator and so needs telling apart. With a single picker the service name is used.
            return string.Format(
                PathFormat,
                PickerManager.Instance.GetPickers(picker.PickerCreatorId).Length > 1
                    ? picker.AuthNickName
                    : entry.Entry.ServiceName);
        }

        private string StrFormatByteSize(long size)
        {
            var sb = new StringBuilder(24);
            try
            {
                // The size is formatted as a magnitude, and a minus sign is put in front
                // afterwards for negative input. A zero return is treated as success.
                if (NativeMethods.StrFormatByteSizeEx(
                        size < 0 ? -size : size,
                        1,
                        sb,
                        24
                    ) == 0)
                {
                    if (size < 0) sb.Insert(0, '-');
                    return sb.ToString();
                }
            }
            catch
            {
                // If the extended call throws, the older API is tried with the signed size and the
                // same 24-character buffer. Null is returned when neither call produces text.
                if (NativeMethods.StrFormatByteSize(size, sb, 24))
                    return sb.ToString();
            }

            return null;
        }
    }
}
