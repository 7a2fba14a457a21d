/*
 * Holds the data types used by background tools: filter objects built from semicolon-separated
 * wildcard strings, a tree of dialog-template nodes, records for source, destination and excluded
 * folders, and a per-tool configuration struct. The struct packs its feature flags into the low 15
 * bits of a braced GUID string. CreateIIDGuid writes that string, SetPropertiesFromIID reads it
 * back, and the Supports and UserModifiable properties each test one bit of the result. FileItem,
 * DuplicateFileItem, Folder and ItemList form a DataContract-serialized list of folders holding
 * files, which can carry a notification record.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;
using GalroVel.Model;

// ReSharper disable once CheckNamespace

// XmlElement (non-dictionary-style) filters
namespace GalroVel
{
	/// <summary>
	/// Empty base class, so date and file-name filters can share one List&lt;BGTFilter&gt;, as in
	/// BGTXMLFolder.Options.
	/// </summary>
	public abstract class BGTFilter
	{
	}

	// XML filter classes
	public class BGTDateFilter : BGTFilter
	{
		/// <summary>
		/// Stores the day bounds as given, with no check that min is at most max or that either
		/// value is non-negative.
		/// </summary>
		public BGTDateFilter(int min, int max)
		{
			MinDays = min;
			MaxDays = max;
		}

		public int MinDays;
		public int MaxDays;
	}

	public class BGTFileNameFilter : BGTFilter
	{
		/// <summary>
		/// Each argument is a semicolon-separated list of wildcard patterns, and each pattern
		/// becomes one Regex. A null or empty argument leaves its list empty and its Info field
		/// null.
		/// </summary>
		public BGTFileNameFilter(string include, string exclude)
		{
			Include = new List<Regex>();
			if (!string.IsNullOrEmpty(include))
			{
				IncludeInfo = include;
				foreach (string i in include.Split(';'))
				{
					// A "*.*" entry discards the patterns already added and ends the loop, so any
					// later entries are ignored: "a*;*.*;b*" ends with an empty Include list.
					if (i == "*.*")
					{
						// clears the include list and filters everything
						Include.Clear();
						break;
					}

					// When the converter returns null, the pattern is skipped without any error.
					Regex? regex = Utils.WildcardsToRegex.Convert(i);
					if (regex != null)
					{
						Include.Add(regex);
					}
				}
			}

			// Unlike Include, the exclude list has no "*.*" shortcut, so every pattern goes
			// through the converter.
			Exclude = new List<Regex>();
			if (!string.IsNullOrEmpty(exclude))
			{
				ExcludeInfo = exclude;
				foreach (string i in exclude.Split(';'))
				{
					Regex? regex = Utils.WildcardsToRegex.Convert(i);
					if (regex != null)
					{
						Exclude.Add(regex);
					}
				}
			}
		}

		public List<Regex> Include;
		public List<Regex> Exclude;

		public string? IncludeInfo;
		public string? ExcludeInfo;
	}

	// dlg.template deserialization
	public class DlgTemplate
	{
		public List<DlgSection> dlgSections = null!;
	}

	public class DlgSection
	{
		// there don't seem to be other attributes in section's dlg.template element
		public List<DlgAttribute> dlgAttributes = null!;

		// minimum count is one
		public List<DlgColumn> dlgColumns = null!;
	}

	public class DlgColumn
	{
		// width, align, anchor
		public List<DlgAttribute> dlgAttributes = null!;

		// minimum count is one
		public List<DlgUIElement> dlgUIElements = null!;
	}

	// not irecognized element
	public class DlgAttribute
	{
		public string name = null!;
		public string value = null!;
	}

	// represents icon/label/control group/spacer
	public class DlgIcon : DlgUIElement // slot element has same attributes as an icon
	{
	}

	public class DlgSpacer : DlgUIElement // fill element has same attributes as a spacer
	{
	}

	public class DlgLabel : DlgUIElement // text element has same attributes as a label
	{
	}

	// control group consists of a number of control elements
	public class DlgControlsGroup : DlgUIElement // fillgroup element has same attributes as a control group
	{
		public DlgContorlsGroupType dlgContorlsGroupType;
		public List<DlgControl> dlgControls = null!;
	}

	public class DlgControl : DlgUIElement
	{
	}

	// common base class for all dlg ui items
	public class DlgUIElement
	{
		public List<DlgAttribute> dlgAttributes = null!;
		public string? elementId;
	}

	/// <summary>
	/// Source-folder entry whose optional Options list holds the BGTFilter instances (date or
	/// file-name) configured for this folder.
	/// </summary>
	public class BGTXMLFolder
	{
		public CustomFolder customFolder = null!;
		public List<BGTFilter>? Options;
		public bool scanZip;
		public bool isCloudFolder;
		public bool recurse;
	}

	public class BGTDestFolder
	{
		public CustomFolder customFolder = null!;
		public BGTAppendType bgtAppendType;
		public bool isCloudFolder;
		public bool recurse;
	}

	public class BGTExclFolder
	{
		public CustomFolder customFolder = null!;
		public bool isCloudFolder;
		public bool recurse;
	}

	/// <summary>
	/// Because this is a struct, an assignment or a by-value argument makes an independent copy, so
	/// calling SetPropertiesFromIID or CreateIIDGuid on a copy leaves the original's Properties and
	/// iidGuid unchanged.
	/// </summary>
	public struct BGToolConfigData
	{
		public string BgtFileName;
		public int ConfigVer;
		public Guid GUID;
		public BGToolType ToolType;
		public BGTClass Class;
		public BGTUICategory UICategory;
		public string InternalName;
		public string FolderDisplayName;
		public string ToolDisplayName;
		public string Description;
		public bool ConfigLocked;
		public bool Locked;
		public string? iidGuid;
		public DlgTemplate? dlgTemplate;
		public bool Recurse; // ??? - works on xml file, not part of iid guid
		public bool Automate; // ??? - works on xml file, not part of iid guid
		public GalroVelProps.BGToolProps Properties;
		public bool NeedsConfig;
		public BaseBGTFolder Folder;
		public List<BGTXMLFolder>? Folders; // folders to scan
		public List<BGTExclFolder>? ExclFolders; // and another list of excluded folders
		public BGTDestFolder? DestFolder;

		/// <summary>
		/// True only for Deduper and Organizer; every other tool type gives false.
		/// </summary>
		public bool CanCreateInstance => ToolType is BGToolType.Deduper or BGToolType.Organizer;
		/// <summary>
		/// Each flag property below is true when its bit is set in Properties, so it reflects
		/// whatever SetPropertiesFromIID last stored.
		/// </summary>
		public bool RequiresPro => (Properties & GalroVelProps.BGToolProps.RequiresPro) != 0;

		public bool SupportsExcludedFolders =>
			(Properties & GalroVelProps.BGToolProps.SupportsExcludedFolders) != 0;

		public bool SupportsFileNameFilter =>
			(Properties & GalroVelProps.BGToolProps.SupportsFileNameFilter) != 0;

		public bool SupportsDateFilter => (Properties & GalroVelProps.BGToolProps.SupportsDateFilter) != 0;

		public bool UserModifiableDateFilter =>
			(Properties & GalroVelProps.BGToolProps.UserModifiableDateFilter) != 0;

		public bool UserModifiableFileNameFilter =>
			(Properties & GalroVelProps.BGToolProps.UserModifiableFileNameFilter) != 0;

		public bool SupportsMultiFolders =>
			(Properties & GalroVelProps.BGToolProps.SupportsMultipleSourceFolders) != 0;

		public bool UserModifiableSourceFolders =>
			(Properties & GalroVelProps.BGToolProps.UserModifiableSourceFolders) != 0;

		public bool SupportsLookInsideZip =>
			(Properties & GalroVelProps.BGToolProps.SupportsLookInsideZip) != 0;

		public bool SupportsAppendToDestFolder =>
			(Properties & GalroVelProps.BGToolProps.SupportsAppendToDestFolder) != 0;

		public bool SupportsAutomate =>
			(Properties & GalroVelProps.BGToolProps.SupportsAutomate) != 0;

		/// <summary>
		/// Reads the flags back from iidGuid and returns false for an unknown Version or on any
		/// exception, such as a null, too short or non-hex iidGuid. In every false case Properties
		/// is left unchanged.
		/// </summary>
		public bool SetPropertiesFromIID(int Version)
		{
			try
			{
				// Takes the last eight hex digits before the closing brace: for
				// "{...-1234abcd0005}" the slice is "abcd0005", which parses to 0xABCD0005.
				long val = long.Parse(iidGuid!.Substring(iidGuid.Length - 9, 8),
					System.Globalization.NumberStyles.HexNumber);

				switch (Version)
				{
					case 1:
					case 2:
						// Versions 1 and 2 both keep only the low 15 bits, so 0xABCD0005 becomes
						// 0x0005.
						val &= 0x7FFF;
						break;
					default:
						return false;
				}

				Properties = (GalroVelProps.BGToolProps)val;
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// Builds a new random GUID whose last eight hex digits keep their upper 17 bits and carry
		/// props in the low 15 bits, then wraps it in braces, which is the form
		/// SetPropertiesFromIID slices.
		/// </summary>
		public void CreateIIDGuid(GalroVelProps.BGToolProps props)
		{
			iidGuid = Guid.NewGuid().ToString(); // 00000000-0000-0000-0000-000000000000
			// Example with props = 5: last digits "abcd1234" parse to 0xABCD1234, masking with
			// ~0x7FFF gives 0xABCD0000, and OR with 5 gives 0xABCD0005, written as "abcd0005".
			// Only the low 15 bits of props survive the round trip, because higher bits are masked
			// off on the way back.
			string s = Convert.ToString(
				((long.Parse(iidGuid.Substring(iidGuid.Length - 8),
					 System.Globalization.NumberStyles.HexNumber) & ~0x7FFF) | (int)props),
				16);
			// Convert.ToString drops leading zeros, so a value such as 0x5 comes out as "5" and is
			// padded back to "00000005" to keep the last GUID group twelve digits long.
			s = s.PadLeft(8, '0');
			// The original last eight characters are replaced, so the result is 36 GUID characters
			// plus two braces.
			iidGuid = "{" + iidGuid.Substring(0, iidGuid.Length - 8) + s + "}";
			iidGuid.ToUpper();
		}
	}

	/// <summary>
	/// Pairs a GUID with a tool type; both values are fixed at construction and exposed read-only.
	/// </summary>
	public struct BGTCannedToolGuid
	{
		private readonly Guid _guid;
		private readonly BGToolType _type;

		public BGTCannedToolGuid(Guid g, BGToolType t)
		{
			_guid = g;
			_type = t;
		}

		public Guid Guid => _guid;

		public BGToolType ToolType => _type;
	}

	public class WzBGTUtilsEDP
	{
		[System.Runtime.InteropServices.DllImport("WzEDPHelper32.dll", EntryPoint = "UnProtectItem", ExactSpelling = true, CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
		static extern bool UnProtectItem32(string filePath);

		[System.Runtime.InteropServices.DllImport("WzEDPHelper64.dll", EntryPoint = "UnProtectItem", ExactSpelling = true, CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
		static extern bool UnProtectItem64(string filePath);

		/// <summary>
		/// Returns false instead of throwing when the native call fails to load or raises an
		/// exception, so a caller sees the same result as when the helper reports failure.
		/// </summary>
		public static bool UnProtectItem(string filePath)
		{
			try
			{
				// IntPtr.Size is 4 in a 32-bit process, which picks the 32-bit helper; any other
				// size uses the 64-bit one.
				return IntPtr.Size == 4 ? UnProtectItem32(filePath) : UnProtectItem64(filePath);
			}
			catch
			{
				return false;
			}
		}
	}

	[DataContract]
	[System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
	public class BGTNotificationJsonData
	{
		[DataMember]
		public string? id { get; set; }

		[DataMember]
		public string? cmd { get; set; }

		[DataMember]
		public string? detail { get; set; }

		[DataMember]
		public string? summary { get; set; }

		[DataMember]
		public string? time { get; set; }

		[DataMember]
		public int toolType { get; set; }

		[DataMember]
		public int fileNumber { get; set; }

		[DataMember]
		public int ignoredFileNumber { get; set; }

		[DataMember]
		public bool processed { get; set; }

		[DataMember]
		public int processedFileNumber { get; set; }

		/// <summary>
		/// Sets every member explicitly to null, zero or false.
		/// </summary>
		public BGTNotificationJsonData()
		{
			// watched notification
			id = null;
			cmd = null;
			detail = null;
			summary = null;
			time = null;
			toolType = 0;
			fileNumber = 0;
			ignoredFileNumber = 0;
			processed = false;
			processedFileNumber = 0;
		}
	}

	[DataContract]
	[System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
	public class FileItem
	{
		[DataMember]
		// ReSharper disable once UnassignedField.Local
		internal string name;

		[DataMember]
		// ReSharper disable once UnassignedField.Local
		internal string path;

		private string? _iid;

		[DataMember]
		internal string? iid
		{
			// The getter turns an unset value into an empty string, so readers never see null even
			// though the type is nullable.
			get => _iid ?? string.Empty;
			set => _iid = value;
		}

		private string? _pid;

		[DataMember]
		internal string? pid
		{
			get => _pid ?? string.Empty;
			set => _pid = value;
		}

		[DataMember]
		// ReSharper disable once UnassignedField.Local
		internal long length;

		private DateTime? _created;

		[DataMember]
		internal DateTime? created
		{
			// An unset date reads back as one day after DateTime.MinValue rather than null.
			get => _created ?? DateTime.MinValue.AddDays(1);
			set => _created = value;
		}

		private DateTime? _modified;

		[DataMember]
		internal DateTime? modified
		{
			get => _modified ?? DateTime.MinValue.AddDays(1);
			set => _modified = value;
		}

		[DataMember]
		internal bool result;

		// ReSharper disable once MemberCanBeProtected.Global
		public FileItem(string name, string path, long length = 0, DateTime? created = null,
			DateTime? modified = null, string? itemId = null, string? parentId = null)
		{
			this.name = name;
			this.path = path;
			this.iid = itemId;
			this.pid = parentId;
			this.length = length;
			this.created = created;
			this.modified = modified;
			// result starts as true for every item built with this constructor.
			result = true;
		}
	}

	[DataContract]
	[System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
	public class DuplicateFileItem : FileItem
	{
		[DataMember]
		// ReSharper disable once UnassignedField.Local
		internal int groupId;

		// ReSharper disable once MemberCanBeProtected.Global
		public DuplicateFileItem(string name, string path, int groupId, long length = 0, DateTime? created = null,
			DateTime? modified = null, string? itemId = null, string? parentId = null) : base(name, path, length,
			created, modified, itemId, parentId)
		{
			// The base constructor has already run by this point and filled the shared file
			// fields; only groupId is added here.
			this.groupId = groupId;
		}
	}

	[DataContract]
	[System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
	public class Folder
	{
		[DataMember]
		public string name { get; set; } = null!;

		/// <summary>
		/// Serialized view of Items. The getter copies the list into a new array on every call, and
		/// the setter replaces the list with a copy, so editing the returned array does not change
		/// the folder.
		/// </summary>
		[DataMember]
		internal FileItem[] items
		{
			get => Items.ToArray();
			set => Items = new List<FileItem>(value);
		}

		[DataMember]
		public int spid { get; set; }

		private string? _iid;

		[DataMember]
		public string? iid
		{
			get => _iid ?? string.Empty;
			set => _iid = value;
		}

		private string? _pid;

		[DataMember]
		public string? pid
		{
			get => _pid ?? string.Empty;
			set => _pid = value;
		}

		private string? _aid;

		[DataMember]
		public string? aid
		{
			get => _aid ?? string.Empty;
			set => _aid = value;
		}

		public void AddFile(FileItem item)
		{
			Items.Add(item);
		}

		public void RemoveFile(FileItem item)
		{
			// List.Remove drops only the first matching entry, and since FileItem does not
			// override Equals, matching is by reference.
			Items.Remove(item);
		}

		[IgnoreDataMember]
		private List<FileItem> Items = new List<FileItem>();
	}

	/// <summary>
	/// KnownType lets the serializer accept DuplicateFileItem objects where FileItem is declared
	/// inside the folders' item arrays.
	/// </summary>
	[DataContract]
	[KnownType(typeof(DuplicateFileItem))]
	[System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
	public class ItemList
	{
		[DataMember]
		public Folder[] folders
		{
			get => Folders.ToArray();
			set => Folders = new List<Folder>(value);
		}

		/// <summary>
		/// Counts through the folders getter, which builds a new array on every call.
		/// </summary>
		[IgnoreDataMember]
		public int Count => folders.Count();

		[DataMember]
		public BGTNotificationJsonData? notificationJsonData;

		[DataMember]
		public string? spaceSaving;

		public void AddFolder(Folder folder)
		{
			Folders.Add(folder);
		}

		/// <summary>
		/// A list counts as empty when it has no folders or exactly one folder with no files. Two
		/// folders with no files count as non-empty.
		/// </summary>
		public bool Empty
		{
			get
			{
				if (Folders.Count == 0)
					return true;
				// Folders[0].items copies that folder's files into an array only to read its
				// length.
				if (Folders.Count == 1 && Folders[0].items.Length == 0)
					return true;
				return false;
			}
		}

		[IgnoreDataMember]
		private List<Folder> Folders = new List<Folder>();
	}

// ReSharper restore CheckNamespace
}
