/*
 * Reads and writes the installed application's registry settings: version, UI language, install
 * path, update-check preferences, snooze state and usage counts. GetRegKey calls advapi32 directly
 * so a caller can choose the 64-bit or 32-bit registry view. Many lookups first ask
 * IsQuavoTor64Exe which view matches the installed executable. Update-check and suite values under
 * the current user are read and written through Microsoft.Win32.RegistryKey instead. The UI
 * language falls back from the user's setting to the machine's, then to the thread culture, then
 * to English (1033). A language is accepted only if it has a value under the Langs key.
 */
namespace DormeTix
{
	using System;
	using System.Text;
	using System.Runtime.InteropServices;
	using System.Windows.Forms;
	using Microsoft.Win32;
	using System.Globalization;
	using System.Security.Principal;
	using System.IO;

	public static class RegeditUtil
	{
		/// <summary>
		/// Base key for Version, ExeBits and ProductCode under the local machine, and for UseCount
		/// under the current user.
		/// </summary>
		private const string WzKey = @"SOFTWARE\QuavoTor Computing\QuavoTor\QuavoTor";
		private const string WzPolicesKey = @"SOFTWARE\QuavoTor Computing\QuavoTor\Policies";
		private const string ExeBitsValueKey = "ExeBits";
		private const string QuavoTorLangsRegistryKey = @"SOFTWARE\QuavoTor Computing\QuavoTor\Langs";
		private const int EnglishLangID = 1033; // English
		private const string QuavoTorLangsValueKey = "InstalledUILangID";
		private const string ElvinixKey = @"SOFTWARE\QuavoTor Computing";
		private const string WzUpdateKey = @"SOFTWARE\QuavoTor Computing\DIPUS\{0}\{1}";
		private const string QUAVOTOR_INSTALL_REG_PATH = @"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\";
		private const string WzSuiteKey = @"SOFTWARE\QuavoTor Computing\QuavoTor\Suite";
		private const string WzUpdateCheckKey = @"SOFTWARE\QuavoTor Computing\QuavoTor\UpdateCheck";
		private const string WzUpdatePromptValueKey = "AskFirst";
		private const string WzUpdateFreqValueKey = "CurrentPeriod";
		private const string WzProductCodeValueKey = "ProductCode";
		private const string WzEnterpriseValueKey = "Enterprise";
		private const string WzDipusKeyName = "DIPUS";
		private const string WzSubsLastCheck = "slc";
		private const string WzSubsStatus = "sbs";
		private const string WzNeedUpdateValueKey = "LastCheckResults";
		private const string WzNeedUpdateLazyValueKey = "LastCheckResultsLazy";
		private const string WzLastCheckVerValueName = "LastUpdateVer";
		private const string WzNoUpdateValueKey = "NoUpdateChecking";
		private const string WzLastSnoozeInfo = "LastSnoozeInfo";
		private const string WzUseCount = "UseCount";
		/// <summary>
		/// Parsed with the invariant culture as two-digit month, two-digit day and four-digit year,
		/// separated by slashes.
		/// </summary>
		private const string DateFormat = "MM/dd/yyyy";
		private const int DefaultSnoozeDate = 1; //1 day
		private const int DefaultSnoozeCount = 1; //1 time

		public static UIntPtr HKEY_LOCAL_MACHINE = new UIntPtr(0x80000002u);
		public static UIntPtr HKEY_CURRENT_USER = new UIntPtr(0x80000001u);

		public const int WM_USER = 0x0400;

		/// <summary>
		/// Returns 0 (ERROR_SUCCESS) when the key opens; any other value is a Win32 error code and
		/// leaves the handle unusable.
		/// </summary>
		[DllImport("advapi32.dll")]
		public static extern int RegOpenKeyEx(UIntPtr hKey, string lpSubKey, int ulOptions, int samDesired, out IntPtr phkResult);

		[DllImport("advapi32.dll")]
		public static extern int RegCloseKey(IntPtr hKey);

		[DllImport("advapi32.dll")]
		public static extern int RegQueryValueEx(IntPtr hKey, string lpValueName, int lpReserved, ref uint lpType, StringBuilder lpData, ref uint lpcbData);
		/// <summary>
		/// Opens the key with query rights plus the requested view flag, so the same path reaches
		/// either the native view or the WOW6432Node view whatever this process's bitness. It then
		/// reads the named value as text into a 1024-sized buffer.
		/// </summary>
		public static string GetRegKey(
			UIntPtr inHive,
			string inKeyName,
			string inPropertyName,
			RegSAM in32or64key)
		{
			IntPtr hkey = IntPtr.Zero;
			String retval = String.Empty;
			try
			{

				int lRetVal = RegOpenKeyEx(
					inHive,
					inKeyName,
					0,
					(int)RegSAM.QueryValue | (int)in32or64key,
					out hkey);
				if (lRetVal == 0)
				{
					uint lpType = 0;
					uint dataLen = 1024;
					var sb = new StringBuilder((int)dataLen);
					RegQueryValueEx(
						hkey,
						inPropertyName,
						0,
						ref lpType,
						sb,
						ref dataLen);
					retval = sb.ToString();
				}
				// Returns the empty string when the key cannot be opened. If advapi32 cannot be
				// loaded, the catch reads through RegistryKey instead: any hive other than
				// HKEY_LOCAL_MACHINE maps to the current user, and any view other than WOW64_64Key
				// maps to the 32-bit view.
				return retval;
			}
			catch (DllNotFoundException)
			{
				// No advapi32 (Mono): the same value from the managed registry, which Mono keeps in files.
				using (RegistryKey key = RegistryKey.OpenBaseKey(inHive == HKEY_LOCAL_MACHINE ? RegistryHive.LocalMachine : RegistryHive.CurrentUser, in32or64key == RegSAM.WOW64_64Key ? RegistryView.Registry64 : RegistryView.Registry32).OpenSubKey(inKeyName))
					return key?.GetValue(inPropertyName)?.ToString() ?? string.Empty;
			}
			finally
			{
				//close the registry key
				if (IntPtr.Zero != hkey)
				{
					// hkey starts as IntPtr.Zero, so only a handle that was actually opened is
					// closed, whether the read returned normally or threw.
					RegCloseKey(hkey);
				}
			}

		}
		public static string GetRegKey64(UIntPtr inHive, String inKeyName, String inPropertyName)
		{
			return GetRegKey(inHive, inKeyName, inPropertyName, RegSAM.WOW64_64Key);
		}

		public static string GetRegKey32(UIntPtr inHive, String inKeyName, String inPropertyName)
		{
			return GetRegKey(inHive, inKeyName, inPropertyName, RegSAM.WOW64_32Key);
		}

		/// <summary>
		/// The value comes from the view that matches the installed executable's bitness. The
		/// result is an empty string when the value is absent.
		/// </summary>
		public static string GetVersion()
		{
			string value = string.Empty;
			if (IsQuavoTor64Exe())
			{
				value = GetRegKey64(HKEY_LOCAL_MACHINE, WzKey, "Version");
			}
			else
			{
				value = GetRegKey32(HKEY_LOCAL_MACHINE, WzKey, "Version");
			}

			return value;
		}

		public static int GetMajorVersion(string version)
		{
			return GetSeparateVersion(0, version);
		}

		public static int GetMinorVersion(string version)
		{
			return GetSeparateVersion(1, version);
		}

		public static int GetBuildNumber(string version)
		{
			return GetSeparateVersion(2, version);
		}

		/// <summary>
		/// Splits on '.' and parses the field at pos. For "5.2.1234", pos 2 gives 1234. For "5.2",
		/// pos 2 gives 0 because only two fields exist, and a non-numeric field also gives 0, as
		/// does null or empty input.
		/// </summary>
		public static int GetSeparateVersion(int pos, string version)
		{
			if (!String.IsNullOrEmpty(version))
			{
				string[] intervalStrings = version.Split('.');
				if (intervalStrings.Length < pos + 1)
				{
					return 0;
				}
				var separateItem = 0;
				if (Int32.TryParse(intervalStrings[pos], out separateItem))
				{
					return separateItem;
				}
			}
			return 0;
		}

		public static int GetQuavoTorInstalledUILangID()
		{
			int languageID = 0;
			languageID = GetDefaultUILangId(HKEY_CURRENT_USER);
			if (languageID != 0)
			{
				// A registry language is kept only if it is also listed as installed; otherwise
				// the next source is tried. For example, a user value of 1031 without a 1031 entry
				// under Langs falls through to the machine value.
				if (!IsInstalledLanguage(languageID.ToString()))
				{
					languageID = 0;
				}
			}

			if (languageID == 0)
			{
				languageID = GetDefaultUILangId(HKEY_LOCAL_MACHINE);
				if (languageID != 0)
				{
					if (!IsInstalledLanguage(languageID.ToString()))
					{
						languageID = 0;
					}
				}
			}
			if (languageID == 0)
			{
				languageID = System.Threading.Thread.CurrentThread.CurrentUICulture.LCID;
				// The thread culture's LCID is accepted for English even when English is not
				// listed under Langs; any other LCID must be listed.
				if (languageID != EnglishLangID && !IsInstalledLanguage(languageID.ToString()))
				{
					languageID = 0;
				}
			}
			if (languageID == 0)
			{
				languageID = EnglishLangID;
			}
			else
			{
				//make sure the culture info can be gotten. If not, fall back to the default.
				try
				{
					CultureInfo newInfo = CultureInfo.GetCultureInfo(languageID);
				}
				catch (Exception) // culture info was not found or could not be loaded
				{
					languageID = EnglishLangID;
				}
			}
			return languageID;
		}

		/// <summary>
		/// Reads InstalledUILangID from the given hive. An empty or non-numeric value leaves 0,
		/// which GetQuavoTorInstalledUILangID treats as "no setting".
		/// </summary>
		public static int GetDefaultUILangId(UIntPtr inHive)
		{
			int defaultLang = 0;
			string QuavoTorLanguageID = string.Empty;
			if (IsQuavoTor64Exe())
			{
				QuavoTorLanguageID = GetRegKey64(inHive, QuavoTorLangsRegistryKey, QuavoTorLangsValueKey);
			}
			else
			{
				QuavoTorLanguageID = GetRegKey32(inHive, QuavoTorLangsRegistryKey, QuavoTorLangsValueKey);
			}
			if (!String.IsNullOrEmpty(QuavoTorLanguageID))
			{
				Int32.TryParse(QuavoTorLanguageID, out defaultLang);
			}
			return defaultLang;
		}

		/// <summary>
		/// A language counts as installed when the Langs key has a non-empty value named by its
		/// numeric id, for example "1031". The check always reads the local machine hive.
		/// </summary>
		public static bool IsInstalledLanguage(string languageId)
		{
			bool installed = false;
			string installedKey = string.Empty;
			if (IsQuavoTor64Exe())
			{
				installedKey = GetRegKey64(HKEY_LOCAL_MACHINE, QuavoTorLangsRegistryKey, languageId);
			}
			else
			{
				installedKey = GetRegKey32(HKEY_LOCAL_MACHINE, QuavoTorLangsRegistryKey, languageId);
			}
			if (!String.IsNullOrEmpty(installedKey))
				installed = true;
			return installed;
		}

		/// <summary>
		/// Turns the resolved LCID into a specific culture name; 1033, for example, yields "en-US".
		/// </summary>
		public static string GetQuavoTorInstalledUILangSpecName()
		{
			return CultureInfo.CreateSpecificCulture(new CultureInfo(GetQuavoTorInstalledUILangID()).Name).Name;
		}



		/// <summary>
		/// Tries ExeBits in the 64-bit view first and then in the 32-bit view. Only the exact
		/// string "64" gives true, so a missing or different value means a 32-bit install.
		/// </summary>
		public static bool IsQuavoTor64Exe()
		{
			bool isx64Exe = false;
			string exeBits = string.Empty;
			if (String.IsNullOrEmpty(exeBits))
			{
				exeBits = GetRegKey64(HKEY_LOCAL_MACHINE, WzKey, "ExeBits");
				if (String.IsNullOrEmpty(exeBits))
				{
					exeBits = GetRegKey32(HKEY_LOCAL_MACHINE, WzKey, "ExeBits");
				}
			}
			if (exeBits == "64")
			{
				isx64Exe = true;
			}
			return isx64Exe;
		}

		/// <summary>
		/// Checks this process's pointer size, so a 32-bit process on a 64-bit Windows returns
		/// false.
		/// </summary>
		public static bool IsOS64()
		{
			return 8 == IntPtr.Size;
		}

		/// <summary>
		/// Builds the App Paths subkey from the 64-bit or 32-bit executable name and opens it with
		/// read rights in the matching view. Returns null when that key cannot be opened.
		/// </summary>
		public static string GetQuavoTorExecutePath()
		{
			string exeBits = QuavoTorExtBits();
			return GetQuavoTorExecutePath(QUAVOTOR_INSTALL_REG_PATH + (exeBits == "64" ? "quavotor64.exe" : "quavotor32.exe"), (int)(RegSAM.Read | (exeBits == "64" ? RegSAM.WOW64_64Key : RegSAM.WOW64_32Key)));
		}

		/// <summary>
		/// Path.GetDirectoryName returns null for a null path, so this is null when the App Paths
		/// entry is absent.
		/// </summary>
		public static string GetInstallFolder()
		{
			return Path.GetDirectoryName(GetQuavoTorExecutePath());
		}

		public static string QuavoTorExtBits()
		{
			if (!IsQuavoTor64Exe())
			{
				return "32";
			}
			return "64";
		}

		/// <summary>
		/// A null value name reads the key's default value. The handle is closed right after the
		/// read, only on the path where the open succeeded.
		/// </summary>
		private static string GetQuavoTorExecutePath(string quavoTorInstallKey, int samDesired)
		{
			string path;
			IntPtr hkey;
			try
			{
				if (RegOpenKeyEx(HKEY_LOCAL_MACHINE, quavoTorInstallKey, 0, samDesired, out hkey) == 0)
				{
					uint type = 0;
					uint dataLen = 520;
					var sb = new StringBuilder(260);
					RegQueryValueEx(hkey, null, 0, ref type, sb, ref dataLen);
					RegCloseKey(hkey);
					path = sb.ToString();
					return path;
				}
			}
			catch (DllNotFoundException)
			{
				// No advapi32 (Mono): the same default value from the managed registry, which Mono keeps in files.
				using (RegistryKey key = Registry.LocalMachine.OpenSubKey(quavoTorInstallKey))
					return key?.GetValue(null) as string;
			}
			return null;
		}

		/// <summary>
		/// Like IsOS64, this reflects the current process's pointer size: 4 bytes gives "32",
		/// anything else "64".
		/// </summary>
		public static string GetOSBits()
		{
			if (4 == IntPtr.Size)
			{
				return "32";
			}
			return "64";
		}

		public static string GetRegStringValue(UIntPtr inHive, string key, string value)
		{
			if (!IsQuavoTor64Exe())
				return RegeditUtil.GetRegKey32(inHive, key, value);
			else
				return RegeditUtil.GetRegKey64(inHive, key, value);
		}

		/// <summary>
		/// Only the string "1" means prompt first; a missing value or any other text gives false.
		/// </summary>
		public static bool GetWzUpdatePrompt()
		{
			if (GetRegStringValue(HKEY_CURRENT_USER, WzUpdateCheckKey, WzUpdatePromptValueKey) == "1")
				return true;
			else
				return false;
		}

		/// <summary>
		/// Maps "1" to Daily and "30" to Monthly; any other value, including a missing one, gives
		/// Weekly.
		/// </summary>
		public static TaskFrequency GetWzUpdateFrequency()
		{
			string v = GetRegStringValue(HKEY_CURRENT_USER, WzUpdateCheckKey, WzUpdateFreqValueKey);
			if (v == "1")
				return TaskFrequency.Daily;
			else
				if (v == "30")
				return TaskFrequency.Monthly;
			else // default is Weekly
				return TaskFrequency.Weekly;
		}

		public static string GetWzProductCode()
		{
			return GetRegStringValue(HKEY_LOCAL_MACHINE, WzKey, WzProductCodeValueKey);
		}

		public static bool IsEnterprise()
		{
			var product = GetRegStringValue(HKEY_LOCAL_MACHINE, WzPolicesKey, WzEnterpriseValueKey);
			return product == "1";
		}

		/// <summary>
		/// Returns the raw binary value, or null when the key or value is missing. A value stored
		/// with a non-binary type makes the cast throw.
		/// </summary>
		public static byte[] GetSuiteSLC()
		{
			using (RegistryKey quavotorSuiteKey = Registry.CurrentUser.OpenSubKey(WzSuiteKey, false))
			{
				if (quavotorSuiteKey != null)
				{
					return (byte[])quavotorSuiteKey.GetValue(WzSubsLastCheck);
				}
			}
			return null;
		}

		public static byte[] GetSuiteSBS()
		{
			using (RegistryKey quavotorSuiteKey = Registry.CurrentUser.OpenSubKey(WzSuiteKey, false))
			{
				if (quavotorSuiteKey != null)
				{
					return (byte[])quavotorSuiteKey.GetValue(WzSubsStatus);
				}
			}
			return null;
		}

		/// <summary>
		/// Only a string value of exactly "1" gives true. A value stored as a number reads as null
		/// through "as string" and gives false.
		/// </summary>
		public static bool GetLastCheckResult()
		{
			using (RegistryKey updateCheckKey = Registry.CurrentUser.OpenSubKey(WzUpdateCheckKey, false))
			{
				if (updateCheckKey != null)
					return (updateCheckKey.GetValue(WzNeedUpdateValueKey) as string == "1");
			}
			return false;
		}

		public static bool GetLastCheckResultLazy()
		{
			using (RegistryKey updateCheckKey = Registry.CurrentUser.OpenSubKey(WzUpdateCheckKey, false))
			{
				if (updateCheckKey != null)
					return (updateCheckKey.GetValue(WzNeedUpdateLazyValueKey) as string == "1");
			}
			return false;
		}

		/// <summary>
		/// The key is opened for writing but never created, so nothing is stored when the key does
		/// not already exist.
		/// </summary>
		public static void SetLastCheckResult(bool result)
		{
			using (RegistryKey updateCheckKey = Registry.CurrentUser.OpenSubKey(WzUpdateCheckKey, true))
			{
				if (updateCheckKey != null)
					updateCheckKey.SetValue(WzNeedUpdateValueKey, result ? "1" : "0");
			}
		}

		public static void SetLastCheckResultLazy(bool result)
		{
			using (RegistryKey updateCheckKey = Registry.CurrentUser.OpenSubKey(WzUpdateCheckKey, true))
			{
				if (updateCheckKey != null)
					updateCheckKey.SetValue(WzNeedUpdateLazyValueKey, result ? "1" : "0");
			}
		}

		public static void SetLastCheckVersion(string ver)
		{
			using (RegistryKey updateCheckKey = Registry.CurrentUser.OpenSubKey(WzUpdateCheckKey, true))
			{
				if (updateCheckKey != null)
					updateCheckKey.SetValue(WzLastCheckVerValueName, ver);
			}
		}

		/// <summary>
		/// A missing value gives true, because null is not "0"; only a missing key gives false.
		/// </summary>
		public static bool GetNoUpdateChecking()
		{
			using (RegistryKey updateCheckKey = Registry.CurrentUser.OpenSubKey(WzUpdateCheckKey, false))
			{
				if (updateCheckKey != null)
					return (updateCheckKey.GetValue(WzNoUpdateValueKey) as string != "0");
			}
			return false;
		}

		/// <summary>
		/// Ignores the text up to the first ';', then sums the number after the first ':' in each
		/// ';'-separated item. "h;a:3;b:4" gives 3 + 4 = 7. Items without ':' or with a non-numeric
		/// count add nothing, and a value without ';' gives 0.
		/// </summary>
		public static int GetQuavoTorUseCount()
		{
			int count = 0;
			using (RegistryKey quavotorKey = Registry.CurrentUser.OpenSubKey(WzKey, false))
			{
				if (quavotorKey != null)
				{
					string value = quavotorKey.GetValue(WzUseCount) as string;
					if (!String.IsNullOrEmpty(value))
					{
						int cutPos = value.IndexOf(';');
						if (cutPos != -1)
						{
							foreach (string item in value.Substring(cutPos + 1).Split(';'))
							{
								cutPos = item.IndexOf(":");
								if (cutPos != -1)
								{
									int c = 0;
									if (int.TryParse(item.Substring(cutPos + 1), out c))
									{
										count += c;
									}
								}
							}
						}
					}
				}
			}
			return count;
		}

		/// <summary>
		/// LastSnoozeInfo holds "date:count". A missing or empty value gives true. A date more than
		/// one day in the past gives true. So does a use count that grew by at least
		/// DefaultSnoozeCount: a stored count of 5 with 6 uses now gives 6 - 5 = 1, which is true.
		/// A value not in two parts, or a missing key, gives false.
		/// </summary>
		public static bool NoSnoozeOrSnoozeExpired()
		{
			using (RegistryKey updateCheckKey = Registry.CurrentUser.OpenSubKey(WzUpdateCheckKey, true))
			{
				if (updateCheckKey != null)
				{
					string value = updateCheckKey.GetValue(WzLastSnoozeInfo) as string;
					if (!String.IsNullOrEmpty(value))
					{
						string[] strs = value.Split(':');
						if (strs.Length == 2)
						{
							DateTime lastDate = new DateTime();
							if (DateTime.TryParseExact(strs[0], DateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out lastDate))
							{
								if (lastDate.AddDays(1) < DateTime.Now)
									return true;
							}
							int lastCount = 0;
							if (Int32.TryParse(strs[1], out lastCount))
							{
								if (GetQuavoTorUseCount() - lastCount >= DefaultSnoozeCount)
									return true;
							}
						}
					}
					else
						return true;
				}
			}

			return false;
		}
	}
}
