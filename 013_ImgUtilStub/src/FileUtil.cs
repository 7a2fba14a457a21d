/*
 * Extension helpers for file names, version strings and file copying. CompareVersion parses whole
 * strings as doubles, while CompareFullVersion and CompareMainVersion compare the major, minor and
 * build parts from RegeditUtil in order; all return -1, 0 or 1. The config-file-name helpers split
 * a name such as "QuavoTor.6.0.123.xml" into a version and a build number. MakeExeFileNameWithBits
 * and MakeBinFileNameWithBits give the names that CmdlineUtil and CommonUtil launch and match
 * processes by.
 */
using System;
using System.IO;
using System.Security.AccessControl;
using System.Linq;
using System.Globalization;

namespace ImgUtilStub
{
    public static class FileUtil
    {
        public static bool IsXml(this FileInfo fileInfo)
        {
            // Matches "xml" anywhere in the extension, ignoring case, so ".XML" counts.
            if (fileInfo.Extension.ToLower().Contains("xml"))
            {
                return true;
            }
            return false;
        }

        public static bool IsQuavoTorConfigFile(this FileInfo fileInfo)
        {
            // The "QuavoTor" part is case-sensitive; the extension test is not.
            if(fileInfo.Name.Contains("QuavoTor") && IsXml(fileInfo))
            {
                return true;
            }
            return false;
        }

        public static bool IsQuavoTorConfigFile(this string s)
        {
            // Tests the whole string, so "QuavoTor_1.xml" matches but "quavotor.xml" does not.
            if (s.Contains("QuavoTor") && s.ToLower().Contains("xml"))
            {
                return true;
            }
            return false;
        }

        public static string MakeExeFileName(this string fileName)
        {
            return fileName + ".exe";
        }

        public static string MakeExeFileNameWithBits(this string fileName)
        {
            // Puts the bits suffix from RegeditUtil between the name and ".exe".
            return fileName + RegeditUtil.QuavoTorExtBits() + ".exe";
        }

        public static string MakeBinFileNameWithBits(this string filename)
        {
            return filename + RegeditUtil.QuavoTorExtBits() + ".bin";
        }

        /// <summary>
        /// Both sides are parsed as invariant doubles, with thousands separators allowed, so
        /// "1,000" reads as 1000. If either side fails to parse, the result is -1, the same as
        /// "less"; "1.5" against "1.10" gives 1, since 1.5 &gt; 1.1.
        /// </summary>
        public static int CompareVersion(this string lVersion, string rVersion)
        {
            double l = 0, r = 0;

            if (!Double.TryParse(lVersion, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out l))
            {
                return -1;
            }
            if (!Double.TryParse(rVersion, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out r))
            {
                return -1;
            }

            if (l < r)
            {
                return -1; 
            }
            else if (l == r)
            {
                return 0;
            }
            else if (l > r)
            {
                return 1;
            }

            // Reached only when a side parsed as NaN, since every comparison with NaN is false.
            return -1;
        }

        /// <summary>
        /// Major decides first, then minor, then build, each from RegeditUtil's parsing.
        /// </summary>
        public static int CompareFullVersion(this string lVersion, string rVersion)
        {
            int lMajor = RegeditUtil.GetMajorVersion(lVersion);
            int lMinor = RegeditUtil.GetMinorVersion(lVersion);
            int lBuild = RegeditUtil.GetBuildNumber(lVersion);

            int rMajor = RegeditUtil.GetMajorVersion(rVersion);
            int rMinor = RegeditUtil.GetMinorVersion(rVersion);
            int rBuild = RegeditUtil.GetBuildNumber(rVersion);

            if (lMajor > rMajor)
            {
                return 1;
            }
            else if (lMajor < rMajor)
            {
                return -1;
            }

            if (lMinor > rMinor)
            {
                return 1;
            }
            else if (lMinor < rMinor)
            {
                return -1;
            }

            if (lBuild > rBuild)
            {
                return 1;
            }
            else if (lBuild < rBuild)
            {
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// Versions that differ only in build compare as 0.
        /// </summary>
        public static int CompareMainVersion(this string lVersion, string rVersion)
        {
            int lMajor = RegeditUtil.GetMajorVersion(lVersion);
            int lMinor = RegeditUtil.GetMinorVersion(lVersion);

            int rMajor = RegeditUtil.GetMajorVersion(rVersion);
            int rMinor = RegeditUtil.GetMinorVersion(rVersion);

            if (lMajor > rMajor)
            {
                return 1;
            }
            else if (lMajor < rMajor)
            {
                return -1;
            }

            if (lMinor > rMinor)
            {
                return 1;
            }
            else if (lMinor < rMinor)
            {
                return -1;
            }
            return 0;
        }

        public static string FindFile(string directory, string file)
        {
            if (!Directory.Exists(directory))
            {
                // Runs outside the try, so a failure to create the folder reaches the caller.
                Directory.CreateDirectory(directory);
            }

            try
            {
                DirectoryInfo DirInfo = new DirectoryInfo(directory);
                FileInfo[] files = DirInfo.GetFiles();
                foreach (FileInfo info in files)
                {
                    // Returns the first XML file whose name contains the given text, ignoring
                    // case; GetFiles does not promise any order.
                    if (info.Name.ToLower(System.Globalization.CultureInfo.InvariantCulture).Contains(file.ToLower(System.Globalization.CultureInfo.InvariantCulture)) && info.IsXml())
                    {
                        return info.Name;
                    }
                }
            }
            catch (Exception)
            {
                // nothing
            }
            return String.Empty;
        }

        public static string GetDownloadFileNameFromUrl(string url)
        {
            Uri urlInfo = new Uri(url);
            return urlInfo.Segments.Last();
        }

        /// <summary>
        /// Drops the extension, then everything up to the first dot, then everything from the last
        /// dot. For example "QuavoTor.6.0.123.xml" gives "6.0". Substring throws when no dot
        /// remains after the first one.
        /// </summary>
        public static string GetVersionFromConfigFileName(string filename)
        {
            int index = Path.GetFileNameWithoutExtension(filename).IndexOf('.');
            string strVersion = Path.GetFileNameWithoutExtension(filename).Substring(index + 1);
            return strVersion.Substring(0, strVersion.LastIndexOf('.'));
        }

        /// <summary>
        /// For the same example this returns 123; a non-numeric tail gives 0.
        /// </summary>
        public static int GetBuildNumFromConfigFileName(string filename)
        {
            int index = Path.GetFileNameWithoutExtension(filename).IndexOf('.');
            string strVersion = Path.GetFileNameWithoutExtension(filename).Substring(index + 1);
            string strBuildNum = strVersion.Substring(strVersion.LastIndexOf('.') + 1);

            int iBuildnum = 0;
            int.TryParse(strBuildNum, out iBuildnum);

            return iBuildnum;
        }

        /// <summary>
        /// Mirrors the tree by building each target path with string Replace, which swaps every
        /// occurrence of sourcePath. Existing files are overwritten, and top-level files need
        /// targetPath to exist already.
        /// </summary>
        public static void CopyFilesRecursively(string sourcePath, string targetPath)
        {
            //Now Create all of the directories
            foreach (string dirPath in Directory.GetDirectories(sourcePath, "*",SearchOption.AllDirectories))
            {
                Directory.CreateDirectory(dirPath.Replace(sourcePath, targetPath));
            }

            //Copy all the files & Replaces any files with the same name
            foreach (string file in Directory.GetFiles(sourcePath, "*.*", SearchOption.AllDirectories))
            {
                File.Copy(file, file.Replace(sourcePath, targetPath), true);
            }
        }

        /// <summary>
        /// Adds a rule to the file's ACL and keeps the existing rules.
        /// </summary>
        public static void AddFileSecurity(string fileName, string account, FileSystemRights rights, AccessControlType controlType)
        {
            // Get a FileSecurity object that represents the
            // current security settings.
            FileSecurity fSecurity = File.GetAccessControl(fileName);

            // Add the FileSystemAccessRule to the security settings. 
            fSecurity.AddAccessRule(new FileSystemAccessRule(account, rights, controlType));

            // Set the new access settings.
            File.SetAccessControl(fileName, fSecurity);
        }
    }
}
