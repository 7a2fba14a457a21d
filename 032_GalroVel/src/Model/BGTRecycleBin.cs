/*
 * Lists the Windows recycle bin through the shell namespace and shows it as a virtual folder.
 * ListInternal walks the bin's items, groups them into one folder per original directory, and
 * stores those folders in _folders. GetFolders and GetFileListEx then read _folders. List and
 * LoadChildEntries both rebuild the listing from scratch, and LoadChildEntries does the shell work
 * on the thread pool before publishing the result on the UI context.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using ShellAPI;
using GalroVel.CommonUtils;

namespace GalroVel.Model
{
	using Folder = GalroVel.Folder;

	[Obfuscation(Exclude = true, ApplyToMembers = true)]
	class BGTRecycleBin : BGTVirtualFolder
	{
		const string RecycleBinRootName = "RecycleBin";
		private List<BaseBGTFolder> _folders = new List<BaseBGTFolder>();
		public BGTRecycleBin(string name, bool recurse, bool isScanZip)
			: base(name, recurse, isScanZip, BGTFolderType.RecycleBin)
		{
		}

		protected override List<BaseBGTFolder> GetFolders(BGToolConfigData data)
		{
			return _folders;
		}

		/// <summary>
		/// The rule, the config and the ignore list are not used, and every call relists the whole
		/// bin.
		/// </summary>
		public override void List(BGTListRule rule, BGToolConfigData configData, List<string> hashIgnoredFiles)
		{
			Entries = ListInternal();
		}

		/// <summary>
		/// Groups bin items by the directory part of their parsing name, with one BGTLocalFolder
		/// per distinct directory. _folders is rebuilt on each call and replaced once listing
		/// completes.
		/// </summary>
		private BGTEntries ListInternal()
		{
			BGTEntries entries = new BGTEntries();
			var folders = new List<BaseBGTFolder>();
			var recycleBinPidl = Win32.GetPidlFromFolderID(IntPtr.Zero, Win32.CSIDL.CSIDL_BITBUCKET);
			IShellFolder desktopFolder;
			Win32.SHGetDesktopFolder(out desktopFolder);

			IShellFolder sf;
			Guid riid = BHID.IID_IShellFolder2;
			desktopFolder.BindToObject(recycleBinPidl, IntPtr.Zero, ref riid, out sf);
			sf.EnumObjects(IntPtr.Zero, SHCONTF.SHCONTF_INCLUDEHIDDEN | SHCONTF.SHCONTF_FOLDERS | SHCONTF.SHCONTF_NONFOLDERS, out IEnumIDList pEnum);
			if (null != pEnum)
			{
				IntPtr pIDChild = IntPtr.Zero;
				uint attribs = 0;
				// The second out value of Next is the number of items fetched, so the loop stops
				// at the end of the list or on a failure result.
				while (pEnum.Next(1, out pIDChild, out attribs) == 0 && attribs == 1)
				{
					IShellItem bitem;
					Win32.SHCreateItemWithParent(IntPtr.Zero, sf, pIDChild, typeof(IShellItem).GUID, out bitem);
					string normalDisplay;
					bitem.GetDisplayName(SIGDN.NORMALDISPLAY, out normalDisplay);
					string parseName;
					bitem.GetDisplayName(SIGDN.PARENTRELATIVEPARSING, out parseName);
					string display;
					bitem.GetDisplayName(SIGDN.PARENTRELATIVEEDITING, out display);

					// Items whose parsing names share a directory part land in one folder. Two
					// items under the same directory give one BGTLocalFolder holding both, while
					// the flat entries list holds every item.
					var fullPath = Path.GetDirectoryName(parseName);
					var existingFolder = folders.Find(f => f.FullPath.Equals(fullPath));
					if (null != existingFolder)
					{
						BGTRBinFile iitem = new BGTRBinFile(existingFolder, display, parseName, normalDisplay, bitem);
						existingFolder.Entries.Add(iitem);
						entries.Add(iitem);
					}
					else
					{
						var folder = new BGTLocalFolder(this, RecycleBinRootName, fullPath, Recurse, BGTFolderType.RecycleBin, IsScanZip);
						BGTRBinFile iitem = new BGTRBinFile(folder, display, parseName, normalDisplay, bitem);
						folder.Entries.Add(iitem);
						entries.Add(iitem);
						folders.Add(folder);
					}
					// The child ID list is released after each item, once the shell item has been
					// built from it.
					Win32.ILFree(pIDChild);
				}
			}

			_folders = folders;
			return entries;
		}

		public override void GetFileListEx(ref ItemList itemList)
		{
			// Iterates over a copy, so a relist that replaces _folders does not disturb this loop.
			foreach (var folder in _folders.ToList())
			{
				// A root folder is added twice: first with spid 0 and no files, then again with
				// its own Spid and its files.
				if (!string.IsNullOrEmpty(folder.FullPath) && folder.IsRoot)
				{
					var folderInItemList = new Folder();
					folderInItemList.name = folder.FullPath;
					folderInItemList.spid = 0;
					itemList.AddFolder(folderInItemList);
				}

				var folderItem = new Folder();
				folderItem.name = folder.FullPath;
				folderItem.spid = folder.Spid;

				foreach (var entry in folder.Entries)
				{
					if (entry is BGTRBinFile file)
					{
						var name = file.ParseName;
						var path = file.FullPath;
						folderItem.AddFile(new FileItem(name, path, 0, null, null));
					}
				}

				if (!string.IsNullOrEmpty(folder.FullPath))
				{
					itemList.AddFolder(folderItem);
				}
			}
		}

		/// <summary>
		/// One dummy entry is created for each file in the list before the task starts. With a null
		/// or empty list nothing is relisted and the result is startIndex, but the continuation
		/// still clears the children and sets an empty Entries.
		/// </summary>
		public override Task<int> LoadChildEntries(ItemList files, int startIndex, BGToolConfigData configData)
		{
			var strFileList = Utils.LocalItemListToArray(files);
			CreateDummyEntries(strFileList.Length);
			BGTEntries entries = new BGTEntries();
			return Task<int>.Factory.StartNew(() =>
			{
				if (files != null && strFileList.Length > 0)
				{
					entries = ListInternal();
					return entries.Count;
				}
				else
				{
					return startIndex;
				}
			}, System.Threading.CancellationToken.None, TaskCreationOptions.None, TaskScheduler.Default)
				.ContinueWith(task =>
				{
					// Runs on the UI context after listing, so the children are replaced on that
					// thread.
					ClearChildren();
					LastAccessedEntries.CopyFrom(entries);
					Entries = entries;
					return task.Result;
				}, System.Threading.CancellationToken.None, TaskContinuationOptions.ExecuteSynchronously, TaskScheduler.FromCurrentSynchronizationContext());
		}

		public override List<string> GetHashIgnoredFiles(BGToolConfigData configData)
		{
			return new List<string>();
		}
	}
}
