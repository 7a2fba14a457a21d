/*
 * Extension helpers used across the stub: file-name tests for XML and config files, executable and
 * binary names with the registry bitness suffix, and three ways of comparing version strings. They
 * also parse version and build from config file names, copy a folder tree and add a file access
 * rule. All methods are static and keep no state; the version parts and bitness come from
 * RegeditUtil.
 */
using System;
using System.Globalization;
using System.IO;                     
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;

namespace SbkupStub
{
      public static class FileUtil
    {
        
        /// <summary>
        /// Matches any extension containing xml, case-insensitively, so .XML and .xmlx both count.
        /// </summary>
        public static bool IsXml(this FileInfo fileInfo)
        {
            if (fileInfo.Extension.ToLower().Contains("xml"))
                    return true;
            else 
                    return  false;
            
        }
        
        /// <summary>
        /// The QuavoTor test is case-sensitive. The string overload below looks for xml anywhere in
        /// the string rather than only in the extension.
        /// </summary>
        public static bool IsQuavoTorConfigFile(this FileInfo fileInfo)
        {
            if (fileInfo.Name.Contains("QuavoTor") && fileInfo.IsXml())
                return true;
            else
                return false;

        }
         
        
        public static bool IsQuavoTorConfigFile(this string s)
        {
            if (s.Contains("QuavoTor") && s.ToLower().Contains("xml"))
                return true;
            else
                return false;

        }
        
        public static string MakeExeFileName(this string fileName)
        {
            return fileName + ".exe"; 
        }

        /// <summary>
        /// The bitness suffix from the registry goes between the name and the extension, e.g. Sbkup
        /// plus the suffix plus .exe.
        /// </summary>
        public static string MakeExeFileNameWithBits(this string fileName)
        {
            return fileName + RegeditUtil.QuavoTorExtBits() + ".exe";
        }

        public static string MakeBinFileNameWithBits(this string filename)
        {
            return filename + RegeditUtil.QuavoTorExtBits() + ".bin";
        }

        /// <summary>
        /// Compares both sides as invariant-culture doubles, so 1.10 reads as 1.1 and ranks below
        /// 1.9. An unparsable side returns -1, and a NaN input fails all three tests and also ends
        /// at -1.
        /// </summary>
        public static int CompareVersion(this string lVersion, string rVersion)
        {
            double left = 0; double right = 0;
            if (!double.TryParse(lVersion, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out left))
                return -1;
            
            if(!double.TryParse(rVersion, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out right))
                return -1;

            if (left < right)
                return -1;
            if (left == right)
                return 0;
            if (left > right)
                return 1;
            
            return -1;
        }
        
        /// <summary>
        /// Compares major, then minor, then build number, stopping at the first difference and
        /// returning 1, -1 or 0. CompareMainVersion below does the same without the build number.
        /// </summary>
        public static int CompareFullVersion(this string lVersion, string rVersion)
        {
            int lmajor = RegeditUtil.GetMajorVersion(lVersion); 
            int lminor = RegeditUtil.GetMinorVersion(lVersion);
            int lbuildnumber = RegeditUtil.GetBuildNumber(lVersion);
                
            int rmajor = RegeditUtil.GetMajorVersion(rVersion);            
            int rminor = RegeditUtil.GetMinorVersion(rVersion);
            int rbuildnumber = RegeditUtil.GetBuildNumber(rVersion);
                
                
            if (lmajor > rmajor)
                return 1;
            if (lmajor < rmajor)
                return -1;
            if (lminor > rminor)
                return 1;
            if (lminor < rminor)
                return -1;
            if (lbuildnumber > rbuildnumber)
                return 1;
            if (lbuildnumber < rbuildnumber)
                return -1;
            return 0; 
        }
        public static int CompareMainVersion(this string lVersion, string rVersion)
        {
            int lmajor = RegeditUtil.GetMajorVersion(lVersion); 
            int lminor = RegeditUtil.GetMinorVersion(lVersion);
            
            int rmajor = RegeditUtil.GetMajorVersion(rVersion);            
            int rminor = RegeditUtil.GetMinorVersion(rVersion);
            
            if (lmajor > rmajor)
                return 1;
            if (lmajor < rmajor)
                return -1;
            if (lminor > rminor)
                return 1;
            if (lminor < rminor)
                return -1;
            return 0; 
        }

        /// <summary>
        /// Creates the directory when missing, then returns the bare name, not the path, of the
        /// first XML file whose name contains file case-insensitively. Any error while listing
        /// returns an empty string.
        /// </summary>
        public static string FindFile(string directory, string file)
        {
            if(!Directory.Exists(directory)) Directory.CreateDirectory(directory);
            try
            {
                DirectoryInfo di = new DirectoryInfo(directory);
                foreach(FileInfo fi in di.GetFiles()){
                    if(fi.Name.ToLower(CultureInfo.InvariantCulture).Contains(file.ToLower(CultureInfo.InvariantCulture)) && fi.IsXml() ){
                        return fi.Name;}
                }
               
            }
            catch (Exception )
            {
            }
            return string.Empty;
        }
        
        public static string GetDownloadFileNameFromUrl(string url)
        {
            Uri uri = new Uri(url);
            return uri.Segments.Last();
        }

         /// <summary>
         /// Expects name.version.build.ext. For QuavoTor.1.2.345.xml, the part after the first dot
         /// is 1.2.345, and the part before its last dot, 1.2, is returned. The build helper below
         /// gives 345, or 0 when that part is not a number.
         /// </summary>
         public static string GetVersionFromConfigFileName (string filename)
        {
            int index =  Path.GetFileNameWithoutExtension(filename).IndexOf('.'); 
            string noNameVersion = Path.GetFileNameWithoutExtension(filename).Substring(index+1);
            return noNameVersion.Substring(0, noNameVersion.LastIndexOf('.'));
        }

        public static int GetBuildNumFromConfigFileName(string filename)
        {
            int index =  Path.GetFileNameWithoutExtension(filename).IndexOf('.'); 
            string noNameVersion = Path.GetFileNameWithoutExtension(filename).Substring(index+1);
            string buildNum = noNameVersion.Substring(noNameVersion.LastIndexOf('.')+1);
            int buildNumber = 0;
            int.TryParse(buildNum, out buildNumber);
            return buildNumber;
        }
        

        /// <summary>
        /// Creates the subdirectories first so each File.Copy has an existing target folder, then
        /// copies with overwrite. Target paths come from replacing sourcePath in each found path,
        /// and targetPath itself must already exist for files at the top level.
        /// </summary>
        public static  void CopyFilesRecursively(string sourcePath, string targetPath) {
            //Now Create all of the directories
            foreach (string dirPath in Directory.GetDirectories(sourcePath, "*",
            SearchOption.AllDirectories))
                Directory.CreateDirectory(dirPath.Replace(sourcePath, targetPath));
            
            //Copy all the files & Replaces any files with the same name
            foreach (string newPath in Directory.GetFiles(sourcePath, "*.*",
            SearchOption.AllDirectories))
                File.Copy(newPath, newPath.Replace(sourcePath, targetPath), true);
        }

        /// <summary>
        /// Reads the file's ACL, adds the rule to the existing entries and writes it back.
        /// </summary>
        public static void AddFileSecurity(string fileName, string account, FileSystemRights rights, AccessControlType controlType)
        {
            FileSecurity fSecurity = File.GetAccessControl(fileName);
            fSecurity.AddAccessRule(new FileSystemAccessRule(account, rights, controlType));
            File.SetAccessControl(fileName, fSecurity);
            
        }
        
    }
           
}
