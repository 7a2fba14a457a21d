// Part of the main-program stand-in (see Program.cs): the file operations of the command flags.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using CloudStoragePicker;
using GalroVel;

namespace QuavoTorMain
{
    internal class FileActions
    {
        private readonly BGToolConfigData _config;
        private readonly bool _haveConfig;
        private readonly Dictionary<string, string> _options;

        public FileActions(BGToolConfigData config, bool haveConfig, Dictionary<string, string> options)
        {
            _config = config;
            _haveConfig = haveConfig;
            _options = options;
        }

        public long SpaceSaved { get; private set; }

        /// <summary>
        /// Applies the command to every listed file (folders with spid 0 only mark a root; those
        /// of a cloud account act in the cloud) and returns the number of files it failed on.
        /// </summary>
        public int Run(WzBGTCommand cmd, ItemList items)
        {
            int failed = 0;
            List<string> zipped = new List<string>();
            foreach (Folder folder in items.folders.Where(f => f.spid != 0))
            {
                foreach (FileItem item in Internal<FileItem[]>(folder, "items"))
                {
                    string path = ItemPath(folder, item);
                    bool ok;
                    try
                    {
                        ok = Utils.IsLocal((Utils.PickerId)folder.spid) ? Apply(cmd, path, item, zipped) : ApplyInCloud(cmd, folder, item, path, zipped);
                    }
                    catch (Exception)
                    {
                        ok = false;
                    }
                    SetResult(item, ok);
                    if (!ok)
                    {
                        failed++;
                    }
                }
            }
            return failed;
        }

        private bool Apply(WzBGTCommand cmd, string path, FileItem item, List<string> zipped)
        {
            if (!File.Exists(path))
            {
                return false;
            }
            long length = new FileInfo(path).Length;
            if ((cmd & WzBGTCommand.Organize) != 0)
            {
                return Organize(path, item);
            }
            if ((cmd & (WzBGTCommand.ScheduleDelete | WzBGTCommand.ScheduleWipe)) != 0)
            {
                return Schedule(path);
            }
            if ((cmd & (WzBGTCommand.Add | WzBGTCommand.AddAndEncrypt)) != 0)
            {
                // The stand-in's zip has no encryption, so an encrypting zip is refused.
                if ((cmd & WzBGTCommand.AddAndEncrypt) != 0 || !AddToZip(cmd, path))
                {
                    return false;
                }
                return Remove(cmd, path, length);
            }
            if ((cmd & WzBGTCommand.Move) != 0)
            {
                string dest = DestinationFolder();
                if (dest == null)
                {
                    return false;
                }
                File.Copy(path, Unique(Path.Combine(dest, Path.GetFileName(path))));
                return Remove(cmd, path, length);
            }
            if ((cmd & (WzBGTCommand.Delete | WzBGTCommand.Recycle | WzBGTCommand.Wipe)) != 0)
            {
                return Remove(cmd, path, length);
            }
            return false;
        }

        /// <summary>
        /// A cloud item (its folder names the account by spid and aid, the item by iid): delete,
        /// recycle and wipe delete it in the cloud; move, organize and zip act on a download of it
        /// (PickerCustomCloud's) as on a local file, a zip's archive being the one in the item's
        /// cloud folder (downloaded, added to and sent back), and then delete it there. Schedules
        /// are not kept for cloud items.
        /// </summary>
        private bool ApplyInCloud(WzBGTCommand cmd, Folder folder, FileItem item, string path, List<string> zipped)
        {
            ICustomCloud cloud = Utils.GetWzBGTcustomcloud(folder.spid, folder.aid);
            if (!cloud.IsAuthorized2())
            {
                return false;
            }
            Picker picker = PickerManager.Instance.GetPicker(folder.spid, folder.aid);
            picker.Login().Wait();
            string name = Path.GetFileName(path);
            string id = Internal<string>(item, "iid");
            long length = Internal<long>(item, "length");
            if ((cmd & (WzBGTCommand.Organize | WzBGTCommand.Add | WzBGTCommand.AddAndEncrypt | WzBGTCommand.Move)) != 0)
            {
                string temp = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
                try
                {
                    var archive = (cmd & WzBGTCommand.Add) == 0 ? null : picker.Service.GetFolderById(folder.iid).List().Result.OfType<CloudStorageService.ICloudFile>().FirstOrDefault(e => e.Name == ArchiveName(cmd));
                    CloudItemList download = new CloudItemList();
                    download.AddCloudItem(new CloudItem { ItemId = id, Name = name, Length = length });
                    if (archive != null)
                    {
                        download.AddCloudItem(new CloudItem { ItemId = archive.Id, Name = archive.Name, Length = archive.FileSize });
                    }
                    // The download is removed as a plain file: recycle and wipe are the cloud item's.
                    if (!cloud.DownloadCloudItemSilent(download, temp) || !Apply(cmd & ~(WzBGTCommand.Recycle | WzBGTCommand.Wipe), Path.Combine(temp, name), item, zipped))
                    {
                        return false;
                    }
                    if ((cmd & WzBGTCommand.Add) != 0)
                    {
                        string zip = Path.Combine(temp, ArchiveName(cmd));
                        UploadList upload = new UploadList(picker);
                        upload.Add(archive == null ? new UploadItem(zip, ArchiveName(cmd), folder.iid, string.Empty) : new UpdateItem(zip, archive, UploadItemStatus.Update));
                        PickerManager.Instance.Upload(IntPtr.Zero, null, null, PickerDownloadAndUploadFlags.FLAG_NONE, upload);
                    }
                }
                finally
                {
                    Directory.Delete(temp, true);
                }
            }
            else if ((cmd & (WzBGTCommand.Delete | WzBGTCommand.Recycle | WzBGTCommand.Wipe)) != 0)
            {
                SpaceSaved += length;
            }
            else
            {
                return false;
            }
            picker.Service.GetFileById(id, name).Delete().Wait();
            return true;
        }

        /// <summary>
        /// Wipe overwrites the file before deleting it; Recycle moves it to the recycle bin folder;
        /// otherwise it is deleted.
        /// </summary>
        private bool Remove(WzBGTCommand cmd, string path, long length)
        {
            if ((cmd & WzBGTCommand.Wipe) != 0)
            {
                using (FileStream stream = new FileStream(path, FileMode.Open, FileAccess.Write, FileShare.None))
                {
                    byte[] zeros = new byte[64 * 1024];
                    for (long done = 0; done < length; done += zeros.Length)
                    {
                        stream.Write(zeros, 0, (int)Math.Min(zeros.Length, length - done));
                    }
                }
                File.Delete(path);
            }
            else if ((cmd & WzBGTCommand.Recycle) != 0)
            {
                string bin = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Trash", "files");
                Directory.CreateDirectory(bin);
                File.Move(path, Unique(Path.Combine(bin, Path.GetFileName(path))));
            }
            else
            {
                File.Delete(path);
            }
            SpaceSaved += length;
            return true;
        }

        /// <summary>
        /// Moves a photo into the destination folder under the date it was taken (FileItem.created,
        /// local time): dest\yyyy, dest\yyyy\MM or dest\yyyy\MM\dd by the destination's append type.
        /// </summary>
        private bool Organize(string path, FileItem item)
        {
            string dest = DestinationFolder();
            if (dest == null)
            {
                return false;
            }
            DateTime date = GetCreated(item) ?? File.GetLastWriteTime(path);
            string folder = dest;
            switch (_config.DestFolder.bgtAppendType)
            {
                case BGTAppendType.Year:
                    folder = Path.Combine(dest, date.ToString("yyyy", CultureInfo.InvariantCulture));
                    break;
                case BGTAppendType.YearMonth:
                    folder = Path.Combine(dest, date.ToString("yyyy", CultureInfo.InvariantCulture), date.ToString("MM", CultureInfo.InvariantCulture));
                    break;
                case BGTAppendType.YearMonthDay:
                    folder = Path.Combine(dest, date.ToString("yyyy", CultureInfo.InvariantCulture), date.ToString("MM", CultureInfo.InvariantCulture), date.ToString("dd", CultureInfo.InvariantCulture));
                    break;
            }
            Directory.CreateDirectory(folder);
            File.Move(path, Unique(Path.Combine(folder, Path.GetFileName(path))));
            return true;
        }

        /// <summary>
        /// The tool's archive: .zip, or .zipx for CType_BM.
        /// </summary>
        private string ArchiveName(WzBGTCommand cmd)
        {
            string name = string.IsNullOrEmpty(_config.ToolDisplayName) ? "Files" : _config.ToolDisplayName;
            return name + ((cmd & WzBGTCommand.CType_BM) != 0 ? ".zipx" : ".zip");
        }

        /// <summary>
        /// Adds the file to the tool's archive in the file's folder.
        /// </summary>
        private bool AddToZip(WzBGTCommand cmd, string path)
        {
            string zip = Path.Combine(Path.GetDirectoryName(path), ArchiveName(cmd));
            using (ZipArchive archive = ZipFile.Open(zip, File.Exists(zip) ? ZipArchiveMode.Update : ZipArchiveMode.Create))
            {
                archive.CreateEntryFromFile(path, Path.GetFileName(path));
            }
            return true;
        }

        /// <summary>
        /// Adds the file to the deletion schedule (the list file the S4DEL manager reads).
        /// </summary>
        private bool Schedule(string path)
        {
            string schedule = Environment.GetEnvironmentVariable("WZ_S4DEL_LIST");
            if (string.IsNullOrEmpty(schedule))
            {
                return false;
            }
            File.AppendAllText(schedule, path + "\n");
            return true;
        }

        private string DestinationFolder()
        {
            if (!_haveConfig || _config.DestFolder == null || _config.DestFolder.isCloudFolder)
            {
                return null;
            }
            string dest = _config.DestFolder.customFolder.FullPath;
            return Directory.Exists(dest) ? dest : null;
        }

        private static string Unique(string path)
        {
            string candidate = path;
            for (int i = 1; File.Exists(candidate); i++)
            {
                candidate = Path.Combine(Path.GetDirectoryName(path), Path.GetFileNameWithoutExtension(path) + " (" + i + ")" + Path.GetExtension(path));
            }
            return candidate;
        }

        // FileItem's members and Folder.items are internal to GalroVel; the JSON names are its contract.
        private static string ItemPath(Folder folder, FileItem item)
        {
            string path = Internal<string>(item, "path");
            string name = Internal<string>(item, "name");
            return string.IsNullOrEmpty(path) ? Path.Combine(folder.name, name) : path;
        }

        private static DateTime? GetCreated(FileItem item)
        {
            DateTime? created = Internal<DateTime?>(item, "created");
            return created.HasValue && created.Value > DateTime.MinValue.AddDays(1) ? created : null;
        }

        // Reads the internal field or property of that name.
        private static T Internal<T>(object owner, string name)
        {
            const System.Reflection.BindingFlags flags = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;
            System.Reflection.FieldInfo field = owner.GetType().GetField(name, flags);
            return (T)(field != null ? field.GetValue(owner) : owner.GetType().GetProperty(name, flags).GetValue(owner));
        }

        private static void SetResult(FileItem item, bool ok)
        {
            typeof(FileItem).GetField("result", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(item, ok);
        }
    }
}
