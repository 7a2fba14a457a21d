/*
 * Text block whose tooltip shows details about the cloud entry it is bound to; the text is built
 * when the tooltip first opens and cached in _infoTip. The content depends on the picker type and
 * on the bound CurrentFolder. Regular pickers use the item's own InfoTip. The PasteTo picker shows
 * formatted type, size, time or path details only inside the virtual shared-files folder, the
 * shared-with-you root or a search folder. Sizes go through the shell byte-size helpers, and the
 * final text is passed to UpdateToolTip.
 */
using System.Windows;
using System.Windows.Controls;
using System.Text;
using CloudStoragePickerPaneUI.V260.WPFUI.Model;
using CloudStoragePicker;
using CloudStoragePickerPaneUI.Properties;
using CloudStorageService;
using PickerEntry = CloudStoragePicker.PickerEntry;

namespace CloudStoragePickerPaneUI.V260.WPFUI.Controls
{
    public class InfoTipTextBlock : ToolTipTextBlock
    {
        /// <summary>
        /// Built on the first tooltip opening and reused afterwards; nothing here resets it, so a
        /// later change of DataContext does not rebuild it.
        /// </summary>
        private string _infoTip;
        public object CurrentFolder
        {
            get { return GetValue(CurrentFolderProperty); }
            set { SetValue(CurrentFolderProperty, value); }
        }
        /// <summary>
        /// Must hold a WpfCloudFolder whenever a tooltip opens, because the handler casts it to
        /// that type.
        /// </summary>
        public static readonly DependencyProperty CurrentFolderProperty =
            DependencyProperty.Register("CurrentFolder", typeof(object), typeof(InfoTipTextBlock));
        private readonly string PathFormat = @"{0}\";
        public InfoTipTextBlock()
        {
            ToolTipOpening += InfoTipTextBlock_ToolTipOpening;
        }
        private void InfoTipTextBlock_ToolTipOpening(object sender, ToolTipEventArgs e)
        {
            // The bound item; when it is not a WpfCloudEntry, both branches below are skipped and
            // the tooltip is left as it is.
            var entry = (sender as FrameworkElement).DataContext as WpfCloudEntry;
            //Paste To指定dialog,虚拟共享文件夹下条目，以详细模式显示信息，指定目录下条目提示详细信息
            bool isVSFFolder = ((WpfCloudEntry)CurrentFolder).Entry is PickerEntry.VirtualSharedFilesFolder;
            bool isSharedWithYou = ((WpfCloudEntry)CurrentFolder).Entry is PickerEntry.VirtualShared2MeRootFolder;
            bool isSearch = ((WpfCloudFolder)CurrentFolder).IsSearchFolder;
            // First branch covers all non-PasteTo pickers, plus PasteTo items inside the
            // shared-files folder or the shared-with-you root.
            if (entry != null && (entry.Picker.Type != PickerType.PasteTo || isVSFFolder || isSharedWithYou))
            {
                if (_infoTip == null)
                {
                    if (entry.Picker.Type != PickerType.PasteTo)
                    {
                        // Items that are not ILocalItem give null here; during a search the
                        // concatenation below treats null as empty, so the tip still gets the path
                        // line.
                        _infoTip = (entry.Entry.Entry as ILocalItem)?.InfoTip;
                        if (isSearch)
                        {
                            _infoTip = _infoTip + "\n" + CloudStoragePickerPaneUI.Properties.Resources.TOOLTIP_PATH + entry.FullPath;
                        }
                    }
                    else if (isVSFFolder)
                    {
                        var file = entry as WpfCloudFile;
                        if (file != null)
                        {
                            // Only WpfCloudFile is formatted, so folders in the shared-files
                            // folder get no tip.
                            _infoTip = string.Format(CloudStoragePickerPaneUI.Properties.Resources.TOOLTIP_INFORMATION, entry.Name, entry.Type, StrFormatByteSize(file.Size), entry.Time,StrEntryPath(entry) );
                        }
                    }
                    else
                    {
                        var file = entry as WpfCloudFile;
                        if (file != null)
                        {
                            _infoTip = string.Format(CloudStoragePickerPaneUI.Properties.Resources.TOOLTIP_SHARED2MEFILE,entry.CloudServiceName, entry.Type, StrFormatByteSize(file.Size), entry.Time);
                        }
                        // Checked after the file case; a WpfCloudFolder gets the folder format
                        // with service name and time only.
                        if (entry is WpfCloudFolder)
                        {
                            _infoTip = string.Format(CloudStoragePickerPaneUI.Properties.Resources.TOOLTIP_SHARED2MEFOLDER, entry.CloudServiceName, entry.Time);
                        }
                    }
                }
                if (_infoTip != null)
                {
                    // When the text is wrapped, the visible text is repeated above the details,
                    // except in the shared-files folder.
                    UpdateToolTip((TextWrapped && !isVSFFolder) ? (Text + "\n" + _infoTip) : _infoTip);
                }
            }

            // Second branch covers PasteTo inside a search folder; a tip already cached from an
            // earlier opening is shown again as it is.
            if (entry != null && entry.Picker.Type == PickerType.PasteTo && isSearch)
            {
                if (_infoTip == null)
                {
                    if (entry is WpfCloudFile)
                    {
                        var file = entry as WpfCloudFile;
                        _infoTip = string.Format(CloudStoragePickerPaneUI.Properties.Resources.TOOLTIP_INFORMATION, entry.Name, entry.Type, StrFormatByteSize(file.Size), entry.Time, entry.FullPath);
                    }
                    else if (entry is WpfCloudFolder)
                    {
                        _infoTip = string.Format(CloudStoragePickerPaneUI.Properties.Resources.TOOLTIP_FOLDER_INFORMATION, entry.Name, entry.FullPath);
                    }

                }
                if (_infoTip != null)
                {
                    UpdateToolTip(_infoTip);
                }
            }
        }

        /// <summary>
        /// Uses the account nickname when more than one picker shares this picker's creator id, and
        /// the service name otherwise. For example, two accounts under one creator id give the
        /// nickname followed by a backslash.
        /// </summary>
        private string StrEntryPath(WpfCloudEntry entry)
        {
            var picker = entry.Picker;
            return string.Format(PathFormat, (PickerManager.Instance.GetPickers(picker.PickerCreatorId).Length > 1
                ? picker.AuthNickName
                : entry.Entry.ServiceName));
        }
        /// <summary>
        /// Formats the absolute value with StrFormatByteSizeEx into a 24-character buffer and, on a
        /// result of 0 (success), puts back a leading minus for negative sizes. StrFormatByteSize
        /// is used only if that call throws. A nonzero result or a failed fallback returns null,
        /// which string.Format shows as empty.
        /// </summary>
        private string StrFormatByteSize(long size)
        {
            var sb = new StringBuilder(24);
            try
            {
                if (NativeMethods.StrFormatByteSizeEx(size < 0L ? -size : size, 1, sb, 24) == 0)
                {
                    if (size < 0L)
                    {
                        sb.Insert(0, '-');
                    }
                    return sb.ToString();
                }
            }
            catch
            {
                if (NativeMethods.StrFormatByteSize(size, sb, 24))
                {
                    return sb.ToString();
                }
            }

            return null;
        }
    }
}
