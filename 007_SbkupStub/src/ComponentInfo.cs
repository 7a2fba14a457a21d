/*
 * Holds what XmlUtil.LoadXml reads from a dipus_comp_ctrl document, including the ordered package
 * list.
 */
using System.Collections.Generic;

namespace SbkupStub
{
    public class ComponentInfo
    {
        public string component;
        public int version;
        public string pkgBasePath;
        public string componentVersion;
        public bool needUpdateQuavotor;
        public List<Package> packages;
    }
}
