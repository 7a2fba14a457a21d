namespace SbkupStub
{
    /// <summary>
    /// dipusConfig is the definition of dipus_app_dir.xml file.
    /// </summary>
    public class DipusConfig
    {
        /// <summary>
        /// Filled by XmlUtil.LoadConfig. Empty elements leave the previous value.
        /// </summary>
        public string appPath;
        public string parent;
        public string compBasePath;
        public string pkgBasePath;
        public int version;
    }
}
