/*
 * Fills in a cloud entry's tooltip as it opens, using the row's data context and the bound
 * CurrentFolder. The text depends on the picker type and on whether the current folder is a search
 * or a virtual shared folder. It is kept in _infoTip for later openings, and file sizes go through
 * the shell byte-size formatter.
 */
using CloudStoragePicker;
using CloudStoragePicker.PickerEntry;
using CloudStoragePickerPaneUI.WPFUI.Model;
using CloudStorageService;
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using ToolTipTextBlock = CloudStoragePickerPaneUI.V260.WPFUI.Controls.ToolTipTextBlock;

namespace CloudStoragePickerPaneUI.WPFUI.Controls
{
	public class InfoTipTextBlock : ToolTipTextBlock
	{
		public static readonly DependencyProperty CurrentFolderProperty = DependencyProperty.Register("CurrentFolder", typeof(object), typeof(InfoTipTextBlock));

		public object CurrentFolder
		{
			get { return GetValue(CurrentFolderProperty); }
			set { SetValue(CurrentFolderProperty, value); }
		}

		/// <summary>
		/// Built once, on the first opening that yields text, and reused after that; a null result
		/// is tried again on the next opening.
		/// </summary>
		private string _infoTip;
		private readonly string PathFormat = @"{0}\";

		public InfoTipTextBlock()
		{
			ToolTipOpening += InfoTipTextBlock_ToolTipOpening;
		}

		private void InfoTipTextBlock_ToolTipOpening(object sender, ToolTipEventArgs e)
		{
			var item = ((FrameworkElement)sender).DataContext as WpfCloudEntry;

			// CurrentFolder must hold a WpfCloudFolder, since these casts throw for anything else.
			bool isShareSearch = ((WpfCloudEntry)CurrentFolder).Entry is VirtualSharedFilesFolder;
			bool isShare2MeSearch = ((WpfCloudEntry)CurrentFolder).Entry is VirtualShared2MeRootFolder;
			bool isSearch = ((WpfCloudFolder)CurrentFolder).IsSearchFolder;

			// Non-web pickers, and web pickers browsing the shared or shared-with-me virtual
			// folders, take this branch.
			if (item != null && (item.Picker.Type != PickerType.Web || isShareSearch || isShare2MeSearch))
			{
				if (_infoTip == null)
				{
					if (item.Picker.Type != PickerType.Web)
					{
						ILocalItem localItem = item.Entry.Entry as ILocalItem;
						_infoTip = (localItem != null) ? localItem.InfoTip : null;
						if (isSearch)
						{
							// A null local tip still yields the path line, with a leading line
							// break.
							_infoTip = _infoTip + "\n" + Properties.Resources.TOOLTIP_PATH + item.FullPath;
						}
					}
					else if (isShareSearch)
					{
						var file = item as WpfCloudFile;
						if (file != null)
						{
							_infoTip = string.Format(Properties.Resources.TOOLTIP_INFORMATION,
												item.Name,
												item.Type,
												StrFormatByteSize(file.Size),
												item.Time,
												StrEntryPath(item));
						}
					}
					else {
						var file = item as WpfCloudFile;
						if (file != null)
						{
							_infoTip = string.Format(Properties.Resources.TOOLTIP_SHARED2MEFILE,
												item.CloudServiceName,
												item.Type,
												StrFormatByteSize(file.Size),
												item.Time);
						}
						if (item as WpfCloudFolder != null)
						{
							_infoTip = string.Format(Properties.Resources.TOOLTIP_SHARED2MEFOLDER, item.CloudServiceName,
								item.Time);
						}
					}
				}

				if (_infoTip != null)
				{
					DetectTextWrapped();
					// Wrapped visible text is repeated at the top so the full name is readable,
					// except in the shared folder, whose format already includes the name.
					UpdateToolTip(TextWrapped && !isShareSearch ? Text + "\n" + _infoTip : _infoTip);
				}
			}

			// Web search results; a web item inside a shared virtual folder may already have
			// _infoTip set by the branch above, and then that text is shown.
			if (item != null && item.Picker.Type == PickerType.Web && isSearch)
			{
				if (_infoTip == null)
				{
					if (item as WpfCloudFile != null)
					{
						var file = item as WpfCloudFile;
						_infoTip = string.Format(Properties.Resources.TOOLTIP_INFORMATION,
												item.Name,
												item.Type,
												StrFormatByteSize(file.Size),
												item.Time,
												item.FullPath);
					}
					else if (item as WpfCloudFolder != null)
					{
						_infoTip = string.Format(Properties.Resources.TOOLTIP_FOLDER_INFORMATION, item.Name, item.FullPath);
					}
				}
				if (_infoTip != null)
					UpdateToolTip(_infoTip);
			}
		}

		private string StrEntryPath(WpfCloudEntry entry)
		{
			Picker picker = entry.Picker;
			// With more than one picker from the same creator, the account nickname tells them
			// apart, e.g. Work\; otherwise the service name is used.
			return string.Format(PathFormat,
				PickerManager.Instance.GetPickers(picker.PickerCreatorId).Length > 1
					? picker.AuthNickName
					: entry.Entry.ServiceName);
		}

		private string StrFormatByteSize(long size)
		{
			StringBuilder shlwapiBuffer = new StringBuilder(24);
			// The absolute value is formatted and the sign is restored after a zero (success)
			// return, so -2048 is formatted as 2048 and then gets a leading minus.
			try
			{
				//try to allow byte granularity for large file
				if (NativeMethods.StrFormatByteSizeEx(
					size < 0 ? -size : size, 
					1, 
					shlwapiBuffer, 
					24) == 0)
				{
					if (size < 0)
						shlwapiBuffer.Insert(0, '-');
					return shlwapiBuffer.ToString();
				}
			}
			catch (Exception) //skip error for win xp
			{
				// Fallback used only when the extended call throws; null is returned if both fail.
				if (NativeMethods.StrFormatByteSize(size, shlwapiBuffer, 24) == true)
				{
					return shlwapiBuffer.ToString();
				}
			}

			return null;
		}
	}
}
