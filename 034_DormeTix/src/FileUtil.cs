/*
 * Extension methods for building component file names, recognizing config files, comparing version
 * strings, and small file-system tasks. The name builders append fixed suffixes, two of them
 * inserting the bits suffix from the registry helper. Versions can be compared three ways: as one
 * decimal number, by major/minor/build parsed in the registry helper, or as dotted lists of any
 * length with the shorter list padded with zeros. The config-name parsers expect a name, a version
 * and a build number separated by dots.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.AccessControl;
using System.Windows;
using DormeTix.WPFUI;

namespace DormeTix
{
    public static class FileUtil
    {
        public static bool IsXml(this FileInfo fileInfo)
        {
            // Substring test on the lowercased extension, dot included, so ".xml" passes and so
            // does any extension containing "xml".
            return fileInfo.Extension.ToLower().Contains("xml");
        }

        public static bool IsQuavoTorConfigFile(this FileInfo fileInfo)
        {
            // The "QuavoTor" match is case-sensitive, while the xml test is not.
            return fileInfo.Name.Contains("QuavoTor") && fileInfo.IsXml();
        }

        public static bool IsQuavoTorConfigFile(this string s)
        {
            // Tests the whole string, so a path whose folder contains both words also matches.
            return s.Contains("QuavoTor") && s.ToLower().Contains("xml");
        }
        // for widz.exe
        public static string MakeExeFileName(this string fileName)
        {
            return fileName + ".exe";
        }

        // for widz64.exe
        public static string MakeExeFileNameWithBits(this string fileName)
        {
            return fileName + RegeditUtil.QuavoTorExtBits() + ".exe";
        }

        // for widz64.bin
        public static string MakeBinFileNameWithBits(this string filename)
        {
            return filename + RegeditUtil.QuavoTorExtBits() + ".bin";
        }

        // for widz.exe.config
        public static string MakeConfigFileName(this string fileName)
        {
            return fileName + ".exe.config";
        }

        // for widz.resources.dll
        public static string MakeResourcesDllName(this string fileName)
        {
            return fileName + ".resources.dll";
        }

        // for widz.log.txt
        public static string MakeLogFileName(this string fileName)
        {
            return fileName + ".log.txt";
        }

        /// <summary>
        /// Compares both strings as single doubles, so "1.10" equals "1.1" and "1.9" is greater
        /// than "1.10". An unparsable value on either side returns -1. Parsing uses the invariant
        /// culture.
        /// </summary>
        public static int CompareVersion(this string lVersion, string rVersion)
        {
            double left = 0.0f;
            double right = 0.0f;
            if (!double.TryParse(lVersion, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out left))
            {
                return -1;
            }
            if (!double.TryParse(rVersion, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out right))
            {
                return -1;
            }
                       
            if (left < right)
            {
                return -1;
            }
            else if (left == right)
            {
                return 0;
            }
            else if (left > right)
            {
                return 1;
            }
            // Reached only when a value is NaN, which the invariant-culture parse accepts.
            return -1;
        }

        /// <summary>
        /// Compares the three parts in order of significance, and the first differing part decides.
        /// Parsing the parts is left to RegeditUtil.
        /// </summary>
        public static int CompareFullVersion(this string lVersion, string rVersion)
        {
            int leftMajor = RegeditUtil.GetMajorVersion(lVersion);
            int leftMinor = RegeditUtil.GetMinorVersion(lVersion);
            int leftBuild = RegeditUtil.GetBuildNumber(lVersion);

            int rightMajor = RegeditUtil.GetMajorVersion(rVersion);
            int rightMinor = RegeditUtil.GetMinorVersion(rVersion);
            int rightBuild = RegeditUtil.GetBuildNumber(rVersion);

            if (leftMajor > rightMajor) return 1;
            if (leftMajor < rightMajor) return -1;

            if (leftMinor > rightMinor) return 1;
            if (leftMinor < rightMinor) return -1;

            if (leftBuild > rightBuild) return 1;
            if (leftBuild < rightBuild) return -1;

            return 0;
        }

        public static int CompareMainVersion(this string lVersion, string rVersion)
        {
            int result = 0;
            List<long> lv = GenreateVersionList(lVersion);
            List<long> rv = GenreateVersionList(rVersion);

            int count = Math.Max(lv.Count, rv.Count);
            FillVersionList(ref lv, count);
            FillVersionList(ref rv, count);
          
            for (int i = 0; i < count; ++i)
            {
                if (lv[i] > rv[i])
                {
                    result = 1;
                    break;
                }
                if (lv[i] < rv[i])
                {
                    result = -1;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Creates the directory if it is missing. Returns only the name, not the path, of a file
        /// whose name contains the search text case-insensitively and has an xml extension.
        /// GetFiles order is not guaranteed, so with several matches any one may be returned.
        /// Enumeration errors give an empty string.
        /// </summary>
        public static string FindFile(string directory, string file)
        {
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }

            try
            {
                DirectoryInfo dir = new DirectoryInfo(directory);
                foreach (FileInfo fileInfo in dir.GetFiles())
                {
                    if (fileInfo.Name.ToLower(CultureInfo.InvariantCulture).Contains(file.ToLower(CultureInfo.InvariantCulture)) && fileInfo.IsXml())
                    {
                        return fileInfo.Name;
                    }
                }
            }
            catch (Exception ) { }
            
            return string.Empty;
        }

        public static string GetDownloadFileNameFromUrl(string url)
        {
            Uri uri = new Uri(url);
            // Segments follow the URI path, so a path /a/b/pkg.zip gives "pkg.zip", with no query
            // string. A relative URL makes the Uri constructor throw.
            return uri.Segments.Last();
        }

        public static string GetVersionFromConfigFileName(string filename)
        {
            // For "QuavoTor.5.2.1234.xml" the name without extension is "QuavoTor.5.2.1234", the
            // text after the first dot is "5.2.1234", and the part before the last dot is "5.2".
            // The name needs at least two dots.
            int index = Path.GetFileNameWithoutExtension(filename).IndexOf('.');
            string noNameVersion = Path.GetFileNameWithoutExtension(filename).Substring(index + 1);
            return noNameVersion.Substring(0, noNameVersion.LastIndexOf('.'));           
        }

        public static int GetBuildNumFromConfigFileName(string filename)
        {
            int index = Path.GetFileNameWithoutExtension(filename).IndexOf('.');
            string noNameVersion = Path.GetFileNameWithoutExtension(filename).Substring(index + 1);
            // Same split as above, taking the part after the last dot, so "QuavoTor.5.2.1234.xml"
            // gives 1234. A part that does not parse gives 0.
            string buildNum = noNameVersion.Substring(noNameVersion.LastIndexOf('.') + 1);
            int buildNumber = 0;
            int.TryParse(buildNum, out buildNumber);
            return buildNumber;
        }

        public static void CopyFilesRecursively(string sourcePath, string targetPath)
        {
            //Now Create all of the directories
            foreach (string dirPath in Directory.GetDirectories(sourcePath, "*", SearchOption.AllDirectories))
            {
                // Target paths come from string replacement of sourcePath inside each full path.
                // Directories are created first so every File.Copy below has its folder.
                Directory.CreateDirectory(dirPath.Replace(sourcePath, targetPath));
            }

            //Copy all the files & Replaces any files with the same name
            foreach (string newPath in Directory.GetFiles(sourcePath, "*.*", SearchOption.AllDirectories))
            {
                File.Copy(newPath, newPath.Replace(sourcePath, targetPath), true);
            }
        }

        public static void AddFileSecurity(string fileName, string account, FileSystemRights rights, AccessControlType controlType)
        {
            // Read-modify-write: the new rule is added to the file's current access list and the
            // whole list is written back.
            FileSecurity fileSecurity = File.GetAccessControl(fileName);
            fileSecurity.AddAccessRule(new FileSystemAccessRule(account, rights, controlType));
            File.SetAccessControl(fileName, fileSecurity);
        }

        /// <summary>
        /// Splits on dots into numbers, for example "5.2.1234" into [5, 2, 1234].
        /// </summary>
        private static List<long> GenreateVersionList(string version)
        {
            List<long> versionList = new List<long>();
            while(true)
            {
                int index = version.IndexOf('.');
                if (index == -1)
                {
                    versionList.Add(long.Parse(version));
                    break;
                }
                versionList.Add(long.Parse(version.Substring(0, index)));
                version = version.Substring(index + 1);
            }
            return versionList;
        }

        private static void FillVersionList(ref List<long> versionList, int count)
        {
            // Adds zeros until the list reaches count; a list already at or above count is left
            // unchanged.
            count -= versionList.Count;
            for (int i = 0; i < count; ++i)
            {
                versionList.Add(0);
            }            
        }
    }
}
