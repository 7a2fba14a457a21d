using System.Collections.Generic;

namespace SbkupStub
{
    /// <summary>
    /// AppInfo is the definition of app.xml file.
    /// </summary>
    public class AppInfo
    {
        /// <summary>
        /// Filled by XmlUtil.LoadAppXml from the dipus_app_ctrl element. Fields whose element is
        /// missing or empty keep their previous value.
        /// </summary>
        public string application;
        public int version;
        public string appVersion;
        public string lang;
        public string compBasePath;
        public int frequency;
        /// <summary>
        /// Stays null unless a components element is present.
        /// </summary>
        public List<Component> components;
    }

    /// <summary>
    /// Component. 
    /// </summary>
    public class Component
    {
        public ComponentID id;
        public string url;
    }
}
