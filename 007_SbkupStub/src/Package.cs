using System.Collections.Generic;

namespace SbkupStub
{
    /// <summary>
    /// Package represents each component.
    /// Component has a name, url that represents the the location of the package zip file, destination路径，packageName为file的名称
    /// </summary>
    public class Package
    {
        public string packageName;
        public string url;
        public string destination;
        public List<PackageOptions> optionList;
        /// <summary>
        /// Bit mask that mirrors optionList: copy 1, install 2, remove 4, noremove 8, uninstall 16,
        /// nouninstall 32.
        /// </summary>
        public int options;
        public bool isAppletPackage;
    }
}
