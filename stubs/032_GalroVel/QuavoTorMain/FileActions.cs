// Part of the main-program stand-in (see Program.cs): the file operations of the command flags.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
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
        /// Applies the command to every listed file (folders with spid 0 only mark a root) and
        /// returns the number of files it failed on.
        /// </summary>
        public int Run(WzBGTCommand cmd, ItemList items)
        {
            int failed = 0;
            List<string> zipped = new List<string>();
            foreach (Folder folder in items.folders.Where(f => f.spid != 0))
            {
                foreach (FileItem item in (FileItem[])typeof(Folder).GetProperty("items", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(folder))
                {
                    string path = ItemPath(folder, item);
                    bool ok;
                    try
                    {
                        ok = Apply(cmd, path, item, zipped);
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
        /// Adds the file to the tool's archive in the file's folder: .zip, or .zipx for CType_BM.
        /// </summary>
        private bool AddToZip(WzBGTCommand cmd, string path)
        {
            string name = string.IsNullOrEmpty(_config.ToolDisplayName) ? "Files" : _config.ToolDisplayName;
            string zip = Path.Combine(Path.GetDirectoryName(path), name + ((cmd & WzBGTCommand.CType_BM) != 0 ? ".zipx" : ".zip"));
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
            string path = (string)typeof(FileItem).GetField("path", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(item);
            string name = (string)typeof(FileItem).GetField("name", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(item);
            return string.IsNullOrEmpty(path) ? Path.Combine(folder.name, name) : path;
        }

        private static DateTime? GetCreated(FileItem item)
        {
            DateTime? created = (DateTime?)typeof(FileItem).GetProperty("created", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(item);
            return created.HasValue && created.Value > DateTime.MinValue.AddDays(1) ? created : null;
        }

        private static void SetResult(FileItem item, bool ok)
        {
            typeof(FileItem).GetField("result", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(item, ok);
        }
    }
}
