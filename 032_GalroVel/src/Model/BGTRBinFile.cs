/*
 * Represents one item in the recycle bin and wraps the shell item it came from. Its size is read
 * from that shell item on first use, and the size then places the item in a named size group.
 */
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using GalroVel.Common;
using GalroVel.CommonUtils;
using GalroVel.Controls;
using GalroVel.Notifications;
using GalroVel.WinForms;
using ShellAPI;

namespace GalroVel.Model
{
	[Obfuscation(Exclude = true, ApplyToMembers = true)]
	class BGTRBinFile : BaseBGTFile
	{
		public BGTRBinFile() { }
		public BGTRBinFile(BaseBGTFolder parent, string name, string fullPath, string normalDisplay, IShellItem shellItem)
			: base(parent, parent, fullPath)
		{
			Name = name;
			ShellItem = shellItem;
			NormalDisplay = normalDisplay;
			RelativePath = fullPath;
			ParseName = Path.GetFileName(fullPath);
		}

		private long _size;
		private bool _loaded = false;
		/// <summary>
		/// The size is read once through the shell item and kept afterwards; without a shell item
		/// it stays zero.
		/// </summary>
		public override long Size
		{
			get
			{
				if (false == _loaded && null != ShellItem)
				{
					_size = (long)Win32.GetFileSize((IShellItem2)ShellItem);
					_loaded = true;
				}
				return _size;
			}
		}
		public override string Name { get; set; }

		public IShellItem ShellItem { get; set; }
		public string NormalDisplay { get; set; }
		public string ParseName { get; set; }

		/// <summary>
		/// Each upper bound is inclusive: 102400 bytes is Tiny, 102401 is Medium, and 2 MB (2097152
		/// bytes) is Large.
		/// </summary>
		private string LoadGroupName(long size)
		{
			if (size == 0)
			{
				return "Empty (0 KB)";
			}
			else if (size <= 100 * 1024)
			{
				return "Tiny (0 - 100 KB)";
			}
			else if (size <= 1 * 1024 * 1024)
			{
				return "Medium (100 KB - 1 MB)";
			}
			else if (size <= 16 * 1024 * 1024)
			{
				return "Large (1 -16 MB)";
			}
			else if (size <= 128 * 1024 * 1024)
			{
				return "Huge (16 -128 MB)";
			}

			return "Gigantic (> 128 MB)";
		}

		protected override Task LoadSmallIcon()
		{
			// Scheduled on the current synchronization context, so the icon lookup runs on the
			// calling UI thread and not on the thread pool. The extension is taken from ParseName.
			Task task = Task.Factory.StartNew(() =>
			{
				var icon = ShellIcon.GetSmallIconFromExtension((Path.GetExtension(ParseName)));
				SmallIcon = ShellIcon.GetBitmapSmallIconWithIcon(icon);
			}, System.Threading.CancellationToken.None, TaskCreationOptions.None, TaskScheduler.FromCurrentSynchronizationContext());

			return task;
		}

		public string GroupName
		{
			get
			{
				return LoadGroupName(Size);
			}
		}
	}
}
