/*
 * Loads a tool's .bgt XML into BGToolConfigData and builds the folder the tool scans. It can also
 * write the data back, carrying the file's existing dlg.template over unchanged. Item lists reach
 * the main program as JSON temp files: the command-line builders point it at those files, and
 * StartProcessInfo runs it on a worker thread and invokes callbacks once it exits. Cloud accounts
 * come from a per-process cache keyed by picker id and auth id, whose factories LoadAllPickers
 * registers once per process. The registry key under ToolsRegKey is shared with RegeditOperation:
 * LoadConfig records the config path there, and SaveScheduleDeleteData writes the values
 * GetScheduleDeleteData reads.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Serialization.Json;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml.Linq;
using Microsoft.Win32;
using GalroVel.Model;

namespace GalroVel
{
    /// <summary>
    /// Helpers shared by the tools: the .bgt config file, the JSON item lists handed to the main
    /// program, its command lines, temp files, and small file/format helpers.
    /// </summary>
    public static class Utils
    {
        /// <summary>
        /// Picker (storage provider) ids of the local ones (30 and 32 as the tools' folders set them; the others
        /// beside them, clear of the cloud providers' ids); every other id is a cloud provider.
        /// </summary>
        public enum PickerId
        {
            /// <summary>
            /// IsLocal treats Invalid as local too. WzBGT is the one named id it does not treat as
            /// local, and LoadAllPickers gives it a cloud provider.
            /// </summary>
            Invalid = 0,
            Desktop = 31,
            Explorer = 33,
            WzBGT = 34,
            Local = 30,
            Network = 32,
        }

        /// <summary>
        /// Joins spid and auth id in the _clouds keys (40 and "abc" give "40|abc") and marks the
        /// end of a display prefix in GetRealId.
        /// </summary>
        public const string SPLIT_GUID = "|";

        /// <summary>
        /// Same path as RegeditOperation's BGToolsKey. Each tool gets a subkey named by its GUID in
        /// braces, holding the config path and the schedule-for-deletion values.
        /// </summary>
        private const string ToolsRegKey = @"Software\QuavoTor Computing\QuavoTor\BGTools";
        private const string ConfigFileValue = "ConfigFile";

        /// <summary>
        /// The S4DEL manager the folders consult during a scan (set by GalroVelEx.RunTool).
        /// </summary>
        public static IntPtr S4delManagerForAnalysis = IntPtr.Zero;

        /// <summary>
        /// Cloud providers by picker id; LoadAllPickers fills it.
        /// </summary>
        public static readonly Dictionary<int, Func<string, ICustomCloud>> CloudProviders = new Dictionary<int, Func<string, ICustomCloud>>();

        /// <summary>
        /// Account objects keyed by "spid|authId". GetWzBGTcustomcloud builds each on first request
        /// and keeps it until ReleaseProviders clears the cache; every access locks on the
        /// dictionary itself.
        /// </summary>
        private static readonly Dictionary<string, ICustomCloud> _clouds = new Dictionary<string, ICustomCloud>();

        #region Config (.bgt)
        /// <summary>
        /// Reads a tool config. fileName is the .bgt path; when it is empty the file is found by
        /// configData.GUID through the path recorded under the tool's registry key. On success the
        /// path is recorded there, so the tool (and the main program) can find it by GUID.
        /// </summary>
        public static bool LoadConfig(string fileName, ref BGToolConfigData configData)
        {
            string path = fileName;
            // The registry lookup is attempted only when no path is given and the GUID is set; an
            // empty GUID without a path fails at the next check.
            if (string.IsNullOrEmpty(path) && configData.GUID != Guid.Empty)
            {
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(ToolsRegKey + "\\{" + configData.GUID + "}"))
                {
                    path = key?.GetValue(ConfigFileValue) as string;
                }
            }
            // A recorded path whose file has since gone also ends here, returning false with
            // configData left unchanged.
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                return false;
            }

            XElement root;
            Guid guid;
            try
            {
                // Only malformed XML is turned into false; other exceptions raised while reading
                // the file reach the caller.
                root = XDocument.Load(path).Root;
            }
            catch (System.Xml.XmlException)
            {
                return false;
            }
            // The root must be a bgtool element with a parseable guid attribute; the braced
            // upper-case form SaveXML writes parses here.
            if (root == null || root.Name.LocalName != "bgtool" || !Guid.TryParse((string)root.Attribute("guid"), out guid))
            {
                return false;
            }

            BGToolConfigData data = new BGToolConfigData();
            data.BgtFileName = path;
            // The explicit casts give null for a missing attribute, so each ?? supplies the
            // default. An attribute that is present but not a valid number or boolean throws
            // FormatException instead.
            data.ConfigVer = (int?)root.Attribute("version") ?? 1;
            data.GUID = guid;
            data.ToolType = ParseEnum((string)root.Attribute("type"), BGToolType.UnDefined);
            data.Class = ParseEnum((string)root.Attribute("class"), BGTClass.Canned);
            data.UICategory = ParseEnum((string)root.Attribute("category"), BGTUICategory.UnDefined);
            data.InternalName = (string)root.Attribute("name") ?? string.Empty;
            data.FolderDisplayName = (string)root.Attribute("folderDisplayName") ?? string.Empty;
            data.ToolDisplayName = (string)root.Attribute("toolDisplayName") ?? string.Empty;
            data.Description = (string)root.Attribute("description") ?? string.Empty;
            data.ConfigLocked = (bool?)root.Attribute("configLocked") ?? false;
            data.Locked = (bool?)root.Attribute("locked") ?? false;
            data.Recurse = (bool?)root.Attribute("recurse") ?? false;
            data.Automate = (bool?)root.Attribute("automate") ?? false;
            data.NeedsConfig = (bool?)root.Attribute("needsConfig") ?? false;
            // When iid is present, SetPropertiesFromIID runs after the attributes above are read,
            // so it sees this file's ConfigVer.
            data.iidGuid = (string)root.Attribute("iid");
            if (data.iidGuid != null)
            {
                data.SetPropertiesFromIID(data.ConfigVer);
            }

            // A folder without its own recurse attribute inherits the tool-level Recurse read
            // above, whereas exclfolder and destfolder default to false.
            data.Folders = root.Elements("folder").Select(e => new BGTXMLFolder
            {
                customFolder = ReadCustomFolder(e),
                isCloudFolder = (bool?)e.Attribute("cloud") ?? false,
                recurse = (bool?)e.Attribute("recurse") ?? data.Recurse,
                scanZip = (bool?)e.Attribute("scanZip") ?? false,
                Options = ReadFilters(e),
            }).ToList();
            data.ExclFolders = root.Elements("exclfolder").Select(e => new BGTExclFolder
            {
                customFolder = ReadCustomFolder(e),
                isCloudFolder = (bool?)e.Attribute("cloud") ?? false,
                recurse = (bool?)e.Attribute("recurse") ?? false,
            }).ToList();
            // DestFolder keeps its default when the file has no destfolder element.
            XElement dest = root.Element("destfolder");
            if (dest != null)
            {
                data.DestFolder = new BGTDestFolder
                {
                    customFolder = ReadCustomFolder(dest),
                    isCloudFolder = (bool?)dest.Attribute("cloud") ?? false,
                    recurse = (bool?)dest.Attribute("recurse") ?? false,
                    bgtAppendType = ParseEnum((string)dest.Attribute("append"), BGTAppendType.None),
                };
            }
            // The template is parsed here only for reading; SaveXML copies the raw element across
            // rather than rebuilding it from dlgTemplate.
            XElement template = root.Element("dlg.template");
            if (template != null)
            {
                data.dlgTemplate = ReadDlgTemplate(template);
            }

            // The scan folder is built before anything is recorded, so a tool whose folder cannot
            // be created fails without touching the registry.
            data.Folder = CreateFolder(ref data);
            if (data.Folder == null)
            {
                return false;
            }

            // Path.GetFullPath records an absolute path, so a later lookup by GUID works from any
            // working directory. Guid's default format is wrapped in braces to name the subkey.
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(ToolsRegKey + "\\{" + data.GUID + "}"))
            {
                key?.SetValue(ConfigFileValue, Path.GetFullPath(path));
            }
            // configData is replaced only on success; every failure path above leaves the caller's
            // value as it was.
            configData = data;
            return true;
        }

        /// <summary>
        /// Writes the config back to its file (BgtFileName), keeping the file's dlg.template.
        /// </summary>
        public static bool SaveXML(BGToolConfigData configData)
        {
            // Without a file name there is nowhere to write, so nothing is attempted.
            if (string.IsNullOrEmpty(configData.BgtFileName))
            {
                return false;
            }
            try
            {
                XElement oldTemplate = null;
                if (File.Exists(configData.BgtFileName))
                {
                    // The old template must be read before Save overwrites the file; when the file
                    // does not exist, there is simply no template to keep.
                    oldTemplate = XDocument.Load(configData.BgtFileName).Root?.Element("dlg.template");
                }
                // Enums are written by name and read back by ParseEnum ignoring case. Booleans
                // become "true"/"false", which the nullable bool casts in LoadConfig accept.
                XElement root = new XElement("bgtool",
                    new XAttribute("version", configData.ConfigVer),
                    new XAttribute("guid", configData.GUID.ToString("B").ToUpperInvariant()),
                    new XAttribute("type", configData.ToolType),
                    new XAttribute("class", configData.Class),
                    new XAttribute("category", configData.UICategory),
                    new XAttribute("name", configData.InternalName ?? string.Empty),
                    new XAttribute("folderDisplayName", configData.FolderDisplayName ?? string.Empty),
                    new XAttribute("toolDisplayName", configData.ToolDisplayName ?? string.Empty),
                    new XAttribute("description", configData.Description ?? string.Empty),
                    new XAttribute("configLocked", configData.ConfigLocked),
                    new XAttribute("locked", configData.Locked),
                    new XAttribute("recurse", configData.Recurse),
                    new XAttribute("automate", configData.Automate),
                    new XAttribute("needsConfig", configData.NeedsConfig));
                if (configData.iidGuid != null)
                {
                    root.Add(new XAttribute("iid", configData.iidGuid));
                }
                foreach (BGTXMLFolder folder in configData.Folders ?? new List<BGTXMLFolder>())
                {
                    // Local paths are written as held in memory, which after LoadConfig is the
                    // expanded form, so a %VAR% path in the original file is saved expanded.
                    XElement e = WriteCustomFolder("folder", folder.customFolder, folder.isCloudFolder, folder.recurse);
                    e.Add(new XAttribute("scanZip", folder.scanZip));
                    foreach (BGTFilter filter in folder.Options ?? new List<BGTFilter>())
                    {
                        // Only date and file-name filters are written; a filter of any other kind
                        // is not saved.
                        if (filter is BGTDateFilter date)
                        {
                            e.Add(new XElement("datefilter", new XAttribute("min", date.MinDays), new XAttribute("max", date.MaxDays)));
                        }
                        else if (filter is BGTFileNameFilter name)
                        {
                            e.Add(new XElement("namefilter", new XAttribute("include", name.IncludeInfo ?? string.Empty), new XAttribute("exclude", name.ExcludeInfo ?? string.Empty)));
                        }
                    }
                    root.Add(e);
                }
                foreach (BGTExclFolder folder in configData.ExclFolders ?? new List<BGTExclFolder>())
                {
                    root.Add(WriteCustomFolder("exclfolder", folder.customFolder, folder.isCloudFolder, folder.recurse));
                }
                if (configData.DestFolder != null)
                {
                    XElement e = WriteCustomFolder("destfolder", configData.DestFolder.customFolder, configData.DestFolder.isCloudFolder, configData.DestFolder.recurse);
                    e.Add(new XAttribute("append", configData.DestFolder.bgtAppendType));
                    root.Add(e);
                }
                // The kept template is appended last, after the folders, wherever it stood in the
                // old file.
                if (oldTemplate != null)
                {
                    root.Add(oldTemplate);
                }
                new XDocument(root).Save(configData.BgtFileName);
                return true;
            }
            catch (Exception)
            {
                // Any failure while reading the old file, building the tree or saving returns
                // false rather than throwing.
                return false;
            }
        }

        /// <summary>
        /// Empty or unrecognised text gives the default, and matching ignores case. Enum.TryParse
        /// also accepts a numeric string even when it names no member.
        /// </summary>
        private static T ParseEnum<T>(string value, T defaultValue) where T : struct
        {
            T result;
            return !string.IsNullOrEmpty(value) && Enum.TryParse(value, true, out result) ? result : defaultValue;
        }

        private static CustomFolder ReadCustomFolder(XElement e)
        {
            // Environment variables are expanded only for local folders; cloud paths are kept
            // literally. A missing spid means Local (30).
            string path = (string)e.Attribute("path") ?? string.Empty;
            bool cloud = (bool?)e.Attribute("cloud") ?? false;
            return new CustomFolder
            {
                FullPath = cloud ? path : Environment.ExpandEnvironmentVariables(path),
                Spid = (int?)e.Attribute("spid") ?? (int)PickerId.Local,
                AuthId = (string)e.Attribute("authId") ?? string.Empty,
                NickName = (string)e.Attribute("nickName") ?? string.Empty,
                ItemId = (string)e.Attribute("itemId") ?? string.Empty,
                ParentId = (string)e.Attribute("parentId") ?? string.Empty,
            };
        }

        private static XElement WriteCustomFolder(string name, CustomFolder folder, bool cloud, bool recurse)
        {
            // path and recurse are always written, but the cloud identity attributes only for
            // cloud folders, so a local folder reads back with spid Local.
            XElement e = new XElement(name, new XAttribute("path", folder?.FullPath ?? string.Empty), new XAttribute("recurse", recurse));
            if (cloud && folder != null)
            {
                e.Add(new XAttribute("cloud", true), new XAttribute("spid", folder.Spid), new XAttribute("authId", folder.AuthId ?? string.Empty),
                    new XAttribute("nickName", folder.NickName ?? string.Empty), new XAttribute("itemId", folder.ItemId ?? string.Empty),
                    new XAttribute("parentId", folder.ParentId ?? string.Empty));
            }
            return e;
        }

        private static List<BGTFilter> ReadFilters(XElement folder)
        {
            List<BGTFilter> filters = new List<BGTFilter>();
            // Children other than datefilter and namefilter are ignored, and the filters keep the
            // file's order.
            foreach (XElement e in folder.Elements())
            {
                if (e.Name.LocalName == "datefilter")
                {
                    // A missing bound leaves that side open: min defaults to 0 days and max to
                    // 99999.
                    filters.Add(new BGTDateFilter((int?)e.Attribute("min") ?? 0, (int?)e.Attribute("max") ?? 99999));
                }
                else if (e.Name.LocalName == "namefilter")
                {
                    // A missing include or exclude is passed on as null; SaveXML writes null back
                    // as an empty string.
                    filters.Add(new BGTFileNameFilter((string)e.Attribute("include"), (string)e.Attribute("exclude")));
                }
            }
            return filters;
        }

        /// <summary>
        /// dlg.template: sections of columns of ui elements (icon/slot, spacer/fill, label/text, a
        /// single control, controlgroup/fillgroup of controls); every attribute is kept as a
        /// name/value pair.
        /// </summary>
        private static DlgTemplate ReadDlgTemplate(XElement template)
        {
            // Sections, columns and their elements keep file order. Every attribute, id included,
            // is also kept in dlgAttributes.
            DlgTemplate result = new DlgTemplate { dlgSections = new List<DlgSection>() };
            foreach (XElement section in template.Elements("section"))
            {
                DlgSection dlgSection = new DlgSection { dlgAttributes = ReadAttributes(section), dlgColumns = new List<DlgColumn>() };
                foreach (XElement column in section.Elements("column"))
                {
                    DlgColumn dlgColumn = new DlgColumn { dlgAttributes = ReadAttributes(column), dlgUIElements = new List<DlgUIElement>() };
                    foreach (XElement element in column.Elements())
                    {
                        // Unknown element names yield null and are dropped here.
                        DlgUIElement uiElement = ReadUIElement(element);
                        if (uiElement != null)
                        {
                            dlgColumn.dlgUIElements.Add(uiElement);
                        }
                    }
                    dlgSection.dlgColumns.Add(dlgColumn);
                }
                result.dlgSections.Add(dlgSection);
            }
            return result;
        }

        private static DlgUIElement ReadUIElement(XElement element)
        {
            DlgUIElement result;
            switch (element.Name.LocalName)
            {
                case "icon":
                // Each pair of names maps to one class and the element name is not stored, so icon
                // and slot produce the same object apart from their attributes.
                case "slot":
                    result = new DlgIcon();
                    break;
                case "spacer":
                case "fill":
                    result = new DlgSpacer();
                    break;
                case "label":
                case "text":
                    result = new DlgLabel();
                    break;
                case "control":
                    result = new DlgControl();
                    break;
                case "controlgroup":
                case "fillgroup":
                    // Groups are the one case whose name is kept, as the group type. Their control
                    // children are read here with attributes and id; the group's own attributes
                    // are set below like any element.
                    DlgControlsGroup group = new DlgControlsGroup();
                    group.dlgContorlsGroupType = element.Name.LocalName == "fillgroup" ? DlgContorlsGroupType.FillGroup : DlgContorlsGroupType.ControlGroup;
                    group.dlgControls = element.Elements("control").Select(c => new DlgControl { dlgAttributes = ReadAttributes(c), elementId = (string)c.Attribute("id") }).ToList();
                    result = group;
                    break;
                default:
                    // Returning skips the shared assignments below, which would otherwise run on a
                    // null result.
                    return null;
            }
            result.dlgAttributes = ReadAttributes(element);
            result.elementId = (string)element.Attribute("id");
            return result;
        }

        private static List<DlgAttribute> ReadAttributes(XElement e)
        {
            return e.Attributes().Select(a => new DlgAttribute { name = a.Name.LocalName, value = a.Value }).ToList();
        }

        /// <summary>
        /// The folder a tool scans, by tool type: the virtual folders for temp, recycle bin, quick
        /// access and the deduplicator; otherwise the first configured (local or cloud) folder.
        /// </summary>
        private static BaseBGTFolder CreateFolder(ref BGToolConfigData data)
        {
            // The virtual folders take scanZip from the first configured folder, or false when
            // none is configured.
            bool scanZip = data.Folders != null && data.Folders.Count > 0 && data.Folders[0].scanZip;
            switch (data.ToolType)
            {
                case BGToolType.Temporary:
                    return new BGTVirtualTemporaryFolder(data.FolderDisplayName, data.Recurse, scanZip);
                case BGToolType.RecycleBin:
                    return new BGTRecycleBin(data.FolderDisplayName, data.Recurse, scanZip);
                case BGToolType.PinnedFolders:
                    return new BGTVirtualQuickAccessFolder(data.FolderDisplayName, ref data, data.Recurse, scanZip);
                case BGToolType.Deduper:
                case BGToolType.CannedDeduper:
                    return new BGTVirtualDeduplicatorFolder(data.FolderDisplayName, ref data, data.Recurse, scanZip);
                case BGToolType.ZenlaRoFolder:
                    Folder zenlaRo;
                    // When no usable folder is found the tool cannot load: returning null makes
                    // LoadConfig return false.
                    if (!BGTZenlaRoFolder.GetCorrectZenlaRoFolder(out zenlaRo))
                    {
                        return null;
                    }
                    return new BGTZenlaRoFolder(zenlaRo, data.Recurse, scanZip);
            }
            // Other tool types scan only the first configured folder; later entries do not affect
            // the scan folder.
            if (data.Folders == null || data.Folders.Count == 0)
            {
                return null;
            }
            BGTXMLFolder first = data.Folders[0];
            CustomFolder f = first.customFolder;
            // Cloud or local is decided by the folder's cloud flag, not by its spid.
            if (first.isCloudFolder)
            {
                return BGTCloudFolder.CreateInstance(f.AuthId, f.ItemId, f.ParentId, f.Spid, first.recurse, f.FullPath, string.Empty, f.NickName, first.scanZip);
            }
            return BGTLocalFolder.CreateInstance(f.FullPath, first.recurse, first.scanZip);
        }

        /// <summary>
        /// The filters of the tool's folders (date and file-name filters).
        /// </summary>
        public static List<BGTFilter> GetBGTOptions(BGToolConfigData configData)
        {
            // Filters of all folders are merged in folder order; a folder with null Options adds
            // nothing.
            List<BGTFilter> options = new List<BGTFilter>();
            if (configData.Folders != null)
            {
                foreach (BGTXMLFolder folder in configData.Folders)
                {
                    if (folder.Options != null)
                    {
                        options.AddRange(folder.Options);
                    }
                }
            }
            return options;
        }

        public static List<BGTFilterType> GetBGTFilters(BGToolConfigData configData)
        {
            List<BGTFilterType> filters = new List<BGTFilterType>();
            foreach (BGTFilter option in GetBGTOptions(configData))
            {
                // Any filter that is not a date filter counts as a file-name filter, and each type
                // appears once: filters date, name, date give FileDate, FileName.
                BGTFilterType type = option is BGTDateFilter ? BGTFilterType.FileDate : BGTFilterType.FileName;
                if (!filters.Contains(type))
                {
                    filters.Add(type);
                }
            }
            return filters;
        }
        #endregion

        #region Item lists (JSON)
        public static ItemList AnalysisJson(string fileName)
        {
            try
            {
                // FileShare.ReadWrite lets the read proceed while another process still has the
                // file open for writing. Any failure, malformed JSON included, returns null.
                using (FileStream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    var serializer = new DataContractJsonSerializer(typeof(ItemList));
                    return serializer.ReadObject(stream) as ItemList;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Writes the item list as JSON to fileName (a new temp file when null) and returns the
        /// path, or null when writing fails.
        /// </summary>
        public static string CreateJsonTempFileWithFileList(ItemList items, string fileName = null)
        {
            try
            {
                // GetTempFileName already creates the empty file; FileMode.Create then truncates
                // it, or replaces any existing file at a given name.
                if (string.IsNullOrEmpty(fileName))
                {
                    fileName = GetTempFileName();
                }
                using (FileStream stream = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.None))
                {
                    var serializer = new DataContractJsonSerializer(typeof(ItemList));
                    serializer.WriteObject(stream, items);
                }
                return fileName;
            }
            catch (Exception)
            {
                // Any failure returns null, so a caller has to check before building a command
                // line from it.
                return null;
            }
        }

        public static int GetFilesCountFromItemList(ItemList items)
        {
            if (items == null)
            {
                return 0;
            }
            // Folders with spid 0 add nothing, and every other folder adds its item count. Folders
            // with spid 30 (3 items), 0 (5 items) and 40 (2 items) give 5.
            return items.folders.Sum(f => f.spid == 0 ? 0 : f.items.Length);
        }

        /// <summary>
        /// The full paths of the listed files, in list order.
        /// </summary>
        public static string[] LocalItemListToArray(ItemList items)
        {
            if (items == null)
            {
                return new string[0];
            }
            // Same spid-0 rule as the count. An item without a path gets its folder's name joined
            // with its own: folder C:\Temp and item a.txt give C:\Temp\a.txt.
            return items.folders.Where(f => f.spid != 0).SelectMany(f => f.items.Select(i => string.IsNullOrEmpty(i.path) ? Path.Combine(f.name, i.name) : i.path)).ToArray();
        }

        public static CloudItemList BGTEntryListToCloudItemList(List<IBGTEntry> entries)
        {
            CloudItemList list = new CloudItemList();
            // Only cloud files are copied and other entries are skipped. Dates use the 14-digit
            // yyyyMMddHHmmss form and stay null when the source date is null.
            foreach (BGTCloudFile file in entries.OfType<BGTCloudFile>())
            {
                list.AddCloudItem(new CloudItem
                {
                    AuthId = file.AuthId,
                    ItemId = file.Id,
                    ParentId = file.ParentId,
                    Name = file.Name,
                    Path = file.FullPath,
                    Length = file.Size,
                    IsFolder = false,
                    Created = file.LastAccessDate?.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture),
                    Modified = file.LastModifiyTime?.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture),
                });
            }
            return list;
        }
        #endregion

        #region Temp files
        /// <summary>
        /// %TEMP%\QuavoTor\BackgroundTools: the JSON lists of pending notifications live here.
        /// </summary>
        public static string GetTempFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "QuavoTor", "BackgroundTools");
            // CreateDirectory does nothing when the folder already exists, so every call can use
            // it without checking first.
            Directory.CreateDirectory(folder);
            return folder;
        }

        public static string GetTempFileName()
        {
            // Writing an empty file claims the random name at once; format N gives 32 hex digits
            // without dashes.
            string fileName = Path.Combine(GetTempFolder(), "bgt" + Guid.NewGuid().ToString("N") + ".json");
            File.WriteAllText(fileName, string.Empty);
            return fileName;
        }

        /// <summary>
        /// A session file for the action window's run of the main program; it holds the free space
        /// of the listed drives and clouds, so the main program can report the space saved.
        /// </summary>
        public static string CreateSessionDataTempFile(ulong freeSpace)
        {
            // This file goes in the temp root, not in GetTempFolder. Its content is the number in
            // invariant digits, for example 1048576.
            string fileName = Path.Combine(Path.GetTempPath(), "bgtss" + Guid.NewGuid().ToString("N") + ".tmp");
            File.WriteAllText(fileName, freeSpace.ToString(CultureInfo.InvariantCulture));
            return fileName;
        }
        #endregion

        #region Main program
        /// <summary>
        /// The main program's path from its App Paths registry entry (quavotor32.exe or
        /// quavotor64.exe by process bitness).
        /// </summary>
        public static string GetQuavoTorExecutePath()
        {
            // A 4-byte pointer means a 32-bit process. The path is the key's default value, and an
            // empty string comes back when the entry or value is missing.
            string exeName = IntPtr.Size == 4 ? "quavotor32.exe" : "quavotor64.exe";
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\" + exeName))
            {
                return key?.GetValue(string.Empty) as string ?? string.Empty;
            }
        }

        /// <summary>
        /// The command line for the main program: /bgt {guid} /cmd flags /list "file" and the
        /// optional session file, window handle, expiry days (schedule commands) or timeout in
        /// minutes, and /notify when the command is a notification's action.
        /// </summary>
        public static string CreateWzBGTCommand(Guid guid, string fileName, string sessionPath, string windowHandle, WzBGTCommand command, int minutesOrDays = 0, bool fromNotification = false)
        {
            // Without a list file no command is built; the empty result tells the caller there is
            // nothing to run.
            if (string.IsNullOrEmpty(fileName))
            {
                return string.Empty;
            }
            StringBuilder sb = new StringBuilder();
            // command is written as its integer value, so combined flags become one number; the
            // guid uses the braced form.
            sb.AppendFormat("/bgt {0} /cmd {1} /list \"{2}\"", guid.ToString("B"), (int)command, fileName);
            if (!string.IsNullOrEmpty(sessionPath))
            {
                sb.AppendFormat(" /session \"{0}\"", sessionPath);
            }
            // The handle is passed only when command has one of the two window flags; otherwise it
            // is dropped even when given.
            if (!string.IsNullOrEmpty(windowHandle) && (command & (WzBGTCommand.WindowHandle | WzBGTCommand.Window)) != 0)
            {
                sb.AppendFormat(" /hwnd {0}", windowHandle);
            }
            // Zero or a negative value adds nothing. With 30, a ScheduleDelete or ScheduleWipe
            // flag gives " /days 30" and any other command gives " /timeout 30".
            if (minutesOrDays > 0)
            {
                bool schedule = (command & (WzBGTCommand.ScheduleDelete | WzBGTCommand.ScheduleWipe)) != 0;
                sb.AppendFormat(schedule ? " /days {0}" : " /timeout {0}", minutesOrDays);
            }
            if (fromNotification)
            {
                sb.Append(" /notify");
            }
            return sb.ToString();
        }

        /// <summary>
        /// Sign-in and picker selection carry only the tool's GUID, with no list file.
        /// </summary>
        public static string CreateSignInCloudCommand(Guid guid)
        {
            return string.Format("/bgt {0} /signin", guid.ToString("B"));
        }

        public static string CreateSelectPickerCommand(Guid guid)
        {
            return string.Format("/bgt {0} /selectpicker", guid.ToString("B"));
        }

        /// <summary>
        /// Starts the program; when it exits the callbacks run in order on a worker thread.
        /// </summary>
        public static void StartProcessInfo(string fileName, string arguments, params Action[] onExit)
        {
            // A background thread does not keep the process alive. The callbacks run on it too, so
            // any that touch the UI have to marshal back to the UI thread.
            Thread thread = new Thread(() => StartProcessInfoAndWaiting(fileName, arguments, onExit));
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// Starts the program, waits up to 30 minutes for it, then runs the callbacks in order.
        /// </summary>
        public static void StartProcessInfoAndWaiting(string fileName, string arguments, params Action[] onExit)
        {
            try
            {
                ProcessStartInfo info = new ProcessStartInfo(fileName, arguments);
                // With UseShellExecute false, fileName is started directly as an executable, not
                // through a shell file association.
                info.UseShellExecute = false;
                using (Process process = Process.Start(info))
                {
                    // 30 minutes is 1,800,000 ms. On timeout the wait ends but the program keeps
                    // running; disposing releases only the process handle. Process.Start can
                    // return null, hence the ?.
                    process?.WaitForExit(30 * 60 * 1000);
                }
            }
            finally
            {
                // In finally, so the callbacks run even when the start throws, before that
                // exception leaves the method; null entries are skipped.
                foreach (Action action in onExit)
                {
                    action?.Invoke();
                }
            }
        }

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, ref COPYDATASTRUCT lParam);

        /// <summary>
        /// The sequential layout and field order match the Win32 COPYDATASTRUCT that WM_COPYDATA
        /// carries.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct COPYDATASTRUCT
        {
            public IntPtr dwData;
            public int cbData;
            public IntPtr lpData;
        }

        private const int WM_COPYDATA = 0x004A;
        private const int COPYDATA_GOFOLDER = 0x4247;

        /// <summary>
        /// Asks the main program's files pane (parent window) to open the folder of the listed
        /// files, then deletes the list file.
        /// </summary>
        public static void SendGoFolderToFilesPane(IntPtr parentHandle, string fileList)
        {
            string text = fileList ?? string.Empty;
            // The unmanaged buffer holds the text as UTF-16 followed by a terminating null.
            IntPtr data = Marshal.StringToHGlobalUni(text);
            try
            {
                // cbData counts the terminating null: C:\a.json has 9 characters, so 20 bytes are
                // sent.
                COPYDATASTRUCT cds = new COPYDATASTRUCT { dwData = new IntPtr(COPYDATA_GOFOLDER), cbData = (text.Length + 1) * 2, lpData = data };
                // SendMessage returns only after the target window has handled the message, so
                // freeing the buffer afterwards does not take it from the receiver mid-use.
                SendMessage(parentHandle, WM_COPYDATA, IntPtr.Zero, ref cds);
            }
            finally
            {
                Marshal.FreeHGlobal(data);
                // The list file is deleted whether or not the message went through.
                if (!string.IsNullOrEmpty(fileList) && File.Exists(fileList))
                {
                    File.Delete(fileList);
                }
            }
        }

        /// <summary>
        /// Stores the chosen schedule-for-deletion settings for the tool.
        /// </summary>
        public static void SaveScheduleDeleteData(string guid, int expireDays, bool wipe)
        {
            // Braces are trimmed and then re-added, so "{guid}" and "guid" address the same
            // subkey, the one RegeditOperation.GetScheduleDeleteData reads. CreateSubKey makes the
            // subkey when missing.
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(ToolsRegKey + "\\{" + guid.Trim('{', '}') + "}"))
            {
                key?.SetValue("ScheduleDeleteDays", expireDays, RegistryValueKind.DWord);
                key?.SetValue("ScheduleDeleteWipe", wipe ? 1 : 0, RegistryValueKind.DWord);
            }
        }
        #endregion

        #region Clouds
        private const string LoadPickersSwitch = "/pickers";
        private static bool _pickersLoaded;

        /// <summary>
        /// Registers a provider over the picker core for each cloud provider the main program
        /// offers, and for the tools' own id (the pinned items). The main program, found through
        /// App Paths, registers the providers it offers with the picker core when its entry point
        /// runs with /pickers in this process; a main program that is no .NET assembly offers none.
        /// </summary>
        public static void LoadAllPickers()
        {
            lock (CloudProviders)
            {
                if (_pickersLoaded)
                {
                    return;
                }
                // The flag is set before loading, so a process makes at most one attempt, even
                // when that attempt throws.
                _pickersLoaded = true;
                string mainProgram = GetQuavoTorExecutePath();
                if (File.Exists(mainProgram))
                {
                    try
                    {
                        // The string array is the entry point's single argument, as if the program
                        // were started with /pickers. A file that is not a .NET assembly raises
                        // BadImageFormatException and is passed over.
                        Assembly.LoadFrom(mainProgram).EntryPoint?.Invoke(null, new object[] { new[] { LoadPickersSwitch } });
                    }
                    catch (BadImageFormatException)
                    {
                    }
                }
                // Each foreach iteration has its own spid, so each factory builds a
                // PickerCustomCloud for its own id; a repeated id replaces the earlier entry.
                foreach (int spid in PickerCustomCloud.GetProviderIds().Concat(new[] { (int)PickerId.WzBGT }))
                {
                    CloudProviders[spid] = authId => new PickerCustomCloud(spid, authId);
                }
            }
        }

        public static void ReleaseProviders()
        {
            lock (_clouds)
            {
                // Only the account cache is emptied. The factories and the loaded flag stay, so
                // later lookups build fresh accounts from the same factories.
                _clouds.Clear();
            }
        }

        /// <summary>
        /// The cloud account for a picker id and auth id (one object per account).
        /// </summary>
        public static ICustomCloud GetWzBGTcustomcloud(int spid, string authId)
        {
            // Makes sure the factories exist before the first account is built.
            LoadAllPickers();
            string key = spid + SPLIT_GUID + authId;
            lock (_clouds)
            {
                ICustomCloud cloud;
                if (!_clouds.TryGetValue(key, out cloud))
                {
                    Func<string, ICustomCloud> factory;
                    // An id without a factory still gets an account, with null as its provider.
                    // Repeated calls with the same spid and authId return the same object until
                    // ReleaseProviders.
                    cloud = new WzBGTCustomCloud(spid, authId, CloudProviders.TryGetValue(spid, out factory) ? factory(authId) : null);
                    _clouds[key] = cloud;
                }
                return cloud;
            }
        }

        public static string GetServerOrNickName(int spid, string authId)
        {
            ICustomCloud cloud = GetWzBGTcustomcloud(spid, authId);
            // The nick name wins; a null or empty one falls back to the account's name.
            string nickName = cloud.GetNickName();
            return string.IsNullOrEmpty(nickName) ? cloud.GetName() : nickName;
        }

        /// <summary>
        /// Ids may carry a display prefix before SPLIT_GUID; the real id is the part after it.
        /// </summary>
        public static string GetRealId(string id)
        {
            if (string.IsNullOrEmpty(id))
            {
                return id;
            }
            // The last separator counts: "a|b|c" gives "c", "abc" stays "abc", and "x|" gives an
            // empty string. Null and empty come back unchanged.
            int index = id.LastIndexOf(SPLIT_GUID, StringComparison.Ordinal);
            return index < 0 ? id : id.Substring(index + SPLIT_GUID.Length);
        }

        public static bool IsLocal(PickerId id)
        {
            switch (id)
            {
                // Invalid counts as local alongside the four local ids. WzBGT and every other
                // value, named or not, are not local.
                case PickerId.Invalid:
                case PickerId.Desktop:
                case PickerId.Explorer:
                case PickerId.Local:
                case PickerId.Network:
                    return true;
            }
            return false;
        }
        #endregion

        #region Files
        private const int ERROR_ACCESS_DENIED = 5;
        private const int ERROR_SHARING_VIOLATION = 32;

        /// <summary>
        /// True when the file cannot be opened exclusively; errorCode then holds the Win32 error
        /// (sharing violation or access denied).
        /// </summary>
        public static bool IsFileLocked(string path, ref int errorCode)
        {
            // A missing file is reported as not locked. errorCode is left untouched in that case
            // and when the open succeeds.
            if (!File.Exists(path))
            {
                return false;
            }
            try
            {
                // ReadWrite with FileShare.None fails while any other handle to the file is open.
                // The stream is closed at once, since the open is only a test.
                using (new FileStream(path, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                {
                }
                return false;
            }
            catch (UnauthorizedAccessException)
            {
                // Denied access, including a read-only file opened for writing, maps to
                // ERROR_ACCESS_DENIED.
                errorCode = ERROR_ACCESS_DENIED;
                return true;
            }
            catch (IOException)
            {
                // Every other I/O failure is reported as a sharing violation.
                errorCode = ERROR_SHARING_VIOLATION;
                return true;
            }
        }

        public static string GetDirectoryName(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return string.Empty;
            }
            // Trailing backslashes are ignored: C:\a\b\ gives C:\a, C:\a gives C:, and \x or a
            // bare name gives an empty string.
            int index = path.TrimEnd('\\').LastIndexOf('\\');
            return index <= 0 ? string.Empty : path.Substring(0, index);
        }

        public static bool ValidateZipFile(string name)
        {
            // Only the last extension counts and case is ignored, so a.ZIPX passes and a.zip.bak
            // does not.
            string ext = Path.GetExtension(name ?? string.Empty);
            return ext.Equals(".zip", StringComparison.OrdinalIgnoreCase) || ext.Equals(".zipx", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// "0 bytes", "512 bytes", "1.5 KB", "2.00 MB"... (1024-based).
        /// </summary>
        public static string FormatBytes(long bytes)
        {
            string[] units = { "bytes", "KB", "MB", "GB", "TB" };
            double value = bytes;
            int unit = 0;
            // Divides until the value is below 1024 or the unit is TB. 1536 gives 1.5 KB, and
            // 2097152 gives 2 MB because 0.## drops trailing zeros. Larger values stay in TB, and
            // negative sizes are never divided.
            while (value >= 1024 && unit < units.Length - 1)
            {
                value /= 1024;
                unit++;
            }
            // The bytes case prints the exact integer; the other units use the current culture's
            // decimal separator.
            return unit == 0 ? string.Format("{0} {1}", bytes, units[0]) : string.Format("{0:0.##} {1}", value, units[unit]);
        }

        /// <summary>
        /// True when .NET Framework 4.5 or later runs (the release key of the v4 setup).
        /// </summary>
        public static bool DotNet4Version
        {
            get
            {
                using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\NET Framework Setup\NDP\v4\Full"))
                {
                    // A missing key or a non-integer value gives false.
                    return key?.GetValue("Release") is int release && release >= 378389;
                }
            }
        }

        /// <summary>
        /// Loads an assembly that lies beside this one.
        /// </summary>
        public static Assembly GetAssembly(string dllName)
        {
            // The folder comes from this assembly's own location, not the working directory;
            // LoadFrom throws when the file is missing.
            string folder = Path.GetDirectoryName(typeof(Utils).Assembly.Location);
            return Assembly.LoadFrom(Path.Combine(folder, dllName));
        }

        /// <summary>
        /// Turns a wildcard pattern ("*.tmp", "a?c.*") into a whole-name, case-insensitive regex.
        /// </summary>
        public static class WildcardsToRegex
        {
            public static Regex Convert(string pattern)
            {
                // A blank pattern gives null, so callers have to handle the case of no regex.
                if (string.IsNullOrWhiteSpace(pattern))
                {
                    return null;
                }
                try
                {
                    // Escape turns * into \* and ? into \?, which are then replaced: a?c.* becomes
                    // ^a.c\..*$. The anchors force a match of the whole name.
                    string regex = "^" + Regex.Escape(pattern.Trim()).Replace(@"\*", ".*").Replace(@"\?", ".") + "$";
                    return new Regex(regex, RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
                }
                catch (ArgumentException)
                {
                    return null;
                }
            }
        }
        #endregion
    }
}
