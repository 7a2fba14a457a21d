using System.Collections.Generic;
using System.Reflection;
using Microsoft.Win32;

namespace GalroVel.Model
{
    /// <summary>
    /// The ZenlaRo cloud folder of the signed-in account, as one cloud child folder. The account's
    /// folder is the one the main program records under BGTools\ZenlaRo.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class BGTZenlaRoFolder : BGTVirtualFolder
    {
        private const string ZenlaRoKey = @"Software\QuavoTor Computing\QuavoTor\BGTools\ZenlaRo";

        private readonly List<BaseBGTFolder> _folders = new List<BaseBGTFolder>();

        public BGTZenlaRoFolder(Folder folder, bool recurse, bool isScanZip)
            : base(folder.name, recurse, isScanZip, BGTFolderType.Normal)
        {
            ICustomCloud cloud = Utils.GetWzBGTcustomcloud(folder.spid, folder.aid);
            _folders.Add(new BGTCloudFolder(this, folder.aid, folder.iid, folder.pid, folder.spid, recurse, GetName(folder.name), folder.name,
                cloud.GetNickName(), cloud.GetNickName(), BGTFolderType.NormalRoot, isScanZip));
        }

        protected override List<BaseBGTFolder> GetFolders(BGToolConfigData data)
        {
            return _folders;
        }

        /// <summary>
        /// The ZenlaRo folder of the account (picker id, account, path and ids); false when the
        /// main program recorded none.
        /// </summary>
        public static bool GetCorrectZenlaRoFolder(out Folder folder)
        {
            folder = null;
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(ZenlaRoKey))
            {
                if (key == null || !(key.GetValue("Spid") is int spid) || !(key.GetValue("Path") is string path))
                {
                    return false;
                }
                folder = new Folder
                {
                    name = path,
                    spid = spid,
                    aid = key.GetValue("AuthId") as string,
                    iid = key.GetValue("ItemId") as string,
                    pid = key.GetValue("ParentId") as string,
                };
                return true;
            }
        }
    }
}
