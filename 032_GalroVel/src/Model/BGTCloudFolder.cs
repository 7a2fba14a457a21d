/*
 * Represents one cloud-storage folder as a node in a tree of folder and file entries. It fills its
 * children by asking the provider object returned by Utils.GetWzBGTcustomcloud for an item
 * listing, then turns each item into a BGTCloudFile or, when Recurse is set, into a nested
 * BGTCloudFolder that is listed the same way. Files must pass the name and date filters. In
 * organizer mode, a photo's date taken is read from a partly or fully downloaded copy in a
 * temporary directory and used instead of its creation time. Ignored files are matched by a
 * SHA-256 hash of auth id, item id, parent id and name. LoadChildEntries rebuilds the children
 * from an ItemList on a background task and swaps them in on the calling synchronization context.
 */
#region using

using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using GalroVel.CommonUtils;
using GalroVel.DAL;
using GalroVel.Model.DalModel;
using System.Reflection;
using GalroVel.Controls;
using System.Windows.Media.Imaging;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

#endregion

namespace GalroVel.Model
{
	[Obfuscation(Exclude = true, ApplyToMembers = true)]
	public class BGTCloudFolder : BaseBGTFolder
	{
		/// <summary>
		/// 100 KB, the same size as the chunk used for ranged photo downloads below.
		/// </summary>
		private const int BLOCKSIZE = 1024 * 100;
		private readonly string _serverName;
		/// <summary>
		/// Opening and closing tag pairs searched for in the raw file text when the image decoders
		/// give no date; the first pair that is found and parses wins.
		/// </summary>
		private Dictionary<string, string> dateTakenInfo = new Dictionary<string, string>()
		{
			{ "<xmp:CreateDate>", "</xmp:CreateDate>" },
			{ "<exif:DateTimeOriginal>", "</exif:DateTimeOriginal>" },
			{ "<photoshop:DateCreated>", "</photoshop:DateCreated>" }
		};
		/// <summary>
		/// Extensions whose files are never downloaded to look for a date taken. Path.GetExtension
		/// includes the leading dot, so the entries must keep it; the comparison ignores case.
		/// </summary>
		private List<string> skipImages = new List<string>() { ".webp", ".bmp", ".jp2", ".gif", ".svg" };
		private List<BGTCloudFolder> _parents = new List<BGTCloudFolder>();

		/// <summary>
		/// Passes tree and scan settings to the base class and keeps the cloud identity; the picker
		/// id is stored in Spid, which selects the provider used for listing, filtering and
		/// ignored-file lookups.
		/// </summary>
		public BGTCloudFolder(BaseBGTFolder parent, string authId, string itemId, string parentId, int pickerId, bool recurse, string name, string fullPath, string serverName, string nickName, BGTFolderType folderType, bool isScanZip)
			: base(parent, name, fullPath, recurse, folderType, isScanZip)
		{
			AuthId = authId;
			Id = itemId;
			ParentId = parentId;
			Spid = pickerId;
			NickName = nickName;
			_serverName = serverName;
		}

		/// <summary>
		/// Returns null when the path or auth id is empty, the same condition under which List
		/// would produce nothing; otherwise builds a root folder with no parent, named by GetName
		/// from fullPath.
		/// </summary>
		public static BGTCloudFolder CreateInstance(string authId, string itemId, string parentId, int pickerId, bool recurse, string fullPath, string serverName, string nickName, bool isScanZip)
		{
			if (string.IsNullOrEmpty(fullPath) || string.IsNullOrEmpty(authId))
			{
				return null;
			}

			return new BGTCloudFolder(null, authId, itemId, parentId, pickerId, recurse, GetName(fullPath), fullPath, serverName, nickName, BGTFolderType.Normal, isScanZip);
		}

		public string AuthId { get; set; }
		public string Id { get; set; }
		public string ParentId { get; set; }
		public int PickerId { get; set; }
		public string NickName { get; set; }
		public string ServerName => _serverName;

		/// <summary>
		/// Decodes the bytes as UTF-8 and, for each tag pair, takes the text between the tags and
		/// parses it with Convert.ToDateTime under the current culture. If "&lt;xmp:CreateDate&gt;"
		/// (16 characters) starts at index 10, the value starts at 26 and its length is the closing
		/// tag's index minus 26.
		/// </summary>
		private bool GetDateTakenFromBytes(byte[] bytes, out DateTime? dateTaken)
		{
			dateTaken = null;
			foreach (KeyValuePair<string, string> info in dateTakenInfo)
			{
				string text = Encoding.UTF8.GetString(bytes, 0, bytes.Length);
				int date = text.IndexOf(info.Key, StringComparison.OrdinalIgnoreCase);
				if (date != -1)
				{
					// A missing closing tag gives index -1 and a negative length, so Substring
					// throws; that error, like an unparsable value, is swallowed and the next tag
					// pair is tried.
					try
					{
						int endDateTime = text.IndexOf(info.Value, StringComparison.OrdinalIgnoreCase);
						string dateString = text.Substring(date + info.Key.Length, endDateTime - (date + info.Key.Length));
						dateTaken = Convert.ToDateTime(dateString);
						return true;
					}
					catch (Exception) { }
				}
			}
			return false;
		}

		/// <summary>
		/// For suppored extensino, refer wpf object BitmapFrame
		/// </summary>
		private bool GetImageDateToken(string imagePath, out DateTime? dateTaken)
		{
			// Tries EXIF property 0x9003 through System.Drawing first, then WPF
			// BitmapMetadata.DateTaken, then the raw tag search. The result is true whenever a
			// decoder opened the file, even if it found no date, so callers must also check
			// dateTaken.
			dateTaken = null;
			FileStream img = null;
			try
			{
				img = new FileStream(imagePath, FileMode.Open);
				using (var image = Image.FromStream(img, false, false))
				{
					// The ID List used for extraction is EXIF, only supported for jpeg/tiff/dng images
					if (image.PropertyIdList.ToList().IndexOf(0x9003) != -1)
					{
						var regex = new Regex(":");
						var propItem = image.GetPropertyItem(0x9003);
						// EXIF stores the date part with colons; replacing only the first two
						// colons turns "yyyy:MM:dd HH:mm:ss" into "yyyy-MM-dd HH:mm:ss", which
						// DateTime.Parse accepts, while the time colons stay.
						var timeTakenValue = regex.Replace(Encoding.UTF8.GetString(propItem.Value), "-", 2);
						if (!string.IsNullOrEmpty(timeTakenValue))
						{
							dateTaken = DateTime.Parse(timeTakenValue);
						}
					}
					else
					{
						var imgFrame = BitmapFrame.Create(img);
						var dateMetaData = imgFrame.Metadata as BitmapMetadata;

						// for image format that is unsupported by this api return empty
						string imageTags = dateMetaData == null ? string.Empty : dateMetaData.DateTaken;
						if (!string.IsNullOrEmpty(imageTags))
						{
							dateTaken = DateTime.Parse(imageTags);
						}
					}
				}

				// The stream was opened with write access, so it has to be closed before
				// File.ReadAllBytes in the catch can reopen the same path; that is why closing is
				// done by hand on both paths.
				if (img != null)
				{
					img.Close();
					img.Dispose();
				}
				return true;
			}
			catch (Exception)
			{
				if (img != null)
				{
					img.Close();
					img.Dispose();
				}
				// Any decoder failure, including a truncated partial download, falls through to
				// the raw tag search over whatever bytes are on disk.
				byte[] bytes = File.ReadAllBytes(imagePath);
				if (this.GetDateTakenFromBytes(bytes, out dateTaken))
				{
					return true;
				}

				return false;
			}
		}

		/// <summary>
		/// Works in a new random temp directory that is deleted at the end. TIFF files are
		/// downloaded whole. Other formats are fetched in 100 KB ranges, and after each range the
		/// growing local file is tested again until a decoder succeeds or the item's length is
		/// covered.
		/// </summary>
		private DateTime? GetOrganizedPhotoDateTaken(ICustomCloud wzBGTcustomcloud, CloudItem cloudItem)
		{
			var imagePath = string.Empty;
			DateTime? dateTaken = null;
			const int chunkSize = 100 * 1024;
			var tempLocation = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			Directory.CreateDirectory(tempLocation);
			if (Path.GetExtension(cloudItem.Name).Equals(".tif", StringComparison.OrdinalIgnoreCase) || Path.GetExtension(cloudItem.Name).Equals(".tiff", StringComparison.OrdinalIgnoreCase))
			{
				CloudItemList cloudItemSingleImage = new CloudItemList();
				cloudItemSingleImage.AddCloudItem(cloudItem);
				if (wzBGTcustomcloud.DownloadCloudItemSilent(cloudItemSingleImage, tempLocation))
				{
					// Image is saved 
					imagePath = Path.Combine(tempLocation, cloudItem.Name);
					GetImageDateToken(imagePath, out dateTaken);
				}
			}
			else
			{
				var chunkCount = 0;
				bool dwnd = false;
				DateTime createdTime;
				// A value that fails to parse leaves DateTime.MinValue, which is still packed into
				// the native item.
				DateTime.TryParseExact(cloudItem.Created, "yyyyMMddHHmmss", CultureInfo.InvariantCulture, DateTimeStyles.None, out createdTime);
				DateTime modifiedTime;
				DateTime.TryParseExact(cloudItem.Modified, "yyyyMMddHHmmss", CultureInfo.InvariantCulture, DateTimeStyles.None, out modifiedTime);
				var wzCloudItem = GetWzCloudItem(cloudItem, createdTime, modifiedTime);
				// Each call asks for chunkSize bytes at offset chunkCount * chunkSize; the loop
				// then reads the file found at tempLocation under the item's name.
				while ((dwnd = NativeMethods.DownloadItemsRangeFromCloud(wzBGTcustomcloud.GetCloudProvider(), IntPtr.Zero, ref wzCloudItem, tempLocation, chunkCount * chunkSize, chunkSize, 0)))
				{
					chunkCount++;
					imagePath = Path.Combine(tempLocation, wzCloudItem.name);
					// if we got the date from the downloaded image then break
					if (GetImageDateToken(imagePath, out dateTaken) || chunkCount * chunkSize >= wzCloudItem.length)
					{
						break;
					}
				}

				// dwnd is false only when the loop ended because a ranged call failed, since the
				// break keeps it true; in that case, with no date found, the partial file is
				// removed and the whole item is downloaded instead.
				if (!dwnd && !dateTaken.HasValue)
				{
					// if there was issue with ranged download try to download the whole image
					CloudItemList cloudItemSingleImage = new CloudItemList();
					cloudItemSingleImage.AddCloudItem(cloudItem);
					if (!string.IsNullOrEmpty(imagePath) && File.Exists(imagePath))
					{
						File.Delete(imagePath);
					}

					if (wzBGTcustomcloud.DownloadCloudItemSilent(cloudItemSingleImage, tempLocation))
					{
						// Image is saved 
						imagePath = Path.Combine(tempLocation, wzCloudItem.name);
						GetImageDateToken(imagePath, out dateTaken);
					}
				}
			}

			// Removes every downloaded piece after either branch.
			Directory.Delete(tempLocation, true);
			return dateTaken;
		}

		public override void List(BGTListRule rule, BGToolConfigData configData, List<string> hashIgnoredFiles)
		{
			// Children are cleared first, so an empty path, empty auth id or any later error in
			// the outer block leaves the folder empty rather than keeping old entries.
			ClearChildren();

			if ((string.IsNullOrEmpty(FullPath) || string.IsNullOrEmpty(AuthId)))
			{
				return;
			}

			try
			{
				ICustomCloud wzBGTcustomcloud = Utils.GetWzBGTcustomcloud(Spid, AuthId);

				var cloudItemList = new CloudItemList(FullPath, this.Spid);

				// Analysis Phase
				if (!wzBGTcustomcloud.AnalysisPhase(cloudItemList, FullPath, Id, ParentId))
				{
					// When analysis fails with an error text, the text is shown once if
					// _showNoFile is set, further message boxes are disabled, and the throw
					// reaches the outer catch, which clears the children. A failure without text
					// carries on with whatever the list holds.
					var lastError = wzBGTcustomcloud.GetLastErrorDescription();
					if (!string.IsNullOrEmpty(lastError))
					{
						if (GalroVelEx._showNoFile)
						{
							FlatMessageBox.DisplayErrorMessage(lastError);
							FlatMessageBox.EnableFlatMessageBox = false;
						}

						throw new Exception();
					}
				}
				

				if (cloudItemList == null || cloudItemList.items == null || cloudItemList.items.Length == 0)
				{
					return;
				}

				foreach (var cloudItem in cloudItemList.items)
				{
					try
					{
						// An id ending in "\*.*" is cut at its last backslash, for example
						// "abc\*.*" becomes "abc"; any other id is kept as is.
						var itemId = !string.IsNullOrEmpty(cloudItem.ItemId) && cloudItem.ItemId.EndsWith("\\*.*") ? cloudItem.ItemId.Substring(0, cloudItem.ItemId.LastIndexOf("\\")) : cloudItem.ItemId;
						if (!cloudItem.IsFolder)
						{
							DateTime createdTime;
							// Files whose Created value does not parse as yyyyMMddHHmmss are
							// skipped entirely.
							if (DateTime.TryParseExact(cloudItem.Created, "yyyyMMddHHmmss", CultureInfo.InvariantCulture, DateTimeStyles.None, out createdTime))
							{

								DateTime modifiedTime;
								DateTime sortTime = createdTime;

								// Only in organizer mode, for names that pass the name filter and
								// are not in skipImages, is the item downloaded; a date taken
								// replaces the creation time as sortTime, which the date filter
								// tests and the file stores.
								if (configData.UICategory == BGTUICategory.Organizer && CheckFileNameFilter(cloudItem.Name, configData)
								&& skipImages.FindIndex((image) => image.Equals(Path.GetExtension(cloudItem.Name), StringComparison.OrdinalIgnoreCase)) < 0)
								{
									var imageDate = GetOrganizedPhotoDateTaken(wzBGTcustomcloud, cloudItem);
									if (imageDate.HasValue)
									{
										sortTime = imageDate.Value;
									}
								}

								var fullPath = Path.Combine(FullPath, cloudItem.Name);
								// ListAll bypasses CheckFilters entirely, including its
								// deletion-schedule check.
								if (rule == BGTListRule.ListAll || CheckFilters(cloudItem, sortTime, configData))
								{
									// Equal strings reuse the parsed creation time; otherwise
									// Modified is parsed, and a failure yields DateTime.MinValue.
									if (cloudItem.Created == cloudItem.Modified)
									{
										modifiedTime = createdTime;
									}
									else
									{
										DateTime.TryParseExact(cloudItem.Modified, "yyyyMMddHHmmss", CultureInfo.InvariantCulture, DateTimeStyles.None, out modifiedTime);
									}

									var file = new BGTCloudFile(this, cloudItem.Name, _serverName, cloudItem.AuthId,
																itemId, cloudItem.ParentId, cloudItem.Length, sortTime,
																Spid, fullPath, null, modifiedTime);

									Entries.Add(file);
									// The hash key concatenates auth id, item id, parent id and
									// name in that order, as the zip-entry case and
									// LoadChildEntries do, so it can match the stored hashes.
									if (hashIgnoredFiles != null && hashIgnoredFiles.Count > 0 && hashIgnoredFiles.Contains(HashUtils.ComputeSha256Hash(cloudItem.AuthId + itemId + cloudItem.ParentId + cloudItem.Name)))
									{
										Entries[Entries.Count - 1].Ignored = true;
									}
								}
								else if (IsScanZip && Utils.ValidateZipFile(cloudItem.Name))
								{
									string tempLocation = null;
									try
									{
										DateTime.TryParseExact(cloudItem.Modified, "yyyyMMddHHmmss", CultureInfo.InvariantCulture, DateTimeStyles.None, out modifiedTime);
										var wzCloudItem = GetWzCloudItem(cloudItem, createdTime, modifiedTime);
										var provider = wzBGTcustomcloud.GetCloudProvider();
										tempLocation = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
										Directory.CreateDirectory(tempLocation);
										// Room for 255 entries; LoadZipEntries reports through
										// filescount how many slots it filled.
										NativeMethods.WzCloudItem4[] entryfiles = new NativeMethods.WzCloudItem4[255];
										int filescount = 0;
										var isVirtualEntriesRetrieved = false;

										// The archive is expected under tempLocation with the
										// cloud item's name. Only the loaded entry table is kept,
										// so the directory is deleted right away.
										if (NativeMethods.CreateVirtualArchiveByCloudItem(provider, IntPtr.Zero, ref wzCloudItem, tempLocation))
										{
											var filePath = Path.Combine(tempLocation, cloudItem.Name);
											isVirtualEntriesRetrieved = NativeMethods.LoadZipEntries(entryfiles, out filescount, filePath);
										}

										Directory.Delete(tempLocation, true);

										if (!isVirtualEntriesRetrieved || filescount < 1)
										{
											continue;
										}

										// Counts the non-folder entries among the first filescount
										// slots and keeps the last one. With filescount 3 and
										// slots [folder, file, folder], countNonFolder is 1 and
										// fZipCloudItem is that file; --filescount stops the loop
										// after exactly three slots.
										int countNonFolder = 0;
										NativeMethods.WzCloudItem4 fZipCloudItem = entryfiles[0];
										foreach (var zipEntry in entryfiles)
										{
											if (--filescount < 0)
											{
												break;
											}

											if (zipEntry.isFolder)
											{
												continue;
											}

											countNonFolder++;
											fZipCloudItem = zipEntry;
										}

										CloudItem cloudZipItem = cloudItem;
										// The inner entry's name and its UTC times are what
										// CheckFilters tests below, so the archive is judged as
										// its single file.
										cloudZipItem.Name = fZipCloudItem.name;
										var createdZipTime = fZipCloudItem.created; createdTime = new DateTime(createdZipTime.wYear, createdZipTime.wMonth, createdZipTime.wDay, createdZipTime.wHour, createdZipTime.wMinute, createdZipTime.wSecond, DateTimeKind.Utc);
										var modifiedZipTime = fZipCloudItem.modified; modifiedTime = new DateTime(modifiedZipTime.wYear, modifiedZipTime.wMonth, modifiedZipTime.wDay, modifiedZipTime.wHour, modifiedZipTime.wMinute, modifiedZipTime.wSecond, DateTimeKind.Utc);

										// Only archives holding exactly one file are listed, and
										// then as that file, dated by its own creation time rather
										// than a photo date.
										if (countNonFolder != 1 || !CheckFilters(cloudZipItem, createdTime, configData))
										{
											continue;
										}

										// The entry's path joins the archive's path and the inner
										// name, so it appears as a child of the zip; the item and
										// parent ids remain the archive's.
										var file = new BGTCloudFile(this, fZipCloudItem.name, _serverName, cloudItem.AuthId,
																		itemId, cloudItem.ParentId, fZipCloudItem.length, createdTime,
																		Spid, Path.Combine(fullPath, fZipCloudItem.name), null, modifiedTime);

										Entries.Add(file);
										if (hashIgnoredFiles != null && hashIgnoredFiles.Count > 0 && hashIgnoredFiles.Contains(HashUtils.ComputeSha256Hash(cloudItem.AuthId + itemId + cloudItem.ParentId + fZipCloudItem.name)))
										{
											Entries[Entries.Count - 1].Ignored = true;
										}
									}
									catch
									{
										// tempLocation is still null if the failure happened
										// before it was set, and Directory.Exists(null) returns
										// false, so no delete is tried.
										if (Directory.Exists(tempLocation))
										{
											Directory.Delete(tempLocation, true);
										}

										continue;
									}
								}
							}
						}
						else if (Recurse)
						{
							// Subfolders are listed depth-first on this thread and kept only when
							// they end up with at least one entry, so empty or fully filtered
							// subtrees are dropped.
							var fullPath = Path.Combine(FullPath, cloudItem.Name);
							var folder = new BGTCloudFolder(this, cloudItem.AuthId, itemId, cloudItem.ParentId, Spid, Recurse, cloudItem.Name, fullPath, _serverName, NickName, BGTFolderType.Normal, IsScanZip);
							folder.List(rule, configData, hashIgnoredFiles);
							if (folder.Entries.Count > 0)
							{
								Entries.Add(folder);
							}
						}
					}
					catch (Exception e)
					{
						// A failing item is left out of the list while the rest continue.
						var exInner = e.InnerException;
					}
				}
			}
			catch (Exception)
			{
				//Handle all exceptions and throw if needed
				this.ClearChildren();
			}
		}

		public override void GetFileListEx(ref ItemList itemList)
		{
			// Flattens the tree into itemList, one Folder per node holding its direct files; the
			// recursion adds subfolders before their parent. LoadChildEntries reads this shape
			// back.
			var folder = new Folder() {  name = this.FullPath,  spid = this.Spid, iid = this.Id, pid = this.ParentId, aid = this.AuthId };
			foreach (var entry in Entries)
			{
				if (entry is BGTCloudFile)
				{
					BGTCloudFile file = entry as BGTCloudFile;
					folder.AddFile(new FileItem(file.Name, file.FullPath, file.Size, file.LastAccessDate, file.LastModifiyTime, file.Id, file.ParentId));
				}
				else if (entry is BaseBGTFolder)
				{
					(entry as BaseBGTFolder).GetFileListEx(ref itemList);
				}
			}

			itemList.AddFolder(folder);
		}

		public NativeMethods.WzCloudItem4 GetWzCloudItem(CloudItem cloudItem, DateTime createdTime, DateTime modifiedTime)
		{
			// The profile comes from this folder's auth id, Spid and nickname, not from the item's
			// own AuthId.
			var wzProfile = new NativeMethods.WzProfile2()
			{
				authId = this.AuthId,
				Id = (NativeMethods.ElviNixProviderIDs)this.Spid,
				name = this.NickName
			};

			var sCreatedTime = new NativeMethods.SYSTEMTIME()
			{
				wYear = (UInt16)createdTime.Year,
				wMonth = (UInt16)createdTime.Month,
				wDay = (UInt16)createdTime.Day,
				wDayOfWeek = (UInt16)createdTime.DayOfWeek,
				wHour = (UInt16)createdTime.Hour,
				wMinute = (UInt16)createdTime.Minute,
				wSecond = (UInt16)createdTime.Second,
				wMilliseconds = (UInt16)createdTime.Millisecond
			};

			var sModifiedTime = new NativeMethods.SYSTEMTIME()
			{
				wYear = (UInt16)modifiedTime.Year,
				wMonth = (UInt16)modifiedTime.Month,
				wDay = (UInt16)modifiedTime.Day,
				wDayOfWeek = (UInt16)modifiedTime.DayOfWeek,
				wHour = (UInt16)modifiedTime.Hour,
				wMinute = (UInt16)modifiedTime.Minute,
				wSecond = (UInt16)modifiedTime.Second,
				wMilliseconds = (UInt16)modifiedTime.Millisecond
			};

            // isDownloadable is always set to true, whatever the listing reported.
            NativeMethods.WzCloudItem4 wzCloudItem = new NativeMethods.WzCloudItem4()
            {
				profile = wzProfile,
				itemId = cloudItem.ItemId,
				parentId = cloudItem.ParentId,
				name = cloudItem.Name,
				path = cloudItem.Path,
				length = cloudItem.Length,
				isFolder = cloudItem.IsFolder,
				isDownloadable = true,
				created = sCreatedTime,
				modified = sModifiedTime
			};

			return wzCloudItem;
		}

		private bool CheckFilters(CloudItem cloudItem, DateTime createdTime, BGToolConfigData configData)
		{
			// Items already scheduled for deletion are rejected before any configured filter is
			// applied.
			if (NativeMethods.IsDeletionScheduleEntry(Utils.S4delManagerForAnalysis, this.Spid, cloudItem.AuthId, this._serverName, cloudItem.ItemId))
			{
				return false;
			}

			// Only the filter types enabled in the config are applied; with none enabled, every
			// item not scheduled for deletion passes.
			var filters = Utils.GetBGTFilters(configData);
			if (filters.Contains(BGTFilterType.FileName) && !CheckFileNameFilter(cloudItem.Name, configData))
			{
				return false;
			}

			if (filters.Contains(BGTFilterType.FileDate) && !CheckCreatedTime(createdTime, configData))
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// The first BGTDateFilter decides. It accepts times between now minus MaxDays and now
		/// minus MinDays, inclusive; with MinDays 30 and MaxDays 365, a file is kept if it was
		/// created 30 to 365 days ago. Without such an option the result is false, so the date
		/// filter then rejects everything.
		/// </summary>
		private bool CheckCreatedTime(DateTime createdTime, BGToolConfigData config)
		{
			var options = Utils.GetBGTOptions(config);
			foreach (var validationOption in options)
			{
				if (validationOption is BGTDateFilter)
				{
					var min = DateTime.Now.AddDays(-(validationOption as BGTDateFilter).MinDays);
					var max = DateTime.Now.AddDays(-(validationOption as BGTDateFilter).MaxDays);
					return createdTime >= max && createdTime <= min;
				}
			}

			return false;
		}

		/// <summary>
		/// The first BGTFileNameFilter decides. An empty Include list admits every name, and any
		/// Exclude match then rejects it; for example, with no includes and an exclude matching
		/// "tmp", "a.tmp" fails. Without such an option every name passes.
		/// </summary>
		private bool CheckFileNameFilter(string name, BGToolConfigData config)
		{
			var options = Utils.GetBGTOptions(config);
			foreach (var validationOption in options)
			{
				if (validationOption is BGTFileNameFilter)
				{
					var inoutFilter = validationOption as BGTFileNameFilter;
					var isPassInclude = inoutFilter.Include.Count == 0;
					if (!isPassInclude)
					{
						foreach (var inc in inoutFilter.Include)
						{
							if (inc.IsMatch(name))
							{
								isPassInclude = true;
								break;
							}
						}
					}

					if (isPassInclude)
					{
						foreach (var excl in inoutFilter.Exclude)
						{
							if (excl.IsMatch(name))
							{
								isPassInclude = false;
								break;
							}
						}
					}

					return isPassInclude;
				}
			}

			return true;
		}

		public override Task<int> LoadChildEntries(ItemList itemList, int startIndex, BGToolConfigData configData)
		{
			BGTEntries entries = new BGTEntries();
			BGTEntries ignoreEntries = new BGTEntries();

			// Placeholder entries sized by the file count appear at once, before the background
			// work begins.
			CreateDummyEntries(Utils.GetFilesCountFromItemList(itemList));
			// FromCurrentSynchronizationContext throws when the caller has no synchronization
			// context, so this must be called from a thread that has one.
			return Task<int>.Factory.StartNew(() =>
			{
				if (itemList != null && itemList.folders != null && itemList.folders.Length > 0)
				{
					var ignoredFiles = GetHashIgnoredFiles(configData);
					foreach (var folder in itemList.folders)
					{
						// Files from all folders land in one flat list; each is parented to a new
						// per-folder object that is not itself added to Entries.
						var bgtFolder = new BGTCloudFolder(this, folder.aid, folder.iid, folder.pid, folder.spid, Recurse, GetName(folder.name), folder.name, _serverName, NickName, BGTFolderType.Normal, IsScanZip);
						foreach (var file in folder.items)
						{
							var item = new BGTCloudFile(bgtFolder, file.name, _serverName, folder.aid, file.iid, file.pid, file.length, file.created, folder.spid, file.path, null, file.modified);
							if (ignoredFiles.Contains(HashUtils.ComputeSha256Hash(AuthId + file.iid + file.pid + file.name)))
							{
								item.Ignored = true;
								ignoreEntries.Add(item);
							}
							else
							{
								item.Ignored = false;
								entries.Add(item);
							}
						}
					}
				}

				// The count is read from Entries before the continuation replaces them.
				return Entries.Count;
			}).ContinueWith(task =>
			{
				// Runs on the captured context: clears the children, sorts both lists by tool
				// type, snapshots the entries into LastAccessedEntries, then swaps in the new
				// lists. task.Result rethrows if the background work failed.
				ClearChildren();
				entries.Sort(configData.ToolType);
				ignoreEntries.Sort(configData.ToolType);
				LastAccessedEntries.CopyFrom(entries);
				Entries = entries;
				IgnoredFileEntries = ignoreEntries;
				return task.Result;
			}, CancellationToken.None,
			TaskContinuationOptions.ExecuteSynchronously,
			TaskScheduler.FromCurrentSynchronizationContext()
			);
		}

		public override List<string> GetHashIgnoredFiles(BGToolConfigData configData)
		{
			CloudIgnoredFileDAL cloudIgnoredDAL = new CloudIgnoredFileDAL();
			// Reads every ignored record for this provider (null date bounds); records that are
			// not CloudIgnoredFile are batch-deleted from the store as a side effect.
			var ignoredFiles = cloudIgnoredDAL.GetByLastAccessedDate(null, null, this.Spid);
			var deleteEntries = new List<IIgnoredFile>();
			List<string> ignoredFilesHash = new List<string>();
			foreach (var ignFile in ignoredFiles)
			{
				var cloudIngnoredFile = ignFile as CloudIgnoredFile;
				if (cloudIngnoredFile == null)
				{
					deleteEntries.Add(ignFile);
					continue;
				}

				ignoredFilesHash.Add(cloudIngnoredFile.Hash);
			}

			if (deleteEntries.Count > 0)
			{
				cloudIgnoredDAL.BatchDelete(deleteEntries);
			}

			return ignoredFilesHash;
		}

		public string ParseName
		{
			get
			{
				// The server name is prefixed to FullPath with no separator.
				return _serverName + FullPath;
			}
		}

		protected static bool IsDisabledByRegedit(int spid, string authId)
		{
			// The provider is resolved before the registry is read. The value "ALL" disables every
			// service; otherwise the comma-separated names, such as "X, Y", are trimmed and
			// compared with the provider's name, ignoring case.
			string productName = Utils.GetWzBGTcustomcloud(spid, authId).GetName();
			//Read from registry
			string disabledServices = RegeditOperation.GetDisableCloudServices();
			if (string.Equals(disabledServices, "ALL", StringComparison.OrdinalIgnoreCase))
			{
				return true;
			}

			foreach (string svc in disabledServices.Split(','))
			{
				if (string.Equals(svc.Trim(), productName, StringComparison.OrdinalIgnoreCase))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// True only for the value "ALL", in any letter case.
		/// </summary>
		protected static bool AllCloudIsDisabledByRegedit()
		{
			//Read from registry
			return string.Equals(RegeditOperation.GetDisableCloudServices(), "ALL", StringComparison.OrdinalIgnoreCase);
		}
	}
}
