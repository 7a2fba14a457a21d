/*
 * Represents a file from a cloud service in the file tree, holding the service, auth and item
 * identifiers given at construction. Its display path, name and group label are derived from the
 * full path and the parent folder. Small icons are resolved per extension through two static
 * caches that every instance shares: one for finished images and one for pending shell-icon tasks.
 * Because of these caches, each extension is looked up in the shell once, even when many files ask
 * for it at the same time.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Media.Imaging;
using GalroVel.CommonUtils;

namespace GalroVel.Model
{
	[Obfuscation(Exclude = true, ApplyToMembers = true)]
	public class BGTCloudFile : BaseBGTFile
	{
		public BGTCloudFile() { }
		/// <summary>
		/// The created argument is stored as LastAccessDate and modified as LastModifiyTime, and
		/// the size is fixed here because Size has no setter.
		/// </summary>
		public BGTCloudFile(BGTCloudFolder parent, string name, string serverName, string authId, string itemId, string parentId, long fileSize, DateTime? created, int spid, string fullPath, string displayPath = null, DateTime? modified = null)
		{
			Parent = parent;
			_name = name;
			ServiceName = serverName;
			AuthId = authId;
			Id = itemId;
			ParentId = parentId;
			LastAccessDate = created;
			LastModifiyTime = modified;
			PickerId = spid;
			FullPath = fullPath;
			RelativePath = displayPath;

			// An explicit displayPath wins. Under the zenlaro, quick-access and deduplicator
			// folders, the full path is shown; elsewhere only its directory is shown.
			if (null == RelativePath)
			{
				if (null != parent && (parent.Parent is BGTZenlaRoFolder || parent.Parent is BGTVirtualQuickAccessFolder || parent.Parent is BGTVirtualDeduplicatorFolder))
				{
					RelativePath = fullPath;
				}
				else
				{
					RelativePath = Utils.GetDirectoryName(fullPath);
				}
			}

			_size = fileSize;
		}

		public string AuthId { get; set; }
		public string Id { get; set; }
		public string ParentId { get; set; }
		public int PickerId { get; set; }
		public string ServiceName { get; set; }

		string _name;
		long _size;
		public override long Size { get => _size; }
		/// <summary>
		/// Without a stored name, the name is the text after the last backslash of FullPath, so
		/// "Docs\a.txt" gives "a.txt". A path with no backslash, or one ending in a backslash,
		/// yields an empty string.
		/// </summary>
		public override string Name
		{
			get
			{
				if (!string.IsNullOrEmpty(_name))
				{
					return _name;
				}
				else if (!string.IsNullOrEmpty(FullPath))
				{
					int pos = FullPath.LastIndexOf('\\');
					if (pos != -1 && pos != FullPath.Length - 1)
					{
						return FullPath.Substring(pos + 1);
					}
				}
				return string.Empty;
			}
			set
			{
				_name = value;
			}
		}

		/// <summary>
		/// Joins ServiceName and the parent's FullPath with no separator, and a file without a
		/// parent gets an empty group.
		/// </summary>
		public string GroupName
		{
			get
			{
				if (null != Parent)
				{
					return this.ServiceName + Parent.FullPath;
				}
				return string.Empty;
			}
		}

		/// <summary>
		/// Returns the extension with its dot, so "a.tar.gz" gives ".gz". A name with no dot, or
		/// one ending in a dot, gives an empty string, and then no icon is loaded.
		/// </summary>
		string GetExtension()
		{
			if (!string.IsNullOrEmpty(Name))
			{
				int pos = Name.LastIndexOf('.');
				if (pos != -1 && pos != Name.Length - 1)
				{
					return Name.Substring(pos);
				}
			}
			return string.Empty;
		}

		static Dictionary<string, object> smallIconList = new Dictionary<string, object>(); // BitmapSource values, held as object so the class loads without WPF (see BaseBGTFile)
		static Dictionary<string, Task<Icon>> smallIconTaskList = new Dictionary<string, Task<Icon>>();
		/// <summary>
		/// Returns null when the extension is empty or when its image is already cached, in which
		/// case SmallIcon is set at once. Otherwise it returns the continuation that sets
		/// SmallIcon.
		/// </summary>
		protected override Task LoadSmallIcon()
		{
			var extension = GetExtension();
			Task<Icon> task = null;
			if (!string.IsNullOrEmpty(extension))
			{
				if (smallIconList.ContainsKey(extension))
				{
					SmallIcon = (BitmapSource)smallIconList[extension];
				}
				else
				{
					// The lock makes concurrent callers for the same extension share a single
					// shell lookup task.
					lock (smallIconTaskList)
					{
						if (smallIconTaskList.ContainsKey(extension))
						{
							task = smallIconTaskList[extension];
						}
						else
						{
							task = Task<Icon>.Factory.StartNew(() =>
							{
								return ShellIcon.GetSmallIconFromExtension(extension);
							});

							smallIconTaskList.Add(extension, task);
						}
					}
					// This continuation runs on the caller's synchronization context, so
					// LoadSmallIcon must be called from a thread that has one, such as the UI
					// thread. The BitmapSource is created there, and only the first image made for
					// each extension is cached.
					task = task.ContinueWith((t) =>
					{
						SmallIcon = ShellIcon.GetBitmapSmallIconWithIcon(t.Result);
						lock (smallIconList)
						{
							if (!smallIconList.ContainsKey(extension))
							{
								smallIconList.Add(extension, SmallIcon);
							}
						}
						return t.Result;
					}
					, TaskScheduler.FromCurrentSynchronizationContext());
				}
			}
			return task;
		}
	}
}
