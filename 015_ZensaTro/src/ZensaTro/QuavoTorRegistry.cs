/*
 * Reads QuavoTor installation data from the registry: whether a registered version lies in the
 * supported range, where the executable is installed, whether the Express for Office key exists,
 * and which UI language to use. Per-user values under HKEY_CURRENT_USER are tried before
 * HKEY_LOCAL_MACHINE. Lookups that must choose the 32- or 64-bit registry view use raw Advapi32
 * calls with KEY_WOW64 flags instead of RegistryKey.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using System.Globalization;
using System.Threading;

namespace ZensaTro
{
  static class QuavoTorRegistry
  {
    const string PRE_ROOT_PATH = @"Software\QuavoTor Computing\";
    const string WININI_PATH = @"Software\QuavoTor Computing\QuavoTor\WinIni";
    const string QUAVOTOR_INSTALL_REG_PATH = @"Software\Microsoft\Windows\CurrentVersion\App Paths\";
    static readonly string QuavoTorRegKeyPath = "Software\\QuavoTor Computing\\QuavoTor\\QuavoTor";

    /// <summary>
    /// Holds the predefined key handle and access flags for the raw calls. KEY_WOW64_32KEY and
    /// KEY_WOW64_64KEY pick the registry view regardless of the process bitness.
    /// </summary>
    static class NativeMethods
    {
      public static IntPtr HKEY_LOCAL_MACHINE = (IntPtr)unchecked((int)0x80000002);

      public const int KEY_READ = 0x20019;
      public const int KEY_WOW64_32KEY = 0x0200;
      public const int KEY_WOW64_64KEY = 0x0100;
      public const int ERROR_SUCCESS = 0;
      public const int MAX_PATH = 260;

      [DllImport("Advapi32.dll", CharSet = CharSet.Unicode)]
      internal static extern int RegOpenKeyEx(IntPtr hKey, string lpSubKey, uint ulOptions, int samDesired, out IntPtr phkResult);
      [DllImport("Advapi32.dll")]
      internal static extern int RegCloseKey(IntPtr hKey);
      [DllImport("Advapi32.dll", CharSet = CharSet.Unicode)]
      internal static extern int RegQueryValueEx(
        IntPtr hKey,
        string lpValueName,
        int lpReserved,
        ref uint lpType,
        StringBuilder lpData,
        ref uint lpcbData);
    }

    public static bool DoesQuavoTorRegister
    {
      get
      {
        return CheckQuavoTorRegister(Registry.CurrentUser) || CheckQuavoTorRegister(Registry.LocalMachine);
      }
    }

    public static string QuavoTorExecutePath
    {
      get
      {
        string exeBit = null;
        // ExeBits from HKCU wins, and HKLM is read only when HKCU has no key or no string value. A
        // null result, or any value other than "64", selects quavotor.exe in the 32-bit view.
        if (null == (exeBit = GetQuavoTorExeBit(Registry.CurrentUser)))
          exeBit = GetQuavoTorExeBit(Registry.LocalMachine);

        string quavoTorInstallKey = QUAVOTOR_INSTALL_REG_PATH + ((exeBit == "64") ? "quavotor64.exe" : "quavotor.exe");
        if (exeBit != "64")
          return GetQuavoTorExecutePath(quavoTorInstallKey, NativeMethods.KEY_READ | NativeMethods.KEY_WOW64_32KEY);
        else
          return GetQuavoTorExecutePath(quavoTorInstallKey, NativeMethods.KEY_READ | NativeMethods.KEY_WOW64_64KEY);
      }
    }

    public static bool IsExpressForOfficeEnabled
    {
      get
      {
        return CheckExpressEnabledIn64(@"Software\QuavoTor Computing\QuavoTor Express for Office");
      }
    }

    /// <summary>
    /// Reports only whether the key opens in the 64-bit view of HKLM; no value inside it is read,
    /// and the handle is closed at once.
    /// </summary>
    static bool CheckExpressEnabledIn64(string path)
    {
      int rights = NativeMethods.KEY_READ | NativeMethods.KEY_WOW64_64KEY;
      IntPtr hKey;
      int res = NativeMethods.RegOpenKeyEx(NativeMethods.HKEY_LOCAL_MACHINE, path, 0, rights, out hKey);
      if (res == NativeMethods.ERROR_SUCCESS)
      {
        NativeMethods.RegCloseKey(hKey);
        return true;
      }
      return false;
    }

    static bool CheckRegistrykey(RegistryKey root, string path)
    {
      using (RegistryKey key = root.OpenSubKey(path))
      {
        return null != key;
      }
    }

    static bool CheckQuavoTorRegister(RegistryKey root)
    {
      using (RegistryKey key = root.OpenSubKey(WININI_PATH))
      {
        if (null == key)
          return false;

        // The major version is the text between the first '-' and the next '.', so a value
        // "x-12.3" gives 12. A missing '-', non-numeric text, or resource bounds that fail to
        // convert all throw and yield false.
        string vString = key.GetValue("win32_version") as string;
        uint minVer, maxVer, winVer;
        try
        {
          minVer = Convert.ToUInt32(Resource.QUAVOTOR_MINVER);
          maxVer = Convert.ToUInt32(Resource.QUAVOTOR_MAXVER);
          // A missing win32_version counts as version 0, which passes only if the minimum is 0.
          if (vString == null)
            winVer = 0;
          else
            winVer = Convert.ToUInt32(vString.Split('-')[1].Split('.')[0]);
        }
        catch
        {
          return false;
        }
        // Both bounds are inclusive: with bounds 10 and 14, versions 10 through 14 pass.
        if (winVer < minVer || winVer > maxVer)
          return false;

        return true;
      }
    }

    static string GetQuavoTorExecutePath(string quavoTorInstallKey, int samDesired)
    {
      IntPtr key;
      int res = NativeMethods.RegOpenKeyEx(NativeMethods.HKEY_LOCAL_MACHINE, quavoTorInstallKey, 0, samDesired, out key);
      if (res == NativeMethods.ERROR_SUCCESS)
      {
        uint lpType = 0;
        // The size is given in bytes, so 260 UTF-16 characters need 520.
        uint lpcbData = NativeMethods.MAX_PATH * 2;
        StringBuilder lpData = new StringBuilder(NativeMethods.MAX_PATH);
        // A null value name reads the key's default value.
        NativeMethods.RegQueryValueEx(key, null, 0, ref lpType, lpData, ref lpcbData);
        NativeMethods.RegCloseKey(key);
        return lpData.ToString();
      }
      return null;
    }

    static string GetQuavoTorExeBit(RegistryKey root)
    {
      // Returns null when the key is missing, or when ExeBits is absent or not a string.
      using (RegistryKey key = root.OpenSubKey(QuavoTorRegKeyPath))
      {
        if (key != null)
          return key.GetValue("ExeBits") as string;
      }
      return null;
    }



    public static class Language
    {
      const string LANGUAGE_PATH = @"Software\QuavoTor Computing\QuavoTor Express\Office\Langs";
      const string LANGID_KEY = "InstalledUILangID";
      const int ENGLISH_LANGID = 1033;

      public static CultureInfo InstalledUILanguage
      {
        get
        {
          return CultureInfo.GetCultureInfo(GetQuavoTorInstalledUILangID());
        }
      }

      /// <summary>
      /// Candidates are tried in order: HKCU's InstalledUILangID, then HKLM's, then the thread's UI
      /// culture, then 1033. Each candidate except 1033 must be listed by IsInstalledLanguage. For
      /// example, if HKCU holds an unlisted 1041 and HKLM has no value, the thread culture is
      /// tried; if that is 1036 and unlisted, 1033 is returned.
      /// </summary>
      public static int GetQuavoTorInstalledUILangID()
      {
        int langID = 0;

        langID = GetDefaultUILangId(Registry.CurrentUser);

        if (langID != 0 && !IsInstalledLanguage(langID.ToString()))
          langID = 0;

        if (langID == 0)
        {
          langID = GetDefaultUILangId(Registry.LocalMachine);
          if (langID != 0 && !IsInstalledLanguage(langID.ToString()))
            langID = 0;
        }

        if (langID == 0)
        {
          langID = Thread.CurrentThread.CurrentUICulture.LCID;
          if (langID != ENGLISH_LANGID && !IsInstalledLanguage(langID.ToString()))
            langID = 0;
        }

        if (langID == 0)
          langID = ENGLISH_LANGID;
        else
        {
          // If CultureInfo cannot resolve a listed id, it throws and 1033 is used instead, so
          // InstalledUILanguage does not fail on such an id.
          try
          {
            CultureInfo culture = CultureInfo.GetCultureInfo(langID);
          }
          catch
          {
            langID = ENGLISH_LANGID;
          }
        }

        return langID;
      }

      public static int GetDefaultUILangId(RegistryKey regKey)
      {
        // Stays 0 when the key or value is missing, empty or not an integer, since TryParse writes
        // 0 on failure.
        int langId = 0;
        using (RegistryKey key = regKey.OpenSubKey(LANGUAGE_PATH, false))
        {
          if (key != null)
          {
            string uiLangId = key.GetValue(LANGID_KEY) as string;
            if (!String.IsNullOrEmpty(uiLangId))
            {
              Int32.TryParse(uiLangId, out langId);
            }
          }
        }

        return langId;
      }

      public static bool IsInstalledLanguage(string languageId)
      {
        bool result = false;

        using (RegistryKey key = Registry.LocalMachine.OpenSubKey(LANGUAGE_PATH, false))
        {
          // A language counts as installed when HKLM's Langs key has a non-empty string value
          // named by its decimal id, such as "1041".
          if (key != null && !String.IsNullOrEmpty(key.GetValue(languageId) as string))
            result = true;
        }

        return result;
      }
    }
  }
}
